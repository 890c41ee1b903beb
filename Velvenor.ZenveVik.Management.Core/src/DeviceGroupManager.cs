/*
 * Lists, reads, adds, updates and deletes device groups in the database, converting between
 * DataAccess entities and the Common.Permissions device group types. Each data method opens its
 * own ZenveVikEntities from the stored connection string and disposes it before returning, so
 * calls share nothing but that string. Each data method logs, rethrows an EcmServerException
 * unchanged, and turns any other exception into an EcmServerException with a code for that
 * operation. Add and update validate the group and check its name before writing. Update and
 * delete remove the group's condition rows themselves before saving.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class DeviceGroupManager : IDeviceGroupManagerInternal
    {
        /// <summary>
        /// One logger per type, named after the declaring class and shared by all instances.
        /// </summary>
        private static readonly log4net.ILog Log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The instance's only state; each method hands it to a new ZenveVikEntities.
        /// </summary>
        private string connectionString;

        public DeviceGroupManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Returns an empty list, not null, when no device groups exist.
        /// </summary>
        public System.Collections.Generic.ICollection<DeviceGroupInfo> ListDeviceGroupInfos()
        {
            try
            {
                Log.Debug("ListDeviceGroupInfos");
                var deviceGroupInfoList = new System.Collections.Generic.List<DeviceGroupInfo>();
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    // Enumerating the set queries the database, so the list is filled inside the
                    // using block before the context is disposed.
                    foreach (DataAccess.DeviceGroup deviceGroupEntity in context.DeviceGroup)
                    {
                        DeviceGroupInfo deviceGroupInfo = deviceGroupEntity.ToDeviceGroupInfo();
                        deviceGroupInfoList.Add(deviceGroupInfo);
                    }
                }
                Log.DebugFormat("ListDeviceGroupInfos, Count='{0}'", deviceGroupInfoList.Count);
                return deviceGroupInfoList;
            }
            catch (EcmServerException e)
            {
                // Exceptions that already carry a code, including ones thrown inside this try, are
                // logged and rethrown, so callers keep the specific code.
                Log.Error("ListDeviceGroupInfos failed", e);
                throw;
            }
            catch (System.Exception e)
            {
                Log.Error("ListDeviceGroupInfos failed", e);
                // Any other failure is swapped for a generic code, and the original exception is
                // kept only in the log.
                throw new EcmServerException("LIST_DEVICE_GROUP_INFOS_FAILED");
            }
        }

        public Common.Permissions.DeviceGroup GetDeviceGroup(int deviceGroupID)
        {
            try
            {
                Log.Debug("GetDeviceGroup");
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    // Conditions and profiles are loaded in the same query so ToDeviceGroup can
                    // read them. If more than one row matches, SingleOrDefault throws and the
                    // caller gets GET_DEVICE_GROUP_FAILED.
                    DataAccess.DeviceGroup deviceGroupEntity = context.DeviceGroup
                        .Include(d => d.Condition)
                        .Include(d => d.Profile)
                        .SingleOrDefault(x => x.ID == deviceGroupID);
                    if (deviceGroupEntity == null)
                    {
                        throw new EcmServerException("DEVICE_GROUP_NOT_FOUND");
                    }
                    Common.Permissions.DeviceGroup deviceGroup = deviceGroupEntity.ToDeviceGroup();
                    Log.Debug("GetDeviceGroup done");
                    return deviceGroup;
                }
            }
            catch (EcmServerException e)
            {
                Log.Error("GetDeviceGroup failed", e);
                throw;
            }
            catch (System.Exception e)
            {
                Log.Error("GetDeviceGroup failed", e);
                throw new EcmServerException("GET_DEVICE_GROUP_FAILED");
            }
        }

        /// <summary>
        /// Returns the ID the database assigns to the new group.
        /// </summary>
        public int AddDeviceGroup(Common.Permissions.DeviceGroup deviceGroup)
        {
            // Checked outside the try, so the ArgumentNullException reaches the caller unwrapped.
            if (deviceGroup == null)
            {
                throw new ArgumentNullException("deviceGroup");
            }

            try
            {
                Log.Debug("AddDeviceGroup");
                // Any validation message rejects the group, but only the code reaches the caller,
                // not the messages.
                if (deviceGroup.Validate().Any())
                {
                    throw new EcmServerException("DEVICE_GROUP_NOT_VALID");
                }
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    // The name check runs before any entity is built, so a clash writes nothing.
                    if (deviceGroup.IsNameExisting(context))
                    {
                        throw new EcmServerException("DEVICE_GROUP_NAME_ALREADY_EXISTS");
                    }
                    DataAccess.DeviceGroup deviceGroupEntity = new DataAccess.DeviceGroup
                    {
                        Name = deviceGroup.Name,
                        Description = deviceGroup.Description
                    };
                    // Each condition is converted and attached to the new group, so one
                    // SaveChanges inserts the group and all its conditions together.
                    foreach (AbstractCondition abstractCondition in deviceGroup.Conditions)
                    {
                        DataAccess.Condition conditionEntity = abstractCondition.ToConditionEntity();
                        deviceGroupEntity.Condition.Add(conditionEntity);
                    }
                    context.DeviceGroup.Add(deviceGroupEntity);
                    context.SaveChanges();
                    // Read after SaveChanges, once the store has filled in the generated key.
                    int deviceGroupID = deviceGroupEntity.ID;
                    Log.Debug("AddDeviceGroup done");
                    return deviceGroupID;
                }
            }
            catch (EcmServerException e)
            {
                Log.Error("AddDeviceGroup failed", e);
                throw;
            }
            catch (System.Exception e)
            {
                Log.Error("AddDeviceGroup failed", e);
                throw new EcmServerException("ADD_DEVICE_GROUP_FAILED");
            }
        }

        public bool UpdateDeviceGroup(Common.Permissions.DeviceGroup deviceGroup)
        {
            if (deviceGroup == null)
            {
                throw new ArgumentNullException("deviceGroup");
            }

            try
            {
                Log.Debug("UpdateDeviceGroup");
                if (deviceGroup.Validate().Any())
                {
                    throw new EcmServerException("DEVICE_GROUP_NOT_VALID");
                }
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    // The name check runs before the existence check, so an unknown ID whose name
                    // clashes reports DEVICE_GROUP_NAME_ALREADY_EXISTS, not
                    // DEVICE_GROUP_NOT_FOUND.
                    if (deviceGroup.IsNameExisting(context))
                    {
                        throw new EcmServerException("DEVICE_GROUP_NAME_ALREADY_EXISTS");
                    }
                    DataAccess.DeviceGroup deviceGroupEntity = context.DeviceGroup.SingleOrDefault(x => x.ID == deviceGroup.ID);
                    if (deviceGroupEntity == null)
                    {
                        throw new EcmServerException("DEVICE_GROUP_NOT_FOUND");
                    }
                    // Old condition rows are all marked for deletion and the submitted set is
                    // added fresh, with no row-by-row matching. Deletions and inserts commit in
                    // the single SaveChanges below.
                    foreach (DataAccess.Condition condition in context.Condition.Where(x => x.DeviceGroupID == deviceGroupEntity.ID))
                    {
                        context.Condition.Remove(condition);
                    }
                    deviceGroupEntity.Name = deviceGroup.Name;
                    deviceGroupEntity.Description = deviceGroup.Description;
                    foreach (AbstractCondition abstractCondition in deviceGroup.Conditions)
                    {
                        DataAccess.Condition conditionEntity = abstractCondition.ToConditionEntity();
                        deviceGroupEntity.Condition.Add(conditionEntity);
                    }
                    // True only if at least one row changed. For example, unchanged name and
                    // description with no old and no new conditions gives 0 rows, so false.
                    bool result = (context.SaveChanges() > 0);
                    Log.Debug("UpdateDeviceGroup done");
                    return result;
                }
            }
            catch (EcmServerException e)
            {
                Log.Error("UpdateDeviceGroup failed", e);
                throw;
            }
            catch (System.Exception e)
            {
                Log.Error("UpdateDeviceGroup failed", e);
                throw new EcmServerException("UPDATE_DEVICE_GROUP_FAILED");
            }
        }

        /// <summary>
        /// Returns false, not an error, when no group has this ID.
        /// </summary>
        public bool DeleteDeviceGroup(int deviceGroupID)
        {
            try
            {
                Log.Debug("DeleteDeviceGroup");
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    bool deleted = false;
                    // Profiles are loaded so the reference check below can see whether any profile
                    // still uses the group.
                    DataAccess.DeviceGroup deviceGroupEntity = context.DeviceGroup
                        .Include(d => d.Profile)
                        .SingleOrDefault(x => x.ID == deviceGroupID);
                    if (deviceGroupEntity != null)
                    {
                        // A group still linked to any profile is not deleted, and the caller gets
                        // this code instead of false.
                        if (deviceGroupEntity.Profile.Any())
                        {
                            throw new EcmServerException("EXISTING_PROFILES_WITH_DEVICE_GROUP");
                        }
                        // Condition rows are removed along with the group, and both deletions
                        // commit in one SaveChanges.
                        foreach (DataAccess.Condition condition in context.Condition.Where(x => x.DeviceGroupID == deviceGroupEntity.ID))
                        {
                            context.Condition.Remove(condition);
                        }
                        context.DeviceGroup.Remove(deviceGroupEntity);
                        deleted = (context.SaveChanges() > 0);
                    }
                    Log.DebugFormat("DeleteDeviceGroup done, Deleted='{0}'", deleted);
                    return deleted;
                }
            }
            catch (EcmServerException e)
            {
                Log.Error("DeleteDeviceGroup failed", e);
                throw;
            }
            catch (System.Exception e)
            {
                Log.Error("DeleteDeviceGroup failed", e);
                throw new EcmServerException("DELETE_DEVICE_GROUP_FAILED");
            }
        }
    }
}
