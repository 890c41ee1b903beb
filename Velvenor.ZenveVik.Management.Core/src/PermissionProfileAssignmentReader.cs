/*
 * Reads the permissions of one type that a caller holds through group membership from the
 * v_ProfilePermission view, and shapes them into one assignment per permission name. The SID list
 * is copied into a list so the query can test membership against it. Rows are then pulled into
 * memory, where they are grouped and their profile IDs de-duplicated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Lists, per permission, the profiles that grant it to a caller: every profile whose AD group
    /// is among the caller's group SIDs.
    /// </summary>
    public class PermissionProfileAssignmentReader : IPermissionProfileAssignmentReader
    {
        private readonly string dbConnection;

        public PermissionProfileAssignmentReader(string dbConnection)
        {
            this.dbConnection = dbConnection;
        }

        public ICollection<PermissionProfileAssignment> ListPermissionProfileAssignments(
            string userName,
            IEnumerable<string> adGroupSIDs,
            PermissionType permissionType)
        {
            // A null SID list is rejected before the try block, so it is neither logged nor
            // rethrown from the catch. An empty list passes and yields an empty result.
            if (adGroupSIDs == null)
            {
                throw new ArgumentNullException("adGroupSIDs");
            }

            try
            {
                Log.Debug("ListPermissionProfileAssignments");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // The SIDs are materialised once so the Contains test runs on a concrete list.
                    // Because ToList comes before GroupBy, grouping happens in memory: two groups
                    // that grant Read through profile 5 give one assignment, Read with ProfileIDs
                    // [5].
                    var sids = adGroupSIDs.ToList();

                    // One assignment per permission name, holding every granting profile once.
                    List<PermissionProfileAssignment> assignments = context.v_ProfilePermission
                        .Where(x => x.Type == (int)permissionType && sids.Contains(x.ADGroupSID))
                        .ToList()
                        .GroupBy(x => x.Name)
                        .Select(x => new PermissionProfileAssignment
                        {
                            PermissionName = x.Key,
                            ProfileIDs = x.Select(y => y.ProfileID).Distinct().ToList(),
                            Type = permissionType
                        })
                        .ToList();

                    // userName is used only in this log line and plays no part in the query.
                    Log.DebugFormat("ListPermissionProfileAssignments done, UserName='{0}', Count='{1}'", userName, assignments.Count);
                    return assignments;
                }
            }
            catch (Exception exc)
            {
                Log.Error("ListPermissionProfileAssignments failed", exc);
                throw;
            }
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);
    }
}
