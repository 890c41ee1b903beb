/*
 * Holds one device's deployment enforcement state, with an optional user resource ID that may be
 * absent when no user applies.
 */
using System.Management;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using log4net;

namespace Velvenor.ZenveVik.Management.Sccm
{
    public class ApplicationDeploymentStateItem
    {
        public string DeviceName { get; set; }

        public int? UserResourceID { get; set; }

        public EnforcementState EnforcementState { get; set; }
    }
}
