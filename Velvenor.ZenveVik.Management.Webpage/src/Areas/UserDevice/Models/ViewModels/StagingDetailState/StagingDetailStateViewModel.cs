using Velvenor.ZenveVik.Management.Webpage.Models;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.StagingDetailState
{
    /// <summary>
    /// Staging page of a device: the device and its overall staging state.
    /// </summary>
    public class StagingDetailStateViewModel
    {
        public DeviceInfo DeviceInfo { get; set; }

        public StagingSummaryStateInfo StagingSummaryStateInfo { get; set; }
    }
}
