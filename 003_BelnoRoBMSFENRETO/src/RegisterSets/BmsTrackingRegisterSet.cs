using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.RegisterSets
{
    /// <summary>
    /// The tracking registers with the charge control, which the plugin turns off while charging.
    /// </summary>
    [System.Serializable]
    public class BmsTrackingRegisterSet : ShortTrackingRegisterSet
    {
        public ChargeControlRegister ChargeControl;

        public BmsTrackingRegisterSet(FENRETO bms) : base(bms)
        {
            ChargeControl = new ChargeControlRegister(bms, ReadMode.Tracking, "Charge control");
        }
    }
}
