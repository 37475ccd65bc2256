using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Logic;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.Services.CloudStorage;

namespace BelnoRo.Tests.UI.Results
{
    /// <summary>
    /// Works in the application domain of the program that ProgramRunner started: clicks the main
    /// window's menu items on its GUI thread and answers the dialogs they open, as a user does.
    /// </summary>
    public class ResultsRunner : GuiRunner
    {
        /// <summary>
        /// Clicks a menu item of the main window once it is enabled; the click runs after this returns,
        /// so the dialogs it opens can be answered.
        /// </summary>
        public void Click(string menuItem)
        {
            var item = (ToolStripItem)Field(MainForm, menuItem);
            WaitFor(() => item.Enabled ? item : null, menuItem + " enabled", 30000);
            Later(item.PerformClick);
        }

        /// <summary>
        /// Types a path into the file dialog (a field of the main window) that the last click opened,
        /// and presses its Open/Save button.
        /// </summary>
        public void AnswerFileDialog(string dialog, string path)
        {
            var fileDialog = (FileDialog)Field(MainForm, dialog);
            WaitFor(() => ((Form)Field(fileDialog, "form")).Visible ? fileDialog : null, dialog, 30000);
            OnGui(() =>
            {
                ((ComboBox)Field(fileDialog, "fileNameComboBox")).Text = path;
                ((Button)Field(fileDialog, "openSaveButton")).PerformClick();
            });
        }

        /// <summary>
        /// Points the program at the results folder of this test class, and the start dialog at
        /// voltage and capacity with no pre-charge and recharge (in memory only; settings.xml stays
        /// as it is); returns the values it replaced, for RestoreSettings.
        /// </summary>
        public object[] UseResultsFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            var s = Settings.Current;
            var before = new object[] { s.AnalysisResultsFolder, s.ProfileSelectionType, s.DefaultDoPreCharge, s.DefaultDoReCharge };
            RestoreSettings(new object[] { folder, ProfileSelectionType.ByVoltageAndCapacity, false, false });
            return before;
        }

        public void RestoreSettings(object[] values)
        {
            var s = Settings.Current;
            s.AnalysisResultsFolder = (string)values[0];
            s.ProfileSelectionType = (ProfileSelectionType)values[1];
            s.DefaultDoPreCharge = (bool)values[2];
            s.DefaultDoReCharge = (bool)values[3];
        }

        /// <summary>
        /// Selects the demo slot, clicks Actions > Start, fills the start dialog with a small battery and
        /// starts; waits until the slot's report is written. Returns the result file.
        /// </summary>
        public string RunShortMeasurement(int timeoutMs)
        {
            // a slot left complete, running or stuck by an earlier run of the program (the slot state is
            // kept in the settings folder) is made ready first
            MakeReady();
            var slot = SelectSlot();
            var before = slot.LastFileName;
            Click("startMeasurementToolStripMenuItem");
            var form = WaitFor(() => OpenForm("GenerateMeasurementProfile"), "the start dialog", 30000);
            OnGui(() =>
            {
                ((NumericUpDown)Field(form, "numRatedCapacity")).Value = 1;
                ((NumericUpDown)Field(form, "numRatedChargeVoltage")).Value = 29.4m;
            });
            // a question that Start opens fails the run by the bound instead of blocking the GUI call
            Later(((Button)Field(form, "btStart")).PerformClick);
            // the slot's state machine finishes the analysis once the report is written: a click
            // before that (Stop below) meets its lock while it updates the window, and both wait
            var file = WaitFor(() => slot.ReportFinished && slot.LastFileName != null && slot.LastFileName != before && Finished(slot) ? slot.LastFileName : null, "the finished measurement", timeoutMs);
            // the slot is left ready for the next test, as it was found
            MakeReady();
            return file;
        }

        private static BatterySlot SelectSlot() => OnGui(() => ClickSlot());

        /// <summary>
        /// Stops a slot that is running or complete, as a user does, and resets one that then is
        /// still not ready from the device list's menu; waits until an analysis can start.
        /// </summary>
        private void MakeReady()
        {
            if (SlotAllows(c => c.CanStop && !c.CanStartAnalysis, 5000))
            {
                Click("stopMeasurementToolStripMenuItem");
                Answer("Yes", 2000);
            }
            if (SlotAllows(c => c.CanStartAnalysis, 60000))
                return;
            Click("resetSlotStateToolStripMenuItem");
            Answer("Yes", 5000);
            if (!SlotAllows(c => c.CanStartAnalysis, 60000))
                throw new TimeoutException("The slot is not ready after its reset: " + OnGui(() => SelectSlot().CurrentGUIState.ToString()));
        }

