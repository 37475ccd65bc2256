using System;
using BelnoRo.CableUnlocker.ChannelWrappers.CAN.ConverterDevice;
using BelnoRo.Core.Logic;
using BelnoRo.CableUnlocker.BatteryInterfaces;

namespace BelnoRo.CableUnlocker.BatteryInterfaces
{
    internal static class LogicStateExtensions
    {
        /// <summary>
        /// Maps each workflow state to the cable command with the same meaning; Disconnected maps
        /// to None.
        /// </summary>
        internal static Commands ToCableCommand(this LogicState state)
        {
            switch (state)
            {
                case LogicState.Disconnected:
                    return Commands.None;
                case LogicState.NoBattery:
                    return Commands.LogicState_NoBattery;
                case LogicState.ReadyForAnalysis:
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
                case LogicState.BatterySlotIsOccupiedWaiting:
                    return Commands.LogicState_BatterySlotWaiting;
                case LogicState.StartingCharge:
                    return Commands.LogicState_StartingCharge;
                case LogicState.StartedCharge:
                    return Commands.LogicState_StartedCharge;
                case LogicState.Charging:
                    return Commands.LogicState_Charging;
                case LogicState.StoppingCharge:
                    return Commands.LogicState_StoppingCharge;
                case LogicState.StoppedCharge:
                    return Commands.LogicState_StoppedCharge;
                case LogicState.StartingDischarge:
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

            // An unknown state throws instead of falling back to a default command.
            throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }

        /// <summary>
        /// The reverse of ToCableCommand; any command without a state, None included, maps to
        /// Disconnected, so round trips hold for every state.
        /// </summary>
        internal static LogicState ToLogicState(this Commands state)
        {
            switch (state)
            {
                case Commands.LogicState_NoBattery:
                    return LogicState.NoBattery;
                case Commands.LogicState_ReadyForAnalysis:
                    return LogicState.ReadyForAnalysis;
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
                    return LogicState.BatterySlotIsOccupiedWaiting;
                case Commands.LogicState_StartingCharge:
                    return LogicState.StartingCharge;
                case Commands.LogicState_StartedCharge:
                    return LogicState.StartedCharge;
                case Commands.LogicState_Charging:
                    return LogicState.Charging;
                case Commands.LogicState_StoppingCharge:
                    return LogicState.StoppingCharge;
                case Commands.LogicState_StoppedCharge:
                    return LogicState.StoppedCharge;
                case Commands.LogicState_StartingDischarge:
                    return LogicState.StartingDischarge;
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

            return LogicState.Disconnected;
        }
    }
}
