using System;
using System.Linq;
using System.Xml.Serialization;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Logic.StateMachine.StateManagers
{
    /// <summary>
    /// Runs the discharge profile of a measurement (MeasurementParams.DischargePluginProfile) one
    /// step after the other: each step is a measurement plug-in that gives the current to draw and,
    /// with every sample, what to do next. ContinueMeasurement keeps the step, EndOfMeasurement
    /// ends the step and starts the next one (after the last step the discharge ends, or the
    /// profile starts again at its first step when MeasurementParams.LoopMeasurmentSteps is set),
    /// EndDischarge ends the discharge at once. A step's data goes to the slot's results, its log
    /// lines to the slot's log, and its variables to the slot's variable store. Serialized with the
    /// discharge logic: the step and its run time are kept, the plug-ins are built again by
    /// Restore.
    /// </summary>
    [Serializable]
    public class DischargeStepQueue
    {
        [NonSerialized] private BatterySlot _slot;
        [NonSerialized] private IMeasurementPlugin[] _steps = new IMeasurementPlugin[0];
        [NonSerialized] private bool _loopSteps;

        /// <summary>
        /// Needed by the serializer; Restore makes it usable.
        /// </summary>
        public DischargeStepQueue()
        {
        }

        public DischargeStepQueue(BatterySlot slot, IAnalysisParameters parameters)
        {
            Restore(slot, parameters);
        }

        /// <summary>
        /// Index of the running step in the profile.
        /// </summary>
        public int CurrentStep { get; set; }

        /// <summary>
        /// Milliseconds the running step has run.
        /// </summary>
        public double StepRunTime { get; set; }

        public bool IsStarted { get; set; }

        /// <summary>
        /// Set once the last step has ended or a step ended the discharge.
        /// </summary>
        public bool Finished { get; set; }

        [XmlIgnore]
        public int StepCount => _steps.Length;

        /// <summary>
        /// Builds the plug-ins of the profile for the battery and hands them the slot again; a
        /// step that was running is initialized again, so it continues with its stored variables.
        /// </summary>
        public void Restore(BatterySlot slot, IAnalysisParameters parameters)
        {
            _slot = slot ?? throw new ArgumentNullException(nameof(slot));
            _steps = parameters?.MeasurementParams?.DischargePluginProfile?
                         .Select(point => point.GetPlugin(parameters.BatteryParams))
                         .ToArray() ?? new IMeasurementPlugin[0];
            _loopSteps = parameters?.MeasurementParams?.LoopMeasurmentSteps == true;

            foreach (var step in _steps)
                step.SetVariableStore(_slot);

            if (IsStarted && !Finished)
                InitializeStep();
        }

        /// <summary>
        /// The discharge has started: the first step begins.
        /// </summary>
        public void Started()
        {
            if (IsStarted)
                return;

            IsStarted = true;
            CurrentStep = 0;
            StepRunTime = 0;
            Finished = _steps.Length == 0;
            if (!Finished)
                InitializeStep();
        }

        public void Tick(int milliSeconds)
        {
            if (IsStarted && !Finished)
                StepRunTime += milliSeconds;
        }

        /// <summary>
        /// Asks the running step what to do with this sample (data may be null when only idle data
        /// came) and gives the current it needs now; nextDurationMs is the time the step reports as
        /// its run time. Without a running step the current is 0.
        /// </summary>
        public double GetNewDischargeCurrent(IDischargerData data, out int nextDurationMs)
        {
            nextDurationMs = 0;
            if (!IsStarted || Finished)
                return 0;

            switch (_steps[CurrentStep].GetMeasurementAction(StepRunTime, data))
            {
                case MeasurementAction.EndOfMeasurement:
                    NextStep();
                    break;
                case MeasurementAction.EndDischarge:
                    Finished = true;
                    break;
            }

            if (Finished)
                return 0;

            var step = _steps[CurrentStep];
            nextDurationMs = step.GetRemainingRunTime(StepRunTime);
            return step.GetRequiredCurrent(StepRunTime, data);
        }

        /// <summary>
        /// True once the profile has ended, so the discharge must stop.
        /// </summary>
        public bool MustStopMeasurement(IDischargerData data)
        {
            return IsStarted && Finished;
        }

        private void NextStep()
        {
            CurrentStep++;
            StepRunTime = 0;
            if (CurrentStep >= _steps.Length && !_loopSteps)
            {
                Finished = true;
                return;
            }

            CurrentStep %= _steps.Length;

            InitializeStep();
        }

        private void InitializeStep()
        {
            _steps[CurrentStep].InitializeMeasurementStep(_slot.StoreMeasurmentData, _slot.LogMessage);
        }
    }
}
