/*
 * Holds a work directory that must not be empty. The constructor throws ArgumentException for null
 * or empty text, the property has a private setter, and ToString prints the value in quotes.
 */
using System;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceImportManagerConfig
    {
        public DeviceImportManagerConfig(string workDirectory)
        {
            if (string.IsNullOrEmpty(workDirectory))
            {
                throw new ArgumentException("workDirectory is null or empty");
            }
            this.WorkDirectory = workDirectory;
        }

        public string WorkDirectory { get; private set; }

        public override string ToString()
        {
            return string.Format("WorkDirectory='{0}'", this.WorkDirectory);
        }
    }
}
