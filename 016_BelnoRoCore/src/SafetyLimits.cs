namespace BelnoRo.Core
{
    /// <summary>
    /// Tick intervals, phase timings and protection margins for charge and discharge.
    /// </summary>
    public static class SafetyLimits
    {
        #region Safety limits
        // Normal Tick speed
        public const int LongDataPeriodIntervalMS = 1000;

        // Faster Tick speed
        public const int ShortDataPeriodIntervalMS = 200;

        // Seconds to run the prime charge without deadtime nor necessarily stabilize
        public const int MaxPrimeChargeSeconds = 30;

        // Seconds of the stable charge process
        public const int ChargeValidationTimeSeconds = 20;

        // Seconds for the electric values to stabilize until continue
        public const int ChargeStabilizationSecondsTimeout = 4;

        // Minutes without data measurement for battery self-recover
        public const int BatteryRecoveryAfterDischargeMinutes = 5;

        // 20% on the valid limits
        const double CurrentProtectionTolerance = 0.2;

        // 5%
        const double VoltageProtectionTolerance = 0.05;

        // 30%
        const double PowerProtectionTolerance = 0.3;

        /// <summary>
        /// Margins scale with the value, e.g. a 10 A limit gives 2 A, 12 V gives 0.6 V and 100 W
        /// gives 30 W.
        /// </summary>
        public static double CurrentTolerance(double current) { return CurrentProtectionTolerance * current; }
        public static double VoltageTolerance(double voltage) { return VoltageProtectionTolerance * voltage; }
        public static double PowerTolerance(double power) { return PowerProtectionTolerance * power; }
        #endregion
    }
}
