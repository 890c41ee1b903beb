using System;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// The value a device holds for one variable of its device type.
    /// </summary>
    [DataContract]
    public class DeviceVariableAssignment : ICloneable
    {
        public DeviceVariableAssignment(int id, AbstractDeviceVariable deviceVariable, string value)
        {
            ID = id;
            DeviceVariable = deviceVariable;
            Value = value;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public AbstractDeviceVariable DeviceVariable { get; set; }

        [DataMember]
        public string Value { get; set; }

        /// <summary>
        /// Checks a value against the rules of the assigned variable; valueFormed receives the
        /// value as it is to be stored.
        /// </summary>
        public bool ValidateValue(string value, out string valueFormed)
        {
            return DeviceVariable.ValidateStringValue(value, out valueFormed);
        }

        public override bool Equals(object obj)
        {
            DeviceVariableAssignment temp = obj as DeviceVariableAssignment;

            if (temp == null) { return false; }

            return temp.ID == ID
                && Object.Equals(temp.DeviceVariable, DeviceVariable)
                && string.Compare(temp.Value, Value) == 0;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode()
                ^ (DeviceVariable != null ? DeviceVariable.GetHashCode() : 0)
                ^ (!string.IsNullOrEmpty(Value) ? Value.GetHashCode() : 0);
        }

        public object Clone()
        {
            return new DeviceVariableAssignment(ID, DeviceVariable != null ? (AbstractDeviceVariable)DeviceVariable.Clone() : null, Value);
        }
    }
}
