namespace BelnoRo.Core.LowLevelInterface
{
    /// <summary>
    /// The enum values are indices 0 to 13 in software. The numbers in the summaries are hardware
    /// channel names, not these values.
    /// </summary>
    public enum AdcChannel
	{
        /// <summary>Channel 100 / Discharge current (AD7928-1) CH0</summary>
        DischargeCurrent = 0,
        /// <summary>Channel 109 / Vref (AD7928-1) CH1</summary>
        Vref = 1,
        /// <summary>Channel 103 / Load VBATA (AD7928-0) CH0</summary>
        VbatA = 2,
        /// <summary>Channel 104 / Load VBATB (AD7928-0) CH1</summary>
        VbatB = 3,
        /// <summary>Channel 101 / Charge current A (AD7928-1) CH4</summary>
        ChargeACurrent = 4,
        /// <summary>Channel 102 / Charge current B (AD7928-1) CH5</summary>
        ChargeBCurrent = 5,
        /// <summary>Channel 105 / Temperature sensor (AD7928-0) CH4</summary>
        Temperature = 6,
        /// <summary>Channel 107 / Booster voltage (AD7928-0) CH5</summary>
        BoosterVoltage = 7,
        /// <summary>Channel 110 / Load voltage HV (AD7928-0) CH6</summary>
        LoadHighVoltage = 8,
        /// <summary>Channel 111 / Load voltage LV (AD7928-0) CH7</summary>
        LoadLowVoltage = 9,
        /// <summary>Channel 106 / LED detect A (AD7928-0) CH2</summary>
        LedDetectA = 10,
        /// <summary>Channel 108 / LED detect B (AD7928-0) CH3</summary>
        LedDetectB = 11,
        /// <summary>Fan Frequency input 1</summary>
        FanFrequency1 = 12,
        /// <summary>Fan Frequency input 2</summary>
        FanFrequency2 = 13,
	}
}
