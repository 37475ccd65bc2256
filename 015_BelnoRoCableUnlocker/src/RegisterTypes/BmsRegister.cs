using System;
using System.Linq;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes
{
    /// <summary>
    /// Base class for all BMS registers
    /// </summary>
    [Serializable]
    public abstract class BmsRegister : ISbsRegister, IBmsRegister<ISBSResponse>, IBmsRegisterBase
    {
        /// <summary>
        /// Shown by PrintableValue when ToString throws, for example before any value was read.
        /// </summary>
        private const string DefaultString = "--- not collected ---";

        private const string TagWriteSuccessfull = "CableUnlockWrite";
        private const string TagWriteFailed = "CableUnlockFailedWrite";
        private const string TagReadSuccessfull = "CableUnlockRead";
        private const string TagReadFailed = "CableUnlockFailedRead";

        private readonly string _name;
        private readonly Registers _register;
        /// <summary>
        /// Set to 1 by Read and Write, so each operation makes exactly one device request and then
        /// reports the result.
        /// </summary>
        private int _retryCount;
        private Action<object, ISBSResponse> _callback;

        #region --- Construction ---

        protected BmsRegister(IParentDevice dev, Registers reg, string name)
        {
            Parent = dev;
            _register = reg;
            _name = name;

        }
        #endregion

        #region --- Properties ---

        public abstract byte Length { get; }

        public string Name => _name;

        public byte Register => _register.GetAddress();

        public byte[] RawReadValue { get; private set; }

        public byte[] RawWriteValue { get; private set; }

        #endregion

        public IParentDevice Parent { get; }

        /// <summary>
        /// reads a field from the device in a non blocking fashion. Automatically checks the PEC.
        /// </summary>
        /// <param name="callback">the callback when finished reading.</param>
        public bool Read(Action<object, ISBSResponse> callback)
        {
            // The stored callback is shared by reads and writes, so only one operation per
            // register may be pending.
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            _retryCount = 1;

            return Poll(null);
        }

        private bool Poll(ISBSResponse response)
        {
            // The first call takes the count from 1 to 0 and sends the request; a second call goes
            // below zero and reports the last response.
            if (--_retryCount < 0)
            {
                return ReportBack(response);
            }
            return Parent.Read(this, ReceivedBytes);
        }

        /// <summary>
        /// Clears the callback before invoking it so that a late or duplicate response cannot
        /// report twice.
        /// </summary>
        protected bool ReportBack(ISBSResponse result)
        {
            Action<object, ISBSResponse> cb = _callback;
            _callback = null;
            cb?.Invoke(this, result);
            return result?.Success ?? false;
        }

        private void ReceivedBytes(object sender, ISBSResponse response)
        {
            // Responses for other registers reach this handler too and are ignored.
            if (response.Register != Register)
            {
                return;
            }
            // Exceptions from parsing or from the callback are swallowed; the caller then gets no
            // report.
            try
            {
                if (!ProcessData(response))
                {
                    Poll(response);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Subclasses return true to report a failed or bad-PEC response at once instead of polling
        /// again.
        /// </summary>
        protected virtual bool CommunicationFailed(ISBSResponse response)
        {
            return false;
        }

        private bool ProcessData(ISBSResponse response)
        {
            if (!response.Success)
            {
                return (CommunicationFailed(response)) && ReportBack(response);
            }
            if (!response.ValidPEC)
            {
                return (CommunicationFailed(response)) && ReportBack(response);
            }

            RawReadValue = response.Data;
            // A parse failure goes back to Poll, which reports the response because no retries are
            // left.
            if (!TryParse(response))
            {
                return false;
            }
            return ReportBack(response);
        }

        /// <summary>
        /// Writes the given value for this field.
        /// </summary>
        public bool Write(byte[] value, Action<object, ISBSResponse> callback)
        {
            RawWriteValue = value ?? throw new ArgumentNullException(nameof(value));
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            _retryCount = 1;

            return Write(null);
        }

        protected abstract bool TryParse(IBMSResponse response);

        private bool Write(ISBSResponse response)
        {
            if (--_retryCount < 0)
            {
                return ReportBack(response);
            }
            return Parent.Write(this, WroteBytes);
        }

        private void WroteBytes(object sender, ISBSResponse response)
        {
            if (response.Register != Register)
            {
                return;
            }
            try
            {
                // A response is only accepted with both success and a valid PEC; otherwise Write
                // is called again and reports the failure.
                if (response.Success && response.ValidPEC)
                {
                    ReportBack(response);
                }
                else
                {
                    Write(response);
                }
            }
            catch (Exception)
            {

            }
        }

        public virtual void MakeReadable(out string name, out string value)
        {
            name = _name;
            value = PrintableValue;
        }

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

    }

    [Serializable]
    public abstract class BmsRegister<T> : BmsRegister
    {

        #region --- Construction ---

        protected BmsRegister(IParentDevice dev, Registers reg)
            : base(dev, reg, reg.ToString())
        {

        }
        #endregion

        #region --- Properties ---

        public T Value { get; set; }


        #endregion

        /// <summary>
        /// Lets a register stand in for its value; a null register throws here.
        /// </summary>
        public static implicit operator T(BmsRegister<T> reg)
        {
            return reg.Value;
        }

        /// <summary>
        /// Writes the given value for this field.
        /// </summary>
        public bool Write(T value, Action<object, ISBSResponse> callback)
        {
            return Write(Compose(value), callback);
        }

        /// <summary>
        /// Parsing always uses RawReadValue, which ProcessData sets just before this call.
        /// </summary>
        protected override bool TryParse(IBMSResponse response)
        {
            try
            {
                Value = _TryParse(RawReadValue);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        protected abstract T _TryParse(byte[] data);

        protected abstract byte[] Compose(T value);

    }

    [Serializable]
    public class ByteArrayRegister : BmsRegister<byte[]>
    {
        internal ByteArrayRegister(IParentDevice dev, Registers reg) : base(dev, reg)
        {
        }

        public override byte Length => 32;

        protected override byte[] _TryParse(byte[] data)
        {
            // A two-byte reply keeps only its second byte; every other length is returned
            // unchanged.
            if (data.Length == 2)
            {
                return data.Skip(1).ToArray();
            }
            return data;
        }

        protected override byte[] Compose(byte[] value)
        {
            return value;
        }

        public override string ToString()
        {
            return BitConverter.ToString(Value);
        }

    }
}
