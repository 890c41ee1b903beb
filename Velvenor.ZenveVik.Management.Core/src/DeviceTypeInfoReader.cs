/*
 * Reads device types from the database and pairs them with the calling user's access rights,
 * producing DeviceTypeInfo records. The identity overload gets profile IDs and per-device-type
 * access items from the permission manager, then joins them with a database query capped at the
 * licensed number of types. The parameterless overload returns every type with empty profile and
 * group lists. Each overload opens its own ZenveVikEntities context for one call and wraps any
 * failure in an EcmServerException with the code LIST_DEVICE_TYPE_INFOS_FAILED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceTypeInfoReader : IDeviceTypeInfoReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly string dbConnection;
        /// <summary>
        /// Licensed cap on device types; int.MaxValue means no cap, and zero or less makes the
        /// identity overload return nothing.
        /// </summary>
        private readonly int numDeviceTypes;
        private readonly IPermissionManagerInternal permissionManager;

        public DeviceTypeInfoReader(string dbConnection, int numDeviceTypes, IPermissionManagerInternal permissionManager)
        {
            this.dbConnection = dbConnection;
            this.numDeviceTypes = numDeviceTypes;
            this.permissionManager = permissionManager;
        }

        public bool IsNumberOfDeviceTypesRestricted
        {
            get
            {
                // True for any cap other than int.MaxValue, matching the value ListDeviceTypes
                // treats as unlimited.
                return numDeviceTypes != int.MaxValue;
            }
        }

        public ICollection<DeviceTypeInfo> ListDeviceTypeInfos(WindowsIdentity identity)
        {
            // This check sits outside the try, so a null identity raises ArgumentNullException
            // directly rather than being wrapped like the errors below.
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            try
            {
                Log.Debug("ListDeviceTypeInfos");
                var profileIDs = this.permissionManager.ListProfileIDs("ListDeviceTypeInfos", identity);
                var accessItems = this.permissionManager.ListProfileDeviceTypeAccessItems(profileIDs);
                using (var context = new ZenveVikEntities(this.dbConnection))
                {
                    // The query is lazy, so it only reaches the database when the join below
                    // enumerates it, which is still inside the using block.
                    var deviceTypes = ListDeviceTypes(context, numDeviceTypes);
                    // An inner join: access items with no matching device type are dropped, and so
                    // are device types with no access item. Two access items for the same ID would
                    // give two entries.
                    var result = accessItems.Join(
                        deviceTypes,
                        accessItem => accessItem.DeviceTypeID,
                        dt => dt.ID,
                        (accessItem, dt) => new
                                                {
                                                    DeviceType = dt,
                                                    accessItem.ProfileIDs,
                                                    accessItem.DeviceGroupIDs,
                                                }).AsParallel().Select(x => new DeviceTypeInfo
                                                                                {
                                                                                    ID = x.DeviceType.ID,
                                                                                    Name = x.DeviceType.Name,
                                                                                    CollectionID = x.DeviceType.CollectionID,
                                                                                    ProfileIDs = x.ProfileIDs,
                                                                                    DeviceGroupIDs = x.DeviceGroupIDs,
                                                                                }).ToList();
                    // The items are built in parallel without AsOrdered, so the list order need
                    // not follow the join order.
                    Log.DebugFormat("ListDeviceTypeInfos done, Count='{0}'", result.Count());
                    // ToList has already run, so the returned list no longer needs the context
                    // that is disposed when the using block ends.
                    return result;
                }
            }
            catch (Exception e)
            {
                Log.Error("ListDeviceTypeInfos failed", e);
                throw new EcmServerException("LIST_DEVICE_TYPE_INFOS_FAILED", e);
            }
        }

        public ICollection<DeviceTypeInfo> ListDeviceTypeInfos()
        {
            try
            {
                Log.Debug("ListDeviceTypeInfos");
                using (var context = new ZenveVikEntities(this.dbConnection))
                {
                    // Passes int.MaxValue, so this overload ignores the licensed cap and returns
                    // every stored type, with empty ProfileIDs and DeviceGroupIDs.
                    var resultList = ListDeviceTypes(context, int.MaxValue).AsParallel().Select(x => new DeviceTypeInfo
                                                                                                        {
                                                                                                            ID = x.ID,
                                                                                                            Name = x.Name,
                                                                                                            CollectionID = x.CollectionID,
                                                                                                            ProfileIDs = new List<int>(),
                                                                                                            DeviceGroupIDs = new List<int>(),
                                                                                                        }).ToList();
                    Log.DebugFormat("ListDeviceTypeInfos done, Count='{0}'", resultList.Count());
                    return resultList;
                }
            }
            catch (Exception e)
            {
                Log.Error("ListDeviceTypeInfos failed", e);
                throw new EcmServerException("LIST_DEVICE_TYPE_INFOS_FAILED", e);
            }
        }

        /// <summary>
        /// Builds the device type query for the given cap and returns it without running it.
        /// </summary>
        private static IEnumerable<DataAccess.DeviceType> ListDeviceTypes(ZenveVikEntities context, int count)
        {
            if (count <= 0)
            {
                // A cap of zero or less gives an empty list and skips the query.
                return new List<DataAccess.DeviceType>();
            }

            var query = context.DeviceType;
            if (count == int.MaxValue)
            {
                // The unlimited case returns the whole table with no ordering.
                return query;
            }
            else
            {
                // Ordering by ID makes the cap keep the lowest IDs: with count 3 and IDs 7, 2, 9,
                // 4, the result is 2, 4, 7.
                return query.OrderBy(x => x.ID).Take(count);
            }
        }
    }
}
