/*
 * Turns a bootloader image and an application image into update output and production output. Both
 * methods load images through ImageLayout, and the bootloader's crypto configuration chooses the
 * hash engine and output writer used for the application as well. CreateUpdateFile recomputes the
 * application checksums. It then writes an info header plus writer-encoded application data to the
 * path named in the image's application information. CreateProductionFile patches the bootloader's
 * hardware information, checksum, signatures, secret and IV in place, and writes the bootloader
 * region to the output stream. When an application stream is given, it also writes the application
 * at its offset from the bootloader start.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibFiles.Data.LayoutDescription;
using DalteVo.Firmware.LibFiles.Data.LayoutDescription.Definitions;
using DalteVo.Firmware.LibFiles.DeviceSigners;
using DalteVo.Firmware.LibFiles.GUI;
using DalteVo.Firmware.LibFiles.WebData;
using DalteVo.Firmware.LibFiles.WebData.Data;

namespace DalteVo.Firmware.LibFiles.Control
{
    public static class FirmwareConverter
    {
        /// <summary>
        /// Throws ArgumentException when either source path is not an existing file, and
        /// IOException when the firmware has no application information section. A null logLine
        /// means nothing is logged. The destination path is stored in config before any checksum or
        /// output work, so it stays set even if a later step throws.
        /// </summary>
        public static void CreateUpdateFile(IWebDataCollection config, bool guiMode = true, Action<string> logLine = null)
        {
            if (!File.Exists(config.BootloaderSourceFile))
                throw new ArgumentException("No bootloader file provided");
            if (!File.Exists(config.FirmwareSourceFile))
                throw new ArgumentException("No firmware file provided");

            ImageLayout BootloaderLayout = new ImageLayout(config.BootloaderSourceFile, 0xFFFFFC00u, 0x400u);
            SectionDescription HardwareData;
            BootloaderLayout.GetSection(SectionTypes.HardwareInformation, out HardwareData);
            HardwareInformation DeviceInfo = HardwareInformation.Parse(HardwareData.Data);
            IHash HashEngine = Hashes.GetEngine(BootloaderLayout.CryptoConfiguration.ChecksumRoutine);

            ImageLayout FirmwareLayout = new ImageLayout(config.FirmwareSourceFile, 0xFFFFFC00u, 0x400u);
            RegionDescription ApplicationRegion;
            FirmwareLayout.GetRegion(RegionTypes.Application, out ApplicationRegion);
            SectionDescription AppInfoSection;
            if (!FirmwareLayout.GetSection(SectionTypes.ApplicationInformation, out AppInfoSection))
                throw new IOException("Failed to read the application information");
            ApplicationInfo AppInfo = new ApplicationInfo(AppInfoSection.Data);
            string outputPath = AppInfo.OutputFile;
            config.FirmwareDestinationFile = outputPath;
            if (logLine != null)
                logLine.Invoke("Writing output to location..: " + outputPath);

            if (guiMode)
            {
                AppInfo.TestOutputFile(outputPath);
            }


            // The application region is re-checksummed with the application checksum key, using
            // the end of the application information section as patch address. CheckSum is read
            // right after this call and before the patch and EEPROM sections reuse the engine, so
            // the stored and logged value is the application's.
            ApplicationRegion.UpdateChecksum(HashEngine, config.ProgrammingParam.ApplicationChecksumKey, AppInfoSection.RelativeRomEndAddress);
            config.FirmwareLastChecksum = HashEngine.CheckSum;
            if (logLine != null)
                logLine.Invoke(string.Format("Firmware checksum...........: 0x{0:x8}", HashEngine.CheckSum));

            SectionDescription PatchSection;
            if (FirmwareLayout.GetSection(SectionTypes.PatchConfig, out PatchSection))
            {
                PatchSection.UpdateChecksum(HashEngine);
            }
            SectionDescription EEPROMSection;
            if (FirmwareLayout.GetSection(SectionTypes.Eeprom, out EEPROMSection))
            {
                EEPROMSection.UpdateChecksum(HashEngine);
            }

            // FileMode.Create replaces any existing file. The info header goes into the stream
            // before the writer is opened on it, so the header comes first. The writer is closed
            // before the using block disposes the stream.
            using (FileStream stream = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
            {
                IOutputWriter OutputWriter = OutputWriters.GetWriter(BootloaderLayout.CryptoConfiguration.FirmwareUpdateMethod);

                FileInformation.WriteInfo(stream, AppInfo, OutputWriter);
                OutputWriter.Open(stream, config.ProgrammingParam);
                OutputWriter.Write(ApplicationRegion.Data, ApplicationRegion.StartAddress);
                OutputWriter.Close();
            }

        }
        /// <summary>
        /// Works on caller-owned streams and does not dispose them. Throws IOException when the
        /// bootloader lacks hardware information, authentication or secret sections, or when a
        /// given application lacks application information. BootloaderLastChecksum and
        /// FirmwareLastChecksum are written back into config.
        /// </summary>
        public static void CreateProductionFile(ISignInterface signIface, IWebDataCollection config, uint[] cpuId, Stream bootloader
            , Stream application, Stream output, Action<string> logLine = null)
        {
            string cpuID;
            if (cpuId == null)
            {
                cpuID = Prompt.Show(Application.OpenForms.Cast<Form>().FirstOrDefault(), "Please enter the CPU ID to create the production file for (eg. 05DBFF303933574D43227705)"
                    , "CPU ID Required", "05DBFF303933574D43227705");
                if (string.IsNullOrWhiteSpace(cpuID) || (cpuID.Length != 24))
                    throw new ArgumentException("CPU ID must be set and must be 24 characters long");

                // The 24 characters are read as three 8-digit hex words: characters 0–7 give
                // cpuId[0], 8–15 give cpuId[1] and 16–23 give cpuId[2]. A non-hex character makes
                // uint.Parse throw FormatException.
                cpuId = Enumerable.Range(0, 3)
                    .Select(offset => uint.Parse(cpuID.Substring(offset * 8, 8), NumberStyles.HexNumber)).ToArray();
            }


            ImageLayout BootloaderLayout = new ImageLayout(bootloader, 0xFFFFFC00u, 0x400u);
            RegionDescription BootloaderRegion;
            BootloaderLayout.GetRegion(RegionTypes.Bootloader, out BootloaderRegion);
            CryptographyConfiguration CryptoConfig = BootloaderLayout.CryptoConfiguration;
            IHash HashEngine = Hashes.GetEngine(CryptoConfig.ChecksumRoutine);
            IOutputWriter OutputWriter = OutputWriters.GetWriter(CryptoConfig.FirmwareUpdateMethod);

            SectionDescription HardwareData;
            if (!BootloaderLayout.GetSection(SectionTypes.HardwareInformation, out HardwareData))
                throw new IOException("Missing hardware information data");

            HardwareInformation DeviceInfo = HardwareInformation.Parse(HardwareData.Data);
            // Hardware information is updated from the production info and patched back into its
            // section before the bootloader checksum is taken. This way both the checksum and the
            // signed device data cover the new bytes.
            DeviceInfo.Update(config.ProductionInfo.HardwareRevision, config.ProductionInfo.ProdDate, config.ProductionInfo.DevicesCreated);
            HardwareData.PatchData(DeviceInfo.GetBytes());

            BootloaderRegion.UpdateChecksum(HashEngine, config.ProgrammingParam.BootloaderChecksumKey, HardwareData.RelativeRomEndAddress);
            config.BootloaderLastChecksum = HashEngine.CheckSum;
            if (logLine != null)
                logLine.Invoke(string.Format("Checksum: {0} (0x{1:x8})", HashEngine.Name, HashEngine.CheckSum));


            if (logLine != null)
                logLine.Invoke("Signers:  " + String.Join(" - ", CryptoConfig.DsaCurveName, CryptoConfig.InternAuthMethod.ToString()));
            byte[] deviceSign = Utils.ToArray(cpuId.ToByteArray().Concat(HardwareData.Data), 64);
            // Each CPU ID word becomes 8 lowercase hex digits, so words 0x1, 0xAB and 0x0 give
            // "00000001000000ab00000000".
            string cpuIDAsString = string.Join("", cpuId.Select(id => id.ToString("x8")));
            SigningRequest SignatureRequest = new SigningRequest()
            {
                InternalMethod = CryptoConfig.InternAuthMethod.ToString(),
                ExternalMethod = CryptoConfig.DsaCurveName,
                DeviceSignature = deviceSign,
            };
            SignResult Signature = signIface.SignDevice(config, cpuIDAsString, SignatureRequest);

            SectionDescription AuthenticationSection;
            if (!BootloaderLayout.GetSection(SectionTypes.Authentication, out AuthenticationSection))
                throw new IOException("Failed to read authentication data");
            // Only the first four authentication bytes are kept. Bytes 1, 2 and 3 are overwritten
            // below with the internal signature, external signature and encrypted IV lengths,
            // while byte 0 keeps its value from the image. Each length is cast to byte, so only
            // its low 8 bits are stored.
            byte[] AuthenticationData = AuthenticationSection.Data.Take(4).ToArray();

            SectionDescription SecretSection;
            if (!BootloaderLayout.GetSection(SectionTypes.Secret, out SecretSection))
                throw new IOException("Failed to read secret section");

            byte[] XorKey, MasterKey;
            byte[] Secret = OutputWriter.SplitSecret(config.ProgrammingParam, out XorKey, out MasterKey);
            byte[] EncryptedIV;
            byte[] IV = OutputWriter.CreateProductionIV(cpuId, out EncryptedIV, config.ProgrammingParam);


            // In any mode other than SecretMethodUnsecured, the section is filled with 0xFF and
            // receives only the XOR key. Unsecured mode zeroes the section and writes as many zero
            // bytes as the XOR key has, followed by the plain secret. For example, a 16-byte XOR
            // key and a 16-byte secret give 16 zero bytes, then the 16 secret bytes.
            if (CryptoConfig.SecretExchangeMethod != SecurityMethod.SecretMethodUnsecured)
            {
                SecretSection.Clear(0xff);
                SecretSection.PatchData(XorKey);
            }
            else
            {
                SecretSection.Clear(0x00);
                byte[] payload = XorKey.Select(b => (byte)0).Concat(Secret).ToArray();
                SecretSection.PatchData(payload);
            }

            SectionDescription HmacSection;
            BootloaderLayout.GetSection(SectionTypes.HmacSignature, out HmacSection);
            HmacSection.Clear(0xff);
            HmacSection.PatchData(Signature.InternalSignature);
            AuthenticationData[1] = (byte)Signature.InternalSignature.Length;

            SectionDescription DsaSection;
            BootloaderLayout.GetSection(SectionTypes.DsaSignature, out DsaSection);
            DsaSection.Clear(0xff);
            DsaSection.PatchData(Signature.ExternalSignature);
            AuthenticationData[2] = (byte)Signature.ExternalSignature.Length;

            SectionDescription IVSection;
            BootloaderLayout.GetSection(SectionTypes.InstallationIv, out IVSection);

            // The encrypted IV and its length in byte 3 are written only in secured modes. In
            // unsecured mode the IV section is zeroed and byte 3 keeps its value from the image.
            if (CryptoConfig.SecretExchangeMethod != SecurityMethod.SecretMethodUnsecured)
            {
                IVSection.Clear(0xff);
                IVSection.PatchData(EncryptedIV);
                AuthenticationData[3] = (byte)EncryptedIV.Length;
            }
            else
                IVSection.Clear(0x00);

            // Patched last, after all three lengths have been set, so the section holds the final
            // values.
            AuthenticationSection.PatchData(AuthenticationData);

            output.Write(BootloaderRegion.Data, 0, BootloaderRegion.Data.Length);

            if (application != null)
            {
                ImageLayout AppLayout = new ImageLayout(application, 0xFFFFFC00u, 0x400u);
                RegionDescription AppRegion;
                AppLayout.GetRegion(RegionTypes.Application, out AppRegion);
                SectionDescription AppInfoSection;
                if (!AppLayout.GetSection(SectionTypes.ApplicationInformation, out AppInfoSection))
                    throw new IOException("Failed to read the application information");

                // The application uses the bootloader's hash engine. FirmwareLastChecksum is read
                // before the patch, EEPROM and fixed-config sections run through the same engine.
                AppRegion.UpdateChecksum(HashEngine, config.ProgrammingParam.ApplicationChecksumKey, AppInfoSection.RelativeRomEndAddress);
                config.FirmwareLastChecksum = HashEngine.CheckSum;

                SectionDescription PatchSection;
                if (AppLayout.GetSection(SectionTypes.PatchConfig, out PatchSection))
                {
                    PatchSection.UpdateChecksum(HashEngine);
                }
                SectionDescription EEPROMSection;
                if (AppLayout.GetSection(SectionTypes.Eeprom, out EEPROMSection))
                {
                    EEPROMSection.UpdateChecksum(HashEngine);
                }
                SectionDescription FixedConfigSection;
                if (AppLayout.GetSection(SectionTypes.FixedConfig, out FixedConfigSection))
                {
                    FixedConfigSection.UpdateChecksum(HashEngine);
                }

                // Seeks to the application's offset from the bootloader start: a bootloader at
                // 0x08000000 and an application at 0x08004000 give 0x4000. The subtraction is
                // unsigned, so an application below the bootloader wraps to a large value.
                uint seekPos = AppRegion.StartAddress - BootloaderRegion.StartAddress;
                output.Seek(seekPos, SeekOrigin.Begin);
                OutputWriter.WriteProductionFile(AppRegion.Data, IV, config.ProgrammingParam, output);
                OutputWriter.Close();
            }
        }
    }
}
