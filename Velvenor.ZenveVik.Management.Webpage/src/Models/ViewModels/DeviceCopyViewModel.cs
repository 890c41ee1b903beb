/*
 * Form data for copying a template device into a new device, with new identifiers and copy
 * options.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    public class DeviceCopyViewModel
    {
        public int TemplateDeviceID { get; set; }

        public string TemplateDeviceName { get; set; }

        public DeviceIdentifiersViewModel NewDeviceIdentifiers { get; set; }

        public CopyOptionsViewModel CopyOptions { get; set; }
    }
}
