using System;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.Operations
{
    /// <summary>
    /// Erases the event log: the erase command, then a read of the number of entries, which must
    /// be 0. The caller releases LogControl once finished.
    /// </summary>
    internal class LogEraseStateProcess
    {
        internal readonly LogControlRegister LogControl;

        internal LogEraseStateProcess(FENRETO bms)
        {
            LogControl = new LogControlRegister(bms, ReadMode.None);
        }

        internal bool StartErase(Action<object, IBMSResponse, ResultInformation> finished)
        {
            return LogControl.Erase((sender, written) =>
            {
                if (written?.Success != true || !LogControl.Read((o, read) => finished(o, read,
                        read?.Success == true && LogControl.Value == 0
                            ? ResultInformation.FinishedSuccessful("Event log erased")
                            : ResultInformation.Failure($"The event log was not erased: {read}"))))
                {
                    finished(sender, written, ResultInformation.Failure($"Erasing the event log failed: {written}"));
                }
            });
        }
    }

    /// <summary>
    /// Sets the clock of the BMS to the current UTC time, in seconds since 1970.
    /// </summary>
    internal class TimeSetStateProcess
    {
        private readonly ByteArrayRegister _clock;

        internal TimeSetStateProcess(FENRETO bms)
        {
            _clock = new ByteArrayRegister(bms, Registers.RealTimeClock, ReadMode.None, "Clock", 4);
        }

        internal bool StartSetTime(Action<object, IBMSResponse, ResultInformation> finished)
        {
            var now = DateTimeOffset.UtcNow;
            return _clock.Write(BitConverter.GetBytes((uint)now.ToUnixTimeSeconds()), (sender, response) => finished(sender, response,
                response?.Success == true
                    ? ResultInformation.FinishedSuccessful($"BMS time set to {now:yyyy-MM-dd HH:mm:ss} UTC")
                    : ResultInformation.Failure($"Setting the BMS time failed: {response}")));
        }
    }

    /// <summary>
    /// Starts (or restarts) the log readout at the first entry, to test that the BMS takes it.
    /// </summary>
    internal class LogReadoutStartTest
    {
        private readonly LogControlRegister _logControl;

        internal LogReadoutStartTest(FENRETO bms)
        {
            _logControl = new LogControlRegister(bms, ReadMode.None);
        }

        internal bool StartLogReadout(Action<object, ISBSResponse> done) => _logControl.StartReadout(done);
    }

    /// <summary>
    /// Turns the BMS's control of the charger off, so the analyzer's charger runs on its own.
    /// </summary>
    internal class ChargeControlConfiguration
    {
        private readonly ChargeControlRegister _chargeControl;

        internal ChargeControlConfiguration(FENRETO bms)
        {
            _chargeControl = new ChargeControlRegister(bms, ReadMode.None, "Charge control");
        }

        internal bool DisableChargeControl(Action<object, ISBSResponse> done) =>
            _chargeControl.Write(new ChargeControl { Mode = ChargeControl.ChargeControlMode.ChargeControlOff }, done);
    }
}
