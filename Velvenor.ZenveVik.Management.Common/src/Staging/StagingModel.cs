/*
 * Reports the total, occupied and free slot counts of a named staging slot pool. The error
 * subclass copies an existing status and adds the number of slots that were needed.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Staging
{
    [DataContract]
    public class StagingSlotStatus
    {
        public StagingSlotStatus(string name, int? totalNumberOfSlots, int numberOfOccupiedSlots)
        {
            Name = name;
            // A null total means no limit and becomes int.MaxValue; with 3 slots occupied, the
            // available count is then int.MaxValue minus 3.
            TotalNumberOfSlots = totalNumberOfSlots ?? int.MaxValue;
            NumberOfOccupiedSlots = numberOfOccupiedSlots;
            NumberOfAvailableSlots = TotalNumberOfSlots - NumberOfOccupiedSlots;
        }
        [DataMember] public string Name { get; private set; }
        [DataMember] public int TotalNumberOfSlots { get; private set; }
        [DataMember] public int NumberOfOccupiedSlots { get; private set; }
        [DataMember] public int NumberOfAvailableSlots { get; private set; }
    }

    [DataContract]
    public class StagingSlotValidationErrorResult: StagingSlotStatus
    {
        /// <summary>
        /// The base constructor recomputes the available slots from the copied counts.
        /// </summary>
        public StagingSlotValidationErrorResult(StagingSlotStatus stagingSlotStatus, int numberOfNeededSlots): 
            base(stagingSlotStatus.Name, stagingSlotStatus.TotalNumberOfSlots, stagingSlotStatus.NumberOfOccupiedSlots)
        { 
            NumberOfNeededSlots = numberOfNeededSlots;
        }

        [DataMember] public int NumberOfNeededSlots { get; private set; }
    }
}
