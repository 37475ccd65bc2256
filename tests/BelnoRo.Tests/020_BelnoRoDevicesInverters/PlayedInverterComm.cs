using System;
using System.Text;
using System.Threading.Tasks;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Logging;
using BelnoRo.Devices.Inverters;
using BelnoRo.Devices.Inverters.Versions.V2.Responses;

namespace BelnoRo.Tests.Inverters
{
    /// <summary>
    /// A test-played device side of the inverter connection: it answers each text command through
    /// Answer, as a reply packet handed to the driver's ProcessData on another thread, and each
    /// bootloader command through Bootload, and holds the whitelists the driver checks against.
    /// </summary>
    internal class PlayedInverterComm : IInverterComm
    {
        public IInverter Inverter { get; set; }
        public Func<string, string> Answer { get; set; } = command => null;
        /// <summary>
        /// The bootloader's answer to a bootloader command, given at once on the sending thread.
        /// </summary>
        public Func<byte[], string> Bootload { get; set; } = data => null;
        public AllowedFirmwareVersions[] AllowedInverterVersions { get; set; } = new AllowedFirmwareVersions[0];
        public AllowedInverterVersion AllowedInverter { get; set; }
        public DischargerVersion DischargerVersion { get; set; } = DischargerVersion.V1;
        public string DeviceTypeString { get; set; } = "BA500";

        public bool SendInverterCommand(IInverterTransaction data)
        {
            var reply = Answer(Encoding.ASCII.GetString(data.Data).Trim('\r'));
            if (reply != null)
                Task.Run(() => Inverter.ProcessData(new InverterDataPacket(DischargerCommType.Response, data.PacketID, 0, Encoding.ASCII.GetBytes(reply + "\r"))));
            return true;
        }

        public void VersionChanged(IDischargerVersion version) { }
        public bool QueueInverterCommand(byte[] data, Action<object, IDischargerBootloader> callback)
        {
            var reply = Bootload(data);
            if (reply != null)
                callback(this, BootloaderVersionResponse.ParseInverterResponse(this, reply, reply));
            return reply != null;
        }

        public bool QueueInverterCommand(string data, Action<object, IDischargerBootloader> callback) => QueueInverterCommand(Encoding.ASCII.GetBytes(data), callback);
        public void OnInverterCommandSend(string cmd) { }
        public void OnInverterResponseReceived(InverterResponse resp) { }
        public void OnAsyncInverterMessageReceived(InverterResponse resp) { }
        public string DischargerFirmwareFileName { get; set; } = "inverter.bin";
        public string DischargerBootloaderFileName => "bootloader.bin";

        public string Name => "played inverter";
        public string ScannedSerial => "0001";
        public string LicenseSerial => "0001";
        public IMeasurementChannel[] MeasurmentChannels => new IMeasurementChannel[0];

        public void Debug(Source source, string format, params object[] args) { }
        public void Info(Source source, string format, params object[] args) { }
        public void Warning(Source source, string format, params object[] args) { }
        public void Error(Source source, string format, params object[] args) { }
        public void LogException(Source source, Exception exception) { }
        public void LogException(Source source, Exception exception, string message) { }
        public void LogException(Source source, Exception exception, string message, Level level) { }
        public LogFilter Filter { get; set; }
    }
}
