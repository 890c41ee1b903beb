namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A device resource of the site, without its device variables.
    /// </summary>
    public class SccmDeviceInfo
    {
        public SccmDeviceInfo()
        {

        }

        public int ResourceID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Null when the resource has no SMBIOS GUID.
        /// </summary>
        public Guid? SMBiosGuid { get; set; }

        public ICollection<string> MacAddresses { get; set; }
    }
}
