/*
 * Plain data holder for one user: identity fields matching those of UserInfo, plus the OU path, AD
 * group names, primary device names and profile IDs.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq.Dynamic;
using System.Security.Principal;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;

using log4net;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UserItem
    {
        public int ResourceID { get; set; }

        public string FullName { get; set; }

        public string UserName { get; set; }

        public string DomainName { get; set; }

        public string UniqueUserName { get; set; }

        public string OUPath { get; set; }

        public ICollection<string> ADGroups { get; set; }

        /// <summary>
        /// Unlike the other collections this is an IList, so device names keep their order and can
        /// be indexed.
        /// </summary>
        public IList<string> PrimaryDeviceNames { get; set; }

        public ICollection<int> ProfileIDs { get; set; }
    }
}
