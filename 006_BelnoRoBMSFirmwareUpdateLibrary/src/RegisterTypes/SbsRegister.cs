using System;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes
{
    /// <summary>
    /// Base for every bootloader register: holds the address, raw bytes and one pending callback,
    /// and reads or writes through the parent device until it is accepted or the retries run out.
    /// </summary>
    [Serializable]
    abstract class SbsRegister : ISbsRegister
    {
        private const string DefaultString = "--- not collected ---";
        /// <summary>
        /// Attempts per Read or Write call; with 1, a rejected response is reported back after the
        /// first try with no second attempt.
        /// </summary>
        private const int RetryCount = 1;

        private readonly IParentDevice _dev;
        private readonly Registers _register;
        private readonly AtomicAction<object, ISBSResponse> _callback = new AtomicAction<object, ISBSResponse>();
        private int _retryCount;

        protected SbsRegister(IParentDevice dev, Registers reg)
        {
            _dev = dev;
            _register = reg;
        }

        public string Name => _register.ToString();
        public byte Register => (byte)_register;
        public abstract byte Length { get; }
        public byte[] RawReadValue { get; private set; }
        public byte[] RawWriteValue { get; private set; }

        public bool Read(Action<object, ISBSResponse> callback)
        {
            // Only one callback is held at a time, so a new request replaces one still pending.
            _callback.Set(callback ?? throw new ArgumentNullException(nameof(callback)));
            _retryCount = RetryCount;
            return Poll(null);
        }

        public bool Write(byte[] value, Action<object, ISBSResponse> callback)
        {
            RawWriteValue = value ?? throw new ArgumentNullException(nameof(value));
            _callback.Set(callback ?? throw new ArgumentNullException(nameof(callback)));
            _retryCount = RetryCount;
            return Write(null);
        }

        public void MakeReadable(out string name, out string value)
        {
            name = Name;
            value = PrintableValue;
        }

        /// <summary>
        /// Any exception from ToString, such as an unset Value, is shown as the placeholder text.
        /// </summary>
        public string PrintableValue
        {
            get
            {
                try { return ToString(); }
                catch (Exception) { return DefaultString; }
            }
        }

        protected abstract bool TryParse(byte[] data);

        /// <summary>
        /// Clears the stored callback before the result is passed on, so each request reports back
        /// at most once.
        /// </summary>
        private bool ReportBack(ISBSResponse result)
        {
            _callback.InvokeAndClear(this, result);
            return result?.Success ?? false;
        }

        /// <summary>
        /// While attempts remain this sends a new read; once they are used up, the last rejected
        /// response goes to the caller. A read that fails to start returns false without a callback.
        /// </summary>
        private bool Poll(ISBSResponse response)
        {
            try { return _retryCount-- > 0 ? _dev.Read(this, ReceivedBytes) : ReportBack(response); }
            catch (Exception) { return false; }
        }

        private void ReceivedBytes(object sender, ISBSResponse response)
        {
            // Responses for other registers share the channel and are skipped.
            if (response != null && response.Register != Register) return;
            try
            {
                // The response must be successful, validated by the device and parseable.
                if (response != null && response.Success && _dev.Validate(response) && TryParse(response.Data))
                {
                    RawReadValue = response.Data;
                    ReportBack(response);
                    return;
                }
            }
            catch (Exception)
            {
                // counts as one failed attempt
            }
            Poll(response);
        }

        private bool Write(ISBSResponse response)
        {
            try { return _retryCount-- > 0 ? _dev.Write(this, WroteBytes) : ReportBack(response); }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// A write is reported on validation alone; the caller checks Success.
        /// </summary>
        private void WroteBytes(object sender, ISBSResponse response)
        {
            if (response != null && response.Register != Register) return;
            if (response != null && _dev.Validate(response)) ReportBack(response);
            else Write(response);
        }
    }

    [Serializable]
    abstract class SbsRegister<T> : SbsRegister
    {
        protected SbsRegister(IParentDevice dev, Registers reg) : base(dev, reg) { }

        public T Value { get; private set; }

        public bool WriteRegister(T value, Action<object, ISBSResponse> callback) => Write(Compose(value), callback);

        /// <summary>
        /// Value is replaced only when parsing succeeds; on failure the previous value is kept.
        /// </summary>
        protected override bool TryParse(byte[] data)
        {
            try
            {
                Value = Parse(data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected abstract T Parse(byte[] data);
        protected abstract byte[] Compose(T value);
    }
}
