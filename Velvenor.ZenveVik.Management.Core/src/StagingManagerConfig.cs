/*
 * Holds the staging timing values and a flag for refreshing the staging collection. The values are
 * checked once in the constructor and cannot be changed afterwards, since every setter is private.
 */
using System;

namespace Velvenor.ZenveVik.Management.Core
{
    public class StagingManagerConfig
    {
        #region Constructors
        public StagingManagerConfig(int checkInterval, int stagingStartTimeout,
                                    int stagingTimeout, int waitingForCollectionMembershipTimeout, 
									bool refreshStagingCollection)
        {
            // Only negative values throw, so zero is accepted for every timing value despite the
            // message wording. The checks run in parameter order, so the first bad value is the
            // one reported.
            if(checkInterval < 0)
                throw new ArgumentException(string.Format("checkInterval must be greater than 0"));

            if(stagingStartTimeout < 0)
                throw new ArgumentException(string.Format("stagingStartTimeout must be greater than 0"));

            if(stagingTimeout < 0)
                throw new ArgumentException(string.Format("stagingTimeout must be greater than 0"));

            if(waitingForCollectionMembershipTimeout < 0)
                throw new ArgumentException(string.Format("waitingForCollectionMembershipTimeout must be greater than 0"));

            CheckInterval = checkInterval;
            StagingStartTimeout = stagingStartTimeout;
            StagingTimeout = stagingTimeout;
            WaitingForCollectionMembershipTimeout = waitingForCollectionMembershipTimeout;
            RefreshStagingCollection = refreshStagingCollection;
        }
        #endregion
        #region Properties

        public int CheckInterval { get; private set; }
        public int StagingStartTimeout { get; private set; }
        public int StagingTimeout { get; private set; }
        public int WaitingForCollectionMembershipTimeout { get; private set; }
		/// <summary>
		/// The flag is not validated; both values are allowed.
		/// </summary>
		public bool RefreshStagingCollection { get; private set; }
        /// <summary>
        /// Produces a single-line dump of all five values. The config reader writes it to its debug
        /// log.
        /// </summary>
        public override string ToString()
        {
            return string.Format("CheckInterval='{0}' StagingStartTimeout='{1}' StagingTimeout='{2}' WaitingForCollectionMembershipTimeout='{3}' RefreshStagingCollection='{4}'",
                                CheckInterval, StagingStartTimeout, StagingTimeout, WaitingForCollectionMembershipTimeout, RefreshStagingCollection);
        }
        #endregion
    }
}
