/*
 * Holds a user-device relation and resource info for a software state grid. It derives a suffix
 * from the device and user names for the grid's HTML element IDs. The properties are fixed at
 * construction, and GetDeviceOnlyViewModel builds a reduced copy that keeps only the device.
 */
using Velvenor.ZenveVik.Management.Webpage.Models;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.SoftwareDetailState
{
    public class PVSoftwareStateGridViewModel
    {
        // -- constructor

        public PVSoftwareStateGridViewModel(UserDeviceRelation userDeviceRelation, ResourceInfo resourceInfo)
        {
            UserDeviceRelation = userDeviceRelation;

            ResourceInfo = resourceInfo;
            // This must follow the assignment above, because the suffix is read from
            // UserDeviceRelation.
            GenerateElementIDSuffix();
        }

        // -- public properties

        public UserDeviceRelation UserDeviceRelation
        {
            get;
            private set;
        }

        public ResourceInfo ResourceInfo
        {
            get;
            private set;
        }

        public string HtmlElementIDSuffix
        {
            get;
            private set;
        }

        public PVSoftwareStateGridViewModel GetDeviceOnlyViewModel()
        {
            // UserName is not copied, so the copy's suffix ends with the underscore, e.g. "PC01_".
            return new PVSoftwareStateGridViewModel(new UserDeviceRelation
            {
                DeviceID = this.UserDeviceRelation.DeviceID,
                DeviceName = this.UserDeviceRelation.DeviceName,
                IsPrimaryRelation = true
            },
            ResourceInfo);
        }

        private void GenerateElementIDSuffix()
        {
            string dataElementSafeSuffix = string.Empty;
            // If UserDeviceRelation is null the property access throws, the empty catch swallows
            // it, and the suffix stays empty.
            try
            {
                dataElementSafeSuffix = UserDeviceRelation.DeviceName + "_" +
                    (string.IsNullOrEmpty(UserDeviceRelation.UserName) ? string.Empty : UserDeviceRelation.UserName.Replace("\\", "-"));
            }
            catch { }

            HtmlElementIDSuffix = dataElementSafeSuffix;
        }
    }
}
