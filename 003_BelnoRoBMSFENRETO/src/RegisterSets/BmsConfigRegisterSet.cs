using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO.RegisterSets
{
    /// <summary>
    /// Read once before the first readout after a reset, in whatever mode that readout uses.
    /// </summary>
    [System.Serializable]
    public class BmsConfigRegisterSet : IRegisterSet
    {
        internal BmsProtocolRegister Protocol;
        internal BatteryModeRegister BatteryMode;

        public BmsConfigRegisterSet(IParentDevice dev)
        {
            Protocol = new BmsProtocolRegister(dev, ReadMode.ReadAlways, "BMS protocol");
            BatteryMode = new BatteryModeRegister(dev, ReadMode.ReadAlways, "Battery mode");
        }

        IRegisterSet[] IRegisterSet.GetRegisterSets => new IRegisterSet[] { this };
    }
}
