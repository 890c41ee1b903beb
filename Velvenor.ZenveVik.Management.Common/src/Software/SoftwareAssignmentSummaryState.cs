/*
 * Serializable summary of the software assignments for one resource: a count of pending
 * assignments, a count of failed ones, and an overall state. Two summaries with the same three
 * values compare equal.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public class SoftwareAssignmentSummaryState
    {
        public SoftwareAssignmentSummaryState() { }

        [DataMember]
        public int NumPending { get; set; }

        [DataMember]
        public int NumError { get; set; }

        [DataMember]
        public SoftwareSummaryState State { get; set; }

        /// <summary>
        /// Returns true only when NumPending, NumError and State all match; null or any other type
        /// gives false.
        /// </summary>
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

            SoftwareAssignmentSummaryState softwareAssignmentSummaryState = obj as SoftwareAssignmentSummaryState;
            if (softwareAssignmentSummaryState == null)
            {
                return false;
            }

            return NumPending == softwareAssignmentSummaryState.NumPending
                && NumError == softwareAssignmentSummaryState.NumError
                && State == softwareAssignmentSummaryState.State;
        }

        public override int GetHashCode()
        {
            // XOR of the three member hashes, so equal summaries always hash equally because
            // Equals compares the same three members.
            return NumPending.GetHashCode() ^ NumError.GetHashCode() ^ State.GetHashCode();
        }
    }
}
