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
    /// Profile operations log at Error level and use the ErrorMessage text, while the other
    /// managers log at Warn level with Message.
    /// </summary>
    public class ProfileManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static ICollection<Models.Profile> ListProfileInfos(IZenveVikServer zenveVikServer)
        {
            return
                zenveVikServer.PermissionManager.ListProfiles()
                    .Select(x => Profile.ConvertFromServiceObject(x))
                    .ToList();
        }

        public static RequestResultViewModel SaveProfile(Profile profile, Controller controller, IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            // The service object used for validation is built from the group as the user submitted
            // it; it is rebuilt with the resolved group once validation has passed.
            var sProfile = profile.ConvertToServiceObject();
            // The submitted group name is resolved through the directory; a null
            // ActiveDirectoryGroup on the incoming profile throws a NullReferenceException here,
            // outside the try block.
            profile.ActiveDirectoryGroup = Velvenor.ActiveDirectory.ActiveDirectoryHelper.CheckGroupName(profile.ActiveDirectoryGroup.Name);

            var validationResultsClient = ValidationManager.GetValidationMessages(controller.ModelState);
            // Turned into a list so the directory group check below can add its own message.
            var validationResultsServer = ValidationManager.GetValidationMessages(sProfile).ToList();

            // A group counts as valid only if it resolved and has both a name and a SID; otherwise
            // the save is refused as a server validation error.
            if (profile.ActiveDirectoryGroup == null
                || string.IsNullOrEmpty(profile.ActiveDirectoryGroup.Name)
                || string.IsNullOrEmpty(profile.ActiveDirectoryGroup.Sid))
	        {
                validationResultsServer.Add(GuiStrings.INVALID_AD_GROUP_SELECTED);
	        }

            // Client messages take priority, so a directory group error is shown only if the model
            // state has no errors.
            if (validationResultsClient.Count() > 0 || validationResultsServer.Count() > 0)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.PROFILE + " " + profile.Name);
                result.ErrorMessage = GuiStrings.THE_FOLLOWING_VALIDATION_ERRORS_OCCURRED;
                result.ValidationMessages = validationResultsClient.Count() > 0 ? validationResultsClient : validationResultsServer;
                result.DetailContent = MvcHelpers.RenderPartialViewSpecificController(controller, "~/Views/Shared/_RequestResultValidationMessages.cshtml", result);

                return result;
            }

            try
            {
                sProfile = profile.ConvertToServiceObject();

                // Here any ID of zero or below means a new profile, unlike the other managers,
                // which check for exactly zero.
                if (sProfile.ID <= 0)
                {
                    // Add new profile
                    zenveVikServer.PermissionManager.AddProfile(sProfile);
                }
                else
                {
                    // Update profile
                    zenveVikServer.PermissionManager.UpdateProfile(sProfile);
                }

                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_SAVED_SUCCESSFULLY, GuiStrings.PROFILE + " " + profile.Name);
            }
            catch (EcmServerException ez)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.PROFILE + " " + profile.Name);
                var errorMessage = ExceptionStrings.ResourceManager.GetString(ez.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : ez.ErrorCode;
                // The error text logged is either the localised text or the raw code, the same
                // value the user sees.
                Log.Error(result.ErrorMessage, ez);
            }
            catch (Exception e)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.PROFILE + " " + profile.Name);
                result.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                Log.Error(result.ErrorMessage, e);
            }

            return result;
        }

        public static ICollection<RoleInfo> ListRoleInfos(IZenveVikServer zenveVikServer)
        {
            return
                zenveVikServer.PermissionManager.ListRoleInfos()
                    .Select(x => RoleInfo.ConvertFromServiceObject(x))
                    .ToList();
        }

        public static Models.Profile GetProfile(int profileID, IZenveVikServer zenveVikServer)
        {
            return Profile.ConvertFromServiceObject(zenveVikServer.PermissionManager.GetProfile(profileID));
        }

        public static RequestResultViewModel DeleteProfile(int profileID,
            string profileName,
            IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            try
            {
                // The name is only used for messages, and a missing profile surfaces through the
                // exception handlers.
                zenveVikServer.PermissionManager.DeleteProfile(profileID);

                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_DELETED_SUCCESSFULLY, GuiStrings.PROFILE + " " + profileName);
            }
            catch (EcmServerException ez)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, GuiStrings.PROFILE + " " + profileName);

                var errorMessage = ExceptionStrings.ResourceManager.GetString(ez.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : ez.ErrorCode;
                Log.Error(result.ErrorMessage, ez);
            }
            catch (Exception e)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, GuiStrings.PROFILE + " " + profileName);
                result.ErrorMessage = ExceptionStrings.DELETE_PROFILE_FAILED;
                Log.Error(result.ErrorMessage, e);
            }

            return result;
        }
    }
}
