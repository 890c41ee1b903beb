namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Plain settings holder with no defaults; every value stays null until set.
    /// </summary>
    public class AppConfig
    {
        public AppConfig()
        {
        }

        public string LicenseKey { get; set; }

        public string DBConnectionString { get; set; }

        public string CMWmiHostName { get; set; }

        public string CMWmiUserName { get; set; }

        public string CMWmiPassword { get; set; }

        public string CMConnectionString { get; set; }

        public string ImportManagerWorkDir { get; set; }

        public string ScriptDir { get; set; }
    }
}
