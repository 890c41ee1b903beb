using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Software;
using System.ServiceModel;
using System.Linq;
using System;
using System.Security.Principal;
using log4net;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Service-facing layer over the software manager. It resolves the caller's Windows identity
    /// from the WCF operation context, applies profile-based permission checks on some calls, and
    /// writes audit entries for changes.
    /// </summary>
    public class SoftwareManagerWrapper : ISoftwareManager
    {
        private readonly IPermissionManagerInternal permissionManager;
        private readonly ISoftwareManagerInternal softwareManager;
        private readonly ILoggerInternal logger;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SoftwareManagerWrapper(
            IPermissionManagerInternal permissionManager,
            ISoftwareManagerInternal softwareManager,
            ILoggerInternal logger
        )
        {
            this.permissionManager = permissionManager;
            this.softwareManager = softwareManager;
            this.logger = logger;
        }

        public SoftwareStateInfo GetSoftwareState(ResourceInfo resourceInfo)
        {
            // The identity is null when the caller did not authenticate with Windows. It is passed
            // through unchecked.
            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetSoftwareState");
                var result = softwareManager.GetSoftwareState(resourceInfo, windowsIdentity);
                Log.Debug("GetSoftwareState done");

                return result;
            }
            catch (Exception ex)
            {
                Log.Error("GetSoftwareState failed", ex);
                throw;
            }
        }

        public void UpdateSoftwareCollections(IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments)
        {
            if (softwareCollectionAssignments == null)
                throw new ArgumentNullException("softwareCollectionAssignments");

            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            
            try
            {
                Log.Debug("UpdateSoftwareCollections");
                softwareManager.UpdateSoftwareCollections(softwareCollectionAssignments, windowsIdentity);
                Log.Debug("UpdateSoftwareCollections done");
            }
            catch (Exception ex)
            {
                // This audit entry dereferences windowsIdentity.Name, so a non-Windows caller
                // would raise a NullReferenceException here, which hides the original error.
                logger.LogError(windowsIdentity.Name, ActionType.UpdateSoftwareCollections, null, softwareCollectionAssignments, ex.Message);
                Log.Error("UpdateSoftwareCollections failed", ex);
                throw;
            }
        }

        public ICollection<UserDeviceRelation> ListUserDeviceRelations(ResourceInfo resourceInfo)
        {
            if (resourceInfo == null)
                throw new ArgumentNullException("resourceInfo");

            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListUserDeviceRelations");
                var result = softwareManager.ListUserDeviceRelations(resourceInfo, windowsIdentity);
                Log.Debug("ListUserDeviceRelations done");

                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListUserDeviceRelations failed", ex);
                throw;
            }
        }

        public ICollection<SoftwareDeploymentState> ListSoftwareDeploymentStates(UserDeviceRelation userDeviceRelation)
        {
            if (userDeviceRelation == null)
                throw new ArgumentNullException("userDeviceRelation");

            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListSoftwareDeploymentStates");
                var result = softwareManager.ListSoftwareDeploymentStates(userDeviceRelation, windowsIdentity);
                Log.Debug("ListSoftwareDeploymentStates done");

                return result;
            }
            catch(Exception ex)
            {
                Log.Debug("ListSoftwareDeploymentStates failed", ex);
                throw;
            }
        }

        public ICollection<SoftwareDeploymentDTState> ListSoftwareDeploymentDTStates(UserDeviceRelation userDeviceRelation, int assignmentID, DeploymentEnforcementState enforcementState)
        {
            if (userDeviceRelation == null)
                throw new ArgumentNullException("userDeviceRelation");

            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListSoftwareDeploymentDTStates");
                var result = softwareManager.ListSoftwareDeploymentDTStates(userDeviceRelation, assignmentID, enforcementState, windowsIdentity);
                Log.Debug("ListSoftwareDeploymentDTStates done");

                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListSoftwareDeploymentDTStates failed", ex);
                throw;
            }
        }

        public ICollection<SoftwareAssignmentState> ListIncompleteSoftwareAssignmentStates(ResourceInfo resourceInfo)
        {
            if (resourceInfo == null)
                throw new ArgumentNullException("resourceInfo");

            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListIncompleteSoftwareAssignmentStates");
                var result = softwareManager.ListIncompleteSoftwareAssignmentStates(resourceInfo, windowsIdentity);
                Log.Debug("ListIncompleteSoftwareAssignmentStates done");

                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListIncompleteSoftwareAssignmentStates failed", ex);
                throw;
            }
        }

        public void DeleteSoftwareAssignmentState(int softwareAssignmentStateID)
        {
            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("DeleteSoftwareAssignmentState");
                softwareManager.DeleteSoftwareAssignmentState(softwareAssignmentStateID, windowsIdentity);
                Log.Debug("DeleteSoftwareAssignmentState done");
            }
            catch (Exception ex)
            {
                logger.LogError(windowsIdentity.Name, ActionType.DeleteSoftwareAssignmentState, null, softwareAssignmentStateID, ex.Message);
                Log.Error("DeleteSoftwareAssignmentState failed", ex);
                throw;
            }
        }

        public void ResetSoftwareAssignmentState(int softwareAssignmentStateID)
        {
            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ResetSoftwareAssignmentState");
                softwareManager.ResetSoftwareAssignmentState(softwareAssignmentStateID, windowsIdentity);
                Log.Debug("ResetSoftwareAssignmentState done");
            }
            catch (Exception ex)
            {
                logger.LogError(windowsIdentity.Name, ActionType.ResetSoftwareAssignmentState, null, softwareAssignmentStateID, ex.Message);
                Log.Debug("ResetSoftwareAssignmentState failed", ex);
                throw;
            }
        }

        public ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(MemberType memberType)
        {
            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListSoftwareCollectionTypes");
                // The caller's profile IDs, looked up for this operation name, decide which
                // collection types are visible. The operation name string must match the
                // permission definitions.
                var profileIDs = permissionManager.ListProfileIDs("ListSoftwareCollectionTypes", windowsIdentity);
                var profSoftCollTypeAccessItems = permissionManager.ListProfileSoftwareCollectionTypeAccessItems(profileIDs);
                var result = softwareManager.ListSoftwareCollectionTypes(profSoftCollTypeAccessItems, memberType);
                Log.Debug("ListSoftwareCollectionTypes done");

                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListSoftwareCollectionTypes failed", ex);
                throw;
            }
        }

        public SoftwareCollectionType GetSoftwareCollectionType(int softwareCollectionTypeID)
        {
            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetSoftwareCollectionType");
                var profileIDs = permissionManager.ListProfileIDs("GetSoftwareCollectionType", windowsIdentity);

                // The context check runs before any data is read, so denied callers learn nothing
                // about the type.
                if (!permissionManager.CheckSoftwareCollectionTypeContext(softwareCollectionTypeID, profileIDs))
                    throw new EcmServerException("ACCESS_DENIED");

                var result = softwareManager.GetSoftwareCollectionType(softwareCollectionTypeID);
                Log.Debug("GetSoftwareCollectionType done");

                return result;
            }
            catch (Exception ex)
            {
                Log.Error("GetSoftwareCollectionType failed", ex);
                throw;
            }
        }

        public int AddSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            if (softwareCollectionType == null)
                throw new ArgumentNullException("softwareCollectionType");

            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("AddSoftwareCollectionType");
                // The type is re-read by its new ID so that the audit log records the stored
                // state, including the assigned ID, not the request object.
                var result = softwareManager.AddSoftwareCollectionType(softwareCollectionType);
                var insertedCollType = softwareManager.GetSoftwareCollectionType(result);
                logger.LogInfo(windowsIdentity != null ? windowsIdentity.Name : null, ActionType.AddSoftwareCollectionType, insertedCollType.ID, insertedCollType);
                Log.Debug("AddSoftwareCollectionType done");

                return result;
            }
            catch (Exception ex)
            {
                logger.LogError(windowsIdentity != null ? windowsIdentity.Name : null, ActionType.AddSoftwareCollectionType, null, softwareCollectionType, ex.Message);
                Log.Error("AddSoftwareCollectionType failed", ex);
                throw;
            }
        }

        public bool UpdateSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            if (softwareCollectionType == null)
                throw new ArgumentNullException("softwareCollectionType");

            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("UpdateSoftwareCollectionType");
                // The access check uses the ID carried in the submitted object, so the object must
                // name an existing type the caller may reach.
                var profileIDs = permissionManager.ListProfileIDs("UpdateSoftwareCollectionType", windowsIdentity);

                if (!permissionManager.CheckSoftwareCollectionTypeContext(softwareCollectionType.ID, profileIDs))
                    throw new EcmServerException("ACCESS_DENIED");

                bool ret = softwareManager.UpdateSoftwareCollectionType(softwareCollectionType);
                // The audit entry records the state after the update, re-read from the store.
                var updatedCollType = softwareManager.GetSoftwareCollectionType(softwareCollectionType.ID);
                logger.LogInfo(windowsIdentity.Name, ActionType.UpdateSoftwareCollectionType, updatedCollType.ID, updatedCollType);
                Log.Debug("UpdateSoftwareCollectionType done");

                return ret;
            }
            catch (Exception ex)
            {
                logger.LogError(windowsIdentity.Name, ActionType.UpdateSoftwareCollectionType, softwareCollectionType.ID, softwareCollectionType, ex.Message);
                Log.Error("UpdateSoftwareCollectionType failed", ex);
                throw;
            }
        }

        public bool DeleteSoftwareCollectionType(int softwareCollectionTypeID)
        {
            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("DeleteSoftwareCollectionType");
                var profileIDs = permissionManager.ListProfileIDs("DeleteSoftwareCollectionType", windowsIdentity);

                if (!permissionManager.CheckSoftwareCollectionTypeContext(softwareCollectionTypeID, profileIDs))
                    throw new EcmServerException("ACCESS_DENIED");

                // The type has to be read before deletion, because afterwards it can no longer be
                // fetched for the audit entry.
                var deletedCollType = softwareManager.GetSoftwareCollectionType(softwareCollectionTypeID);
                bool ret = softwareManager.DeleteSoftwareCollectionType(softwareCollectionTypeID);
                logger.LogInfo(windowsIdentity.Name, ActionType.DeleteSoftwareCollectionType, deletedCollType.ID, deletedCollType);
                Log.Debug("DeleteSoftwareCollectionType done");

                return ret;
            }
            catch (Exception ex)
            {
                // On failure the audit entry carries the ID only, since the type may not have been
                // loaded.
                logger.LogError(windowsIdentity.Name, ActionType.DeleteSoftwareCollectionType, softwareCollectionTypeID, null, ex.Message);
                Log.Error("DeleteSoftwareCollectionType failed", ex);
                throw;
            }
        }

        public ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(
            MemberType memberType,
            IEnumerable<ResourceInfo> resourceInfos
        )
        {
            if (resourceInfos == null)
                throw new ArgumentNullException("resourceInfos");

            WindowsIdentity windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListSoftwareCollectionInfos");

                var profileIDs = permissionManager.ListProfileIDs("ListSoftwareCollectionInfos", windowsIdentity);
                // Only DEVICE resources are permission-checked, and duplicates are removed first.
                // User resources in the request pass through without a device context check.
                var devicesOfReqResouces = resourceInfos.Where(x => x.ResourceType == ResourceType.Device).Select(x => x.ResourceID).Distinct();
                if (!permissionManager.CheckDeviceContext(devicesOfReqResouces, profileIDs))
                    throw new EcmServerException("ACCESS_DENIED");

                // The result is filtered by the collection types that the caller's profiles can
                // access.
                var profSoftCollTypeAccessItems = permissionManager.ListProfileSoftwareCollectionTypeAccessItems(profileIDs);
                var result = softwareManager.ListSoftwareCollectionInfos(profSoftCollTypeAccessItems, memberType, resourceInfos);
                Log.Debug("ListSoftwareCollectionInfos done");

                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListSoftwareCollectionInfos failed", ex);
                throw;
            }
        }
    }
}
