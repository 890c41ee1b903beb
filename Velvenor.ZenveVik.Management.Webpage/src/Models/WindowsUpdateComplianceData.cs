/*
 * Web model of Windows update compliance at global and company scope. It is built from the service
 * object by mapping the two compliance states to webpage enums and copying the numeric values and
 * the refresh time unchanged.
 */
using System;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	public class WindowsUpdateComplianceData
	{
		public ComplianceState ComplianceStateGlobal { get; set; }

		public ComplianceState ComplianceStateCompany { get; set; }

		[LocalizedDisplayName("COMPLIANCE_VALUE_GLOBAL", NameResourceType = typeof(NameStrings))]
		public int ComplianceValueGlobal { get; set; }

		[LocalizedDisplayName("COMPLIANCE_VALUE_COMPANY", NameResourceType = typeof(NameStrings))]
		public int ComplianceValueCompany { get; set; }

		[LocalizedDisplayName("REFRESH_TIME", NameResourceType = typeof(NameStrings))]
		public DateTime RefreshTime { get; set; }


		public static WindowsUpdateComplianceData ConvertFromServiceObject(Common.WindowsUpdates.WindowsUpdateComplianceData serviceObj)
		{
			// A missing service object is treated as an error and throws ArgumentNullException.
			// The scan data model returns an empty instance in the same case instead.
			if (serviceObj == null)
			{
				throw new ArgumentNullException("The Service Object \"Common.WindowsUpdateComplianceData serviceObj\" can not be null");
			}
			return new WindowsUpdateComplianceData
			{
				ComplianceStateGlobal = EnumConverter.ConvertToWebpageEnum(serviceObj.ComplianceStateGlobal),
				ComplianceStateCompany = EnumConverter.ConvertToWebpageEnum(serviceObj.ComplianceStateCompany),
				ComplianceValueGlobal = serviceObj.ComplianceValueGlobal,
				ComplianceValueCompany = serviceObj.ComplianceValueCompany,
				RefreshTime = serviceObj.RefreshTime
			};
		}
	}
}
