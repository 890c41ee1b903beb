namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// The status message page of one device; its grid asks ListStatusViewerMessages by this
    /// name.
    /// </summary>
    public class StatusViewerViewModel
    {
        public string DeviceName { get; set; }
    }
}
