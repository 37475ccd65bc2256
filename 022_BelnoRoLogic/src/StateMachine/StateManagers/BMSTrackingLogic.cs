using System;

using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Logic.StateMachine.StateManagers
{
  /// <summary>
  /// Tracking logic for BMS.
  /// </summary>
  [Serializable]
  public class BMSTrackingLogic : GeneralLogic
  {
    private readonly AtomicBool _started = new AtomicBool();
    private readonly AtomicBool _readoutStarted = new AtomicBool();
    private readonly AtomicBool _generateGraphData = new AtomicBool(true);
    private int _nextReadout;
    private readonly AtomicBool _bmsCommunicationWorking = new AtomicBool(true);
    private IBMSPlugin _bmsPlugin;
    private IDynamicDataProvider _dynamicDataProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="BMSTrackingLogic" /> class. Needed by the deserializer.
    /// </summary>
    public BMSTrackingLogic()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BMSTrackingLogic" /> class.
    /// </summary>
    /// <param name="slot">The slot.</param>
    /// <param name="parameters">The parameters.</param>
    /// <param name="channel">The channel.</param>
    public BMSTrackingLogic(BatterySlot slot, IAnalysisParameters parameters, Core.Devices.Channels.ICombinedChannel channel) : base(slot, parameters, channel)
    {
      // A cold restore is also the construction path, so a missing BMS module or a plugin without
      // tracking data fails the constructor with NotSupportedException.
      Restore(RestoreType.Cold);
    }

    /// <summary>
    /// Shared by construction and deserialization: plugin fields are rebuilt here after a restore,
    /// and the event hookup is redone each time.
    /// </summary>
    private void Restore(RestoreType restoreType)
    {
      if (!Parameters.BatteryParams.TryGetBMSInterface(out _bmsPlugin, BatterySlot.BMSChannel, BatterySlot))
        throw new NotSupportedException(Utils.Format("Can't load the BMS module for '{0}'", Parameters.BatteryParams.BMSChip));

      _dynamicDataProvider = _bmsPlugin as IDynamicDataProvider;
      if (_dynamicDataProvider == null)
        throw new NotSupportedException(Utils.Format("The selected BMS can't provide tracking data '{0}'", Parameters.BatteryParams.BMSChip));

      // Subscribed on every call, so calling Restore twice on the same plugin instance would
      // deliver tracking data twice.
      _bmsPlugin.BMSTrackingData += BatterySlot.ReceivedBMSTrackingData;
      // Graph output follows the measurement parameter; readouts still run when it is off, only
      // the forwarding is skipped.
      _generateGraphData.Set(Parameters.MeasurementParams.TrackBatteryBMS);
    }

    /// <summary>
    /// Called when restore object.
    /// </summary>
    /// <param name="restoreType">Type of the restore.</param>
    protected override void onRestore(RestoreType restoreType)
    {
      base.onRestore(restoreType);
      Restore(restoreType);
    }

    /// <summary>
    /// Triggers a new readout, next time the system runs.
    /// </summary>
    internal void Trigger()
    {
      // Passing the remaining time plus 1000 drives the countdown to -1000 or below, so the next
      // Tick with any non-negative value starts a readout. Example: with 300 left, Tick(1300)
      // makes it -1000.
      Tick(_nextReadout + 1000);
    }

    /// <inheritdoc />
    public override void Tick(int milliSeconds)
    {
      // Don't start unless we are explicitly told to start
      if (!_started || !MustStartReadout(milliSeconds))
        return;

      // The timer is rearmed only when the request was accepted; on failure the countdown stays at
      // or below zero and every Tick retries.
      if (StartReadout())
        ResetReadoutTimer();
    }

    private bool MustStartReadout(int milliSeconds)
    {
      // Never counts below the first non-positive value, so a long gap does not build up a backlog
      // of readouts.
      if (_nextReadout > 0) _nextReadout -= milliSeconds;
      return _nextReadout <= 0;
    }

    private bool StartReadout()
    {
      // A set flag means the previous request got no answer before this one; that is logged as a
      // lost link. A cleared flag counts as working again.
      if (_readoutStarted)
        BMSTrackingLost();       // We recieved a new trigger before all data is reported
      else
        BMSTrackingRecoverd();   // Communication is back on!

      // Set before the request, so the callback that clears it cannot be overwritten if it arrives
      // immediately.
      _readoutStarted.Set();

      return _dynamicDataProvider.GetDynamicData(Channel, DynamicBMSTrackingData);
    }

    private void BMSTrackingLost()
    {
      // Warns only on the transition from working to lost, so repeated misses log once.
      if (_bmsCommunicationWorking)
        Channel.LogWarning(Source.StateProcess, "Lost BMS tracking data of previous transaction");
      _bmsCommunicationWorking.Reset();
    }

    private void BMSTrackingRecoverd()
    {
      // Logs only on the transition from lost to working; the flag starts true, so the first
      // readout logs nothing.
      if (!_bmsCommunicationWorking)
        Channel.LogInfo(Source.StateProcess, "BMS communication to the battery restored");
      _bmsCommunicationWorking.Set();
    }

    private void ResetReadoutTimer()
    {
      _nextReadout = _bmsPlugin.TrackingReadoutInterval;
    }

    private void DynamicBMSTrackingData(IDynamicDataProvider provider, IBMSResponse resp, IDynamicData[] values)
    {
      // Any answer, even a mismatched one, marks the transaction as finished.
      _readoutStarted.Reset();

      // A field count mismatch is logged only; the values are still passed on for graphs.
      if (values.Length != provider.DataDescription.Length)
        Channel.LogDebug(Source.StateProcess, "Recieved {0} dynamic data fields instead of the expected {1} for dynamic data provider: {2}",
          values.Length, provider.DataDescription.Length, provider.ToString());

      if (_generateGraphData)
        BatterySlot.DynamicDataAdded(provider, values);
    }

    /// <summary>
    /// Start measurement
    /// </summary>
    public override void Started()
    {
      _started.Set();
    }

    /// <summary>
    /// Stop measurement.
    /// </summary>
    /// <returns><c>true</c> if stopped.</returns>
    public bool Stop()
    {
      _started.Reset();
      return true;
    }

    /// <summary>
    /// Gets the limits message.
    /// </summary>
    /// <returns>The limits message.</returns>
    public override string GetAbsoluteLimitsMessage()
    {
      return "We don't generate no absolute limits...";
    }

    /// <summary>
    /// Gets the tracking plugin.
    /// </summary>
    /// <value>The tracking plugin.</value>
    public IBMSPlugin TrackingPlugin => _bmsPlugin;

    /// <summary>
    /// Gets the dynamic data provider.
    /// </summary>
    /// <value>
    /// The dynamic data provider.
    /// </value>
    public IDynamicDataProvider DynamicDataProvider => _dynamicDataProvider;

    /// <summary>
    /// Gets or sets the next readout time
    /// </summary>
    /// <value>
    /// The next readout time in milliseconds.
    /// </value>
    public int NextReadout{get => _nextReadout; set => _nextReadout = value;}

    /// <summary>
    /// Gets a value indicating whether this instance has started.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance has started; otherwise, <c>false</c>.
    /// </value>
    public bool HasStarted { get => _started; set => _started.Set(value); }
  }
}
