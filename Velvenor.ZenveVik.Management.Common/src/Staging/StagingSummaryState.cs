/*
 * Summary of a device's staging lifecycle, valued 0 to 21. States 2 to 5 run from preparation to
 * completion, 6 to 11 are staging failures, 12 to 15 are install and uninstall progress or
 * failure, and 16 to 21 use upper-case names for compliance and error results.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Staging
{
    [DataContract]
    public enum StagingSummaryState
    {
        /// <summary>
        /// Unknown is 0 and therefore the default value of this type.
        /// </summary>
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        None = 1,
        [EnumMember]
        PreparingForStaging = 2,
        [EnumMember]
        ReadyToStage = 3,
        [EnumMember]
        StagingInProgress = 4,
        [EnumMember]
        StagingCompleted = 5,
        [EnumMember]
        StagingJobError = 6,
        [EnumMember]
        StagingTimeoutError = 7,
        [EnumMember]
        StagingError = 8,
        [EnumMember]
        StagingFinalizeError = 9,
        [EnumMember]
        ConstraintError = 10,
        [EnumMember]
        FatalError = 11,
        [EnumMember]
        InstallInProgress = 12,
        [EnumMember]
        InstallFailure = 13,
        [EnumMember]
        UninstallInProgress = 14,
        [EnumMember]
        UninstallFailure = 15,
        [EnumMember]
        OK = 16,
        [EnumMember]
        NONCOMPLIANT = 17,
        [EnumMember]
        ERROR_PROVISIONING = 18,
        [EnumMember]
        ERROR_DEPLOYMENT = 19,
        [EnumMember]
        ERROR_SOFTWARE_UPDATE = 20,
        [EnumMember]
        ERROR_WINDOWS_UPDATE = 21
    }
}
