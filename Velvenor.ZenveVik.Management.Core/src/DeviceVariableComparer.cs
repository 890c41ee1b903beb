/*
 * Sorts an edited (target) set of device variables against the original (source) set into new,
 * modified and deleted items, matched by ID. Each method returns a lazy LINQ query.
 */
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceVariableComparer
    {
        public static IEnumerable<AbstractDeviceVariable> NewDeviceVariables(
            IEnumerable<AbstractDeviceVariable> sourceDeviceVariables,
            IEnumerable<AbstractDeviceVariable> targetDeviceVariables)
        {
            // A target ID of zero or less marks an unsaved item, e.g. target IDs {5, 0, -2} yield
            // the last two.
            return targetDeviceVariables.Where(x => x.ID <= 0);
        }

        public static IEnumerable<AbstractDeviceVariable> ModifiedDeviceVariables(
            IEnumerable<AbstractDeviceVariable> sourceDeviceVariables,
            IEnumerable<AbstractDeviceVariable> targetDeviceVariables)
        {
            // Joins on ID and keeps the target side of each pair that Equals reports as different.
            return (from a in sourceDeviceVariables
                join b in targetDeviceVariables on a.ID equals b.ID
                select new {a, b}
                into ab
                where !ab.a.Equals(ab.b)
                select ab.b);
        }

        public static IEnumerable<AbstractDeviceVariable> DeletedDeviceVariables(
            IEnumerable<AbstractDeviceVariable> sourceDeviceVariables,
            IEnumerable<AbstractDeviceVariable> targetDeviceVariables)
        {
            var items = targetDeviceVariables.Where(x=>x.ID>0).Select(x => x.ID);
            // A source item counts as deleted when no positive target ID matches it.
            return sourceDeviceVariables.Where(x => !items.Contains(x.ID));
        }
    }
}
