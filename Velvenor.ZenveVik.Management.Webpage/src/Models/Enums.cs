using System.ComponentModel.DataAnnotations;
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using UpdateRollups = Velvenor.ZenveVik.Management.Lang.Resources.EnumStrings;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Every member has an explicit number, so reordering members does not change a value.
    /// Renumbering does, and any integer already held for a member would then mean a different one.
    /// </summary>
    public enum WindowsUpdateClassification
    {
        /// <summary>
        /// The resource key for each member's display text is looked up in the EnumStrings
        /// resources. A key missing from those resources has no text to show.
        /// </summary>
        [LocalizedDescription("WINDOWSUPDATECLASSIFICATION_SECURITYUPDATES", NameResourceType = typeof(UpdateRollups))]
        SecurityUpdates = 0,
        [LocalizedDescription("WINDOWSUPDATECLASSIFICATION_UPDATES", NameResourceType = typeof(UpdateRollups))]
        Updates = 1,
        [LocalizedDescription("WINDOWSUPDATECLASSIFICATION_UPDATEROLLUPS", NameResourceType = typeof(UpdateRollups))]
        UpdateRollups = 2,
        [LocalizedDescription("WINDOWSUPDATECLASSIFICATION_CRITICALUPDATES", NameResourceType = typeof(UpdateRollups))]
        CrititcalUpdates = 3,
        [LocalizedDescription("WINDOWSUPDATECLASSIFICATION_DEFINITIONUPDATES", NameResourceType = typeof(UpdateRollups))]
        DefintionUpdates = 4,
        [LocalizedDescription("WINDOWSUPDATECLASSIFICATION_FEATUREPACKS", NameResourceType = typeof(UpdateRollups))]
        FeaturePacks = 5,
        [LocalizedDescription("WINDOWSUPDATECLASSIFICATION_SERVICEPACKS", NameResourceType = typeof(UpdateRollups))]
        ServicePacks = 6,
        /// <summary>
        /// Unknown takes the last number, so a new classification added before it would shift its
        /// value.
        /// </summary>
        [LocalizedDescription("WINDOWSUPDATECLASSIFICATION_UNKNOWN", NameResourceType = typeof(UpdateRollups))]
        Unknown = 7
    }

    /// <summary>
    /// The numbering starts at zero, so Success is the default value of an unset field of this
    /// type.
    /// </summary>
    public enum WindowsUpdateScanState
    {
        [LocalizedDescription("WINDOWSUPDATESCANSTATE_SUCCESS", NameResourceType = typeof(UpdateRollups))]
        Success = 0,
        [LocalizedDescription("WINDOWSUPDATESCANSTATE_ERROR", NameResourceType = typeof(UpdateRollups))]
        Error = 1,
        [LocalizedDescription("WINDOWSUPDATESCANSTATE_UNKNOWN", NameResourceType = typeof(UpdateRollups))]
        Unknown = 2
    }

    /// <summary>
    /// Severities rise from None (0) to Critical (4), and Unknown (5) sits above them. A comparison
    /// such as "at least Important" would also match Unknown.
    /// </summary>
    public enum WindowsUpdateSeverity
    {
        [LocalizedDescription("WINDOWSUPDATESEVERITY_NONE", NameResourceType = typeof(UpdateRollups))]
        None = 0,
        [LocalizedDescription("WINDOWSUPDATESEVERITY_LOW", NameResourceType = typeof(UpdateRollups))]
        Low = 1,
        [LocalizedDescription("WINDOWSUPDATESEVERITY_MODERATE", NameResourceType = typeof(UpdateRollups))]
        Moderate = 2,
        [LocalizedDescription("WINDOWSUPDATESEVERITY_IMPORTANT", NameResourceType = typeof(UpdateRollups))]
        Important = 3,
        [LocalizedDescription("WINDOWSUPDATESEVERITY_CRITICAL", NameResourceType = typeof(UpdateRollups))]
        Critical = 4,
        [LocalizedDescription("WINDOWSUPDATESEVERITY_UNKNOWN", NameResourceType = typeof(UpdateRollups))]
        Unknown = 5
    }

    /// <summary>
    /// Values are grouped by range: 1000 means installed, 2000 to 2009 mean in progress, 4000 is
    /// unknown, and 5000 and above are failures. A new state should take a number inside its group
    /// so that range checks on the number still sort it correctly.
    /// </summary>
    public enum WindowsUpdateState
    {
        /// <summary>
        /// This is the only member in these enums without a LocalizedDescription, so no display
        /// text is defined for it.
        /// </summary>
        None = 0,

        [LocalizedDescription("WINDOWSUPDATESTATE_INSTALLED", NameResourceType = typeof(UpdateRollups))]
        Installed = 1000,

        // The update is being installed. The agent is in the process of 
        // installing the security patch.
        [LocalizedDescription("WINDOWSUPDATESTATE_INSTALLINGUPDATE", NameResourceType = typeof(UpdateRollups))]
        InstallingUpdate = 2000,

        // The agent is waiting for the patch to be downloaded to the cache.
        [LocalizedDescription("WINDOWSUPDATESTATE_WAITINGFORCONTENT", NameResourceType = typeof(UpdateRollups))]
        WaitingForContent = 2001,

        // The agent is waiting for the turn to install the patch. This update 
        // was chosen, but the agent is currently installing other updates, or is 
        // scanning, or is waiting and have the maximum number of updates running 
        // allowed in parallel (as per the configuration of updates on the agent).
        [LocalizedDescription("WINDOWSUPDATESTATE_WAITINGFORANOTHERINSTALLATIONTOCOMPLETE", NameResourceType = typeof(UpdateRollups))]
        WaitingForAnotherInstallationToComplete = 2002,

        // The agent is waiting for the maintenance window to start installing the 
        // patch.
        [LocalizedDescription("WINDOWSUPDATESTATE_WAITINGFORMAINTENANCEWINDOW", NameResourceType = typeof(UpdateRollups))]
        WaitingForMaintenanceWindow = 2003,

        // The agent installed a patch that requires a restart, and it is waiting for 
        // the restart to complete.
        [LocalizedDescription("WINDOWSUPDATESTATE_RESTARTREQUIREDBEFOREINSTALLING", NameResourceType = typeof(UpdateRollups))]
        RestartRequiredBeforeInstalling = 2004,

        // The update is waiting for installation.
        [LocalizedDescription("WINDOWSUPDATESTATE_PENDINGINSTALLATION", NameResourceType = typeof(UpdateRollups))]
        PendingInstallation = 2005,

        /// <summary>
        /// No comment describes this state. It sits in the in-progress block between pending
        /// installation and pending restart.
        /// </summary>
        [LocalizedDescription("WINDOWSUPDATESTATE_ENFORCEMENTSTARTED", NameResourceType = typeof(UpdateRollups))]
        EnforcementStarted = 2006,

        [LocalizedDescription("WINDOWSUPDATESTATE_PENDINGSYSTEMRESTART", NameResourceType = typeof(UpdateRollups))]
        PendingSystemRestart = 2007,

        // The agent is currently downloading the update to the cache
        [LocalizedDescription("WINDOWSUPDATESTATE_DOWNLOADINGUPDATE", NameResourceType = typeof(UpdateRollups))]
        DownloadingUpdate = 2008,

        // The patch was downloaded to the cache
        [LocalizedDescription("WINDOWSUPDATESTATE_DOWNLOADEDUPDATE", NameResourceType = typeof(UpdateRollups))]
        DownloadedUpdate = 2009,

        /// <summary>
        /// Unknown sits at 4000, apart from both the in-progress block and the failure block, so it
        /// counts as neither.
        /// </summary>
        [LocalizedDescription("WINDOWSUPDATESTATE_UNKNOWN", NameResourceType = typeof(UpdateRollups))]
        Unknown = 4000,

        /////////// These are error cases.

        [LocalizedDescription("WINDOWSUPDATESTATE_GENERALFAILURE", NameResourceType = typeof(UpdateRollups))]
        GeneralFailure = 5000,
        /// <summary>
        /// Failure codes count up from 5000, and GeneralFailure is the catch-all at the base of the
        /// block.
        /// </summary>
        [LocalizedDescription("WINDOWSUPDATESTATE_FAILEDTOINSTALLUPDATE", NameResourceType = typeof(UpdateRollups))]
        FailedToInstallUpdate = 5001,
        [LocalizedDescription("WINDOWSUPDATESTATE_FAILEDTODOWNLOADUPDATE", NameResourceType = typeof(UpdateRollups))]
        FailedToDownloadUpdate = 5002
    }
    /// <summary>
    /// The states run in cycle order: Stopped, a request to start, Started, then a request to stop.
    /// The two Request states are transitions between the steady states.
    /// </summary>
    public enum WorkerThreadPoolState
    {
        [LocalizedDescription("WORKERTHREADPOOLSTATE_STOPPED", NameResourceType = typeof(UpdateRollups))]
        Stopped = 0,
        [LocalizedDescription("WORKERTHREADPOOLSTATE_REQUESTSTART", NameResourceType = typeof(UpdateRollups))]
        RequestStart = 1,
        [LocalizedDescription("WORKERTHREADPOOLSTATE_STARTED", NameResourceType = typeof(UpdateRollups))]
        Started = 2,
        [LocalizedDescription("WORKERTHREADPOOLSTATE_REQUESTSTOP", NameResourceType = typeof(UpdateRollups))]
        RequestStop = 3,
    }
}
