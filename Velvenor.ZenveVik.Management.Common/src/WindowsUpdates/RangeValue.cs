/*
 * Buckets of ten where member n covers n*10 to n*10+9, for example Range30_39 is 3; the last
 * bucket, Range90_100 at 9, also takes 100. Unknown (10) and TotalNumber (11) follow the ranges.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    [DataContract]
    public enum RangeValue
    {
        [EnumMember]
        Range0_9 = 0,
        [EnumMember]
        Range10_19 = 1,
        [EnumMember]
        Range20_29 = 2,
        [EnumMember]
        Range30_39 = 3,
        [EnumMember]
        Range40_49 = 4,
        [EnumMember]
        Range50_59 = 5,
        [EnumMember]
        Range60_69 = 6,
        [EnumMember]
        Range70_79 = 7,
        [EnumMember]
        Range80_89 = 8,
        [EnumMember]
        Range90_100 = 9,
        [EnumMember]
        Unknown = 10,
        [EnumMember]
        TotalNumber = 11
    }
}
