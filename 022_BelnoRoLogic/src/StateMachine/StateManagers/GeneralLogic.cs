using System;
using System.Xml.Serialization;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Logic.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;

namespace BelnoRo.Logic.StateMachine.StateManagers
{
    /// <summary>
    /// Base of the logics that run one step of a measurement on a slot's channel (charge,
    /// discharge, delay, recovery, BMS tracking). A logic is serialized with its slot; after loading,
    /// Restore hands it the slot, channel and parameters again. It tells the state machine through
    /// IsDone, IsParamsOk and Error how its step goes.
    /// </summary>
    [Serializable]
    public abstract class GeneralLogic
    {
        protected GeneralLogic()
        {
            ParamsOk = true;
        }

        protected GeneralLogic(BatterySlot slot, IAnalysisParameters parameters, ICombinedChannel channel) : this()
        {
            BatterySlot = slot ?? throw new ArgumentNullException(nameof(slot));
            Parameters = parameters;
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        }

        [XmlIgnore]
        public BatterySlot BatterySlot { get; private set; }

        [XmlIgnore]
        public IAnalysisParameters Parameters { get; private set; }

        [XmlIgnore]
        public ICombinedChannel Channel { get; private set; }

        /// <summary>
        /// Set when the step has reached its end; the state machine then stops the device.
        /// </summary>
        public bool Done { get; set; }

        /// <summary>
        /// Set when the step ended in a way the analysis can't go on from; the slot then raises an
        /// error (BatterySlot.CheckForErrors).
        /// </summary>
        public bool Error { get; set; }

        /// <summary>
        /// False while the measured values are outside the safety limits of the step.
        /// </summary>
        public bool ParamsOk { get; set; }

        public void Restore(BatterySlot slot, ICombinedChannel channel, AnalysisParameters parameters, RestoreType restoreType)
        {
            BatterySlot = slot;
            Channel = channel;
            Parameters = parameters;
            onRestore(restoreType);
        }

        protected virtual void onRestore(RestoreType restoreType)
        {
        }

        public virtual void Tick(int milliSeconds)
        {
        }

        public virtual void Started()
        {
        }

        public virtual void ProcessData(IIdleData data)
        {
        }

        public abstract string GetAbsoluteLimitsMessage();

        public bool IsDone()
        {
            return Done;
        }

        public bool IsParamsOk()
        {
            return ParamsOk;
        }

        /// <summary>
        /// Reports the reason once, when the values leave the safety limits.
        /// </summary>
        protected void ParametersInvalid(string reason)
        {
            if (ParamsOk)
                TrySendMessage(MessageType.Error, reason);
            ParamsOk = false;
        }

        protected void ParametersAreValid()
        {
            ParamsOk = true;
        }

        /// <summary>
        /// The time, in ms, the current part of the step takes: a demo channel steps its simulated
        /// time no further before this logic looks again.
        /// </summary>
        public void SetStepDuration(int milliSeconds)
        {
            (Channel as IDemoChannel)?.SetStepDuration(milliSeconds);
        }

        /// <summary>
        /// Adds a message to the slot's log; a failure to log never stops the step.
        /// </summary>
        protected bool TrySendMessage(MessageType type, string message)
        {
            try
            {
                BatterySlot.LogMessage(type, message);
                return true;
            }
            catch (Exception e)
            {
                BatterySlot?.LogException(Source.StateProcess, e);
                return false;
            }
        }

        protected void Finished()
        {
            Done = true;
        }

        protected void Finished(string message, bool error)
        {
            Finished(message, error, error ? MessageType.Error : MessageType.Info);
        }

        protected void Finished(string message, bool error, MessageType type)
        {
            TrySendMessage(type, message);
            if (error)
                Error = true;
            Finished();
        }

        /// <summary>
        /// Stores a measurement plug-in's data (here the over-temperature records) with the results.
        /// </summary>
        protected void SaveMeaurementData(string guid, string data)
        {
            BatterySlot.StoreMeasurmentData(guid, data);
        }
    }
}
