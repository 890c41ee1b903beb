/*
 * Grants permissions only to callers who hold the built-in Administrator profile's AD group. Each
 * call opens a new ZenveVikEntities context and finds the one built-in profile whose role is
 * Administrator. It then checks that the profile's ADGroupSID is among the caller's SIDs. If so,
 * it returns that profile's permissions of the requested type, minus a fixed deny list, as one
 * assignment per permission that names only that profile. Any other caller gets an empty list and
 * a logged warning, and failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
    public class FreePermissionProfileAssignmentReader : IPermissionProfileAssignmentReader
    {
        /// <summary>
        /// Connection string handed to a new ZenveVikEntities on every call, so no context outlives
        /// a single call.
        /// </summary>
        private readonly string dbConnection;

        public FreePermissionProfileAssignmentReader(string dbConnection)
        {
            this.dbConnection = dbConnection;
        }

        public ICollection<PermissionProfileAssignment> ListPermissionProfileAssignments(
            string userName,
            IEnumerable<string> adGroupSIDs,
            PermissionType permissionType)
        {
            // Only null is rejected; an empty sequence can never contain the profile's SID and so
            // yields an empty list.
            if (adGroupSIDs == null)
            {
                throw new ArgumentNullException("adGroupSIDs");
            }

            try
            {
                Log.Debug("ListPermissionProfileAssignments");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // SingleOrDefault gives null when no built-in Administrator profile exists and
                    // throws when there are several, and that exception reaches the catch below;
                    // Include loads Role so its name can be tested.
                    DataAccess.Profile builtInProfile = context.Profile
                        .Include("Role")
                        .Where(x => x.BuiltIn && x.Role.Name.Equals("Administrator", StringComparison.InvariantCultureIgnoreCase))
                        .SingleOrDefault();

                    List<PermissionProfileAssignment> assignments = new List<PermissionProfileAssignment>();

                    if (builtInProfile != null)
                    {
                        // Enumerable.Contains uses the default string comparer, so the profile's
                        // SID must match one of the caller's SIDs exactly, including case.
                        if (adGroupSIDs.Contains(builtInProfile.ADGroupSID))
                        {
                            // Permission names withheld from the result even when the built-in
                            // profile holds them; a name is withheld only when it matches an entry
                            // exactly.
                            List<string> permissionsNotAllowed = new List<string>
                            {
                                "AddDeviceGroup",
                                "UpdateDeviceGroup",
                                "DeleteDeviceGroup",

                                "AddUserGroup",
                                "UpdateUserGroup",
                                "DeleteUserGroup",

                                "AddSoftwareCollectionGroup",
                                "UpdateSoftwareCollectionGroup",
                                "DeleteSoftwareCollectionGroup",

                                "AddRole",
                                "UpdateRole",
                                "DeleteRole",

                                "AddProfile",
                                "UpdateProfile",
                                "DeleteProfile",

                                "ListSoftwareDeploymentStates",
                                "ListSoftwareDeploymentDTStates",
                                "ListIncompleteSoftwareAssignmentStates",
                                "DeleteSoftwareAssignmentState",
                                "ResetSoftwareAssignmentState",
                                "ConfirmStagingStates",

                                "GetWindowsUpdateComplianceData",
                                "GetWindowsUpdateScanData",
                                "ListWindowsUpdateDataItems",

                                "SoftwareCollectionGroup_Add",
                                "SoftwareCollectionGroup_Delete",

                                "DeviceGroup_Add",
                                "DeviceGroup_Delete",

                                "Profile_Add",
                                "Profile_Edit",
                                "Profile_Delete",

                                "UserGroup_Add",
                                "UserGroup_Delete",

                                "Device_ConfirmStagingState"
                            };

                            // The Where runs as a database query; after AsEnumerable the
                            // projection runs in memory, turning each row into its own assignment
                            // whose ProfileIDs holds just the built-in profile's ID.
                            List<PermissionProfileAssignment> tmp = context.v_ProfilePermission
                                .Where(x => x.ProfileID == builtInProfile.ID && x.Type == (int)permissionType && !permissionsNotAllowed.Contains(x.Name))
                                .AsEnumerable()
                                .Select(x => new PermissionProfileAssignment
                                {
                                    PermissionName = x.Name,
                                    ProfileIDs = new List<int> { builtInProfile.ID },
                                    Type = permissionType
                                })
                                .ToList();

                            // Applies the deny list again to the loaded items with ordinal string
                            // comparison, whatever comparison the database used in the query;
                            // every item here already has the requested type.
                            tmp.RemoveAll(x => x.Type == permissionType && permissionsNotAllowed.Contains(x.PermissionName));

                            assignments.AddRange(tmp);
                        }
                        else
                        {
                            Log.WarnFormat("ADGroupSID '{0}' does not contains in the given adGroupSIDs", builtInProfile.ADGroupSID);
                        }
                    }
                    else
                    {
                        Log.Warn("No built-in administrator profile found");
                    }

                    Log.Debug("ListPermissionProfileAssignments done");
                    // Never null: callers get an empty list when no built-in profile is found or
                    // its SID is not held.
                    return assignments;
                }
            }
            catch (Exception exc)
            {
                Log.Error("ListPermissionProfileAssignments failed", exc);
                // The bare throw passes the original exception and stack trace on to the caller
                // after logging.
                throw;
            }
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);
    }
}
