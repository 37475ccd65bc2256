/*
 * Simulates an inverter for demo use without touching hardware. Every request that takes a
 * callback answers it about 25 ms later on a separate thread, with a newly built fixed response
 * from the Responses classes, and returns true at once. A discharger claim is held in one atomic
 * channel value, so only one channel can own the device until it releases. Going offline clears
 * the version and checksum and notifies the interface. Going online reloads them and repeats
 * authentication with the callback kept from the last Authenticate call, so Authenticate is
 * expected to have run before.
 */
using System;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logging;
using BelnoRo.Text;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.LowLevelInterface;


namespace BelnoRo.Devices.Inverters.Versions.Demo
{
  internal class Inverter : IInverter
  {
    /// <summary>
    /// Kept by Authenticate so that Online can repeat authentication after an offline period; it
    /// stays null until Authenticate runs.
    /// </summary>
    private Action<AuthenticationResult> _inverterValidated;

    private readonly InverterCommunication _comm;

    public event Action<string> CommandSend = b => { };
    public event Action<string> ValidationError = b => { };

    public event Action<InverterResponse> ResponseReceived = b => { };

    /// <summary>
    /// Channel.None means unclaimed; every claim and release goes through a compare-and-set on this
    /// value, so two concurrent callers cannot both win.
    /// </summary>
    private readonly AtomicEnum<Channel> _usedChannel = new AtomicEnum<Channel>( Channel.None );

    public DischargerVersion DischargerVersion => DischargerVersion.Demo;

    public Inverter( InverterCommunication comm )
    {
      if( comm == null )
        throw new ArgumentNullException( nameof( comm ) );
      _comm = comm;
      // IsOnline starts true, so the first Offline call takes effect and an Online call before any
      // Offline does nothing.
      IsOnline = true;
      Logger.Debug( Source.InverterCommunication, "Create new demo instance" );
      // Temperature and TemperaturePercentage are get-only, so they are fixed here from one
      // default status (20.0 and 10) and never change afterwards.
      var dischargeStatus = Responses.DischargeStatus.Create();
      Temperature = dischargeStatus.Temperature;
      TemperaturePercentage = dischargeStatus.TemperaturePercentage;
      LastBootloaderResponse = null;
      SetInverterVersion();
    }

    public void Offline()
    {
      // The early return keeps repeated calls from notifying the interface more than once per
      // transition.
      if( !IsOnline )
        return;
      IsOnline = false;
      Version = null;
      Checksum = 0;
      // Passes null to report the cleared version to the interface.
      _comm.Iface.VersionChanged( null );
    }

    public void Online()
    {
      if( IsOnline )
        return;
      IsOnline = true;
      SetInverterVersion();
      Authenticate( _inverterValidated );
    }

    public IDischargerBootloader LastBootloaderResponse { get; }
    public IDischargerStatus LastStatus { get; private set; }
    public double Temperature { get; }
    public int TemperaturePercentage { get; }

    public double TemperatureAmbient => 20.0;
    public double TemperatureFanOn => 20.0;
    public double TemperatureFanOff => 20.0;
    public double TemperatureCritical => 20.0;
    public bool HasOverTemperature => false;

    #region Used / Busy / Free

    /// <summary>
    /// Succeeds only while unclaimed: stores channel when the current value is None. A second
    /// claim fails until release.
    /// </summary>
    public bool ClaimDischarger( Channel channel )
    {
      return _usedChannel.Set( channel, Channel.None );
    }

    public bool ReleaseDischarger( Channel channel )
    {
      // Swaps back to None only if the given channel is the current holder, so a release from a
      // channel that holds no claim returns false and leaves the claim in place.
      return _usedChannel.Set( Channel.None, channel );
    }

    /// <summary>
    /// Follows the claim, so IsUsed and IsFree tell whether a channel holds the inverter.
    /// </summary>
    public Channel UsedChannel => _usedChannel.Value;

    #endregion

    #region Versions

    public Version Version { get; private set; }
    public string HardwareVersion => "A";
    public Version HardwareVersionObject => new Version(0, 0);
    public uint Checksum { get; private set; }

