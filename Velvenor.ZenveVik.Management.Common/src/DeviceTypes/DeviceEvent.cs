/*
 * Describes a device type's command bound to a trigger, with value equality over all four fields
 * and a field-by-field Clone. Under data annotation validation, Command must be present and at
 * most 4000 characters, with messages from ValidationStrings.
 */
using Velvenor.ZenveVik.Management.Lang.Resources;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    /// <summary>
    /// A command of a device type that the server runs when the trigger is reached.
    /// </summary>
    [DataContract]
    public class DeviceEvent : ICloneable
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public DeviceEventTrigger Trigger { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string Command { get; set; }

        [DataMember]
        public int DeviceTypeID { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }

            DeviceEvent temp = obj as DeviceEvent;

            if (temp == null) { return false; }

            // string.Compare here is culture-sensitive and case-sensitive; two null commands
            // compare as equal.
            return temp.ID == ID
                && temp.Trigger == Trigger
                && (string.Compare(temp.Command, Command) == 0)
                && temp.DeviceTypeID == DeviceTypeID;
        }

        public override int GetHashCode()
        {
            // A null or empty Command adds 0, so the hash never dereferences a null string.
            return ID.GetHashCode()
                ^ Trigger.GetHashCode()
                ^ (!string.IsNullOrEmpty(Command) ? Command.GetHashCode() : 0)
                ^ DeviceTypeID.GetHashCode();
        }

        public object Clone()
        {
            // Command is an immutable string and the other fields are values, so the copy shares
            // nothing that can change.
            return new DeviceEvent
            {
                ID = this.ID,
                Trigger = this.Trigger,
                Command = this.Command,
                DeviceTypeID = this.DeviceTypeID
            };
        }
    }
}
