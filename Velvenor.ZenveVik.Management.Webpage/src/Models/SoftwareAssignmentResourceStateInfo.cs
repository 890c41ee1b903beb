namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Counts of the software assignments on a resource still pending or failed, with their summary
    /// state.
    /// </summary>
    public class SoftwareAssignmentResourceStateInfo
    {
        private SoftwareAssignmentResourceStateInfo()
        {
        }

        public int NumPending { get; private set; }

        public int NumError { get; private set; }

        public SoftwareState State { get; private set; }

        public static SoftwareAssignmentResourceStateInfo ConvertFromServiceObject(Common.Software.SoftwareAssignmentSummaryState serviceObject)
        {
            return new SoftwareAssignmentResourceStateInfo
            {
                NumPending = serviceObject.NumPending,
                NumError = serviceObject.NumError,
                State = EnumConverter.ConvertToWebpageEnum(serviceObject.State)
            };
        }
    }
}
