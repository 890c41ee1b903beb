using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceImporting
{
    /// <summary>
    /// How a device of an import file stands: new, known to ConfigMgr only, or already managed
    /// with the same data. Each state carries the CreateDevice or UpdateDevice bit of the work it
    /// needs, so HasFlag(CreateDevice) holds for New and AvailableInSccm, and a combination of
    /// states says which devices an import may touch.
    /// </summary>
    [Flags]
    [DataContract]
    public enum ImportDeviceState
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        CreateDevice = 1,
        [EnumMember]
        UpdateDevice = 2,
        [EnumMember]
        New = 4 | CreateDevice,
        [EnumMember]
        AvailableInSccm = 8 | CreateDevice,
        [EnumMember]
        Equal = 16 | UpdateDevice
    }
}
