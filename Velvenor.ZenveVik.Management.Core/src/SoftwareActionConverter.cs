/*
 * Maps an integer deployment action code to a SoftwareAction, where 1 becomes Install and 2
 * becomes Uninstall.
 */
using System;
using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Core
{
    public static class SoftwareActionConverter
    {
        public static SoftwareAction GetSoftwareAction(int sccmDeploymentAction)
        {
            switch (sccmDeploymentAction)
            {
                case 1:
                    return SoftwareAction.Install;
                case 2:
                    return SoftwareAction.Uninstall;
            }
            // Any other code, such as 0 or a negative value, throws rather than falling back to a
            // default action.
            throw new ArgumentException(string.Format("invalid sccmDeploymentAction '{0}'", sccmDeploymentAction));
        }
    }
}
