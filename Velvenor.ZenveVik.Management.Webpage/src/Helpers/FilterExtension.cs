/*
 * Converts Kendo grid filter and operator descriptors into the application's common FilterSet,
 * FilterOption and LogicalOperator types.
 */
using System.Collections.Generic;
using Kendo.Mvc;
using Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public static class FilterExtension
   {
      #region Extension Methods

      /// <summary>
      /// Flattens a descriptor tree into one FilterSet per member name and adds one Filter per
      /// simple descriptor. A FilterSet takes the logical operator of the level where its member
      /// first appears. Descriptors that are neither composite nor simple are skipped, and a null
      /// list throws.
      /// </summary>
      public static void AddFilters(this IDictionary<string, FilterSet> filterSets,
                                    IList<IFilterDescriptor> filterDescriptors,
                                    LogicalOperator logicalOperator,
                                    System.Func<FilterDescriptor, Filter> createFilter)
      {
         foreach (IFilterDescriptor filterDescriptor in filterDescriptors)
         {
            CompositeFilterDescriptor compositeFilterDescriptor = filterDescriptor as CompositeFilterDescriptor;
            if (compositeFilterDescriptor != null)
            {
               // Nested groups are walked recursively with their own operator. For example, (Name
               // contains "a" OR Name contains "b") gives a single "Name" set using Or that holds
               // two filters.
               AddFilters(filterSets, compositeFilterDescriptor.FilterDescriptors, compositeFilterDescriptor.LogicalOperator.ToLogicalOperator(), createFilter);
            }
            else
            {
               FilterDescriptor simpleFilterDescriptor = filterDescriptor as FilterDescriptor;
               if (simpleFilterDescriptor != null)
               {
                  FilterSet filterSet;
                  // A member seen again, even inside a group with another operator, adds to the
                  // existing set and keeps that set's original operator.
                  if (filterSets.ContainsKey(simpleFilterDescriptor.Member))
                  {
                     filterSet = filterSets[simpleFilterDescriptor.Member];
                  }
                  else
                  {
                     filterSet = new FilterSet();
                     filterSet.LogicalOperator = logicalOperator;
                     filterSets.Add(simpleFilterDescriptor.Member, filterSet);
                  }

                  filterSet.Filters.Add(createFilter(simpleFilterDescriptor));
               }
            }
         }
      }

      /// <summary>
      /// Maps Kendo operators one to one onto FilterOption, with IsContainedIn mapped to Any.
      /// </summary>
      public static FilterOption ToFilterOption(this FilterOperator filterOperator)
      {
         switch (filterOperator)
         {
            case FilterOperator.Contains:
               return FilterOption.Contains;
            case FilterOperator.DoesNotContain:
               return FilterOption.NotContains;
            case FilterOperator.EndsWith:
               return FilterOption.EndsWith;
            case FilterOperator.StartsWith:
               return FilterOption.StartsWith;
            case FilterOperator.IsEqualTo:
               return FilterOption.Equal;
            case FilterOperator.IsGreaterThan:
               return FilterOption.GreaterThan;
            case FilterOperator.IsGreaterThanOrEqualTo:
               return FilterOption.GreaterThanOrEqual;
            case FilterOperator.IsLessThan:
               return FilterOption.LessThan;
            case FilterOperator.IsLessThanOrEqualTo:
               return FilterOption.LessThanOrEqual;
            case FilterOperator.IsNotEqualTo:
               return FilterOption.NotEqual;
            case FilterOperator.IsContainedIn:
               return FilterOption.Any;
            // Every operator not listed above falls back to Contains.
            default:
               return FilterOption.Contains;
         }
      }
       
      public static LogicalOperator ToLogicalOperator(this FilterCompositionLogicalOperator logicalOperator)
      {
         switch (logicalOperator)
         {
            case FilterCompositionLogicalOperator.And:
               return LogicalOperator.And;
            case FilterCompositionLogicalOperator.Or:
               return LogicalOperator.Or;
            // Any value other than And or Or is treated as And.
            default:
               return LogicalOperator.And;
         }
      }

      #endregion
   }
}
