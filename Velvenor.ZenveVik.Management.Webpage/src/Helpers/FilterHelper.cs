/*
 * Turns a Kendo filter tree into a flat list of FilterSets. Each Filter can optionally be renamed
 * and have its value converted through a PropertyTransformation looked up by the grid's member
 * name.
 */
using System.Collections.Generic;
using System.Linq;

using Kendo.Mvc;
using Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   internal static class FilterHelper
   {
      #region Static Methods

      /// <summary>
      /// The top level is combined with And. Nested groups bring their own operator through
      /// AddFilters.
      /// </summary>
      public static List<FilterSet> CreateFilterSets(IList<IFilterDescriptor> filterDescriptors,
                                                     System.Func<FilterDescriptor, Filter> createFilter)
      {
         var namedFilters = new Dictionary<string, FilterSet>();
         namedFilters.AddFilters(filterDescriptors, LogicalOperator.And, createFilter);

         return namedFilters.Select(pair => pair.Value).ToList();
      }

      /// <summary>
      /// The returned delegate captures the dictionary, so later changes to it affect the filters
      /// it builds. Members without an entry are passed through unchanged.
      /// </summary>
      public static System.Func<FilterDescriptor, Filter> GetFilterCreator(IDictionary<string, PropertyTransformation> propertyTransformations)
      {
         return filterDescriptor =>
         {
            var filter = new Filter
            {
               Option = filterDescriptor.Operator.ToFilterOption()
            };

            // Example: an entry "Status" mapped to common name "State" turns a filter on Status
            // into one on State, and its value is run through the transformation.
            if (propertyTransformations.ContainsKey(filterDescriptor.Member))
            {
               var transformation = propertyTransformations[filterDescriptor.Member];
               filter.PropertyName = transformation.CommonPropertyName;
               filter.Value = transformation.GetCommonValue(filterDescriptor.Value);
            }
            else
            {
               filter.PropertyName = filterDescriptor.Member;
               filter.Value = filterDescriptor.Value;
            }
            return filter;
         };
      }

      #endregion
   }
}
