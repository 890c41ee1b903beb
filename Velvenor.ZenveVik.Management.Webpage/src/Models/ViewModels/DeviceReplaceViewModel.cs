namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// Replace wizard: the exchange device is either an existing one (ExchangeDevice) or a new
    /// one (ExchangeDeviceIdentifiers), and the old name is kept or not.
    /// </summary>
    public class DeviceReplaceViewModel
    {
        public int DeviceToReplaceID { get; set; }

        public string DeviceToReplaceName { get; set; }

        public bool KeepDeviceName { get; set; }

        public bool ExchangeDeviceIsExisting { get; set; }

        public DeviceSelectionViewModel ExchangeDevice { get; set; }

        public DeviceIdentifiersViewModel ExchangeDeviceIdentifiers { get; set; }

        public CopyOptionsViewModel CopyOptions { get; set; }
    }
}
