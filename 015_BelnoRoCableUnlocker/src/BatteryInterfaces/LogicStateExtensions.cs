/*
 * Translates between the workflow's LogicState values and the cable's Commands codes, and
 * GenericBattery casts the result of ToCableCommand to a byte and sends it. The two switches must
 * be edited together: a state missing from ToCableCommand throws, and a command missing from
 * ToLogicState decodes as NoAnalyzer. The forward direction is strict while the reverse never
 * throws, so unknown codes from the cable come back as NoAnalyzer instead of failing.
 */
using System;
using BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core.Logic;
using BelnoRo.CableUnlocker.BatteryInterfaces;

namespace BelnoRo.CableUnlocker.BatteryInterfaces
{
    /// <summary>
    /// These are extension methods, so callers write state.ToCableCommand() and
    /// command.ToLogicState().
    /// </summary>
    internal static class LogicStateExtensions
    {
        /// <summary>
        /// Maps each workflow state to the cable command with the same meaning; NoAnalyzer maps
        /// to None.
        /// </summary>
        internal static Commands ToCableCommand(this LogicState state)
        {
            // Every named LogicState has a case, so only a value cast from an integer outside the
            // enum, or any state without a case, reaches the throw below.
            switch (state)
            {
                // NoAnalyzer has no state command of its own, so it maps to None rather than to a
                // LogicState_ code.
                case LogicState.NoAnalyzer:
                    return Commands.None;
                case LogicState.NoBattery:
                    return Commands.LogicState_NoBattery;
                // Several pairs match in meaning but differ in name: Ready is sent as
                // ReadyForAnalysis and Waiting as BatterySlotWaiting. PrepareForCharging and
                // PrepareForDischarge go out as StartingCharge and StartingDischarge, and
                // StartedCharging goes out as StartedCharge.
                case LogicState.Ready:
                    return Commands.LogicState_ReadyForAnalysis;
                case LogicState.Busy:
                    return Commands.LogicState_Busy;
                case LogicState.StartingAnalysis:
                    return Commands.LogicState_StartingAnalysis;
                case LogicState.AnalysisStarted:
                    return Commands.LogicState_AnalysisStarted;
                case LogicState.ReadBMS:
                    return Commands.LogicState_ReadBMS;
                case LogicState.ReadEventLog:
                    return Commands.LogicState_ReadEventLog;
                case LogicState.Waiting:
                    return Commands.LogicState_BatterySlotWaiting;
                case LogicState.PrepareForCharging:
                    return Commands.LogicState_StartingCharge;
                case LogicState.StartedCharging:
                    return Commands.LogicState_StartedCharge;
                case LogicState.Charging:
                    return Commands.LogicState_Charging;
                case LogicState.StoppingCharging:
                    return Commands.LogicState_StoppingCharge;
                case LogicState.StoppedCharging:
                    return Commands.LogicState_StoppedCharge;
                case LogicState.PrepareForDischarge:
                    return Commands.LogicState_StartingDischarge;
                case LogicState.StartedDischarge:
                    return Commands.LogicState_StartedDischarge;
                case LogicState.Discharging:
                    return Commands.LogicState_Discharging;
                case LogicState.StoppingDischarge:
                    return Commands.LogicState_StoppingDischarge;
                case LogicState.StoppedDischarge:
                    return Commands.LogicState_StoppedDischarge;
                case LogicState.StoppingAnalysis:
                    return Commands.LogicState_StoppingAnalysis;
                case LogicState.StoppedAnalysis:
                    return Commands.LogicState_StoppedAnalysis;
                case LogicState.AnalysisClosed:
                    return Commands.LogicState_AnalysisClosed;
            }

            // This is reached only for values not matched above, and the exception carries the
            // parameter name and the offending state value.
            throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }

        /// <summary>
        /// The reverse of ToCableCommand; any command without a state, None included, maps to
        /// NoAnalyzer, so round trips hold for every state.
        /// </summary>
        internal static LogicState ToLogicState(this Commands state)
        {
            // The case order mirrors ToCableCommand, so the two lists can be compared line by
            // line.
            switch (state)
            {
                case Commands.LogicState_NoBattery:
                    return LogicState.NoBattery;
                case Commands.LogicState_ReadyForAnalysis:
                    return LogicState.Ready;
                case Commands.LogicState_Busy:
                    return LogicState.Busy;
                case Commands.LogicState_StartingAnalysis:
                    return LogicState.StartingAnalysis;
                case Commands.LogicState_AnalysisStarted:
                    return LogicState.AnalysisStarted;
                case Commands.LogicState_ReadBMS:
                    return LogicState.ReadBMS;
                case Commands.LogicState_ReadEventLog:
                    return LogicState.ReadEventLog;
                case Commands.LogicState_BatterySlotWaiting:
                    return LogicState.Waiting;
                // StartingCharge returns PrepareForCharging, not a state named after it, and the
                // same holds for StartingDischarge below.
                case Commands.LogicState_StartingCharge:
                    return LogicState.PrepareForCharging;
                case Commands.LogicState_StartedCharge:
                    return LogicState.StartedCharging;
                case Commands.LogicState_Charging:
                    return LogicState.Charging;
                case Commands.LogicState_StoppingCharge:
                    return LogicState.StoppingCharging;
                case Commands.LogicState_StoppedCharge:
                    return LogicState.StoppedCharging;
                case Commands.LogicState_StartingDischarge:
                    return LogicState.PrepareForDischarge;
                case Commands.LogicState_StartedDischarge:
                    return LogicState.StartedDischarge;
                case Commands.LogicState_Discharging:
                    return LogicState.Discharging;
                case Commands.LogicState_StoppingDischarge:
                    return LogicState.StoppingDischarge;
                case Commands.LogicState_StoppedDischarge:
                    return LogicState.StoppedDischarge;
                case Commands.LogicState_StoppingAnalysis:
                    return LogicState.StoppingAnalysis;
                case Commands.LogicState_StoppedAnalysis:
                    return LogicState.StoppedAnalysis;
                case Commands.LogicState_AnalysisClosed:
                    return LogicState.AnalysisClosed;
            }

            // This is the fallback for None and for any code outside the LogicState_ set,
            // including raw byte values that match no enum member, so an unknown code and None
            // both come back as NoAnalyzer.
            return LogicState.NoAnalyzer;
        }
    }
}
