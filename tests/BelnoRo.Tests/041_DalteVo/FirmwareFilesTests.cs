using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DalteVo.Firmware.LibFiles;
using DalteVo.Firmware.LibFiles.Control;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibFiles.Data.LayoutDescription;
using DalteVo.Firmware.LibFiles.Data.LayoutDescription.Definitions;
using DalteVo.Firmware.LibFiles.DeviceSigners;
using DalteVo.Firmware.LibFiles.Readers.IHex;
using DalteVo.Firmware.LibFiles.WebData;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.DeviceParameters;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;
using DalteVo.Firmware.LibFiles.Writers;
using Xunit;

namespace BelnoRo.Tests.LibFiles
{
    public class FirmwareFilesTests : IDisposable
    {
        private const uint Flash = 0x08000000;
        private static readonly byte[] Crypto = { 0, 0, 0, 0, 1, 1, 2, 3, 0, 3, 0, 20, 20, 3, 0, 0, 7, 28 };
        private static readonly byte[] AppInfo = { 1, 2, 0x34, 0x12, 0x78, 0x56, 1, 0, 0, 1, 9, 9, 0, 0, 0, 0 };
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly WebDataCollection<Stm32Parameters, SecureBootloaderParameters> _config = new WebDataCollection<Stm32Parameters, SecureBootloaderParameters>();

