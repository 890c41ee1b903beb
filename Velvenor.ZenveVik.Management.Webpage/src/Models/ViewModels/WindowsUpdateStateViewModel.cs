/*
 * Bundles one device with its Windows Update compliance and scan data for a single view.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    public class WindowsUpdateStateViewModel
    {
        public DeviceInfo DeviceInfo { get; set; }

        public WindowsUpdateComplianceData ComplianceData { get; set; }

        public WindowsUpdateScanData ScanData { get; set; }
    }
}
