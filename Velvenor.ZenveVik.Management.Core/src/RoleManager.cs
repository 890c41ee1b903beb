/*
 * Manages role records through short-lived Entity Framework contexts: each public method opens its
 * own ZenveVikEntities from the stored connection string, converts between Role objects and
 * RoleEntity rows, and disposes the context before returning. All methods share one error pattern:
 * EcmServerException codes raised by the method's own checks are logged and rethrown unchanged,
 * while any other exception is logged and replaced by a method-specific EcmServerException code.
 * Add and update both validate the incoming role, check its name against existing roles, and
 * resolve every requested permission ID against the Permission table before writing. Roles stored
 * as built-in are refused by update and delete, and AddRole refuses a role flagged as built-in.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using Role = Velvenor.ZenveVik.Management.Common.Permissions.Role;
using RoleEntity = Velvenor.ZenveVik.Management.DataAccess.Role;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class RoleManager : IRoleManagerInternal
    {
        /// <summary>
        /// Logger named after the declaring type, which is found through reflection so the line
        /// needs no class name.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The only state kept; every method builds a fresh context from it, so no context or
        /// tracked entity outlives a call.
        /// </summary>
        private string connectionString;

        public RoleManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        #region IRoleManager members

        public ICollection<RoleInfo> ListRoleInfos()
        {
            try
            {
                Log.Debug("ListRoleInfos");

                var roleInfoList = new List<RoleInfo>();

                // Enumerating context.Role runs the query, and each row is converted while the
                // context is still open.
                using (var context = new ZenveVikEntities(connectionString))
                {
                    foreach (var roleEntity in context.Role)
                    {
                        RoleInfo roleInfo = roleEntity.ToRoleInfo();
                        roleInfoList.Add(roleInfo);
                    }
                }

                Log.DebugFormat("ListRoleInfos, Count='{0}'", roleInfoList.Count);
                return roleInfoList;
            }
            catch (EcmServerException x)
            {
                Log.Error("ListRoleInfos failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("ListRoleInfos failed", x);
                // The original exception is only logged; callers get the fixed code
                // LIST_ROLE_INFOS_FAILED.
                throw new EcmServerException("LIST_ROLE_INFOS_FAILED");
            }
        }

        public Role GetRole(int roleID)
        {
            try
            {
                Log.Debug("GetRole");

                using (var context = new ZenveVikEntities(connectionString))
                {
                    // Include loads the role's permissions in the same query so ToRole can read
                    // them; SingleOrDefault gives null for no match and throws if more than one
                    // row has the ID, which the outer catch turns into GET_ROLE_FAILED.
                    RoleEntity roleEntity = context.Role
                        .Include("Permission")
                        .SingleOrDefault(x => x.ID == roleID);

                    // A missing ID is reported as ROLE_NOT_FOUND rather than as null, whereas
                    // DeleteRole returns false for the same case.
                    if (roleEntity == null)
                    {
                        throw new EcmServerException("ROLE_NOT_FOUND");
                    }

                    Role role = roleEntity.ToRole();

                    Log.Debug("GetRole done");
                    return role;
                }
            }
            catch (EcmServerException x)
            {
                Log.Error("GetRole failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("GetRole failed", x);
                throw new EcmServerException("GET_ROLE_FAILED");
            }
        }

        public int AddRole(Role role)
        {
            // Checked outside the try, so a null role surfaces as ArgumentNullException rather
            // than being wrapped into an EcmServerException.
            if (role == null)
                throw new ArgumentNullException("role");

            try
            {
                Log.Debug("AddRole");

                // Any validation result at all rejects the role, and the individual results are
                // not passed on.
                if (role.Validate().Any())
                {
                    throw new EcmServerException("ROLE_NOT_VALID");
                }

                if (role.BuiltIn)
                {
                    throw new EcmServerException("ADD_BUILTIN_ROLE_NOT_VALID");
                }

                using (var context = new ZenveVikEntities(connectionString))
                {
                    if (role.IsNameExisting(context))
                    {
                        throw new EcmServerException("ROLE_NAME_ALREADY_EXISTS");
                    }

                    // role.Permissions is an in-memory sequence, so this is a LINQ to Objects join
                    // that matches each requested ID against the Permission rows and yields the
                    // tracked entities; it is deferred and runs again in the foreach below.
                    var permissions = (from a in role.Permissions
                                       join b in context.Permission
                                       on a.ID equals b.ID
                                       select b);

                    // A count mismatch means some requested ID has no row; for example three
                    // requested IDs of which two exist give 2 != 3 and PERMISSION_NOT_FOUND.
                    if (permissions.Count() != role.Permissions.Count())
                    {
                        throw new EcmServerException("PERMISSION_NOT_FOUND");
                    }

                    // ID is left unset here and read back from the same entity after SaveChanges.
                    var roleEntity = new RoleEntity()
                    {
                        Name = role.Name,
                        Description = role.Description,
                        BuiltIn = role.BuiltIn
                    };

                    foreach (var permissionEntity in permissions)
                    {
                        roleEntity.Permission.Add(permissionEntity);
                    }

                    context.Role.Add(roleEntity);
                    context.SaveChanges();

                    int addedRoleID = roleEntity.ID;
                    Log.Debug("AddRole done");

                    return addedRoleID;
                }
            }
            catch (EcmServerException x)
            {
                Log.Error("AddRole failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("AddRole failed", x);
                throw new EcmServerException("ADD_ROLE_FAILED");
            }
        }

        public bool UpdateRole(Role role)
        {
            if (role == null)
                throw new ArgumentNullException("role");

            try
            {
                Log.Debug("UpdateRole");

                if (role.Validate().Any())
                {
                    throw new EcmServerException("ROLE_NOT_VALID");
                }

                using (var context = new ZenveVikEntities(connectionString))
                {
                    // Permissions are loaded eagerly so that Clear below works on the full current
                    // set.
                    RoleEntity roleEntity = context.Role.Include("Permission").SingleOrDefault(x => x.ID == role.ID);
                    if (roleEntity == null)
                    {
                        throw new EcmServerException("ROLE_NOT_FOUND");
                    }

                    // The stored flag is checked, not the incoming one, so a built-in role can't
                    // be altered by sending BuiltIn as false.
                    if (roleEntity.BuiltIn)
                    {
                        throw new EcmServerException("UPDATE_BUILTIN_ROLE_NOT_ALLOWED");
                    }

                    // Runs after the existence check, so a missing role reports ROLE_NOT_FOUND
                    // before any name clash.
                    if (role.IsNameExisting(context))
                    {
                        throw new EcmServerException("ROLE_NAME_ALREADY_EXISTS");
                    }

                    var permissions = (from a in role.Permissions
                                       join b in context.Permission
                                       on a.ID equals b.ID
                                       select b);

                    if (permissions.Count() != role.Permissions.Count())
                    {
                        throw new EcmServerException("PERMISSION_NOT_FOUND");
                    }

                    // Replaces the whole permission set: existing links are cleared and the
                    // resolved entities added, so permissions left out of role.Permissions are
                    // removed from the role.
                    roleEntity.Permission.Clear();
                    foreach (var permissionEntity in permissions)
                    {
                        roleEntity.Permission.Add(permissionEntity);
                    }

                    roleEntity.Name = role.Name;
                    roleEntity.Description = role.Description;
                    roleEntity.BuiltIn = role.BuiltIn;

                    // True when SaveChanges reports at least one written entry.
                    bool updated = context.SaveChanges() > 0;

                    Log.Debug("UpdateRole done");
                    return updated;
                }
            }
            catch (EcmServerException x)
            {
                Log.Error("UpdateRole failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("UpdateRole failed", x);
                throw new EcmServerException("UPDATE_ROLE_FAILED");
            }
        }

        public bool DeleteRole(int roleID)
        {
            try
            {
                Log.Debug("DeleteRole");

                using (var context = new ZenveVikEntities(connectionString))
                {
                    bool deleted = false;

                    // Profiles are loaded so the in-use check below sees every profile that holds
                    // this role.
                    RoleEntity roleEntity = context.Role
                        .Include("Profile")
                        .SingleOrDefault(x => x.ID == roleID);

                    // An unknown ID is not an error: deleted stays false and is returned as is.
                    if (roleEntity != null)
                    {
                        if (roleEntity.BuiltIn)
                        {
                            throw new EcmServerException("DELETE_BUILTIN_ROLE_NOT_ALLOWED");
                        }

                        // A role still assigned to any profile is refused with
                        // EXISTING_PROFILES_WITH_ROLE.
                        if (roleEntity.Profile.Any())
                        {
                            throw new EcmServerException("EXISTING_PROFILES_WITH_ROLE");
                        }

                        context.Role.Remove(roleEntity);
                        deleted = context.SaveChanges() > 0;
                    }

                    Log.DebugFormat("DeleteRole done, Deleted='{0}'", deleted);
                    return deleted;
                }
            }
            catch (EcmServerException x)
            {
                Log.Error("DeleteRole failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("DeleteRole failed", x);
                throw new EcmServerException("DELETE_ROLE_FAILED");
            }
        }

        #endregion
    }
}
