using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;

namespace BelnoRo.Logic.Measurement
{
    /// <summary>
    /// How a blocking action shows its output: as a log text or as a list of registers.
    /// </summary>
    public enum BlockingActionOutputType
    {
        Log,
        Registers
    }

    /// <summary>
    /// An action that takes a battery slot for itself (a firmware update, a BMS read, scan or
    /// event-log command), as the UI drives it: the UI starts it through
    /// IBatterySlot.StartBlockingAction.
    /// </summary>
    public interface IBlockingAction
    {
        string Name { get; }
        BlockingActionOutputType OutputType { get; }
        bool CloseGuiWhenFinished { get; }

        void Initialize(IBatterySlot slot, IBlockingActionUI ui);
        object[] GetAvailableStartArguments();
        string GetStartArgumentsTypeName();
        void Stop();
        void Close();
    }

    /// <summary>
    /// The side of a blocking action that the slot's state machine runs (BatterySlot.StartingBlockingAction).
    /// </summary>
    internal interface IntBlockingAction : IBlockingAction
    {
        LogicState LogicState { get; }
        bool Start(object[] arguments);
        void StopAction();
        bool HasFinished();
    }

    /// <summary>
    /// Where a blocking action reports to the operator (the UI's blocking action views).
    /// </summary>
    public interface IBlockingActionUI
    {
        void ActionStarted();
        void ActionFinished();
        void Log(string str);
        void LogLine(string line);
        void Add(string[] values);
        void ShowMessageBox(string message, MessageType type);
    }
}
