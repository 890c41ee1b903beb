/*
 * Web model of a device's last Windows update scan: scan time, scan state with its localized
 * description, status message, agent version and scan package details. ConvertFromServiceObject
 * never returns null. With no service object it returns a default instance whose state is Unknown.
 */
using System;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	public class WindowsUpdateScanData
	{
		/// <summary>
		/// Unknown is set here so that the empty instance returned for null input still shows a
		/// defined state. LastScanTime stays at DateTime.MinValue and the nullable fields stay
		/// null.
		/// </summary>
		public WindowsUpdateScanData()
		{
			LastScanState = WindowsUpdateScanState.Unknown;
		}

		[LocalizedDisplayName("LAST_SCAN_TIME", NameResourceType = typeof(NameStrings))]
		public DateTime LastScanTime { get; set; }

		[LocalizedDisplayName("LAST_SCAN_STATE", NameResourceType = typeof(NameStrings))]
		public WindowsUpdateScanState LastScanState { get; set; }
		[LocalizedDisplayName("LAST_SCAN_STATE", NameResourceType = typeof(NameStrings))]
		public string LastScanStateDescription
		{
			get { return LastScanState.ToDescription(); }
		}
		public int? LastStatusMessageID { get; set; }
		[LocalizedDisplayName("STATUS_MESSAGE", NameResourceType = typeof(NameStrings))]
		public string LastStatusMessageName { get; set; }

		[LocalizedDisplayName("LAST_WUA_VERSION", NameResourceType = typeof(NameStrings))]
		public string LastWuaVersion { get; set; }

		public string LastScanPackageLocation { get; set; }

		public int? LastScanPackageVersion { get; set; }

		public static WindowsUpdateScanData ConvertFromServiceObject(Common.WindowsUpdates.WindowsUpdateScanData serviceObj)
		{
			// A missing scan record is a normal case here, so it produces an empty model instead
			// of an exception.
			if (serviceObj == null)
			{
				return new WindowsUpdateScanData();
			}
			return new WindowsUpdateScanData
			{
				LastScanTime = serviceObj.LastScanTime,
				LastScanState = EnumConverter.ConvertToWebpageEnum(serviceObj.LastScanState),
				LastStatusMessageID = serviceObj.LastStatusMessageID,
				LastStatusMessageName = serviceObj.LastStatusMessageName,
				LastWuaVersion = serviceObj.LastWuaVersion,
				LastScanPackageLocation = serviceObj.LastScanPackageLocation,
				LastScanPackageVersion = serviceObj.LastScanPackageVersion
			};
		}
	}
}
