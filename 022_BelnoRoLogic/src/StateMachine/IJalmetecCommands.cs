using System;

namespace BelnoRo.Logic.StateMachine
{
    /// <summary>
    /// The commands that the state machine takes in its current state.
    /// </summary>
    public interface IJalmetecCommands
    {
        bool CanStartAnalysis { get; }
        bool CanStartRecovery { get; }
        bool CanStartBlockingAction { get; }
        bool CanStartQuickTest { get; }
        bool CanStop { get; }
        JalmetecFsmCommands AllowedCommands { get; set; }
    }

    [Flags]
    public enum JalmetecFsmCommands
    {
        None = 0,
        CanStartAnalysis = 1,
        CanStartRecovery = 2,
        CanStartBlockingAction = 4,
        /// <summary>
        /// A quick test is an analysis with quick-test parameters, started by the same command
        /// (CmdSchedule), so it is allowed exactly when an analysis is.
        /// </summary>
        CanStartQuickTest = CanStartAnalysis,
        CanStop = 8
    }
}
