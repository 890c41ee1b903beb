/*
 * Static helpers that connect MVC controllers to the server's device type manager. They convert
 * between the webpage's DeviceType view models and the Common service objects in both directions.
 * Read helpers fetch data and convert it: listing, single lookup, template creation and group
 * compliance. Copy, delete and save wrap their server call in try/catch and report the outcome
 * through a RequestResultViewModel, logging failures at warn level. Copy builds a new object graph
 * with every ID zeroed, and save picks add or update from the view model's ID. The only state
 * shared between methods is the static logger.
 */
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    public class DeviceTypeManager
    {
        /// <summary>
        /// Every method in the class writes its warnings through this one logger, which is named
        /// after the declaring type.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Checks if a device type complies with it's assigned device groups
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="zenveVikServer"></param>
        /// <returns></returns>
        public static ICollection<DeviceGroupComplianceValue> ValidateDeviceGroupCompliance(DeviceType deviceType, IZenveVikServer zenveVikServer)
        {
            // The server evaluates compliance against a service object, so the view model is
            // converted first and no server ID is needed.
            Common.DeviceTypes.DeviceType dt = deviceType.ConvertToServiceObject();

            ICollection<Common.DeviceGroupComplianceValue> compliances = zenveVikServer.DeviceTypeManager.ListDeviceGroupComplianceValues(dt);
            List<DeviceGroupComplianceValue> list = new List<DeviceGroupComplianceValue>();
            // Each value is converted one to one, so the returned list keeps the order the server
            // produced.
            foreach (Common.DeviceGroupComplianceValue compliance in compliances)
            {
                DeviceGroupComplianceValue c = DeviceGroupComplianceValue.ConvertFromServiceObject(compliance);
                list.Add(c);
            }
            return list;
        }

        public static ICollection<DeviceTypeInfo> ListDeviceTypeInfos(IZenveVikServer zenveVikServer)
        {
            // Sorting happens on the service objects before conversion, so the returned list is
            // alphabetical by Name. OrderBy is stable, so types with equal names keep the server's
            // order.
            var deviceTypes = zenveVikServer.DeviceTypeManager.ListDeviceTypeInfos().OrderBy(x => x.Name);
            List<DeviceTypeInfo> list = new List<DeviceTypeInfo>();
            foreach (Common.DeviceTypes.DeviceTypeInfo deviceType in deviceTypes)
            {
                DeviceTypeInfo c = DeviceTypeInfo.ConvertFromServiceObject(deviceType);
                list.Add(c);
            }
            return list;
        }

        public static DeviceType GetDeviceType(int deviceTypeID, IZenveVikServer zenveVikServer)
        {
            // Whatever the server returns for this ID goes straight to ConvertFromServiceObject,
            // with no check in this method.
            return DeviceType.ConvertFromServiceObject(zenveVikServer.DeviceTypeManager.GetDeviceType(deviceTypeID));
        }

        /// <summary>
        /// Copys Device Type associated with device type id returning the status of the request.
        /// </summary>
        /// <param name="deviceTypeID"></param>
        /// <param name="zenveVikServer"></param>
        /// <returns></returns>
        public static RequestResultViewModel CopyDeviceType(int deviceTypeID, IZenveVikServer zenveVikServer)
        {
            // The result starts empty and is filled by exactly one of the success path or the two
            // catch blocks below.
            RequestResultViewModel requestResult = new RequestResultViewModel();

            try
            {
                // The source is re-read from the server by ID, so the copy reflects the stored
                // type and not any unsaved edits in the browser.
                Common.DeviceTypes.DeviceType deviceType = zenveVikServer.DeviceTypeManager.GetDeviceType(deviceTypeID);

                List<Common.DeviceActions.DeviceAction> newDeviceActions = new List<Common.DeviceActions.DeviceAction>();
                deviceType.DeviceActions.ToList().ForEach(x =>
                {
                    // ID and DeviceTypeID are set to 0 so that, inside the new type, the action is
                    // a new row rather than a reference to the original's row or parent.
                    Common.DeviceActions.DeviceAction newDeviceAction = new Common.DeviceActions.DeviceAction()
                    {
                        Command = x.Command,
                        Context = x.Context,
                        DeviceTypeID = 0,
                        GroupName = x.GroupName,
                        ID = 0,                        
                        Name = x.Name,
                        Timeout = x.Timeout,
                        Type = x.Type
                    };
                    newDeviceActions.Add(newDeviceAction);
                });

                List<Common.DeviceTypes.DeviceEvent> newDeviceEvents = new List<Common.DeviceTypes.DeviceEvent>();
                // Events are copied the same way as actions: only Command and Trigger are carried
                // over, and both IDs are reset to 0.
                deviceType.DeviceEvents.ToList().ForEach(x =>
                {
                    Common.DeviceTypes.DeviceEvent newDeviceEvent = new Common.DeviceTypes.DeviceEvent()
                    {
                        Command = x.Command,
                        DeviceTypeID = 0,                        
                        ID = 0,
                        Trigger = x.Trigger
                    };                    
                    newDeviceEvents.Add(newDeviceEvent);
                });

                List<Common.DeviceTypes.AbstractDeviceVariable> newDeviceVariables = new List<Common.DeviceTypes.AbstractDeviceVariable>();
                deviceType.DeviceVariables.ForEach(x =>
                {
                    Common.DeviceTypes.AbstractDeviceVariable newDeviceVariable = null;
                    // Each variable is rebuilt as its concrete subtype, chosen by DataType. If the
                    // runtime type does not match DataType, the as cast yields null and the
                    // property reads throw NullReferenceException, which the generic catch reports
                    // as an unknown error. A DataType with no matching case leaves
                    // newDeviceVariable null, and that null is still added to the list.
                    switch (x.DataType)
                    {
                        case Common.DeviceTypes.DeviceVariableDataType.String:
                            Common.DeviceTypes.StringDeviceVariable originalStringVariable = x as Common.DeviceTypes.StringDeviceVariable;
                            newDeviceVariable = new Common.DeviceTypes.StringDeviceVariable()
                            {
                                DefaultValue = originalStringVariable.DefaultValue,
                                Description = originalStringVariable.Description,
                                Editable = originalStringVariable.Editable,
                                ID = 0,
                                Required = originalStringVariable.Required,
                                ShowInGrid = originalStringVariable.ShowInGrid,
                                SortOrder = originalStringVariable.SortOrder,
                                ValidationPattern = originalStringVariable.ValidationPattern,
                                VariableDisplayName = originalStringVariable.VariableDisplayName,
                                VariableName = originalStringVariable.VariableName
                            };                            
                            break;
                        case Common.DeviceTypes.DeviceVariableDataType.Bool:
                            Common.DeviceTypes.BoolDeviceVariable originalBoolVariable = x as Common.DeviceTypes.BoolDeviceVariable;
                            newDeviceVariable = new Common.DeviceTypes.BoolDeviceVariable()
                            {
                                DefaultValue = originalBoolVariable.DefaultValue,
                                Description = originalBoolVariable.Description,
                                Editable = originalBoolVariable.Editable,
                                ID = 0,
                                Required = originalBoolVariable.Required,
                                ShowInGrid = originalBoolVariable.ShowInGrid,
                                SortOrder = originalBoolVariable.SortOrder,
                                VariableDisplayName = originalBoolVariable.VariableDisplayName,
                                VariableName = originalBoolVariable.VariableName
                            };
                            break;
                        case Common.DeviceTypes.DeviceVariableDataType.Enum:
                            Common.DeviceTypes.EnumDeviceVariable originalEnumVariable = x as Common.DeviceTypes.EnumDeviceVariable;
                            // The original default points to an EnumValue of the old enum data
                            // type, so it must be remapped to the matching object in the new list
                            // built below.
                            Common.DeviceTypes.EnumValue defaultEnumValue = null;
                            List<Common.DeviceTypes.EnumValue> newEnumValues = new List<Common.DeviceTypes.EnumValue>();
                            originalEnumVariable.EnumDataType.EnumValues.ForEach(y =>
                            {
                                // Each value is copied with ID 0 and NumAssignments reset to 0,
                                // because the new values have no assignments yet.
                                Common.DeviceTypes.EnumValue newEnumValue = new Common.DeviceTypes.EnumValue()
                                {
                                    ID = 0,
                                    NumAssignments = 0,
                                    SortOrder = y.SortOrder,
                                    ValueDisplayName = y.ValueDisplayName,
                                    ValueName = y.ValueName
                                };

                                // The default is matched by the original value's ID. For example,
                                // with values of IDs 7, 8 and 9 and a default of ID 8,
                                // defaultEnumValue becomes the second new object. If the default
                                // is null or no ID matches, the copy has no default.
                                if (originalEnumVariable.DefaultValue != null)
                                {
                                    if (originalEnumVariable.DefaultValue.ID == y.ID)
                                    {
                                        defaultEnumValue = newEnumValue;
                                    }
                                }

                                newEnumValues.Add(newEnumValue);
                            });
                            // The enum data type is rebuilt with ID 0 around the newly copied
                            // values, so the copied variable does not carry the original enum data
                            // type's ID.
                            newDeviceVariable = new Common.DeviceTypes.EnumDeviceVariable()
                            {
                                DefaultValue = defaultEnumValue,
                                Description = originalEnumVariable.Description,
                                Editable = originalEnumVariable.Editable,
                                ID = 0,
                                Required = originalEnumVariable.Required,
                                ShowInGrid = originalEnumVariable.ShowInGrid,
                                SortOrder = originalEnumVariable.SortOrder,
                                VariableDisplayName = originalEnumVariable.VariableDisplayName,
                                VariableName = originalEnumVariable.VariableName,
                                EnumDataType = new Common.DeviceTypes.EnumDataType()
                                {
                                    ID = 0,
                                    Name = originalEnumVariable.EnumDataType.Name,
                                    EnumValues = newEnumValues
                                }
                            };
                            break;
                    }

                    newDeviceVariables.Add(newDeviceVariable);
                });

                // The copy keeps CollectionID and the validation pattern. Its name is the original
                // name followed by a space and the current UTC time in yyyyMMdd-HHmmss form, so
                // two copies of the same type made within the same second get identical names.
                Common.DeviceTypes.DeviceType newDeviceType = new Common.DeviceTypes.DeviceType()
                {
                    CollectionID = deviceType.CollectionID,                    
                    DeviceNameValidationPattern = deviceType.DeviceNameValidationPattern,
                    ID = 0,
                    Name = String.Format("{0} {1}", deviceType.Name, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss")),
                    DeviceActions = newDeviceActions,
                    DeviceEvents = newDeviceEvents,
                    DeviceVariables = newDeviceVariables
                };

                // This is the only call that persists anything. If it throws, the status and
                // message set in a catch block are returned instead.
                zenveVikServer.DeviceTypeManager.AddDeviceType(newDeviceType);

                requestResult.Status = RequestResultState.Success;
                // The success message only names the kind of object, not the new type's name.
                requestResult.Message = String.Format(GuiStrings.WAS_COPIED_SUCCESSFULLY, GuiStrings.DEVICE_TYPE);
            }
            catch (Common.EcmServerException ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = String.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_COPY, GuiStrings.DEVICE_TYPE);

                // The error code is used as a resource key. When no resource exists for it, the
                // raw code itself is shown as the error message.
                String msg = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                requestResult.ErrorMessage = !String.IsNullOrEmpty(msg) ? msg : ex.ErrorCode;

                Log.Warn(requestResult.Message, ex);
            }
            catch (Exception ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = String.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_COPY, GuiStrings.DEVICE_TYPE);
                // Any non-server failure, including errors from building the copy, gets the
                // generic unknown-error text. The exception is still logged.
                requestResult.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;

                Log.Warn(requestResult.Message, ex);
            }

            return requestResult;
        }

        public static DeviceType GenerateDeviceTypeTemplate(IZenveVikServer zenveVikServer)
        {
            return DeviceType.ConvertFromServiceObject(zenveVikServer.DeviceTypeManager.CreateDeviceTypeTemplate());
        }

        /// <summary>
        /// Deletes the device type returning the status of the request.
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="zenveVikServer"></param>
        /// <returns></returns>
        public static RequestResultViewModel DeleteDeviceType(DeviceType deviceType, IZenveVikServer zenveVikServer)
        {
            RequestResultViewModel requestResult = new RequestResultViewModel();

            try
            {
                // Only the ID is sent to the server. The name is used only to build the
                // user-facing messages.
                zenveVikServer.DeviceTypeManager.DeleteDeviceType(deviceType.ID);

                requestResult.Status = RequestResultState.Success;
                requestResult.Message = String.Format(GuiStrings.WAS_DELETED_SUCCESSFULLY, NameStrings.DEVICE_TYPE + " " + deviceType.Name);
            }
            catch (Common.EcmServerException ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = String.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, NameStrings.DEVICE_TYPE + " " + deviceType.Name);

                String msg = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                requestResult.ErrorMessage = !String.IsNullOrEmpty(msg) ? msg : ex.ErrorCode;

                Log.Warn(requestResult.Message, ex);
            }
            catch (Exception ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = String.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, NameStrings.DEVICE_TYPE + " " + deviceType.Name);
                // Unlike copy and save, a non-server failure here reports the delete-specific
                // message instead of UNKNOWN_ERROR.
                requestResult.ErrorMessage = ExceptionStrings.DELETE_DEVICE_TYPE_FAILED;                

                Log.Warn(requestResult.Message, ex);
            }

            return requestResult;
        }

        public static RequestResultViewModel SaveDeviceType(DeviceType deviceType, Controller controller, IZenveVikServer zenveVikServer)
        {
            RequestResultViewModel requestResult = new RequestResultViewModel();

            // Child actions and events are stamped with the parent's ID before conversion, so the
            // service object carries consistent links. For a new type the ID is 0, so the children
            // also get 0. Null collections are skipped.
            if (deviceType.DeviceActions != null)
            {
                foreach (DeviceAction dAction in deviceType.DeviceActions)
                {
                    dAction.DeviceTypeID = deviceType.ID;
                }
            }
            if (deviceType.DeviceEvents != null)
            {
                foreach (DeviceEvent dEvent in deviceType.DeviceEvents)
                {
                    dEvent.DeviceTypeID = deviceType.ID;
                }
            }
            // The conversion, the validation and the rendering below run outside the try block, so
            // exceptions from them reach the caller.
            Common.DeviceTypes.DeviceType dt = deviceType.ConvertToServiceObject();

            // Validation runs at two levels: the MVC ModelState errors from binding, and the rules
            // checked on the converted service object.
            IEnumerable<String> validationMessages = ValidationManager.GetValidationMessages(controller.ModelState);
            IEnumerable<String> dtValidationMessages = ValidationManager.GetValidationMessages(dt);

            // Either source having messages stops the save before any server call, so nothing is
            // persisted.
            if (validationMessages.Count() > 0 || dtValidationMessages.Count() > 0)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = String.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.DEVICE_TYPE + " " + deviceType.Name);
                requestResult.ErrorMessage = GuiStrings.THE_FOLLOWING_VALIDATION_ERRORS_OCCURRED;
                // Only one set is shown, and ModelState wins. For example, with 2 ModelState
                // messages and 3 service-object messages, only the 2 are displayed.
                requestResult.ValidationMessages = (validationMessages.Count() > 0) ? validationMessages : dtValidationMessages;
                // The messages are rendered to HTML through the given controller's context, so the
                // caller can show them directly.
                requestResult.DetailContent = MvcHelpers.RenderPartialViewSpecificController(controller, "~/Views/Shared/_RequestResultValidationMessages.cshtml", requestResult);

                return requestResult;
            }

            try
            {
                // An ID of 0 means the type has never been stored, so it is added. Any other ID
                // updates the existing type.
                if (deviceType.ID == 0)
                {
                    zenveVikServer.DeviceTypeManager.AddDeviceType(dt);
                }
                else
                {
                    zenveVikServer.DeviceTypeManager.UpdateDeviceType(dt);
                }

                requestResult.Status = RequestResultState.Success;
                requestResult.Message = String.Format(GuiStrings.WAS_SAVED_SUCCESSFULLY, GuiStrings.DEVICE_TYPE + " " + deviceType.Name);
            }
            catch (Common.EcmServerException ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = String.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.DEVICE_TYPE + " " + deviceType.Name);

                String msg = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                requestResult.ErrorMessage = !String.IsNullOrEmpty(msg) ? msg : ex.ErrorCode;

                Log.Warn(requestResult.Message, ex);
            }
            catch (Exception ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = String.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.DEVICE_TYPE + " " + deviceType.Name);
                requestResult.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;

                Log.Warn(requestResult.Message, ex);
            }

            return requestResult;
        }

        /// <summary>
        /// Creates device group compliance tree for a device type
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="zenveVikServer"></param>
        /// <returns></returns>
        internal static DeviceGroupComplianceInfo GetDeviceGroupComplianceTree(DeviceType deviceType, IZenveVikServer zenveVikServer)
        {
            // Compliance values come from a single server round trip through
            // ValidateDeviceGroupCompliance.
            ICollection<DeviceGroupComplianceValue> compliances = DeviceTypeManager.ValidateDeviceGroupCompliance(deviceType, zenveVikServer);

            TreeViewItemModel nodeDeviceGroupsAssigned = new TreeViewItemModel();
            nodeDeviceGroupsAssigned.Text = GuiStrings.ASSIGNED;
            nodeDeviceGroupsAssigned.Items = new List<TreeViewItemModel>();
            // Both parent nodes use the same image URL. The icon that is actually shown is picked
            // by the CSS classes in ImageHtmlAttributes.
            nodeDeviceGroupsAssigned.ImageUrl = "~/Content/Images/placeholder_16.png";
            nodeDeviceGroupsAssigned.ImageHtmlAttributes = new Dictionary<string, string>()
                    {
                        { "class", "zenvevik-icon zenvevik-icon-xs zenvevik-icon-xs-checked" }
                    };
            // Both groups start collapsed, so the tree shows only the two headings at first.
            nodeDeviceGroupsAssigned.Expanded = false;

            TreeViewItemModel nodeDeviceGroupsNotAssigned = new TreeViewItemModel();
            nodeDeviceGroupsNotAssigned.Text = GuiStrings.NOT_ASSIGNED;
            nodeDeviceGroupsNotAssigned.Items = new List<TreeViewItemModel>();
            nodeDeviceGroupsNotAssigned.ImageUrl = "~/Content/Images/placeholder_16.png";
            nodeDeviceGroupsNotAssigned.ImageHtmlAttributes = new Dictionary<string, string>()
                    {
                        { "class", "zenvevik-icon zenvevik-icon-xs zenvevik-icon-xs-unchecked" }
                    };
            nodeDeviceGroupsNotAssigned.Expanded = false;

            // Each device group is placed under exactly one parent, decided by Fulfilled, as a
            // text-only leaf. An empty compliance list yields both parents with no children.
            foreach (DeviceGroupComplianceValue compliance in compliances)
            {
                TreeViewItemModel nodeDeviceGroup = new TreeViewItemModel();
                nodeDeviceGroup.Text = compliance.DeviceGroupName;

                if (compliance.Fulfilled)
                {
                    nodeDeviceGroupsAssigned.Items.Add(nodeDeviceGroup);
                }
                else
                {
                    nodeDeviceGroupsNotAssigned.Items.Add(nodeDeviceGroup);
                }
            }
            return new DeviceGroupComplianceInfo()
            {
                NodeDeviceGroupsAssigned = nodeDeviceGroupsAssigned,
                NodeDeviceGroupsNotAssigned = nodeDeviceGroupsNotAssigned
            };
        }
    }
}
