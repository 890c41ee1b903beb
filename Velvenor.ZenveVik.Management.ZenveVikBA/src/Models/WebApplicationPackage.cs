/*
 * Model of the web application package. It takes its install folder and config file path from
 * engine string variables, falling back to a Program Files subfolder for the folder. It then reads
 * the first client endpoint in the web config to recover the service host and port that the page
 * calls. A failure to open or parse the file logs an error and leaves those values unset. Its task
 * lists hold a single ProcessPackage entry, with no database or start step.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceModel.Configuration;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Configuration = System.Configuration.Configuration;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    public class WebApplicationPackage : Package
    {
        /// <summary>
        /// Matched against the manifest's Package attribute by ZenveVikBundle to pick this model.
        /// </summary>
        public const string PACKAGE_ID = "zenveVikWebpage";

        public const string INSTALL_LOCATION_VARIABLE = "ZenveVikWebpageInstallFolder";
        public const string CONFIG_FILE_LOCATION_VARIABLE = "ZenveVikWebpageConfigFilePath";
        public const string SERVICE_ADDRESS_VARIABLE = "ZenveVikWebpageServiceAddress";
        public const string SERVICE_PORT_VARIABLE = "ZenveVikWebpageServicePort";

        public WebApplicationPackage(XElement pkgData)
            : base(pkgData)
        {
        }

        public string CurrentConfigLocation { get; set; }

        public string ServiceEndpointHost { get; set; }

        public string ServiceEndpointPort { get; set; }

        public override void GetVariableValues(Engine engine)
        {
            if (engine.StringVariables.Contains(INSTALL_LOCATION_VARIABLE))
                InstallFolder = engine.StringVariables[INSTALL_LOCATION_VARIABLE];

            // For example, a ProgramFiles64Folder of "C:\Program Files\" gives "C:\Program
            // Files\Velvenor\zenveVik Manager Webpage".
            if (string.IsNullOrEmpty(InstallFolder) && engine.StringVariables.Contains("ProgramFiles64Folder"))
                InstallFolder = Path.Combine(engine.StringVariables["ProgramFiles64Folder"], @"Velvenor\zenveVik Manager Webpage");

            // When the variable is absent, CurrentConfigLocation keeps its earlier value.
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
                // If the file cannot be opened as the mapped machine configuration, the error is
                // logged and no endpoint is read.
                config = ConfigurationManager.OpenMappedMachineConfiguration(configMap);
            }
            catch (Exception exc)
            {
                engine.Log(LogLevel.Error, $"Failed to load config file \"{CurrentConfigLocation}\". Error: {exc.Message}");
                return;
            }

            try
            {
                var endPoint = ServiceModelSectionGroup.GetSectionGroup(config).Client.Endpoints[0];
                ServiceEndpointHost = endPoint.Address.Host;
                ServiceEndpointPort = endPoint.Address.Authority.Split(':')[1];
            }
            catch (Exception)
            {
                engine.Log(LogLevel.Error, $"Could not find service model endpoint configuration in file \"{CurrentConfigLocation}\"");
            }
        }

        public List<SetupTask> GetSetupTasks()
        {
            var tasks = new List<SetupTask>();

            // Install, Update and Uninstall each give one task named by that verb; any other
            // action gives an empty list.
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

                tasks.Add(new SetupTask
                {
                    PackageID = ID,
                    SubTaskID = "ProcessPackage",
                    Verb = verb,
                    Name = "zenveVik Manager Webpage"
                });
            }

            return tasks;
        }

        public List<SetupTask> GetRollbackTasks()
        {
            var tasks = new List<SetupTask>();
            // Rollback is shown as one package-level task whenever the package was selected.
            if (SelectedForInstallationOrUninstallation)
            {
                tasks.Add(new SetupTask
                {
                    PackageID = ID,
                    SubTaskID = "ProcessPackage",
                    Verb = "Rollback changes for",
                    Name = "zenveVik Manager Webpage"
                });
            }
            return tasks;
        }
    }
}
