using System;
using System.Security.Principal;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Framework
{
    /// <summary>
    /// Tells whether the setup needs elevation, for the shield shown on the install button.
    /// </summary>
    public static class UserElevation
    {
        /// <summary>
        /// User Account Control exists from Windows Vista (NT 6.0) on.
        /// </summary>
        public static bool OperatingSystemSupportsUac
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
        }

        public static bool UserIsElevated
        {
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }
    }
}
