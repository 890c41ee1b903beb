/*
 * Reads and writes software collection groups and their conditions in the ZenveVik database,
 * converting between data-access entities and permission model types through extension methods.
 * Each method opens its own context from the stored connection string, so no state is kept between
 * calls. All methods share one error pattern: an EcmServerException is logged and rethrown as is,
 * while any other exception is logged and replaced by an EcmServerException carrying a fixed code.
 * Adding and updating validate the model and check its name before touching entities. Deleting
 * refuses groups that are still used by profiles.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using SoftwareCollectionGroup = Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionGroup;
using SoftwareCollectionGroupEntity = Velvenor.ZenveVik.Management.DataAccess.SoftwareCollectionGroup;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class SoftwareCollectionGroupManager : ISoftwareCollectionGroupManagerInternal
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set once by the constructor and used to open a fresh context in every method.
        /// </summary>
        private string connectionString;

        public SoftwareCollectionGroupManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        #region ISoftwareCollectionGroupManager members

        public ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos()
        {
            try
            {
                Log.Debug("ListSoftwareCollectionGroupInfos");

                var softwareCollectionGroupInfoList = new List<SoftwareCollectionGroupInfo>();
                using (var context = new ZenveVikEntities(connectionString))
                {
                    // Enumerates the whole table and converts each entity while the context is
                    // still open. An empty table gives an empty list.
                    foreach (var softwareCollectionGroupEntity in context.SoftwareCollectionGroup)
                    {
                        var softwareCollectionGroupInfo = softwareCollectionGroupEntity.ToSoftwareCollectionGroupInfo();
                        softwareCollectionGroupInfoList.Add(softwareCollectionGroupInfo);
                    }
                }

                Log.DebugFormat("ListSoftwareCollectionGroups, Count='{0}'", softwareCollectionGroupInfoList.Count);
                return softwareCollectionGroupInfoList;
            }
            catch (EcmServerException x)
            {
                Log.Error("ListSoftwareCollectionGroupInfos failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("ListSoftwareCollectionGroupInfos failed", x);
                // The original exception is only logged. The thrown EcmServerException carries the
                // code alone.
                throw new EcmServerException("LIST_SOFTWARE_COLLECTION_GROUP_INFOS_FAILED");
            }
        }

        public SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            try
            {
                Log.Debug("GetSoftwareCollectionGroup");

                using (var context = new ZenveVikEntities(connectionString))
                {
                    // Conditions and profiles are loaded eagerly in the same query, so they are in
                    // memory for the conversion below. SingleOrDefault throws if two rows share
                    // the ID, which ends in GET_SOFTWARE_COLLECTION_GROUP_FAILED.
                    SoftwareCollectionGroupEntity softwareCollectionGroupEntity = context.SoftwareCollectionGroup
                        .Include("SoftwareCollectionCondition")
                        .Include("Profile")
                        .SingleOrDefault(x => x.ID == softwareCollectionGroupID);

                    // A missing group is reported by a code rather than by a null result, unlike
                    // DeleteSoftwareCollectionGroup, which returns false.
                    if (softwareCollectionGroupEntity == null)
                    {
                        throw new EcmServerException("SOFTWARE_COLLECTION_GROUP_NOT_FOUND");
                    }

                    SoftwareCollectionGroup softwareCollectionGroup = softwareCollectionGroupEntity.ToSoftwareCollectionGroup();

                    Log.Debug("GetSoftwareCollectionGroup done");
                    return softwareCollectionGroup;
                }
            }
            catch (EcmServerException x)
            {
                Log.Error("GetSoftwareCollectionGroup failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("GetSoftwareCollectionGroup failed", x);
                throw new EcmServerException("GET_SOFTWARE_COLLECTION_GROUP_FAILED");
            }
        }

        public int AddSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            // The null check sits outside the try, so ArgumentNullException reaches the caller
            // unwrapped and unlogged.
            if (softwareCollectionGroup == null)
                throw new ArgumentNullException("softwareCollectionGroup");

            try
            {
                Log.Debug("AddSoftwareCollectionGroup");

                // Any validation result at all rejects the group, and the individual results are
                // not passed on.
                if (softwareCollectionGroup.Validate().Any())
                {
                    throw new EcmServerException("SOFTWARE_COLLECTION_GROUP_NOT_VALID");
                }

                using (var context = new ZenveVikEntities(connectionString))
                {
                    // The duplicate name check runs before anything is added, so a clash leaves
                    // the database untouched.
                    if (softwareCollectionGroup.IsNameExisting(context))
                    {
                        throw new EcmServerException("SOFTWARE_COLLECTION_GROUP_NAME_ALREADY_EXISTS");
                    }

                    var softwareCollectionGroupEntity = new SoftwareCollectionGroupEntity()
                    {
                        Name = softwareCollectionGroup.Name,
                        Description = softwareCollectionGroup.Description
                    };

                    // Each condition becomes a new entity attached to the group, and SaveChanges
                    // inserts the group and its conditions together.
                    foreach (var softwareCollectionCondition in softwareCollectionGroup.Conditions)
                    {
                        var softwareCollectionConditionEntity = softwareCollectionCondition.ToSoftwareCollectionConditionEntity();
                        softwareCollectionGroupEntity.SoftwareCollectionCondition.Add(softwareCollectionConditionEntity);
                    }

                    context.SoftwareCollectionGroup.Add(softwareCollectionGroupEntity);
                    context.SaveChanges();

                    // The ID is read only after SaveChanges, once the insert has run and the new
                    // key is known.
                    int addedSoftwareCollectionGroupID = softwareCollectionGroupEntity.ID;

                    Log.Debug("AddSoftwareCollectionGroup done");
                    return addedSoftwareCollectionGroupID;
                }
            }
            catch (EcmServerException x)
            {
                Log.Error("AddSoftwareCollectionGroup failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("AddSoftwareCollectionGroup failed", x);
                throw new EcmServerException("ADD_SOFTWARE_COLLECTION_GROUP_FAILED");
            }
        }

        public bool UpdateSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            if (softwareCollectionGroup == null)
                throw new ArgumentNullException("softwareCollectionGroup");

            try
            {
                Log.Debug("UpdateSoftwareCollectionGroup");

                if (softwareCollectionGroup.Validate().Any())
                {
                    throw new EcmServerException("SOFTWARE_COLLECTION_GROUP_NOT_VALID");
                }

                using (var context = new ZenveVikEntities(connectionString))
                {
                    // The name check runs before the group is looked up, so a clashing name is
                    // reported even when the ID does not exist.
                    if (softwareCollectionGroup.IsNameExisting(context))
                    {
                        throw new EcmServerException("SOFTWARE_COLLECTION_GROUP_NAME_ALREADY_EXISTS");
                    }

                    SoftwareCollectionGroupEntity softwareCollectionGroupEntity = context.SoftwareCollectionGroup
                        .SingleOrDefault(x => x.ID == softwareCollectionGroup.ID);

                    if (softwareCollectionGroupEntity == null)
                    {
                        throw new EcmServerException("SOFTWARE_COLLECTION_GROUP_NOT_FOUND");
                    }

                    // Conditions are replaced wholesale. Every existing condition row of the group
                    // is marked for removal, then the model's conditions are added as new
                    // entities, and one SaveChanges applies both.
                    foreach (var softwareCollectionConditionEntity in context.SoftwareCollectionCondition.Where(x => x.SoftwareCollectionGroupID == softwareCollectionGroupEntity.ID))
                    {
                        context.SoftwareCollectionCondition.Remove(softwareCollectionConditionEntity);
                    }

                    // Name and Description are copied onto the tracked entity, so SaveChanges
                    // writes them as an update.
                    softwareCollectionGroupEntity.Name = softwareCollectionGroup.Name;
                    softwareCollectionGroupEntity.Description = softwareCollectionGroup.Description;

                    foreach (var softwareCollectionCondition in softwareCollectionGroup.Conditions)
                    {
                        var softwareCollectionConditionEntity = softwareCollectionCondition.ToSoftwareCollectionConditionEntity();
                        softwareCollectionGroupEntity.SoftwareCollectionCondition.Add(softwareCollectionConditionEntity);
                    }

                    // Returns true when at least one row was written. With any conditions present,
                    // the re-inserted rows alone make this true.
                    bool updateSoftwareCollectionGroup = context.SaveChanges() > 0;

                    Log.Debug("UpdateSoftwareCollectionGroup done");
                    return updateSoftwareCollectionGroup;
                }
            }
            catch (EcmServerException x)
            {
                Log.Error("UpdateSoftwareCollectionGroup failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("UpdateSoftwareCollectionGroup failed", x);
                throw new EcmServerException("UPDATE_SOFTWARE_COLLECTION_GROUP_FAILED");
            }
        }

        public bool DeleteSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            try
            {
                Log.Debug("DeleteSoftwareCollectionGroup");

                using (var context = new ZenveVikEntities(connectionString))
                {
                    // Stays false when no group has the ID, so deleting a missing group is not an
                    // error.
                    bool deleted = false;

                    SoftwareCollectionGroupEntity softwareCollectionGroupEntity = context.SoftwareCollectionGroup
                        .Include("Profile")
                        .SingleOrDefault(x => x.ID == softwareCollectionGroupID);

                    if (softwareCollectionGroupEntity != null)
                    {
                        // Profiles were included in the query above, so this check sees them. A
                        // group still referenced by any profile is kept, and the call fails with a
                        // code.
                        if (softwareCollectionGroupEntity.Profile.Any())
                        {
                            throw new EcmServerException("EXISTING_PROFILES_WITH_SOFTWARE_COLLECTION_GROUP");
                        }

                        // Conditions are marked for removal first and the group after, and one
                        // SaveChanges deletes them together.
                        foreach (var softwareCollectionConditionEntity in context.SoftwareCollectionCondition.Where(x => x.SoftwareCollectionGroupID == softwareCollectionGroupEntity.ID))
                        {
                            context.SoftwareCollectionCondition.Remove(softwareCollectionConditionEntity);
                        }

                        context.SoftwareCollectionGroup.Remove(softwareCollectionGroupEntity);
                        deleted = context.SaveChanges() > 0;
                    }

                    Log.DebugFormat("DeleteSoftwareCollectionGroup done, Deleted='{0}'", deleted);
                    return deleted;
                }
            }
            catch (EcmServerException x)
            {
                Log.Error("DeleteSoftwareCollectionGroup failed", x);
                throw;
            }
            catch (Exception x)
            {
                Log.Error("DeleteSoftwareCollectionGroup failed", x);
                throw new EcmServerException("DELETE_SOFTWARE_COLLECTION_GROUP_FAILED");
            }
        }
        #endregion
    }
}
