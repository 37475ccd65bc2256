using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Logic;
using BelnoRo.Logic.StateMachine;

namespace BelnoRo.Logic
{
    /// <summary>
    /// What a battery slot and its results tell the view that shows them (the UI's slot list
    /// item); set through BatterySlot.SetAnalysisDisplay.
    /// </summary>
    public interface IAnalysisDisplay
    {
        void NameChanged();
        void ButtonPushed(ChannelButtons button, bool pressed);
        void WarningChanged();
        void RequestAnalysisStart();
        void GuiChangedCommandPossibilities(JalmetecCommands allowedCommands);
        void GuiStateChanged(GuiBatteryState state, bool temporary, bool forceUpdate);
        void IdleDataAdded(IIdleData data);
        void UpdatePrimeChargeData(IChargerData data);
        void AnalysisStarted(IAnalysisParameters startParameters);
        void DurationUpdated(TimeSpan duration);
        void MeasurementDataAdded(IMeasurementData data);
        void PreChargeStarted();
        void PreChargeDataAdded(IChargerData data, bool stored);
        void PreChargeFinished();
        void DischargeStarted();
        void DischargeDataAdded(IDischargerData data, bool stored);
        void DischargeFinished();
        void DelayForChargeData(IChargerData data);
        void ReChargeStarted();
        void ReChargeDataAdded(IChargerData data, bool stored);
        void ReChargeFinished();
        void MessageLogUpdated(LogMessage message);
        void AnalysisFinished();
        void AnalysisAborted();
        void ResultsCleared(ResetEventArgs reset);
        void DynamicDataProviderAdded(IDynamicDataProvider provider);
        void DynamicDataAdded(IDynamicDataProvider provider, IDynamicData[] values);
        IProgressMonitor CreateProgressMonitor(string title);
        IOperatorQuestion AskOperatorQuestion(string title, string message, MessageBoxButtons buttons, Action<object, DialogResult> callback);
        void DeviceDisconnected();
    }
}
