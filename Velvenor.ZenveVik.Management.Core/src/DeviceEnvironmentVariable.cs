namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// One name and value that a device command line can reference as %Name%.
    /// </summary>
    public class DeviceEnvironmentVariable
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
