namespace Velvenor.ZenveVik.Management.Core
{
    using System.Linq;

    using Velvenor.ZenveVik.Management.DataAccess;
    using Common.Permissions;

    /// <summary>
    /// Role extension 
    /// </summary>
    internal static class RoleExtension
    {
        /// <summary>Convert <see cref="DataAccess.Role"/> to <see cref="Common.Permissions.RoleInfo"/>.</summary>
        /// <param name="roleEntity">The role data access entity.</param>
        /// <returns>Returns role DTO.</returns>
        public static RoleInfo ToRoleInfo(this DataAccess.Role roleEntity)
        {
            return new RoleInfo
                       {
                           ID = roleEntity.ID,
                           Name = roleEntity.Name,
                           Description = roleEntity.Description,
                           BuiltIn = roleEntity.BuiltIn
                       };
        }

        /// <summary>Convert <see cref="DataAccess.Role"/> to <see cref="Common.Permissions.Role"/>.</summary>
        /// <param name="roleEntity">The role data access entity.</param>
        /// <returns>Returns role DTO.</returns>
        public static Common.Permissions.Role ToRole(this DataAccess.Role roleEntity)
        {
            return new Common.Permissions.Role
                       {
                           ID = roleEntity.ID,
                           Name = roleEntity.Name,
                           Description = roleEntity.Description,
                           BuiltIn = roleEntity.BuiltIn,
                           Permissions =
                               roleEntity.Permission.Select(x => x.ToPermission()).
                               ToList()
                       };
        }

        /// <summary>Checks is the role name already existing.</summary>
        /// <param name="role">The role.</param>
        /// <param name="context">Database context.</param>
        /// <returns>Return true if there's any other role with the same name.</returns>
        public static bool IsNameExisting(this Common.Permissions.Role role, ZenveVikEntities context)
        {
            return context.Role.Count(p => p.Name.Equals(role.Name, System.StringComparison.InvariantCultureIgnoreCase) && p.ID != role.ID) > 0;
        }
    }
}
