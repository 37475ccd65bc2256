using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;

namespace BelnoRo.Logic.StateMachine.BlockingActions
{
    /// <summary>
    /// What the blocking actions share: the slot and the view they report to, and the finished
    /// flag that the slot's state machine waits for. An action that can't start reports why and
    /// counts as finished, so the slot leaves the blocking state again.
    /// </summary>
    public abstract class BlockingAction : IntBlockingAction
    {
        private readonly AtomicBool _finished = new AtomicBool(true);

        protected IBatterySlot Slot { get; private set; }

        protected IBlockingActionUI UI { get; private set; }

        public abstract string Name { get; }

        public virtual BlockingActionOutputType OutputType => BlockingActionOutputType.Log;

        public virtual bool CloseGuiWhenFinished => false;

        public abstract LogicState LogicState { get; }

        public void Initialize(IBatterySlot slot, IBlockingActionUI ui)
        {
            Slot = slot;
            UI = ui;
        }

        /// <summary>
        /// The battery profiles whose BMS plug-in can do the action; null when the action takes no
        /// argument.
        /// </summary>
        public virtual object[] GetAvailableStartArguments() => null;

        public virtual string GetStartArgumentsTypeName() => "Battery profile";

        public bool Start(object[] arguments)
        {
            _finished.Reset();
            UI?.ActionStarted();
            if (Slot?.BMSChannel == null)
                Finish(MessageType.Error, "The test device doesn't support BMS readouts");
            else if (!TryStart(arguments ?? new object[0]))
                Finish(MessageType.Error, Name + " could not be started");
            return true;
        }

        /// <summary>
        /// Starts the work; the work calls Finish when it has ended.
        /// </summary>
        protected abstract bool TryStart(object[] arguments);

        /// <summary>
        /// The operator stopped the action.
        /// </summary>
        public void Stop()
        {
            if (!HasFinished())
                Finish(MessageType.Info, Name + " stopped");
        }

        /// <summary>
        /// The slot leaves the blocking state.
        /// </summary>
        public virtual void StopAction()
        {
        }

        public void Close()
        {
            Stop();
        }

        public bool HasFinished() => _finished;

        protected void Finish(MessageType type, string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                UI?.LogLine(message);
                Slot?.LogMessage(type, message);
                if (type >= MessageType.Warning)
                    UI?.ShowMessageBox(message, type);
            }

            if (!_finished.Set())
                UI?.ActionFinished();
        }

        /// <summary>
        /// The BMS plug-in of the profile chosen as argument, reset on the slot's BMS channel; the
        /// first argument may also be the plug-in itself.
        /// </summary>
        protected bool TryGetPlugin<T>(object[] arguments, out T plugin) where T : class
        {
            plugin = null;
            var argument = arguments.Length > 0 ? arguments[0] : null;
            if (argument is BatteryParameters profile && profile.TryGetBMSInterface(out var bms, Slot.BMSChannel, Slot))
                plugin = bms as T;
            else
                plugin = argument as T;
            return plugin != null;
        }
    }
}
