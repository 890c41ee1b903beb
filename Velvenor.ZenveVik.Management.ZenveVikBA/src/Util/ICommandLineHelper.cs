/*
 * Contract for supplying configuration variables as a dictionary of string names and string
 * values.
 */
using System.Collections;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Util
{
    internal interface ICommandLineHelper
    {
        IDictionary<string, string> GetConfigurationVariables();
    }
}
