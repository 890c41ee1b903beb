/*
 * Static helpers that let the web layer list, fetch, delete and save user groups through the
 * server's PermissionManager, turning service objects into view models and failures into
 * RequestResultViewModel results. Delete and save share one error pattern: a server exception's
 * ErrorCode is looked up as a key in the localized ExceptionStrings and falls back to the raw
 * code, while any other exception gets a fixed message, and both are logged as warnings. Saving
 * checks the controller's ModelState and the converted service object before any server call is
 * made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    public class UserGroupManager
    {
        #region Private Members

        /// <summary>
        /// GetCurrentMethod runs in the static initializer, so DeclaringType is this class and the
        /// logger is named after it.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        /// <summary>
        ///     lists all user groups available
        /// </summary>
        /// <param name="zenveVikServer"></param>
        /// <returns></returns>
        public static ICollection<UserGroupInfo> ListUserGroups(IZenveVikServer zenveVikServer)
        {
            // ToList runs the conversion at once, so the caller gets a filled list rather than a
            // deferred query over the server result.
            var result = zenveVikServer.PermissionManager.ListUserGroupInfos().Select(x => UserGroupInfo.ConvertFromServiceObject(x)).ToList();
            return result;
        }

        /// <summary>
        ///     get a user group by its ID
        /// </summary>
        /// <param name="userGroupID"></param>
        /// <param name="zenveVikServer"></param>
        /// <returns></returns>
        public static UserGroup GetUserGroup(int userGroupID, IZenveVikServer zenveVikServer)
        {
            // Returns whatever ConvertFromServiceObject makes of the server's result for this ID,
            // and handles no lookup failure here.
            var result = UserGroup.ConvertFromServiceObject(zenveVikServer.PermissionManager.GetUserGroup(userGroupID));
            return result;
        }

        /// <summary>
        ///     deletes a user group by it's ID
        /// </summary>
        /// <param name="userGroupID"></param>
        /// <param name="userGroupName"></param>
        /// <param name="zenveVikServer"></param>
        /// <returns></returns>
        public static RequestResultViewModel DeleteUserGroup(int userGroupID, string userGroupName, IZenveVikServer zenveVikServer)
        {
            // Both outcomes are reported through this object, because exceptions from the delete
            // call are caught below and do not reach the caller.
            var result = new RequestResultViewModel();

            try
            {
                zenveVikServer.PermissionManager.DeleteUserGroup(userGroupID);
                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_DELETED_SUCCESSFULLY, GuiStrings.USER_GROUP + " " + userGroupName);
            }
            catch (EcmServerException ex)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, GuiStrings.USER_GROUP + " " + userGroupName);
                // ErrorCode doubles as a resource key. When ExceptionStrings has no text for that
                // code, the code itself becomes the error message.
                var error = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(error) ? error : ex.ErrorCode;
                Log.Warn(result.Message, ex);
            }
            catch (Exception ex)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, (GuiStrings.USER_GROUP + " " + userGroupName));
                result.ErrorMessage = ExceptionStrings.DELETE_USER_GROUP_FAILED;
                Log.Warn(result.Message, ex);
            }

            return result;
        }

        /// <summary>
        ///     stores a user group
        /// </summary>
        /// <param name="userGroup"></param>
        /// <param name="controller"></param>
        /// <param name="zenveVikServer"></param>
        /// <returns></returns>
        public static RequestResultViewModel SaveUserGroup(UserGroup userGroup, Controller controller, IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();
            // Conversion happens before validation because the service object is validated too,
            // alongside the controller's ModelState.
            var ecmUserGroup = userGroup.ConvertToServiceObject();

            var validationMessages = ValidationManager.GetValidationMessages(controller.ModelState);
            var validationMessages2 = ValidationManager.GetValidationMessages(ecmUserGroup);
            if (validationMessages.Count() > 0 || validationMessages2.Count() > 0)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, (GuiStrings.USER_GROUP + " " + userGroup.Name));
                result.ErrorMessage = GuiStrings.THE_FOLLOWING_VALIDATION_ERRORS_OCCURRED;
                // When both sets contain messages, only the ModelState ones are returned. The
                // service-object messages appear only when ModelState had none.
                result.ValidationMessages = validationMessages.Count() > 0 ? validationMessages : validationMessages2;
                // The rendered partial view goes into DetailContent, and returning here skips the
                // server call entirely.
                result.DetailContent = MvcHelpers.RenderPartialViewSpecificController(controller, "~/Views/Shared/_RequestResultValidationMessages.cshtml", result);
                return result;
            }

            try
            {
                // ID 0 marks a group not yet stored, so it is added. Any other ID updates the
                // existing group.
                if (userGroup.ID == 0)
                {
                    zenveVikServer.PermissionManager.AddUserGroup(ecmUserGroup);
                }
                else
                {
                    zenveVikServer.PermissionManager.UpdateUserGroup(ecmUserGroup);
                }

                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_SAVED_SUCCESSFULLY, (GuiStrings.USER_GROUP + " " + userGroup.Name));
            }
            catch (EcmServerException ex)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, (GuiStrings.USER_GROUP + " " + userGroup.Name));
                var error = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(error) ? error : ex.ErrorCode;
                Log.Warn(result.Message, ex);
            }
            catch (Exception ex)
            {
                // Non-server exceptions get the generic UNKNOWN_ERROR text instead of an
                // error-code lookup.
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, (GuiStrings.USER_GROUP + " " + userGroup.Name));
                result.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                Log.Warn(result.Message, ex);
            }

            return result;
        }
    } //class
}
