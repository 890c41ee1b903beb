namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Result payload of an add-device job, telling callers whether a new device was created or an
    /// existing one was reused.
    /// </summary>
    public class AddDeviceJobContent
    {
        public AddDeviceJobContent(bool sccmDeviceCreated)
        {
            SccmDeviceCreated = sccmDeviceCreated;
        }

        public bool SccmDeviceCreated { get; private set; }
    }
}
