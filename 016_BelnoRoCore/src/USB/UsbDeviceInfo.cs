namespace BelnoRo.Core.USB
{
    /// <summary>
    /// One device interface found by UsbHidPort: its path, ids and strings, and whether it could
    /// not be opened or is already open by this program.
    /// </summary>
    public class UsbDeviceInfo
    {
        public string DevicePath;
        public int VendorID;
        public int ProductID;
        public string Product;
        public string Manufacturor;
        public string SerialNumber;
        public bool FailedToOpen;
        public bool UsedByUs;
    }
}
