/*
 * Connects a Galmetra battery to the BMS plugin framework, reading it over a CAN transport and
 * delegating firmware work to a bootloader. A readout builds a converter device and a CAN-TP
 * transport on the current channel, then asks a model-specific reader for one object after
 * another. datacallback stores each object's bytes by ID and starts the next request until the
 * reader reports everything read. It then parses the set and hands it to the pending callback; any
 * error or exception hands over null instead. _battery, chosen through UsingChipMode, selects the
 * reader and the limits; _cable comes from the last _Reset.
 */
using BelnoRo.BMS.FirmwareUpdateLibrary;
using BelnoRo.BMS.Galmetra.Battery;
using BelnoRo.BMS.Galmetra.ConverterDevice;
using BelnoRo.BMS.Galmetra.ISO_TP;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Data;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Devices.Channels.BMS.Framers;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using System;
using System.Collections.Generic;

namespace BelnoRo.BMS.Galmetra
{
  using ValueNameDictionary = Dictionary<string, ValidatableValue>;

  public class Galmetra : BMSPlugin, IDynamicDataProvider, IFirmwareUpdate
    {
        /// <summary>
        /// ReadingRegisters marks a readout chain in progress; datacallback only collects data
        /// while in that state and returns to Ready when the chain ends.
        /// </summary>
        private TransactionState _state = TransactionState.Ready;
        /// <summary>
        /// The CAN address placed into BmsChannelConfiguration below.
        /// </summary>
        internal const byte CAN_Data_Address = 0x050;

        private CanConverterDevice _ConDev;
        private CanTp _TrProtocol;
        private IBatteryRead _readBatteryType;
        private Battery _battery;
        private ICableUnlocker _cable;

        /// <summary>
        /// A single static configuration shared by every instance and returned by
        /// ChannelConfiguration.
        /// </summary>
        internal static readonly BMSChannelConfiguration BmsChannelConfiguration = new BMSChannelConfiguration
        {
            Address = CAN_Data_Address,
            Mode = BMSChannelConfiguration.DefaultModeRegister,
        };

        /// <summary>
        /// A CRC-8 instance shared by all instances, internal so other types in this assembly can
        /// reach it.
        /// </summary>
        internal static readonly ChecksumCRC8 CRC = new ChecksumCRC8();

        // Galmetra Battery
        public enum Battery
        {
            /// <summary>
            /// BxC 906 061 Physical Design Specification A0
            /// - Max. Capacity: 30 Ah
			/// - Peak Current: 20 A
			/// - Max. Temperature: 100 C
            /// </summary>
            Galmetra_BxC_906_061,

            /// <summary>
            /// A1C 906 006 Physical Design Specification A0
            /// - Max. Capacity: 30 Ah
			/// - Peak Current: 20 A
			/// - Max. Temperature: 100 C
            /// </summary>
            Galmetra_A1C_906_006
        }

        private enum TransactionState
        {
            Ready,
            ReadingRegisters
        }


        // Battery Firmware Update Support
        private readonly Bootloader _bootloader = new Bootloader(true);

        /// <summary>
        /// Holds the raw bytes of each object read during one readout, keyed by object identifier.
        /// Add throws if the same identifier arrives twice; datacallback's catch turns that into a
        /// null result.
        /// </summary>
        Dictionary<uint, byte[]> _result = new Dictionary<uint, byte[]>();
        /// <summary>
        /// Holds the callback of the readout in progress. StoreBMSMeasurement takes it out with
        /// Reset and calls it only if one was there.
        /// </summary>
        readonly AtomicObject<ReadModeCallback> _callback = new AtomicObject<ReadModeCallback>();

        /// <summary>
        /// Empty, so this provider describes no dynamic data items of its own.
        /// </summary>
        public IDynamicDataDescription[] DataDescription { get; } = new IDynamicDataDescription[]
        {
    };


        private Galmetra_Settings _settings = new Galmetra_Settings();
        private ReadMode _readmode = ReadMode.None;



        /// <summary>
        /// The chip names passed to the base are the Battery enum names, so the strings later given
        /// to UsingChipMode can be parsed straight back into _battery.
        /// </summary>
        public Galmetra()
          : base(
            "Galmetra BMS Support",
            Utils.GetAssemblyGuid(),
            "Support interface to the Galmetra BMS",
            "Example Devices Ltd",
            Utils.GetAssemblyVersion(),
            Enum.GetNames(typeof(Battery))
          )
        {
            DebugLogging = false;
        }

        public override BMSChannelConfiguration ChannelConfiguration
        {
            get
            {
                return BmsChannelConfiguration;
            }
        }

