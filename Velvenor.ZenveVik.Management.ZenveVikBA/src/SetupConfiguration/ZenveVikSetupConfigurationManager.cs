using System.IO;
using System.Xml.Serialization;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.SetupConfiguration
{
    /// <summary>
    /// Reads the setup configuration file; a file that is no valid configuration throws.
    /// </summary>
    public static class ZenveVikSetupConfigurationManager
    {
        public static ZenveVikSetupConfiguration LoadConfiguration(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (ZenveVikSetupConfiguration)new XmlSerializer(typeof(ZenveVikSetupConfiguration)).Deserialize(stream);
            }
        }
    }
}
