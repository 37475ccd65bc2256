/*
 * Extends the WinUSBNet USBDevice with the two transfer styles the bootloader code uses: vendor
 * control transfers on the default endpoint with value and index zero, and raw bulk reads and
 * writes on the first interface's pipes. Bulk calls are guarded by SupportsBulkTransfers and throw
 * InvalidOperationException when it is false. The remaining properties expose descriptor fields.
 */
using System.Linq;
using MadWizard.WinUSBNet;

namespace DalteVo.Firmware.LibUSB
{
    public class WinUSBDevice : USBDevice
    {
        public const byte VENDOR_REQUEST = 0x40;
        public const byte IN_REQUEST = 0x80;

        public WinUSBDevice(USBDeviceInfo devInfo) : base(devInfo)
        {
        }

        // simple commands
        public void SendVendorCommand(byte commandCode)
        {
            ControlOut(VENDOR_REQUEST, commandCode, 0, 0);
        }

        // with payloads
        public void SendVendorCommand(byte commandCode, byte[] data)
        {
            ControlOut(VENDOR_REQUEST, commandCode, 0, 0, data);
        }
        
        public byte[] ReadVendorCommand(byte commandCode, int dataLength)
        {
            // 0x80 | 0x40 gives 0xC0, which USB request-type encoding reads as a device-to-host
            // vendor request; dataLength sets how many bytes are requested.
            return ControlIn(IN_REQUEST | VENDOR_REQUEST, commandCode, 0, 0, dataLength);
        }
        
        public void Write(byte[] data)
        {
            if (!SupportsBulkTransfers)
            {
                throw new System.InvalidOperationException("Bulk endpoint not supported by bootloader");
            }
            
            Interfaces[0].OutPipe.Write(data);
        }
        
        public void Read(ref byte[] data)
        {
            if (!SupportsBulkTransfers)
            {
                throw new System.InvalidOperationException("Bulk endpoint not supported by bootloader");
            }
            
            // The caller's buffer sets the maximum read size, and a short read shrinks the array
            // through ref, so a 512-byte buffer that receives 20 bytes comes back with length 20.
            int bytesRead = Interfaces[0].InPipe.Read(data);
            if (bytesRead < data.Length)
            {
                System.Array.Resize(ref data, bytesRead);
            }
        }

        public bool CheckBulkTimeout(int timeoutValue)
        {
            if (!SupportsBulkTransfers) return false;

            // Only the IN pipe timeout is set, and only when it differs; the method returns false
            // when bulk transfers are unavailable.
            if (Interfaces[0].InPipe.Policy.PipeTransferTimeout != timeoutValue)
            {
                Interfaces[0].InPipe.Policy.PipeTransferTimeout = timeoutValue;
            }
            return true;
        }
        
        public int VID => Descriptor.VID;

        public int PID => Descriptor.PID;

        public string Name => Descriptor.Product;

        public string Manufacturer => Descriptor.Manufacturer;

        public string Product => Descriptor.Product;

        public string SerialNumber => Descriptor.SerialNumber;

        public string DevicePath => Descriptor.PathName;

        /// <summary>
        /// True when Interfaces exists and every interface has at least one pipe.
        /// </summary>
        public bool SupportsBulkTransfers =>
            Interfaces != null && Interfaces.All(i => i.Pipes.Any());
        
        public override string ToString()
        {
            var d = Descriptor;
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("VID : " + d.VID.ToString("X"));
            sb.AppendLine("PID : " + d.PID.ToString("X"));
            sb.AppendLine("Name : " + d.Product);
            sb.AppendLine("Mfr : " + d.Manufacturer);
            sb.AppendLine("Snr : " + d.SerialNumber);
            sb.AppendLine("Dev Path: " + d.PathName);
            return sb.ToString();
        }
    }
}
