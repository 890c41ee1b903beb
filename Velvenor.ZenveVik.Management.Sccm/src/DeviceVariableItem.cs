namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// One device variable (SMS_MachineVariable) of a device: name and value.
    /// </summary>
    public class DeviceVariableItem
    {
        public DeviceVariableItem()
        {

        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
