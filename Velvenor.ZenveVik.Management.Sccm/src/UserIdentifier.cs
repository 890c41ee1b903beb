/*
 * Wraps a unique user name and refuses a null or empty value in its constructor. The name cannot
 * be changed afterwards.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;

    public class UserIdentifier
    {
        public UserIdentifier(string uniqueUserName)
        {
            if (String.IsNullOrEmpty(uniqueUserName))
                throw new ArgumentException("uniqueUserName is null or empty");

            this.UniqueUserName = uniqueUserName;
        }

        public string UniqueUserName { get; private set; }
    }
}
