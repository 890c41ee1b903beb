/*
 * Fills the Windows update manager hooks without doing any compliance analysis. Start and Stop do
 * nothing. Compliance info counts devices only under the total bucket, and compliance data always
 * reports NoData.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using log4net;
    using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
    using Velvenor.ZenveVik.Management.DataAccess;
    using Velvenor.ZenveVik.Management.Sccm;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class FreeWindowsUpdateManager : WindowsUpdateManager
    {
        public FreeWindowsUpdateManager(string dbConnection, WindowsUpdateManagerConfig windowsUpdateManagerConfig, ISccmProxy sccmProxy):
            base(dbConnection, windowsUpdateManagerConfig, sccmProxy)
        { 
        }

        protected override void Start()
        {
        }

        protected override void Stop()
        {
        }

        protected override WindowsUpdateComplianceInfo DoGetWindowsUpdateComplianceInfo(IEnumerable<DataAccess.WindowsUpdateState> windowsUpdateStates)
        {
            // Count() runs once up front, so the device total is fixed. The Select sequences below
            // are lazy and build new item objects each time they are enumerated.
            int numDevices = windowsUpdateStates.Count();
            // Both lists get one item per RangeValue member, and only TotalNumber gets the device
            // count; the others get 0. With 120 states, TotalNumber shows 120 and every other
            // range shows 0.
            var rangeValues = (RangeValue[])Enum.GetValues(typeof(RangeValue));
            return new WindowsUpdateComplianceInfo()
            {
                GlobalComplianceItems = rangeValues.Select(x => new WindowsUpdateComplianceItem()
                {
                    RangeValue = x,
                    NumDevices = (x == RangeValue.TotalNumber? numDevices: 0)
                }),
                CompanyComplianceItems = rangeValues.Select(x => new WindowsUpdateComplianceItem()
                {
                    RangeValue = x,
                    NumDevices = (x == RangeValue.TotalNumber ? numDevices : 0)
                })
            };
        }

        protected override WindowsUpdateComplianceData DoGetWindowsUpdateComplianceData(int complianceValueGlobal, int complianceValueCompany, DateTime refreshTime)
        {
            // All three arguments are ignored. The result is NoData for both scopes, zero for both
            // values, and DateTime.MinValue as the refresh time.
            return new WindowsUpdateComplianceData()
            {
                ComplianceStateGlobal = WindowsUpdateComplianceState.NoData,
                ComplianceStateCompany = WindowsUpdateComplianceState.NoData,
                ComplianceValueGlobal = 0,
                ComplianceValueCompany = 0,
                RefreshTime = DateTime.MinValue
            };
        }
    }
}
