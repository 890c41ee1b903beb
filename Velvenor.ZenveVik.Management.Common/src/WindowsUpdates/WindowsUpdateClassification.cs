/*
 * Enumerates the classifications an update can carry, numbered 0 to 12 without gaps.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    /// <summary>
    /// Member names are serialized as written, so correcting their spelling changes the contract.
    /// </summary>
    [DataContract]
    public enum WindowsUpdateClassification
    {
        /// <summary>
        /// A default value reads as SecurityUpdates, since that member is 0 and Unknown is 7.
        /// </summary>
        [EnumMember]
        SecurityUpdates = 0,
        [EnumMember]
        Updates = 1,
        [EnumMember]
        UpdateRollups = 2,
        [EnumMember]
        CrititcalUpdates = 3,
        [EnumMember]
        DefintionUpdates = 4,
        [EnumMember]
        FeaturePacks = 5,
        [EnumMember]
        ServicePacks = 6,
        [EnumMember]
        Unknown = 7,
        [EnumMember]
        General = 8,
        [EnumMember]
        Drivers = 9,
        [EnumMember]
        Tools = 10,
        [EnumMember]
        Other = 11,
        /// <summary>
        /// This is a value of its own, not a bit mix of UpdateRollups and ServicePacks, since 2 | 6
        /// would give 6.
        /// </summary>
        [EnumMember]
        RollupsAndSP = 12
    }
}
