using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceImporting
{
    /// <summary>
    /// Progress of the import of one device; the values match the web console's ImportDeviceActionState.
    /// </summary>
    [DataContract]
    public enum ImportDeviceActionState
    {
        [EnumMember]
        New = 0,
        [EnumMember]
        InProgress = 1,
        [EnumMember]
        Done = 2
    }
}
