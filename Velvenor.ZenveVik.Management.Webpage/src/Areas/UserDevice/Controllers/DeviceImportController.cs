/*
 * Runs a device import in steps. The start page offers a spreadsheet template for a chosen device
 * type. An uploaded file is then read and shown for validation, the validated collection is
 * imported, and the progress page polls for the import state. Each action passes its input and
 * ZenveVikServer to DeviceImportManager, and the controller keeps no state between requests: the
 * posted validation model carries the collection ID and device names into StartImport, and the
 * handle it returns is what GetImportState is later asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    /// <summary>
    /// Turns off output caching so template downloads, validation results and import state are
    /// produced fresh on every request.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class DeviceImportController : ZenveVikController
    {
        // -- constants

        private const string ActionGenerateImportTemplate = "GenerateImportTemplate";
        private const string ActionGetImportState = "GetImportState";
        private const string ActionIndex = "Index";
        private const string ActionListDeviceTypes = "ListDeviceTypes";
        private const string ActionStartImport = "StartImport";
        /// <summary>
        /// The value equals the action method's name as written, so the permission entry below
        /// applies to that action.
        /// </summary>
        private const string ActionValidateImportFile = "ValdiateImportFile";

        private const string ImportTemplateContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        private const string ImportTemplateFileName = "DeviceImportTemplate.xlsx";

        // -- actions

        public ActionResult Index()
        {
            return View("ImportStart");
        }

        public ActionResult ListDeviceTypes()
        {
            var deviceTypes = DeviceTypeManager.ListDeviceTypeInfos(ZenveVikServer);

            // AllowGet lets a GET request receive the JSON list, because MVC refuses JSON
            // responses to GET without it.
            return Json(deviceTypes, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GenerateImportTemplate(DeviceImportViewModel model)
        {
            ActionResult result = null;

            // A device type ID of zero or less redisplays the start page with the posted values
            // and no error message.
            if (model.DeviceTypeID > 0)
            {
                try
                {
                    var resultFileStream = DeviceImportManager.PublishImportDeviceTemplate(model.DeviceTypeID, model.IncludeAvailableDevices, model.IncludeExistingDevices, ZenveVikServer);
                    // On success the stream is returned at once, so result is only assigned on the
                    // error and invalid-input paths.
                    return File(resultFileStream, ImportTemplateContentType, ImportTemplateFileName);
                }
                catch (Exception ex)
                {
                    // Any failure while building the template is reported on the start page
                    // through the exception message.
                    model.PublishErrorMessage = ex.Message;
                    result = View("ImportStart", model);
                }
            }
            else
            {
                result = View("ImportStart", model);
            }

            return result;
        }

        public ActionResult ValdiateImportFile(DeviceImportViewModel model)
        {
            ActionResult result = null;

            if (model.File != null)
            {
                try
                {
                    var vm = new ImportValidationViewModel();
                    // Every import option starts enabled before the read collection is shown on
                    // the validation page.
                    vm.ImportAvailableDevices = true;
                    vm.ImportExistingDevices = true;
                    vm.ImportNewDevices = true;
                    vm.StageAfterCreation = true;
                    vm.ImportDeviceCollection = DeviceImportManager.ReadImportDeviceFile(model.File.InputStream, ZenveVikServer);
                    result = View("ImportValidation", vm);
                }
                catch (Exception ex)
                {
                    // A file that cannot be read sends the user back to the start page with the
                    // exception message instead of the validation page.
                    model.ErrorMessage = ex.Message;
                    result = View("ImportStart", model);
                }
            }
            else
            {
                model.IsNoFileSelected = true;
                result = View("ImportStart", model);
            }

            return result;
        }

        public ActionResult StartImport(ImportValidationViewModel viewModel)
        {
            // Only the collection ID and the device names of the posted items are passed on,
            // together with the four import options from the posted model.
            var importPrcessHandle = DeviceImportManager.ImportDevices(
                viewModel.ImportDeviceCollection.ID,
                viewModel.ImportDeviceCollection.ImportDeviceItems.Select(x => x.DeviceName),
                viewModel.ImportNewDevices, viewModel.ImportAvailableDevices, viewModel.ImportExistingDevices, viewModel.StageAfterCreation,
                ZenveVikServer);

            return View("ImportProgress", importPrcessHandle);
        }

        [HttpPost]
        public ActionResult GetImportState(Guid handleID)
        {
            var handle = DeviceImportManager.GetImportDeviceHandle(handleID, ZenveVikServer);

            // The action accepts POST only, so the JSON needs no AllowGet.
            return Json(handle);
        }

        // -- overridden methods

        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions()
        {
            // Pairs each action name with the permission key it requires. ListDeviceTypes shares
            // the template key, and the three import steps share one key.
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(ActionIndex, "ImportDevice_Index"),

                new KeyValuePair<string, string>(ActionListDeviceTypes, "ImportDevice_CreateTemplate"),
                new KeyValuePair<string, string>(ActionGenerateImportTemplate, "ImportDevice_CreateTemplate"),

                new KeyValuePair<string, string>(ActionValidateImportFile, "ImportDevice_Import"),
                new KeyValuePair<string, string>(ActionStartImport, "ImportDevice_Import"),
                new KeyValuePair<string, string>(ActionGetImportState, "ImportDevice_Import")
            };
        }
    }
}
