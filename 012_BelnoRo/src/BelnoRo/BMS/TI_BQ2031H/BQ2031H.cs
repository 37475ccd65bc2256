/*
 * Reads a fixed list of single-byte registers from a battery chip over an HDQ channel, one
 * asynchronous read at a time, and hands the combined bytes to a stored callback. _ReadBMS resets
 * the cursor, retry budget and buffer, stores the callback and issues the first read. Each reply
 * in BMSResultReceived either retries a failed read or stores the byte at its register's offset
 * and requests the next register. After the last register the buffer is parsed and serialized for
 * the callback, while failures report null data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;
using static BelnoRo.Core.Utils;

namespace BelnoRo.BMS.TI_BQ2031H
{
    public class BQ2031H : BMSPlugin
    {

        /// <summary>
        /// Budget per register, restored after every success: with 20, a register gets its first
        /// try plus 20 retries, and the 21st failed reply ends the readout.
        /// </summary>
        private const int MaximumRetries = 20;
        private int _tries;
        private int _index;
        private BQ2031H_Settings _settings = new BQ2031H_Settings();
        private List<byte> _result = new List<byte>();

        internal static readonly BMSChannelConfiguration ChannelConfig = new BMSChannelConfiguration()
        {
            Address = 0b0000_0000,
            Mode = BMSModeRegister.HDQ
        };
        /// <summary>
        /// Read in this order, and each reply is placed at the buffer index equal to its address.
        /// After 0x01 the buffer is [0, b1], and 0x03 pads index 2 with zero and lands at index 3.
        /// </summary>
        private static readonly byte[] Registers = { 0x01, 0x03, 0x04, 0x05, 0x06, 0x17 };

        private readonly BelnoRo.Core.Atomics.AtomicObject<SaveBMSData> _callback = new BelnoRo.Core.Atomics.AtomicObject<SaveBMSData>();

        public BQ2031H() : base("TI BQ2031H BMS Support", GetAssemblyGuid(),
            "Support interface to the BQ2031H",
            "Contoso Ltd", GetAssemblyVersion(), new String[] { "BQ2031H", "BQ2013H" })
        {
        }

        public override string GetSettingsXML()
        {
            return _settings.GetXML();
        }

        public override Boolean ParseSettingsXML(string settings)
        {
            var ns = BQ2031H_Settings.ParseXML(settings);
            if (ns == null) return false;
            _settings = ns;
            return true;
        }

        protected override bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
        {
            // Rewinds the cursor and drops the stored callback, so the current readout reports
            // nothing through it.
            _index = 0;
            _callback.Reset();
            return (false);
        }

        public override BMSChannelConfiguration ChannelConfiguration
        {
            get { return (ChannelConfig); }
        }

        public override void UsingChipMode(string chip) { }

        protected override bool _ReadBMS(SaveBMSData callback)
        {
            _index = 0;
            _tries = MaximumRetries;
            _result = new List<byte>();

            _callback.Set(callback);
            return (ReadRegister());
        }

        private bool ReadRegister() {
            return Channel.BMSRead(ChannelConfiguration, Registers[_index], 1, BMSResultReceived);
        }

        /// <summary>
        /// Appends zeros until Count equals idx, so the next added byte sits at offset idx.
        /// </summary>
        private static void PadListTo(ICollection<byte> lst, Int32 idx) {
            while (lst.Count != idx) lst.Add(0);
        }

        private void BMSResultReceived(object sender, IBMSResponse response)
        {
            if (!response.Success)
            {
                // The retry counts only if the read is issued too. A budget below zero, or a
                // refused read, falls through to a null report.
                Boolean retried = (--_tries >= 0);
                if (retried) retried &= ReadRegister();
                if (retried) return;

                Channel.LogWarning(Source.BMSPlugin, $"BQ2031 readout failed: {response}");
                StoreBMSMeasurement(response, null);
            } else {
                _tries = MaximumRetries;
                try
                {
                    // Advances the cursor before the next request, so ReadRegister asks for the
                    // following address.
                    int address = Registers[_index++];
                    PadListTo(_result, address);

                    _result.AddRange(response.Data);

                    // Once all six registers are in, the zero-padded buffer is parsed as one
                    // register set.
                    if (_index >= Registers.Length)
                    {
                        StoreBMSMeasurement(response, BQ2013HRegisterSet.ParseRegisterSet(_result.ToArray()));
                    }
                    else if (!ReadRegister()) StoreBMSMeasurement(response, null);
                }
                catch (Exception)
                {
                    // On any parsing or buffer error, the cursor is rewound, null is reported and
                    // the buffer dropped.
                    _index = 0;
                    StoreBMSMeasurement(response, null);
                    _result = null;
                }
            }
        }

        private void StoreBMSMeasurement(IBMSResponse resp, BQ2013HRegisterSet regset) {
            // Calls the callback taken out of the holder by Reset, if there is one, passing null
            // data when regset is null.
            _callback.Reset()?.Invoke(SettingsGUID, resp, regset?.Serialize());
        }

        public override Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode)
        {
            var rd = new Dictionary<string, ValidatableValue>();
            // Data that doesn't deserialize yields an empty dictionary.
            if (serializedData.Deserialize(out BQ2013HRegisterSet o)) o.AddResultDataToDictionary(ref rd, _settings, displayMode);
            return rd;
        }

        public override Core.UISupport.ISettingsUI SettingsUI => new SettingsUI(Resource.nodeName, _settings);
        public override Int32 TrackingReadoutInterval => 10000;
        public override BMSModeRegister CommunicationMode => ChannelConfiguration.Mode;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing) {}
    }
}
