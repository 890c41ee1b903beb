/*
 * Fixed snapshot of a device's state: the previous state, the current state, and an error type
 * with its argument. It is built from the service object by mapping three enums through
 * EnumConverter.
 */
using System.Web;
using ModelDevices = Velvenor.ZenveVik.Management.Common.Devices;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceStateInfo
    {
        /// <summary>
        /// The parameter order differs from the property order: errorArgument comes before
        /// errorType.
        /// </summary>
        public DeviceStateInfo(int id, DeviceState lastState, DeviceState state, string errorArgument, DeviceStateMessageType errorType)
        {
            this.ID = id;
            this.LastState = lastState;
            this.State = state;
            this.ErrorArgument = errorArgument;
            this.ErrorType = errorType;
        }

        public int ID { get; private set; }

        public DeviceState LastState { get; private set; }

        public DeviceState State { get; private set; }

        public DeviceStateMessageType ErrorType { get; private set; }

        public string ErrorArgument { get; private set; }
        
        /// <summary>
        /// LastState, State and ErrorType each pass through EnumConverter. ID and ErrorArgument are
        /// copied unchanged.
        /// </summary>
        public static DeviceStateInfo ConvertFromServiceObject(ModelDevices.DeviceStateInfo stateInfo)
        {
            var convertedInfo = new DeviceStateInfo(stateInfo.ID,
                EnumConverter.ConvertToWebpageEnum(stateInfo.LastState),
                EnumConverter.ConvertToWebpageEnum(stateInfo.State),
                stateInfo.ErrorArgument, EnumConverter.ConvertToWebpageEnum(stateInfo.ErrorType));
            return convertedInfo;
        }
    }
}