        public FirmwareFilesTests()
        {
            Directory.CreateDirectory(_dir);
            var hw = new HardwareInformation { Hardware = new byte[] { 1, 0, 0 }, VendorID = 0x1234, ProductID = 0x5678, BootloaderMajor = 1, BootloaderMinor = 4 };
            _config.BootloaderSourceFile = Write("boot.hex", Image(RegionTypes.Bootloader, Flash, (SectionTypes.HardwareInformation, 0x100, hw.GetBytes()),
                (SectionTypes.CryptoConfiguration, 0x120, Crypto), (SectionTypes.Authentication, 0x140, new byte[4]), (SectionTypes.Secret, 0x150, new byte[32]),
                (SectionTypes.HmacSignature, 0x180, new byte[32]), (SectionTypes.DsaSignature, 0x1C0, new byte[72]), (SectionTypes.InstallationIv, 0x210, new byte[32])));
            _config.FirmwareSourceFile = Write("app.hex", Image(RegionTypes.Application, Flash + 0x800, (SectionTypes.ApplicationInformation, 0x100, AppInfo)));
            var keys = _config.ProgrammingParameters;
            new XteaWriter().GenerateKey(keys);
            Hashes.GetEngine(ChecksumRoutine.StmCrc32).GenerateKey(keys);
            Signers.GetSigner(AuthMethod.EcDsa).LoadKeys(keys);
            _config.ProductionInfo.HardwareRevision = HardwareRevision.Parse("1.2.0");
            _config.ProductionInfo.DevicesCreated = 42;
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void ANewMasterKeyReplacesTheKeysDerivedFromTheOldOne()
        {
            var keys = _config.ProgrammingParameters;
            new XteaWriter().GenerateKey(keys);

            var derived = new SecureBootloaderParameters { MasterKey = keys.MasterKey };
            new XteaWriter().LoadKeys(derived);
            Assert.Equal(new[] { derived.InternalAuthKey, derived.ExternalAuthKey, derived.UnlockKey }, new[] { keys.InternalAuthKey, keys.ExternalAuthKey, keys.UnlockKey });
        }

        [Fact]
        public void IntelHexImageReadsIntoItsRegionsAndSections()
        {
            var layout = new ImageLayout(_config.BootloaderSourceFile, 0xFFFFFC00u, 0x400u);

            Assert.True(layout.GetRegion(RegionTypes.Bootloader, out RegionDescription region));
            Assert.Equal(Flash, region.StartAddress);
            Assert.Equal(0x800, region.Data.Length);
            Assert.True(layout.GetSection(SectionTypes.HardwareInformation, out SectionDescription hw));
            Assert.Equal(0x5678, HardwareInformation.Parse(hw.Data).ProductID);
            Assert.Equal(0x114u, hw.RelativeRomEndAddress);
            Assert.False(layout.GetRegion(RegionTypes.Application, out _));
            Assert.False(layout.GetSection(SectionTypes.ApplicationInformation, out _));
            Assert.Equal("brainpoolP224r1", layout.CryptoConfiguration.DsaCurveName);
            Assert.Equal(AuthMethod.Sha1Hmac, layout.CryptoConfiguration.InternAuthMethod);
        }

        [Fact]
        public void HexRecordsAreCutAtTheBufferEndAndBadChecksumsRejected()
        {
            var reader = new IHexReader(8);
            reader.ReadIHex(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(Hex(4, Enumerable.Range(1, 16).Select(i => (byte)i).ToArray())))), 0);
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 1, 2, 3, 4 }, reader.Buffer);

            Assert.Throws<FormatException>(() => new IHexLine(":0100000001FF"));
        }

        [Fact]
        public void UpdateFileHeaderReadsBack()
        {
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _dir;
            try
            {
                FirmwareConverter.CreateUpdateFile(_config, false);
                var info = new FileInformation(_config.FirmwareDestinationFile);

                Assert.Equal("VID1234_PID5678_From1.0.0_To1.9.9_V0102", info.FileName);
                Assert.Equal((0x1234, 0x5678, new Version(1, 2), 32), (info.VID, info.PID, info.Version, info.CryptoHeaderLength));
                Assert.Equal(HardwareRevision.Parse("1.9.9"), info.ToHardware);
                Assert.Equal(1024 + 32 + 0x800, new FileInfo(info.FilePath).Length);
                Assert.True(HardwareRevision.Parse("1.5.0").Compatible(info));
                Assert.False(HardwareRevision.Parse("2.0.0").Compatible(info));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void UpdateFileReplacesALongerOldFile()
        {
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _dir;
            try
            {
                FirmwareConverter.CreateUpdateFile(_config, false);
                File.AppendAllText(_config.FirmwareDestinationFile, "left over from a longer file");
                FirmwareConverter.CreateUpdateFile(_config, false);
                Assert.Equal(1024 + 32 + 0x800, new FileInfo(_config.FirmwareDestinationFile).Length);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void ProductionImageSignaturesVerifyAndATamperedImageFails()
        {
            uint[] cpuId = { 0x05DBFF30, 0x3933574D, 0x43227705 };
            var output = new MemoryStream();
            using (var boot = File.OpenRead(_config.BootloaderSourceFile))
            using (var app = File.OpenRead(_config.FirmwareSourceFile))
                FirmwareConverter.CreateProductionFile(new LocalSigner(), _config, cpuId, boot, app, output);
            byte[] image = output.ToArray();
            byte[] hw = image.Skip(0x100).Take(20).ToArray();
            byte[] signed = cpuId.ToByteArray().Concat(hw).ToArray(64);
            byte[] hmac = image.Skip(0x180).Take(image[0x141]).ToArray();
            byte[] dsa = image.Skip(0x1C0).Take(image[0x142]).ToArray();
            var keys = _config.ProgrammingParameters;

            Assert.Equal(0x1000, image.Length);
            Assert.Equal((42, "1.2.0"), (HardwareInformation.Parse(hw).SerialNumber, HardwareInformation.Parse(hw).HardwareRevision.ToString()));
            Assert.Equal(_config.BootloaderLastChecksum, BitConverter.ToUInt32(hw, 16));
            Assert.True(Signers.GetSigner(AuthMethod.Sha1Hmac).VerifyDeviceSignature(signed, hmac, keys));
            Assert.True(Signers.GetSigner("brainpoolP224r1").VerifyDeviceSignature(signed, dsa, keys));
            signed[12] ^= 1;
            Assert.False(Signers.GetSigner(AuthMethod.Sha1Hmac).VerifyDeviceSignature(signed, hmac, keys));
            Assert.False(Signers.GetSigner(AuthMethod.EcDsa).VerifyDeviceSignature(signed, dsa, keys));
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        // A 2 KB region with its layout description at 0x400 and the given sections.
        private static string Image(RegionTypes type, uint start, params (SectionTypes type, uint offset, byte[] data)[] sections)
        {
            byte[] image = Enumerable.Repeat((byte)0xFF, 0x800).ToArray();
            var layout = new List<uint> { ImageLayout.LayoutMagic, 1u | (uint)sections.Length << 16, (uint)type, start, start + 0x800 };
            foreach (var s in sections)
            {
                layout.AddRange(new[] { (uint)s.type, start + s.offset, (uint)s.data.Length });
                s.data.CopyTo(image, s.offset);
            }
            layout.ToArray().ToByteArray().CopyTo(image, 0x400);
            return Hex(start, image);
        }

        private static string Hex(uint start, byte[] data)
        {
            var hex = new StringBuilder(Line(4, 0, BitConverter.GetBytes(start).Skip(2).Reverse().ToArray()));
            for (int i = 0; i < data.Length; i += 16)
                hex.Append(Line(0, (int)start + i, data.Skip(i).Take(16).ToArray()));
            return hex.Append(Line(1, 0, new byte[0])).ToString();
        }

        private static string Line(byte type, int address, byte[] data)
        {
            byte[] record = new[] { (byte)data.Length, (byte)(address >> 8), (byte)address, type }.Concat(data).ToArray();
            return ":" + record.ToAsciiString("", "") + ((byte)(256 - record.Sum(b => b) % 256)).ToString("X2") + "\n";
        }
    }
}
