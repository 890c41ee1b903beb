/*
 * Converts user groups between database entities and the permissions model, and lists, reads,
 * adds, updates and deletes them. Each manager method opens its own ZenveVikEntities context from
 * the stored connection string. It loads the related rows it needs, maps the entities through
 * UserGroupExtension, and disposes the context before returning. Apart from the null-argument
 * checks, which run before the try block, failures reach callers as EcmServerException: ones
 * already of that type are logged and rethrown, and any other exception is logged and replaced by
 * a method-specific code. Add and Update validate the group and check that its name is unique
 * before writing.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Collections.Generic;
using UserGroup = Velvenor.ZenveVik.Management.Common.Permissions.UserGroup;
using UserCondition = Velvenor.ZenveVik.Management.Common.Permissions.UserCondition;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Conversions between DataAccess entities and the permission model types. ToUserGroupInfo
    /// copies only ID, Name and Description, so it needs no related rows loaded.
    /// </summary>
    internal static class UserGroupExtension
    {
        public static UserGroupInfo ToUserGroupInfo(this Velvenor.ZenveVik.Management.DataAccess.UserGroup userGroupEntity)
        {
            return new UserGroupInfo
                       {
                           ID = userGroupEntity.ID,
                           Name = userGroupEntity.Name,
                           Description = userGroupEntity.Description
                       };
        }

        /// <summary>
        /// Reads the UserCondition and Profile navigation collections. The callers in this file
        /// load both with Include while the context is still open, so the mapping works on
        /// already-loaded data.
        /// </summary>
        public static UserGroup ToUserGroup(this Velvenor.ZenveVik.Management.DataAccess.UserGroup userGroupEntity)
        {
            return new UserGroup
                       {
                           ID = userGroupEntity.ID,
                           Name = userGroupEntity.Name,
                           Description = userGroupEntity.Description,
                           Conditions = userGroupEntity.UserCondition.Select(x => { return ToUserCondition(x); }).ToList(),
                           ConnectedProfiles = userGroupEntity.Profile.Select(x => { return ProfileExtension.ToProfileInfo(x); }).ToList()
                       };
        }

        public static Velvenor.ZenveVik.Management.DataAccess.UserGroup ToUserGroupEntity(this UserGroup userGroup)
        {
            return ToUserGroupEntity(userGroup, new Velvenor.ZenveVik.Management.DataAccess.UserGroup());
        }

        /// <summary>
        /// Copies Name, Description and conditions onto the given entity but never its ID, and
        /// leaves profile links untouched. A fresh entity gets its key from the store on save,
        /// while an existing tracked entity keeps its own key.
        /// </summary>
        public static Velvenor.ZenveVik.Management.DataAccess.UserGroup ToUserGroupEntity(this UserGroup userGroup, Velvenor.ZenveVik.Management.DataAccess.UserGroup userGroupEntity)
        {
            userGroupEntity.Name = userGroup.Name;
            userGroupEntity.Description = userGroup.Description;
            // Replaces the whole condition collection with new entities carrying the model's
            // condition IDs. UpdateUserGroup deletes the old condition rows first, so the saved
            // set is exactly the incoming one.
            userGroupEntity.UserCondition = userGroup.Conditions.Select(x => { return ToUserConditionEntity(x); }).ToList();
            return userGroupEntity;
        }

        /// <summary>
        /// Looks for any other group with the same name, ignoring case, and excludes the group's
        /// own ID. For example, if group 3 is named "Admins", renaming group 3 to "ADMINS" passes.
        /// A different group named "admins" finds a count of 1 and fails.
        /// </summary>
        public static bool IsNameUnique(this UserGroup userGroup, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            return context.UserGroup.Count(x => x.Name.Equals(userGroup.Name, StringComparison.InvariantCultureIgnoreCase) && x.ID != userGroup.ID) == 0;
        }

        public static UserCondition ToUserCondition(this Velvenor.ZenveVik.Management.DataAccess.UserCondition userConditionEntity)
        {
            return new UserCondition
            {
                ID = userConditionEntity.ID,
                Attribute = userConditionEntity.Attribute,
                Pattern = userConditionEntity.Pattern
            };
        }

        /// <summary>
        /// The model's condition ID is copied onto the new entity.
        /// </summary>
        public static Velvenor.ZenveVik.Management.DataAccess.UserCondition ToUserConditionEntity(this UserCondition userCondition)
        {
            return new Velvenor.ZenveVik.Management.DataAccess.UserCondition
            {
                ID = userCondition.ID,
                Attribute = userCondition.Attribute,
                Pattern = userCondition.Pattern,
            };
        }
    }

    internal class UserGroupManager : IUserGroupManagerInternal
    {
        #region Members

        /// <summary>
        /// One logger for the class, named after its declaring type.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string connectionString;

        #endregion

        #region Constructors

        /// <summary>
        /// Only the connection string is kept; every method creates and disposes its own context
        /// with it, so no entities are shared between calls.
        /// </summary>
        public UserGroupManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        #endregion

        #region IUserGroupManagerInternal Members

        public ICollection<UserGroupInfo> ListUserGroupInfos()
        {
            try
            {
                Log.Debug("ListUserGroupInfos");

                List<UserGroupInfo> userGroupInfoList;

                using (ZenveVikEntities ne = new ZenveVikEntities(this.connectionString))
                {
                    // ToList runs the query first, so the mapping to UserGroupInfo happens in
                    // memory rather than being translated into the database query.
                    userGroupInfoList = ne.UserGroup.ToList().Select(x => { return x.ToUserGroupInfo(); }).ToList();
                }

                Log.DebugFormat("ListUserGroupInfos, Count='{0}'", userGroupInfoList.Count());
                return userGroupInfoList;
            }
            catch (EcmServerException ex)
            {
                // An EcmServerException, such as one thrown inside the try block, is rethrown
                // unchanged so its specific code reaches the caller.
                Log.Error("ListUserGroupInfos failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is only logged. The caller receives the generic
                // LIST_USER_GROUPS_FAILED code, and the original exception is kept only in the
                // log.
                Log.Error("ListUserGroupInfos failed", ex);
                throw new EcmServerException("LIST_USER_GROUPS_FAILED");
            }
        }

        public ICollection<UserGroupInfo> ListUserGroupInfos(IEnumerable<int> profileIDs)
        {
            try
            {
                Log.Debug("ListUserGroupInfos");

                List<UserGroupInfo> userGroupInfoList;

                using (ZenveVikEntities ne = new ZenveVikEntities(this.connectionString))
                {
                    // Because profileIDs is a plain IEnumerable, this uses the in-memory Join, so
                    // every profile with its groups is loaded and matched locally. IDs with no
                    // matching profile drop out, and an empty input gives an empty list. Distinct
                    // then collapses groups reached through several profiles. For example, if
                    // profiles 1 and 2 both link group 5, group 5 appears once.
                    userGroupInfoList = profileIDs
                        .Join(ne.Profile.Include("UserGroup"), profileID => profileID, dbProfile => dbProfile.ID, (profileID, dbProfile) => new { profileID, dbProfile })
                        .SelectMany(a => a.dbProfile.UserGroup, (a,ug)=>ug)
                        .Distinct()
                        .ToList()
                        .Select(x => { return x.ToUserGroupInfo(); }).ToList();
                }

                Log.DebugFormat("ListUserGroupInfos, Count='{0}'", userGroupInfoList.Count());
                return userGroupInfoList;
            }
            catch (EcmServerException ex)
            {
                Log.Error("ListUserGroupInfos failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ListUserGroupInfos failed", ex);
                throw new EcmServerException("LIST_USER_GROUPS_FAILED");
            }
        }

        public ICollection<UserGroup> ListUserGroups()
        {
            try
            {
                Log.Debug("ListUserGroups");

                List<UserGroup> userGroups;

                using (ZenveVikEntities ne = new ZenveVikEntities(this.connectionString))
                {
                    // Both related collections are included here because ToUserGroup reads them,
                    // and the context is disposed right after this line.
                    userGroups = ne.UserGroup.Include("UserCondition").Include("Profile").ToList().Select(x => { return x.ToUserGroup(); }).ToList();
                }

                Log.DebugFormat("ListUserGroups, Count='{0}'", userGroups.Count());
                return userGroups;
            }
            catch (EcmServerException ex)
            {
                Log.Error("ListUserGroups failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ListUserGroups failed", ex);
                throw new EcmServerException("LIST_USER_GROUPS_FAILED");
            }
        }

        public UserGroup GetUserGroup(int userGroupID)
        {
            try
            {
                Log.Debug("GetUserGroup");

                UserGroup userGroup;

                using (ZenveVikEntities ne = new ZenveVikEntities(this.connectionString))
                {
                    // SingleOrDefault gives null when no group has this ID. The NOT_FOUND
                    // exception thrown next passes through the first catch block with its code
                    // unchanged.
                    Velvenor.ZenveVik.Management.DataAccess.UserGroup userGroupEntity = ne.UserGroup.Include("UserCondition").Include("Profile").SingleOrDefault(x => x.ID == userGroupID);

                    if (userGroupEntity == null)
                    {
                        throw new EcmServerException("USER_GROUP_NOT_FOUND");
                    }

                    userGroup = userGroupEntity.ToUserGroup();
                }

                Log.Debug("GetUserGroup done");
                return userGroup;
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetUserGroup failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetUserGroup failed", ex);
                throw new EcmServerException("GET_USER_GROUP_FAILED");
            }
        }

        public int AddUserGroup(UserGroup userGroup)
        {
            if (userGroup == null)
            {
                throw new ArgumentNullException("userGroup");
            }

            try
            {
                Log.Debug("AddUserGroup");

                // Validate returns the validation failures, and any single failure rejects the
                // whole group before a context is opened.
                if (userGroup.Validate().Any())
                {
                    throw new EcmServerException("USER_GROUP_NOT_VALID");
                }

                using (ZenveVikEntities ne = new ZenveVikEntities(connectionString))
                {
                    // The incoming ID takes part in the uniqueness check. A name already used by
                    // any other stored group rejects the add.
                    if (!userGroup.IsNameUnique(ne))
                    {
                        throw new EcmServerException("USER_GROUP_NAME_ALREADY_EXISTS");
                    }

                    Velvenor.ZenveVik.Management.DataAccess.UserGroup userGroupEntity = userGroup.ToUserGroupEntity();
                    ne.UserGroup.Add(userGroupEntity);
                    ne.SaveChanges();

                    // The key is read after SaveChanges, once the store has assigned it to the new
                    // entity.
                    int id = userGroupEntity.ID;

                    Log.Debug("AddUserGroup done");
                    return id;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("AddUserGroup failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("AddUserGroup failed", ex);
                throw new EcmServerException("ADD_USER_GROUP_FAILED");
            }
        }

        public bool UpdateUserGroup(UserGroup userGroup)
        {
            if (userGroup == null)
            {
                throw new ArgumentNullException("userGroup");
            }

            try
            {
                Log.Debug("UpdateUserGroup");

                if (userGroup.Validate().Any())
                {
                    throw new EcmServerException("USER_GROUP_NOT_VALID");
                }

                using (ZenveVikEntities ne = new ZenveVikEntities(connectionString))
                {
                    // Uniqueness is checked against all other groups before the entity is loaded.
                    // A group may therefore keep its own name or change only its letter case.
                    if (!userGroup.IsNameUnique(ne))
                    {
                        throw new EcmServerException("USER_GROUP_NAME_ALREADY_EXISTS");
                    }
                     
                    Velvenor.ZenveVik.Management.DataAccess.UserGroup userGroupEntity = ne.UserGroup.Include("UserCondition").SingleOrDefault(x => x.ID == userGroup.ID);

                    if (userGroupEntity == null)
                    {
                        throw new EcmServerException("USER_GROUP_NOT_FOUND");
                    }

                    // The group's existing condition rows are marked for deletion before the new
                    // set is mapped. The deletions and the new conditions are then written in the
                    // same SaveChanges call.
                    foreach (Velvenor.ZenveVik.Management.DataAccess.UserCondition userCondition in ne.UserCondition.Where(x => x.UserGroupID == userGroupEntity.ID))
                    {
                        ne.UserCondition.Remove(userCondition);
                    }

                    userGroupEntity = userGroup.ToUserGroupEntity(userGroupEntity);
                    // Returns false only when SaveChanges reports no affected rows. It does not
                    // tell callers which fields changed.
                    bool updated = ne.SaveChanges() > 0;

                    Log.Debug("UpdateUserGroup done");
                    return updated;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("UpdateUserGroup failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("UpdateUserGroup failed", ex);
                throw new EcmServerException("UPDATE_USER_GROUP_FAILED");
            }
        }

        public bool DeleteUserGroup(int userGroupID)
        {
            try
            {
                Log.Debug("DeleteUserGroup");

                using (ZenveVikEntities ne = new ZenveVikEntities(connectionString))
                {
                    bool deleted = false;

                    // A missing group is not an error here: deleted stays false and the method
                    // returns normally.
                    Velvenor.ZenveVik.Management.DataAccess.UserGroup userGroupEntity = ne.UserGroup.Include("Profile").SingleOrDefault(x => x.ID == userGroupID);
                    if (userGroupEntity != null)
                    {
                        // Profile is included so this check can run. A group still linked to any
                        // profile is refused rather than unlinked.
                        if (userGroupEntity.Profile.Any())
                        {
                            throw new EcmServerException("EXISTING_PROFILES_WITH_USER_GROUP");
                        }

                        // Conditions are removed together with the group, so the group and its
                        // conditions are deleted in the single SaveChanges that follows.
                        foreach (Velvenor.ZenveVik.Management.DataAccess.UserCondition userCondition in ne.UserCondition.Where(x => x.UserGroupID == userGroupEntity.ID))
                        {
                            ne.UserCondition.Remove(userCondition);
                        }
                        ne.UserGroup.Remove(userGroupEntity);
                        deleted = ne.SaveChanges() > 0;
                    }

                    Log.DebugFormat("DeleteUserGroup done, Deleted='{0}'", deleted);
                    return deleted;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("DeleteUserGroup failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("DeleteUserGroup failed", ex);
                throw new EcmServerException("DELETE_USER_GROUP_FAILED");
            }
        }

        #endregion
    }
}