        private static bool SlotAllows(Func<BelnoRo.Logic.StateMachine.JalmetecCommands, bool> command, int timeoutMs)
        {
            var watch = Stopwatch.StartNew();
            do
            {
                var commands = SelectSlot().AllowedCommands;
                if (commands != null && command(commands))
                    return true;
                Thread.Sleep(250);
            } while (watch.ElapsedMilliseconds < timeoutMs);
            return false;
        }

        /// <summary>
        /// The result file of the selected tab (a measurement's or an opened file's), once one is selected.
        /// </summary>
        public string SelectedResult(string fileName) => WaitFor(() =>
        {
            var tab = ((TabControl)Field(MainForm, "tabControl")).SelectedTab;
            var slot = (IBatterySlot)tab?.GetType().GetProperty("BatterySlot")?.GetValue(tab);
            return slot?.ResultFile != null && Path.GetFileName(slot.ResultFile) == fileName ? slot.ResultFile : null;
        }, "the tab of " + fileName);

        /// <summary>
        /// The line of the program's log file that holds the text, once it is written.
        /// </summary>
        public string LogLine(string text)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 60000)
            {
                using (var log = new StreamReader(new FileStream(Settings.LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                {
                    var line = log.ReadToEnd().Split('\n').FirstOrDefault(l => l.Contains(text));
                    if (line != null)
                        return line;
                }
                Thread.Sleep(250);
            }
            return null;
        }

        /// <summary>
        /// The files that the tab of the all-measurements list shows.
        /// </summary>
        public string[] ListedMeasurements() => WaitFor(() =>
        {
            var tab = ((TabControl)Field(MainForm, "tabControl")).SelectedTab;
            if (tab?.GetType().Name != "MeasurementFileListTapPage")
                return null;
            var rows = ((ListView)Field(Field(tab, "_control"), "measurementListView")).Items.Cast<ListViewItem>();
            return rows.Select(i => (string)i.Tag.GetType().GetProperty("FilePath").GetValue(i.Tag)).ToArray();
        }, "the all-measurements list");

        /// <summary>
        /// The entries of File > Recent files, once they hold the given file.
        /// </summary>
        public string[] RecentFiles(string file) => WaitFor(() =>
        {
            var files = ((ToolStripMenuItem)Field(MainForm, "recentFileToolStripMenuItem")).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
            return files.Contains(file) ? files : null;
        }, file + " in the recent files", 10000);

        /// <summary>
        /// File > Open with the given result file; waits for its tab to be selected.
        /// </summary>
        public string OpenResult(string file)
        {
            var tabs = (TabControl)Field(MainForm, "tabControl");
            var before = OnGui(() => tabs.TabPages.Cast<TabPage>().ToArray());
            Click("openToolStripMenuItem");
            AnswerFileDialog("openResultDialog", file);
            // a file opened before keeps its tab: the new one is selected once loading is done
            WaitFor(() => before.Contains(tabs.SelectedTab) ? null : "", "the new tab of " + file);
            return SelectedResult(Path.GetFileName(file));
        }

        /// <summary>
        /// Whether the selected tab's page shows, its text (null: no tab is selected) and the number of tabs.
        /// </summary>
        public (bool Shown, string Text, int Count) SelectedTab() => OnGui(() =>
        {
            var tabs = (TabControl)Field(MainForm, "tabControl");
            return (tabs.SelectedTab?.Visible ?? false, tabs.SelectedTab?.Text.TrimEnd(), tabs.TabCount);
        });

        /// <summary>
        /// Moves the mouse onto the close button of the selected tab and presses it, as a user does.
        /// </summary>
        public void CloseSelectedTab()
        {
            var tabs = (TabControl)Field(MainForm, "tabControl");
            var tab = OnGui(() => tabs.SelectedTab);
            // the button's place is known once the tab has been drawn
            var button = (System.Drawing.Rectangle)WaitFor(() =>
            {
                var place = tab.GetType().GetProperty("CloseButtonLocation", Any).GetValue(tab);
                return ((System.Drawing.Rectangle)place).IsEmpty ? null : place;
            }, "the close button", 10000);
            var click = new MouseEventArgs(MouseButtons.Left, 1, button.X + button.Width / 2, button.Y + button.Height / 2, 0);
            OnGui(() =>
            {
                Call(tabs, "OnMouseMove", click);
                Call(tabs, "OnMouseDown", click);
            });
        }

        /// <summary>
        /// Clicks a File menu item that asks for a target file (Save as..., Make PDF) on the selected
        /// tab, answers the dialog with the target and the message box that may follow; returns its text.
        /// </summary>
        public string SaveThrough(string menuItem, string dialog, string target, DialogResult answer)
        {
            Click(menuItem);
            AnswerFileDialog(dialog, target);
            return Answer(answer.ToString(), 5000);
        }

        /// <summary>
        /// Copies the results folder once through the backup plug-in, set to the given destination
        /// as its settings page does, started as the program starts it; then puts its settings back.
        /// </summary>
        public string[] BackupTo(string destination)
        {
            var plugin = BelnoRo.Core.PluginManager.GetBackupPlugins().Single(p => p.Name == "File Copier Plug-In");
            var before = plugin.GetSettingsXML();
            var lastSuccess = BelnoRo.Core.PluginManager.GetPresistentVariable(plugin, "OverallLastSucceded");
            plugin.Stop();
            try
            {
                var settings = plugin.SettingsUI.SelectedObject;
                foreach (var (name, value) in new (string, object)[] { ("PluginEnabled", true), ("Active1", true), ("Destination1", destination) })
                    settings.GetType().GetProperty(name).SetValue(settings, value);
                BackupManager.Start();
                var watch = Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 30000 && !(Directory.Exists(destination) && Directory.EnumerateFiles(destination, "*", SearchOption.AllDirectories).Any()))
                    Thread.Sleep(250);
                Thread.Sleep(1000);
                return Directory.Exists(destination) ? Directory.GetFiles(destination, "*", SearchOption.AllDirectories) : new string[0];
            }
            finally
            {
                plugin.Stop();
                plugin.ParseSettingsXML(before);
                BelnoRo.Core.PluginManager.SetPresistentVariable(plugin, destination, null);
                BelnoRo.Core.PluginManager.SetPresistentVariable(plugin, "OverallLastSucceded", lastSuccess);
                BackupManager.Start();
            }
        }

        /// <summary>
        /// Lists the storage profile in the settings folder's storage file and loads it as the start
        /// does; returns the file's former content (null: none).
        /// </summary>
        public string UseStorageProfile(string name, string url, string user, string password)
        {
            var before = File.Exists(Settings.WebStorageFile) ? File.ReadAllText(Settings.WebStorageFile) : null;
            var profiles = new BelnoRo.StorageApi.WebDavSettingsFile();
            profiles.Settings.Add(new BelnoRo.StorageApi.WebDavSettings { Name = name, ServerURL = url, User = user, Password = password });
            using (var stream = File.Create(Settings.WebStorageFile))
                new System.Xml.Serialization.XmlSerializer(profiles.GetType()).Serialize(stream, profiles);
            StorageDB.Initialize(null);
            return before;
        }

        public void RestoreStorageProfiles(string content)
        {
            if (content == null)
                File.Delete(Settings.WebStorageFile);
            else
                File.WriteAllText(Settings.WebStorageFile, content);
            StorageDB.Initialize(null);
        }

        /// <summary>
        /// Clicks Upload to manufacturer on the selected tab, confirms the storage profile and
        /// returns the message box that reports the result.
        /// </summary>
        public string Upload()
        {
            Click("uploadToManufacturerToolStripMenuItem");
            var dialog = WaitFor(() => OpenForm("SelectCloudStorage"), "the storage profile dialog", 30000);
            OnGui(() => dialog.AcceptButton.PerformClick());
            return Answer("OK");
        }

        public string[] CompanyInformation(string[] replace)
        {
            var info = new CompanyInfo(true);
            var before = new[] { info.CompanyName, info.CompanyEmail, info.CompanyWebsite };
            new CompanyInfo(true) { CompanyName = replace[0], CompanyEmail = replace[1], CompanyWebsite = replace[2] }.Save();
            return before;
        }
    }
}
