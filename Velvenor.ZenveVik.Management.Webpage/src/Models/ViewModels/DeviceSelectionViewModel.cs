namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// A device picked from a selection list, with the label and name pattern the list shows.
    /// </summary>
    public class DeviceSelectionViewModel
    {
        public string Label { get; set; }

        public string ValidationPattern { get; set; }

        public int SelectedDeviceID { get; set; }

        public string SelectedDeviceName { get; set; }

        public int SelectedDeviceTypeID { get; set; }
    }
}
