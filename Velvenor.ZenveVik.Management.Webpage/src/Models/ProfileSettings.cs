namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// The web console settings of the user's profile, read from the JSON the server puts into the
    /// ZenveVikWebClientProfileSetting claim (see ProfileSettingsManager): the limits of the
    /// pages that stage devices and assign software. int.MaxValue means no limit.
    /// </summary>
    public class ProfileSettings
    {
        public bool StagingDoubleAcknowledge { get; set; }

        public int StagingLimit { get; set; }

        public int StagingLimitWarning { get; set; }

        public int SWAssignmentDeviceLimit { get; set; }

        public int SWAssignmentDeviceLimitWarning { get; set; }

        public int SWAssignmentUserLimit { get; set; }

        public int SWAssignmentUserLimitWarning { get; set; }
    }
}
