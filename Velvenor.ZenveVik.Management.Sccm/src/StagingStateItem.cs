/*
 * Summarizes where a device stands in a task sequence run. It holds the device's ID and name, the
 * start and latest message times, the current TaskSequenceState, and the sequence and collection
 * IDs.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;

    public class StagingStateItem
    {
        public StagingStateItem()
        {

        }

        public int DeviceResourceID { get; set; }

        public string DeviceName { get; set; }

        public DateTime TaskSequenceStartTime { get; set; }

        public DateTime LatestMessageTime { get; set; }

        public TaskSequenceState TaskSequenceState { get; set; }

        public string TaskSequenceName { get; set; }

        public string TaskSequenceID { get; set; }

        public string CollectionID { get; set; }
    }
}
