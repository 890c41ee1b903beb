/*
 * Pairs a device with two compliance ratios, one global and one company-wide.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    public class WindowsUpdateComplianceEntry
    {
        public WindowsUpdateComplianceEntry()
        {
        }

        public int DeviceResourceID { get; set; }

        public string DeviceName { get; set; }

        public double ComplianceValueGlobal { get; set; }

        public double ComplianceValueCompany { get; set; }
    }
}
