namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// Values of the connected site (from the SMS Provider connection) and of its site database
    /// (from the SQL connection).
    /// </summary>
    public class SccmMetaData
    {
        public SccmMetaData()
        {

        }

        public string ProviderLocation { get; set; }

        public string ProviderMachineName { get; set; }

        public string Connection { get; set; }

        public string ConnectedSiteCode { get; set; }

        public string ServerName { get; set; }

        public string SiteName { get; set; }

        public string ConnectedServerVersion { get; set; }

        public string BuildNumber { get; set; }

        public string SqlDataSource { get; set; }

        public string SqlDatabase { get; set; }

        public string SqlServerVersion { get; set; }

        public bool SqlConnectionStringIntegratedSecurityEnabled { get; set; }
    }
}
