/*
 * Holds validated connection settings for a WMI host and a SQL database, and checks every argument
 * in the constructor. Only the constructor sets the properties, so an instance's values never
 * change after it is built.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;

    public class SccmProxyConfig
    {
        public SccmProxyConfig(string cmWmiHostName, string cmWmiUserName, string cmWmiPassword, string cmConnectionString, int? cmCommandTimeout)
        {
            if (String.IsNullOrEmpty(cmWmiHostName))
                throw new ArgumentException("cmWmiHostName is null or empty");
            // User name and password must both be empty or both be set. A user name with an empty
            // password throws, while two empty values pass and leave the WMI credentials unset.
            if ((String.IsNullOrEmpty(cmWmiUserName) && !String.IsNullOrEmpty(cmWmiPassword)) || (!String.IsNullOrEmpty(cmWmiUserName) && String.IsNullOrEmpty(cmWmiPassword)))
                throw new ArgumentException("cmWmiUserName and cmWmiPassword required");
            if (String.IsNullOrEmpty(cmConnectionString))
                throw new ArgumentException("cmConnectionString is null or empty");
            // A null timeout is allowed and skips this check. Otherwise 30 and 900 are accepted,
            // while 29 or 901 throw.
            if (cmCommandTimeout != null && (cmCommandTimeout < 30 || cmCommandTimeout > 900))
                throw new ArgumentException("cmCommandTimeout must be in the range of 30 to 900 seconds");

            this.CMWmiHostName = cmWmiHostName;
            this.CMWmiUserName = cmWmiUserName;
            this.CMWmiPassword = cmWmiPassword;
            this.CMConnectionString = cmConnectionString;
            this.CMCommandTimeout = cmCommandTimeout;
        }

        public string CMWmiHostName { get; private set; }

        public string CMWmiUserName { get; private set; }

        public string CMWmiPassword { get; private set; }

        public string CMConnectionString { get; private set; }

        public int? CMCommandTimeout { get; private set; }

        /// <summary>
        /// A non-empty password or connection string is printed as ****, so the text does not carry
        /// their values. A null timeout prints as an empty string.
        /// </summary>
        public override string ToString()
        {
            return String.Format("CMWmiHostName='{0}' CMWmiUserName='{1}' CMWmiPassword='{2}' CMConnectionString='{3}' CMCommandTimeout='{4}'", CMWmiHostName, CMWmiUserName, String.IsNullOrEmpty(CMWmiPassword) ? String.Empty : "****", String.IsNullOrEmpty(CMConnectionString) ? String.Empty : "****", CMCommandTimeout);
        }
    }
}
