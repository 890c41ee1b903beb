using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// A device's name matches the pattern.
    /// </summary>
    [DataContract]
    public class DeviceNameCondition : AbstractCondition
    {
        public DeviceNameCondition()
            : base(ConditionType.DeviceNameCondition)
        {
        }
    }
}
