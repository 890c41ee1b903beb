/*
 * Reads and writes the device events of a device type through a ZenveVikEntities context supplied
 * by the caller. Listing maps database rows to DeviceEvent objects. Update compares an edited list
 * against the previously loaded list to decide which rows to delete, change or add. All changes
 * are only staged on the context, since none of these methods saves it; the caller must save
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.DataAccess;
using DeviceEvent = Velvenor.ZenveVik.Management.Common.DeviceTypes.DeviceEvent;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class DeviceEventManager : IDeviceEventManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ICollection<DeviceEvent> ListDeviceEvents(int deviceTypeID, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            Log.Debug($"{nameof(ListDeviceEvents)}");

            // The filter runs in the database and the mapping runs in parallel; because parallel
            // mapping does not keep order, the list is sorted by ID afterwards.
            var result = context.DeviceEvent.Where(x => x.DeviceTypeID == deviceTypeID).AsParallel().Select(GetDeviceEvent).OrderBy(x => x.ID).ToList();

            Log.DebugFormat($"{nameof(ListDeviceEvents)} done, DeviceTypeID='{deviceTypeID}' Count='{result.Count()}'");
            return result;
        }

        public void Update(IEnumerable<DeviceEvent> deviceEvents, IEnumerable<DeviceEvent> oldDeviceEvents, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (deviceEvents == null)
            {
                throw new ArgumentNullException(nameof(deviceEvents));
            }

            if (oldDeviceEvents == null)
            {
                throw new ArgumentNullException(nameof(oldDeviceEvents));
            }

            Log.Debug("Update DeviceEvents");

            // An old event is deleted when its ID no longer appears among the positive IDs of the
            // new list; for example, old IDs 1, 2, 3 and new IDs 1, 3, 0 delete 2.
            var toDelete = oldDeviceEvents.Where(x => !deviceEvents.Where(d => d.ID > 0).Select(d => d.ID).Contains(x.ID));
            // Events matched by ID in both lists are written only when Equals reports a
            // difference; in the example, 1 and 3 are updated only if they changed.
            var toEdit = oldDeviceEvents.Join(deviceEvents, a => a.ID, b => b.ID, (a, b) => new { a, b }).Where(a => !a.a.Equals(a.b)).Select(a => a.b);
            // An ID of zero or below marks a new event; in the example, the event with ID 0 is
            // added.
            var toAdd = deviceEvents.Where(x => x.ID <= 0);

            // These three queries are lazy and are evaluated here and in the loops below, in the
            // order delete, edit, add.
            Delete(toDelete.Select(d => d.ID), context);

            foreach (var item in toEdit)
            {
                Update(item, context);
            }

            foreach (var item in toAdd)
            {
                Add(item, context);
            }

            Log.Debug("Update DeviceEvents done");
        }

        public void DeleteByDeviceType(int deviceTypeID, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var toDelete = context.DeviceEvent.Where(d => d.DeviceTypeID == deviceTypeID).Select(d => d.ID);
            Delete(toDelete, context);
            // Count runs the toDelete query again against the database instead of counting the
            // entities just removed.
            Log.DebugFormat($"{nameof(DeleteByDeviceType)} done, DeviceTypeID='{deviceTypeID}' Count='{toDelete.Count()}'");
        }

        private static void Add(DeviceEvent deviceEvent, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (deviceEvent == null)
            {
                throw new ArgumentNullException(nameof(deviceEvent));
            }

            // No ID is set on the new entity, so the zero-or-below ID from the input is not
            // carried over.
            var entity = new Velvenor.ZenveVik.Management.DataAccess.DeviceEvent()
            {
                TriggerType = (int) deviceEvent.Trigger,
                Command = deviceEvent.Command,
                DeviceTypeID = deviceEvent.DeviceTypeID,
            };

            context.DeviceEvent.Add(entity);
        }

        private static void Update(DeviceEvent deviceEvent, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (deviceEvent == null)
            {
                throw new ArgumentNullException(nameof(deviceEvent));
            }

            // The tracked row is found by ID, and the assignments below overwrite its fields so
            // the context records the change.
            var entity = context.DeviceEvent.SingleOrDefault(x => x.ID == deviceEvent.ID);

            entity.ID = deviceEvent.ID;
            entity.TriggerType = (int) deviceEvent.Trigger;
            entity.Command = deviceEvent.Command;
            entity.DeviceTypeID = deviceEvent.DeviceTypeID;

            Log.DebugFormat($"{nameof(DeviceEvent)} updated, ID='{deviceEvent.ID}'");
        }

        private static void Delete(IEnumerable<int> deviceEventIDs, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (deviceEventIDs == null)
            {
                throw new ArgumentNullException(nameof(deviceEventIDs));
            }

            // Joining the context's events with the ID list finds the entities to remove; IDs with
            // no matching row are skipped.
            foreach (var entity in context.DeviceEvent.Join(deviceEventIDs, a => a.ID, b => b, (a, b) => a))
            {
                context.DeviceEvent.Remove(entity);
            }
        }

        /// <summary>
        /// Maps a database row to the shared DeviceEvent type, casting the stored integer
        /// TriggerType back to DeviceEventTrigger, the reverse of the cast in Add and Update.
        /// </summary>
        private static DeviceEvent GetDeviceEvent(Velvenor.ZenveVik.Management.DataAccess.DeviceEvent entity)
        {
            return new DeviceEvent
            {
                ID = entity.ID,
                Command = entity.Command,
                Trigger = (DeviceEventTrigger)entity.TriggerType,
                DeviceTypeID = entity.DeviceTypeID,
            };
        }
    }
}
