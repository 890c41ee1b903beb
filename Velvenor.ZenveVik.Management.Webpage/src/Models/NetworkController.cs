namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// One network adapter of an available device, offered as MAC address to choose from.
    /// </summary>
    public class NetworkController
    {
        public NetworkController(string displayName, string macAddress)
        {
            MacAddress = macAddress;
            // Without a name of its own the adapter shows its MAC address.
            DisplayName = displayName ?? macAddress;
        }

        public string DisplayName { get; private set; }

        public string MacAddress { get; private set; }
    }
}
