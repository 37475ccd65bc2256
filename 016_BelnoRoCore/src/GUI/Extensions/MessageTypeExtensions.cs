using System.Drawing;
using System.Windows.Forms;
using BelnoRo.Core.Measurements;

namespace BelnoRo.Core.GUI.Extensions
{
    /// <summary>
    /// How a message level is shown: icon of a message box, colours of a log line, and its name.
    /// </summary>
    public static class MessageTypeExtensions
    {
        public static MessageBoxIcon GetIcon(this MessageType type)
        {
            if (type >= MessageType.Error) return MessageBoxIcon.Error;
            return type >= MessageType.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
        }

        public static Color GetBackColor(this MessageType type)
        {
            if (type >= MessageType.Error) return Color.Red;
            return type >= MessageType.Warning ? Color.Orange : SystemColors.Window;
        }

        public static Color GetForeColor(this MessageType type)
        {
            if (type >= MessageType.Error) return Color.White;
            return type == MessageType.Debug ? SystemColors.GrayText : SystemColors.WindowText;
        }

        public static string ToReadableString(this MessageType type)
        {
            return type == MessageType.PrintableInfo ? MessageType.Info.ToString() : type.ToString();
        }
    }
}
