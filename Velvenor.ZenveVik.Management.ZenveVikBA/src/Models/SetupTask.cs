/*
 * One progress entry for the UI, holding package and sub-task IDs and a state. DisplayName is
 * "Verb Name", or just Name when Verb is empty.
 */
namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    public class SetupTask
    {
        public string PackageID { get; set; }

        public string SubTaskID { get; set; }

        public SetupTaskState State { get; set; }

        public string Name { get; set; }

        public string Verb { get; set; }

        public string DisplayName
        {
            get { return string.IsNullOrEmpty(Verb) ? Name : string.Format("{0} {1}", Verb, Name); }
        }

        public SetupTask()
        {
            State = SetupTaskState.None;
        }
    }
}
