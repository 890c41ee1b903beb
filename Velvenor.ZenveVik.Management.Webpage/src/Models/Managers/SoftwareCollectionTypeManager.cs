using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;

using log4net;

using Velvenor.ZenveVik.Management.Client;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    /// <summary>
    /// Stateless helpers that turn software collection type service objects into view models and
    /// wrap every save or delete in a RequestResultViewModel, so callers never see a server
    /// exception.
    /// </summary>
    internal static class SoftwareCollectionTypeManager
    {
        /// <summary>
        /// One logger for the whole class, named after the declaring type so log lines can be
        /// filtered by manager.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(IZenveVikServer zenveVikServer)
        {
            var userScopeList =
                zenveVikServer.SoftwareManager.ListSoftwareCollectionTypes(Common.Software.MemberType.User);
            var deviceScopeList =
                zenveVikServer.SoftwareManager.ListSoftwareCollectionTypes(Common.Software.MemberType.Device);
            
            // User-scope types come first in the concatenation, but the final sort by
            // SoftwareLabel discards that order; the ToList forces both server lists to be read
            // now rather than when the caller enumerates.
            return userScopeList
                .Concat(deviceScopeList)
                .Select(x => SoftwareCollectionType.ConvertFromServiceObject(x)).OrderBy(x => x.SoftwareLabel).ToList();
        }

        public static SoftwareCollectionType GetSoftwareCollectionType(int id, IZenveVikServer zenveVikServer)
        {
            return SoftwareCollectionType.ConvertFromServiceObject(zenveVikServer.SoftwareManager.GetSoftwareCollectionType(id));
        }

        public static RequestResultViewModel SaveSoftwareCollectionType(SoftwareCollectionType softwareCollectionType,
            Controller controller,
            IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            // The service object is built before validation because server-side validation runs
            // against it, not against the view model.
            var serverSoftwareCollectionType = softwareCollectionType.ConvertToServiceObject();

            var validationResultsClient = ValidationManager.GetValidationMessages(controller.ModelState);
            var validationResultsServer = ValidationManager.GetValidationMessages(serverSoftwareCollectionType);

            // Errors from both sources decide whether to stop, but when both have errors only the
            // client ones are shown.
            if (validationResultsClient.Count() > 0 || validationResultsServer.Count() > 0)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.SOFTWARE_COLLECTION_TYPE + " " + softwareCollectionType.SoftwareLabel);
                result.ErrorMessage = GuiStrings.THE_FOLLOWING_VALIDATION_ERRORS_OCCURRED;
                result.ValidationMessages = validationResultsClient.Count() > 0 ? validationResultsClient : validationResultsServer;
                // The validation list is rendered into HTML here, so ValidationMessages must be
                // set before this call.
                result.DetailContent = MvcHelpers.RenderPartialViewSpecificController(controller, "~/Views/Shared/_RequestResultValidationMessages.cshtml", result);

                return result;
            }

            try
            {
                // An ID of zero means the item has not been stored yet; any other value, including
                // a negative one, is sent as an update.
                if (softwareCollectionType.ID == 0)
                {
                    // Add new software collection type
                    zenveVikServer.SoftwareManager.AddSoftwareCollectionType(serverSoftwareCollectionType);
                }
                else
                {
                    // Update software collection type
                    zenveVikServer.SoftwareManager.UpdateSoftwareCollectionType(serverSoftwareCollectionType);
                }

                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_SAVED_SUCCESSFULLY, GuiStrings.SOFTWARE_COLLECTION_TYPE + " " + softwareCollectionType.SoftwareLabel);
            }
            catch (EcmServerException ez)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.SOFTWARE_COLLECTION_TYPE + " " + softwareCollectionType.SoftwareLabel);
                // The server error code is used as a resource key; when no localised text exists,
                // the raw code is shown instead.
                var errorMessage = ExceptionStrings.ResourceManager.GetString(ez.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : ez.ErrorCode;
                Log.Warn(result.Message, ez);
            }
            catch (Exception e)
            {
                // Any other failure gets a generic message, and the exception detail goes to the
                // log only.
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.SOFTWARE_COLLECTION_TYPE + " " + softwareCollectionType.SoftwareLabel);
                result.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                Log.Warn(result.Message, e);
            }

            return result;
        }

        /// <summary>
        /// The name is used only to build the user-facing message; the deletion itself goes by id
        /// alone.
        /// </summary>
        public static RequestResultViewModel DeleteSoftwareCollectionType(int id, string name, IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            try
            {
                zenveVikServer.SoftwareManager.DeleteSoftwareCollectionType(id);

                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_DELETED_SUCCESSFULLY, GuiStrings.SOFTWARE_COLLECTION_TYPE + " " + name);
            }
            catch (EcmServerException ez)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, GuiStrings.SOFTWARE_COLLECTION_TYPE + " " + name);

                var errorMessage = ExceptionStrings.ResourceManager.GetString(ez.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : ez.ErrorCode;
                Log.Warn(result.Message, ez);
            }
            catch (Exception e)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, GuiStrings.SOFTWARE_COLLECTION_TYPE + " " + name);
                // Unexpected delete failures report a delete-specific message rather than the
                // generic unknown error used by save.
                result.ErrorMessage = ExceptionStrings.DELETE_SOFTWARE_COLLECTION_TYPE_FAILED;
                Log.Warn(result.Message, e);
            }

            return result;
        }
    }
}
