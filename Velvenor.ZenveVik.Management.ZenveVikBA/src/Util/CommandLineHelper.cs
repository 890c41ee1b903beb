using System;
using System.Collections.Generic;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Util
{
    /// <summary>
    /// Reads the setup's own options, given as -name=value or /name=value (e.g.
    /// -configfile=C:\setup.xml), from the command line the engine passes on. Names are matched
    /// ignoring case; arguments without a value are left to the engine.
    /// </summary>
    internal class CommandLineHelper : ICommandLineHelper
    {
        private readonly string[] _args;

        public CommandLineHelper(BootstrapperApplication application)
        {
            _args = application.Command.GetCommandLineArgs();
        }

        public IDictionary<string, string> GetConfigurationVariables()
        {
            var variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in _args)
            {
                int separator = arg.IndexOf('=');
                if ((arg.StartsWith("-") || arg.StartsWith("/")) && separator > 1)
                {
                    // Only the first '=' separates, so the value may hold more of them (e.g. Base64).
                    variables[arg.Substring(1, separator - 1)] = arg.Substring(separator + 1).Trim('"');
                }
            }
            return variables;
        }
    }
}
