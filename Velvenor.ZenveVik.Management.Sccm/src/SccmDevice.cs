namespace Velvenor.ZenveVik.Management.Sccm
{
    using System.Collections.Generic;

    /// <summary>
    /// A device resource of the site with its device variables. Synchronized is false when the
    /// variables could not be read, so DeviceVariables doesn't reflect the site.
    /// </summary>
    public class SccmDevice : SccmDeviceInfo
    {
        public SccmDevice()
        {

        }

        public bool Synchronized { get; set; }

        public ICollection<DeviceVariableItem> DeviceVariables { get; set; }
    }
}
