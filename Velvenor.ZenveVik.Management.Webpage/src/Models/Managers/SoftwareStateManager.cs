/*
 * Static helpers that sit between web controllers and the server's software manager. Most methods
 * build a service-side object from page-level models, call one SoftwareManager operation, and
 * convert each returned service object into a web model in a new list. The reset and delete
 * methods wrap state-changing server calls and report the outcome as a result view model with
 * localized messages, so exceptions never reach the caller. The tab-strip method takes
 * deployment-type states fetched by GetDeploymentTypeStates and renders one partial view per state
 * through the given controller. Nothing is stored between calls; the server handle is passed in
 * every time.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.SoftwareDetailState;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    public class SoftwareStateManager
    {
        /// <summary>
        /// Returns null, not an empty collection, when requestData is null, so callers must check
        /// for null before handing the result to GenerateDeploymentTypeStatesTabStrip.
        /// </summary>
        public static ICollection<SoftwareDeploymentDTState> GetDeploymentTypeStates(DeploymentTypeStateRequestModel requestData, IZenveVikServer zenveVikServer)
        {
            if (requestData != null)
            {
                // The relation and the enforcement state are converted to their service forms,
                // while ApplicationAssignmentID is passed through unchanged.
                var userDeviceRelation = requestData.UserDeviceRelation.ConvertToServiceObject();
                var applictionEnforecementState = requestData.ApplicationEnforcementState.ConvertToServiceEnum();

                var list = zenveVikServer.SoftwareManager.ListSoftwareDeploymentDTStates(
                    userDeviceRelation,
                    requestData.ApplicationAssignmentID,
                    applictionEnforecementState);

                var listOfSoftwareDeploymentDTState = new List<SoftwareDeploymentDTState>();
                // Items are converted in the order the server returns them, and an empty server
                // list gives an empty, non-null collection.
                foreach (var softwareDeploymentDTState in list)
                {
                    listOfSoftwareDeploymentDTState.Add(SoftwareDeploymentDTState.ConvertFromServiceObject(softwareDeploymentDTState));
                }

                return listOfSoftwareDeploymentDTState;
            }

            return null;
        }

        /// <summary>
        /// states must not be null, since Any() is called on it. Each state becomes one tab, in
        /// input order, named after its deployment type, with the partial view rendered using that
        /// state as the model. For example, three states give three tabs.
        /// </summary>
        public static DeploymentTypeStateTabStripViewModel GenerateDeploymentTypeStatesTabStrip(IEnumerable<SoftwareDeploymentDTState> states, Controller controller)
        {
            var tabStrip = new DeploymentTypeStateTabStripViewModel();

            if (states.Any())
            {
                foreach (SoftwareDeploymentDTState dt in states)
                {
                    var item = new DeploymentTypeStateTabItemViewModel();
                    item.Name = dt.DeploymentTypeName;
                    item.Content = MvcHelpers.RenderPartialView(
                        controller,
                        "PVDeploymentTypeStateTabContent", dt);

                    tabStrip.Tabs.Add(item);
                }
            }
            else
            {
                // With no states, a single placeholder tab with an empty name and a null model is
                // added, so the strip always has at least one tab.
                var item = new DeploymentTypeStateTabItemViewModel();
                item.Name = string.Empty;
                item.Content = MvcHelpers.RenderPartialView(
                    controller,
                    "PVDeploymentTypeStateTabContent", null);

                tabStrip.Tabs.Add(item);
            }

            return tabStrip;
        }

        public static ICollection<SoftwareAssignmentStateInfo> GetSoftwareAssignmentStates(int resourceID, string resourceName, ResourceType resourceType, IZenveVikServer zenveVikServer)
        {
            // The ResourceInfo constructor takes type, ID, name, which is a different order from
            // this method's parameters.
            ResourceInfo resource = new ResourceInfo(resourceType, resourceID, resourceName);
            // Only incomplete assignment states are requested, so finished assignments never
            // appear in the result.
            var assignmentStates = zenveVikServer.SoftwareManager.ListIncompleteSoftwareAssignmentStates(resource.ConvertToServiceObject());

            var states = new List<SoftwareAssignmentStateInfo>();
            foreach (var state in assignmentStates)
            {
                states.Add(SoftwareAssignmentStateInfo.ConvertFromServiceObject(state));
            }

            return states;
        }

        public static ICollection<SoftwareDeploymentStateInfo> GetSoftwareDeploymentStates(int deviceID, string deviceName, int userID, string userName, bool isPrimary, IZenveVikServer zenveVikServer)
        {
            // Only IDs, names and the primary flag are known here, so UserFullName is set to an
            // empty string rather than left unset.
            var userDeviceRelation = new UserDeviceRelation
            {
                DeviceID = deviceID,
                DeviceName = deviceName,
                UserResourceID = userID,
                UserName = userName,
                UserFullName = string.Empty,
                IsPrimaryRelation = isPrimary
            };

            var deploymentStates = zenveVikServer.SoftwareManager.ListSoftwareDeploymentStates(userDeviceRelation.ConvertToServiceObject());

            var states = new List<SoftwareDeploymentStateInfo>();
            foreach (var state in deploymentStates)
            {
                states.Add(SoftwareDeploymentStateInfo.ConvertFromServiceObject(state));
            }

            return states;
        }

        /// <summary>
        /// Any exception from the server call becomes an Error result, so callers only need to
        /// inspect Status.
        /// </summary>
        public static RequestResultViewModel ResetSoftwareAssignmentState(int id, IZenveVikServer zenveVikServer)
        {
            RequestResultViewModel requestResult = new RequestResultViewModel();

            try
            {
                zenveVikServer.SoftwareManager.ResetSoftwareAssignmentState(id);

                // Status and the message are set only after the server call returns, so a failure
                // never produces a Success result.
                requestResult.Status = RequestResultState.Success;
                requestResult.Message = string.Format(Lang.Resources.GuiStrings.WAS_RERUN_SUCCESSFULLY, Lang.Resources.GuiStrings.FAILED_SOFTWARE_ASSIGNMENT);
            }
            catch (EcmServerException ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(Lang.Resources.GuiStrings.AN_ERROR_OCCURED_WHEN_TRYING_TO_RERUN, Lang.Resources.GuiStrings.FAILED_SOFTWARE_ASSIGNMENT);
                // For server exceptions, ex.Message is used as a key into the exception resource
                // strings. If no entry matches, ResourceManager.GetString returns null, so
                // ErrorMessage can be null.
                requestResult.ErrorMessage = Lang.Resources.ExceptionStrings.ResourceManager.GetString(ex.Message);
            }
            catch (Exception ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(Lang.Resources.GuiStrings.AN_ERROR_OCCURED_WHEN_TRYING_TO_RERUN, Lang.Resources.GuiStrings.FAILED_SOFTWARE_ASSIGNMENT);
                // Other exceptions expose their raw message, without localization.
                requestResult.ErrorMessage = ex.Message;
            }

            return requestResult;
        }

        /// <summary>
        /// Follows the same pattern as ResetSoftwareAssignmentState, but uses the delete message
        /// templates.
        /// </summary>
        public static RequestResultViewModel DeleteSoftwareAssignmentState(int id, IZenveVikServer zenveVikServer)
        {
            RequestResultViewModel requestResult = new RequestResultViewModel();

            try
            {
                zenveVikServer.SoftwareManager.DeleteSoftwareAssignmentState(id);

                requestResult.Status = RequestResultState.Success;
                requestResult.Message = string.Format(Lang.Resources.GuiStrings.WAS_DELETED_SUCCESSFULLY, Lang.Resources.GuiStrings.FAILED_SOFTWARE_ASSIGNMENT);
            }
            catch (EcmServerException ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(Lang.Resources.GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, Lang.Resources.GuiStrings.FAILED_SOFTWARE_ASSIGNMENT);
                // As with reset, the server exception message is a resource key, and a missing key
                // leaves ErrorMessage null.
                requestResult.ErrorMessage = Lang.Resources.ExceptionStrings.ResourceManager.GetString(ex.Message);
            }
            catch (Exception ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(Lang.Resources.GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_DELETE, Lang.Resources.GuiStrings.FAILED_SOFTWARE_ASSIGNMENT);
                requestResult.ErrorMessage = ex.Message;
            }

            return requestResult;
        }

        public static ICollection<UserDeviceRelation> GetUserDeviceRelations(ResourceInfo resourceInfo, IZenveVikServer zenveVikServer)
        {
            // The resource is converted once, and each returned relation is mapped individually
            // into a new list.
            var userDeviceRelations = zenveVikServer.SoftwareManager.ListUserDeviceRelations(resourceInfo.ConvertToServiceObject());
            var userDeviceRelationList = new List<UserDeviceRelation>();
            foreach (var userDeviceRelation in userDeviceRelations)
            {
                userDeviceRelationList.Add(UserDeviceRelation.ConvertFromServiceObject(userDeviceRelation));
            }

            return userDeviceRelationList;
        }

        public static SoftwareStateInfo GetSoftwareStateInfo(ResourceInfo resourceInfo, IZenveVikServer zenveVikServer)
        {
            var softwareStateInfo = zenveVikServer.SoftwareManager.GetSoftwareState(resourceInfo.ConvertToServiceObject());

            // The resource type is passed along with the server result because the conversion
            // needs it; the service object alone is not enough.
            return SoftwareStateInfo.ConvertFromServiceObject(softwareStateInfo, resourceInfo.Type);
        }
    }
}
