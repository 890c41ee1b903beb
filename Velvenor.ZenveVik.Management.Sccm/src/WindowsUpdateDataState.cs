/*
 * Groups update states by thousands: 1000 means installed, 2000s are in progress, 3000 is
 * available, 4000 is unknown and 5000s are failures.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    public enum WindowsUpdateDataState
    {
        Installed = 1000,

        InstallingUpdate = 2000,
        WaitingForContent = 2001,
        WaitingForAnotherInstallationToComplete = 2002,
        WaitingForMaintenanceWindow = 2003,
        RestartRequiredBeforeInstalling = 2004,
        PendingInstallation = 2005,
        EnforcementStarted = 2006,
        PendingSystemRestart = 2007,
        DownloadingUpdate = 2008,
        DownloadedUpdate = 2009,

        Unknown = 4000,

        GeneralFailure = 5000,
        FailedToInstallUpdate = 5001,
        FailedToDownloadUpdate = 5002,

        // States of the server's state mapping that the site database queries don't return.
        Available = 3000,
        /// <summary>
        /// These in-progress states continue the 2000 range from 2010 on, after DownloadedUpdate at
        /// 2009.
        /// </summary>
        Submited = 2010,
        Detecting = 2011,
        PreDownload = 2012,
        Wait = 2013,
        Evaluating = 2014,
        PendingHardReboot = 2015,
        /// <summary>
        /// WmiError continues the failure range after FailedToDownloadUpdate at 5002.
        /// </summary>
        WmiError = 5003
    }
}
