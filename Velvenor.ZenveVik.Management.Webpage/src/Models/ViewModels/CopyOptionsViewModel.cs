using Velvenor.ZenveVik.Management.Common.Devices;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// What a copy, replace or apply-config takes over, and which of the choices the page lets the
    /// user change.
    /// </summary>
    public class CopyOptionsViewModel
    {
        public bool CopyCollectionMemberships { get; set; }

        public bool CopyPrimaryUsers { get; set; }

        public bool StageAfterOperation { get; set; }

        public bool IsCopyCollectionMembershipsEnabled { get; set; }

        public bool IsCopyPrimaryUsersEnabled { get; set; }

        public bool IsStageAfterOperationEnabled { get; set; }

        /// <summary>
        /// One flag per chosen option: collection memberships are the device's applications,
        /// primary users its inventory, staging afterwards its policies.
        /// </summary>
        public CopyOption ToServiceEnum()
        {
            CopyOption copyOption = 0;
            if (CopyCollectionMemberships)
            {
                copyOption |= CopyOption.CopyApplications;
            }
            if (CopyPrimaryUsers)
            {
                copyOption |= CopyOption.CopyInventory;
            }
            if (StageAfterOperation)
            {
                copyOption |= CopyOption.CopyPolicies;
            }
            return copyOption;
        }
    }
}