    /// <summary>
    /// Both values come from the fixed DischargeVersion reply; its raw firmware value 0x0100 gives
    /// Version 1.0.
    /// </summary>
    private void SetInverterVersion()
    {
      var v = Responses.DischargeVersion.Create();
      Checksum = v.CheckSum;
      Version = v.FirmwareVersion;
    }

    #endregion

    #region Device Functions

    #region Communication

    public void ProcessData( InverterDataPacket data )
    {
    }

    #endregion

    #region Authentication

    public void Authenticate( Action<AuthenticationResult> valid )
    {
      valid.Validate();
      _inverterValidated = valid;
      // Success is reported after the delay on another thread, never on the caller's thread.
      DelayedCallCallback( () => { valid( AuthenticationResult.Successful ); } );
    }

    #endregion

    public bool
      GetStatus( Action<object, IDischargerStatus> callback )
    {
      callback.Validate();
      // Each call builds a new status object, so no two callers share an instance.
      return DelayedCallCallback( () => { callback( this, Responses.DischargeStatus.Create() ); } );
    }

    

    public bool GetVersion( Action<object, IDischargerVersion> callback )
    {
      callback.Validate();
      return DelayedCallCallback( () => { callback( this, Responses.DischargeVersion.Create() ); } );
    }

    public bool
      SetLimits( double contCurrent, double maxCurrent, double contPower, double maxPower, double minDischargeVoltage,
        Action<object, IDischargerStatus> callback )
    {
      callback.Validate();
      return DelayedCallCallback( () => { callback( this, Responses.DischargeStatus.Create() ); } );
    }

    public bool SetCurrent( double current, DischargeOptions options, Action<object, IDischargerStatus> callback )
    {
      callback.Validate();
      return DelayedCallCallback( () => { callback( this, Responses.DischargeStatus.Create() ); } );
    }


    public bool FanControl( FanAction action, Action<object, IDischargerStatus> callback )
    {
      callback.Validate();
      return DelayedCallCallback( () => { callback( this, Responses.DischargeStatus.Create() ); } );
    }

    public bool SetAcRange( ACRange acRange, Action<object, IDischargerStatus> callback )
    {
      callback.Validate();
      return DelayedCallCallback( () => { callback( this, Responses.DischargeStatus.Create() ); } );
    }

    public bool SetDcRange( DCRange dcRange, Action<object, IDischargerStatus> callback )
    {
      callback.Validate();
      // No delayed call is scheduled here, so the callback is never invoked.
      return false;
    }

    public bool SetAcGridLimits( double minFrequency, double maxFrequency, double minVoltage, double maxVoltage,
      Action<object, IDischargerStatus> callback )
    {
      return false;
    }

    public bool UpdateFirmware( Action callback )
    {
      callback.Validate();
      return DelayedCallCallback( callback );
    }

    public bool WriteMcuSerial( byte[] serial, Action<object, IDischargerVersion> callback )
    {
      callback.Validate();
      return DelayedCallCallback( () => { Responses.DischargeStatus.Create(); } );
    }

    public bool Reset(Action<object, IDischargerStatus> callback)
    {
      callback.Validate();
      return DelayedCallCallback(() => { Responses.DischargeStatus.Create(); });
    }

    /// <summary>
    /// Runs the action on a named global thread after a 25 ms sleep and returns true straight away,
    /// so true only means the call was scheduled. The callback runs after the caller has returned
    /// and on another thread, so callback code must not rely on the caller's thread.
    /// </summary>
    private static bool DelayedCallCallback( Action action )
    {
      Utils.StartGlobalThread ( () =>
      {
        Thread.Sleep( new TimeSpan( 0, 0, 0, 0, 25 ) );
        action();
      }, "Demo Inverter Delayed Callback" );
      return true;
    }

    #endregion

    #region State

    public bool IsUsed => UsedChannel != Channel.None;

    public bool IsFree => UsedChannel == Channel.None;

    public bool IsOnline { get; set; }

    #endregion
  }
}
