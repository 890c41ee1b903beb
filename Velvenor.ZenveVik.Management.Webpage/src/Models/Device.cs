/*
 * Carries a device between the server's device object and the create and edit forms.
 * ConvertFromServiceObject copies the scalar fields and passes each variable assignment and
 * primary user to that type's own converter. ToServiceObject walks the same path back. Both
 * directions turn a missing list into an empty one, so both the web model and the object sent to
 * the server always carry non-null lists. The attributes take form labels and validation messages
 * from the shared resource classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// A managed device as the create and edit pages show it: identifiers, device type, variable
    /// values and primary users.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// The lists start empty so a device posted without variables or users still converts.
        /// </summary>
        public Device()
        {
            DeviceVariableAssignments = new List<DeviceVariableAssignment>();
            PrimaryUsers = new List<UserInfo>();
        }

        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        /// <summary>
        /// Name is the only field with validation. It must be present and at most 255 characters
        /// long, and its messages come from the REQUIRED and MAX_LENGTH resources.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("DEVICE_NAME", NameResourceType = typeof(NameStrings))]
        public string Name { get; set; }

        [LocalizedDisplayName("MAC_ADDRESS", NameResourceType = typeof(NameStrings))]
        public string MacAddress { get; set; }

        /// <summary>
        /// This is nullable, so a device with no SMBIOS GUID converts both ways as null.
        /// </summary>
        [LocalizedDisplayName("SMBIOS_GUID", NameResourceType = typeof(NameStrings))]
        public Guid? SmBiosGuid { get; set; }

        [LocalizedDisplayName("DEVICE_TYPE", NameResourceType = typeof(NameStrings))]
        public int DeviceTypeID { get; set; }

        /// <summary>
        /// This is copied unchanged in both conversions and carries no validation attributes of its
        /// own.
        /// </summary>
        [LocalizedDisplayName("DEVICE_NAME_VALIDATION_PATTERN", NameResourceType = typeof(NameStrings))]
        public string DeviceNameValidationPattern { get; set; }

        [LocalizedDisplayName("DEVICE_VARIABLES", NameResourceType = typeof(NameStrings))]
        public List<DeviceVariableAssignment> DeviceVariableAssignments { get; set; }

        public List<UserInfo> PrimaryUsers { get; set; }

        /// <summary>
        /// serviceDevice must not be null, because its properties are read directly and only its
        /// two lists are checked. A null variable list, for example, becomes a new empty list,
        /// while a list of three assignments becomes three converted ones in the same order.
        /// </summary>
        public static Device ConvertFromServiceObject(Common.Devices.Device serviceDevice)
        {
            return new Device
            {
                ID = serviceDevice.ID,
                Name = serviceDevice.Name,
                MacAddress = serviceDevice.MacAddress,
                SmBiosGuid = serviceDevice.SMBiosGuid,
                DeviceTypeID = serviceDevice.DeviceTypeID,
                DeviceNameValidationPattern = serviceDevice.DeviceNameValidationPattern,
                DeviceVariableAssignments = serviceDevice.DeviceVariableAssignments == null
                    ? new List<DeviceVariableAssignment>()
                    : serviceDevice.DeviceVariableAssignments.Select(x => DeviceVariableAssignment.ConvertFromServiceObject(x)).ToList(),
                PrimaryUsers = serviceDevice.PrimaryUsers == null
                    ? new List<UserInfo>()
                    : serviceDevice.PrimaryUsers.Select(x => UserInfo.ConvertFromServiceObject(x)).ToList()
            };
        }

        /// <summary>
        /// A form posted without variables or users binds null lists, which go back empty.
        /// </summary>
        public Common.Devices.Device ToServiceObject()
        {
            return new Common.Devices.Device
            {
                ID = this.ID,
                Name = this.Name,
                MacAddress = this.MacAddress,
                SMBiosGuid = this.SmBiosGuid,
                DeviceTypeID = this.DeviceTypeID,
                DeviceNameValidationPattern = this.DeviceNameValidationPattern,
                DeviceVariableAssignments = (this.DeviceVariableAssignments ?? new List<DeviceVariableAssignment>())
                    .Select(x => x.ConvertToServiceObject()).ToList(),
                PrimaryUsers = (this.PrimaryUsers ?? new List<UserInfo>())
                    .Select(x => x.ToServiceObject()).ToList()
            };
        }
    }
}
