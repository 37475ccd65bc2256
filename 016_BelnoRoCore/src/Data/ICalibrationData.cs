/*
 * Calibration factors and serials of a tester. Voltage and charge current factors come as A and B
 * values plus per-Channel getters, while discharge current has one factor. Version, IsValid and
 * ChargeCurrentCalibrated report how usable the data is.
 */
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Core.Data
{
    public interface ICalibrationData
    {
        CalibrationVersion Version { get; }
        double VoltageFactorA { get; }
        double VoltageFactorB { get; }
        double GetVoltageFactor(Channel channel);
        double DischargeCurrentFactor { get; }
        double GetChargeCurrentFactor(Channel channel);
        double ChargeCurrentFactorA { get; }
        double ChargeCurrentFactorB { get; }

        string ScannedSerial { get; }

        string LicenseSerial { get; }

        TesterVersion TesterVersion { get; }
        bool ChargeCurrentCalibrated { get; }
        bool IsValid { get; }
    }
}
