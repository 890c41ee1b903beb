/*
 * Builds a software state summary for each resource by combining the resource's assignment counts
 * with deployment counts for a set of user/device relations, all read through ZenveVikEntities.
 * CreateSoftwareState calls two private builders, each of which opens and disposes its own
 * database context from the stored connection string. It then reduces their three states to one
 * summary through CreateSoftwareSummaryState. The deployment totals depend only on the relations
 * passed in, not on the resource, so CreateSoftwareStates recomputes the same totals once for each
 * resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ecmDa = Velvenor.ZenveVik.Management.DataAccess;
using sw = Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Plain container of deployment counters for one device name and an optional user resource id;
    /// the factory below builds sw.SoftwareDeploymentSummaryState, a separate type, rather than
    /// this one.
    /// </summary>
    public class SoftwareDeploymentSummaryState
    {
        public string DeviceName { get; set; }
        public int? UserResourceID { get; set; }
        public DateTime RefreshTime { get; set; }
        public int NumSuccess { get; set; }
        public int NumInProgress { get; set; }
        public int NumError { get; set; }
        public int NumReqNotMet { get; set; }
        public int NumUnknown { get; set; }
    }

    internal class SoftwareStateFactory : ISoftwareStateFactory
    {
        /// <summary>
        /// Carries the two deployment totals out of CreateSoftwareDeploymentSummaryState: UserState
        /// sums rows that have a user id, and DeviceState sums rows that have none.
        /// </summary>
        private class SoftwareDeploymentSummaryStatePair
        {
            public sw.SoftwareDeploymentSummaryState UserState { get; set; }
            public sw.SoftwareDeploymentSummaryState DeviceState { get; set; }
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Connection string handed to each ZenveVikEntities created here; no context outlives the
        /// method that opens it.
        /// </summary>
        private readonly string dbConnection;

        public SoftwareStateFactory(string dbConnection)
        {
            this.dbConnection = dbConnection;
        }

        /// <summary>
        /// Creates the software state of each resource, in the order given.
        /// </summary>
        public virtual ICollection<sw.SoftwareStateInfo> CreateSoftwareStates(IEnumerable<ResourceInfo> resourceInfos, IEnumerable<UserDeviceRelationInfo> userDeviceRelations)
        {
            return resourceInfos.Select(x => CreateSoftwareState(x, userDeviceRelations)).ToList();
        }

        /// <summary>
        /// Creates a software state for the given resource and its user device relations.
        /// </summary>
        public virtual sw.SoftwareStateInfo CreateSoftwareState(ResourceInfo resourceInfo, IEnumerable<UserDeviceRelationInfo> userDeviceRelations)
        {
            var swAssignmentState = CreateSoftwareAssignmentSummaryState(resourceInfo.ResourceID, resourceInfo.ResourceType);
            var deploymentStatePair = CreateSoftwareDeploymentSummaryState(userDeviceRelations);

            // SummaryState reduces the assignment state, the device deployment state and the user
            // deployment state to one value by taking the largest.
            return new sw.SoftwareStateInfo()
                       {
                           Resource = resourceInfo,
                           DeviceSoftwareAssignmentSummaryState = swAssignmentState,
                           DeviceSoftwareDeploymentSummaryState = deploymentStatePair.DeviceState,
                           UserSoftwareDeploymentSummaryState = deploymentStatePair.UserState,
                           SummaryState = CreateSoftwareSummaryState(swAssignmentState.State, deploymentStatePair.DeviceState.State, deploymentStatePair.UserState.State),
                       };
        }

        /// <summary>
        /// Counts the resource's assignment rows in Error and Pending state and derives one state
        /// from them. Any error gives Error, otherwise any pending row gives InProgress, otherwise
        /// Success, which includes a resource with no rows at all. Example: 0 errors and 2 pending
        /// rows give InProgress.
        /// </summary>
        private sw.SoftwareAssignmentSummaryState CreateSoftwareAssignmentSummaryState(int resourceID, ResourceType resourceType)
        {
            var swAssignmentState = new sw.SoftwareAssignmentSummaryState();

            var resourceTypeNumber = Convert.ToInt32(resourceType);

            using (var dbCtx = new ecmDa.ZenveVikEntities(dbConnection))
            {
                // states is still a query, so each Count below runs as its own database query
                // while the context is open.
                var states = dbCtx.SoftwareAssignmentState.Where(x => x.ResourceType == resourceTypeNumber && x.ResourceID == resourceID);

                swAssignmentState.NumError = states.Count(x => x.State == (int)sw.SoftwareAssignmentStateEnum.Error);
                swAssignmentState.NumPending = states.Count(x => x.State == (int)sw.SoftwareAssignmentStateEnum.Pending);
            }

            //Determine assignment device state
            if (swAssignmentState.NumError > 0)
            {
                swAssignmentState.State = sw.SoftwareSummaryState.Error;
            }
            else if (swAssignmentState.NumPending > 0)
            {
                swAssignmentState.State = sw.SoftwareSummaryState.InProgress;
            }
            else
            {
                swAssignmentState.State = sw.SoftwareSummaryState.Success;
            }

            return swAssignmentState;
        }

        /// <summary>
        /// Matches each relation to deployment state rows on user id and case-insensitive device
        /// name, splits the matches into device rows (no user id) and user rows, and sums the
        /// counters of each group.
        /// </summary>
        private SoftwareDeploymentSummaryStatePair CreateSoftwareDeploymentSummaryState(IEnumerable<UserDeviceRelationInfo> userDeviceRelations)
        {
            using (var dbCtx = new ecmDa.ZenveVikEntities(dbConnection))
            {
                // The relations are an in-memory sequence, so this is a LINQ to Objects join over
                // the state rows. A row with no user id is keyed with 0 and therefore matches a
                // relation whose UserResourceID is 0. Example: relation ('PC1', 0) matches row
                // ('pc1', null), which then lands in deviceStateList. joinedList is lazy, so each
                // ToList below runs the join again.
                var joinedList = userDeviceRelations.Join(dbCtx.SoftwareDeploymentState, rel => new { UUID = rel.UserResourceID, DeviceName = rel.DeviceName == null ? null : rel.DeviceName.ToLower() }, state => new { UUID = state.UserResourceID.HasValue ? state.UserResourceID.Value : 0, DeviceName = state.DeviceName == null ? null : state.DeviceName.ToLower() }, (rel, state) => state);
                var deviceStateList = joinedList.Where(x => x.UserResourceID == null).ToList();
                var userStateList = joinedList.Where(x => x.UserResourceID != null).ToList();

                // DefaultIfEmpty makes an empty list yield zero counts and a RefreshTime of the
                // current UTC time instead of making Min throw; otherwise RefreshTime is the
                // oldest refresh time among the matched rows.
                var deploymentStatePair = new SoftwareDeploymentSummaryStatePair()
                                              {
                                                  DeviceState = new sw.SoftwareDeploymentSummaryState()
                                                                    {
                                                                        NumError = deviceStateList.Select(x => x.NumError).DefaultIfEmpty(0).Sum(),
                                                                        NumInProgress = deviceStateList.Select(x => x.NumInProgress).DefaultIfEmpty(0).Sum(),
                                                                        NumReqNotMet = deviceStateList.Select(x => x.NumReqNotMet).DefaultIfEmpty(0).Sum(),
                                                                        NumSuccess = deviceStateList.Select(x => x.NumSuccess).DefaultIfEmpty(0).Sum(),
                                                                        NumUnknown = deviceStateList.Select(x => x.NumUnknown).DefaultIfEmpty(0).Sum(),
                                                                        RefreshTime = deviceStateList.Select(x => x.RefreshTime).DefaultIfEmpty(DateTime.UtcNow).Min(),
                                                                        IsFreeVersionState = false,
                                                                    },
                                                  UserState = new sw.SoftwareDeploymentSummaryState()
                                                                  {
                                                                      NumError = userStateList.Select(x => x.NumError).DefaultIfEmpty(0).Sum(),
                                                                      NumInProgress = userStateList.Select(x => x.NumInProgress).DefaultIfEmpty(0).Sum(),
                                                                      NumReqNotMet = userStateList.Select(x => x.NumReqNotMet).DefaultIfEmpty(0).Sum(),
                                                                      NumSuccess = userStateList.Select(x => x.NumSuccess).DefaultIfEmpty(0).Sum(),
                                                                      NumUnknown = userStateList.Select(x => x.NumUnknown).DefaultIfEmpty(0).Sum(),
                                                                      RefreshTime = userStateList.Select(x => x.RefreshTime).DefaultIfEmpty(DateTime.UtcNow).Min(),
                                                                      IsFreeVersionState = false,
                                                                  },
                                              };

                return deploymentStatePair;
            }
        }

        /// <summary>
        /// Max compares the enum by its underlying value, so the result is whichever input
        /// SoftwareSummaryState member has the highest number; changing the enum's numbering
        /// changes which state wins.
        /// </summary>
        private sw.SoftwareSummaryState CreateSoftwareSummaryState(params sw.SoftwareSummaryState[] states)
        {
            return states.Max();
        }
    }
}
