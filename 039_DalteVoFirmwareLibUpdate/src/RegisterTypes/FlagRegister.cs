/*
 * A 16-bit register that shows its value as hexadecimal text.
 */
using DalteVo.Firmware.LibUpdate.RegisterSets;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    [System.Serializable]
    internal class FlagRegister:UInt16Register
    {
        #region ctor
        public FlagRegister(IParentDevice dev, Registers reg):base(dev, reg) { }
        #endregion

        #region public
        public override string ToString()
        {
            // X4 pads to four uppercase hex digits, so a value of 10 prints as 0x000A.
            return string.Format("0x{0:X4}", Value);
        }
        #endregion
    }
}
