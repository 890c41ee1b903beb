/*
 * Converts Kendo sort descriptors into the common OrderDefinition list and maps sort directions
 * between the two enums.
 */
using System.Collections.Generic;
using System.Linq;

using Kendo.Mvc;
using Velvenor.ZenveVik.Management.Common;
using CommonSortOrder = Velvenor.ZenveVik.Management.Common.SortOrder;
using MvcSortOrder = System.ComponentModel.ListSortDirection;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public static class SortExtension
   {
      #region Extension Methods

      /// <summary>
      /// Keeps the member name and order of the descriptors, and builds the list immediately.
      /// </summary>
      public static IList<OrderDefinition<string>> ToOrderDefinition(this IList<SortDescriptor> sortDescriptors)
      {
         return sortDescriptors.Select(desc => new OrderDefinition<string>
         {
            PropertyName = desc.Member,
            SortOrder = desc.SortDirection.ToSortOrder()
         }).ToList();
      }

      public static CommonSortOrder ToSortOrder(this MvcSortOrder sortDirection)
      {
         switch (sortDirection)
         {
            case MvcSortOrder.Ascending:
               return CommonSortOrder.Ascending;
            case MvcSortOrder.Descending:
               return CommonSortOrder.Descending;
            // Any value outside the defined directions sorts ascending.
            default:
               return CommonSortOrder.Ascending;
         }
      }

      #endregion
   }
}
