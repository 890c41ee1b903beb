/*
 * Update states grouped by thousands: 1000 is installed, 2000 to 2009 cover installing,
 * downloading and waiting, 4000 is unknown, 5000 to 5002 are failures, and 6000 to 6008 cover
 * availability, evaluation, pending reboots and a WMI error. The group is the value divided by
 * 1000, for example DownloadedUpdate 2009 / 1000 = 2.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    [DataContract]
    public enum WindowsUpdateState
    {
        /// <summary>
        /// No member is 0, so the default value of this type names no state.
        /// </summary>
        [EnumMember]
        Installed = 1000,
        [EnumMember]
        InstallingUpdate = 2000,
        [EnumMember]
        WaitingForContent = 2001,
        [EnumMember]
        WaitingForAnotherInstallationToComplete = 2002,
        [EnumMember]
        WaitingForMaintenanceWindow = 2003,
        [EnumMember]
        RestartRequiredBeforeInstalling = 2004,
        [EnumMember]
        PendingInstallation = 2005,
        [EnumMember]
        EnforcementStarted = 2006,
        [EnumMember]
        PendingSystemRestart = 2007,
        [EnumMember]
        DownloadingUpdate = 2008,
        [EnumMember]
        DownloadedUpdate = 2009,
        [EnumMember]
        Unknown = 4000,
        [EnumMember]
        GeneralFailure = 5000,
        [EnumMember]
        FailedToInstallUpdate = 5001,
        [EnumMember]
        FailedToDownloadUpdate = 5002,
        [EnumMember]
        Available = 6000,
        [EnumMember]
        Submited = 6001,
        [EnumMember]
        Detecting = 6002,
        [EnumMember]
        PreDownload = 6003,
        [EnumMember]
        Wait = 6004,
        [EnumMember]
        Evaluating = 6005,
        [EnumMember]
        PendingSoftReboot = 6006,
        [EnumMember]
        PendingHardReboot = 6007,
        [EnumMember]
        WmiError = 6008
    }
}
