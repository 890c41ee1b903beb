using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    /// <summary>
    /// Nothing is cached, so lists, states and permission-dependent buttons are always built fresh
    /// for each request.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class DeviceController : ZenveVikController
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const String ActionIndex = "Index";
        private const String ActionDeviceState = "DeviceState";
        private const String ActionListDeviceInfos = "ListDeviceInfos";
        private const String ActionSoftwareState = "SoftwareState";
        private const String ActionStagingState = "StagingState";
        private const String ActionUpdateState = "UpdateState";
        private const String ActionCreate = "Create";
        private const String ActionCopy = "Copy";
        private const String ActionCopySummary = "CopySummary";
        private const String ActionReplace = "Replace";
        private const String ActionReplaceSummary = "ReplaceSummary";
        private const String ActionGetDeviceSelectionItems = "GetDeviceSelectionItems";
        private const String ActionApplyConfig = "ApplyConfig";
        private const String ActionApplyConfigSummary = "ApplyConfigSummary";
        private const String ActionApplyConfigValidateDeviceName = "ApplyConfigValidateDeviceName";
        private const String ActionEdit = "Edit";
        private const String ActionDelete = "Delete";
        private const String ActionMultipleDelete = "MultipleDelete";
        private const String ActionConfirmMultipleDelete = "ConfirmMultipleDelete";
        private const String ActionAvailable = "Available";
        private const String ActionListAvailableDeviceInfos = "ListAvailableDeviceInfos";
        private const String ActionGetDeviceAction = "GetDeviceAction";
        private const String ActionGetServerDeviceActionResult = "GetServerDeviceActionResult";
        private const String ActionServerDeviceActionResult = "ServerDeviceActionResult";
        private const String ActionStatusViewer = "StatusViewer";
        private const String ActionListStatusViewerMessages = "ListStatusViewerMessages";        
        private const String ActionStage = "Stage";
        private const String ActionConfirmStage = "ConfirmStage";
        private const String ActionConfirmStagingState = "ConfirmStagingState";
        private const String ActionSummary = "Summary";
        private const String ActionSync = "Sync";
        private const String ActionShowDeviceGroupCompliance = "ShowDeviceGroupCompliance";
        private const String ActionListDeviceActions = "ListDeviceActions";
        private const String ActionListUserInfos = "ListUserInfos";
        private const String ActionSearchHelp = "SearchHelp";
        

        public ActionResult Index(String filterName = null, String filterDeviceType = null,
                                    Int32? filterUpdateComplianceFrom = null, Int32? filterUpdateComplianceTo = null,
                                    String filterStagingState = null, String filterDeviceState = null, String filterSoftwareState = null,
                                    String filterString = null, bool useOrSearch = false)
        {
            //initial filter value = summary item search criteria selection
            HandleFilterParameters(filterName, filterDeviceType, filterUpdateComplianceFrom, filterUpdateComplianceTo,
                                     filterStagingState, filterDeviceState, filterSoftwareState, filterString, useOrSearch);

            //Add devices
            var addDeviceActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_Add") ?
                PageActionState.Visible : PageActionState.DeniedNotVisible;
            ViewBag.AddDeviceActionState = addDeviceActionState;

            //Delete devices
            var deleteDevicesActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_Delete") ?
                PageActionState.Visible : PageActionState.DeniedNotVisible;
            ViewBag.DeleteMultipleDevicesActionState = deleteDevicesActionState;

            //Install Software
            var installSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_InstallSoftware") ?
                PageActionState.Visible : PageActionState.DeniedNotVisible;
            ViewBag.InstallSoftwareMassActionState = installSoftwareActionState;

             //Uninstall Software
            var uninstallSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_UninstallSoftware") ?
                PageActionState.Visible : PageActionState.DeniedNotVisible;
            ViewBag.UninstallSoftwareMassActionState = uninstallSoftwareActionState;

            //Stage devices
            var stageDevicesActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_Stage") ?
                 PageActionState.Disabled : PageActionState.DeniedNotVisible;
            ViewBag.StageDevicesActionState = stageDevicesActionState;

            //Install Software
            installSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_InstallSoftware") ?
                PageActionState.Visible : PageActionState.DeniedNotVisible;
            ViewBag.InstallSoftwareActionState = installSoftwareActionState;

            //Uninstall Software
            uninstallSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_UninstallSoftware") ?
                PageActionState.Visible : PageActionState.DeniedNotVisible;
            ViewBag.UninstallSoftwareActionState = uninstallSoftwareActionState;

            //Sync devices
            var syncDevicesActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_Sync") ?
                PageActionState.Disabled : PageActionState.DeniedNotVisible;
            ViewBag.SyncDevicesActionState = syncDevicesActionState;

            return View();
        }

        public ActionResult ListDeviceInfos([DataSourceRequest] DataSourceRequest request, String searchString, bool useOrToCombineSearchCriterias)
        {
            var deviceInfos = DeviceManager.ListDeviceInfos(ZenveVikServer, searchString, useOrToCombineSearchCriterias, request);
            // The manager has already filtered, sorted and paged on the server, so Items holds
            // only the current page. Resetting Page to 1 stops ToDataSourceResult from skipping
            // rows a second time. For example, on page 3 with a page size of 20 it would otherwise
            // skip 40 rows of a 20-row list and return nothing.
            request.Page = 1;
            var result = deviceInfos.Items.ToDataSourceResult(request);
            // ToDataSourceResult counts only the rows it was given, which is one page. The grid
            // pager needs the number of rows that match the filter across all pages, so that count
            // is set here.
            result.Total = deviceInfos.NumItemsFiltered;
            return Json(result);
        }

        public ActionResult Available()
        {
            return View();
        }

        public ActionResult ListAvailableDeviceInfos([DataSourceRequest] DataSourceRequest request)
        {
            var items = DeviceManager.ListAvailableDeviceInfos(ZenveVikServer);
            return Json(items.ToDataSourceResult(request));
        }

        #region Create
        public ActionResult Create(int deviceTypeID, int templateDeviceID, CreateMode createMode)
        {
            //construct view model
            var model = DeviceManager.GenerateDeviceCreateViewModel(deviceTypeID, templateDeviceID, createMode, ZenveVikServer);

            return View(model);
        }

        /// <summary>
        /// Request validation is turned off so device fields containing markup-like characters can
        /// reach the model binder.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Create(DeviceCreateViewModel deviceModel)
        {
            var createViewModel = DeviceManager.CreateDevice(
                deviceModel.Device,
                this,
                deviceModel.StageAfterCreation,
                ZenveVikServer);
            return Json(createViewModel, JsonRequestBehavior.AllowGet);
        }

        #endregion Create

        #region Summary

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Summary(DeviceCreateViewModel deviceModel)
        {
            //add first top node: general info            
            var device = deviceModel.Device;
            var treeView = new TreeViewItemModel()
            {
                Text = GuiStrings.GENERAL,
                Items = new List<TreeViewItemModel>(),
                Expanded = true
            };
            var deviceType = DeviceTypeManager.GetDeviceType(device.DeviceTypeID, ZenveVikServer).Name;
            TreeViewItemModel deviceTypeText = new TreeViewItemModel()
            {
                Text = $"{NameStrings.DEVICE_TYPE}: {deviceType}"
            };
            treeView.Items.Add(deviceTypeText);
            TreeViewItemModel deviceName = new TreeViewItemModel()
            {
                Text = $"{NameStrings.NAME}: {device.Name}"
            };
            treeView.Items.Add(deviceName);
            TreeViewItemModel macAddress = new TreeViewItemModel()
            {
                Text = $"{NameStrings.MAC_ADDRESS}: {((device.MacAddress == null) ? "-" : device.MacAddress)}"
            };
            treeView.Items.Add(macAddress);
            TreeViewItemModel smBiosGuid = new TreeViewItemModel()
            {
                Text = $"{NameStrings.SMBIOS_GUID}: {((!device.SmBiosGuid.HasValue) ? "-" : device.SmBiosGuid.ToString())}"
            };
            treeView.Items.Add(smBiosGuid);

            // In Integrate mode the stage-after-creation line is left out of the summary.
            if (deviceModel.CreateMode != CreateMode.Integrate)
            {
                TreeViewItemModel stageActive = new TreeViewItemModel()
                {
                    Text = $"{GuiStrings.STAGE_DEVICE_AFTER_CREATION}: {((deviceModel.StageAfterCreation) ? GuiStrings.YES : GuiStrings.NO)}"
                };
                treeView.Items.Add(stageActive);
            }
            
            // variables
            var variablesSubNode = new TreeViewItemModel()
            {
                Text = GuiStrings.VARIABLES,
                Items = new List<TreeViewItemModel>()
            };
            foreach (var assignment in device.DeviceVariableAssignments)
            {
                var e = new TreeViewItemModel
                {
                    Items = new List<TreeViewItemModel>(),
                    Text = assignment.DeviceVariable.VariableDisplayName + " (" + assignment.Value + ")"
                };
                variablesSubNode.Items.Add(e);
                // The variables section opens expanded only when it has at least one entry.
                variablesSubNode.Expanded = true;
            }

            //device groups
            var deviceGroupNode = new TreeViewItemModel()
            {
                Text = GuiStrings.DEVICE_GROUPS,
                Items = new List<TreeViewItemModel>(),
                Expanded = true
            };

            var summaryModel = new SummaryModel();
            var deviceGroupCompliance = DeviceManager.GetDeviceGroupComplianceTree(device, ZenveVikServer);
            // The Finish button appears only when the device belongs to at least one device group.
            // Without a group the wizard cannot be completed.
            summaryModel.ShowFinishButton = deviceGroupCompliance.IsOneGroupAssigned;
            deviceGroupNode.Items.AddRange(deviceGroupCompliance.GetNodes());

            //primary user
            var primaryUser = new TreeViewItemModel()
            {
                Text = GuiStrings.PRIMARY_USERS,
                Items = new List<TreeViewItemModel>()
            };

            foreach(var user in device.PrimaryUsers)
            {
                var a = new TreeViewItemModel
                {
                    Items = new List<TreeViewItemModel>(),
                    Text = user.UniqueUserName
                };
                primaryUser.Items.Add(a);
                // Primary users stay collapsed no matter how many there are.
                primaryUser.Expanded = false;
            }

            //add all top nodes to tree 
            List<TreeViewItemModel> treeViewItems = new List<TreeViewItemModel>();
            treeViewItems.Add(treeView);
            // The variables and primary users sections are added only when they have entries. The
            // general section and the device groups section are always shown.
            if (variablesSubNode.Items.Count > 0)
            {
                treeViewItems.Add(variablesSubNode);
            }
            if (primaryUser.Items.Count > 0)
            {
                treeViewItems.Add(primaryUser);
            }
            treeViewItems.Add(deviceGroupNode);
            summaryModel.TreeView = treeViewItems;
            return PartialView(summaryModel);
        }

        #endregion Summary

        #region Edit

        public ActionResult Edit(int id, int newDeviceTypeID = 0)
        {
            Webpage.Models.Device device = null;
            if (newDeviceTypeID == 0)
            {
                //get device by id from web service
                device = DeviceManager.GetDevice(id, ZenveVikServer);
            }
            else
            {
                device = DeviceManager.ChangeDeviceType(id, newDeviceTypeID, ZenveVikServer);
            }
            var listDeviceTypes = DeviceTypeManager.ListDeviceTypeInfos(ZenveVikServer);

            //group compliance tree with device group information
            DeviceGroupComplianceInfo deviceGroupComplianceTreeView = DeviceManager.GetDeviceGroupComplianceTree(device, ZenveVikServer);

            //construct view model from device entity
            DeviceCreateViewModel deviceModel = new DeviceCreateViewModel();
            deviceModel.Device = device;
            deviceModel.DeviceGroupCompliance = deviceGroupComplianceTreeView.GetNodes();
            deviceModel.DeviceTypes = listDeviceTypes;           
            return View(deviceModel);
        }

        /// <summary>
        /// Request validation is turned off here too, so edited device values with markup-like
        /// characters are accepted.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Edit(Webpage.Models.Device device)
        {
            var editViewModel = DeviceManager.EditDevice(device, this, ZenveVikServer);
            return Json(editViewModel, JsonRequestBehavior.AllowGet);
        }

        #endregion Edit

        #region Delete
        public ActionResult Delete(int id)
        {
            // The dialog ID includes the device ID, so delete dialogs for different devices get
            // distinct IDs on the page.
            ViewBag.DialogID = "deletedevice" + id.ToString();
            var device = DeviceManager.GetDeviceInfo(id, ZenveVikServer);
            return View(device);
        }

        [HttpPost]
        public ActionResult Delete(int id, bool deleteInSccm)
        {
            var requestResult = DeviceManager.DeleteDevice(id, deleteInSccm, ZenveVikServer);
            return Json(requestResult, JsonRequestBehavior.AllowGet);
        }

        public ActionResult MultipleDelete(List<Webpage.Models.Device> devices)
        {
            ViewBag.DialogID = "deletemultipledevices";
            return View(devices);
        }

        [HttpPost]
        public ActionResult ConfirmMultipleDelete(List<Webpage.Models.Device> devices, bool deleteInSccm)
        {
            // Only the IDs of the posted devices are passed on, and the other bound fields are
            // ignored.
            var requestResult = DeviceManager.DeleteMultipleDevices(devices.Select(device => device.ID), deleteInSccm, ZenveVikServer);
            return Json(requestResult, JsonRequestBehavior.AllowGet);
        }
        #endregion Delete

        #region Copy Device

        public ActionResult Copy(int templateDeviceID, String templateDeviceName, int templateDeviceTypeID)
        {
            var deviceCopyModel = DeviceManager.InitCopy(templateDeviceID, templateDeviceName, templateDeviceTypeID, ZenveVikServer);
            return View(deviceCopyModel);
        }

        [HttpPost]
        public ActionResult Copy(DeviceCopyViewModel model)
        {
            var copyViewModel = DeviceManager.CopyDevice(model, this, ZenveVikServer);
            return Json(copyViewModel, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult CopySummary(DeviceCopyViewModel model)
        {
            TreeViewItemModel templateDevice = new TreeViewItemModel()
            {
                Text = GuiStrings.TEMPLATE_DEVICE,
                Items = new List<TreeViewItemModel>(),
                Expanded = true
            };
            TreeViewItemModel templateDeviceName = new TreeViewItemModel()
            {
                Text = $"{NameStrings.NAME}: {model.TemplateDeviceName}"
            };
            templateDevice.Items.Add(templateDeviceName);
            TreeViewItemModel newDevice = new TreeViewItemModel()
            {
                Text = GuiStrings.NEW_DEVICE,
                Items = new List<TreeViewItemModel>(),
                Expanded = true
            };
            TreeViewItemModel newDeviceName = new TreeViewItemModel()
            {
                Text = $"{NameStrings.NAME}: {model.NewDeviceIdentifiers.Name}"
            };
            newDevice.Items.Add(newDeviceName);
            TreeViewItemModel macAddress = new TreeViewItemModel()
            {
                Text = $"{NameStrings.MAC_ADDRESS}: {((model.NewDeviceIdentifiers.MacAddress == null) ? "-" : model.NewDeviceIdentifiers.MacAddress)}"
            };
            newDevice.Items.Add(macAddress);
            TreeViewItemModel smBiosGuid = new TreeViewItemModel()
            {
                Text = $"{NameStrings.SMBIOS_GUID}: {((!model.NewDeviceIdentifiers.SmBiosGuid.HasValue) ? "-" : model.NewDeviceIdentifiers.SmBiosGuid.ToString())}"
            };
            newDevice.Items.Add(smBiosGuid);
            TreeViewItemModel copyCollectionMemberships = new TreeViewItemModel()
            {
                Text = $"{NameStrings.COPY_COLLECTION_MEMBERSHIPS}: {((model.CopyOptions.CopyCollectionMemberships) ? GuiStrings.YES : GuiStrings.NO)}"
            };
            newDevice.Items.Add(copyCollectionMemberships);
            TreeViewItemModel copyPrimaryUsers = new TreeViewItemModel()
            {
                Text = $"{NameStrings.COPY_PRIMARY_USERS}: {((model.CopyOptions.CopyPrimaryUsers) ? GuiStrings.YES : GuiStrings.NO)}"
            };
            newDevice.Items.Add(copyPrimaryUsers);
            TreeViewItemModel stageAfterOperation = new TreeViewItemModel()
            {
                Text = $"{NameStrings.STAGE_AFTER_OPERATION}: {((model.CopyOptions.StageAfterOperation) ? GuiStrings.YES : GuiStrings.NO)}"
            };
            newDevice.Items.Add(stageAfterOperation);

            List<TreeViewItemModel> treeViewItems = new List<TreeViewItemModel>();
            treeViewItems.Add(templateDevice);
            treeViewItems.Add(newDevice);

            SummaryModel summaryModel = new SummaryModel()
            {
                TreeView = treeViewItems,
                ShowFinishButton = true
            };
            // The copy, replace and apply-config summaries all reuse the Summary partial view with
            // their own tree.
            return PartialView(ActionSummary, summaryModel);
        }

        #endregion Copy Device

        #region Replace Device

        public ActionResult Replace(int deviceToReplaceID, String deviceToReplaceName, int deviceToReplaceDeviceTypeID)
        {
            var deviceReplaceModel = DeviceManager.InitReplace(deviceToReplaceID, deviceToReplaceName, deviceToReplaceDeviceTypeID, ZenveVikServer);
            deviceReplaceModel.ExchangeDevice.Label = GuiStrings.EXCHANGE_DEVICE;
            return View(deviceReplaceModel);
        }

        [HttpPost]
        public ActionResult Replace(DeviceReplaceViewModel model)
        {
            // If an existing device is picked as the exchange device, any typed-in identifiers for
            // a new device are dropped. This way the manager only sees the one choice the user
            // made.
            if (model.ExchangeDeviceIsExisting)
            {
                model.ExchangeDeviceIdentifiers = null;
            }
            var replaceViewModel = DeviceManager.ReplaceDevice(model, ZenveVikServer);
            return Json(replaceViewModel, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ReplaceSummary(DeviceReplaceViewModel model)
        {
            var summaryModel = new SummaryModel();
            // Keeping the device name means the device being replaced is deleted, so the summary
            // shows a warning and marks its operation as delete.
            if (model.KeepDeviceName)
            {
                summaryModel.SpecialMessage = GuiStrings.DEVICE_TO_REPLACE_WILL_BE_DELETED_DESCRIPTION;
            }
            var treeViewItems = new List<TreeViewItemModel>();

            TreeViewItemModel deviceToReplaceNode = new TreeViewItemModel()
            {
                Text = NameStrings.DEVICE_TO_REPLACE_NAME,
                Items = new List<TreeViewItemModel>(),
                Expanded = true
            };
            TreeViewItemModel deviceToReplaceStateNode = new TreeViewItemModel();
            if (model.KeepDeviceName)
            {
                deviceToReplaceStateNode.Text = $"{GuiStrings.OPERATION}: {GuiStrings.DELETE}";
            }
            else
            {
                deviceToReplaceStateNode.Text = $"{GuiStrings.OPERATION}: {GuiStrings.NO_CHANGE}";
            }
            deviceToReplaceNode.Items.Add(deviceToReplaceStateNode);
            TreeViewItemModel deviceToReplaceNameNode = new TreeViewItemModel()
            {
                Text = $"{NameStrings.NAME}: {model.DeviceToReplaceName}"
            };
            deviceToReplaceNode.Items.Add(deviceToReplaceNameNode);
            treeViewItems.Add(deviceToReplaceNode);

            TreeViewItemModel exchangeDeviceNode = new TreeViewItemModel()
            {
                Text = GuiStrings.EXCHANGE_DEVICE,
                Items = new List<TreeViewItemModel>(),
                Expanded = true
            };
            TreeViewItemModel exchangeDeviceTaskNode = new TreeViewItemModel();
            TreeViewItemModel exchangeDeviceNameNode = null;
            TreeViewItemModel exchangeDeviceToReplaceNameNode = new TreeViewItemModel();
            TreeViewItemModel exchangeDeviceMacNode = new TreeViewItemModel();
            TreeViewItemModel exchangeDeviceSmBiosNode = new TreeViewItemModel();
            TreeViewItemModel copyCollectionMembershipsNode = new TreeViewItemModel();
            TreeViewItemModel copyPrimaryUsersNode = new TreeViewItemModel();
            TreeViewItemModel stageNode = new TreeViewItemModel();            

            if (model.ExchangeDeviceIsExisting)
            {
                // The model carries only the selected ID and name of the exchange device. The
                // device is loaded here so its MAC address and SMBIOS GUID can be shown.
                var exchangeDevice = DeviceManager.GetDevice(model.ExchangeDevice.SelectedDeviceID, ZenveVikServer);

                // Keeping the name means the exchange device takes over the name of the device
                // being replaced, so both its current name and its new name are listed.
                if (model.KeepDeviceName)
                {
                    exchangeDeviceTaskNode.Text = $"{GuiStrings.OPERATION}: {GuiStrings.REPLACE_CONFIGURATION}";

                    exchangeDeviceNameNode = new TreeViewItemModel
                    {
                        Text = $"{GuiStrings.NAME}: {model.ExchangeDevice.SelectedDeviceName}"
                    };
                    exchangeDeviceToReplaceNameNode.Text = $"{GuiStrings.NEW_NAME} ({NameStrings.DEVICE_TO_REPLACE_NAME}): {model.DeviceToReplaceName}";
                }
                else
                {
                    exchangeDeviceTaskNode.Text = $"{GuiStrings.OPERATION}: {GuiStrings.REPLACE_CONFIGURATION}";
                    exchangeDeviceToReplaceNameNode.Text = $"{GuiStrings.NAME} ({GuiStrings.EXCHANGE_DEVICE}): {model.ExchangeDevice.SelectedDeviceName}";
                }

                exchangeDeviceMacNode.Text = $"{NameStrings.MAC_ADDRESS} ({GuiStrings.EXCHANGE_DEVICE}): {((exchangeDevice.MacAddress == null) ? "-" : exchangeDevice.MacAddress)}";
                exchangeDeviceSmBiosNode.Text = $"{NameStrings.SMBIOS_GUID} ({GuiStrings.EXCHANGE_DEVICE}): {((!exchangeDevice.SmBiosGuid.HasValue) ? "-" : exchangeDevice.SmBiosGuid.ToString())}";
            }
            else
            {
                exchangeDeviceTaskNode.Text = $"{GuiStrings.OPERATION}: {GuiStrings.CREATE}";
                // A newly created exchange device gets either the old device's name or the name
                // typed for it, depending on whether the name is kept.
                if (model.KeepDeviceName)
                {
                    exchangeDeviceToReplaceNameNode.Text = $"{GuiStrings.NAME} ({NameStrings.DEVICE_TO_REPLACE_NAME}): {model.DeviceToReplaceName}";
                }
                else
                {
                    exchangeDeviceToReplaceNameNode.Text = $"{GuiStrings.NAME} ({GuiStrings.EXCHANGE_DEVICE}): {model.ExchangeDeviceIdentifiers.Name}";
                }
                exchangeDeviceMacNode.Text = $"{NameStrings.MAC_ADDRESS} ({GuiStrings.EXCHANGE_DEVICE}): {((model.ExchangeDeviceIdentifiers.MacAddress == null) ? "-" : model.ExchangeDeviceIdentifiers.MacAddress)}";
                exchangeDeviceSmBiosNode.Text = $"{NameStrings.SMBIOS_GUID} ({GuiStrings.EXCHANGE_DEVICE}): {((!model.ExchangeDeviceIdentifiers.SmBiosGuid.HasValue) ? "-" : model.ExchangeDeviceIdentifiers.SmBiosGuid.ToString())}";
            }

            copyCollectionMembershipsNode.Text = $"{NameStrings.COPY_COLLECTION_MEMBERSHIPS} ({NameStrings.DEVICE_TO_REPLACE_NAME})";
            copyPrimaryUsersNode.Text = $"{NameStrings.COPY_PRIMARY_USERS} ({NameStrings.DEVICE_TO_REPLACE_NAME})";
            stageNode.Text = $"{NameStrings.STAGE_AFTER_OPERATION}: {((model.CopyOptions.StageAfterOperation) ? GuiStrings.YES : GuiStrings.NO)}";            

            exchangeDeviceNode.Items.Add(exchangeDeviceTaskNode);
            // A separate name node exists only when an existing exchange device is renamed. In
            // every other case the name line below carries the name.
            if (exchangeDeviceNameNode != null)
            {
                exchangeDeviceNode.Items.Add(exchangeDeviceNameNode);
            }
            exchangeDeviceNode.Items.Add(exchangeDeviceToReplaceNameNode);
            exchangeDeviceNode.Items.Add(exchangeDeviceMacNode);
            exchangeDeviceNode.Items.Add(exchangeDeviceSmBiosNode);
            exchangeDeviceNode.Items.Add(copyCollectionMembershipsNode);
            exchangeDeviceNode.Items.Add(copyPrimaryUsersNode);
            exchangeDeviceNode.Items.Add(stageNode);

            treeViewItems.Add(exchangeDeviceNode);
            summaryModel.TreeView = treeViewItems;
            summaryModel.ShowFinishButton = true;
            return PartialView(ActionSummary, summaryModel);
        }

        #endregion Replace Device

        #region ApplyConfig

        public ActionResult ApplyConfig(int deviceToApplyConfigID, String deviceToApplyConfigName)
        {
            var model = DeviceManager.InitApplyConfig(deviceToApplyConfigID, deviceToApplyConfigName);
            model.TemplateDevice.Label = GuiStrings.TEMPLATE_DEVICE;

            return View(model);
        }

        [HttpPost]
        public ActionResult ApplyConfig(ApplyConfigViewModel model)
        {
            var applyConfigViewModel = DeviceManager.ApplyConfig(model, this, ZenveVikServer);
            return Json(applyConfigViewModel, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ApplyConfigValidateDeviceName(ApplyConfigViewModel model)
        {
            bool success = true;
            DeviceType devType = DeviceTypeManager.GetDeviceType(model.TemplateDevice.SelectedDeviceTypeID, ZenveVikServer);
            // An empty or missing pattern accepts any name. Regex.IsMatch also succeeds on a
            // partial match unless the pattern itself is anchored.
            if (!String.IsNullOrEmpty(devType.DeviceNameValidationPattern))
            {
                success = Regex.IsMatch(model.TargetDeviceName ?? String.Empty, devType.DeviceNameValidationPattern);
            }
            // The pattern is returned together with the result so the client can show which format
            // the name must follow.
            return Json(new { success = success, pattern = devType.DeviceNameValidationPattern });
        }

        [HttpPost]
        public ActionResult ApplyConfigSummary(ApplyConfigViewModel model)
        {
            var summaryModel = new SummaryModel();
            var treeViewItems = new List<TreeViewItemModel>();

            TreeViewItemModel templateDeviceNode = new TreeViewItemModel()
            {
                Text = GuiStrings.TEMPLATE_DEVICE,
                Items = new List<TreeViewItemModel>(),
                Expanded = true
            };
            TreeViewItemModel templateDeviceNameNode = new TreeViewItemModel
            {
                Text = $"{NameStrings.NAME}: {model.TemplateDevice.SelectedDeviceName}"
            };
            templateDeviceNode.Items.Add(templateDeviceNameNode);
            treeViewItems.Add(templateDeviceNode);

            var targetDeviceNode = new TreeViewItemModel()
            {
                Text = NameStrings.TARGET_DEVICE_NAME,
                Items = new List<TreeViewItemModel>(),
                Expanded = true
            };
            TreeViewItemModel targetDeviceNameNode = new TreeViewItemModel()
            {
                Text = $"{NameStrings.NAME}: {model.TargetDeviceName}"
            };
            targetDeviceNode.Items.Add(targetDeviceNameNode);
            TreeViewItemModel copyCollectionMembershipsNode = new TreeViewItemModel()
            {
                Text = $"{NameStrings.COPY_COLLECTION_MEMBERSHIPS}: {((model.CopyOptions.CopyCollectionMemberships) ? GuiStrings.YES : GuiStrings.NO)}"
            };
            targetDeviceNode.Items.Add(copyCollectionMembershipsNode);
            TreeViewItemModel copyPrimaryUsersNode = new TreeViewItemModel()
            {
                Text = $"{NameStrings.COPY_PRIMARY_USERS}: {((model.CopyOptions.CopyPrimaryUsers) ? GuiStrings.YES : GuiStrings.NO)}"
            };
            targetDeviceNode.Items.Add(copyPrimaryUsersNode);
            TreeViewItemModel stageNode = new TreeViewItemModel()
            {
                Text = $"{NameStrings.STAGE_AFTER_OPERATION}: {((model.CopyOptions.StageAfterOperation) ? GuiStrings.YES : GuiStrings.NO)}"
            };
            targetDeviceNode.Items.Add(stageNode);
            treeViewItems.Add(targetDeviceNode);

            summaryModel.TreeView = treeViewItems;
            summaryModel.ShowFinishButton = true;
            return PartialView(ActionSummary, summaryModel);
        }

        #endregion ApplyConfig

        #region Device Status

        public ActionResult DeviceState(int deviceID)
        {
            Webpage.Models.DeviceStateInfo deviceState = DeviceManager.GetDeviceStateInfo(deviceID, ZenveVikServer);
            return PartialView(deviceState);
        }

        #endregion Device Status

        #region Device Action

        public ActionResult ListDeviceActions(int deviceTypeID)
        {
            DeviceType deviceType = DeviceTypeManager.GetDeviceType(deviceTypeID, ZenveVikServer);
            // Actions are sorted by group name and then by name, so actions in the same group
            // appear next to each other.
            return Json(deviceType.DeviceActions.OrderBy(a => a.GroupName).ThenBy(a => a.Name), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult GetDeviceAction(int deviceID, int actionID, String command, int context)
        {
            var result = DeviceManager.RunDeviceAction(
                deviceID,
                actionID,
                command,
                context,
                ZenveVikServer);

            return Json(result);
        }

        [HttpPost]
        public ActionResult GetServerDeviceActionResult(int resultID)
        {
            var result = DeviceManager.GetDeviceActionResult(resultID, ZenveVikServer);
            return Json(result);
        }


        #endregion Device Action

        #region Bundle Management

        public ActionResult GetDeviceSelectionItems(string searchString, string deviceToReplaceName)
        {
            var items = DeviceManager.GetDeviceSelectionItems(searchString, deviceToReplaceName, ZenveVikServer);
            return Json(items);
        }

        #endregion Bundle Management

        #region StatusViewer

        public ActionResult StatusViewer(StatusViewerViewModel model)
        {
            return View(model);
        }

        public ActionResult ListStatusViewerMessages([DataSourceRequest] DataSourceRequest request, String deviceName, 
                                                     String searchString, int? severity)
        {
            //get device info
            var device = DeviceManager.GetDeviceInfo(deviceName, ZenveVikServer);

            //get messages from the service
            ICollection<StatusViewerMessage> messages;
            // An unknown device name gives an empty message list rather than an error, so the grid
            // just shows no rows.
            if (device != null)
            {
                messages = DeviceManager.ListStatusViewerMessages(device.ID, ZenveVikServer);
            }
            else
            {
                messages = new List<StatusViewerMessage>();
            }

            //filter for search string and severity        
            if (!String.IsNullOrEmpty(searchString))
            {
                // Both sides are lower-cased, so the match ignores case. An empty or null search
                // string skips this filter and keeps every message.
                messages = messages.Where(m => m.MessageDescription.ToLower().Contains(searchString.ToLower())).ToList();
	        }
	        if (severity != null)
	        {
                // The boxed int? is checked against the enum's defined values. Any number outside
                // that set falls back to All, so an unknown severity shows every message instead
                // of throwing or returning an empty list.
                StatusViewerMessageSeverity svs = Enum.IsDefined(typeof(StatusViewerMessageSeverity), severity) ? (StatusViewerMessageSeverity)severity.Value : StatusViewerMessageSeverity.All;
                // All means no severity filter.
                if (svs != StatusViewerMessageSeverity.All)
                {
                    messages = messages.Where(m => m.Severity == svs).ToList();
                } 
	        }
	        return Json(messages.ToDataSourceResult(request));
        }

        public ActionResult ServerDeviceActionResult(int resultID, String actionName)
        {
            ViewBag.DialogID = "deviceactionresult";
            var result = DeviceManager.GetDeviceActionResult(resultID, ZenveVikServer);
            ViewBag.DeviceActionName = actionName;
            return PartialView(result);
        }

        #endregion StatusViewer

        #region Software State

        public ActionResult SoftwareState(int deviceID, string deviceName)
        {
            SoftwareStateInfo softwareState = SoftwareStateManager.GetSoftwareStateInfo(new Webpage.Models.ResourceInfo(Webpage.Models.ResourceType.Device, deviceID, deviceName), ZenveVikServer);
            return PartialView(softwareState);
        }

        #endregion Software State

        #region Staging State

        [HttpPost]
        public ActionResult Stage(List<Webpage.Models.Device> devices)
        {
            ViewBag.DialogID = "stagedevice";
            return View(devices);
        }

        [HttpPost]
        public ActionResult ConfirmStage(List<Webpage.Models.Device> devices, bool clearPxeFlag, bool removeFromUninstallCollection)
        {
            // Only the device IDs are passed on, together with the two staging options chosen in
            // the dialog.
            var requestResult = DeviceManager.StageDevices(
                devices.Select(d => d.ID),
                clearPxeFlag,
                removeFromUninstallCollection,
                ZenveVikServer);
            return Json(requestResult, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ConfirmStagingState(int deviceID)
        {
            // The single device is wrapped in a list because the manager confirms staging states
            // in batches.
            var requestResult = DeviceManager.ConfirmStagingStates(new List<int>() { deviceID }, ZenveVikServer);
            return Json(requestResult, JsonRequestBehavior.AllowGet);
        }

        public ActionResult StagingState(int deviceID)
        {
            StagingSummaryStateInfo stagingState = StagingStateManager.GetSummaryState(deviceID, ZenveVikServer);
            return PartialView(stagingState);
        }

        #endregion Staging State

        public ActionResult ShowDeviceGroupCompliance(DeviceCreateViewModel deviceModel)
        {
            var device = deviceModel.Device;
            var deviceGroupCompliance = DeviceManager.GetDeviceGroupComplianceTree(device, ZenveVikServer);
            return PartialView(deviceGroupCompliance.GetNodes());
        }

        [HttpPost]
        public ActionResult Sync(List<int> deviceIDs)
        {
            var requestResult = DeviceManager.SyncDevices(deviceIDs, ZenveVikServer);
            return Json(requestResult, JsonRequestBehavior.AllowGet);
        }

        #region Windows Update State

        public ActionResult UpdateState(int deviceID)
        {
            WindowsUpdateSummaryState windowsUpdateState = DeviceManager.GetWindowsUpdateSummaryState(deviceID, ZenveVikServer);
            return PartialView(windowsUpdateState);
        }

        #endregion Windows Update State


        public ActionResult ListUserInfos([DataSourceRequest] DataSourceRequest request, String searchString)
        {
            var userInfos = UserManager.ListUserInfos(ZenveVikServer, searchString, false, request);
            // The user list is paged on the server here as well, so the page is reset to 1 to keep
            // ToDataSourceResult from skipping rows that are already gone.
            request.Page = 1;
            var result = userInfos.Items.ToDataSourceResult(request);
            // The total is the filtered count from the server, not the size of the current page,
            // so the pager shows the right number of pages.
            result.Total = userInfos.NumItemsFiltered;
            return Json(result);
        }

        public ActionResult SearchHelp()
        {
            ICollection<string> propertyNames = DeviceSearchConditionArgumentParser.Instance.PropertyNames;
            return PartialView(propertyNames);
        }


        #region Overrides Of Parent

        /// <summary>
        /// This list maps each action name to the permission that guards it. Some actions appear
        /// more than once: the device picker is listed under both replace and apply-config, and the
        /// user list under both add and edit. This lets each of those wizards reach them.
        /// </summary>
        protected override IEnumerable<KeyValuePair<String, String>> GetControllerPermissions()
        {
            return new List<KeyValuePair<String, String>>()
            {
                //devices
                new KeyValuePair<String, String>(ActionIndex, "Device_Index"),
                new KeyValuePair<String, String>(ActionListDeviceInfos, "Device_Index"),
                new KeyValuePair<String, String>(ActionDeviceState, "Device_Index"),
                new KeyValuePair<String, String>(ActionSoftwareState, "Device_Index"),
                new KeyValuePair<String, String>(ActionStagingState, "Device_Index"),
                new KeyValuePair<String, String>(ActionUpdateState, "Device_Index"),
                new KeyValuePair<String, String>(ActionListDeviceActions, "Device_Index"),
                new KeyValuePair<String, String>(ActionSearchHelp, "Device_Index"),
                new KeyValuePair<String, String>(ActionCreate, "Device_Add"),
                new KeyValuePair<String, String>(ActionSummary, "Device_Add"),
                new KeyValuePair<String, String>(ActionListUserInfos, "Device_Add"),
                new KeyValuePair<String, String>(ActionCopy, "Device_Copy"),
                new KeyValuePair<String, String>(ActionCopySummary, "Device_Copy"),
                new KeyValuePair<String, String>(ActionGetDeviceSelectionItems, "Device_Replace"),
                new KeyValuePair<String, String>(ActionGetDeviceSelectionItems, "Device_ApplyConfig"),
                new KeyValuePair<String, String>(ActionReplace, "Device_Replace"),
                new KeyValuePair<String, String>(ActionReplaceSummary, "Device_Replace"),
                new KeyValuePair<String, String>(ActionApplyConfig, "Device_ApplyConfig"),
                new KeyValuePair<String, String>(ActionApplyConfigSummary, "Device_ApplyConfig"),
                new KeyValuePair<String, String>(ActionApplyConfigValidateDeviceName, "Device_ApplyConfig"),
                new KeyValuePair<String, String>(ActionShowDeviceGroupCompliance, "Device_Edit"),
                new KeyValuePair<String, String>(ActionEdit, "Device_Edit"),
                new KeyValuePair<String, String>(ActionListUserInfos, "Device_Edit"),
                new KeyValuePair<String, String>(ActionDelete, "Device_Delete"),
                new KeyValuePair<String, String>(ActionMultipleDelete, "Device_Delete"),
                new KeyValuePair<String, String>(ActionConfirmMultipleDelete, "Device_Delete"),
                //devices - available
                new KeyValuePair<String, String>(ActionListAvailableDeviceInfos, "AvailableDevice_Index"),
                new KeyValuePair<String, String>(ActionAvailable, "AvailableDevice_Index"),
                //device actions
                new KeyValuePair<String, String>(ActionGetDeviceAction, "Device_RunDeviceActions"),
                new KeyValuePair<String, String>(ActionGetServerDeviceActionResult, "Device_RunDeviceActions"),
                new KeyValuePair<String, String>(ActionServerDeviceActionResult, "Device_RunDeviceActions"),
                //status viewer
                new KeyValuePair<String, String>(ActionStatusViewer, "Device_StatusViewer"),
                new KeyValuePair<String, String>(ActionListStatusViewerMessages, "Device_StatusViewer"),
                //Staging state
                new KeyValuePair<String, String>(ActionStage, "Device_Stage"),
                new KeyValuePair<String, String>(ActionConfirmStage, "Device_Stage"),
                new KeyValuePair<String, String>(ActionConfirmStagingState, "Device_ConfirmStagingState"),
                //Sync
                new KeyValuePair<String, String>(ActionSync, "Device_Sync")
            };
        }

        #endregion Overrides Of Parent

        #region Helper
        /// <summary>
        /// This turns the query-string filters into ViewBag values that the device grid uses for
        /// its first search.
        /// </summary>
        private void HandleFilterParameters(string filterName, string filterDeviceType, 
                                            int? filterUpdateComplianceFrom, int? filterUpdateComplianceTo,
                                            string filterStagingState, string filterDeviceState, string filterSoftwareState,
                                            string filterString, bool useOrSearch)
        {
            //reset filter
            ViewBag.FilterSearchString = string.Empty;

            if (filterName != null)
            {
                // Only one source fills the initial search string. A name filter wins over a
                // device-type filter, and both win over a free filter string. For example, if both
                // filterName and filterString are given, only Name='...' is used.
                ViewBag.FilterSearchString = $"Name='{filterName}'";
            }
            else if (filterDeviceType != null)
            {
                ViewBag.FilterSearchString = $"DeviceType='{filterDeviceType}'";
            }
            else if (!String.IsNullOrEmpty(filterString))
            {
                ViewBag.FilterSearchString = filterString;
            }

            //multiple criterias should be combined with OR?
            if (useOrSearch)
            {
                // UseOrSearch is set only when the flag is true. Otherwise it stays unset, and the
                // view treats that as combining criteria with AND.
                ViewBag.UseOrSearch = true;
            }

            //update compliance range
            ViewBag.FilterUpdateComplianceFrom = filterUpdateComplianceFrom;
            // Either bound may be null, which means that side of the compliance range is open.
            ViewBag.FilterUpdateComplianceTo = filterUpdateComplianceTo;

            //filter for staging state
            if (filterStagingState != null)
            {
                // Each state filter is a JSON array of integers, for example "[1,3]". Malformed
                // input is only logged, the matching ViewBag entry stays unset, and the page still
                // loads.
                try
                {
                    int[] stagingStateInts = JsonConvert.DeserializeObject<int[]>(filterStagingState);
                    // The integers are cast to the enum without a range check, so a number with no
                    // named value passes through as it is.
                    ViewBag.VisibleStagingStates = stagingStateInts.Select(x => (StagingState)x).ToList();
                }
                catch (Exception ex)
                {
                    Log.Warn("Parsing Error for Filter Parameter \"filterStagingState\"", ex);
                }
            }

            //filter for device state
            if (filterDeviceState != null)
            {
                try
                {
                    int[] deviceStateInts = JsonConvert.DeserializeObject<int[]>(filterDeviceState);
                    ViewBag.VisibleDeviceStates = deviceStateInts.Select(x => (Webpage.Models.DeviceState)x).ToList();
                }
                catch (Exception ex)
                {
                    Log.Warn("Parsing Error for Filter Parameter \"filterDeviceState\"", ex);
                }
            }

            //filter for software state
            if (filterSoftwareState != null)
            {
                try
                {
                    int[] softwareStateInts = JsonConvert.DeserializeObject<int[]>(filterSoftwareState);
                    ViewBag.VisibleSoftwareStates = softwareStateInts.Select(x => (SoftwareState)x).ToList();
                }
                catch (Exception ex)
                {
                    Log.Warn("Parsing Error for Filter Parameter \"filterSoftwareState\"", ex);
                }
            }
        }
        #endregion Helper
    }
}
