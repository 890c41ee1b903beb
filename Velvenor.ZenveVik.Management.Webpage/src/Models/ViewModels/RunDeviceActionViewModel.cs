namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// A device action split into program and arguments for the client to start, or the ID of the
    /// result of an action the server runs.
    /// </summary>
    public class RunDeviceActionViewModel
    {
        public string Command { get; set; }

        public string Arguments { get; set; }

        public DeviceActionContext Context { get; set; }

        public int ResultID { get; set; }
    }
}
