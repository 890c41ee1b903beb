/*
 * Flag values for selecting update data; single bits 1, 2, 4 and 8 combine, so
 * DeployedNotInstalled is 4 | 2 = 6 and NotDeployedNotInstalled is 8 | 2 = 10.
 */
using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    [DataContract]
    [Flags]
    public enum WindowsUpdateDataFilter
    {
        /// <summary>
        /// Zero, meaning no filter bit is set.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        Installed = 1,
        [EnumMember]
        NotInstalled = 2,
        [EnumMember]
        Deployed = 4,
        [EnumMember]
        NotDeployed = 8,
        [EnumMember]
        DeployedNotInstalled = Deployed | NotInstalled,
        [EnumMember]
        NotDeployedNotInstalled = NotDeployed | NotInstalled
    }
}
