/*
 * Builds the staging and software-assignment limits, their warning thresholds and the
 * double-acknowledge flag from one profile: the built-in profile whose role is named
 * Administrator. The caller's group SIDs are never read, so every caller gets the same settings.
 * DoGetProfileSettings opens a ZenveVikEntities context on the inherited connection string and
 * finds that profile. It then reads its limits back, mapping any value of zero or below to
 * int.MaxValue. If no such profile exists, it logs a warning and returns the constant defaults
 * declared below.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    #region using

    using System;
    using System.Linq;
    using Common.Permissions;
    using DataAccess;
    using log4net;

    #endregion

    /// <summary>
    /// Free permission manager.
    /// </summary>
    public class FreePermissionManager : PermissionManager
    {
        #region Constants

        /// <summary>
        /// Matched against the role name with InvariantCultureIgnoreCase, so a role stored as
        /// "administrator" or "ADMINISTRATOR" also selects the built-in profile; if more than one
        /// built-in profile matches, SingleOrDefault throws instead of picking one.
        /// </summary>
        public const string ROLE_NAME_ADMINISTRATOR = "Administrator";

        /// <summary>
        /// These defaults apply only when no built-in administrator profile is found. The limit
        /// defaults equal int.MaxValue, the same value the query puts in place of a stored limit of
        /// zero or below.
        /// </summary>
        private const bool DEFAULT_STAGING_DOUBLE_ACKNOWLEDGE = true;
        private const int  DEFAULT_STAGING_LIMIT = int.MaxValue;
        private const int  DEFAULT_STAGING_LIMITWARNING = 5;

        private const int  DEFAULT_SW_ASSIGNMENT_DEVICE_LIMIT = int.MaxValue;
        private const int  DEFAULT_SW_ASSIGNMENT_DEVICE_LIMIT_WARNING = 10;

        private const int  DEFAULT_SW_ASSIGNMENT_USER_LIMIT = int.MaxValue;
        private const int  DEFAULT_SW_ASSIGNMENT_USER_LIMIT_WARNING = 10;

        #endregion

        #region Fields

        /// <summary>
        /// Log4net logger.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion  

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FreePermissionManager"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public FreePermissionManager(string connectionString)
            : base(connectionString)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get the profile settings.
        /// </summary>
        /// <param name="adGroupSIDs">Active Directory groups.</param>
        /// <returns>Returns the profile settings.</returns>
        protected override Common.Permissions.ProfileSettings DoGetProfileSettings(System.Collections.Generic.IEnumerable<string> adGroupSIDs)
        {
            // Other elements of the IEnumerable are ignored as in ECM 3.x Free settings don't depend on profile settings.
            using (var context = new ZenveVikEntities(this.ConnectionString))
            {
                // Find the built-in administrator profile first (before ECM 3.0 SR4 every profile used its role for building permissions so just check for the built-in profile names).
                var builtInProfile = context.Profile
                                         .Include("Role")
                                         .Where(x => x.BuiltIn && x.Role.Name.Equals(ROLE_NAME_ADMINISTRATOR, StringComparison.InvariantCultureIgnoreCase))
                                         .SingleOrDefault();

                // The second query filters on the found profile's ID, so it yields at most one
                // row. In the projection, a stored StagingLimit of 0 or -1 becomes int.MaxValue,
                // while 20 stays 20; each warning threshold is mapped the same way.
                if (builtInProfile != null)
                {
                    // Fetch ONLY the required values, ignoring multiple profiles.
                    var builtInProfileSettings = context.Profile
                                                    .Where(x => x.ID == builtInProfile.ID)
                                                    .Select(x => new
                                                    {
                                                        ProfileID = x.ID,
                                                        x.ADGroupSID,
                                                        x.StagingDoubleAcknowledge,
                                                        StagingLimit = x.StagingLimit > 0 ? x.StagingLimit : int.MaxValue,
                                                        StagingLimitWarning = x.StagingLimitWarning > 0 ? x.StagingLimitWarning : int.MaxValue,
                                                        SWAssignmentDeviceLimit = x.SWAssignmentDeviceLimit > 0 ? x.SWAssignmentDeviceLimit : int.MaxValue,
                                                        SWAssignmentDeviceLimitWarning = x.SWAssignmentDeviceLimitWarning > 0 ? x.SWAssignmentDeviceLimitWarning : int.MaxValue,
                                                        SWAssignmentUserLimit = x.SWAssignmentUserLimit > 0 ? x.SWAssignmentUserLimit : int.MaxValue,
                                                        SWAssignmentUserLimitWarning = x.SWAssignmentUserLimitWarning > 0 ? x.SWAssignmentUserLimitWarning : int.MaxValue
                                                    });

                    // With a single row, Count(...) > 0 is just that profile's
                    // StagingDoubleAcknowledge, and each OrderByDescending(...).First() returns
                    // that row's own value. Each of these seven expressions sends its own query to
                    // the database, so all of them must run before the using block disposes the
                    // context.
                    return new ProfileSettings
                    {
                        StagingDoubleAcknowledge = builtInProfileSettings.Count(x => x.StagingDoubleAcknowledge) > 0,
                        StagingLimit = builtInProfileSettings.OrderByDescending(x => x.StagingLimit).First().StagingLimit,
                        StagingLimitWarning = builtInProfileSettings.OrderByDescending(x => x.StagingLimitWarning).First().StagingLimitWarning,
                        SWAssignmentDeviceLimit = builtInProfileSettings.OrderByDescending(x => x.SWAssignmentDeviceLimit).First().SWAssignmentDeviceLimit,
                        SWAssignmentDeviceLimitWarning = builtInProfileSettings.OrderByDescending(x => x.SWAssignmentDeviceLimitWarning).First().SWAssignmentDeviceLimitWarning,
                        SWAssignmentUserLimit = builtInProfileSettings.OrderByDescending(x => x.SWAssignmentUserLimit).First().SWAssignmentUserLimit,
                        SWAssignmentUserLimitWarning = builtInProfileSettings.OrderByDescending(x => x.SWAssignmentUserLimitWarning).First().SWAssignmentUserLimitWarning,
                    };
                }
                else
                {
                    // This branch runs whenever the built-in profile lookup returns null, so
                    // callers always receive settings rather than an exception for a missing
                    // profile.
                    Log.Warn("No built-in administrator profile found. Default profile settings will be used.");

                    // The warning defaults (5 for staging, 10 for each software assignment) are
                    // finite while the matching limits are int.MaxValue, so a warning threshold
                    // can be reached long before any limit.
                    return new ProfileSettings
                    {
                        StagingDoubleAcknowledge = DEFAULT_STAGING_DOUBLE_ACKNOWLEDGE,
                        StagingLimit = DEFAULT_STAGING_LIMIT,
                        StagingLimitWarning = DEFAULT_STAGING_LIMITWARNING,
                        SWAssignmentDeviceLimit = DEFAULT_SW_ASSIGNMENT_DEVICE_LIMIT,
                        SWAssignmentDeviceLimitWarning = DEFAULT_SW_ASSIGNMENT_DEVICE_LIMIT_WARNING,
                        SWAssignmentUserLimit = DEFAULT_SW_ASSIGNMENT_USER_LIMIT,
                         SWAssignmentUserLimitWarning = DEFAULT_SW_ASSIGNMENT_USER_LIMIT_WARNING
                    };
                }
            }
        }

        #endregion
    }
}
