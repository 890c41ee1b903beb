using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// The name of a device's type matches the pattern.
    /// </summary>
    [DataContract]
    public class DeviceTypeNameCondition : AbstractCondition
    {
        public DeviceTypeNameCondition()
            : base(ConditionType.DeviceTypeNameCondition)
        {
        }
    }
}
