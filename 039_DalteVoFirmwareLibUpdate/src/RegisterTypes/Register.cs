using DalteVo.Firmware.LibUpdate.Atomics;
using DalteVo.Firmware.LibUpdate.RegisterSets;
using System;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    /// <summary>
    /// Base for every device register: holds the address, raw bytes and one pending callback, and
    /// retries a read or write until it is accepted or the retries run out.
    /// </summary>
    [Serializable]
    abstract class Register : IRegister
    {
        #region Declared Variables
        private const string DefaultString = "--- not collected ---";
        const string TagWriteSuccessfull = "FWULWrite";
        const string TagWriteFailed = "FWULFailedWrite";
        const string TagReadSuccessfull = "FWULRead";
        const string TagReadFailed = "FWULFailedRead";
        /// <summary>
        /// Attempts per Read or Write call; with 1, a rejected response is reported back after the
        /// first try with no second attempt.
        /// </summary>
        private const int RetryCount = 1;
        #endregion

        private readonly IParentDevice _dev;
        private readonly Registers _register;
        private readonly AtomicAction<object, ICommunicationResponse> _callback = new AtomicAction<object, ICommunicationResponse>();
        private int _retryCount;

        #region Implemented IRegister
        public abstract ushort Length { get; }
        protected Register(IParentDevice dev, Registers reg, string name)
        {
            _dev = dev;
            _register = reg;
            Name = name;
            // The cast throws if the device is not a Bootloader, so every register needs a
            // Bootloader parent.
            Parent = (Bootloader)dev;
        }
        #endregion

        #region Public Methods & Properties
        public string Name { get; }
        public byte RegAddress => _register.GetAddress();
        public byte[] RawReadValue { get; set; }
        public byte[] RawWriteValue { get; set; }
        public Bootloader Parent { get; }

        public bool Read(Action<object, ICommunicationResponse> callback)
        {
            // Only one callback is held at a time, so starting a new request replaces the callback
            // of one still pending.
            _callback.Set(callback ?? throw new ArgumentNullException(nameof(callback)));

            _retryCount = RetryCount;
            return Poll(null);
        }

        public bool Write(byte[] value, Action<object, ICommunicationResponse> callback)
        {
            RawWriteValue = value ?? throw new ArgumentNullException(nameof(value));
            _callback.Set(callback ?? throw new ArgumentNullException(nameof(callback)));

            _retryCount = RetryCount;
            return Write(null);
        }

        public virtual void MakeReadable(out string name, out string value)
        {
            name = Name;
            value = PrintableValue;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Little-endian: bytes {0x34, 0x12} give 0x1234. Needs at least two bytes, otherwise it
        /// throws.
        /// </summary>
        protected ushort MakeUShort(byte[] bytes) => (ushort)((bytes[1] << 8) | bytes[0]);

        protected short MakeShort(byte[] bytes) => (short)((bytes[1] << 8) | bytes[0]);

        protected byte[] FromUShort(ushort value)
        {
            return new[]
            {
                (byte) (value & 0xFF),
                (byte) (value >> 8)
            };
        }

        protected byte[] FromShort(short value)
        {
            return new[]
            {
                (byte) (value & 0xFF),
                (byte) (value >> 8)
            };
        }

        protected abstract bool TryParse(ICommunicationResponse response);

        /// <summary>
        /// Clears the stored callback before the result is passed on, so each request reports back
        /// at most once.
        /// </summary>
        protected bool ReportBack(ICommunicationResponse result)
        {
            _callback.InvokeAndClear(this, result);
            return result.Success;
        }
        #endregion

        /// <summary>
        /// Any exception from ToString, such as an unset Value, is shown as the placeholder text.
        /// </summary>
        public string PrintableValue
        {
            get
            {
                try
                {
                    return ToString();
                }
                catch (Exception)
                {
                    return DefaultString;
                }
            }
        }

        #region Poll/Read Registers
        /// <summary>
        /// While attempts remain this sends a new read; once they are used up, the last rejected
        /// response goes to the caller.
        /// </summary>
        private bool Poll(ICommunicationResponse response)
        {
            try
            {
                // A read that fails to start returns false without invoking the callback.
                return _retryCount-- > 0 
                    ? _dev.Read(this, ReceivedBytes)
                    : ReportBack(response);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ReceivedBytes(object sender, ICommunicationResponse response)
        {
            // Responses for other registers share this handler and are skipped.
            if (response.RegAddress != RegAddress) { return; }

            try
            {
                // The response must be successful, validated by the device and parseable before it
                // is reported; any other outcome counts as one failed attempt.
                if (response.Success && _dev.Validate(response) && TryParse(response) && ReportBack(response)) { return; }
            }
            catch (Exception)
            {
                // ignored
            }

            Poll(response);
        }
        #endregion

        #region Write/Controll Registers
        private bool Write(ICommunicationResponse response)
        {
            try
            {
                return _retryCount-- > 0
                    ? _dev.Write(this, WroteBytes)
                    : ReportBack(response);
            }
            catch (Exception)
            {
                return false;
            }
        }
        private void WroteBytes(object sender, ICommunicationResponse response)
        {
            if (response.RegAddress != RegAddress) { return; }

            try
            {
                // A write is accepted on validation alone; response.Success is not checked here.
                if (_dev.Validate(response))
                {
                    ReportBack(response);
                    return;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            Write(response);
        }
        #endregion
    }

    [Serializable]
    abstract class Register<T> : Register
    {
        protected Register(IParentDevice dev, Registers reg) : base(dev, reg, reg.ToString()) { }
        public T Value { get; set; }
        /// <summary>
        /// Implicit conversion lets the register be used directly where its value is expected.
        /// </summary>
        public static implicit operator T(Register<T> reg) => reg.Value;

        public bool WriteRegister(T value, Action<object, ICommunicationResponse> callback) =>
            Write(Compose(value), callback);

        protected override bool TryParse(ICommunicationResponse response)
        {
            try
            {
                // Value is replaced only when parsing succeeds; on failure the previous value is
                // kept.
                Value = _TryParse(response.Data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        protected abstract T _TryParse(byte[] data);
        protected abstract byte[] Compose(T value);
    }
}
