/*
 * Model of the service package. It takes its install folder and config file path from engine
 * string variables, then reads the installed service's config file. From that file it recovers
 * database connection details, app settings and endpoint ports, and it asks WMI for the account
 * the Windows service logs on as. Each piece is read in its own try block, so a missing piece only
 * logs an error and leaves that property as it was. GetSetupTasks and GetRollbackTasks turn the
 * chosen Action into the task entries shown during progress.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.EntityClient;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.ServiceModel.Configuration;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Configuration = System.Configuration.Configuration;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    public class ServicePackage : Package
    {
        /// <summary>
        /// Matched against the manifest's Package attribute by ZenveVikBundle to pick this model.
        /// </summary>
        public const string PACKAGE_ID = "zenveVikService";

        public const string ZENVEVIK_CONNECTION_STRING_NAME = "ZenveVikEntities";
        public const string CM_CONNECTION_STRING_NAME = "CMConnectionString";

        /// <summary>
        /// Names of engine string variables, as opposed to the appSettings keys below.
        /// </summary>
        public const string INSTALL_LOCATION_VARIABLE = "ZenveVikServiceInstallFolder";
        public const string CONFIG_FILE_LOCATION_VARIABLE = "ZenveVikServiceConfigFilePath";
        public const string SERVICE_USERNAME = "ZenveVikServiceUserName";
        public const string SERVICE_USER_PASSWORD = "ZenveVikServiceUserPassword";

        public const string ZENVEVIK_DB_DATASOURCE_VARIABLE = "ZenveVikServiceDbDatasource";
        public const string ZENVEVIK_DB_NAME_VARIABLE = "ZenveVikServiceDbName";

        public const string CM_DB_DATASOURCE_VARIABLE = "ZenveVikServiceCMDbDatasource";
        public const string CM_DB_NAME_VARIABLE = "ZenveVikServiceCMDbName";

        public const string LICENSE_KEY_VARIABLE = "ZenveVikServiceLicenseKey";
        public const string WMI_HOST_NAME_VARIABLE = "ZenveVikServiceCMWmiHostName";
        public const string WMI_USER_NAME_VARIABLE = "ZenveVikServiceCMWmiUserName";
        public const string WMI_PASSWORD_VARIABLE = "ZenveVikServiceCMWmiPassword";
        public const string SCRIPT_DIR_VARIABLE = "ZenveVikServiceScriptDir";
        public const string IMPORT_MANAGER_WORK_DIR_VARIABLE = "ZenveVikServiceImportManagerWorkDir";

        public const string METADATA_PORT_VARIABLE = "ZenveVikServiceMetaDataPort";
        public const string NETTCP_PORT_VARIABLE = "ZenveVikServiceNetTcpPort";
        public const string HTTP_PORT_VARIABLE = "ZenveVikServiceHttpPort";

        /// <summary>
        /// Keys looked up in the appSettings section of the service config file.
        /// </summary>
        public const string LICENSE_KEY_SETTING = "LicenseKey";
        public const string WMI_HOST_NAME_SETTING = "CMWmiHostName";
        public const string WMI_USER_NAME_SETTING = "CMWmiUserName";
        public const string WMI_PASSWORD_SETTING = "CMWmiPassword";
        public const string SCRIPT_DIR_SETTING = "ScriptDir";
        public const string IMPORT_MANAGER_WORK_DIR_SETTING = "ImportManagerWorkDir";

        public ServicePackage(XElement pkgData)
            : base(pkgData)
        {
        }

        public string CurrentConfigLocation { get; set; }

        public ConnectionStringSettings ZenveVikEntities { get; set; }

        public string ZenveVikDbServerName { get; set; }

        public string ZenveVikDbName { get; set; }

        public ConnectionStringSettings CmEntities { get; set; }

        public string CmDbServerName { get; set; }

        public string CmDbName { get; set; }

        public string SvcUserName { get; set; }

        public string SvcPassword { get; set; }

        public string LicenseKey { get; set; }
        public string CMWmiHostName { get; set; }
        public string CMWmiUserName { get; set; }
        public string CMWmiPassword { get; set; }
        public string ScriptDir { get; set; }
        public string ImportManagerWorkDir { get; set; }

        public string MetaDataPort { get; set; }

        public string NetTcpPort { get; set; }

        public string HttpPort { get; set; }

        /// <summary>
        /// Chooses "Update" rather than "Create" as the verb of the database task; the default
        /// false gives "Create".
        /// </summary>
        public bool DbTaskIsUpdate { get; set; }

        public override void GetVariableValues(Engine engine)
        {
            // An explicit engine variable wins. The Program Files fallback is used only when that
            // variable leaves the folder null or empty.
            if (engine.StringVariables.Contains(INSTALL_LOCATION_VARIABLE))
                InstallFolder = engine.StringVariables[INSTALL_LOCATION_VARIABLE];

            if (string.IsNullOrEmpty(InstallFolder) && engine.StringVariables.Contains("ProgramFiles64Folder"))
                InstallFolder = Path.Combine(engine.StringVariables["ProgramFiles64Folder"], @"Velvenor\zenveVik Manager Service");

            // When the variable is absent, CurrentConfigLocation keeps its earlier value, which
            // DetectSettings then tries to open.
            if (engine.StringVariables.Contains(CONFIG_FILE_LOCATION_VARIABLE))
                CurrentConfigLocation = engine.StringVariables[CONFIG_FILE_LOCATION_VARIABLE];
        }

        public override void DetectSettings(Engine engine)
        {
            Configuration config;
            try
            {
                // Open the configurationManager using the file-mapping.
                var configMap = new ConfigurationFileMap(CurrentConfigLocation);
                // The mapped file is opened as the machine configuration. If it cannot be opened,
                // the error is logged and the method returns before any other setting, port or WMI
                // lookup runs.
                config = ConfigurationManager.OpenMappedMachineConfiguration(configMap);
            }
            catch (Exception exc)
            {
                engine.Log(LogLevel.Error, $"Failed to load config file \"{CurrentConfigLocation}\". Error: {exc.Message}");
                return;
            }

            try
            {
                // Entries are matched by exact name and others are ignored. A parse error in any
                // entry ends the whole loop, so strings after it are skipped and a single error is
                // logged.
                foreach (ConnectionStringSettings connectionString in config.ConnectionStrings.ConnectionStrings)
                {
                    if (connectionString.Name == ZENVEVIK_CONNECTION_STRING_NAME)
                    {
                        // The ZenveVik string is an Entity Framework connection string, so the SQL
                        // part is taken from its provider connection string first.
                        var ecsb = new EntityConnectionStringBuilder(connectionString.ConnectionString);
                        // For example, a provider string "Data Source=db01;Initial Catalog=ZV"
                        // yields server "db01" and database "ZV".
                        var sqlConnStrBuilder = new SqlConnectionStringBuilder(ecsb.ProviderConnectionString);
                        ZenveVikEntities = connectionString;
                        ZenveVikDbServerName = sqlConnStrBuilder.DataSource;
                        ZenveVikDbName = sqlConnStrBuilder.InitialCatalog;
                    }
                    else if (connectionString.Name == CM_CONNECTION_STRING_NAME)
                    {
                        // Unlike the entry above, this one is parsed directly as a SQL connection
                        // string.
                        var sqlConnStrBuilder = new SqlConnectionStringBuilder(connectionString.ConnectionString);
                        CmEntities = connectionString;
                        CmDbServerName = sqlConnStrBuilder.DataSource;
                        CmDbName = sqlConnStrBuilder.InitialCatalog;
                    }
                }
            }
            catch
            {
                engine.Log(LogLevel.Error, $"Could not find connection strings {ZENVEVIK_CONNECTION_STRING_NAME} and {CM_CONNECTION_STRING_NAME} in file \"{CurrentConfigLocation}\"");
            }

            try
            {
                // A missing key makes the indexer return null, so .Value throws and the catch logs
                // it. Separate blocks keep one missing key from stopping the others.
                LicenseKey = config.AppSettings.Settings[LICENSE_KEY_SETTING].Value;
            }
            catch (Exception)
            {
                engine.Log(LogLevel.Error, $"Could not find app setting {LICENSE_KEY_SETTING} in file \"{CurrentConfigLocation}\"");
            }

            try
            {
                CMWmiHostName = config.AppSettings.Settings[WMI_HOST_NAME_SETTING].Value;
            }
            catch (Exception)
            {
                engine.Log(LogLevel.Error, $"Could not find app setting {WMI_HOST_NAME_SETTING} in file \"{CurrentConfigLocation}\"");
            }

            try
            {
                CMWmiUserName = config.AppSettings.Settings[WMI_USER_NAME_SETTING].Value;
            }
            catch (Exception)
            {
                engine.Log(LogLevel.Error, $"Could not find app setting {WMI_USER_NAME_SETTING} in file \"{CurrentConfigLocation}\"");
            }

            try
            {
                CMWmiPassword = config.AppSettings.Settings[WMI_PASSWORD_SETTING].Value;
            }
            catch (Exception)
            {
                engine.Log(LogLevel.Error, $"Could not find app setting {WMI_PASSWORD_SETTING} in file \"{CurrentConfigLocation}\"");
            }

            try
            {
                ScriptDir = config.AppSettings.Settings[SCRIPT_DIR_SETTING].Value;
            }
            catch (Exception)
            {
                engine.Log(LogLevel.Error, $"Could not find app setting {SCRIPT_DIR_SETTING} in file \"{CurrentConfigLocation}\"");
            }

            try
            {
                ImportManagerWorkDir = config.AppSettings.Settings[IMPORT_MANAGER_WORK_DIR_SETTING].Value;
            }
            catch (Exception)
            {
                engine.Log(LogLevel.Error, $"Could not find app setting {IMPORT_MANAGER_WORK_DIR_SETTING} in file \"{CurrentConfigLocation}\"");
            }

            try
            {
                foreach (ServiceEndpointElement endPoint in ServiceModelSectionGroup.GetSectionGroup(config).Services.Services[0].Endpoints)
                {
                    switch (endPoint.Name)
                    {
                        case "zenveVikServiceMex":
                            MetaDataPort = endPoint.Address.Authority.Split(':')[1];
                            break;
                        case "zenveVikServiceHttp":
                            HttpPort = endPoint.Address.Authority.Split(':')[1];
                            break;
                        case "zenveVikServiceNetTcp":
                            NetTcpPort = endPoint.Address.Authority.Split(':')[1];
                            break;
                    }
                }
            }
            catch (Exception)
            {
                engine.Log(LogLevel.Error, $"Could not find service model endpoint configuration in file \"{CurrentConfigLocation}\"");
            }

            try
            {
                // StartName of the named Win32_Service is its logon account. Any WMI failure is
                // swallowed and leaves SvcUserName unchanged, as does finding no such service.
                using (var searcher = new ManagementObjectSearcher(new SelectQuery(string.Format("SELECT Name, StartName FROM Win32_Service WHERE Name = \"{0}\"", "zenveVikManagerService"))))
                {
                    foreach (var service in searcher.Get())
                    {
                        var userName = ((ManagementObject)service)["StartName"].ToString();
                        // A local account ".\svc" on machine SRV1 becomes "SRV1\svc". LocalSystem,
                        // compared case-insensitively, becomes null. Any other account is kept as
                        // returned.
                        if (userName.StartsWith(@".\"))
                            SvcUserName = userName.Replace(@".\", string.Format(@"{0}\", Environment.MachineName));
                        else if (string.Compare(userName, "LocalSystem", true) == 0)
                            SvcUserName = null;
                        else
                            SvcUserName = userName;
                    }
                }
            }
            catch
            {
            }
        }

        public List<SetupTask> GetSetupTasks()
        {
            var tasks = new List<SetupTask>();

            // Only Install, Update and Uninstall produce tasks; None or Unknown gives an empty
            // list.
            if (SelectedForInstallationOrUninstallation)
            {
                string verb = null;
                switch (Action)
                {
                    case PackageAction.Install:
                        verb = "Install";
                        break;
                    case PackageAction.Update:
                        verb = "Update";
                        break;
                    case PackageAction.Uninstall:
                        verb = "Uninstall";
                        break;
                }

                // The package task comes first and carries the verb chosen above.
                tasks.Add(new SetupTask
                {
                    PackageID = ID,
                    SubTaskID = "ProcessPackage",
                    Verb = verb,
                    Name = "zenveVik Manager Service"
                });
                // Install and Update add a database task and a start task after it, while
                // Uninstall stops at the package task. For example, Update with DbTaskIsUpdate
                // true lists "Update zenveVik Manager Service", "Update zenveVik Manager Service
                // Database" and "Start zenveVik Manager Service".
                if (SelectedForInstallation)
                {
                    var dbVerb = DbTaskIsUpdate ? "Update" : "Create";
                    tasks.Add(new SetupTask
                    {
                        PackageID = ID,
                        SubTaskID = "UpdateDatabaseCA",
                        Verb = dbVerb,
                        Name = "zenveVik Manager Service Database"
                    });

                    tasks.Add(new SetupTask
                    {
                        PackageID = ID,
                        SubTaskID = "StartServiceCA",
                        Verb = "Start",
                        Name = "zenveVik Manager Service"
                    });
                }
            }

            return tasks;
        }

        public List<SetupTask> GetRollbackTasks()
        {
            var tasks = new List<SetupTask>();
            // Rollback is shown as one package-level task whenever the package was selected,
            // whatever its action.
            if (SelectedForInstallationOrUninstallation)
            {
                tasks.Add(new SetupTask
                {
                    PackageID = ID,
                    SubTaskID = "ProcessPackage",
                    Verb = "Rollback changes for",
                    Name = "zenveVik Manager Service"
                });
            }
            return tasks;
        }
    }
}
