using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceActions
{
    /// <summary>
    /// BuiltIn actions come with the product, Default ones are defined by the user.
    /// </summary>
    [DataContract]
    public enum DeviceActionType
    {
        [EnumMember]
        BuiltIn = 1,
        [EnumMember]
        Default = 2
    }
}
