namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// The electrical limits of an analyzer: power in W, voltage in V, current in A.
    /// </summary>
    public class DeviceRatings
    {
        /// <summary>
        /// The two last arguments are passed as 1 by every caller; their meaning is not known and
        /// they are not kept.
        /// </summary>
        public DeviceRatings(double maximumPower, double maximumPowerPeak, double maximumVoltage, double minimumVoltage,
            double maximumChargeCurrent, double minimumDischargeCurrent, double continuesDischargeCurrent,
            double dischargeCurrentPeak, double factor1, double factor2)
        {
            MaximumPower = maximumPower;
            MaximumPowerPeak = maximumPowerPeak;
            MaximumVoltage = maximumVoltage;
            MinimumVoltage = minimumVoltage;
            MaximumChargeCurrent = maximumChargeCurrent;
            MinimumDischargeCurrent = minimumDischargeCurrent;
            ContinuesDischargeCurrent = continuesDischargeCurrent;
            DischargeCurrentPeak = dischargeCurrentPeak;
        }

        public double MaximumPower { get; }
        public double MaximumPowerPeak { get; }
        public double MaximumVoltage { get; }
        public double MinimumVoltage { get; }
        public double MaximumChargeCurrent { get; }
        public double MinimumDischargeCurrent { get; }
        public double ContinuesDischargeCurrent { get; }
        public double DischargeCurrentPeak { get; }

        /// <summary>
        /// All limits zero, for a device that measures nothing (a bootloader).
        /// </summary>
        public static DeviceRatings CreateEmptyDeviceRating() => new DeviceRatings(0, 0, 0, 0, 0, 0, 0, 0, 1, 1);
    }
}
