/*
 * Plugin that reads a serial BMS through the host channel. A plain or tracking read stores a
 * wrapped callback, sends a fixed request frame, and the response handler parses the reply into a
 * register set, retrying on failure before it hands the result (or null) to the stored callback.
 * Dynamic-data requests go through the tracking path and turn tracking data into an array for a
 * one-shot callback. Settings are kept in an object that is serialized to and from XML and applied
 * when stored readouts become display values. _state, _tries and the pending callback are shared
 * by every readout, so starting a new readout overwrites an outstanding one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using BelnoRo.Core.Logging;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;

namespace BelnoRo.BMS.PrilaLix
{
	public class PrilaLix : BMSPlugin, IDynamicDataProvider
	{
		/// <summary>
		/// Returned by ChannelConfiguration and passed on every BMSWriteRead call.
		/// </summary>
		internal readonly static BMSChannelConfiguration ChannelConfig = new BMSChannelConfiguration()
		{
			Address = 0x00,
			Mode = BMSModeRegister.Serial,

			Baudrate = 57600,
			StopBits = 1,
			Timeout5MS = 20,
			InternalNackRetryCount = 3,
		};

		#region Transaction management
		/// <summary>
		/// The response handler acts only while this is SendData; in any other state a response is
		/// ignored.
		/// </summary>
		private TransactionState _state = TransactionState.Ready;
		/// <summary>
		/// With five, the decrement-then-test in the handler allows one first attempt plus five
		/// retries. The sixth failure takes _tries to -1 and ends the readout.
		/// </summary>
		private const int MaximumTries = 5;
		private int _tries;

		private Battery _battery;
		/// <summary>
		/// Holds the wrapped read callback until StoreBMSMeasurement or _Reset clears it.
		/// </summary>
		private readonly AtomicObject<ReadModeCallback> _callback = new AtomicObject<ReadModeCallback>();
		private readonly AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]> _dynamicDataCallback = new AtomicAction<IDynamicDataProvider, IBMSResponse, IDynamicData[]>();
		#endregion

		private readonly Dictionary<DynamicIdentifier, DynamicDataDescription> _dynamicDataDescriptions = new Dictionary<DynamicIdentifier, DynamicDataDescription>();

		private PrilaLix_Settings _settings = new PrilaLix_Settings();

		public PrilaLix()
			 : base(
					"Protanium_PrilaLix BMS Support",
					Utils.GetAssemblyGuid(),
					"Support interface to the Protanium_PrilaLix BMS",
					"Sample Vendor",
					Utils.GetAssemblyVersion(),
					Enum.GetNames(typeof(Battery))
			)
		{
			// Built once here, so DataDescription returns the same four entries for the plugin's
			// lifetime.
			DebugLogging = false;
			CreateDynamicDataDescription();
		}

		public override BMSChannelConfiguration ChannelConfiguration => ChannelConfig;

		public double MaximumVoltage
		{
			get
			{
				// Any battery value other than Protanium_PrilaLix throws. This is the same in
				// MaximumCurrent and MaximumCapacity.
				switch (_battery)
				{
					case Battery.Protanium_PrilaLix: return 48;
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
					case Battery.Protanium_PrilaLix: return 20;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		public double MaximumTemperature => 100;

		public double MaximumCapacity
		{
			get
			{
				switch (_battery)
				{
					case Battery.Protanium_PrilaLix: return 30;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		public override bool RequiresChargeOnBmsRead => true;

		protected override bool _ReadBMS(SaveBMSData callback)
		{
			return StartBMSReadout(new ReadBmsDataCallback() { Callback = callback });
		}

		/// <summary>
		/// Shared by plain and tracking reads. The callback is stored and the try counter is reset
		/// before sending, because the response can arrive on the channel's callback.
		/// </summary>
		private bool StartBMSReadout(ReadModeCallback callback)
		{
			_state = TransactionState.SendData;
			_callback.Set(callback);
			_tries = MaximumTries;
			return ReadRegisters();
		}

		private bool ReadRegisters()
		{
			var value = new byte[] { 0x55, 0xAA, 0x06, 0x0A, 0x00, 0x00, 0x00, 0x21, 0x31 };
			// The same request is resent on every retry. A false return means the request did not
			// start, and the callers treat it as a final failure.
			return Channel.BMSWriteRead(ChannelConfiguration, 1, value, 29, BMSResultWrReceived);
		}

		private void BMSResultWrReceived(object sender, IBMSResponse response)
		{
			try
			{
				switch (_state)
				{
					case TransactionState.SendData:
						if (!response.Success)
						{
							// One counter covers both failed responses and replies that fail to
							// parse. A mix of the two therefore shares the same retry budget.
							if (--_tries >= 0)
							{
								// If the resend cannot start, the readout ends at once with a null
								// register set instead of waiting for a response that will not
								// come.
								if (!ReadRegisters())
								{
									StoreBMSMeasurement(response, null);
								}
							}
							else
							{
								StoreBMSMeasurement(response, null);
							}
						}
						else
						{
							try
							{
								// A parse exception is handled below the same way as a failed
								// response. The only difference is that it is logged when retries
								// are used up or cannot start.
								var regset = PrilaLixRegisterSet.ParseRegisterSet(this, response.Data);
								_state = TransactionState.Ready;
								StoreBMSMeasurement(response, regset);
							}
							catch (Exception exception)
							{
								if (--_tries >= 0)
								{
									if (!ReadRegisters())
									{
										Channel.LogWarning(Source.BMSCommunication, $"PrilaLix readout failed: {exception.Message} ({response})");
										StoreBMSMeasurement(response, null);
									}
								}
								else
								{
									Channel.LogWarning(Source.BMSCommunication, $"PrilaLix readout failed: {exception.Message} ({response})");
									StoreBMSMeasurement(response, null);
								}
							}
						}
						break;
				}
			}
			catch (Exception)
			{
				_state = TransactionState.Ready;
				StoreBMSMeasurement(response, null);
			}
		}

		private void StoreBMSMeasurement(IBMSResponse resp, PrilaLixRegisterSet regset)
		{
			// Reset's result is null-checked, so when no callback is pending, nothing is
			// delivered.
			_callback.Reset()?.DoCallback(this, resp, regset);
		}

		public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
		{
			var rv = new Dictionary<string, ValidatableValue>();
			// A string that does not deserialize yields an empty dictionary, not an exception.
			if (serializedData.Deserialize(out PrilaLixRegisterSet regset))
			{
				regset.AddResultDataToDictionary(ref rv, _settings, displayMode);
			}

			return rv;
		}

		public IDynamicDataDescription[] DataDescription => _dynamicDataDescriptions.Values.ToArray();

		public DataSource DataSource => DataSource.BMS;

		private enum TransactionState
		{
			Ready,
			SendData,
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
			var description = new DynamicDataDescription(type, yName) { ID = (int)identifier, XMustBeSetByApplication = true };

			_dynamicDataDescriptions.Add(identifier, description);
		}

		public enum DynamicIdentifier
		{
			Voltage,
			Current,
			Temperature,
			Remaining
		}

		bool IDynamicDataProvider.GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
			=> base.GetDynamicData(fromInterface, callback);

		protected override bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
		{
			_dynamicDataCallback.Set(callback);

			// Dynamic data reuses the tracking readout. The stored action is invoked once from the
			// tracking callback.
			return _ReadBMS_TrackingRegs(CallbackDynamicBMSTrackingData);
		}

		private void CallbackDynamicBMSTrackingData(string pluginGuid, IBMSResponse resp, BMSTrackingData pluginData)
		{
			// The tracking data is forwarded first, then converted for the dynamic-data caller.
			DoBmsTrackingDataReceived(Utils.GetAssemblyGuid(), resp, pluginData);

			if (_dynamicDataCallback == null)
				return;

			if (pluginData != null)
			{
				// The data is copied to an array before Release is called on pluginData.
				_dynamicDataCallback.InvokeAndClear(this, resp, pluginData.Data.ToArray());
				pluginData.Release();
				return;
			}

			// A failed readout still fires the dynamic callback, with an empty array.
			_dynamicDataCallback.InvokeAndClear(this, resp, new IDynamicData[0]);
		}

		protected override bool _ReadBMS_TrackingRegs(SaveBMSTrackingData callback)
		{
			var trackingCallback = new ReadBmsTrackingCallback
			{
				Callback = callback
			};

			return StartBMSReadout(trackingCallback);
		}

		public override string GetSettingsXML()
		{
			return _settings.GetXML();
		}

		public override bool ParseSettingsXML(string settings)
		{
			var parsed = PrilaLix_Settings.ParseXML(settings);

			// A null parse result leaves the current settings unchanged and reports false.
			if (parsed == null)
				return false;

			_settings = parsed;

			return true;
		}

		protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
		{
			// Drops the pending callback, so a late response for the aborted readout reaches no
			// caller.
			_callback.Reset();
			return false;
		}

		public override void UsingChipMode(string chip)
		{
			// Unknown chip names fall back to the only battery type, so the Maximum properties do
			// not throw.
			if (!Enum.TryParse(chip, out _battery))
			{
				_battery = Battery.Protanium_PrilaLix;
			}
		}

		public override ISettingsUI SettingsUI => new SettingsUI(Resource.nodeName, _settings);

		/// <summary>
		/// Passed to the host as the tracking readout interval.
		/// </summary>
		public override int TrackingReadoutInterval => 10000;

		public override BMSModeRegister CommunicationMode => BMSModeRegister.Serial;

		public enum Battery
		{
			Protanium_PrilaLix,
		}

		#region IDisposable Support
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
