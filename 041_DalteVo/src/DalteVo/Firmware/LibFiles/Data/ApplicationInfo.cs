using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalteVo.Firmware.LibFiles.Control;

namespace DalteVo.Firmware.LibFiles.Data
{
    /// <summary>
    /// Contains the data that has been specified by the user
    /// </summary>
    public class ApplicationInfo
    {
        public ApplicationInfo()
        {
            
        }
        public ApplicationInfo(byte[] data)
        {
            ParseInfo(data);
        }

        /// <summary>
        /// Expects at least 12 bytes: version (0-1), VID (2-3), PID (4-5), from-revision (6-8) and
        /// to-revision (9-11). All fields are assigned before validation, so a throw leaves the
        /// object partly filled.
        /// </summary>
        public void ParseInfo(byte[] data)
        {
            // The version is read big-endian, unlike VID and PID, which BitConverter reads in host
            // byte order. Example: bytes 01 02 give 0x0102, shown by Version as 1.2.
            RawVersion = (ushort)(data[0] << 8 | data[1]);
            VID = BitConverter.ToUInt16(data, 2);
            PID = BitConverter.ToUInt16(data, 4);
            FromHardware = new HardwareRevision(data.Skip(6).Take(3).ToArray());
            ToHardware = new HardwareRevision(data.Skip(9).Take(3).ToArray());

            if (RawVersion == 0)
            {
                throw new ArgumentException("Version not provided");
            }
            // Both 0 and 0xFFFF count as unset, and the same rule applies to the PID.
            if (VID == 0 || VID == 0xFFFF)
            {
                throw new ArgumentException("VID is not set");
            }
            if (PID == 0 || PID == 0xFFFF)
            {
                throw new ArgumentException("PID is not set");
            }
            Console.WriteLine("Found:");
            Console.WriteLine($"  Version: {RawVersion:X4}");
            Console.WriteLine($"  VID:     {VID:X4}");
            Console.WriteLine($"  PID:     {PID:X4}");
            Console.WriteLine($"  HwRev:   {FromHardware} -> {ToHardware}");
            Console.WriteLine(HardwareRevision.Parse(FromHardware.ToString()));
            Console.WriteLine(HardwareRevision.Parse(ToHardware.ToString()));
        }

        /// <summary>
        /// The autodetection address
        /// </summary>
        public int AutoDetectAddress { get; set; }

        /// <summary>
        /// The output wirter to log object
        /// </summary>
        public IOutputWriter Writer { get; set; }

        /// <summary>
        /// The VID there the firmware image is designed for
        /// </summary>
        public ushort VID { get; set; }

        /// <summary>
        /// The PID there this firmware is designed for
        /// </summary>
        public ushort PID { get; set; }

        /// <summary>
        /// The complete version adding together major and minor version
        /// </summary>
        public ushort RawVersion { get; set; }

        /// <summary>
        /// The version there the firmware is designed for
        /// </summary>
        public Version Version => new Version(RawVersion >> 8 & 0xff, RawVersion & 0xff);

        /// <summary>
        /// The hardware revision that this firmware is valid for 
        /// </summary>
        public HardwareRevision FromHardware { get; set;}

        /// <summary>
        /// The hardware revision that this firmware was programmed for 
        /// </summary>
        public HardwareRevision ToHardware { get; set; }
        
        /// <summary>
        /// The Output File corretlty formated
        /// </summary>
        public string OutputFile => $"VID{VID:X4}_PID{PID:X4}_From{FromHardware}_To{ToHardware}_V{RawVersion:X4}.fwbin";

        /// <summary>
        /// Names the file after the target revision only and appends the production date from the
        /// bootloader settings.
        /// </summary>
        public string ProductionOutputFile(BootloaderSettings blSettings) =>
            $"PROD_VID{VID:X4}_PID{PID:X4}_{ToHardware}_V{RawVersion:X4}_{blSettings.ProductionDate}.bin";

        /// <summary>
        /// The header length of the crypto header
        /// </summary>
        public uint CryptoHeaderLength { get; set; }

        /// <summary>
        /// Returns quietly when the file is absent, otherwise asks the user. Answering No throws
        /// IOException, and Yes deletes the existing file.
        /// </summary>
        public void TestOutputFile(string filePath)
        {
            if (!File.Exists(filePath)) return;
            if (
                MessageBox.Show("Output file: " + filePath + " already exists\n\nWant to override?", "File Exists",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                throw new IOException("The file " + filePath + " already exists");
            }
            File.Delete(filePath);
        }

        public static ApplicationInfo Parse(byte[] data)
        {
            return new ApplicationInfo(data);
        }
    }
}
