namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Windows update state of one device; without data from the server the compliance data stays
    /// null.
    /// </summary>
    public class WindowsUpdateSummaryState
    {
        private WindowsUpdateSummaryState()
        {
        }

        public WindowsUpdateComplianceData WindowsUpdateComplianceData { get; private set; }

        public static WindowsUpdateSummaryState ConvertFromServiceObject(Common.WindowsUpdates.WindowsUpdateSummaryState serviceObject)
        {
            return new WindowsUpdateSummaryState
            {
                WindowsUpdateComplianceData = serviceObject.WindowsUpdateComplianceData == null
                    ? null
                    : WindowsUpdateComplianceData.ConvertFromServiceObject(serviceObject.WindowsUpdateComplianceData)
            };
        }
    }
}
