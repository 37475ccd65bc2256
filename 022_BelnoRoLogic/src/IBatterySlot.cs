using System;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Devices;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.StateMachine;

namespace BelnoRo.Logic
{
    /// <summary>
    /// A battery slot as the UI drives it (BatterySlot): its commands, state and results.
    /// </summary>
    public interface IBatterySlot : IBatterySlotBase
    {
        JalmetecCommands AllowedCommands { get; }
        bool BlockAutoCloseOnFinish { get; }
        ICombinedChannel Channel { get; }
        IMeasurementDevice Device { get; }
        BatterySlotDebugSettings DebugSettings { get; }
        ErrorSolutionCollection ErrorSolutions { get; }
        bool HasBootloadableBMSPlugin { get; }
        bool HasBootloadableCable { get; }
        bool HasOperatorNotification { get; }
        bool HasOperatorQuestion { get; }
        bool HaveOperatorActionsPending { get; }

        void LogMessage(MessageType type, string message);
        bool ClearLastWarning();
        void ForceStateTimeout();
        void ForceUserError();
        void ForceUserStateDone();
        IBatterySlot FullReset(Action<IBatterySlot> guiHookFunction);
        void SaveAs(string path);
        void SetAnalysisDisplay(IAnalysisDisplay display);
        void SetImageProvider(IImageProvider provider);
        void StartAnalysis(IAnalysisParameters parameters);
        void StartBlockingAction(IBlockingAction action, params object[] startArgument);
        void StartRecovery();
        void StopAnalysis(StateExitCode exitCode);
    }
}
