using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Newtonsoft.Json;
using Velvenor.ZenveVik.Library.Caching;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Adds ZenveVikServicePermission claims to authenticated principals from their service
    /// permission profile assignments and caches the enriched principal by name.
    /// </summary>
    public class AuthenticationManager : ClaimsAuthenticationManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IPermissionProfileAssignmentReader reader;

        public AuthenticationManager()
        {
            reader = PermissionProfileAssignmentReaderFactory.Create();
        }

        public AuthenticationManager(IPermissionProfileAssignmentReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            this.reader = reader;
        }

        public override ClaimsPrincipal Authenticate(string resourceName, ClaimsPrincipal incomingPrincipal)
        {
            // Anonymous or null principals are returned unchanged and get no permission claims.
            if (incomingPrincipal != null && incomingPrincipal.Identity.IsAuthenticated) //Sanity check
            {
                var principalName = incomingPrincipal.Identity.Name;

                //Check from cache
                var cachedPrincipal = Cache.Instance[principalName] as ClaimsPrincipal;
                if(cachedPrincipal != null)
                {
                    var cachedGroupSids = cachedPrincipal.Claims.Where(x => x.Type == System.Security.Claims.ClaimTypes.GroupSid || x.Type == System.Security.Claims.ClaimTypes.DenyOnlySid).Select(x => x.Value);
                    var currentGroupSids = incomingPrincipal.Claims.Where(x => x.Type == System.Security.Claims.ClaimTypes.GroupSid || x.Type == System.Security.Claims.ClaimTypes.DenyOnlySid).Select(x => x.Value);
                    // The cached principal is reused only while every cached group SID is still
                    // present. Gaining new groups does not refresh it; losing one does.
                    if (!cachedGroupSids.Except(currentGroupSids).Any())
                    {
                        return cachedPrincipal;
                    }
                    else
                    {
                        //User role has changed
                        Cache.Instance.Remove(principalName);
                    }
                }

                var groups = incomingPrincipal.Claims.Where(x => x.Type == System.Security.Claims.ClaimTypes.GroupSid || x.Type == System.Security.Claims.ClaimTypes.DenyOnlySid).Select(x => x.Value);
                var assignments = reader.ListPermissionProfileAssignments(principalName, groups, PermissionType.Service);
                // With no assignments nothing is cached, so the reader is asked again on the next
                // request.
                if (assignments.Any())
                {
                    var cl = new List<Claim>();
                    foreach (var assignment in assignments)
                    {
                        // One claim per assignment, with the permission name as value and the
                        // profile IDs as a JSON array in the ProfileIDs property.
                        var accessRight = new Claim("ZenveVikServicePermission", assignment.PermissionName);
                        var profileIDsValue = JsonConvert.SerializeObject(assignment.ProfileIDs);
                        var accessRightProfileIDs = new KeyValuePair<string, string>(@"ProfileIDs", profileIDsValue);
                        accessRight.Properties.Add(accessRightProfileIDs);
                        cl.Add(accessRight);
                    }
                    ((ClaimsIdentity)incomingPrincipal.Identity).AddClaims(cl);

                    // Cached for at most 15 minutes absolute, with a one-minute sliding window.
                    Cache.Instance.Insert(principalName, incomingPrincipal, DateTime.UtcNow.AddMinutes(15), new TimeSpan(0, 1, 0));
                }
            }
            return incomingPrincipal;
        }
    }
}
