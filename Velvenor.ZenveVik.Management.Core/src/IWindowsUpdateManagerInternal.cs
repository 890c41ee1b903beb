/*
 * Declares the Windows update manager's internal contract: a disposable component with a settable
 * Enabled flag. It adds and deletes per-device state inside a caller's ZenveVikEntities context,
 * and answers compliance, summary, scan and update-data queries, mostly by device ID.
 */
using System;
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IWindowsUpdateManagerInternal : IDisposable
  {
    bool Enabled { get; set; }

    void AddStateForNewDevice(int deviceID, ZenveVikEntities context);

    void DeleteState(int deviceID, ZenveVikEntities context);

    WindowsUpdateComplianceInfo GetWindowsUpdateComplianceInfo(IEnumerable<ProfileDeviceAccessItem> accessItems);

    /// <summary>
    /// Builds a summary from two int compliance values and a refresh time that the caller supplies,
    /// whereas GetWindowsUpdateSummaryState takes only a device ID.
    /// </summary>
    WindowsUpdateSummaryState CreateWindowsUpdateSummaryState(int complianceValueGlobal, int complianceValueCompany, DateTime refreshTime);

    WindowsUpdateSummaryState GetWindowsUpdateSummaryState(int deviceID);

    WindowsUpdateComplianceData GetWindowsUpdateComplianceData(int deviceID);

    WindowsUpdateScanData GetWindowsUpdateScanData(int deviceID);

    ICollection<WindowsUpdateData> ListWindowsUpdateDataItems(int deviceID, WindowsUpdateDataFilter filter);
  }
}
