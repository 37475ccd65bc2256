/*
 * Reads a battery management system's registers through an I2C-to-CAN interface and returns them
 * to the plugin host as identification, tracking or full register sets. Each read request stores a
 * callback in _readMode, resets the register index and starts PollNext. PollNext is a state
 * machine: it checks the interface's ID register, configures the CAN side with two CRC-wrapped
 * writes, waits for a ready status, and then walks _regList one register per step. Each completion
 * handler (channel read callbacks or CANRegisterReader events) updates ReadModeState or _regIdx
 * and calls PollNext again. _triesLeft limits steps made without progress; running out, or a
 * refused channel call, ends the read with a null register set. Tracking results can also be
 * turned into six dynamic data points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;

namespace BelnoRo.BMS.CAN_Bat
{
  public class CAN_Battery : BMSPlugin, IBMSPlugin, IBatteryIdentificationProvider, IDictifyableOutput, IBMSClient, IDynamicDataProvider
  {
    /// <summary>
    /// Passed to the register reader and to each new register set, and gates the per-register debug
    /// log lines in PollNext.
    /// </summary>
    private bool _debugLogging = false;
    /// <summary>
    /// Limits how many PollNext steps may pass without progress. It is also passed to the channel
    /// as the retry argument of the ID register read.
    /// </summary>
    private const int RetryCount = 10;

    /// <summary>
    /// Holds the callback of the read in progress. A null Value makes PollNext finish at once
    /// without spending a try.
    /// </summary>
    private readonly AtomicObject<ReadModeCallback> _readMode = new AtomicObject<ReadModeCallback>();
    /// <summary>
    /// Counts timeouts since the last completed callback; InvokeCallback sets it back to zero. More
    /// than two forces ReadBMSRegs to restart at CAN initialisation.
    /// </summary>
    private int _timeOutCount;
    /// <summary>
    /// Created fresh by every ReadBMSRegs call, so results from different reads are never mixed;
    /// handed to the callback on completion.
    /// </summary>
    CanBat_RegSet _regset;
    /// <summary>
    /// Position in _regList of the register being read. It advances only after data for that
    /// register has been stored.
    /// </summary>
    int _regIdx;
    private EBMSReadMode_State _readmodestate;
    /// <summary>
    /// The bit each _regList entry's Mode must contain to be read in the current request.
    /// </summary>
    private EReadMode _readmode = EReadMode.ALL;

    /// <summary>
    /// Used when formatting results and by the settings UI. ParseSettingsXML replaces it as a
    /// whole.
    /// </summary>
    private CANBat_Settings _settings = new CANBat_Settings();

    /// <summary>
    /// Callback of a pending dynamic-data request. It is set by _GetDynamicData and invoked and
    /// cleared once tracking data arrives.
    /// </summary>
    private AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]> DynamicDataCallback = new AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]>();

    /// <summary>
    /// One description per DynamicIdentifier, filled once by the constructor. Create looks values
    /// up here.
    /// </summary>
    private readonly Dictionary<DynamicIdentifier, DynamicDataDescription> _dynamicDataDescriptions = new Dictionary<DynamicIdentifier, DynamicDataDescription>();

    /// <summary>
    /// Offers the names of every EBMSChip value to the base class as the selectable chips.
    /// </summary>
    public CAN_Battery() : base("CAN Battery System 1.0 Support", Utils.GetAssemblyGuid(), "Support interface to the Can Battery System", "Northwind Labs", Utils.GetAssemblyVersion(), Enum.GetNames(typeof(EBMSChip)))
    {
      _registerReader = new CANRegisterReader();
      _registerReader.debugLogging = _debugLogging;
      _registerReader.OnReadData += RegisterReader_OnReadData;
      _registerReader.OnReadError += RegisterReader_OnReadError;
      // The backing field already defaults to ReadIDRegisters, so the setter sees no change here
      // and _triesLeft stays 0 until ReadBMSRegs sets it.
      ReadModeState = EBMSReadMode_State.ReadIDRegisters;
      _timeOutCount = 0;
      CreateDynamicDataDescription();
    }

    /// <summary>
    /// Dispose(false) releases nothing here; only Dispose(true) drops the pending callback.
    /// </summary>
    ~CAN_Battery()
    {
      Dispose(false);
    }

    /// <summary>
    /// Drops the pending read callback without invoking it, then returns false.
    /// </summary>
    protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
    {
      _readMode.Reset();
      return false;
    }

    /// <summary>
    /// Register reads use this command configuration; only the ID register read in PollNext uses
    /// IdChannelConfiguration.
    /// </summary>
    public override BMSChannelConfiguration ChannelConfiguration
    {
      get { return I2C_Can_Interface.CommandChannelConfiguration; }
    }

    public override void UsingChipMode(string chip)
    {
      // An unknown chip name falls back to ElverelO1, the only chip defined.
      if (!Enum.TryParse(chip, out CurrentBMSChip))
      {
        CurrentBMSChip = EBMSChip.ElverelO1;
      }
    }

    public override int TrackingReadoutInterval
    {
      get { return 10000; }
    }

    public override BMSModeRegister CommunicationMode
    {
      get { return BMSModeRegister.I2CUseStopStart; }
    }

    public override bool RequiresCableAdapter
    {
      get { return true; }
    }

    public override string GetSettingsXML() => _settings.GetXML();

    /// <summary>
    /// On a parse failure the current settings are kept and false is returned.
    /// </summary>
    public override bool ParseSettingsXML(string settings)
    {
      var parsed = CANBat_Settings.ParseXML(settings);
      if (parsed == null)
      {
        return false;
      }

      _settings = parsed;
      return true;
    }

    /// <summary>
    /// _regIdx is not advanced, so PollNext requests the same register again and spends one try.
    /// </summary>
    private void RegisterReader_OnReadError(IBMSResponse resp)
    {
      PollNext(resp);
    }

    /// <summary>
    /// Stores the value for the current register, moves to the next one and restores the retry
    /// budget. If storing throws, the exception is swallowed before the increment, so the same
    /// register is requested again at the cost of one try. A null _regset still lets the index
    /// advance.
    /// </summary>
    void RegisterReader_OnReadData(IBMSResponse resp, byte[] data)
    {
      try
      {
        _regset?.AddParameterValue(_regList[_regIdx].RegisterIndex, _regList[_regIdx].SubIndex, data);
        _regIdx++;
        _triesLeft = RetryCount;
      }
      catch (Exception)
      {
      }

      PollNext(resp);
    }

    /// <summary>
    /// Every read ends here, whether it succeeds or fails. The callback returned by
    /// _readMode.Reset, if any, receives the response and the register set; a null set means
    /// failure.
    /// </summary>
    private void InvokeCallback(IBMSResponse resp, CanBat_RegSet regset)
    {
      _timeOutCount = 0;
      _readMode.Reset()?.DoCallback(resp, regset);
    }

    /// <summary>
    /// Each of the three entry points wraps the host callback, sets _readmode to choose which
    /// _regList entries are read, and starts ReadBMSRegs.
    /// </summary>
    protected override bool _ReadBMS_BatIdRegs(SaveBMSIdentificationData callback)
    {
      ReadBmsBatIdCallback readMode = new ReadBmsBatIdCallback
      {
        Callback = callback,
      };

      // ReqBATID (2) selects only entries whose Mode has bit 2. For example, entry (8196, 9) has
      // Mode TRACKING = 0x81, and 0x81 & 2 = 0, so it is skipped.
      _readmode = EReadMode.ReqBATID;
      return ReadBMSRegs(readMode);
    }

    protected override bool _ReadBMS_TrackingRegs(SaveBMSTrackingData callback)
    {
      ReadBmsTrackingCallback readMode = new ReadBmsTrackingCallback
      {
        Callback = callback,
      };

      // Every _regList entry includes TRACKING, so a tracking read covers the whole list.
      _readmode = EReadMode.ReqTracking;
      return ReadBMSRegs(readMode);
    }

    protected override bool _ReadBMS(SaveBMSData callback)
    {
      ReadBmsDataCallback readMode = new ReadBmsDataCallback
      {
        Callback = callback,
      };

      // ALL (0x80) is contained in both TRACKING (0x81) and BATID (0x82), so every entry is read.
      _readmode = EReadMode.ALL;
      return ReadBMSRegs(readMode);
    }

    /// <summary>
    /// ReadModeState carries over from the previous read. After a completed read, the next one
    /// starts directly at ReadRegisters and skips the ID check and initialisation. Only more than
    /// two counted timeouts send it back to InitializeCAN. Returns PollNext's result.
    /// </summary>
    bool ReadBMSRegs(ReadModeCallback readMode)
    {
      if (_timeOutCount > 2)
      {
        ReadModeState = EBMSReadMode_State.InitializeCAN;
        _timeOutCount = 0;
      }
      _readMode.Set(readMode);
      // Set after any state change, so the budget is full whether or not the state moved.
      _triesLeft = RetryCount;
      _registerReader.channel = Channel;
      _regIdx = 0;
      _regset = new CanBat_RegSet(CurrentBMSChip, Channel, _debugLogging);
      // Passes a null response because the device has not yet replied to anything.
      return PollNext(null);
    }

    /// <summary>
    /// Completion handler for the status read that follows the first configuration write. It
    /// advances to InitializeCANWr2 only if the reply comes from the status register, its CRC
    /// matches, its first byte is not 4, and it succeeded. Otherwise the state stays at
    /// InitializeCAN and PollNext repeats both the write and the read.
    /// </summary>
    void ReceivedBytes_checkCan1Write(object sender, IBMSResponse response)
    {
      // ReSharper disable once InvertIf
      if ((response.Register == I2C_Can_Interface.I2C_ADDR_STATUS)
          && CRCBufferCalculator.CheckCRCWithinSendBuffer((byte)response.Register, response.Data) && response.Data[0] != 4
          && response.Success)
      {
        ReadModeState = EBMSReadMode_State.InitializeCANWr2;
      }

      PollNext(response);
    }

    /// <summary>
    /// Applies the same validity checks as the handler above. A first byte of 2 moves on to
    /// StartReadRegisters. Any other reply leaves InitializeCANStatus in place, so PollNext polls
    /// the status again, each time spending a try.
    /// </summary>
    void ReceivedBytes(object sender, IBMSResponse response)
    {
      // ReSharper disable once InvertIf
      if ((response.Register == I2C_Can_Interface.I2C_ADDR_STATUS)
          && CRCBufferCalculator.CheckCRCWithinSendBuffer((byte)response.Register, response.Data) && response.Data[0] != 4
          && response.Success)
      {
        if (response.Data[0] == 2)
        {
          ReadModeState = EBMSReadMode_State.StartReadRegisters;
        }
      }

      PollNext(response);
    }

    /// <summary>
    /// The ID register reply carries eight data bytes followed by a CRC16 over them. The CRC uses
    /// the CAN polynomial and is read at offset 8 in BitConverter's machine byte order. A match
    /// moves on to InitializeCAN. A mismatch reassigns ReadIDRegisters, which does not refill the
    /// tries. Replies from other registers, or of 8 bytes or fewer, leave the state unchanged. The
    /// Success flag is not checked here.
    /// </summary>
    void ReceivedBytes_IDRegister(object sender, IBMSResponse response)
    {
      // ReSharper disable once InvertIf
      if (response.Register == I2C_Can_Interface.I2C_IDADDR_START)
      {
        string sdata = "IDRegister ";
        foreach (byte bval in response.Data)
        {
          sdata += Utils.Format(":{0:x}", bval);
        }

        // Check ID Register
        if (response.Data.Length > 8)
        {
          ushort uicrc = CRC16.CalculateStd(response.Data.Take(8).ToArray());
          ushort ui = BitConverter.ToUInt16(response.Data, 8);
          if (uicrc == ui)
          {
            ReadModeState = EBMSReadMode_State.InitializeCAN;
          }
          else
          {
            ReadModeState = EBMSReadMode_State.ReadIDRegisters;
          }
        }
      }

      PollNext(response);
    }

    /// <summary>
    /// Performs one step of the state machine per call. It returns false when the read ends early,
    /// either because the tries ran out or because the channel refused a request. It returns true
    /// otherwise, including when the read completes.
    /// </summary>
    internal bool PollNext(IBMSResponse resp)
    {
      // Because of the short-circuit, a missing callback does not spend a try. Example: with
      // _triesLeft at 10, the check passes at 10 down to 1; the eleventh call sees 0 and ends the
      // read with a null set.
      if (_readMode.Value == null || _triesLeft-- <= 0)
      {
        InvokeCallback(resp, null);
        return false;
      }

      switch (ReadModeState)
      {
        case EBMSReadMode_State.ReadIDRegisters:
          if (!Channel.BMSRead(I2C_Can_Interface.IdChannelConfiguration, I2C_Can_Interface.I2C_IDADDR_START, RetryCount, ReceivedBytes_IDRegister))
          {
            ((ILogger)Channel).LogDebug(Source.BMSCommunication, "BMS: Can't write BMS");
            Failed(resp);
            return false;
          }

          break;
        case EBMSReadMode_State.InitializeCAN:
          // The payload is wrapped with a CRC for the CAN_ADDR register. The write's own
          // completion is ignored; the status read below decides whether this step succeeded.
          byte[] regData = CRCBufferCalculator.CreateSendBufferWithCRC(I2C_Can_Interface.I2C_ADDR_CAN_ADDR, new byte[] { 0x13, 0x00 });
          // start config core channel
          if (!Channel.BMSWrite(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CAN_ADDR, regData, IgnoredWriteCallback))
          {
            Failed(resp);
            return false;
          }

          if (!Channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_STATUS, 3, ReceivedBytes_checkCan1Write))
          {
            ((ILogger)Channel).LogDebug(Source.BMSCommunication, "BMS: Can't write BMS");
            Failed(resp);
            return false;
          }

          break;
        case EBMSReadMode_State.InitializeCANWr2:
          // Second configuration write, sent to the command register.
          regData = CRCBufferCalculator.CreateSendBufferWithCRC(I2C_Can_Interface.I2C_ADDR_CMD, new byte[] { 1 });
          // data configuration
          if (!Channel.BMSWrite(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_CMD, regData, IgnoredWriteCallback))
          {
            Failed(resp);
            return false;
          }

          // The state is set before the status read is issued, so ReceivedBytes can overwrite it
          // with StartReadRegisters. This change also refills _triesLeft.
          ReadModeState = EBMSReadMode_State.InitializeCANStatus;
          if (!Channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_STATUS, 3, ReceivedBytes))
          {
            ((ILogger)Channel).LogDebug(Source.BMSCommunication, "BMS: Can't write BMS");
            Failed(resp);
            return false;
          }

          break;
        // Repeats the status read until the device reports ready or the tries run out.
        case EBMSReadMode_State.InitializeCANStatus:
          if (!Channel.BMSRead(I2C_Can_Interface.CommandChannelConfiguration, I2C_Can_Interface.I2C_ADDR_STATUS, 3, ReceivedBytes))
          {
            ((ILogger)Channel).LogDebug(Source.BMSCommunication, "BMS: Can't read BMS");
            Failed(resp);
            return false;
          }

          break;
        case EBMSReadMode_State.StartReadRegisters:
          if (_regIdx >= _regList.Length)
            return true;

          // Skips entries whose Mode lacks the requested bit. Reaching the end completes the read
          // with whatever has been collected.
          while (!_regList[_regIdx].Mode.HasFlag(_readmode))
          {
            _regIdx++;
            if (_regIdx >= _regList.Length)
            {
              InvokeCallback(resp, _regset);
              return true;
            }
          }

          if (_debugLogging)
            ((ILogger)Channel).LogDebug(Source.BMSCommunication, "reading can register (0x{0:X4}) sub index (0x{1:X2}) : ", _regList[_regIdx].RegisterIndex, _regList[_regIdx].SubIndex);
           
          _registerReader?.ReadCanRegister(19, _regList[_regIdx].RegisterIndex, _regList[_regIdx].SubIndex, _regList[_regIdx].ReadMode);
          // Switching state refills the tries. From here on, reads are driven by the register
          // reader's data and error events.
          ReadModeState = EBMSReadMode_State.ReadRegisters;
          break;
        // Each event-driven step lands here. Once the index is past the end, the collected set is
        // delivered.
        case EBMSReadMode_State.ReadRegisters:
          if (_regIdx >= _regList.Length)
          {
            InvokeCallback(resp, _regset);
            return true;
          }

          if (_readMode.Value != null)
          {
            while (!_regList[_regIdx].Mode.HasFlag(_readmode))
            {
              _regIdx++;
              if (_regIdx >= _regList.Length)
              {
                InvokeCallback(resp, _regset);
                return true;
              }
            }

            if (_debugLogging)
              ((ILogger)Channel).LogDebug(Source.BMSCommunication, "reading can register (0x{0:X4}) sub index (0x{1:X2}) : ", _regList[_regIdx].RegisterIndex, _regList[_regIdx].SubIndex);
            _registerReader?.ReadCanRegister(19, _regList[_regIdx].RegisterIndex, _regList[_regIdx].SubIndex, _regList[_regIdx].ReadMode);
          }

          break;
      }

      return true;
    }

    /// <summary>
    /// Decremented on every PollNext call. It is refilled by a state change, a new read, or a
    /// stored register.
    /// </summary>
    volatile int _triesLeft;
    CANRegisterReader _registerReader;

    EBMSReadMode_State ReadModeState
    {
      get { return _readmodestate; }
      // A real change of state restores the full retry budget; assigning the state already held
      // keeps the current count.
      set
      {
        if (_readmodestate != value)
        {
          _triesLeft = RetryCount;
        }

        _readmodestate = value;
      }
    }

    /// <summary>
    /// Called when the channel refuses a request; ends the read with a null register set.
    /// </summary>
    void Failed(IBMSResponse resp)
    {
      InvokeCallback(resp, null);
    }

    /// <summary>
    /// Write completions are not used; the outcome is judged by the following status read.
    /// </summary>
    void IgnoredWriteCallback(object sender, IBMSResponse response)
    {
    }

    private void TimeoutReached(IBMSResponse resp)
    {
      ReadModeCallback cb = _readMode.Reset();
      _timeOutCount++;
      cb?.DoCallback(resp, null);
      ((ILogger)Channel).LogDebug(Source.BMSCommunication, "BMS Timeout reached while trying to process: {0}->{1}", this, cb);
    }
    /// <summary>
    /// Builds a new settings UI around the current settings object on each access.
    /// </summary>
    public override ISettingsUI SettingsUI => new SettingsUI(Resource.nodeName, _settings);

    /// <summary>
    /// A failed deserialisation returns an empty dictionary. The chip and debug flag applied to the
    /// register set come from the plugin's current state.
    /// </summary>
    public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
    {
      Dictionary<string, ValidatableValue> dict = new Dictionary<string, ValidatableValue>();
      CanBat_RegSet regset;
      // ReSharper disable once InvertIf
      if (serializedData.Deserialize(out regset))
      {
        regset.CurrentBMSChip = CurrentBMSChip;
        regset.DebugEnabled = _debugLogging;
        regset.AddResultDataToDictionary(ref dict, _settings, displayMode);
      }

      return dict;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The only cleanup is dropping the pending read callback, done for explicit disposal.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        _readMode.Reset();
      }
    }

    /// <summary>
    /// Returns a new array of the registered descriptions on each access.
    /// </summary>
    public IDynamicDataDescription[] DataDescription
    {
      get
      {
        return _dynamicDataDescriptions.Values.ToArray();
      }
    }

    public DataSource DataSource { get { return DataSource.BMS; } }
    /// <summary>
    /// The interface handed out for dynamic data is the BMS channel itself.
    /// </summary>
    public object GetInterface()
    {
      return Channel;
    }

    private bool HasDynamicDataDescription
    {
      get { return _dynamicDataDescriptions.Count > 0; }
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate identifier, so this must run only once; only the
    /// constructor calls it. The order matches the value list built in
    /// callbackDynamicBMSTrackingData.
    /// </summary>
    private void CreateDynamicDataDescription()
    {
      Add(DynamicIdentifier.Voltage, DynamicDataTypes.Voltage, "BMS");
      Add(DynamicIdentifier.Current, DynamicDataTypes.Current, "BMS");
      Add(DynamicIdentifier.Temperature, DynamicDataTypes.Temperature, "BMS");
      Add(DynamicIdentifier.Remaining, DynamicDataTypes.Capacity, "BMS Remainging");
      Add(DynamicIdentifier.MinCellVoltage, DynamicDataTypes.Voltage, "BMS Min Cell");
      Add(DynamicIdentifier.MaxCellVoltage, DynamicDataTypes.Voltage, "BMS Max Cell");
    }

    private void Add(DynamicIdentifier identifier, DynamicDataTypes type, string yName = null)
    {
      // Only Y values come from the BMS; the X value is left for the application to fill in.
      DynamicDataDescription desc = new DynamicDataDescription(type, yName)
      {
        XMustBeSetByApplication = true,
      };

      _dynamicDataDescriptions.Add(identifier, desc);
    }

    /// <summary>
    /// Stores the requester's callback, then runs a tracking read whose result arrives in
    /// callbackDynamicBMSTrackingData.
    /// </summary>
    protected override bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
    {
      DynamicDataCallback.Set(callback);
      return _ReadBMS_TrackingRegs(callbackDynamicBMSTrackingData);
    }

    /// <summary>
    /// First forwards the tracking data to the host's normal handler. It then builds six values,
    /// invokes the stored callback once and clears it. The tracking data is released only after all
    /// values have been read from it. A null result still answers the requester, with an empty
    /// array.
    /// </summary>
    private void callbackDynamicBMSTrackingData(string pluginGuid, IBMSResponse resp, BMSTrackingData pluginData)
    {
      DoBmsTrackingDataReceived(Utils.GetAssemblyGuid(), resp, pluginData);
      if (pluginData != null)
      {
        List<IDynamicData> values = new List<IDynamicData>
        {
          Create(DynamicIdentifier.Voltage, pluginData.Voltage),
          Create(DynamicIdentifier.Current, pluginData.Current),
          Create(DynamicIdentifier.Temperature, pluginData.Temperature),
          Create(DynamicIdentifier.Remaining, pluginData.RemainingCapacity),
          Create(DynamicIdentifier.MinCellVoltage, pluginData.CellVoltages.Min),
          Create(DynamicIdentifier.MaxCellVoltage, pluginData.CellVoltages.Max),
        };

        DynamicDataCallback.InvokeAndClear(this, resp, values.ToArray());
        pluginData.Release();
      }
      else
      {
        DynamicDataCallback.InvokeAndClear(this, resp, new DynamicData[0]);
      }
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for an identifier with no registered description;
    /// the constructor registers all six.
    /// </summary>
    private IDynamicData Create(DynamicIdentifier identifier, double yValue)
    {
      return DynamicData.CreateFromOrigin(_dynamicDataDescriptions[identifier], yValue);
    }
    public override string ToString() => "CAN BMS Reader";

    #region Fields

    #region Static Fields
    
    /// <summary>
    /// CRC16 with the CAN polynomial, shared by all instances, used to verify the ID register.
    /// </summary>
    internal static ChecksumCRC16 CRC16 = new ChecksumCRC16(ChecksumCRC16.PolynominalCan);

    private enum DynamicIdentifier
    {
      Voltage,
      Current,
      Temperature,
      Remaining,
      MinCellVoltage,
      MaxCellVoltage,
    }
    #endregion Static Fields

    #endregion Fields
    #region Other

    /// <summary>
    /// Read order of the register phase. Each entry gives a register index, a sub index, the
    /// reader's transfer mode, and the request bits it belongs to. All 48 entries carry TRACKING;
    /// 20 of them also carry BATID.
    /// </summary>
    private static readonly RegDefinition[] _regList = new[] {
          new RegDefinition(8192, 4, CANRegisterReader.CanReadMode.CanReadSegmented, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8192, 10, CANRegisterReader.CanReadMode.CanReadSegmented, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8192, 11, CANRegisterReader.CanReadMode.CanReadSegmented, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8196, 9, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 10, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 11, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 12, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 14, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 16, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 17, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 24, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8196, 25, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8196, 26, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8196, 30, CANRegisterReader.CanReadMode.CanReadSegmented, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(4104, 0, CANRegisterReader.CanReadMode.CanReadSegmented, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8196, 32, CANRegisterReader.CanReadMode.CanReadSegmented, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8196, 35, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 36, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 37, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 38, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 39, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 40, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 41, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 42, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 43, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 44, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 45, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 46, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 47, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 48, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 49, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 50, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 51, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 52, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 53, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8196, 54, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
          new RegDefinition(8198, 1, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 2, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 3, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 4, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 5, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 6, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 7, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 8, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 9, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 10, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8198, 11, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING | EReadMode.BATID),
          new RegDefinition(8199, 74, CANRegisterReader.CanReadMode.CanReadExpress, EReadMode.TRACKING),
        };

    /// <summary>
    /// Immutable description of one register to read.
    /// </summary>
    private struct RegDefinition
    {
      public RegDefinition(ushort regindex, byte subindex, CANRegisterReader.CanReadMode readmode, EReadMode mode)
      {
        RegisterIndex = regindex;
        SubIndex = subindex;
        ReadMode = readmode;
        Mode = mode;
      }

      public ushort RegisterIndex { get; }
      public byte SubIndex { get; }

      public CANRegisterReader.CanReadMode ReadMode { get; }
      public EReadMode Mode { get; }
    }

    /// <summary>
    /// Entry Mode values combine the ALL bit with request bits; the requested value is tested with
    /// HasFlag. For example, BATID = 0x82 contains both ALL (0x80) and ReqBATID (2).
    /// </summary>
    private enum EReadMode
    {
      NONE = 0,
      ALL = 0x80,

      TRACKING = ALL | 1,     // für Tracking
      BATID = ALL | 2,        // für BATID

      ReqTracking = 1,
      ReqBATID = 2,
    }
    /// <summary>
    /// States listed in order of normal progress. ReadIDRegisters is value 0 and therefore the
    /// field's default.
    /// </summary>
    private enum EBMSReadMode_State
    {
      ReadIDRegisters,
      InitializeCAN,
      InitializeCANWr2,
      InitializeCANStatus,
      StartReadRegisters,
      ReadRegisters,
    }

    /// <summary>
    /// The only chip. Its names are passed to the base class, and UsingChipMode falls back to it.
    /// </summary>
    public enum EBMSChip
    {
      ElverelO1,
    }



    /// <summary>
    /// Set by UsingChipMode and copied into each new register set and into deserialised result
    /// sets.
    /// </summary>
    private EBMSChip CurrentBMSChip = EBMSChip.ElverelO1;

    #endregion Other
  }
}
