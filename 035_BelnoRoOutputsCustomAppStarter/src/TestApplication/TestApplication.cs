/*
 * Entry point of the test application. When started with arguments, it shows them one per line in
 * a message box and exits, so launching it as a custom application displays the arguments it
 * received. Without arguments it opens the ApplicationPreferences window. PluginSettings pairs a
 * settings GUID with its UI.
 */
using BelnoRo.Core.UISupport;
using System;

namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    public class PluginSettings
    {
        public PluginSettings(string guid, ISettingsUI ui)
        {
            UI = ui;
            GUID = guid;
        }

        public ISettingsUI UI { get; }
        public string GUID { get; }
    }

    public static class Program
    {
        /// <summary>
        /// Windows Forms windows and message boxes need a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length != 0)
            {
                System.Windows.Forms.MessageBox.Show("Arguments:\r\n    " + string.Join("\r\n    ", args), "Started Application", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }
            System.Windows.Forms.Application.Run(new ApplicationPreferences());
        }
    }
}
