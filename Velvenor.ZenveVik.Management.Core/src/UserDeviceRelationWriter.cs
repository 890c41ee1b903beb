/*
 * Adds and removes user-device relation rows through an entity context opened on the stored
 * connection string. The user-side entry points match device names, and the device-side ones match
 * unique user names. For both, the new relations are queued first and the matching old ones
 * removed, then a single SaveChanges writes the batch.
 */
using Velvenor.ZenveVik.Management.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class UserDeviceRelationWriter : IUserDeviceRelationWriter
    {
        /// <summary>
        /// Connection string passed to every ZenveVikEntities context this writer creates.
        /// </summary>
        private readonly string databaseConnection;

        public UserDeviceRelationWriter(string databaseConnection)
        {
            this.databaseConnection = databaseConnection;
        }

        /// <summary>
        /// Both lists must be non-null but may be empty. An empty list simply matches nothing.
        /// </summary>
        public void UpdateLocalPrimaryDeviceRelations(int userResourceID, IEnumerable<string> devicesToAdd, IEnumerable<string> devicesToRemove)
        {
            if (devicesToAdd == null)
            {
                throw new ArgumentNullException("devicesToAdd");
            }

            if (devicesToRemove == null)
            {
                throw new ArgumentNullException("devicesToRemove");
            }

            UpdatePrimaryDeviceRelations(userResourceID, devicesToAdd, devicesToRemove);
        }

        public void UpdateLocalPrimaryUserRelations(int deviceID, IEnumerable<string> usersToAdd, IEnumerable<string> usersToRemove)
        {
            if (usersToAdd == null)
            {
                throw new ArgumentNullException("usersToAdd");
            }

            if (usersToRemove == null)
            {
                throw new ArgumentNullException("usersToRemove");
            }

            UpdatePrimaryUserRelations(deviceID, usersToAdd, usersToRemove);
        }

        /// <summary>
        /// Queues one relation for each device whose name equals a requested name, ignoring case
        /// because both sides are upper-cased. Names with no device are skipped, and no check is
        /// made for an existing relation with the same pair.
        /// </summary>
        private static void AddNewRelationsForUser(IEnumerable<string> toAdd, int resourceID, ZenveVikEntities context)
        {
            foreach (var dev in context.Device.Where(device => toAdd.Select(dev => dev.ToUpper()).Contains(device.Name.ToUpper())))
            {
                context.UserDeviceRelation.Add(new UserDeviceRelation() { DeviceID = dev.ID, UserResourceID = resourceID });
            }
        }

        private static void RemoveDeletedRelationsForUser(IEnumerable<string> toRemove, int resourceID, ZenveVikEntities context)
        {
            // Both queries are only composed here. They run when RemoveRange enumerates them,
            // deleting this user's relations to the named devices and leaving every other user's
            // relations alone.
            IQueryable<int> devicesToRemove = context.Device.Where(device => toRemove.Select(dev => dev.ToUpper()).Contains(device.Name.ToUpper())).Select(device => device.ID);
            IQueryable<UserDeviceRelation> toDelete = context.UserDeviceRelation.Where(rel => (rel.UserResourceID == resourceID) && (devicesToRemove.Contains(rel.DeviceID)));
            context.UserDeviceRelation.RemoveRange(toDelete);
        }

        /// <summary>
        /// Same as AddNewRelationsForUser, but it matches users by UniqueUserName and fixes the
        /// device ID.
        /// </summary>
        private static void AddNewRelationsForDevice(IEnumerable<string> toAdd, int deviceID, ZenveVikEntities context)
        {
            foreach (var user in context.User.Where(user => toAdd.Select(usr => usr.ToUpper()).Contains(user.UniqueUserName.ToUpper())))
            {
                context.UserDeviceRelation.Add(new UserDeviceRelation() { UserResourceID = user.ResourceID, DeviceID = deviceID });
            }
        }

        private static void RemoveDeletedRelationsForDevice(IEnumerable<string> toRemove, int deviceID, ZenveVikEntities context)
        {
            IQueryable<int> usersToRemove = context.User.Where(user => toRemove.Select(usr => usr.ToUpper()).Contains(user.UniqueUserName.ToUpper())).Select(user => user.ResourceID);
            // Restricting to deviceID keeps the named users' relations to other devices.
            IQueryable<UserDeviceRelation> toDelete = context.UserDeviceRelation.Where(rel => (rel.DeviceID == deviceID) && (usersToRemove.Contains(rel.UserResourceID)));
            context.UserDeviceRelation.RemoveRange(toDelete);
        }

        private void UpdatePrimaryDeviceRelations(int resourceID, IEnumerable<string> toAdd, IEnumerable<string> toDel)
        {
            // One context per call, disposed at the end, so tracked changes never outlive the
            // update.
            using (ZenveVikEntities context = new ZenveVikEntities(databaseConnection))
            {
                AddNewRelationsForUser(toAdd, resourceID, context);
                RemoveDeletedRelationsForUser(toDel, resourceID, context);

                // Additions and removals are written together. If an earlier step throws, nothing
                // queued reaches the database.
                context.SaveChanges();
            }
        }

        private void UpdatePrimaryUserRelations(int deviceID, IEnumerable<string> toAdd, IEnumerable<string> toDel)
        {
            using (ZenveVikEntities context = new ZenveVikEntities(databaseConnection))
            {
                AddNewRelationsForDevice(toAdd, deviceID, context);
                RemoveDeletedRelationsForDevice(toDel, deviceID, context);

                context.SaveChanges();
            }
        }
    }
}
