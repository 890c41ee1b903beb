using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// What is copied from one device to another besides its variables; the options combine as bits.
    /// </summary>
    [Flags]
    [DataContract]
    public enum CopyOption
    {
        [EnumMember]
        CopyApplications = 1,
        [EnumMember]
        CopyInventory = 2,
        [EnumMember]
        CopyPolicies = 4
    }
}
