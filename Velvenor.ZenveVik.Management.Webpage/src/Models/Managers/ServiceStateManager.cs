using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using Velvenor.ZenveVik.Management.Lang;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    /// <summary>
    /// Builds dashboard data: server and licence state, device counts per type, and
    /// update-compliance pie slices.
    /// </summary>
    public static class ServiceStateManager
    {
        public static ServiceVersionInfo GetVersionInfo(IZenveVikServer zenveVikServer)
        {
            return ServiceVersionInfo.ConvertFromServiceObject(zenveVikServer.RuntimeManager.GetVersionInfo());
        }

        public static LicenseInfo GetLicenseInfo(IZenveVikServer zenveVikServer)
        {
            return LicenseInfo.ConvertFromServiceObject(zenveVikServer.LicenseManager.GetLicenseInfo());
        }

        public static ServerState GetServerState(IZenveVikServer zenveVikServer)
        {
            // Two server calls are made: one for the state snapshot and one for the service
            // version.
            var sServerState = zenveVikServer.GetServerState();

            var serviceVersionInfo = GetVersionInfo(zenveVikServer);

            return new ServerState
            {
                WebApplicationVersion =
                    Assembly.GetExecutingAssembly().GetName().Version.ToString(4),
                ServiceVersion = serviceVersionInfo.Version.ToString(4),
                LicenseInfo = LicenseInfo.ConvertFromServiceObject(sServerState.LicenseInfo),
                SccmServerName = sServerState.SccmServerName,
                SccmSiteName = sServerState.SccmSiteName,
                SccmSiteCode = sServerState.SccmSiteCode,
                SqlServerName = sServerState.SqlServerName,
                SqlDatabaseName = sServerState.SqlDatabaseName,
                NumberOfDevices = sServerState.TotalDeviceCount,
                NumberOfManagedDevices = sServerState.NumberOfManagedDevices,
                NumberOfDevicesNotSync = sServerState.NumberOfDevicesNotSync,
                NumberOfDevicesWithStagingErrors =
                    sServerState.NumberOfDevicesWithStagingErrors,
                NumberOfDevicesWithApplicationErrors =
                    sServerState.NumberOfDevicesWithApplicationErrors,
                NumberOfDevicesWithStagingInProgress =
                    sServerState.NumberOfDevicesWithStagingInProgress,
                NumberOfUsers = sServerState.TotalUserCount,
                NumberOfManagedUsers = sServerState.NumberOfManagedUsers
            };
        }

        public static IEnumerable<PieChartItem> GetDeviceTypeData(IZenveVikServer zenveVikServer)
        {
            var result = new List<PieChartItem>();

            var deviceTypes = zenveVikServer.DeviceTypeManager.GetDeviceTypeAnalysis();

            // Types with no devices are dropped, so the chart never shows zero-sized slices; if
            // every count is zero, the result is empty.
            foreach (var deviceType in deviceTypes.Where(x => x.DeviceCount > 0))
            {
                var item = new PieChartItem
                {
                    Label = deviceType.DeviceTypeName,
                    Value = deviceType.DeviceCount
                };

                result.Add(item);
            }

            return result;
        }

        public static IEnumerable<PieChartItem> GetWindowsUpdateComplianceData(IZenveVikServer zenveVikServer)
        {
            var result = new List<PieChartItem>();

            var windowsUpdateComplianceInfo = zenveVikServer.WindowsUpdateManager.GetWindowsUpdateComplianceInfo();

            // numDevices > 0
            foreach (var complianceItem in windowsUpdateComplianceInfo.CompanyComplianceItems.Where(item => item.NumDevices > 0))
            {
                // The service range enum is mapped to the webpage enum first, because both the
                // label and the colour come from the webpage type.
                var rangeValue = EnumConverter.ConvertToWebpageEnum(complianceItem.RangeValue);
                var rangeValues = GetRangeTuple(rangeValue);

                var item = new PieChartItem
                {
                    Label = rangeValue.ToDescription(),
                    Value = complianceItem.NumDevices,
                    RangeFrom = rangeValues.Item1,
                    RangeTo = rangeValues.Item2,
                    Color = rangeValues.Item3
                };

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Maps a compliance range to inclusive percentage bounds and a chart colour, running from
        /// red at 0-9 to green at 90-100; the last band includes 100.
        /// </summary>
        private static System.Tuple<int, int, string> GetRangeTuple(RangeValue rangeValue)
        {
            switch (rangeValue)
            {
                case RangeValue.Range0_9:
                    return new System.Tuple<int, int, string>(0, 9, "#c83232");
                case RangeValue.Range10_19:
                    return new System.Tuple<int, int, string>(10, 19, "#d45b44");
                case RangeValue.Range20_29:
                    return new System.Tuple<int, int, string>(20, 29, "#e08456");
                case RangeValue.Range30_39:
                    return new System.Tuple<int, int, string>(30, 39, "#ecad68");
                case RangeValue.Range40_49:
                    return new System.Tuple<int, int, string>(40, 49, "#f8d67a");
                case RangeValue.Range50_59:
                    return new System.Tuple<int, int, string>(50, 59, "#e9e87b");
                case RangeValue.Range60_69:
                    return new System.Tuple<int, int, string>(60, 69, "#bbe069");
                case RangeValue.Range70_79:
                    return new System.Tuple<int, int, string>(70, 79, "#8ed857");
                case RangeValue.Range80_89:
                    return new System.Tuple<int, int, string>(80, 89, "#60d045");
                case RangeValue.Range90_100:
                    return new System.Tuple<int, int, string>(90, 100, "#32c832");
                default:
                    // Any unmapped range covers the full 0-100 span and is drawn in grey.
                    return new System.Tuple<int, int, string>(0, 100, "#cfcfcf");
            }
        }
    }
}
