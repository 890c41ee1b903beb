/*
 * Serializable per-user summary that holds three states side by side: staging, software, and
 * Windows Update compliance.
 */
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Users
{
    [DataContract]
    public class UserSummaryState
    {
        [DataMember]
        public SummaryState StagingSummaryState { get; set; }

        [DataMember]
        public SoftwareSummaryState SoftwareSummaryState { get; set; }

        [DataMember]
        public WindowsUpdateComplianceState WindowsUpdateComplianceStateCompany { get; set; }
    }
}
