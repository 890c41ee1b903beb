using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using SortDescriptor = Kendo.Mvc.SortDescriptor;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    public static class DeviceManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static ICollection<DeviceGroupComplianceValue> ValidateDeviceGroupCompliance(Device device,
            IZenveVikServer zenveVikServer)
        {
            var serviceDevice = device.ToServiceObject();

            var serviceResult = zenveVikServer.DeviceManager.ListDeviceGroupComplianceValues(serviceDevice);

            var result = new List<DeviceGroupComplianceValue>();
            foreach (var serviceRes in serviceResult)
            {
                var converted = DeviceGroupComplianceValue.ConvertFromServiceObject(serviceRes);
                result.Add(converted);
            }

            return result;
        }

        public static Device ChangeDeviceType(int deviceID, int newDeviceTypeID, IZenveVikServer zenveVikServer)
        {
            var device = zenveVikServer.DeviceManager.GetDevice(deviceID);

            var template = zenveVikServer.DeviceManager.CreateDeviceTemplate(newDeviceTypeID);

            template.ID = device.ID;
            template.Name = device.Name;
            template.MacAddress = device.MacAddress;
            template.SMBiosGuid = device.SMBiosGuid;
            template.PrimaryUsers = device.PrimaryUsers;
            template.DeviceNameValidationPattern = device.DeviceNameValidationPattern;

            foreach (var deviceVariableAssignment in device.DeviceVariableAssignments)
            {
                // add params to new device template with equal device variable names
                var packageVariableAssignment =
                    template.DeviceVariableAssignments.SingleOrDefault(
                        x =>
                            x.DeviceVariable.VariableName.Equals(deviceVariableAssignment.DeviceVariable.VariableName,
                                StringComparison.InvariantCultureIgnoreCase));
                string validatedValue;
                if (packageVariableAssignment != null &&
                    deviceVariableAssignment.ValidateValue(deviceVariableAssignment.Value, out validatedValue))
                {
                    packageVariableAssignment.Value = validatedValue;
                }
            }

            return Device.ConvertFromServiceObject(template);
        }

        public static Device GetDevice(int deviceID, IZenveVikServer zenveVikServer)
        {
            return Device.ConvertFromServiceObject(zenveVikServer.DeviceManager.GetDevice(deviceID));
        }

        public static WindowsUpdateSummaryState GetWindowsUpdateSummaryState(int deviceID, IZenveVikServer zenveVikServer)
        {
            return
                WindowsUpdateSummaryState.ConvertFromServiceObject(
                    zenveVikServer.WindowsUpdateManager.GetWindowsUpdateSummaryState(deviceID));
        }

        public static DeviceInfo GetDeviceInfo(int deviceID, IZenveVikServer zenveVikServer)
        {
            var filters = new List<Common.Filter>();
            filters.Add(new Common.Filter
            {
                PropertyName = DeviceFilterProperty.ID.ToString(),
                Value = deviceID,
                Option = FilterOption.Equal,
                IgnoreCase = false
            });

            var searchFilters = new FilterSet()
            {
                Filters = filters,
                LogicalOperator = LogicalOperator.And
            };

            var dateRequest = new DataRequest()
            {
                SearchFilter = searchFilters,
                FieldFilters = null,
                SortOrder = null,
                Skip = 0,
                Take = 1
            };

            var deviceInfos = zenveVikServer.DeviceManager.ListDeviceInfos(dateRequest);

            DeviceInfo deviceInfo = null;
            if (deviceInfos.Items != null && deviceInfos.Items.Any())
            {
                deviceInfo = DeviceInfo.ConvertFromServiceObject(deviceInfos.Items.FirstOrDefault());
            }

            return deviceInfo;
        }

        public static DeviceInfo GetDeviceInfo(string deviceName, IZenveVikServer zenveVikServer)
        {
            var filters = new List<Common.Filter>();
            filters.Add(new Common.Filter
            {
                PropertyName = DeviceFilterProperty.Name.ToString(),
                Value = deviceName,
                Option = FilterOption.Equal,
                IgnoreCase = true
            });

            var searchFilters = new FilterSet()
            {
                Filters = filters,
                LogicalOperator = LogicalOperator.And
            };

            var dateRequest = new DataRequest()
            {
                SearchFilter = searchFilters,
                Skip = 0,
                Take = 1
            };

            var deviceInfos = zenveVikServer.DeviceManager.ListDeviceInfos(dateRequest);

            DeviceInfo deviceInfo = null;
            if (deviceInfos.Items != null && deviceInfos.Items.Any())
            {
                deviceInfo = DeviceInfo.ConvertFromServiceObject(deviceInfos.Items.FirstOrDefault());
            }

            return deviceInfo;
        }

        public static DeviceCreateViewModel GenerateDeviceCreateViewModel(int deviceTypeID, int templateDeviceID,
            CreateMode createMode, IZenveVikServer zenveVikServer)
        {
            var viewModel = new DeviceCreateViewModel();
            viewModel.CreateMode = createMode;

            viewModel.DeviceTypes = DeviceTypeManager.ListDeviceTypeInfos(zenveVikServer);

            if (viewModel.DeviceTypes.Count() <= 0)
            {
                viewModel.DeviceTypes = new List<DeviceTypeInfo>();
                viewModel.Device = new Models.Device();
            }
            else
            {
                if (deviceTypeID == 0)
                {
                    var deviceType = viewModel.DeviceTypes.FirstOrDefault();
                    deviceTypeID = deviceType == null ? 0 : deviceType.ID;
                }
                viewModel.Device = Device.ConvertFromServiceObject(zenveVikServer.DeviceManager.CreateDeviceTemplate(deviceTypeID));

                if (createMode == CreateMode.Integrate)
                {
                    // get default device template
                    viewModel.Device =
                        Device.ConvertFromServiceObject(zenveVikServer.DeviceManager.CreateDeviceTemplate(deviceTypeID));

                    // merge device attributes if integrating a new device
                    if (templateDeviceID != 0 && createMode == CreateMode.Integrate)
                    {
                        // after integrating the template gets populated 
                        viewModel.AvailableDevice =
                            AvailableDevice.ConvertFromServiceObject(zenveVikServer.DeviceManager.GetAvailableDevice(templateDeviceID));
                        viewModel.Device = MergeDeviceTemplateWithAvailableDevice(viewModel.Device,
                            viewModel.AvailableDevice);

                        var macAddresses = new List<SelectListItem>();
                        foreach (var networkController in viewModel.AvailableDevice.NetworkControllers)
                        {
                            macAddresses.Add(new SelectListItem
                            {
                                Text = networkController.DisplayName,
                                Value = networkController.MacAddress
                            });
                        }
                        viewModel.NetworkControllers = macAddresses;
                    }
                    // order DeviceVariableAssignments
                    viewModel.Device.DeviceVariableAssignments =
                        viewModel.Device.DeviceVariableAssignments.OrderBy(v => v.DeviceVariable.SortOrder)
                            .ThenBy(v => v.DeviceVariable.VariableDisplayName)
                            .ToList();
                }
            }

            return viewModel;
        }

        public static RequestResultViewModel CreateDevice(Device device, Controller controller, bool stageAfterCreation,
            IZenveVikServer zenveVikServer)
        {
            // make sure mac address is always written uppercase
            device.MacAddress = device.MacAddress != null ? device.MacAddress.ToUpper() : null;

            return SaveDevice(device, controller, stageAfterCreation, zenveVikServer);
        }

        public static RequestResultViewModel EditDevice(Device device, Controller controller, IZenveVikServer zenveVikServer)
        {
            return SaveDevice(device, controller, false, zenveVikServer);
        }

        public static RequestResultViewModel DeleteDevice(int deviceID, bool deleteSccmObject, IZenveVikServer zenveVikServer)
        {
            var device = GetDeviceInfo(deviceID, zenveVikServer);

            var deleteResult = new RequestResultViewModel();

            deleteResult.ObjectID = deviceID;
            deleteResult.ObjectName = device.Name;

            try
            {
                zenveVikServer.DeviceManager.DeleteDevice(deviceID, deleteSccmObject);

                deleteResult.Status = RequestResultState.Success;
                deleteResult.Message = string.Format(GuiStrings.WAS_MARKED_FOR_DELETION_SUCCESSFULLY,
                    GuiStrings.DEVICE + " " + device.Name);
            }
            catch (EcmServerException ex)
            {
                deleteResult.Status = RequestResultState.Error;
                deleteResult.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE,
                    GuiStrings.DEVICE + " " + device.Name);
                var serverMessage = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                deleteResult.ErrorMessage = !string.IsNullOrEmpty(serverMessage) ? serverMessage : ex.ErrorCode;

                Log.Warn(deleteResult.Message, ex);
            }
            catch (Exception ex)
            {
                deleteResult.Status = RequestResultState.Error;
                deleteResult.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE,
                    GuiStrings.DEVICE + " " + device.Name);
                deleteResult.ErrorMessage = ExceptionStrings.DELETE_DEVICE_FAILED;

                Log.Error(deleteResult.Message, ex);
            }

            return deleteResult;
        }

        public static RequestResultViewModel DeleteMultipleDevices(IEnumerable<int> deviceIDs, bool deleteSccmObject,
            IZenveVikServer zenveVikServer)
        {
            var deleteResult = new RequestResultViewModel();

            try
            {
                foreach (int deviceID in deviceIDs)
                {
                    zenveVikServer.DeviceManager.DeleteDevice(deviceID, deleteSccmObject);
                }

                deleteResult.Status = RequestResultState.Success;
                deleteResult.Message = string.Format(GuiStrings.WAS_MARKED_FOR_DELETION_SUCCESSFULLY, GuiStrings.DEVICE);
            }
            catch (EcmServerException ex)
            {
                deleteResult.Status = RequestResultState.Error;
                deleteResult.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE,
                    GuiStrings.DEVICE);
                var serverMessage = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                deleteResult.ErrorMessage = !string.IsNullOrEmpty(serverMessage) ? serverMessage : ex.ErrorCode;

                Log.Warn(deleteResult.Message, ex);
            }
            catch (Exception ex)
            {
                deleteResult.Status = RequestResultState.Error;
                deleteResult.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE,
                    GuiStrings.DEVICE);
                deleteResult.ErrorMessage = ExceptionStrings.DELETE_DEVICE_FAILED;

                Log.Error(deleteResult.Message, ex);
            }

            return deleteResult;
        }

        public static ICollection<DeviceInfo> GetDeviceInfosByID(List<int> ids, IZenveVikServer zenveVikServer)
        {
            ListResult<Common.Devices.DeviceInfo> serviceActions = null;

            if (ids != null && ids.Any())
            {
                var filters = new List<Common.Filter>();

                foreach (var id in ids)
                {
                    filters.Add(new Common.Filter
                    {
                        PropertyName = DeviceFilterProperty.ID.ToString(),
                        Value = id,
                        Option = FilterOption.Equal,
                        IgnoreCase = false
                    });
                }

                FilterSet searchFilters = new FilterSet
                {
                    Filters = filters,
                    LogicalOperator = LogicalOperator.Or
                };

                var dataRequest = new DataRequest
                {
                    SearchFilter = searchFilters,
                    Skip = 0,
                    Take = ids.Count
                };

                serviceActions = zenveVikServer.DeviceManager.ListDeviceInfos(dataRequest);
            }

            var actions = new List<DeviceInfo>();
            if (serviceActions != null && serviceActions.Items != null)
            {
                foreach (var action in serviceActions.Items)
                {
                    var converted = DeviceInfo.ConvertFromServiceObject(action);
                    actions.Add(converted);
                }
            }

            return actions;
        }

        public static ListResult<DeviceInfo> ListDeviceInfos(IZenveVikServer zenveVikServer, string searchString = null,
            bool useOrToCombineSearchCriteria = false, DataSourceRequest dataSourceRequest = null)
        {
            Log.Debug("ListDeviceInfos");
            FilterSet serviceDeviceFilters = null;
            List<FilterSet> serviceFilters = null;
            IList<OrderDefinition<string>> serviceOrder = null;
            int skip = 0;
            int take = Int32.MaxValue;

            if (!string.IsNullOrEmpty(searchString))
            {
                var serviceResult = BuildSearchConditionExpression(searchString, useOrToCombineSearchCriteria);

                // A search string that fails to parse yields null, so the listing then runs
                // without a search filter.
                if (serviceResult != null)
                {
                    serviceDeviceFilters = new FilterSet()
                    {
                        Filters = serviceResult.Filters,
                        LogicalOperator = serviceResult.LogicalOperator
                    };
                }
            }

            if (dataSourceRequest != null)
            {
                if (dataSourceRequest.Filters != null && dataSourceRequest.Filters.Any())
                {
                    serviceFilters = FilterHelper.CreateFilterSets(dataSourceRequest.Filters,
                        FilterHelper.GetFilterCreator(GetDeviceInfoPropertyTransformations()));
                }

                if (dataSourceRequest.Sorts != null && dataSourceRequest.Sorts.Any())
                {
                    serviceOrder = dataSourceRequest.Sorts.ToOrderDefinition();
                }

                skip = (dataSourceRequest.Page - 1) * dataSourceRequest.PageSize;
                take = dataSourceRequest.PageSize;
            }

            var serviceRequest = new DataRequest()
            {
                SearchFilter = serviceDeviceFilters,
                FieldFilters = serviceFilters,
                SortOrder = serviceOrder,
                Skip = skip,
                Take = take
            };

            ListResult<Common.Devices.DeviceInfo> serviceResult1 =
                zenveVikServer.DeviceManager.ListDeviceInfos(serviceRequest);

            var result = new ListResult<DeviceInfo>();

            result.Items =
                serviceResult1.Items.AsParallel().AsOrdered().Select(
                    deviceInfo =>
                        DeviceInfo.ConvertFromServiceObject(deviceInfo)).ToList();
            result.NumItemsFiltered = serviceResult1.NumItemsFiltered;

            Log.Debug("ListDeviceInfos finished");
            return result;
        }

        public static ICollection<DropDownListItem> GetDeviceSelectionItems(string searchString,
            string deviceToReplaceName, IZenveVikServer zenveVikServer)
        {
            Log.Debug("GetDeviceSelectionItems");
            Log.Debug("Client method GetDeviceSelectionItems");

            ListResult<Common.Devices.DeviceInfo> serviceResult = null; ;

            if (!string.IsNullOrEmpty(searchString))
            {
                try
                {
                    DataRequest dataRequest = null;

                    if (!string.IsNullOrEmpty(searchString))
                    {
                        var serviceSearchConditions = BuildSearchConditionExpression(searchString, false);

                        var serviceFilterSet = new FilterSet()
                        {
                            Filters = serviceSearchConditions.Filters,
                            LogicalOperator = serviceSearchConditions.LogicalOperator
                        };

                        dataRequest = new DataRequest()
                        {
                            SearchFilter = serviceFilterSet
                        };
                    }

                    serviceResult = zenveVikServer.DeviceManager.ListDeviceInfos(dataRequest);
                }
                catch (Exception ex)
                {
                    Log.Warn("Exception occurred while parsing Search String " + searchString, ex);
                    serviceResult = zenveVikServer.DeviceManager.ListDeviceInfos(null);
                }
            }
            else
            {
                serviceResult = zenveVikServer.DeviceManager.ListDeviceInfos(null);
            }

            Log.Debug("Client method ListDeviceInfos finished");

            Log.Debug("Converting client DeviceInfos");

            var result =
                serviceResult.Items.Where(x => x.Name != deviceToReplaceName)
                    .Select(x => new DropDownListItem
                    {
                        Text = x.Name,
                        Value = String.Format("{0};{1};{2}", x.ID, x.Name, x.DeviceTypeID)
                    })
                    .OrderBy(x => x.Text)
                    .ToList();

            Log.Debug("Converting client DeviceInfos finished");
            Log.Debug("GetDeviceSelectionItems finished");

            return result;
        }

        public static ICollection<AvailableDeviceInfo> ListAvailableDeviceInfos(IZenveVikServer zenveVikServer)
        {
            ICollection<Common.Devices.AvailableDeviceInfo> serviceResult =
                zenveVikServer.DeviceManager.ListAvailableDeviceInfos();

            var result = new List<AvailableDeviceInfo>();
            foreach (var serviceRes in serviceResult)
            {
                var converted = AvailableDeviceInfo.ConvertFromServiceObject(serviceRes);
                result.Add(converted);
            }

            return result;
        }

        public static ICollection<StatusViewerMessage> ListStatusViewerMessages(int deviceID, IZenveVikServer zenveVikServer)
        {
            return
                zenveVikServer.DeviceManager.ListStatusViewerMessages(deviceID, System.Threading.Thread.CurrentThread.CurrentCulture)
                    .Select(x => StatusViewerMessage.ConvertFromServiceObject(x))
                    .ToList();
        }

        public static RequestResultViewModel SyncDevices(IEnumerable<int> ids, IZenveVikServer zenveVikServer)
        {
            var syncDevicesResult = new RequestResultViewModel();

            try
            {
                zenveVikServer.DeviceManager.SynchronizeDevices(ids);

                syncDevicesResult.Status = RequestResultState.Success;
                syncDevicesResult.Message = GuiStrings.SYNC_DEVICE_JOBS_SUCCESS;
            }
            catch (EcmServerException ex)
            {
                syncDevicesResult.Status = RequestResultState.Error;
                syncDevicesResult.Message = GuiStrings.SYNC_DEVICE_JOBS_ERROR;
                var serverMessage = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                syncDevicesResult.ErrorMessage = !string.IsNullOrEmpty(serverMessage) ? serverMessage : ex.ErrorCode;
            }
            catch (Exception ex)
            {
                syncDevicesResult.Status = RequestResultState.Error;
                syncDevicesResult.Message = GuiStrings.SYNC_DEVICE_JOBS_ERROR;
                syncDevicesResult.ErrorMessage = ex.Message;
            }

            return syncDevicesResult;
        }

        public static RequestResultViewModel StageDevices(IEnumerable<int> ids, bool clearPxeFlag,
            bool removeFromUninstallCollection, IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            try
            {
                zenveVikServer.StagingManager.StageDevices(ids, clearPxeFlag, removeFromUninstallCollection);

                result.Status = RequestResultState.Success;
                result.Message = GuiStrings.STAGING_JOBS_SUCCESS;
            }
            catch (EcmServerException ex)
            {
                result.Status = RequestResultState.Error;
                result.Message = GuiStrings.STAGING_JOBS_ERROR;
                var serverMessage = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(serverMessage) ? serverMessage : ex.ErrorCode;

                Log.Warn(result.Message, ex);
            }
            catch (Exception ex)
            {
                result.Status = RequestResultState.Error;
                result.Message = GuiStrings.STAGING_JOBS_ERROR;
                result.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;

                Log.Error(result.Message, ex);
            }

            return result;
        }

        public static RequestResultViewModel ConfirmStagingStates(IEnumerable<int> ids, IZenveVikServer zenveVikServer)
        {
            var confirmStagingStatesResult = new RequestResultViewModel();

            try
            {
                zenveVikServer.StagingManager.ConfirmStagingStates(ids);

                confirmStagingStatesResult.Status = RequestResultState.Success;
                confirmStagingStatesResult.Message = GuiStrings.CONFIRM_STAGING_STATE_SUCCESS;
            }
            catch (EcmServerException ex)
            {
                confirmStagingStatesResult.Status = RequestResultState.Error;
                confirmStagingStatesResult.Message = GuiStrings.CONFIRM_STAGING_STATE_ERROR;
                var serverMessage = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                confirmStagingStatesResult.ErrorMessage = !string.IsNullOrEmpty(serverMessage)
                    ? serverMessage
                    : ex.ErrorCode;
            }
            catch (Exception ex)
            {
                confirmStagingStatesResult.Status = RequestResultState.Error;
                confirmStagingStatesResult.Message = GuiStrings.CONFIRM_STAGING_STATE_ERROR;
                confirmStagingStatesResult.ErrorMessage = ex.Message;
            }

            return confirmStagingStatesResult;
        }

        public static RunDeviceActionViewModel RunDeviceAction(int deviceID, int actionID, string command, int context,
            IZenveVikServer zenveVikServer)
        {
            var runDeviceActionResult = new RunDeviceActionViewModel();
            DeviceActionContext deviceActionContext = (DeviceActionContext) context;

            int resultID = 0;
            if (deviceActionContext == DeviceActionContext.Client)
            {
                command = zenveVikServer.DeviceActionManager.RegisterDeviceClientActionCommand(command, deviceID);
            }
            else
            {
                resultID = zenveVikServer.DeviceActionManager.ExecDeviceAction(actionID, deviceID).ID;
            }

            // command contains " or there is a blank
            int idx = -1;
            if (command.IndexOf("\"") == 0)
            {
                idx = command.IndexOf("\" ") + 1;
            }
            else
            {
                idx = command.IndexOf(" ");
            }

            if (idx > -1)
            {
                if (!string.IsNullOrEmpty(command.Substring(0, idx)))
                {
                    runDeviceActionResult.Command = command.Substring(0, idx);
                    runDeviceActionResult.Arguments = command.Substring(idx + 1);
                }
                else
                {
                    // empty command name => return command as command name
                    runDeviceActionResult.Command = command;
                    runDeviceActionResult.Arguments = string.Empty;
                }
            }
            else
            {
                runDeviceActionResult.Command = command;
                runDeviceActionResult.Arguments = string.Empty;
            }

            runDeviceActionResult.Context = deviceActionContext;

            runDeviceActionResult.ResultID = resultID;

            return runDeviceActionResult;
        }

        public static DeviceActionResult GetDeviceActionResult(int resultID, IZenveVikServer zenveVikServer)
        {
            return DeviceActionResult.ConvertFromServiceObject(
                zenveVikServer.DeviceActionManager.GetDeviceActionResult(resultID));
        }

        public static DeviceStateInfo GetDeviceStateInfo(int id, IZenveVikServer zenveVikServer)
        {
            return DeviceStateInfo.ConvertFromServiceObject(zenveVikServer.DeviceManager.GetDeviceState(id));
        }

        public static ICollection<ValueContainer> ListDeviceNames(IZenveVikServer zenveVikServer, string searchString)
        {
            Log.Debug("ListDeviceNames");

            FilterSet serviceFilters = null;

            if (!string.IsNullOrEmpty(searchString))
            {
                var serviceResult = BuildSearchConditionExpression(searchString, false);

                if (serviceResult != null)
                {
                    serviceFilters = new FilterSet()
                    {
                        Filters = serviceResult.Filters,
                        LogicalOperator = serviceResult.LogicalOperator
                    };
                }
            }

            // filters to get ok or offline devices
            var deviceFilters = new List<Common.Filter>();
            deviceFilters.Add(new Common.Filter
            {
                PropertyName = "DeviceState",
                Value = DeviceState.Managed,
                Option = FilterOption.Equal,
                IgnoreCase = true
            });

            deviceFilters.Add(new Common.Filter
            {
                PropertyName = "DeviceState",
                Value = DeviceState.Unreachable,
                Option = FilterOption.Equal,
                IgnoreCase = true
            });

            deviceFilters.Add(new Common.Filter
            {
                PropertyName = "DeviceState",
                Value = DeviceState.Removing,
                Option = FilterOption.Equal,
                IgnoreCase = true
            });

            deviceFilters.Add(new Common.Filter
            {
                PropertyName = "DeviceState",
                Value = DeviceState.NewlyDiscovered,
                Option = FilterOption.Equal,
                IgnoreCase = true
            });

            deviceFilters.Add(new Common.Filter
            {
                PropertyName = "DeviceState",
                Value = DeviceState.New,
                Option = FilterOption.Equal,
                IgnoreCase = true
            });

            deviceFilters.Add(new Common.Filter
            {
                PropertyName = "DeviceState",
                Value = DeviceState.Restoring,
                Option = FilterOption.Equal,
                IgnoreCase = true
            });

            var deviceFilterSet = new FilterSet()
            {
                Filters = deviceFilters,
                LogicalOperator = LogicalOperator.Or
            };

            var dataFilters = new List<FilterSet> { deviceFilterSet };

            var dataRequest = new DataRequest
            {
                SearchFilter = serviceFilters,
                FieldFilters = dataFilters,
            };

            // create device name list
            var deviceNames = zenveVikServer.DeviceManager.ListDeviceInfos(dataRequest).Items
                .Select(x => new ValueContainer(x.Name))
                .ToList();

            return deviceNames;
        }

        internal static DeviceGroupComplianceInfo GetDeviceGroupComplianceTree(Device device,
            IZenveVikServer zenveVikServer)
        {
            var unfiltered = ValidateDeviceGroupCompliance(device, zenveVikServer);

            TreeViewItemModel nodeDeviceGroupsAssigned = new TreeViewItemModel();
            nodeDeviceGroupsAssigned.Text = GuiStrings.ASSIGNED;
            nodeDeviceGroupsAssigned.Items =
                new List<TreeViewItemModel>();
            nodeDeviceGroupsAssigned.ImageUrl = "~/Content/Images/placeholder_16.png";
            nodeDeviceGroupsAssigned.ImageHtmlAttributes =
                new Dictionary<string, string>()
                {
                    {
                        "class",
                        "zenvevik-icon zenvevik-icon-xs zenvevik-icon-xs-checked"
                    }
                };
            nodeDeviceGroupsAssigned.Expanded = false;

            TreeViewItemModel nodeDeviceGroupsNotAssigned = new TreeViewItemModel();
            nodeDeviceGroupsNotAssigned.Text = GuiStrings.NOT_ASSIGNED;
            nodeDeviceGroupsNotAssigned.Items =
                new List<TreeViewItemModel>();
            nodeDeviceGroupsNotAssigned.ImageUrl = "~/Content/Images/placeholder_16.png";
            nodeDeviceGroupsNotAssigned.ImageHtmlAttributes =
                new Dictionary<string, string>()
                {
                    {
                        "class",
                        "zenvevik-icon zenvevik-icon-xs zenvevik-icon-xs-unchecked"
                    }
                };
            nodeDeviceGroupsNotAssigned.Expanded = false;

            foreach (var groupComplianceValue in unfiltered)
            {
                var node = new TreeViewItemModel();
                node.Text = groupComplianceValue.DeviceGroupName;

                // fulfilled to assigned group
                if (groupComplianceValue.Fulfilled)
                {
                    nodeDeviceGroupsAssigned.Items.Add(node);
                }
                // not fulfilled to not assigned group
                else
                {
                    nodeDeviceGroupsNotAssigned.Items.Add(node);
                }

            }

            return new DeviceGroupComplianceInfo()
            {
                NodeDeviceGroupsAssigned = nodeDeviceGroupsAssigned,
                NodeDeviceGroupsNotAssigned = nodeDeviceGroupsNotAssigned
            };
        }

        internal static DeviceCopyViewModel InitCopy(int templateDeviceID, string templateDeviceName,
            int templateDeviceTypeID, IZenveVikServer zenveVikServer)
        {
            Log.DebugFormat("Initialize Copy of Device '{0}', ID: {1}", templateDeviceName, templateDeviceTypeID);

            Common.DeviceTypes.DeviceType deviceType;

            try
            {
                deviceType = zenveVikServer.DeviceTypeManager.GetDeviceType(templateDeviceTypeID);
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("DeviceType with ID {0} not found on init CopyDevice", templateDeviceTypeID),
                    ex);
                throw ex;
            }

            return new DeviceCopyViewModel()
            {
                TemplateDeviceID = templateDeviceID,
                TemplateDeviceName = templateDeviceName,
                NewDeviceIdentifiers = new DeviceIdentifiersViewModel()
                {
                    DeviceNameValidationPattern = deviceType.DeviceNameValidationPattern,
                    IsMacAddressEditable = true,
                    IsNameEditable = true,
                    IsSmBiosGuidEditable = true
                },
                CopyOptions = new CopyOptionsViewModel()
                {
                    CopyCollectionMemberships = true,
                    CopyPrimaryUsers = true,
                    StageAfterOperation = true,
                    IsCopyCollectionMembershipsEnabled = true,
                    IsCopyPrimaryUsersEnabled = true,
                    IsStageAfterOperationEnabled = true
                }
            };
        }

        internal static RequestResultViewModel CopyDevice(DeviceCopyViewModel model, System.Web.Mvc.Controller controller,
            IZenveVikServer zenveVikServer)
        {
            var requestResult = new RequestResultViewModel();

            // get ServiceModel type for DeviceIdentifier
            DeviceIdentifier serviceDeviceIdentifiers = model.NewDeviceIdentifiers.ToServiceObject();
            CopyOption serviceCopyOptions = model.CopyOptions.ToServiceEnum();

            IEnumerable<string> validationMessages = ValidationManager.GetValidationMessages(controller.ModelState);
            if (validationMessages.Count() > 0)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(GuiStrings.COPY_DEVICE_ERROR,
                    serviceDeviceIdentifiers.Name);
                requestResult.ErrorMessage = GuiStrings.THE_FOLLOWING_VALIDATION_ERRORS_OCCURRED;
                requestResult.ValidationMessages = validationMessages;

                requestResult.DetailContent = MvcHelpers.RenderPartialViewSpecificController(controller,
                         "~/Views/Shared/_RequestResultValidationMessages.cshtml", requestResult);

                return requestResult;
            }

            try
            {
                int newID = zenveVikServer.DeviceManager.CopyDevice(model.TemplateDeviceID, serviceDeviceIdentifiers,
                    serviceCopyOptions);
                requestResult.Status = RequestResultState.Success;
                requestResult.Message = string.Format(GuiStrings.COPY_DEVICE_SUCCESS,
                    GuiStrings.DEVICE + " " + serviceDeviceIdentifiers.Name);
                requestResult.ObjectID = newID;
                requestResult.ObjectName = serviceDeviceIdentifiers.Name;
            }
            catch (EcmServerException ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(GuiStrings.COPY_DEVICE_ERROR,
                    serviceDeviceIdentifiers.Name);
                var serverMessage = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                requestResult.ErrorMessage = !string.IsNullOrEmpty(serverMessage) ? serverMessage : ex.ErrorCode;
                Log.Warn(requestResult.Message, ex);
            }
            catch (Exception ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(GuiStrings.COPY_DEVICE_ERROR,
                    serviceDeviceIdentifiers.Name);
                requestResult.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                Log.Error(requestResult.Message, ex);
            }

            return requestResult;
        }

        internal static DeviceReplaceViewModel InitReplace(int deviceToReplaceID, string deviceToReplaceName,
            int deviceToReplaceDeviceTypeID, IZenveVikServer zenveVikServer)
        {
            Log.DebugFormat("Initialize Replace of Device '{0}', ID: {1}", deviceToReplaceName, deviceToReplaceID);

            Common.DeviceTypes.DeviceType deviceType;

            try
            {
                deviceType = zenveVikServer.DeviceTypeManager.GetDeviceType(deviceToReplaceDeviceTypeID);
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("DeviceType with ID {0} not found on init ReplaceDevice",
                    deviceToReplaceDeviceTypeID),
                    ex);
                throw ex;
            }

            return new DeviceReplaceViewModel()
            {
                DeviceToReplaceID = deviceToReplaceID,
                DeviceToReplaceName = deviceToReplaceName,
                KeepDeviceName = false,
                ExchangeDeviceIsExisting = true,
                ExchangeDevice = new DeviceSelectionViewModel()
                {
                    ValidationPattern = deviceType.DeviceNameValidationPattern
                },
                ExchangeDeviceIdentifiers = new DeviceIdentifiersViewModel()
                {
                    DeviceNameValidationPattern = deviceType.DeviceNameValidationPattern,
                    IsMacAddressEditable = true,
                    IsNameEditable = true,
                    IsSmBiosGuidEditable = true
                },
                CopyOptions = new CopyOptionsViewModel()
                {
                    CopyCollectionMemberships = true,
                    CopyPrimaryUsers = true,
                    StageAfterOperation = true,
                    IsCopyCollectionMembershipsEnabled = false,
                    IsCopyPrimaryUsersEnabled = false,
                    IsStageAfterOperationEnabled = true
                }
            };
        }

        internal static RequestResultViewModel ReplaceDevice(DeviceReplaceViewModel model, IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            try
            {
                // replace device
                if (model.ExchangeDeviceIsExisting && model.KeepDeviceName)
                {
                    zenveVikServer.DeviceManager.ReplaceDevice(model.DeviceToReplaceID, model.ExchangeDevice.SelectedDeviceID,
                        model.CopyOptions.StageAfterOperation);
                }
                // apply config
                else if (model.ExchangeDeviceIsExisting && !model.KeepDeviceName)
                {
                    zenveVikServer.DeviceManager.ApplyDeviceConfig(model.DeviceToReplaceID, model.ExchangeDevice.SelectedDeviceID,
                        model.CopyOptions.ToServiceEnum());
                }
                // modify mac/guid
                else if (!model.ExchangeDeviceIsExisting && model.KeepDeviceName)
                {
                    zenveVikServer.DeviceManager.ModifyDeviceMacGuid(model.DeviceToReplaceID, model.ExchangeDeviceIdentifiers.MacAddress,
                        model.ExchangeDeviceIdentifiers.SmBiosGuid, model.CopyOptions.StageAfterOperation);
                }
                // copy 
                else if (!model.ExchangeDeviceIsExisting && !model.KeepDeviceName)
                {
                    zenveVikServer.DeviceManager.CopyDevice(model.DeviceToReplaceID, model.ExchangeDeviceIdentifiers.ToServiceObject(),
                        model.CopyOptions.ToServiceEnum());
                }

                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.REPLACE_DEVICE_SUCCESS,
                    GuiStrings.DEVICE + " " + model.DeviceToReplaceName);

                if (model.KeepDeviceName)
                {
                    if (model.ExchangeDeviceIsExisting)
                    {
                        result.ObjectID = model.ExchangeDevice.SelectedDeviceID;
                    }
                    else
                    {
                        result.ObjectID = 0;
                    }

                    result.ObjectName = model.DeviceToReplaceName;
                }
                else
                {
                    if (model.ExchangeDeviceIsExisting)
                    {
                        result.ObjectID = model.ExchangeDevice.SelectedDeviceID;
                        result.ObjectName = model.ExchangeDevice.SelectedDeviceName;
                    }
                    else
                    {
                        result.ObjectID = 0;
                        result.ObjectName = model.ExchangeDeviceIdentifiers.Name;
                    }
                }
            }
            catch (EcmServerException ex)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.REPLACE_DEVICE_ERROR,
                    model.DeviceToReplaceName);
                var serverMessage = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(serverMessage) ? serverMessage : ex.ErrorCode;
                Log.Warn(result.Message, ex);
            }
            catch (Exception ex)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.REPLACE_DEVICE_ERROR,
                    model.DeviceToReplaceName);
                result.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                Log.Error(result.Message, ex);
            }

            return result;
        }

        internal static ApplyConfigViewModel InitApplyConfig(int deviceToApplyConfigID, string deviceToApplyConfigName)
        {
            Log.DebugFormat("Initialize Apply Config to Device '{0}', ID: {1}", deviceToApplyConfigName,
                deviceToApplyConfigID);

            return new ApplyConfigViewModel()
            {
                TargetDeviceID = deviceToApplyConfigID,
                TargetDeviceName = deviceToApplyConfigName,
                TemplateDevice = new DeviceSelectionViewModel(),
                CopyOptions = new CopyOptionsViewModel()
                {
                    CopyCollectionMemberships = true,
                    CopyPrimaryUsers = true,
                    StageAfterOperation = true,
                    IsCopyCollectionMembershipsEnabled = true,
                    IsCopyPrimaryUsersEnabled = true,
                    IsStageAfterOperationEnabled = true
                }
            };
        }

        internal static RequestResultViewModel ApplyConfig(ApplyConfigViewModel model, Controller controller,
            IZenveVikServer zenveVikServer)
        {
            var requestResult = new RequestResultViewModel();

            IEnumerable<string> validationMessages = ValidationManager.GetValidationMessages(controller.ModelState);
            if (validationMessages.Count() > 0)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(GuiStrings.APPLY_CONFIG_ERROR, model.TargetDeviceName);
                requestResult.ErrorMessage = GuiStrings.THE_FOLLOWING_VALIDATION_ERRORS_OCCURRED;
                requestResult.ValidationMessages = validationMessages;
                requestResult.DetailContent = MvcHelpers.RenderPartialViewSpecificController(controller,
                         "~/Views/Shared/_RequestResultValidationMessages.cshtml", requestResult);

                return requestResult;
            }

            try
            {
                zenveVikServer.DeviceManager.ApplyDeviceConfig(model.TemplateDevice.SelectedDeviceID, model.TargetDeviceID, model.CopyOptions.ToServiceEnum());

                requestResult.Status = RequestResultState.Success;
                requestResult.Message = string.Format(GuiStrings.APPLY_CONFIG_SUCCESS,
                    GuiStrings.DEVICE + " " + model.TargetDeviceName);

                requestResult.ObjectID = model.TargetDeviceID;
                requestResult.ObjectName = model.TargetDeviceName;
            }
            catch (EcmServerException ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(GuiStrings.APPLY_CONFIG_ERROR, model.TargetDeviceName);
                var serverMessage = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                requestResult.ErrorMessage = !string.IsNullOrEmpty(serverMessage) ? serverMessage : ex.ErrorCode;
                Log.Warn(requestResult.Message, ex);
            }
            catch (Exception ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(GuiStrings.APPLY_CONFIG_ERROR, model.TargetDeviceName);
                requestResult.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                Log.Error(requestResult.Message, ex);
            }

            return requestResult;
        }

        private static Device MergeDeviceTemplateWithAvailableDevice(Device device, AvailableDevice availableDevice)
        {
            device.Name = availableDevice.Name;
            device.MacAddress = availableDevice.NetworkControllers != null &&
                                availableDevice.NetworkControllers.Count() > 0
                ? availableDevice.NetworkControllers.First().MacAddress
                : device.MacAddress;
            device.SmBiosGuid = availableDevice.SmBiosGuid.HasValue ? availableDevice.SmBiosGuid : device.SmBiosGuid;
            device.PrimaryUsers = availableDevice.PrimaryUsers;

            if (availableDevice.DeviceVariables.Count() > 0)
            {
                foreach (var deviceVariableAssignment in device.DeviceVariableAssignments)
                {
                    // add params to new device template with equal device variable names
                    var templateVariableName =
                        deviceVariableAssignment.DeviceVariable.VariableName;
                    string variableValue;
                    string validatedvariableValue;
                    if (FindVariableValue(availableDevice.DeviceVariables,
                            templateVariableName, out variableValue) &&
                        deviceVariableAssignment.ValidateValue(variableValue, out validatedvariableValue))
                    {
                        deviceVariableAssignment.Value = validatedvariableValue;
                    }
                }
            }

            return device;
        }

        private static bool FindVariableValue(IEnumerable<AvailableDeviceVariable> availableDeviceVariables,
            string variableName, out string variableValue)
        {
            if (availableDeviceVariables == null)
            {
                throw new ArgumentNullException("availableDeviceVariables");
            }

            variableValue = string.Empty;

            if (availableDeviceVariables.Count() == 0)
            {
                return false;
            }

            if (string.IsNullOrEmpty(variableName))
            {
                return false;
            }

            AvailableDeviceVariable variableValueTypeVariable =
                availableDeviceVariables.SingleOrDefault(
                    x => x.Name.Equals(variableName, StringComparison.InvariantCultureIgnoreCase));
            if (variableValueTypeVariable == null)
            {
                return false;
            }

            variableValue = variableValueTypeVariable.Value;

            return true;
        }

        private static RequestResultViewModel SaveDevice(Device device, System.Web.Mvc.Controller controller,
            bool stageAfterCreation, IZenveVikServer zenveVikServer)
        {
            var requestResult = new RequestResultViewModel();
            var serviceDevice = device.ToServiceObject();

            IEnumerable<string> controllerValidationMessages =
                ValidationManager.GetValidationMessages(controller.ModelState);
            IEnumerable<string> deviceValidationMessages =
                ValidationManager.GetValidationMessages((IValidatableObject) serviceDevice);

            if (controllerValidationMessages.Count() > 0 || deviceValidationMessages.Count() > 0)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE,
                    GuiStrings.DEVICE + " " + device.Name);
                requestResult.ErrorMessage = GuiStrings.THE_FOLLOWING_VALIDATION_ERRORS_OCCURRED;
                requestResult.ValidationMessages = controllerValidationMessages.Count() > 0
                    ? controllerValidationMessages
                    : deviceValidationMessages;
                requestResult.DetailContent = MvcHelpers.RenderPartialViewSpecificController(controller,
                         "~/Views/Shared/_RequestResultValidationMessages.cshtml", requestResult);

                return requestResult;
            }

            try
            {
                if (device.ID == 0)
                {
                    device.ID = zenveVikServer.DeviceManager.AddDevice(serviceDevice, stageAfterCreation);
                }
                else
                {
                    zenveVikServer.DeviceManager.UpdateDevice(serviceDevice);
                }

                requestResult.Status = RequestResultState.Success;
                requestResult.Message = string.Format(GuiStrings.WAS_SAVED_SUCCESSFULLY,
                    GuiStrings.DEVICE + " " + device.Name);
                requestResult.ObjectID = device.ID;
                requestResult.ObjectName = device.Name;
            }
            catch (EcmServerException ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE,
                    GuiStrings.DEVICE + " " + device.Name);
                var serverMessage = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                requestResult.ErrorMessage = !string.IsNullOrEmpty(serverMessage) ? serverMessage : ex.ErrorCode;

                Log.Warn(requestResult.Message, ex);
            }
            catch (Exception ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE,
                    GuiStrings.DEVICE + " " + device.Name);
                requestResult.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;

                Log.Error(requestResult.Message, ex);
            }

            return requestResult;
        }

        private static SearchConditionExpression BuildSearchConditionExpression(string searchString, bool useOrToCombineSearchCriterias)
        {
            SearchConditionExpression serviceResult = null;

            if (!string.IsNullOrEmpty(searchString))
            {
                try
                {
                    serviceResult =
                        Common.Devices.DeviceSearchConditionArgumentParser.Instance.Parse(searchString,
                        useOrToCombineSearchCriterias ? LogicalOperator.Or : LogicalOperator.And, true);
                }
                catch (Exception ex)
                {
                    Log.Warn("Exception occurred while parsing Search String " + searchString, ex);
                }
            }

            return serviceResult;
        }

        private static IDictionary<string, PropertyTransformation> GetDeviceInfoPropertyTransformations()
        {
            return new Dictionary<string, PropertyTransformation>()
            {
                {
                    "DeviceState",
                    new PropertyTransformation("DeviceState",
                        o =>
                        {
                            if (o is string)
                            {
                                DeviceState res;
                                if (Enum.TryParse(o as string, true, out res))
                                {
                                    return res.ConvertToServiceEnum();
                                }
                                return DeviceState.None.ConvertToServiceEnum();
                            }
                            return ((DeviceState)Convert.ToInt32(o)).ConvertToServiceEnum();
                        })
                },
                {
                    "StagingState",
                    new PropertyTransformation("StagingState",
                        o =>
                        {
                            if (o is string)
                            {
                                StagingState res;
                                if (Enum.TryParse(o as string, true, out res))
                                {
                                    return res.ConvertToServiceEnum();
                                }
                                return StagingState.Unknown.ConvertToServiceEnum();
                            }
                            return ((StagingState)Convert.ToInt32(o)).ConvertToServiceEnum();
                        })
                },
                {
                    "SoftwareState",
                    new PropertyTransformation("SoftwareState",
                        o =>
                        {
                            if (o is string)
                            {
                                SoftwareState res;
                                if (Enum.TryParse(o as string, true, out res))
                                {
                                    return res.ConvertToServiceEnum();
                                }
                                return SoftwareState.Unknown.ConvertToServiceEnum();
                            }
                            return ((SoftwareState)Convert.ToInt32(o)).ConvertToServiceEnum();
                        })
                },
                {
                    "WindowsUpdateStateInfo.CompanyComplianceState",
                    new PropertyTransformation("WindowsUpdateSummaryState.WindowsUpdateComplianceData.ComplianceStateCompany",
                        o =>
                        {
                            return ((ComplianceState)Convert.ToInt32(o)).ConvertToServiceEnum();
                        })
                },
                {
                    "WindowsUpdateCompanyComplianceValue",
                    new PropertyTransformation("WindowsUpdateSummaryState.WindowsUpdateComplianceData.ComplianceValueCompany",
                        o => Convert.ToInt32(o))
                },
            };
        }
    }
}
