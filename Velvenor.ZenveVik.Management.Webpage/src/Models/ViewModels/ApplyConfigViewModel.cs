/*
 * Form data for applying a template device's configuration to an existing target device, with the
 * chosen copy options.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    public class ApplyConfigViewModel
    {
        public int TargetDeviceID { get; set; }

        public string TargetDeviceName { get; set; }

        public DeviceSelectionViewModel TemplateDevice { get; set; }

        public CopyOptionsViewModel CopyOptions { get; set; }
    }
}
