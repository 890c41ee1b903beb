/*
 * Declares read access to devices: a full device list, a list of info records, or one device by
 * integer resource ID.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Sccm
{
    public interface ISccmDeviceProvider
    {
        ICollection<SccmDevice> ListSccmDevices();
        ICollection<SccmDeviceInfo> ListSccmDeviceInfos();
        SccmDevice GetSccmDevice(int resourceID);
    }
}
