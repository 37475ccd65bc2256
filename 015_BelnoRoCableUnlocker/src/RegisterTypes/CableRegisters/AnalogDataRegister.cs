using System;
using System.Runtime.InteropServices;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.RegisterTypes.CableRegisters
{

    [Serializable]
    internal class AnalogDataRegister : ByteArrayRegister
    {
        /// <summary>
        /// Read length follows the native struct layout, so any field change there changes the
        /// request size.
        /// </summary>
        private static readonly byte MarshalSize = (byte)Marshal.SizeOf(typeof(AnalogDataNative));

        #region --- Construction ---

        public AnalogDataRegister(IParentDevice dev): base(dev, Registers.AnalogData)
        {
            AnalogData = new AnalogDataStatus();
        }
        #endregion

        public static implicit operator AnalogDataStatus(AnalogDataRegister reg)
        {
            return reg.AnalogData;
        }

        #region --- Properties ---

        public override byte Length => MarshalSize;
        #endregion

        /// <summary>
        /// A PEC error clears the stored readings; only a partial register match is reported at
        /// once.
        /// </summary>
        protected override bool CommunicationFailed(ISBSResponse response)
        {
            base.CommunicationFailed(response);
            if (response.FailureCode == FailureCode.PecError)
            {
                AnalogData = new AnalogDataStatus();
            }

            if (response.FailureCode == FailureCode.MultipleRegisterPartiallyMatched)
            {
                return true;
            }
            return false;
        }

        protected override byte[] _TryParse(byte[] data)
        {
            byte[] result = base._TryParse(data);

            AnalogDataNative native;
            Utils.ByteArrayToStructure(result, out native);
            AnalogDataStatus analog = new AnalogDataStatus(native);

            // Only a change in the raw counts raises NotifyChanged; the timestamp is ignored by
            // Equals.
            bool hasChanged = !analog.Equals(AnalogData);
            AnalogData = analog;
            if (hasChanged)
            {
                Parent.NotifyChanged(this);
            }

            return result;
        }

        public AnalogDataStatus AnalogData { get; private set; }

        internal void Reset()
        {
            AnalogData = new AnalogDataStatus();
        }
    }
}
