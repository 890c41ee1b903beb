namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// A device's compliance with the company's update baseline, as its grid column shows it.
    /// </summary>
    public class WindowsUpdateStateInfo
    {
        public ComplianceState CompanyComplianceState { get; set; }
    }
}
