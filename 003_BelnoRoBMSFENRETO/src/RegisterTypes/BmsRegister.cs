using System;
using System.Linq;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.RegisterTypes
{
    /// <summary>
    /// Base for every FENRETO register: holds the address, the read modes it belongs to, the raw
    /// bytes and one pending callback, and reads or writes through the parent device until the
    /// answer is accepted or FENRETO.MaximumRetryCount attempts are used up.
    /// </summary>
    [Serializable]
    public abstract class BmsRegister : ISbsRegister
    {
        private const string DefaultString = "--- not collected ---";

        private readonly IParentDevice _dev;
        private readonly Registers _register;
        private readonly AtomicAction<object, ISBSResponse> _callback = new AtomicAction<object, ISBSResponse>();
        private int _retryCount;

        protected BmsRegister(IParentDevice dev, Registers reg, ReadMode mode, string name)
        {
            _dev = dev;
            _register = reg;
            ReadMode = mode;
            Name = name;
        }

        public string Name { get; }
        public byte Register => (byte)_register;
        /// <summary>
        /// The read and display modes this register belongs to: it is read, and shown, in a mode
        /// whose bits it all carries.
        /// </summary>
        public ReadMode ReadMode { get; }
        public abstract byte Length { get; }
        public byte[] RawReadValue { get; private set; }
        public byte[] RawWriteValue { get; private set; }

        /// <summary>
        /// Reads the register when it belongs to the mode; false when it does not or the read could
        /// not start, so the walker goes on with the next register.
        /// </summary>
        public bool Read(ReadMode mode, Action<object, ISBSResponse> callback) => (ReadMode & mode) == mode && Read(callback);

        public bool Read(Action<object, ISBSResponse> callback)
        {
            // Only one callback is held at a time, so a new request replaces one still pending.
            _callback.Set(callback ?? throw new ArgumentNullException(nameof(callback)));
            _retryCount = FENRETO.MaximumRetryCount;
            return Poll(null);
        }

        public bool Write(byte[] value, Action<object, ISBSResponse> callback)
        {
            RawWriteValue = value ?? throw new ArgumentNullException(nameof(value));
            _callback.Set(callback ?? throw new ArgumentNullException(nameof(callback)));
            _retryCount = FENRETO.MaximumRetryCount;
            return Write(null);
        }

        /// <summary>
        /// The raw bytes as hex, e.g. "3412"; throws for a register that was never read, which the
        /// Exporter leaves out.
        /// </summary>
        public virtual string Serialize() => RawReadValue.ToAsciiArray("", "X2");

        public virtual void Deserialize(string value)
        {
            var raw = Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(i * 2, 2), 16)).ToArray();
            if (TryParse(raw))
            {
                RawReadValue = raw;
            }
        }

        public virtual void MakeReadable(out string name, out string value)
        {
            name = Name;
            value = PrintableValue;
        }

        /// <summary>
        /// Any exception from ToString, such as a value never read, is shown as the placeholder.
        /// </summary>
        public string PrintableValue
        {
            get
            {
                try { return RawReadValue == null ? DefaultString : ToString(); }
                catch (Exception) { return DefaultString; }
            }
        }

        protected abstract bool TryParse(byte[] data);

        private bool ReportBack(ISBSResponse result)
        {
            _callback.InvokeAndClear(this, result);
            return result?.Success ?? false;
        }

        /// <summary>
        /// While attempts remain this sends a new read; once they are used up, the last rejected
        /// response goes to the caller.
        /// </summary>
        private bool Poll(ISBSResponse response)
        {
            try { return _retryCount-- > 0 ? _dev.Read(this, ReceivedBytes) : ReportBack(response); }
            catch (Exception) { return false; }
        }

        private void ReceivedBytes(object sender, ISBSResponse response)
        {
            // Answers for other registers share the channel and are skipped; a failure counts
            // whatever register it names, as the plugin hands one out for a timed-out log read.
            if (response?.Success == true && response.Register != Register) return;
            try
            {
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

        private void WroteBytes(object sender, ISBSResponse response)
        {
            if (response?.Success == true && response.Register != Register) return;
            if (response != null && response.Success && _dev.Validate(response)) ReportBack(response);
            else Write(response);
        }
    }

    [Serializable]
    public abstract class BmsRegister<T> : BmsRegister
    {
        protected BmsRegister(IParentDevice dev, Registers reg, ReadMode mode, string name) : base(dev, reg, mode, name) { }

        public T Value { get; private set; }

        /// <summary>
        /// Lets a register stand in for its value.
        /// </summary>
        public static implicit operator T(BmsRegister<T> reg) => reg.Value;

        public bool Write(T value, Action<object, ISBSResponse> callback) => Write(Compose(value), callback);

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
