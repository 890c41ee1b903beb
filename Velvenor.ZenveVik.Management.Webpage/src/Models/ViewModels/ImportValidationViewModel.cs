/*
 * Validated import rows together with the choices of which kinds of rows to import and whether to
 * stage devices after creation.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    public class ImportValidationViewModel
    {
        public ImportDeviceCollection ImportDeviceCollection { get; set; }

        public bool ImportNewDevices { get; set; }

        public bool ImportAvailableDevices { get; set; }

        public bool ImportExistingDevices { get; set; }

        public bool StageAfterCreation { get; set; }
    }
}
