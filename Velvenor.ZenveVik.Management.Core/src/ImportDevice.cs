/*
 * Pairs a device read from an import file with its import state flags.
 */
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.Devices;
namespace Velvenor.ZenveVik.Management.Core
{
    public struct ImportDevice
    {
        public Device Device { get; set; }
        public ImportDeviceState ImportDeviceState { get; set; }
    }
}
