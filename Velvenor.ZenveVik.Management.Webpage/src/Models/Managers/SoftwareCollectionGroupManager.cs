/*
 * Stateless layer between the web controllers and the server's PermissionManager for software
 * collection groups. List and get convert server objects to web models and let exceptions through.
 * Delete and save catch every exception and report it in a RequestResultViewModel with a localized
 * message. An EcmServerException is shown by the text that ExceptionStrings holds for its error
 * code, and any other exception by a generic unknown error; both are logged as warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;

using log4net;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    /// <summary>
    /// Software collection group operations of the server's permission manager, turned into web
    /// models; saves and deletes come back as a RequestResultViewModel, never as an exception.
    /// </summary>
    internal class SoftwareCollectionGroupManager
    {
        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos(IZenveVikServer zenveVikServer)
        {
            // ToList runs the whole conversion now, so a failing conversion throws here rather
            // than later while a view enumerates the result.
            return zenveVikServer.PermissionManager
                .ListSoftwareCollectionGroupInfos()
                .Select(x => SoftwareCollectionGroupInfo.ConvertFromServiceObject(x))
                .ToList();
        }

        public static SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID, IZenveVikServer zenveVikServer)
        {
            // No try/catch: any server error reaches the calling controller.
            return SoftwareCollectionGroup.ConvertFromServiceObject(zenveVikServer.PermissionManager.GetSoftwareCollectionGroup(softwareCollectionGroupID));
        }

        public static RequestResultViewModel DeleteSoftwareCollectionGroup(int softwareCollectionGroupID,
            string softwareCollectionGroupName,
            IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            try
            {
                zenveVikServer.PermissionManager.DeleteSoftwareCollectionGroup(softwareCollectionGroupID);

                // Success is set only after the server call returns without throwing; a throw
                // skips both lines and lands in a catch below.
                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_DELETED_SUCCESSFULLY, softwareCollectionGroupName);
            }
            catch (EcmServerException ez)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, softwareCollectionGroupName);
                // ResourceManager.GetString gives null when ExceptionStrings has no entry for the
                // code, and then the raw code itself becomes the ErrorMessage text.
                var errorMessage = ExceptionStrings.ResourceManager.GetString(ez.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : ez.ErrorCode;
                Log.Warn(result.Message, ez);
            }
            catch (Exception e)
            {
                // Reached for any exception other than EcmServerException, which the earlier catch
                // takes first; the details go only to the log, and the user sees UNKNOWN_ERROR.
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, softwareCollectionGroupName);
                result.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                Log.Warn(result.Message, e);
            }

            return result;
        }

        /// <summary>
        /// Same rules as the device and user group saves: client messages win over server ones,
        /// and an ID of zero adds the group while any other ID updates it.
        /// </summary>
        public static RequestResultViewModel SaveSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup, Controller controller, IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            // The conversion comes before validation, so the server-side checks see exactly the
            // object that would be sent.
            var serverGroup = softwareCollectionGroup.ConvertToServiceObject();

            var validationResultsClient = ValidationManager.GetValidationMessages(controller.ModelState);
            // Server-side validation of the converted object runs even when the client ModelState
            // already has errors, so both lists are always computed.
            var validationResultsServer = ValidationManager.GetValidationMessages(serverGroup);

            if (validationResultsClient.Count() > 0 || validationResultsServer.Count() > 0)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, softwareCollectionGroup.Name);
                result.ErrorMessage = GuiStrings.THE_FOLLOWING_VALIDATION_ERRORS_OCCURRED;
                result.ValidationMessages = validationResultsClient.Count() > 0 ? validationResultsClient : validationResultsServer;
                // Rendered last, after ValidationMessages is set, because the partial view is
                // handed this same result object.
                result.DetailContent = MvcHelpers.RenderPartialViewSpecificController(controller, "~/Views/Shared/_RequestResultValidationMessages.cshtml", result);

                // Returning here keeps an invalid group from ever reaching Add or Update on the
                // server.
                return result;
            }

            try
            {
                if (softwareCollectionGroup.ID == 0)
                {
                    zenveVikServer.PermissionManager.AddSoftwareCollectionGroup(serverGroup);
                }
                else
                {
                    zenveVikServer.PermissionManager.UpdateSoftwareCollectionGroup(serverGroup);
                }

                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_SAVED_SUCCESSFULLY, softwareCollectionGroup.Name);
            }
            catch (EcmServerException ez)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, softwareCollectionGroup.Name);
                var errorMessage = ExceptionStrings.ResourceManager.GetString(ez.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : ez.ErrorCode;
                Log.Warn(result.Message, ez);
            }
            catch (Exception e)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, softwareCollectionGroup.Name);
                result.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                Log.Warn(result.Message, e);
            }

            return result;
        }
    }
}
