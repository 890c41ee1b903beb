/*
 * Holds the settings for the Windows update checks: an interval and two compliance thresholds in
 * percent. The constructor checks ranges and then sets the values, which cannot change afterwards.
 * ToString writes all three for logs.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using System;

    public class WindowsUpdateManagerConfig
    {
        public WindowsUpdateManagerConfig(int checkInterval, int complianceGlobalPercentage, int complianceCompanyPercentage)
        {
            // Only negative intervals are rejected; zero passes this check.
            if (checkInterval < 0)
            {
                throw new ArgumentException(string.Format("checkInterval must be greater than 0"));
            }

            // Both percentages must lie between 0 and 100 inclusive, so 0 and 100 are accepted
            // while 101 or -1 throws ArgumentException.
            if (complianceGlobalPercentage < 0 || complianceGlobalPercentage > 100)
            {
                throw new ArgumentException(string.Format("complianceGlobalPercentage must be between 0 and 100"));
            }

            if (complianceCompanyPercentage < 0 || complianceCompanyPercentage > 100)
            {
                throw new ArgumentException(string.Format("complianceCompanyPercentage must be between 0 and 100"));
            }

            // Values are assigned only after all three checks pass, so a failed check leaves no
            // partly built object.
            this.CheckInterval = checkInterval;
            this.ComplianceGlobalPercentage = complianceGlobalPercentage;
            this.ComplianceCompanyPercentage = complianceCompanyPercentage;
        }

        public int CheckInterval { get; private set; }

        /// <summary>
        /// A device whose global compliance value reaches this percentage counts as compliant.
        /// </summary>
        public int ComplianceGlobalPercentage { get; private set; }

        /// <summary>
        /// A device whose company compliance value reaches this percentage counts as compliant.
        /// </summary>
        public int ComplianceCompanyPercentage { get; private set; }

        public override string ToString()
        {
            return string.Format("CheckInterval='{0}', ComplianceGlobalPercentage='{1}', ComplianceCompanyPercentage='{2}'", this.CheckInterval, this.ComplianceGlobalPercentage, this.ComplianceCompanyPercentage);
        }
    }
}
