/*
 * Describes a device action as a serializable data contract made up of a name, a command, an
 * execution context, a type, an optional timeout, a group and a device type. Attribute validation
 * makes Name and Command required and caps the string lengths. Validate adds the cross-field rule
 * that the attributes cannot express. Equals, GetHashCode and Clone all cover the same eight
 * properties, so a property added here must be added to all three.
 */
using Velvenor.ZenveVik.Management.Lang.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceActions
{
    [DataContract]
    public class DeviceAction : IValidatableObject
    {
        [DataMember]
        public int ID { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string Name { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string Command { get; set; }

        [DataMember]
        public DeviceActionContext Context { get; set; }

        [DataMember]
        public DeviceActionType Type { get; set; }

        [DataMember]
        public TimeSpan? Timeout { get; set; }

        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string GroupName { get; set; }

        [DataMember]
        public int? DeviceTypeID { get; set; }

        /// <summary>
        /// Returns an empty list when the action passes, so callers can treat an empty result as
        /// valid. Only a Server context is checked: Context Server with Timeout null gives exactly
        /// one error, and every other context gives none whatever the Timeout.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> result = new List<ValidationResult>();
            if (Context == DeviceActionContext.Server)
            {
                if (Timeout == null)
                {
                    result.Add(new ValidationResult("Timeout can not be null if Context = Server"));
                }
            }

            return result;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }

            DeviceAction temp = obj as DeviceAction;

            if (temp == null) { return false; }

            // Strings go through string.Compare, where two nulls compare equal but null sorts
            // before any string, so a null Name and an empty Name make the actions unequal.
            if (
                   temp.ID == ID
                && (string.Compare(temp.Name, Name) == 0)
                && (string.Compare(temp.Command, Command) == 0)
                && (temp.Context == Context)
                && (temp.Type == Type)
                && (temp.Timeout.Equals(Timeout))
                && (string.Compare(temp.GroupName, GroupName) == 0)
                && (temp.DeviceTypeID == DeviceTypeID)                

                )
            {
                    return true;     
                
            }

            return false;   
        }

        public override int GetHashCode()
        {
            // The properties are combined with XOR. A null or empty string, a missing Timeout and
            // a null DeviceTypeID each contribute 0, so those cases hash the same.
            return
                ID.GetHashCode()
                ^ (!string.IsNullOrEmpty(Name) ? Name.GetHashCode() : 0)
                ^ (!string.IsNullOrEmpty(Command) ? Command.GetHashCode() : 0)
                ^ Context.GetHashCode()
                ^ Type.GetHashCode()
                ^ (Timeout.HasValue ? Timeout.GetHashCode() : 0)
                ^ (!string.IsNullOrEmpty(GroupName) ? GroupName.GetHashCode() : 0)
                ^ DeviceTypeID.GetHashCode()

                ;

        }

        /// <summary>
        /// Copies the properties one by one. Each of them is a value type, an enum, a nullable or
        /// an immutable string, so the copy shares no mutable state with this instance. It returns
        /// object, so callers must cast.
        /// </summary>
        public object Clone()
        {
            return new DeviceAction
            {
                ID = this.ID,
                Name = this.Name,
                Command = this.Command,
                Context = this.Context,
                Type = this.Type,
                Timeout = this.Timeout,
                GroupName = this.GroupName,
                DeviceTypeID = this.DeviceTypeID
            };
        }
    }
}
