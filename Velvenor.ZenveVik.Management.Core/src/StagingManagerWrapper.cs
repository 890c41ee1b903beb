/*
 * Guards each staging operation with the caller's permissions before passing it to the internal
 * staging manager. Every method takes the caller's WindowsIdentity from the current WCF
 * OperationContext and asks the permission manager for the profile IDs granted for the named
 * operation. It throws ACCESS_DENIED unless the device or devices lie within those profiles'
 * context. Failures are logged through log4net and rethrown unchanged; the two write operations
 * also record them through the internal logger with the caller's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Staging;

namespace Velvenor.ZenveVik.Management.Core
{
    public class StagingManagerWrapper : IStagingManager
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The three collaborators are injected and used on every call; the wrapper keeps no other
        /// state.
        /// </summary>
        private readonly IPermissionManagerInternal permissionManager;
        private readonly IStagingManagerInternal stagingManager;
        private readonly ILoggerInternal logger;

        public StagingManagerWrapper(IPermissionManagerInternal permissionManager, IStagingManagerInternal stagingManager, ILoggerInternal logger)
        {
            this.permissionManager = permissionManager;
            this.stagingManager = stagingManager;
            this.logger = logger;
        }

        #region IStagingManager Members

        public StagingStateInfo GetStagingState(int deviceID)
        {
            // OperationContext.Current is set only during a WCF call, so these methods must run
            // inside a service operation.
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetStagingState");

                // The operation name string selects which permission the profile list is built
                // for.
                var profileIDList = permissionManager.ListProfileIDs("GetStagingState", windowsIdentity);

                if (!permissionManager.CheckDeviceContext(deviceID, profileIDList))
                    throw new EcmServerException("ACCESS_DENIED");

                var result = stagingManager.GetStagingState(deviceID);

                Log.Debug("GetStagingState done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("GetStagingState failed", ex);
                // throw; rethrows the original exception with its stack trace, so an ACCESS_DENIED
                // raised above reaches the caller after being logged.
                throw;
            }
        }

        public ICollection<StagingSequenceStep> ListStagingSequenceSteps(int deviceID)
        {
           var wi = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("ListStagingSequenceSteps");

                var profileIDList = permissionManager.ListProfileIDs("ListStagingSequenceSteps", wi);

                if (!permissionManager.CheckDeviceContext(deviceID, profileIDList))
                    throw new EcmServerException("ACCESS_DENIED");

                var result = stagingManager.ListStagingSequenceSteps(deviceID);

                Log.Debug("ListStagingSequenceSteps done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListStagingSequenceSteps failed", ex);
                throw;
            }
        }

        public void StageDevices(IEnumerable<int> deviceIDs, bool clearPxe, bool removeFromUninstallCollection)
        {
            if (deviceIDs == null)
                throw new ArgumentNullException("deviceIDs");

            var wi = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            List<int> deviceIdList = null;
            try
            {
                Log.Debug("StageDevices");

                // Duplicates are removed before the permission and limit checks, so [5, 5, 7]
                // counts as two devices.
                deviceIdList = deviceIDs.Distinct().ToList();

                var profileIDList = permissionManager.ListProfileIDs("StageDevices", wi);

                if (!permissionManager.CheckDeviceContext(deviceIdList, profileIDList))
                    throw new EcmServerException("ACCESS_DENIED");

                // The profile settings come from the caller's group SIDs, deny-only ones included,
                // taken from the identity's claims.
                var groupClaims = wi.Claims.Where(x => x.Type == ClaimTypes.GroupSid || x.Type == ClaimTypes.DenyOnlySid).Select(x => x.Value);
                var profile = permissionManager.GetProfileSettings(groupClaims);

                // The limit is inclusive: with StagingLimit 10, ten distinct devices pass and
                // eleven throw STAGING_LIMIT_REACHED.
                if (deviceIdList.Count() > profile.StagingLimit)
                    throw new EcmServerException("STAGING_LIMIT_REACHED");

                stagingManager.StageDevices(deviceIdList, clearPxe, removeFromUninstallCollection, wi.Name);

                Log.Debug("StageDevices done");
            }
            catch (Exception ex)
            {
                // Records the failure with the caller's original deviceIDs, duplicates included,
                // and the exception message; this also happens for access-denied and staging-limit
                // errors.
                logger.LogError(wi.Name, ActionType.StageDevice, null, deviceIDs, ex.Message);
                Log.Error("StageDevices failed", ex);
                throw;
            }
        }

        public void ConfirmStagingStates(IEnumerable<int> deviceIDs)
        {
            // The null check sits outside try, so a null list throws ArgumentNullException without
            // any log entry.
            if (deviceIDs == null)
                throw new ArgumentNullException("deviceIDs");

            var wi = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            List<int> deviceIdList = null;
            try
            {
                Log.Debug("ConfirmStagingStates");

                deviceIdList = deviceIDs.Distinct().ToList();

                var profileIDList = permissionManager.ListProfileIDs("ConfirmStagingStates", wi);

                if (!permissionManager.CheckDeviceContext(deviceIdList, profileIDList))
                    throw new EcmServerException("ACCESS_DENIED");

                // Unlike StageDevices, confirming has no profile limit check; only the device
                // context is verified.
                stagingManager.ConfirmStagingStates(deviceIdList, wi.Name);

                Log.Debug("ConfirmStagingStates done");
            }
            catch(Exception ex)
            {
                logger.LogError(wi.Name, ActionType.ConfirmStagingState, null, deviceIDs, ex.Message);
                Log.Error("ConfirmStagingStates failed", ex);
                throw;
            }
        }

        #endregion
    }
}
