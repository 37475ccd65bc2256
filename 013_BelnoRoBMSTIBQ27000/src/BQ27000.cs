/*
 * Implements a BMS plugin that reads a gauge's registers in a chain of asynchronous steps and
 * hands the collected bytes, parsed into a register set, to the callback that started the readout.
 * StartBMSReadout stores that callback, resets the byte buffer and starts the first read. Each
 * result event from the register reader then appends its bytes at their register index and starts
 * the next read, with the state field recording which pair is in flight. A null data block or an
 * exception ends the chain by delivering a null register set. Plain reads, tracking reads and
 * dynamic-data requests all share this readout and differ only in the callback wrapper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;


namespace BelnoRo.BMS.TI_BQ27000
{
    public class BQ27000 : BMSPlugin, IDynamicDataProvider
    {
        /// <summary>
        /// The names of these values are passed to the base constructor as the selectable chip
        /// modes, and UsingChipMode maps a name back to _battery.
        /// </summary>
        public enum Battery
        {
            BQ27000,
            Protanium_KLCxxPS
        }

        internal const double Rs = 2.5;

        /// <summary>
        /// Static, so every instance shares one configuration; CommunicationMode reads its HDQ mode
        /// from here.
        /// </summary>
        internal static readonly BMSChannelConfiguration ChannelConfig = new BMSChannelConfiguration
        {
            Address = 0,
            Mode = BMSModeRegister.HDQ
        };


        /// <summary>
        /// Each non-Ready value names the register pair whose read is currently in flight; the
        /// result handler uses it to decide where the incoming bytes belong and which read comes
        /// next.
        /// </summary>
        private enum TransactionState
        {
            Ready,
            GetRegisters_7_6,
            GetRegisters_9_8,
            GetRegisters_0A_0B,
            GetRegisters_0D_0C,
            GetRegisters_15_14,
            GetRegisters_2B_2A
        }

        public BQ27000()
            : base("TI BQ27000 BMS Support", Utils.GetAssemblyGuid(), "Support interface to the BQ27000",
                "Sample Devices Ltd", Utils.GetAssemblyVersion(), Enum.GetNames(typeof(Battery)))
        {
            DebugLogging = false;
            // Subscribed once here, so every completed register read on this instance is routed to
            // the state machine below.
            _registerReader.OnResultData += registerReader_OnResultData;
            // Must run only once per instance, because Add uses Dictionary.Add, which throws on a
            // repeated identifier.
            CreateDynamicDataDescription();
        }

        private TransactionState _state;

        private Battery _battery;

        private readonly RegisterReader16Bit _registerReader = new RegisterReader16Bit();
        /// <summary>
        /// Bytes are stored at the index equal to their register address, so the parser can address
        /// registers directly; it is replaced at each readout start and set to null once a readout
        /// ends.
        /// </summary>
        private List<byte> _result = new List<byte>();
        /// <summary>
        /// Held atomically so the result is delivered at most once: StoreBMSMeasurement takes and
        /// clears it in one step.
        /// </summary>
        private readonly AtomicObject<ReadModeCallback> _callback = new AtomicObject<ReadModeCallback>();
        private readonly AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]> _dynamicDataCallback = new AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]>();
        private readonly Dictionary<DynamicIdentifier, DynamicDataDescription> _dynamicDataDescriptions = new Dictionary<DynamicIdentifier, DynamicDataDescription>();

        private BQ27000_Settings _settings = new BQ27000_Settings();

        public override BMSChannelConfiguration ChannelConfiguration
        {
            get { return ChannelConfig; }
        }




        #region Basic Read Readout

        protected override bool _ReadBMS(SaveBMSData callback)
        {
            return StartBMSReadout(
                new ReadBmsDataCallback
                {
                    Callback = callback
                }
                );
        }

        /// <summary>
        /// Shared entry point for all readout kinds; the callback is stored before the first read
        /// starts, so a result arriving immediately still finds it.
        /// </summary>
        private bool StartBMSReadout(ReadModeCallback callback)
        {
            _registerReader.CommunicationMode = CommunicationMode;
            _registerReader.SetChannel(Channel);
            _result = new List<byte>();
            _callback.Set(callback);
            // The state is set before starting the read because the result handler relies on it to
            // place the first block at index 6.
            _state = TransactionState.GetRegisters_7_6;
            return _registerReader.StartReadoutOfRegisterSet(7);
        }

        /// <summary>
        /// Appends zeros until the list length equals idx; the loop stops only on equality, so each
        /// earlier step must have left the list no longer than idx.
        /// </summary>
        private static void PadListTo(ICollection<byte> lst, int idx)
        {
            while (lst.Count != idx) lst.Add(0);
        }

        /// <summary>
        /// Driven once per completed register read: stores the block, advances the state and starts
        /// the next read, then returns and waits for the next event.
        /// </summary>
        void registerReader_OnResultData(IBMSResponse resp, byte dataStartAddr, byte[] data)
        {
            Debug.WriteLine("<-- " + _state);
            // A failed read is reported as a null register set; StoreBMSMeasurement clears the
            // callback, so nothing else is delivered for this readout.
            if (data == null)
            {
                Debug.WriteLine(" - FAILED");
                StoreBMSMeasurement(resp, null);
                return;
            }

            try
            {
                switch (_state)
                {
                    case TransactionState.GetRegisters_7_6:
                        // With two-byte blocks the list grows to 8 here, so the next padding to 8
                        // adds nothing; the gaps before 20 and 42 are filled with zeros.
                        PadListTo(_result, 6);
                        _result.AddRange(data);
                        _state = TransactionState.GetRegisters_9_8;
                        // Each pair is read by its odd address, and its bytes are placed starting
                        // at the even one below; goto case Ready simply returns until the next
                        // result event.
                        if (_registerReader.StartReadoutOfRegisterSet(9))
                        {
                            goto case TransactionState.Ready;
                        }
                        // Caught below, which resets the state and reports a null register set.
                        throw new Exception("abort on 7_6");

                    case TransactionState.GetRegisters_9_8:
                        PadListTo(_result, 8);
                        _result.AddRange(data);
                        _state = TransactionState.GetRegisters_0A_0B;
                        if (_registerReader.StartReadoutOfRegisterSet(11))
                        {
                            goto case TransactionState.Ready;
                        }
                        throw new Exception("abort on 0a 0b");

                    case TransactionState.GetRegisters_0A_0B:
                        PadListTo(_result, 10);
                        _result.AddRange(data);
                        _state = TransactionState.GetRegisters_0D_0C;
                        if (_registerReader.StartReadoutOfRegisterSet(13))
                        {
                            goto case TransactionState.Ready;
                        }
                        throw new Exception("abort on 0a 0b");

                    case TransactionState.GetRegisters_0D_0C:
                        PadListTo(_result, 12);
                        _result.AddRange(data);
                        _state = TransactionState.GetRegisters_15_14;
                        if (_registerReader.StartReadoutOfRegisterSet(21))
                        {
                            goto case TransactionState.Ready;
                        }
                        throw new Exception("abort on 0d 0c");

                    case TransactionState.GetRegisters_15_14:
                        PadListTo(_result, 20);
                        _result.AddRange(data);
                        _state = TransactionState.GetRegisters_2B_2A;
                        if (_registerReader.StartReadoutOfRegisterSet(43))
                        {
                            goto case TransactionState.Ready;
                        }
                        throw new Exception("abort on 15 14");

                    case TransactionState.GetRegisters_2B_2A:
                        // If every block held two bytes, this pads from 22 to 42 and leaves a
                        // 44-byte buffer covering addresses 0x00 to 0x2B.
                        PadListTo(_result, 42);
                        _result.AddRange(data);
                        // The whole buffer, gaps included, is handed to the parser, and the result
                        // goes to the stored callback.
                        StoreBMSMeasurement(resp, BQ27000RegisterSet.ParseRegisterSet(this, _result.ToArray()));
                        _result = null;
                        goto case TransactionState.Ready;

                    case TransactionState.Ready:
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception)
            {
                // Any failure returns to Ready and reports null, so the caller is never left
                // waiting on a broken chain.
                _state = TransactionState.Ready;
                StoreBMSMeasurement(resp, null);
                _result = null;
            }
        }

        /// <summary>
        /// Returns quietly when no readout is running; a response arriving in any other state
        /// aborts the readout and reports a null register set.
        /// </summary>
        private void BMSResultReceived(object sender, IBMSResponse response)
        {
            try
            {
                switch (_state)
                {
                    case TransactionState.Ready:
                        return;
                    case TransactionState.GetRegisters_7_6:
                    case TransactionState.GetRegisters_9_8:
                    case TransactionState.GetRegisters_0A_0B:
                    case TransactionState.GetRegisters_0D_0C:
                    case TransactionState.GetRegisters_15_14:
                    case TransactionState.GetRegisters_2B_2A:
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception)
            {
                _state = TransactionState.Ready;
                StoreBMSMeasurement(response, null);
                _result = null;
            }
        }

        #endregion


        #region Calc Factors

        /// <summary>
        /// The limits depend on the chip mode chosen in UsingChipMode; a Battery value outside the
        /// two listed ones throws.
        /// </summary>
        public double MaximumVoltage
        {
            get
            {
                switch (_battery)
                {
                    case Battery.BQ27000:
                        return 48.0;
                    case Battery.Protanium_KLCxxPS:
                        return 48.0;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public double MaximumCurrent
        {
            get
            {
                switch (_battery)
                {
                    case Battery.BQ27000:
                        return 20.0;
                    case Battery.Protanium_KLCxxPS:
                        return 20.0;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public double MaximumTemperature { get { return 100; } }

        // The BQ27000 is designed for use in c.22Ah LiIon batteries - but this allows for the Protanium KLCxxPS Lead Acid batteries too.
        public double MaximumCapacity
        {
            get
            {
                switch (_battery)
                {
                    case Battery.BQ27000:
                        return 30;
                    case Battery.Protanium_KLCxxPS:
                        return 30;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }


        #endregion


        /// <summary>
        /// Takes and clears the callback atomically, so a second delivery for the same readout only
        /// logs and returns.
        /// </summary>
        private void StoreBMSMeasurement(IBMSResponse resp, BQ27000RegisterSet regset)
        {
            var cb = _callback.Reset();
            if (cb == null)
            {
                Debug.WriteLine("BQ27000.StoreBMSMeasurement - NO Callback");
                return;
            }

            cb.DoCallback(resp, regset);
        }

        /// <summary>
        /// Data that fails to deserialize yields an empty dictionary rather than an error; the
        /// current settings and display mode shape the entries added.
        /// </summary>
        public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            var retval = new Dictionary<string, ValidatableValue>();
            BQ27000RegisterSet regset;
            if (serializedData.Deserialize(out regset))
            {
                regset.AddResultDataToDictionary(ref retval, _settings, displayMode);
            }

            return retval;
        }

        public IDynamicDataDescription[] DataDescription
        {
            get
            {
                // Returns a new array of the four descriptions built in the constructor, so
                // callers cannot change the dictionary through it.
                IDynamicDataDescription[] dataDescription = _dynamicDataDescriptions.Values.ToArray();
                return dataDescription;
            }
        }

        public DataSource DataSource
        {
            get { return DataSource.AnalysisResults; }
        }

        /// <summary>
        /// Runs the same register chain as a plain read; only the wrapper decides how the parsed
        /// set is delivered.
        /// </summary>
        protected override bool _ReadBMS_TrackingRegs(SaveBMSTrackingData callback)
        {
            var cb = new ReadBmsTrackingCallback
            {
                Callback = callback
            };

            return StartBMSReadout(cb);
        }

        protected override bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            // Stored before the readout starts so CallbackDynamicBMSTrackingData can find it when
            // the chain finishes.
            _dynamicDataCallback.Set(callback);
            return _ReadBMS_TrackingRegs(CallbackDynamicBMSTrackingData);
        }

        private void CallbackDynamicBMSTrackingData(string pluginGuid, IBMSResponse resp, BMSTrackingData pluginData)
        {
            // Forwards the tracking data under this assembly's GUID, not under the pluginGuid
            // argument.
            DoBmsTrackingDataReceived(Utils.GetAssemblyGuid(), resp, pluginData);
            if (pluginData != null)
            {
                // The data is copied to an array before Release is called, and InvokeAndClear
                // means each request gets exactly one answer.
                _dynamicDataCallback.InvokeAndClear(this, resp, pluginData.Data.ToArray());
                pluginData.Release();
            }
            else
            {
                // A failed readout still answers the caller, with an empty array.
                _dynamicDataCallback.InvokeAndClear(this, resp, new IDynamicData[0]);
            }
        }


        internal IDynamicData Create(DynamicIdentifier identifier, double xValue)
        {
            // Only the four identifiers registered in CreateDynamicDataDescription exist; any
            // other one makes the dictionary indexer throw KeyNotFoundException.
            return DynamicData.CreateFromOrigin(_dynamicDataDescriptions[identifier], xValue);
        }

        private void CreateDynamicDataDescription()
        {
            Add(DynamicIdentifier.Voltage, DynamicDataTypes.Voltage, "BMS");
            Add(DynamicIdentifier.Current, DynamicDataTypes.Current, "BMS");
            Add(DynamicIdentifier.Temperature, DynamicDataTypes.Temperature, "BMS");
            Add(DynamicIdentifier.Remaining, DynamicDataTypes.Capacity, "BMS Remainging");
        }

        private void Add(DynamicIdentifier identifier, DynamicDataTypes type, string yName = null)
        {
            // XMustBeSetByApplication marks the x value as supplied by the caller, which Create
            // does through its xValue argument.
            var ddd = new DynamicDataDescription(type, yName) {XMustBeSetByApplication = true};
            _dynamicDataDescriptions.Add(identifier, ddd);
        }

        public override string GetSettingsXML()
        {
            return _settings.GetXML();
        }

        public override bool ParseSettingsXML(string settings)
        {
            var s = BQ27000_Settings.ParseXML(settings);
            // A null parse result keeps the current settings and reports failure.
            if (s == null)
                return false;

            _settings = s;
            return true;
        }

        /// <summary>
        /// Called if it doesn't find the chip_mode in the config. - adds support for old scripts.
        /// </summary>
        public override void UsingChipMode(string chip)
        {
            // Enum.TryParse is case-sensitive here, so any name that does not match a Battery
            // value exactly falls back to BQ27000.
            if (!Enum.TryParse(chip, out _battery))
                _battery = Battery.BQ27000;
        }

        public override ISettingsUI SettingsUI { get { return new SettingsUI(Resource.nodeName, _settings); } }
        public override int TrackingReadoutInterval { get { return 10000; } }

        public override BMSModeRegister CommunicationMode
        {
            get { return ChannelConfiguration.Mode; }
        }

        /// <summary>
        /// Returns to Ready and drops any pending callback without calling it, so an interrupted
        /// readout reports nothing; onDone is not called and false is returned.
        /// </summary>
        protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
        {
            _state = TransactionState.Ready;
            _callback.Reset();
            return false;
        }




        #region IDisposable members

        /// <summary>
        /// Dispose(bool) is empty, so this only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// The explicit interface member forwards to the base class GetDynamicData, which can route
        /// to _GetDynamicData above.
        /// </summary>
        bool IDynamicDataProvider.GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            return base.GetDynamicData(fromInterface, callback);
        }

        #endregion
    }
}
