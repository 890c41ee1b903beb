/*
 * Pairs a DeviceStateMessageType with a string argument, both fixed at construction. The argument
 * is not checked and may be null.
 */
using Velvenor.ZenveVik.Management.Common.Devices;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceStateMessage
    {
        public DeviceStateMessage(DeviceStateMessageType type, string argument)
        {
            this.MessageType = type;
            this.Argument = argument;
        }

        public DeviceStateMessageType MessageType { get; private set; }
        public string Argument { get; private set; }
    }
}
