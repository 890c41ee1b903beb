/*
 * Guards device-action operations with a permission check before passing them to the internal
 * device-action manager, the database manager or a shared in-memory cache. Each public method
 * reads the caller's Windows identity from the current WCF operation context. It then asks the
 * permission manager for the profile IDs that caller holds for the operation's name, and throws
 * ACCESS_DENIED if the check fails. Client action commands are stored under a new GUID by
 * RegisterDeviceClientActionCommand and handed out by GetDeviceClientActionCommand, which must be
 * called within five minutes of registering. Failures are logged and rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Caching;
using System.Security.Principal;
using System.ServiceModel;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceActions;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class DeviceActionManagerWrapper : IDeviceActionManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IPermissionManagerInternal permissionManager;
        private readonly IDeviceActionManagerInternal deviceActionManager;
        private readonly IDBManager dbManager;
        private readonly MemoryCache registeredActionsCache;
        private readonly ILoggerInternal logger;

        public DeviceActionManagerWrapper(IPermissionManagerInternal permissionManager,
            IDeviceActionManagerInternal deviceActionManager, IDBManager dbManager, MemoryCache registeredActionsCache,
            ILoggerInternal logger)
        {
            this.permissionManager = permissionManager;
            this.deviceActionManager = deviceActionManager;
            this.dbManager = dbManager;
            this.registeredActionsCache = registeredActionsCache;
            this.logger = logger;
        }

        public DeviceActionResult ExecDeviceAction(int deviceActionID, int deviceID)
        {
            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug($"{nameof(ExecDeviceAction)}");

                // Profiles are looked up by the operation's name, so each method is permitted
                // separately; the device check below is made against these profiles.
                var profileIDs = permissionManager.ListProfileIDs(nameof(ExecDeviceAction), identity);
                if (!permissionManager.CheckDeviceContext(deviceID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // The caller's account name goes along with the request to the internal manager.
                var runid = deviceActionManager.ExecDeviceAction(deviceActionID, deviceID, identity.Name);

                Log.Debug($"{nameof(ExecDeviceAction)} done");
                return runid;
            }
            catch (Exception ex)
            {
                // Only this method also writes failures to the action log, tagged with caller,
                // action type and device; access denials land here too because they are thrown
                // inside the try.
                logger.LogError(identity.Name, ActionType.ExecDeviceAction, deviceID, null, ex.Message);
                Log.Error($"{nameof(ExecDeviceAction)} failed", ex);
                throw;
            }
        }

        public DeviceActionResult GetDeviceActionResult(int deviceActionResultID)
        {
            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug($"{nameof(GetDeviceActionResult)}");

                var profileIDs = permissionManager.ListProfileIDs(nameof(GetDeviceActionResult), identity);

                // The result is loaded before the permission check because the device it belongs
                // to is only known from its DeviceID; it is returned only if that device passes
                // the check.
                var result = deviceActionManager.GetDeviceActionResult(deviceActionResultID);
                if (!permissionManager.CheckDeviceContext(result.DeviceID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                Log.Debug($"{nameof(GetDeviceActionResult)} done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(GetDeviceActionResult)} failed", ex);
                throw;
            }
        }

        public string ExpandDeviceEnvironmentVariables(string value, int deviceID, bool expandSystemEnvironmentVariables)
        {
            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug($"{nameof(ExpandDeviceEnvironmentVariables)}");

                var profileIDs = permissionManager.ListProfileIDs(nameof(ExpandDeviceEnvironmentVariables), identity);
                if (!permissionManager.CheckDeviceContext(deviceID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // The expansion itself is done by the database manager for this device, with
                // expandSystemEnvironmentVariables and the caller's name passed through unchanged.
                var result = dbManager.ExpandDeviceEnvironmentVariables(value, deviceID, expandSystemEnvironmentVariables, identity.Name);

                Log.Debug($"{nameof(ExpandDeviceEnvironmentVariables)} done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(ExpandDeviceEnvironmentVariables)} failed", ex);
                throw;
            }
        }

        public string RegisterDeviceClientActionCommand(string value, int deviceID)
        {
            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug($"{nameof(RegisterDeviceClientActionCommand)}");

                var profileIDs = permissionManager.ListProfileIDs(nameof(RegisterDeviceClientActionCommand), identity);
                if (!permissionManager.CheckDeviceContext(deviceID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // Each registration gets a new GUID, so registering the same command twice gives
                // two separate entries and two different links.
                var runid = Guid.NewGuid();
                // The entry expires five minutes after registration whether it is read or not; for
                // example, one added at 10:00 UTC is gone by 10:05.
                registeredActionsCache.Add(runid.ToString(), value, new CacheItemPolicy { AbsoluteExpiration = DateTime.UtcNow.AddMinutes(5) });
                // The caller receives a link whose host part is the GUID text, the same key that
                // is later passed to GetDeviceClientActionCommand.
                var result = $"zenveVikClientAction://{runid}";

                Log.Debug($"{nameof(RegisterDeviceClientActionCommand)} done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(RegisterDeviceClientActionCommand)} failed", ex);
                throw;
            }
        }

        public string GetDeviceClientActionCommand(string runid)
        {
            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug($"{nameof(GetDeviceClientActionCommand)}");

                var profileIDs = permissionManager.ListProfileIDs(nameof(GetDeviceClientActionCommand), identity);
                // No device is known for a runid, so the only rule here is that the caller holds
                // at least one profile for this operation.
                if (profileIDs.Count == 0)
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // Remove reads and deletes the entry in one step, so a command can be fetched only
                // once; an unknown or expired runid yields null, and the method returns null.
                var value = registeredActionsCache.Remove(runid);

                Log.Debug($"{nameof(GetDeviceClientActionCommand)} done");
                return value?.ToString();
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(GetDeviceClientActionCommand)} failed", ex);
                throw;
            }
        }
    }
}
