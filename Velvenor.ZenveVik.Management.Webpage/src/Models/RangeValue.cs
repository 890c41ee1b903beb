/*
 * Sorts a value from 0 to 100 into one of ten buckets of ten, with Unknown for a value that fits
 * no bucket. Each member carries an EnumStrings key that repeats its range.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum RangeValue
    {
        /// <summary>
        /// A bucket's number is its lower bound divided by ten; for example, Range40_49 is 4, from
        /// 40 / 10.
        /// </summary>
        [LocalizedDescription("RANGE_VALUE_0_9", NameResourceType = typeof(EnumStrings))]
        Range0_9 = 0,
        [LocalizedDescription("RANGE_VALUE_10_19", NameResourceType = typeof(EnumStrings))]
        Range10_19 = 1,
        [LocalizedDescription("RANGE_VALUE_20_29", NameResourceType = typeof(EnumStrings))]
        Range20_29 = 2,
        [LocalizedDescription("RANGE_VALUE_30_39", NameResourceType = typeof(EnumStrings))]
        Range30_39 = 3,
        [LocalizedDescription("RANGE_VALUE_40_49", NameResourceType = typeof(EnumStrings))]
        Range40_49 = 4,
        [LocalizedDescription("RANGE_VALUE_50_59", NameResourceType = typeof(EnumStrings))]
        Range50_59 = 5,
        [LocalizedDescription("RANGE_VALUE_60_69", NameResourceType = typeof(EnumStrings))]
        Range60_69 = 6,
        [LocalizedDescription("RANGE_VALUE_70_79", NameResourceType = typeof(EnumStrings))]
        Range70_79 = 7,
        [LocalizedDescription("RANGE_VALUE_80_89", NameResourceType = typeof(EnumStrings))]
        Range80_89 = 8,
        /// <summary>
        /// The last bucket spans 90 to 100, eleven values, so 100 falls here and not into an
        /// eleventh bucket; Unknown takes 10, the next number.
        /// </summary>
        [LocalizedDescription("RANGE_VALUE_90_100", NameResourceType = typeof(EnumStrings))]
        Range90_100 = 9,
        [LocalizedDescription("RANGE_VALUE_UNKNOWN", NameResourceType = typeof(EnumStrings))]
        Unknown = 10       
    }
}
