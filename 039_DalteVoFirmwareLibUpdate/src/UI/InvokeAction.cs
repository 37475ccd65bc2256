/*
 * Two invocation modes. Automatically is 0, so it is the enum's default value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibUpdate.Providers;

namespace DalteVo.Firmware.LibUpdate.UI
{
    public enum InvokeAction
    {
        Automatically = 0,
        Force = 1
    }
}
