using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace BelnoRo.Tests.UI
{
    /// <summary>
    /// Runs BelnoRo.exe's Main with /DEMO on an STA thread of an application domain of its own (the
    /// device manager starts once per process) and reads its main window through the window's
    /// own controls.
    /// </summary>
    public class ProgramRunner : GuiRunner
    {
        private Thread _thread;
        private string _error;

        public void Start()
        {
            // a first start: no slot state of an earlier run (or of another test's demo slots) to restore
            foreach (var file in Directory.GetFiles(BelnoRo.Logic.Preferences.Settings.SlotDataFolder, "Demo*"))
                File.Delete(file);
            _thread = new Thread(() =>
            {
                try { Program.Main(new[] { "/DEMO" }); }
                catch (Exception e) { _error = e.ToString(); }
            }) { IsBackground = true };
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        /// <summary>
        /// Waits until the device list shows the demo analyzer; returns the rows' texts.
        /// </summary>
        public string[] WaitForDemoDevice(int timeoutMs) => WaitFor(() =>
        {
            var rows = ((ListView)MainForm.Controls.Find("listViewDevices", true).Single()).Items.Cast<ListViewItem>()
                .Select(item => string.Join(" | ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
            return rows.Any(r => r.Contains("Demo")) ? rows : null;
        }, "the demo analyzer in the device list", timeoutMs);

        /// <summary>
        /// The main menu: each top menu's name with the names (or texts) of its entries; a top menu
        /// that is hidden is listed with "(hidden)" after its name.
        /// </summary>
        public Dictionary<string, string[]> Menus() => OnGui(() =>
            ((MenuStrip)MainForm.Controls.Find("menuStrip", true).Single()).Items.Cast<ToolStripItem>().ToDictionary(
                top => top.Name + (top.Available ? "" : " (hidden)"),
                top => ((ToolStripMenuItem)top).DropDownItems.Cast<ToolStripItem>().Select(i => string.IsNullOrEmpty(i.Name) ? i.Text : i.Name).ToArray()));

        /// <summary>
        /// Runs the start's renaming of old ".results" files over a new results subfolder that holds
        /// one beside its renamed twin; returns the subfolder's file names.
        /// </summary>
        public string[] RenameOldResultBesideItsTwin()
        {
            var settings = BelnoRo.Logic.Preferences.Settings.Current;
            var folder = Path.Combine(settings.AnalysisResultsFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "SN-7.results"), "old");
                File.WriteAllText(Path.Combine(folder, "SN-7." + settings.AnalysisResultExtension), "new");
                typeof(Program).GetMethod("RenameResultFiles", Any).Invoke(null, null);
                return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name).ToArray();
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Waits until the main window has been shown and closes the start-up prompt for the company
        /// information while that is incomplete.
        /// </summary>
        public void WaitForMainWindow()
        {
            var watch = Stopwatch.StartNew();
            while (!(MainForm?.IsHandleCreated == true && OnGui(() => Field<bool>(MainForm, "_formShown"))))
            {
                if (_error != null)
                    throw new InvalidOperationException(_error);
                if (watch.ElapsedMilliseconds > 90000)
                    throw new TimeoutException("The main window did not show");
                Thread.Sleep(200);
            }
            if (!new BelnoRo.Logic.CompanyInfo(true).FullInfoProvided)
                WaitFor(() =>
                {
                    var prompt = OpenForm("CompanyLogo");
                    prompt?.Close();
                    return prompt == null ? null : "";
                }, "the company information prompt", 30000);
        }
    }
}
