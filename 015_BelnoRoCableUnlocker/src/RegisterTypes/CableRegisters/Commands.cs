namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{
    /// <summary>
    /// The command bytes the cable takes in its settings register. The LogicState_ commands pass
    /// the analyzer's logic state on to the battery interface; the cable reports the last one in
    /// its CAN status.
    /// </summary>
    public enum Commands : byte
    {
        None = 0x00,
        ResetBus = 0x01,
        ResetFifo = 0x02,
        SetBatteryLow = 0x03,
        SetBatteryHigh = 0x04,
        PulseBattery = 0x05,
        SetChargeMode = 0x06,
        SetDischargeMode = 0x07,
        LogicState_NoBattery = 0x21,
        LogicState_ReadyForAnalysis,
        LogicState_Busy,
        LogicState_StartingAnalysis,
        LogicState_AnalysisStarted,
        LogicState_ReadBMS,
        LogicState_ReadEventLog,
        LogicState_BatterySlotWaiting,
        LogicState_StartingCharge,
        LogicState_StartedCharge,
        LogicState_Charging,
        LogicState_StoppingCharge,
        LogicState_StoppedCharge,
        LogicState_StartingDischarge,
        LogicState_StartedDischarge,
        LogicState_Discharging,
        LogicState_StoppingDischarge,
        LogicState_StoppedDischarge,
        LogicState_StoppingAnalysis,
        LogicState_StoppedAnalysis,
        LogicState_AnalysisClosed
    }
}
