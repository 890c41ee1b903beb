using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;

using log4net;

using Velvenor.ZenveVik.Management.Client;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    /// <summary>
    /// Device group operations are reached by casting PermissionManager to IDeviceGroupManager; if
    /// the server object does not implement it, the cast throws InvalidCastException.
    /// </summary>
    internal class DeviceGroupManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static ICollection<DeviceGroupInfo> ListDeviceGroups(IZenveVikServer zenveVikServer)
        {
            // The list keeps the order the server returns, unlike software collection types, which
            // are sorted by label.
            return
                ((IDeviceGroupManager)zenveVikServer.PermissionManager)
                    .ListDeviceGroupInfos()
                    .Select(x => DeviceGroupInfo.ConvertFromServiceObject(x))
                    .ToList();
        }

        /// <summary>
        /// Same cast as above; nothing here catches the resulting exception, so a failed lookup
        /// reaches the caller.
        /// </summary>
        public static DeviceGroup GetDeviceGroup(int deviceGroupID, IZenveVikServer zenveVikServer)
        {
            return DeviceGroup.ConvertFromServiceObject(((IDeviceGroupManager)zenveVikServer.PermissionManager).GetDeviceGroup(deviceGroupID));
        }

        /// <summary>
        /// The group name only labels the result message, and the cast happens inside the try, so a
        /// failed cast also ends up as DELETE_DEVICE_GROUP_FAILED.
        /// </summary>
        public static RequestResultViewModel DeleteDeviceGroup(int deviceGroupID,
            string deviceGroupName,
            IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            try
            {
                ((IDeviceGroupManager)zenveVikServer.PermissionManager).DeleteDeviceGroup(deviceGroupID);

                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_DELETED_SUCCESSFULLY, NameStrings.DEVICE_GROUP + " " + deviceGroupName);
            }
            catch (EcmServerException ez)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, NameStrings.DEVICE_GROUP + " " + deviceGroupName);

                var errorMessage = ExceptionStrings.ResourceManager.GetString(ez.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : ez.ErrorCode;
                Log.Warn(result.Message, ez);
            }
            catch (Exception e)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, NameStrings.DEVICE_GROUP + " " + deviceGroupName);
                result.ErrorMessage = ExceptionStrings.DELETE_DEVICE_GROUP_FAILED;
                Log.Warn(result.Message, e);
            }

            return result;
        }

        public static RequestResultViewModel SaveDeviceGroup(DeviceGroup deviceGroup, Controller controller, IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            // Built before validation so that the server rules are checked against the object that
            // will actually be sent.
            var serverDeviceGroup = deviceGroup.ConvertToServiceObject();

            var validationResultsClient = ValidationManager.GetValidationMessages(controller.ModelState);
            var validationResultsServer = ValidationManager.GetValidationMessages(serverDeviceGroup);

            // When both client and server validation fail, only the client messages are returned
            // to the page.
            if (validationResultsClient.Count() > 0 || validationResultsServer.Count() > 0)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, NameStrings.DEVICE_GROUP + " " + deviceGroup.Name);
                result.ErrorMessage = GuiStrings.THE_FOLLOWING_VALIDATION_ERRORS_OCCURRED;
                result.ValidationMessages = validationResultsClient.Count() > 0 ? validationResultsClient : validationResultsServer;
                result.DetailContent = MvcHelpers.RenderPartialViewSpecificController(controller, "~/Views/Shared/_RequestResultValidationMessages.cshtml", result);

                return result;
            }

            try
            {
                // An ID of zero selects Add; every other value is treated as an existing group and
                // updated.
                if (deviceGroup.ID == 0)
                {
                    // Add new device group
                    ((IDeviceGroupManager)zenveVikServer.PermissionManager).AddDeviceGroup(serverDeviceGroup);
                }
                else
                {
                    // Update device group
                    ((IDeviceGroupManager)zenveVikServer.PermissionManager).UpdateDeviceGroup(serverDeviceGroup);
                }

                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_SAVED_SUCCESSFULLY, NameStrings.DEVICE_GROUP + " " + deviceGroup.Name);
            }
            catch (EcmServerException ez)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, NameStrings.DEVICE_GROUP + " " + deviceGroup.Name);
                // If there is no localised text for the error code, the code itself becomes the
                // message.
                var errorMessage = ExceptionStrings.ResourceManager.GetString(ez.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : ez.ErrorCode;
                Log.Warn(result.Message, ez);
            }
            catch (Exception e)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, NameStrings.DEVICE_GROUP + " " + deviceGroup.Name);
                result.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                Log.Warn(result.Message, e);
            }

            return result;
        }
    }
}
