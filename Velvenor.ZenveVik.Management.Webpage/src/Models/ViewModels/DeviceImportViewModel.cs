/*
 * Upload form for a device import: the device type, the posted file, which kinds of existing
 * devices to include, and the messages shown back on the form.
 */
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    public class DeviceImportViewModel
    {
        public int DeviceTypeID { get; set; }

        public bool IncludeAvailableDevices { get; set; }

        public bool IncludeExistingDevices { get; set; }

        public HttpPostedFileBase File { get; set; }

        public bool IsNoFileSelected { get; set; }

        public string ErrorMessage { get; set; }

        public string PublishErrorMessage { get; set; }
    }
}
