/*
 * Serializable counts of deployment outcomes at a refresh time, with an overall State derived from
 * those counts and a flag that overrides them. State is not a data member, so it is recomputed
 * from the counts after deserialization. Equality compares the time, every count and the derived
 * State.
 */
using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public class SoftwareDeploymentSummaryState
    {
        public SoftwareDeploymentSummaryState() { }

        [DataMember]
        public DateTime RefreshTime { get; set; }

        [DataMember]
        public int NumSuccess { get; set; }

        [DataMember]
        public int NumInProgress { get; set; }

        [DataMember]
        public int NumError { get; set; }

        [DataMember]
        public int NumUnknown { get; set; }

        [DataMember]
        public int NumReqNotMet { get; set; }

        [DataMember]
        public bool IsFreeVersionState { get; set; }

        /// <summary>
        /// Checked in priority order: the flag forces Unknown, then any error gives Error, then
        /// anything in progress gives InProgress, and otherwise the result is Success. Example:
        /// NumError 1 with NumInProgress 3 yields Error. NumUnknown and NumReqNotMet never change
        /// the result.
        /// </summary>
        public SoftwareSummaryState State
        {
            get
            {
                if (IsFreeVersionState)
                {
                    return SoftwareSummaryState.Unknown;
                }
                if (NumError > 0)
                {
                    return SoftwareSummaryState.Error;
                }
                if (NumInProgress > 0)
                {
                    return SoftwareSummaryState.InProgress;
                }
                return SoftwareSummaryState.Success;
            }
        }

        public override bool Equals(object obj)
        {
            // If they are the same instance
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj == null)
            {
                return false;
            }

            SoftwareDeploymentSummaryState softwareDeploymentSummaryState = obj as SoftwareDeploymentSummaryState;
            if (softwareDeploymentSummaryState == null)
            {
                return false;
            }

            // Compares RefreshTime with DateTime equality, which compares ticks.
            return RefreshTime.Equals(softwareDeploymentSummaryState.RefreshTime)
                && NumError == softwareDeploymentSummaryState.NumError
                && NumInProgress == softwareDeploymentSummaryState.NumInProgress
                && NumReqNotMet == softwareDeploymentSummaryState.NumReqNotMet
                && NumSuccess == softwareDeploymentSummaryState.NumSuccess
                && NumUnknown == softwareDeploymentSummaryState.NumUnknown
                && State == softwareDeploymentSummaryState.State;
        }

        public override int GetHashCode()
        {
            // State is not hashed, but equal summaries still hash equally because every value
            // hashed here is also compared in Equals.
            return NumSuccess.GetHashCode() ^ NumInProgress.GetHashCode() ^ NumError.GetHashCode() ^ NumUnknown.GetHashCode() ^ NumReqNotMet.GetHashCode() ^ RefreshTime.GetHashCode();
        }

    }
}
