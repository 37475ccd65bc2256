using BelnoRo.Core;
using BelnoRo.Text;

namespace BelnoRo.Logic.StateMachine
{
  /// <summary>
  /// Extension class for GUI states. Can return a translation of the state for the user interface.
  /// </summary>
  public static class StateTextTranslator
  {
    /// <summary>
    /// Gets the state name, in a human readable language.
    /// </summary>
    /// <param name="state">The state.</param>
    /// <returns>The get human readable name.</returns>
    /// <exception cref="DebugException">Unhandeld GuiBatteryState in StateTextTranslator</exception>
    public static string ToName(this GuiBatteryState state)
    {
      // Every enum value must have a case here; a value added to GuiBatteryState without one falls
      // through to the throw below at run time.
      switch (state)
      {
        // None returns fixed English text rather than a translated string, so it is not
        // localized.
        case GuiBatteryState.None:
          return "None";
        case GuiBatteryState.GroupIncomplete:
          return Strings.StateGroupIncomplete;
        case GuiBatteryState.Init:
          return Strings.StateInit;
        case GuiBatteryState.NoBattery:
          return Strings.StateNoBattery;
        case GuiBatteryState.WaitingForPriming:
          return Strings.StateWaitingBatteryRecovery;
        case GuiBatteryState.BatteryPriming:
          return Strings.StateBatteryRecovery;
        case GuiBatteryState.Starting:
          return Strings.StateStarting;
        case GuiBatteryState.ReadyForAnalysis:
          return Strings.StateReadyForAnalysis;
        case GuiBatteryState.WaitingForPrecharge:
          return Strings.StateWaitingPreCharging;
        case GuiBatteryState.PreCharging:
          return Strings.StatePreCharging;
        case GuiBatteryState.WaitingForDischarge:
          return Strings.StateWaitingDischarging;
        case GuiBatteryState.Discharging:
          return Strings.StateDischarging;
        case GuiBatteryState.DelayBeforePrecharge:
          return Strings.StateDelayForPrecharge;
        case GuiBatteryState.DelayBeforeRecharge:
          return Strings.StateDelayForRecharge;
        case GuiBatteryState.WaitingForRecharge:
          return Strings.StateWaitingReCharging;
        case GuiBatteryState.ReCharging:
          return Strings.StateReCharging;
        case GuiBatteryState.StoppingDevice:
          return Strings.StateStoppingDevice;
        case GuiBatteryState.GenerateReport:
          return Strings.StateGenerateReport;
        case GuiBatteryState.AnalysisComplete:
          return Strings.StateAnalysisCompleted;
        case GuiBatteryState.WaitForRepair:
          return Strings.StateWaitForRepair;
        case GuiBatteryState.BlockingAction:
          return Strings.StateBlockingAction;
        case GuiBatteryState.Error:
          return Strings.StateError;
        case GuiBatteryState.Disconnected:
          return Strings.StateDisconnected;
        case GuiBatteryState.ReadingBMS:
          return Strings.ReadingBMS;
        case GuiBatteryState.ReadingBMSEventLog:
          return Strings.ReadingBMSEventLog;
      }
      // Reached only for a value with no case above, including an integer cast to the enum that
      // matches no member.
      throw new DebugException("Unhandeld GuiBatteryState in StateTextTranslator");
    }
  }
}
