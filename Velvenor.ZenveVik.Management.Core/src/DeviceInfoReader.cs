/*
 * Reads device records from the v_DeviceInfo view and turns them into DeviceInfo objects. The
 * identity-based list gets the caller's permitted device IDs from the permission manager. It
 * narrows them by ID filters drawn from the search filter and, where device types are restricted,
 * by the caller's device types, then caps the set at numDevices ordered by ID. An in-memory search
 * index, sorting, field filtering and paging follow, and NumItemsFiltered is set by whichever
 * stage last narrowed the set. The parameterless list skips permissions and the cap; both build
 * summary states through the staging, software and Windows Update managers and decode the
 * tab-separated variable assignment text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Reflection;
using System.Security.Principal;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.DataAccess;
using DeviceState = Velvenor.ZenveVik.Management.Common.Devices.DeviceState;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Keeps no state between calls: every list method opens and disposes its own ZenveVikEntities
    /// from the stored connection string, so an instance holds only configuration and
    /// collaborators.
    /// </summary>
    public class DeviceInfoReader : IDeviceInfoReader
    {
        #region Constructors

        /// <summary>
        /// Only stores its arguments; nothing is checked here, so a null collaborator surfaces
        /// later, when a list method first uses it.
        /// </summary>
        public DeviceInfoReader(string databaseConnection,
            int numDevices,
            IPermissionManagerInternal permissionManager,
            IDeviceTypeInfoReader deviceTypeInfoReader,
            IWindowsUpdateManagerInternal windowsUpdateManager,
            IStagingManagerInternal stagingManager,
            ISoftwareManagerInternal softwareManager,
            IUserInfoReader userInfoReader)
        {
            this.databaseConnection = databaseConnection;
            // Caps how many devices the identity-based list can return; ListDeviceInfoEntities
            // decides what zero, negative values and Int32.MaxValue mean.
            this.numDevices = numDevices;
            this.permissionManager = permissionManager;
            this.deviceTypeInfoReader = deviceTypeInfoReader;
            this.windowsUpdateManager = windowsUpdateManager;
            this.stagingManager = stagingManager;
            this.softwareManager = softwareManager;
            this.userInfoReader = userInfoReader;
        }

        #endregion

        #region IDeviceInfoReader implementation

        public ListResult<DeviceInfo> ListDeviceInfos(WindowsIdentity identity, DataRequest dataRequest)
        {
            // Checked before the try block, so a missing identity reaches the caller as
            // ArgumentNullException instead of being wrapped in EcmServerException.
            if (identity == null)
                throw new ArgumentNullException("identity");

            try
            {
                // PrepareDataRequest fills defaults on the passed object itself, so a caller's
                // request comes back with SortOrder and FieldFilters set; every later step relies
                // on both being non-null.
                dataRequest = PrepareDataRequest(dataRequest);

                Log.Debug("ListDeviceInfos");

                // -1 marks the count as not yet known; the search branch or the field-filter
                // branch may set it, and otherwise the fallback count at the end does.
                var listResult = new ListResult<DeviceInfo> { NumItemsFiltered = -1 };

                var profileIDs = permissionManager.ListProfileIDs("ListDeviceInfos", identity);
                // Each access item pairs a device ID with the profile IDs that grant it; these
                // items decide which devices are visible and also supply the ProfileIDs placed on
                // each result.
                var profileDeviceAccessItems = permissionManager.ListProfileDeviceAccessItems(profileIDs);

                using (var context = new ZenveVikEntities(databaseConnection))
                {
                    IEnumerable<int> deviceTypeIDs = null;

                    var deviceIDs = profileDeviceAccessItems.Select(device => device.DeviceID);
                    // Must run before the SearchFilter.Filters check below, because it calls
                    // GetAndRemoveFiltersByPropertyName for the ID property on that same filter
                    // object, so the check sees what is left after this call.
                    var filteredDeviceIDs = GetFilteredDeviceIDs(dataRequest);
                    // An empty list means no ID filter was given and all permitted devices stay;
                    // otherwise only permitted IDs that were also requested remain, e.g. permitted
                    // {1,2,3} and requested {2,9} leave {2}.
                    if (filteredDeviceIDs.Count > 0)
                    {
                        deviceIDs = deviceIDs.Intersect(filteredDeviceIDs);
                    }

                    if (deviceTypeInfoReader.IsNumberOfDeviceTypesRestricted)
                    {
                        // Left null when device types are not restricted, which tells
                        // ListDeviceInfoEntities and GetAuthorizedDeviceCount to skip the type
                        // filter altogether.
                        deviceTypeIDs = deviceTypeInfoReader.ListDeviceTypeInfos(identity).Select(x => x.ID);
                    }

                    var devices = ListDeviceInfoEntities(context, numDevices, deviceIDs, deviceTypeIDs);

                    if (dataRequest.SearchFilter != null && dataRequest.SearchFilter.Filters.Any())
                    {
                        // Search materializes the devices and filters them in memory, so from here
                        // on the sequence no longer queries the database.
                        devices = Search(identity, dataRequest, context, devices).AsQueryable();

                        // When field filters follow, the count is taken later from the
                        // field-filtered list, so it is only set here when none are given.
                        if (!dataRequest.FieldFilters.Any())
                        {
                            listResult.NumItemsFiltered = devices.Count();
                        }
                    }

                    // Without field filters, sorting and paging happen before DeviceInfo objects
                    // are built, so only one page is converted; SortOrder is turned into a dynamic
                    // LINQ sort string.
                    if (!dataRequest.FieldFilters.Any())
                    {
                        devices = devices.OrderBy(dataRequest.SortOrder.ToSortString()).Skip(dataRequest.Skip).Take(dataRequest.Take);
                    }

                    // This overload keeps the input order, so the sort applied above survives the
                    // conversion.
                    listResult.Items = CreateDeviceInfos(devices, context, profileDeviceAccessItems);

                    // Field filters work on DeviceInfo properties, so every device in the set is
                    // converted first; then the items are sorted, filtered, counted and only then
                    // paged.
                    if (dataRequest.FieldFilters.Any())
                    {
                        listResult.Items = listResult.Items.OrderBy(dataRequest.SortOrder.ToSortString())
                            .Filter(dataRequest.FieldFilters).ToList();

                        listResult.NumItemsFiltered = listResult.Items.Count;

                        listResult.Items = listResult.Items.Skip(dataRequest.Skip).Take(dataRequest.Take).ToList();
                    }
                    else
                    {
                        // Neither search nor field filters set the count, so it is read from the
                        // database using the same ID, type and numDevices limits as the list
                        // itself.
                        if (listResult.NumItemsFiltered < 0)
                        {
                            listResult.NumItemsFiltered = GetAuthorizedDeviceCount(context, numDevices, deviceIDs, deviceTypeIDs);
                        }
                    }
                }

                Log.DebugFormat("ListDeviceInfos done, NumItemsFiltered='{0}', NumItems='{1}'", listResult.NumItemsFiltered, listResult.Items.Count);

                return listResult;
            }
            catch (Exception e)
            {
                Log.Error("ListDeviceInfos failed", e);

                // Any failure here, including one from a collaborator, is logged and rethrown as
                // EcmServerException with the LIST_DEVICE_INFOS_FAILED code and the original as
                // inner exception.
                throw new EcmServerException("LIST_DEVICE_INFOS_FAILED", e);
            }
        }

        /// <summary>
        /// Collects the values of the ID filters as device IDs. A value that is not a boxed int
        /// fails the cast and is skipped silently, so e.g. a long or string value contributes
        /// nothing.
        /// </summary>
        private IList<int> GetFilteredDeviceIDs(DataRequest dataRequest)
        {
            var filteredDeviceIDs = new List<int>();
            
            if (dataRequest.SearchFilter == null)
            {
                filteredDeviceIDs = new List<int>();
            }
            else
            {
                var undefinedFilters = dataRequest.SearchFilter.GetAndRemoveFiltersByPropertyName(DeviceFilterProperty.ID.ToString(), true);

                foreach (var filter in undefinedFilters)
                {
                    try
                    {
                        filteredDeviceIDs.Add((int)filter.Value);
                    }
                    catch
                    {
                    }
                }                
            }

            return filteredDeviceIDs;
        }

        /// <summary>
        /// Runs the search filter against DeviceIndex items built from the devices, then joins the
        /// matches back to the entities by ID. An empty input is returned as an empty list without
        /// building an index, and a device absent from the matches drops out.
        /// </summary>
        private IEnumerable<v_DeviceInfo> Search(WindowsIdentity identity, DataRequest dataRequest, ZenveVikEntities context, IEnumerable<v_DeviceInfo> deviceEntities)
        {
            // Materialized once so the index build and the join below do not each run the query
            // again.
            deviceEntities = deviceEntities.ToList();

            if (deviceEntities.Any())
            {
                var indexItems = CreateIndexItems(deviceEntities, identity, context);
                var searchDevices = indexItems.Filter(dataRequest.SearchFilter);

                deviceEntities = searchDevices.Join(deviceEntities, filteredIndexItem => filteredIndexItem.ID, deviceItem => deviceItem.ID, (filteredIndexItem, deviceItem) => deviceItem);
            }

            return deviceEntities;
        }

        /// <summary>
        /// Lists every device regardless of caller permissions and of the numDevices cap;
        /// ProfileIDs is left empty on each result, and the order follows the parallel conversion,
        /// not the view.
        /// </summary>
        public ICollection<DeviceInfo> ListDeviceInfos()
        {
            try
            {
                Log.Debug("ListDeviceInfos");

                using (var context = new ZenveVikEntities(databaseConnection))
                {
                    var deviceEntities = ListDeviceInfoEntities(context, Int32.MaxValue, null, null).ToList();
                    var deviceInfos = CreateDeviceInfos(deviceEntities);

                    Log.DebugFormat("ListDeviceInfos done, Count='{0}'", deviceInfos.Count);

                    return deviceInfos;
                }
            }
            catch (EcmServerException e)
            {
                // Already an EcmServerException, so it is logged and rethrown unchanged to keep
                // its code instead of being wrapped a second time.
                Log.Error("ListDeviceInfos failed", e);

                throw;
            }
            catch (Exception e)
            {
                Log.Error("ListDeviceInfos failed", e);

                throw new EcmServerException("LIST_DEVICE_INFOS_FAILED", e);
            }
        }

        #endregion

        #region Serialization methods

        /// <summary>
        /// This Format is used for storage of device variable assignments
        /// 
        /// id	variableid	variablename	displayname	value	sortorder	showingrid
        /// ................
        ///	id	variableid	variablename	displayname	value	sortorder	showingrid
        /// 
        /// First device variable assignment is the one with the name Model!!!!
        /// </summary>
        private static IEnumerable<DeviceVariableAssignmentInfo> CreateDeviceVariableAssignments(string value)
        {
            // Rows are split on '\n' and columns on '\t'. A row with fewer than seven columns is
            // logged and skipped, extra columns are ignored, and a numeric column that fails to
            // convert is logged and left at 0 or false. Example: "5\t12\tModel\tModel\tX1\t3\t1"
            // gives assignment ID 5, variable ID 12, value X1, sort order 3, shown in grid.
            var deviceVariableAssignments = new List<DeviceVariableAssignmentInfo>();

            // A null or empty string yields an empty list, never null.
            if (!string.IsNullOrEmpty(value))
            {
                // A trailing '\n' leaves an empty last row, which has one column and is logged as
                // invalid.
                var rows = value.Split('\n');

                foreach (var row in rows)
                {
                    var columns = row.Split('\t');

                    if (columns.Length >= 7)
                    {
                        var deviceVariableAssignmentID = 0;
                        try
                        {
                            deviceVariableAssignmentID = Convert.ToInt32(columns[0]);
                        }
                        catch (Exception)
                        {
                            Log.ErrorFormat("Convert deviceVariableAssignmentID '{0}' to integer failed", columns[0]);
                        }

                        var deviceVariableID = 0;
                        try
                        {
                            deviceVariableID = Convert.ToInt32(columns[1]);
                        }
                        catch (Exception)
                        {
                            Log.ErrorFormat("Convert deviceVariableID '{0}' to integer failed", columns[1]);
                        }

                        var sortOrder = 0;
                        try
                        {
                            sortOrder = Convert.ToInt32(columns[5]);
                        }
                        catch (Exception)
                        {
                            Log.ErrorFormat("Convert sortOrder '{0}' to integer failed", columns[5]);
                        }
                        
                        var showInGrid = false;
                        try
                        {
                            // Parsed as an integer first, then any non-zero value counts as true:
                            // "1" and "2" give true, "0" gives false, and "true" fails the integer
                            // conversion and stays false.
                            showInGrid = Convert.ToBoolean(Convert.ToInt32(columns[6]));
                        }
                        catch (Exception)
                        {
                            Log.ErrorFormat("Convert showInGrid '{0}' to boolean failed", columns[6]);
                        }

                        var deviceVariableAssignmentInfo = new DeviceVariableAssignmentInfo
                        {
                            DeviceVariableAssignmentID = deviceVariableAssignmentID,
                            DeviceVariableID = deviceVariableID,
                            VariableName = columns[2],
                            VariableDisplayName = columns[3],
                            Value = columns[4],
                            SortOrder = sortOrder,
                            ShowInGrid = showInGrid
                        };

                        deviceVariableAssignments.Add(deviceVariableAssignmentInfo);
                    }
                    else
                    {
                        Log.ErrorFormat("Invalid format for deviceVariableAssignmentInfoItem '{0}'", row);
                    }
                }
            }

            return deviceVariableAssignments;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Builds the search index, one DeviceIndex per device with its variables, groups and the
        /// names of its related users. A user only counts if the caller's ListUserInfos profiles
        /// grant that user; with no such profiles, every device gets null for users.
        /// </summary>
        private ICollection<DeviceIndex> CreateIndexItems(IEnumerable<v_DeviceInfo> deviceInfos, WindowsIdentity identity, ZenveVikEntities context)
        {
            var profileIDs = permissionManager.ListProfileIDs("ListUserInfos", identity);

            IDictionary<int, IEnumerable<string>> primaryUsersForDevice;

            if (profileIDs.Any())
            {
                var userProfiles = permissionManager.ListProfileUserAccessItems(profileIDs);
                var userIDs = userProfiles.Select(user => user.UserResourceID).Distinct().ToList();

                var deviceIDs = deviceInfos.Select(device => device.ID).ToList();

                // All users and all user-device relations are loaded into memory once, and the
                // query below joins these lists rather than the database.
                var users = context.User.ToDictionary(user => user.ResourceID, user => new List<string> { user.FullName, user.UserName });
                var userDeviceRelation = context.UserDeviceRelation.Select(rel => new { rel.UserResourceID, rel.DeviceID }).ToList();

                // Keeps relations whose user is granted, groups them by device and maps each user
                // ID to its full name and user name without duplicates. Example: device 7 related
                // to users 3 and 4, with only 3 granted, maps 7 to user 3's two names.
                primaryUsersForDevice =
                    (from device in deviceIDs
                     join relation in userDeviceRelation on device equals relation.DeviceID
                     from userID in userIDs
                     where relation.UserResourceID == userID
                     group userID by relation.DeviceID into g
                     select new { g.Key, Value = new { UserIDs = g.ToList() } })
                     .ToDictionary(key => key.Key, value => value.Value.UserIDs.SelectMany(userID => users[userID]).Distinct());
            }
            else
            {
                primaryUsersForDevice = new Dictionary<int, IEnumerable<string>>();
            }

            // Variables and groups are tab-separated strings with empty entries dropped. Devices
            // without a granted related user get null rather than an empty sequence. The list is
            // built in parallel without AsOrdered; callers sort afterwards.
            return deviceInfos.AsParallel().Select(device => new DeviceIndex(device.ID, device.Name, device.DeviceTypeID, device.DeviceTypeName, device.MacAddress, device.SMBiosGuid, device.CreationTime, device.DeviceVariables.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries), device.DeviceGroups.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries), primaryUsersForDevice.ContainsKey(device.ID) ? primaryUsersForDevice[device.ID] : null)).ToList();
        }
        
        /// <summary>
        /// Counts Device rows that pass the same optional ID and type filters as
        /// ListDeviceInfoEntities and applies the same cap. Example: 120 matching devices with
        /// countDevices 100 gives 100, and with Int32.MaxValue it gives 120.
        /// </summary>
        private static int GetAuthorizedDeviceCount(ZenveVikEntities context, int countDevices, IEnumerable<int> deviceIDs, IEnumerable<int> deviceTypeIDs)
        {
            var deviceArgs = context.Device.Select(device => new { DeviceID = device.ID, device.DeviceTypeID });

            // A null filter is skipped entirely, whereas an empty list matches no device.
            if (deviceTypeIDs != null)
            {
                deviceArgs = deviceArgs.Where(device => deviceTypeIDs.Contains(device.DeviceTypeID));
            }

            if (deviceIDs != null)
            {
                deviceArgs = deviceArgs.Where(device => deviceIDs.Contains(device.DeviceID));
            }

            var numDevices = deviceArgs.Count();

            if (countDevices != Int32.MaxValue && countDevices < numDevices)
            {
                numDevices = countDevices;
            }

            return numDevices;
        }

        /// <summary>
        /// Returns the view rows to list. countDevices of zero or less gives an empty result,
        /// Int32.MaxValue means no cap, and any other value keeps that many devices with the lowest
        /// IDs, e.g. 50 keeps the first fifty IDs in ascending order.
        /// </summary>
        private static IQueryable<v_DeviceInfo> ListDeviceInfoEntities(ZenveVikEntities context, int countDevices, IEnumerable<int> deviceIDs, IEnumerable<int> deviceTypeIDs)
        {
            if (countDevices <= 0)
                return new List<v_DeviceInfo>().AsQueryable();

            var devices = context.v_DeviceInfo as IQueryable<v_DeviceInfo>;

            if (deviceIDs != null)
            {
                // deviceIDs is an in-memory sequence, so this is Enumerable.Join: it reads the
                // view rows and matches them in memory, and AsQueryable only wraps the result, so
                // later sorting and paging run in memory too.
                devices = deviceIDs.Join(devices, deviceID => deviceID, device => device.ID, (deviceID, device) => device).AsQueryable();
            }

            if (deviceTypeIDs != null)
            {
                // Joins on DeviceTypeID the same way; if the ID join ran, this works on its
                // in-memory result.
                devices = deviceTypeIDs.Join(devices, deviceTypeID => deviceTypeID, device => device.DeviceTypeID, (deviceTypeID, device) => device).AsQueryable();
            }

            if (countDevices == Int32.MaxValue)
            {
                return devices;
            }

            // Sorting by ID before Take makes the cap select the same devices on every call
            // instead of depending on source order.
            return devices.OrderBy(x => x.ID).Take(countDevices);
        }

        /// <summary>
        /// Converts without permission data; the work is parallel and unordered, so the result
        /// order may differ from the input.
        /// </summary>
        private ICollection<DeviceInfo> CreateDeviceInfos(IEnumerable<v_DeviceInfo> devices)
        {
            return devices.AsParallel().Select(x => new DeviceInfo
            {
                ID = x.ID,
                Name = x.Name,
                MacAddress = x.MacAddress,
                SMBiosGuid = x.SMBiosGuid,
                CreationTime = x.CreationTime,
                DeviceVariableAssignments = CreateDeviceVariableAssignments(x.DeviceVariableAssignmentInfos),
                DeviceTypeID = x.DeviceTypeID,
                DeviceTypeName = x.DeviceTypeName,
                DeviceState = (DeviceState)x.DeviceState,
                DeviceLastState = (DeviceState)x.DeviceLastState,
                StagingState = stagingManager.CreateStagingSummaryState(x.StagingStateErrorClass, x.StagingState),
                SoftwareState = softwareManager.CreateSoftwareSummaryState(x.DeviceSoftwareDeploymentSummaryState, x.DeviceSoftwareAssignmentSummaryState),
                WindowsUpdateSummaryState = windowsUpdateManager.CreateWindowsUpdateSummaryState(x.WindowsUpdateStateComplianceValueGlobal, x.WindowsUpdateStateComplianceValueCompany, x.WindowsUpdateStateRefreshTime),
                ProfileIDs = new List<int>()
            }).ToList();
        }

        /// <summary>
        /// ToList runs the query first, so conversion and collaborator calls work in memory, and
        /// AsOrdered keeps the sort applied earlier. ProfileIDs comes from the first access item
        /// for the device; in ListDeviceInfos every device ID stems from these items.
        /// </summary>
        private IList<DeviceInfo> CreateDeviceInfos(IEnumerable<v_DeviceInfo> devices, ZenveVikEntities context, ICollection<ProfileDeviceAccessItem> deviceAccessItems)
        {
            return devices.ToList().AsParallel().AsOrdered().Select(x => new DeviceInfo
            {
                ID = x.ID,
                Name = x.Name,
                MacAddress = x.MacAddress,
                SMBiosGuid = x.SMBiosGuid,
                CreationTime = x.CreationTime,
                DeviceVariableAssignments = CreateDeviceVariableAssignments(x.DeviceVariableAssignmentInfos),
                DeviceTypeID = x.DeviceTypeID,
                DeviceTypeName = x.DeviceTypeName,
                DeviceState = (DeviceState)x.DeviceState,
                DeviceLastState = (DeviceState)x.DeviceLastState,
                StagingState = stagingManager.CreateStagingSummaryState(x.StagingStateErrorClass, x.StagingState),
                SoftwareState = softwareManager.CreateSoftwareSummaryState(x.DeviceSoftwareDeploymentSummaryState, x.DeviceSoftwareAssignmentSummaryState),
                WindowsUpdateSummaryState = windowsUpdateManager.CreateWindowsUpdateSummaryState(x.WindowsUpdateStateComplianceValueGlobal, x.WindowsUpdateStateComplianceValueCompany, x.WindowsUpdateStateRefreshTime),
                ProfileIDs = deviceAccessItems.FirstOrDefault(item => item.DeviceID == x.ID).ProfileIDs
            }).ToList();
        }

        /// <summary>
        /// Fills defaults on the given object, not a copy: null becomes a new request, a missing or
        /// empty sort becomes Name ascending, and null FieldFilters becomes an empty list.
        /// SearchFilter is left as it is, so callers still check it for null.
        /// </summary>
        private DataRequest PrepareDataRequest(DataRequest dataRequest)
        {
            if (dataRequest == null)
            {
                dataRequest = new DataRequest();
            }

            if (dataRequest.SortOrder == null || dataRequest.SortOrder.Count == 0)
            {
                dataRequest.SortOrder = new List<OrderDefinition<string>>
                {
                    new OrderDefinition<string>
                    {
                        PropertyName = DeviceFilterProperty.Name.ToString(),
                        SortOrder = SortOrder.Ascending
                    }
                };
            }

            if (dataRequest.FieldFilters == null)
            {
                dataRequest.FieldFilters = new List<FilterSet>();
            }
            
            return dataRequest;
        }
        
        #endregion

        #region Private members

        /// <summary>
        /// A single logger for the class, also used by the static parsing method.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string databaseConnection;

        /// <summary>
        /// Device limit for the permission-based list, passed to both ListDeviceInfoEntities and
        /// GetAuthorizedDeviceCount so the list and its count agree.
        /// </summary>
        private readonly int numDevices;
        private readonly IPermissionManagerInternal permissionManager;
        private readonly IDeviceTypeInfoReader deviceTypeInfoReader;
        private readonly IWindowsUpdateManagerInternal windowsUpdateManager;
        private readonly IStagingManagerInternal stagingManager;
        private readonly ISoftwareManagerInternal softwareManager;
        private readonly IUserInfoReader userInfoReader;
        #endregion
    }
}
