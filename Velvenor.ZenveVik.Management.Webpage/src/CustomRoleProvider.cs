/*
 * Supplies ASP.NET role lookups by reporting the single role "login" for whatever user name it is
 * given, so role-based checks see every user as holding exactly that role.
 */
using System;
using System.Web.Security;

namespace Velvenor.ZenveVik.Management.Webpage
{
    public class CustomRoleProvider : RoleProvider
    {
        public override string ApplicationName
        {
            get { throw new Exception("The method or operation is not implemented."); }
            set { throw new Exception("The method or operation is not implemented."); }
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void CreateRole(string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string[] GetAllRoles()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// The userInfo argument is never read, and a new one-element array is returned on each
        /// call. This holds even for a null or empty name, so a check for "login" through this
        /// method is satisfied for any user, while no other role is ever reported.
        /// </summary>
        public override string[] GetRolesForUser(string userInfo)
        {
            return new string[] { "login" };
        }

        public override string[] GetUsersInRole(string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool RoleExists(string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
