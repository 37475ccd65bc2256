/*
 * Names two chip kinds, SmartBat and BQ2060; the first has the underlying value 0 and the second
 * 1.
 */
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.BMS.SmartBat.Callbacks;

namespace BelnoRo.BMS.SmartBat
{
    public enum EBMSChip
    {
        SmartBat,
        BQ2060,
    }
}
