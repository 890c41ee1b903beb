/*
 * Builds the device grid's row from the server's device summary. It copies the identifiers, maps
 * each state enum through EnumConverter, and flattens the optional update compliance data into a
 * state and a numeric value. It also asks PermissionManager whether the current user may install
 * or uninstall software on the device. Through IResource, the row identifies itself as a Device
 * resource.
 */
using System;
using System.Security.Claims;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Grid row of a managed device with its sync, staging, software and update states, and
    /// whether the signed-in user may assign software to it. The column names are the ones the
    /// device grid filters and sorts by (see DeviceManager's property transformations).
    /// </summary>
    public class DeviceInfo : IResource
    {
        public DeviceInfo()
        {
        }

        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        [LocalizedDisplayName("DEVICE_NAME", NameResourceType = typeof(NameStrings))]
        public string Name { get; set; }

        [LocalizedDisplayName("MAC_ADDRESS", NameResourceType = typeof(NameStrings))]
        public string MacAddress { get; set; }

        [LocalizedDisplayName("SMBIOS_GUID", NameResourceType = typeof(NameStrings))]
        public Guid? SmBiosGuid { get; set; }

        [LocalizedDisplayName("CREATION_TIME", NameResourceType = typeof(NameStrings))]
        public DateTime CreationTime { get; set; }

        public int DeviceTypeID { get; set; }

        [LocalizedDisplayName("DEVICE_TYPE", NameResourceType = typeof(NameStrings))]
        public string DeviceTypeName { get; set; }

        [LocalizedDisplayName("DEVICE_STATE", NameResourceType = typeof(NameStrings))]
        public DeviceState DeviceState { get; set; }

        [LocalizedDisplayName("DEVICE_LAST_STATE", NameResourceType = typeof(NameStrings))]
        public DeviceState DeviceLastState { get; set; }

        [LocalizedDisplayName("STAGING_STATE", NameResourceType = typeof(NameStrings))]
        public StagingState StagingState { get; set; }

        [LocalizedDisplayName("SOFTWARE_STATE", NameResourceType = typeof(NameStrings))]
        public SoftwareState SoftwareState { get; set; }

        /// <summary>
        /// Only CompanyComplianceState is filled on this object. The numeric compliance value is
        /// kept in its own property below.
        /// </summary>
        [LocalizedDisplayName("WINDOWS_UPDATE_STATE", NameResourceType = typeof(NameStrings))]
        public WindowsUpdateStateInfo WindowsUpdateStateInfo { get; set; }

        [LocalizedDisplayName("WINDOWS_UPDATE_COMPANY_COMPLIANCE", NameResourceType = typeof(NameStrings))]
        public int WindowsUpdateCompanyComplianceValue { get; set; }

        /// <summary>
        /// This is set once in ConvertFromServiceObject, from a permission check against the
        /// device's profile IDs.
        /// </summary>
        public PageActionState InstallSoftwareActionState { get; set; }

        public PageActionState UninstallSoftwareActionState { get; set; }

        /// <summary>
        /// Gives the row's identity as a Device resource with its ID and Name.
        /// </summary>
        public ResourceInfo GetResourceInfo()
        {
            return new ResourceInfo(ResourceType.Device, this.ID, this.Name);
        }

        /// <summary>
        /// Software may be assigned only through a profile that both grants the right and covers
        /// the device. A device without update data reads as compliance None with value 0.
        /// </summary>
        public static DeviceInfo ConvertFromServiceObject(Common.Devices.DeviceInfo serviceDeviceInfo)
        {
            // Two levels can be null here: the summary state and the compliance data inside it.
            // The conditional keeps either case from throwing and leaves complianceData null.
            var complianceData = serviceDeviceInfo.WindowsUpdateSummaryState == null
                ? null
                : serviceDeviceInfo.WindowsUpdateSummaryState.WindowsUpdateComplianceData;

            return new DeviceInfo
            {
                ID = serviceDeviceInfo.ID,
                Name = serviceDeviceInfo.Name,
                MacAddress = serviceDeviceInfo.MacAddress,
                SmBiosGuid = serviceDeviceInfo.SMBiosGuid,
                CreationTime = serviceDeviceInfo.CreationTime,
                DeviceTypeID = serviceDeviceInfo.DeviceTypeID,
                DeviceTypeName = serviceDeviceInfo.DeviceTypeName,
                DeviceState = EnumConverter.ConvertToWebpageEnum(serviceDeviceInfo.DeviceState),
                DeviceLastState = EnumConverter.ConvertToWebpageEnum(serviceDeviceInfo.DeviceLastState),
                StagingState = EnumConverter.ConvertToWebpageEnum(serviceDeviceInfo.StagingState),
                SoftwareState = EnumConverter.ConvertToWebpageEnum(serviceDeviceInfo.SoftwareState),
                WindowsUpdateStateInfo = new WindowsUpdateStateInfo
                {
                    CompanyComplianceState = complianceData == null
                        ? ComplianceState.None
                        : EnumConverter.ConvertToWebpageEnum(complianceData.ComplianceStateCompany)
                },
                WindowsUpdateCompanyComplianceValue = complianceData == null ? 0 : complianceData.ComplianceValueCompany,
                InstallSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_InstallSoftware", serviceDeviceInfo.ProfileIDs)
                    ? PageActionState.Enabled : PageActionState.Disabled,
                UninstallSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_UninstallSoftware", serviceDeviceInfo.ProfileIDs)
                    ? PageActionState.Enabled : PageActionState.Disabled
            };
        }
    }
}