        /// <summary>
        /// Both models return 55 V. A _battery value outside the enum makes this and the other
        /// switch-based limits throw ArgumentOutOfRangeException.
        /// </summary>
        public double MaximumVoltage
        {
            get
            {
                switch (_battery)
                {
                    case Battery.Galmetra_BxC_906_061:
                        return 55.0;
                    case Battery.Galmetra_A1C_906_006:
                        return 55.0;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        public double MaximumCurrent
        {
            get
            {
                switch (_battery)
                {
                    case Battery.Galmetra_BxC_906_061:
                    case Battery.Galmetra_A1C_906_006:
                        return 20.0;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        public double MaximumTemperature
        {
            get
            {
                return 100.0; // both batteries are same for Temperature
            }
        }

        public double MaximumCapacity
        {
            get
            {
                switch (_battery)
                {
                    case Battery.Galmetra_BxC_906_061:
                    case Battery.Galmetra_A1C_906_006:
                        return 30.0;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        // Actually Read
        protected override bool _ReadBMS(SaveBMSData callback)
        {
            // A null callback is rejected before any transport is created.
            if (callback == null)
                return false;
            return StartBMSReadout(new ReadBmsDataCallback
            {
                Callback = callback,
            });
        }

        /// <summary>
        /// Resets the collected results, stores the callback, builds a new converter and transport,
        /// picks the reader for _battery, and issues the first object request. Returns false if any
        /// of this cannot start.
        /// </summary>
        private bool StartBMSReadout(ReadModeCallback callback)
        {
            _state = TransactionState.ReadingRegisters;
            // A fresh dictionary keeps objects from an earlier or failed readout (where _result
            // may have been set to null) out of this one.
            _result = new Dictionary<uint, byte[]>();
            _callback.Set(callback);
            
            // The converter is created anew for every readout using whatever cable unlocker _Reset
            // last took from the battery slot.
            _ConDev = new CanConverterDevice(Channel,_cable);
            _TrProtocol = new CanTp(_ConDev);

            CanTp_MessageType targetAddressingmode;
            UInt16 ObjectIdentifier;
            byte localMsgObjectHandle;
            switch (_battery)
            {
                case Battery.Galmetra_BxC_906_061:
                    _readBatteryType = new Galmetra_BxC_906_061_BatteryRead();
                    break;
                case Battery.Galmetra_A1C_906_006:
                    _readBatteryType = new Galmetra_A1C_906_006_BatteryRead();
                    break;
                default:
                    return false;
            }

            // The reader supplies addressing mode, object identifier and message-object handle for
            // its first object; false means it has nothing to read.
            if (!_readBatteryType.GetNextReadAction(out targetAddressingmode, out ObjectIdentifier, out localMsgObjectHandle))
                return false;

            //Start the request.
            return _TrProtocol.StartReadObject(targetAddressingmode, ObjectIdentifier, localMsgObjectHandle, datacallback);
        }

        /// <summary>
        /// Runs once per completed object request. Each success either finishes the readout or
        /// chains the next request with this same method as its continuation.
        /// </summary>
        private void datacallback(IBMSResponse resp, bool bError, UInt16 ObjectID, byte[] data)
        {
            if (bError)
            {
                // A failed request ends the readout and delivers a null register set to the
                // waiting callback.
                StoreBMSMeasurement(resp, null);
                return; //stop processing as request wasn't complete
            }
            try
            {
                switch (_state)
                {
                    case TransactionState.ReadingRegisters:
                        _result.Add(ObjectID, data);
                        // Only when the reader reports completion are all collected objects parsed
                        // together into one register set for the current model.
                        if (_readBatteryType.HasAllDataBeenRead())
                        {
                            _state = TransactionState.Ready;
                            StoreBMSMeasurement(resp, RegisterSets.GalmetraRegisterSet.ParseRegisterSet(this, _battery, _result));
                        }
                        else
                        {
                            CanTp_MessageType targetAddressingmode;
                            UInt16 nextObjectIdentifier;
                            byte nextlocalMsgObjectHandle;
                            // Short-circuit order matters: StartReadObject is only called when the
                            // reader returned another action. Either failure ends the readout with
                            // a null result.
                            if (!_readBatteryType.GetNextReadAction(out targetAddressingmode, out nextObjectIdentifier, out nextlocalMsgObjectHandle)
                                || !_TrProtocol.StartReadObject(targetAddressingmode, nextObjectIdentifier, nextlocalMsgObjectHandle, datacallback))
                            {
                                _state = TransactionState.Ready;
                                StoreBMSMeasurement(resp, null);
                            }
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception from storing or parsing, such as a duplicate object ID, ends the
                // readout with a null result.
                _state = TransactionState.Ready;
                StoreBMSMeasurement(resp, null);
                _result = null;
            }
        }

        private void StoreBMSMeasurement(IBMSResponse resp, RegisterSets.GalmetraRegisterSet regset)
        {
            // If no callback is pending, for example after _Reset, nothing is called.
            _callback.Reset()?.DoCallback(resp, regset);
        }

        /// <summary>
        /// Deserializes a stored register set and lets it add its values according to the current
        /// settings and display mode. If deserialization fails, the returned dictionary is empty.
        /// </summary>
        public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            var res = new ValueNameDictionary();
            RegisterSets.GalmetraRegisterSet mrs;
            if (serializedData.Deserialize(out mrs))
                mrs.AddResultDataToDictionary(ref res, _settings, displayMode);
            return res;
        }


        public DataSource DataSource => DataSource.BMS;

        public override string GetSettingsXML()
        {
            return _settings.GetXML();
        }

        public override bool ParseSettingsXML(string settings)
        {
            // Settings that fail to parse leave the current settings in place and report false.
            var settingsTemp = Galmetra_Settings.ParseXML(settings);
            if (settingsTemp == null)
                return false;
            _settings = settingsTemp;
            return true;
        }

        /// <summary>
        /// Takes the cable unlocker from the battery slot for later readouts, clears the read mode
        /// and drops any pending callback so a late response delivers nothing. Returns false.
        /// </summary>
        protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
        {
            _cable = BatterySlot.CableUnlocker;
            _readmode = ReadMode.None;
            _callback.Reset();
            return false;
        }

        public override void UsingChipMode(string chip)
        {
            // An unknown chip name falls back to the first model. For example,
            // "Galmetra_A1C_906_006" selects that model, while "XYZ" selects Galmetra_BxC_906_061.
            if (!Enum.TryParse(chip, out _battery))
                _battery = Battery.Galmetra_BxC_906_061;
        }

        /// <summary>
        /// Battery identification uses the same readout chain; only the callback wrapper differs.
        /// </summary>
        protected override bool _ReadBMS_BatIdRegs(SaveBMSIdentificationData callback)
        {
            var cb = new ReadBmsBatIdCallback
            {
                Callback = callback,
            };

            _readmode = ReadMode.BatteryIdentification;
            return StartBMSReadout(cb);
        }

        public override ISettingsUI SettingsUI => new SettingsUI(Resource.nodeName, _settings);

        public override int TrackingReadoutInterval => 10000; // in milliseconds (every 10s)

        public override BMSModeRegister CommunicationMode => (BMSModeRegister)0x45;

        public override bool RequiresCableAdapter => true;

        public override bool SupportsUpdate => true;


        //
        // Battery Firmware Update
        //
        public override bool GetVersionInformation(BootloadDevice device, Action<object, IFirmwareInformation, ResultInformation> versionInfo)
        {
            // Each firmware entry point checks the device against SupportedBootloaderDevices with
            // Validated, then delegates to the shared bootloader on the base channel.
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.GetVersionInformation(this.Channel.BaseChannel, versionInfo);
        }

        public override bool Update(BootloadDevice device, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout)
        {
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.Update(this.Channel.BaseChannel, progressMonitor, callback, startWaitTimeout);
        }

        public override bool Update(BootloadDevice device, string firmwareFile, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout)
        {
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.Update(this.Channel.BaseChannel, firmwareFile, progressMonitor, callback, startWaitTimeout);
        }

        public override bool Download(BootloadDevice device, string fileLocation, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout)
        {
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.Download(this.Channel.BaseChannel, fileLocation, progressMonitor, callback, startWaitTimeout);
        }

        public string[] AvailableFirmwareFiles => _bootloader.AvailableFirmwareFiles;

        public System.Windows.Forms.Form GetUpdateForm(BootloadDevice device)
        {
            device.Validated(SupportedBootloaderDevices);
            return _bootloader.GetUpdateForm(BatterySlot, device);
        }

        /// <summary>
        /// A new array is built on each access; BMS is the only device listed.
        /// </summary>
        public BootloadDevice[] SupportedBootloaderDevices => new[]
        {
            BootloadDevice.BMS,
        };

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// The explicit interface implementation forwards to the base class implementation.
        /// </summary>
        bool IDynamicDataProvider.GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            return base.GetDynamicData(fromInterface, callback);
        }
    }
}
