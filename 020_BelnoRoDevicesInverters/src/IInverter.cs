using System;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Devices.Inverters
{
    public interface IInverter
    {
        /// <summary>
        /// Raised with the command text as it is sent.
        /// </summary>
        event Action<string> CommandSend;
        /// <summary>
        /// Raised with a message when a check fails.
        /// </summary>
        event Action<string> ValidationError;
        /// <summary>
        /// Raised for each response received.
        /// </summary>
        event Action<InverterResponse> ResponseReceived;

        void Online();
        void Offline();

        /// <summary>
        /// Returns false when the channel could not be claimed.
        /// </summary>
        bool ClaimDischarger(Channel channel);
        /// <summary>
        /// Returns false when the channel could not be released.
        /// </summary>
        bool ReleaseDischarger(Channel channel);

        /// <summary>
        ///     The data is processed by the current actions. We do this to mitigate
        ///     the application having to know which Inverter processed
        ///     the data.
        /// </summary>
        void ProcessData(InverterDataPacket data);

        /// <summary>
        /// Keeps track of the last fully received bootloader response
        /// </summary>
        IDischargerBootloader LastBootloaderResponse { get; }

        /// <summary>
        ///     Keeps track of the last fully received status response
        /// </summary>
        IDischargerStatus LastStatus { get; }

        /// <summary>
        ///     Keeps track of the temperature of the most violating NTC
        /// </summary>
        double Temperature { get; }

        /// <summary>
        ///     The temperature as a percentage from Ta to Tc
        /// </summary>
        int TemperaturePercentage { get; }

        /// <summary>
        ///     The temperature ambient
        /// </summary>
        double TemperatureAmbient { get; }

        /// <summary>
        ///     The temperature in degrees C where the fan turns on
        /// </summary>
        double TemperatureFanOn { get; }

        /// <summary>
        ///     The temperature in degrees C where the fan turns off
        /// </summary>
        double TemperatureFanOff { get; }

        /// <summary>
        ///     The temperature in degrees C where the Device will shut off
        /// </summary>
        double TemperatureCritical { get; }

        /// <summary>
        ///     Indicates whether the temperature indicates a critical condition
        /// </summary>
        bool HasOverTemperature { get; }


        /// <summary>
        ///     Indicates which channel the inverter is connected with.
        /// </summary>
        Channel UsedChannel { get; }

        /// <summary>
        ///     Indicates the version of the Inverter
        /// </summary>
        DischargerVersion DischargerVersion { get; }

        /// <summary>
        ///     Indicates the version of the Inverter
        /// </summary>
        Version Version { get;  }

        /// <summary>
        /// Hardware version as text; HardwareVersionObject gives the same as a Version for
        /// comparisons.
        /// </summary>
        string HardwareVersion { get; }

        /// <summary>
        /// Version form of HardwareVersion, used when versions have to be ordered or compared.
        /// </summary>
        Version HardwareVersionObject { get; }

        /// <summary>
        ///     Returns the device Checksum
        /// </summary>
        uint Checksum { get; }

        /// <summary>
        ///     Indicates whether this inverter is not free to be used
        /// </summary>
        bool IsUsed { get; }

        /// <summary>
        ///     Indicates whether this inverter is free
        /// </summary>
        bool IsFree { get; }

        /// <summary>
        ///     Indicates whether this inverter is online
        /// </summary>
        bool IsOnline { get; }

        /// <summary>
        ///     Makes the Discharger authenticate itself. This will result the callback.
        /// </summary>
        void Authenticate(Action<AuthenticationResult> callback);


        /// <summary>
        ///     Requests the status of the inverter.
        /// </summary>
        bool GetStatus(Action<object, IDischargerStatus> callback);

        /// <summary>
        /// Requests the version of the inverter.
        /// </summary>
        bool GetVersion(Action<object, IDischargerVersion> callback);

        /// <summary>
        ///     Set the inverter current limits. The inverter will draw as much as specified and not more.
        /// </summary>
        /// <param name="contCurrent"></param>
        /// <param name="maxCurrent"></param>
        /// <param name="contPower"></param>
        /// <param name="maxPower"></param>
        /// <param name="minDischargeVoltage"></param>
        /// <param name="callback"></param>
        bool SetLimits(double contCurrent, double maxCurrent, double contPower, double maxPower,
            double minDischargeVoltage, Action<object, IDischargerStatus> callback);

        /// <summary>
        ///     Sets the Discharge Current. Calling this will make the inverter draw the specified amount of current.
        /// </summary>
        bool SetCurrent(double current, DischargeOptions options, Action<object, IDischargerStatus> callback);

        /// <summary>
        ///     Set's the fan state, can be on or off
        /// </summary>
        bool FanControl(FanAction action, Action<object, IDischargerStatus> callback);

        /// <summary>
        ///     Sets the range within which the RMS mains frequency is supposed to be
        /// </summary>
        /// <param name="minFrequency">The minimum RMS mains frequency</param>
        /// <param name="maxFrequency">The maximum RMS mains frequency</param>
        /// <param name="maxVoltage">The maximum RMS mains voltage</param>
        /// <param name="minVoltage">The minimum RMS mains voltage</param>
        bool SetAcGridLimits(double minFrequency, double maxFrequency, double minVoltage, double maxVoltage, Action<object, IDischargerStatus> callback);

        /// <summary>
        /// Updates the firmware
        /// </summary>
        bool UpdateFirmware(Action callback);

        /// <summary>
        /// Updates the MCU Serial number in the place used by the inverter
        /// </summary>
        bool WriteMcuSerial(byte[] serial, Action<object, IDischargerVersion> callback);

        /// <summary>
        /// Send the Reset command to the device
        /// </summary>
        bool Reset(Action<object, IDischargerStatus> callback);
    }
}
