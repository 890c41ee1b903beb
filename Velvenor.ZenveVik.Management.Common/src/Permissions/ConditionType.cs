using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// Kind of a device group condition, stored by its number in Condition.Type; the values match the web console's ConditionType.
    /// </summary>
    [DataContract]
    public enum ConditionType
    {
        [EnumMember]
        DeviceVariableCondition = 4,
        [EnumMember]
        DeviceNameCondition = 5,
        [EnumMember]
        DeviceTypeNameCondition = 6
    }
}
