/*
 * Turns sort definitions into a comma-separated 'Property Order' string, falling back to ID when
 * no definitions are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
    static class SortExtension
    {
        /// <summary>
        /// Example: definitions (A, x) and (B, y) build 'A x,B y,', and TrimEnd drops the final
        /// comma; null or empty input returns 'ID'.
        /// </summary>
        public static string ToSortString<T>(this IEnumerable<OrderDefinition<T>> orderDefinitions)
        {
            var sb = new StringBuilder();
            if ((orderDefinitions != null) && orderDefinitions.Any())
            {
                foreach (var orDef in orderDefinitions)
                {
                    sb.Append(orDef.PropertyName.ToString());
                    sb.Append(" ");
                    sb.Append(orDef.SortOrder.ToString());
                    sb.Append(",");
                }
            }
            else
            {
                sb.Append("ID");
            }
            return sb.ToString().TrimEnd(',');
        }
    }
}
