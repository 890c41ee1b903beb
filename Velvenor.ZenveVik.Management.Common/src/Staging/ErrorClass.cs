/*
 * Error categories whose values are powers of two, so classes can be OR-ed into one value, for
 * example Timeout | SccmError = 1 | 128 = 129.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Staging
{
    [DataContract]
    public enum ErrorClass
    {
        [EnumMember]
        Timeout = 1,
        [EnumMember]
        TaskSequence = 2,
        [EnumMember]
        StageDeviceJob = 4,
        [EnumMember]
        RemoveDeviceFromCollection = 8,
        [EnumMember]
        AppAvailabilityError = 16,
        [EnumMember]
        ConstraintError = 32,
        [EnumMember]
        FatalError = 64,
        [EnumMember]
        SccmError = 128,
        /// <summary>
        /// Zero, the value left when no class bit is set.
        /// </summary>
        [EnumMember]
        Unknown = 0
    }
}
