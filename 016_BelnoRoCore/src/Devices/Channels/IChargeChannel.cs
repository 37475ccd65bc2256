/*
 * Measurement channel that can charge: start with an adapter output voltage and routing options,
 * stop, and query charger presence, charging state and data rate.
 */
namespace BelnoRo.Core.Devices.Channels
{
    public interface IChargeChannel : IMeasurementChannel
    {
        bool StartCharging(double adapterOutputVoltage, bool enableChargeCurrentRouting, bool enableChargeSignalRouting, bool sendChargeData = true);
        bool StopCharging();

        IDevice ChargeDevice { get; }
        bool IsChargerPresent { get; }
        bool IsCharging { get; }
        bool IsChargerAvailable { get; }
        bool CanRouteChargeCurrent { get; }
        double DataPointRateHz { get; }
    }
}
