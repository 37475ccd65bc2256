/*
 * Measurement channel that discharges: prepare with options, set a discharge current, stop, and
 * query the discharge device, version, state and data rate.
 */
namespace BelnoRo.Core.Devices.Channels
{
    public interface IDischargeChannel : IMeasurementChannel
    {
        bool PrepareDischarging(DischargeOptions options);
        bool SetDischargeCurrent(double current);
        bool StopDischarge();

        IDevice DischargeDevice { get; }
        DischargerVersion DischargerVersion { get; }
        bool IsDischarging { get; }
        bool IsDischargerAvailable { get; }
        double DataPointRateHz { get; }
    }
}
