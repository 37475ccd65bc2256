using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Devices.DemoBmsAnalyzer;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Preferences;
using DalteVo.Firmware.LibFiles.Data.LayoutDescription;
using DalteVo.Firmware.LibFiles.HashEngines;

namespace BelnoRo.Tests.UI.Devices
{
    /// <summary>
    /// Works in the application domain of the demo program: runs the jobs of the BMS, device, help
    /// and debug menus on the main window's GUI thread and returns what their windows show.
    /// </summary>
    public class DevicesRunner : GuiRunner
    {
        private static void Click(ToolStripItem item) => Later(item.PerformClick);

        private static void Click(Form form, string button) => Later(Field<Button>(form, button).PerformClick);

        private static void Handler(string name) => Later(() => Call(MainForm, name, MainForm, EventArgs.Empty));

        private static ToolStripItem Menu(string name) => Field<ToolStripItem>(MainForm, name);

        private static void Close(Form form)
        {
            OnGui(() => { form.Close(); return ""; });
            WaitClosed(form);
        }

        /// <summary>
        /// Selects the slot in the device list (the demo analyzer's unless named), as the user's click
        /// does, once it can start a blocking action (it is idle).
        /// </summary>
        private static BatterySlot SelectSlot(string name = DemoSlot) => WaitFor(() => ClickSlot(name) is var slot && slot?.AllowedCommands?.CanStartBlockingAction == true ? slot : null, "the slot " + name + " to be idle");

        private static LogMessage[] SlotLog(BatterySlot slot) => ((IEnumerable)slot.Results.GetType().GetProperty("SlotMessageLog").GetValue(slot.Results)).Cast<LogMessage>().ToArray();

        private static string[] SlotMessages(BatterySlot slot) => SlotLog(slot).Select(m => m.Message).ToArray();

        /// <summary>
        /// The BMS items of the Actions menu with the demo slot selected: whether each is enabled,
        /// then what the scanner, the reader (started with a FENRETO profile, whose chip a BMS plug-in
        /// supports), the event log reader and the BMS and converter firmware updates report when
        /// their handlers run all the same.
        /// </summary>
        public string[] Bms()
        {
            var slot = SelectSlot();
            var shown = OnGui(() => new[] { "bMSScannerToolStripMenuItem", "readBMSToolStripMenuItem", "readBMSEventLogToolStripMenuItem1", "updateBMSFirmwareToolStripMenuItem", "updateConverterFirmwareToolStripMenuItem" }
                .Select(n => n + "=" + Menu(n).Enabled)).ToList();

            WithFenretoProfile(profile =>
            {
                Handler("bMSScannerToolStripMenuItem_Click");
                var scanner = Window("BlockingActionUI");
                Click(scanner, "btStart");
                shown.Add(scanner.Text + ": " + Answer("OK"));
                Close(scanner);
                SelectSlot();

                Handler("readBMSToolStripMenuItem_Click");
                var reader = Window("BlockingActionUI");
                Choose(reader, profile);
                Click(reader, "btStart");
                shown.Add(reader.Text + ": " + Answer("OK"));
                Close(reader);
                SelectSlot();

                Handler("readBMSEventLogToolStripMenuItem1_Click");
                var eventLog = Window("EventLogReaderFormUI");
                shown.Add(eventLog.Text + ": " + OnGui(() => string.Join(",", eventLog.Controls.Find("cbStartArguments", true).Cast<ComboBox>().Single().Items.Cast<object>())));
                Close(eventLog);

                foreach (var update in new[] { "updateBMSFirmwareToolStripMenuItem_Click", "updateConverterFirmwareToolStripMenuItem_Click" })
                {
                    SelectSlot();
                    var before = SlotMessages(slot).Length;
                    Handler(update);
                    shown.Add(update + ": " + WaitFor(() => SlotMessages(slot).Skip(before).LastOrDefault(m => m.Contains("support BMS")), "the report of " + update));
                }
                return "";
            });
            SelectSlot();
            return shown.ToArray();
        }

        private const string StandIn = "DemoBmsAnalyzer A";

        /// <summary>
        /// A profile of a small battery whose BMS chip names the FENRETO plug-in, with a 2 A discharge
        /// that tracks the BMS; stored while the job runs.
        /// </summary>
        private static T WithFenretoProfile<T>(Func<BatteryParameters, T> job)
        {
            var profile = BatteryParameters.FromXml(@"<BatteryParameters><DataVersion>9</DataVersion><Brand>Test</Brand>
                <ModelName>Devices test FENRETO " + Process.GetCurrentProcess().Id + @"</ModelName><NominalVoltage>36</NominalVoltage><RatedCapicity>1</RatedCapicity>
                <RatedEnergy>36</RatedEnergy><MinimumVoltage>30</MinimumVoltage><BMSChip>FENRETO</BMSChip>
                <AvailableChargers><ChargerParameters><ModelName>Test charger 42V 2A</ModelName><RatedCurrent>2</RatedCurrent><NominalVoltage>36</NominalVoltage>
                  <OutputVoltage>42</OutputVoltage><SaveMaxiumChargeDuration>180000000000</SaveMaxiumChargeDuration></ChargerParameters></AvailableChargers>
                <AvailableMeasurements><MeasurementParameters><Name>Discharge 2 A</Name><AnalysisMode>DO_DISCHARGE</AnalysisMode><TrackBatteryBMS>true</TrackBatteryBMS>
                  <DischargePluginProfile><DischargePluginPoint><PluginGuid>BFD8D3C2-121B-4F5B-9C67-B329840ACA65</PluginGuid>
                    <PluginSettings>&lt;ConstantCurrentSettings&gt;&lt;Duration&gt;10800000&lt;/Duration&gt;&lt;dSetCurrent&gt;2&lt;/dSetCurrent&gt;&lt;/ConstantCurrentSettings&gt;</PluginSettings>
                  </DischargePluginPoint></DischargePluginProfile></MeasurementParameters></AvailableMeasurements></BatteryParameters>");
            try
            {
                profile.FileSave(true, true);
                WaitFor(() => BatteryDB.GetAllProfilesSupporting<IBMSEventLogPlugin>().Any(p => p.ToString() == profile.ToString()) ? "" : null, "the FENRETO profile");
                return job(profile);
            }
            finally
            {
                File.Delete(profile.FullPath());
            }
        }

        private static Control Find(Control owner, string name) => owner.Controls.Find(name, true).Single();

        private static void Choose(Control owner, BatteryParameters profile) => OnGui(() =>
        {
            var list = (ComboBox)Find(owner, "cbStartArguments");
            return list.SelectedItem = list.Items.Cast<object>().First(p => p.ToString() == profile.ToString());
        });

        /// <summary>
        /// Actions > BMS scanner on the stand-in's slot, started: the scanner's log once it has finished.
        /// </summary>
        public string ScanStandIn()
        {
            SelectSlot(StandIn);
            Handler("bMSScannerToolStripMenuItem_Click");
            var scanner = Window("BlockingActionUI");
            Click(scanner, "btStart");
            var log = WaitFor(() => Field<RichTextBox>(scanner, "rtbLog").Text is var t && t.Contains("Scan finished") ? t : null, "the scan to finish");
            Close(scanner);
            SelectSlot();
            return log;
        }

        /// <summary>
        /// Actions > Read BMS on the stand-in's slot with a FENRETO profile: the listed registers
        /// (name=value), and the slot's battery voltage beside them.
        /// </summary>
        public string[] ReadStandIn() => WithFenretoProfile(profile =>
        {
            var slot = SelectSlot(StandIn);
            Handler("readBMSToolStripMenuItem_Click");
            var reader = Window("BlockingActionUI");
            Choose(reader, profile);
            Click(reader, "btStart");
            var rows = WaitFor(() =>
            {
                var items = Field<ListView>(reader, "lviewRegisters").Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text).ToArray();
                return items.Any(r => r.StartsWith("Voltage=")) ? items : null;
            }, "the registers");
            Close(reader);
            SelectSlot();
            return rows.Concat(new[] { "slot=" + OnGui(() => slot.GetCurrentVoltage()).ToString(CultureInfo.InvariantCulture) }).ToArray();
        });

        /// <summary>
        /// Actions > Read BMS event log on the stand-in's slot with a FENRETO profile: the CSV that
        /// Read Event Log writes, the slot's report of the clock command (Update BMS Time), and what
        /// Erase Event Log, a password-protected command, answers to a wrong password.
        /// </summary>
        public string[] EventLogOfStandIn(string csv) => WithFenretoProfile(profile =>
        {
            var slot = SelectSlot(StandIn);
            Handler("readBMSEventLogToolStripMenuItem1_Click");
            var form = Window("EventLogReaderFormUI");
            Choose(form, profile);
            var read = Find(form, "btStart");
            WaitFor(() => read.Enabled ? "" : null, "the identification of the BMS");
            OnGui(() => Find(form, "txtSavePath").Text = csv);
            Later(((Button)read).PerformClick);
            var lines = WaitFor(() => File.Exists(csv) ? File.ReadAllLines(csv) : null, "the event log's CSV").ToList();

            // each command starts once the slot has left the readout (a blocking action) before it
            SelectSlot(StandIn);
            var before = SlotMessages(slot).Length;
            WaitFor(() => Find(form, "btSetTime").Enabled ? "" : null, "the commands");
            Later(((Button)Find(form, "btSetTime")).PerformClick);
            lines.Add(WaitFor(() => SlotMessages(slot).Skip(before).LastOrDefault(m => m.Contains("BMS time")), "the clock command"));

            SelectSlot(StandIn);
            WaitFor(() => Find(form, "btEraseLog").Enabled ? "" : null, "the commands");
            Later(((Button)Find(form, "btEraseLog")).PerformClick);
            var prompt = Window("PasswordPrompt");
            OnGui(() => { Field<TextBox>(prompt, "_tbPassword").Text = "wrong password"; prompt.AcceptButton.PerformClick(); return ""; });
            lines.Add(Answer("OK"));
            Close(form);
            SelectSlot();
            return lines.ToArray();
        });

        /// <summary>
        /// Actions > Start measurement on the stand-in's slot: the FENRETO profile's discharge with
        /// BMS tracking, started from the start dialog, until its report is written. Returns the
        /// lowest and highest voltage of the BMS tracking in the result, the manufacturer of its BMS
        /// readouts and the report's file; the slot is left ready again.
        /// </summary>
        public string[] MeasureStandIn() => WithFenretoProfile(profile =>
        {
            var slot = SelectSlot(StandIn);
            var before = slot.LastFileName;
            Handler("startMeasurementToolStripMenuItem_Click");
            var form = Window("BasicMeasurement");
            OnGui(() => Find(form, "tbBatteryIdentification").Text = "BMS-TRACKED");
            PickStoredProfile(form, profile.ModelName);
            // a profile with a BMS chip offers a BMS readout beside its discharge
            OnGui(() =>
            {
                var tests = (ListBox)Find(form, "lboxTestTypes");
                return tests.SelectedItem = tests.Items.Cast<object>().First(t => t.ToString() == "Discharge 2 A");
            });
            Click(form, "btStart");
            var file = WaitFor(() => slot.ReportFinished && slot.LastFileName != null && slot.LastFileName != before && Finished(slot) ? slot.LastFileName : null, "the report of the measurement", 240000);
            var results = slot.AnalysisResults;
            var bmsVoltages = results.GetDynamicData().Where(d => d.Description.YFullDescription.StartsWith("BMS Voltage")).Select(d => d.YValue).ToArray();
            var manufacturer = results.GetMeasurementData().Select(m => m.Dictify(null, null, ReadMode.All, new DictifyCache())).First(d => d.ContainsKey("Manufacturer"))["Manufacturer"].Value;
            // Actions > Reset slot state, confirmed: the slot is ready again
            Handler("resetSlotStateToolStripMenuItem_Click");
            Answer("Yes");
            SelectSlot(StandIn);
            SelectSlot();
            return new[] { bmsVoltages.Min().ToString(CultureInfo.InvariantCulture), bmsVoltages.Max().ToString(CultureInfo.InvariantCulture), manufacturer, Path.ChangeExtension(file, ".pdf") };
        });

        private const string CableSlot = "DemoBmsAnalyzer B";

        /// <summary>
        /// The stand-in's slot whose battery sits behind the cable adapter, selected once it is idle
        /// and its cable is unlocked, and that channel of the stand-in.
        /// </summary>
        private static BatterySlot SelectCableSlot(out DemoBmsChannel channel)
        {
            var slot = SelectSlot(CableSlot);
            var cable = channel = (DemoBmsChannel)slot.DeviceChannel;
            WaitFor(() => slot.AdapterCableDetected && cable.Cable.Unlocked ? "" : null, "the cable to be unlocked");
            return SelectSlot(CableSlot);
        }

        /// <summary>
        /// A firmware file as the installer puts it into the firmware folder beside the program: an
        /// application image whose first byte is its version and whose last four bytes are 041's
        /// checksum slot. Returns the image.
        /// </summary>
        private static byte[] InstallFirmware(ushort vendorId, ushort productId, byte version, int length, out string file)
        {
            var image = new byte[length];
            new Random(version).NextBytes(image);
            image[0] = version;
            new RegionDescription(0, image).UpdateChecksum(new HashStCRC32(), null, (uint)length);
            var folder = Directory.CreateDirectory(Path.Combine(BelnoRo.Core.Utils.ApplicationPath, SystemSettings.FirmwareFileLocation)).FullName;
            File.WriteAllBytes(file = Path.Combine(folder, $"VID{vendorId:X4}_PID{productId:X4}_RevA_V{version:000}.bctbin"), image);
            return image;
        }

        /// <summary>
        /// The Actions menu's item, clicked once the menu shows it enabled for the selected slot:
        /// what the slot reports of the update it runs.
        /// </summary>
        private static string UpdateFromMenu(BatterySlot slot, string item)
        {
            var before = SlotMessages(slot).Length;
            WaitFor(() => { Call(MainForm, "UpdateInterfaceActions"); return Menu(item).Enabled ? "" : null; }, item + " to be enabled");
            Click(Menu(item));
            // the update's report is the slot's last message (not a debug one) before it leaves the blocking action
            return WaitFor(() =>
            {
                var messages = SlotLog(slot).Skip(before).ToList();
                var start = messages.FindIndex(m => m.Message == "Entering state Blocking action");
                var end = start < 0 ? -1 : messages.FindIndex(start + 1, m => m.Message.StartsWith("Entering state"));
                return end < 0 ? null : messages.Take(end).Skip(start + 1).LastOrDefault(m => m.Type != MessageType.Debug)?.Message;
            }, "the report of " + item, 240000);
        }

        /// <summary>
        /// The tabs of the stand-in's two slots, opened by clicking them (the last one selected); the
        /// right button pressed on the close button of the other, as a user may: the texts of the tabs
        /// left and of the selected one.
        /// </summary>
        public string[] CloseTabNotSelected()
        {
            SelectSlot(StandIn);
            SelectSlot(CableSlot);
            var tabs = Field<TabControl>(MainForm, "tabControl");
            var tab = WaitFor(() => tabs.TabPages.Cast<TabPage>().FirstOrDefault(t => t.Text.TrimEnd() == StandIn && !((Rectangle)t.GetType().GetProperty("CloseButtonLocation", Any).GetValue(t)).IsEmpty), "the close button");
            var button = (Rectangle)tab.GetType().GetProperty("CloseButtonLocation", Any).GetValue(tab);
            var click = new MouseEventArgs(MouseButtons.Right, 1, button.X + button.Width / 2, button.Y + button.Height / 2, 0);
            var left = OnGui(() =>
            {
                Call(tabs, "OnMouseMove", click);
                Call(tabs, "OnMouseDown", click);
                return tabs.TabPages.Cast<TabPage>().Select(t => t.Text.TrimEnd()).Concat(new[] { tabs.SelectedTab?.Text.TrimEnd() }).ToArray();
            });
            SelectSlot();
            return left;
        }

        /// <summary>
        /// A tab strip of the main window's kind with one image, whose page with a close button names
        /// an image beyond it: whether drawing the tab places the page's close button.
        /// </summary>
        public bool TabWithAnImageBeyondItsListIsDrawn() => OnGui(() =>
        {
            var tabs = (TabControl)Activator.CreateInstance(typeof(Program).Assembly.GetType("BelnoRo.UI.Helpers.TabCtlEx"), true);
            var page = (TabPage)Activator.CreateInstance(typeof(Program).Assembly.GetType("BelnoRo.UI.Helpers.TabPageEx"), true);
            page.GetType().GetProperty("ShowCloseButton").SetValue(page, true);
            page.ImageIndex = 1;
            tabs.ImageList = new ImageList();
            tabs.ImageList.Images.Add(new Bitmap(16, 16));
            tabs.TabPages.Add(page);
            using (var bitmap = new Bitmap(240, 30))
            using (var graphics = Graphics.FromImage(bitmap))
                Call(tabs, "OnDrawItem", new DrawItemEventArgs(graphics, tabs.Font, new Rectangle(0, 0, 230, 24), 0, DrawItemState.None));
            return !((Rectangle)page.GetType().GetProperty("CloseButtonLocation", Any).GetValue(page)).IsEmpty;
        });

        /// <summary>
        /// A tab strip of the main window's kind, the mouse moved over it and then leaving it: the
        /// mouse events that its subscribers received.
        /// </summary>
        public string[] TabStripMouseEvents() => OnGui(() =>
        {
            var tabs = (TabControl)Activator.CreateInstance(typeof(Program).Assembly.GetType("BelnoRo.UI.Helpers.TabCtlEx"), true);
            var received = new List<string>();
            tabs.MouseMove += (sender, e) => received.Add("move");
            tabs.MouseLeave += (sender, e) => received.Add("leave");
            Call(tabs, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0));
            Call(tabs, "OnMouseLeave", EventArgs.Empty);
            return received.ToArray();
        });

        /// <summary>
        /// Actions > Start measurement on the stand-in's slot behind the cable: whether the slot
        /// unlocks the cable while the start dialog is open, before anything starts; the dialog is
        /// then closed.
        /// </summary>
        public bool CableUnlockedWhileTheStartDialogIsOpen()
        {
            var slot = SelectCableSlot(out _);
            var before = SlotMessages(slot).Length;
            Handler("startMeasurementToolStripMenuItem_Click");
            var form = Window("BasicMeasurement");
            try
            {
                return WaitFor(() => SlotMessages(slot).Skip(before).Any(m => m.StartsWith("Cable adapter unlock returned")) ? "" : null, "the cable unlock", 30000) != null;
            }
            catch (TimeoutException)
            {
                return false;
            }
            finally
            {
                Close(form);
                SelectSlot();
            }
        }

        /// <summary>
        /// Actions > Cable unlock on the stand-in's slot behind the cable, with the slot's own cable
        /// poll (Disable cable poll in the slot's debug controls) off while it is open: the cable's
        /// vendor ID that the form reads, then for Lock and Unlock what the form reports and whether
        /// the stand-in's adapter is unlocked afterwards.
        /// </summary>
        public string[] CableUnlockForm()
        {
            var slot = SelectCableSlot(out var channel);
            slot.DebugSettings.DisableCableAdapterPoll = true;
            try
            {
                WaitFor(() => { Call(MainForm, "UpdateInterfaceActions"); return Menu("cableUnlockFormToolStripMenuItem").Enabled ? "" : null; }, "Cable unlock to be enabled");
                Click(Menu("cableUnlockFormToolStripMenuItem"));
                var form = Window("UpdateSelectionUI");
                var shown = new List<string> { WaitFor(() => Field<TextBox>(form, "txtVendorID").Text is var t && t.Length == 4 ? t : null, "the cable's firmware information") };
                foreach (var button in new[] { "btLock", "btUnlock" })
                {
                    Later(((Button)Find(form, button)).PerformClick);
                    shown.Add(Answer("OK"));
                    shown.Add(channel.Cable.Unlocked.ToString());
                }
                Close(form);
                return shown.ToArray();
            }
            finally
            {
                slot.DebugSettings.DisableCableAdapterPoll = false;
                SelectSlot();
            }
        }

        /// <summary>
        /// Actions > Update converter firmware on the stand-in's slot behind the cable, with a newer
        /// cable firmware installed: the slot's report, and whether the adapter then runs that
        /// firmware (its version and image).
        /// </summary>
        public string[] UpdateConverterFirmware()
        {
            var slot = SelectCableSlot(out var channel);
            var version = (byte)(channel.Cable.FirmwareVersion + 1);
            var image = InstallFirmware(DemoCableAdapter.VendorId, DemoCableAdapter.ProductId, version, channel.Cable.Application.Length, out var file);
            try
            {
                var report = UpdateFromMenu(slot, "updateConverterFirmwareToolStripMenuItem");
                WaitFor(() => channel.Cable.Running ? "" : null, "the cable's application");
                return new[] { report, (channel.Cable.FirmwareVersion == version).ToString(), channel.Cable.Application.SequenceEqual(image).ToString() };
            }
            finally
            {
                File.Delete(file);
                SelectCableSlot(out _);
                SelectSlot();
            }
        }

        /// <summary>
        /// Actions > Update BMS firmware on the stand-in's slot behind the cable, which has loaded no
        /// BMS plug-in: the slot's report without a newer battery firmware; then, with one installed,
        /// its report while the battery's flash is write-protected (its erase is refused), its report
        /// without the protection, and whether the battery then runs that firmware (its version and
        /// image). The slot takes commands again after each.
        /// </summary>
        public string[] UpdateBmsFirmware()
        {
            var slot = SelectCableSlot(out var channel);
            var current = UpdateFromMenu(slot, "updateBMSFirmwareToolStripMenuItem");
            slot = SelectCableSlot(out _);
            var battery = channel.BatteryBootloader;
            var version = (byte)(battery.FirmwareVersion + 1);
            var image = InstallFirmware(DemoFenretoChip.VendorId, DemoFenretoChip.ProductId, version, battery.Application.Length, out var file);
            try
            {
                battery.WriteProtected = true;
                var refused = UpdateFromMenu(slot, "updateBMSFirmwareToolStripMenuItem");
                battery.WriteProtected = false;
                slot = SelectCableSlot(out _);
                var updated = UpdateFromMenu(slot, "updateBMSFirmwareToolStripMenuItem");
                SelectCableSlot(out _);
                return new[] { current, refused, updated, (battery.Running && battery.FirmwareVersion == version).ToString(), battery.Application.SequenceEqual(image).ToString() };
            }
            finally
            {
                battery.WriteProtected = false;
                File.Delete(file);
                SelectSlot();
            }
        }

        /// <summary>
        /// Devices > the demo analyzer: its information window (title, firmware, system information),
        /// then Update firmware, Update inverter and Reset device, each confirmed with Yes (the
        /// question is returned), after which the window closes.
        /// </summary>
        public string[] DeviceInfo()
        {
            var shown = new List<string>();
            var entry = OnGui(() => ((ToolStripMenuItem)Menu("devicesToolStripMenuItem")).DropDownItems.Cast<ToolStripItem>().First(i => i.GetType().Name == "DeviceMenuButton"));
            foreach (var button in new[] { "btFirmwareUpdate", "btUpdateInverter", "btReset" })
            {
                Click(entry);
                var info = Window("DeviceInfoForm");
                shown.Add(OnGui(() => info.Text + ": " + Field<TextBox>(info, "txtFirmwareVersion").Text + " " + Field<TextBox>(info, "txtDeviceSysInfo").Text));
                Click(info, button);
                shown.Add(Answer("Yes"));
                WaitClosed(info);
            }
            SelectSlot();
            return shown.ToArray();
        }

        /// <summary>
        /// Devices > the stand-in analyzer: the BMS transfers that its information window counts
        /// (BMS A, Processed), then the count it shows once Reset counters has been clicked. The
        /// stand-in's bus counts on meanwhile, so both are read at once, as the window's tick reads them.
        /// </summary>
        public string[] ResetCounters()
        {
            Click(OnGui(() => ((ToolStripMenuItem)Menu("devicesToolStripMenuItem")).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "DemoBmsAnalyzer")));
            var info = Window("DeviceInfoForm");
            var stats = Field<BelnoRo.UI.Helpers.StatisticsListView>(info, "bmsStatsA");
            string Processed()
            {
                stats.UpdateStats();
                return stats.Manager.ListViewItems.Single(i => i.Text == "Processed").SubItems[1].Text;
            }
            var counted = WaitFor(() =>
            {
                var before = Processed();
                if (before == "0")
                    return null;
                Field<Button>(info, "btResetCounters").PerformClick();
                return new[] { before, Processed() };
            }, "counted BMS transfers");
            Close(info);
            return counted;
        }

        /// <summary>
        /// Help > Plug-ins: the number of plug-ins the program loaded, then the overview's rows
        /// (group, name, signed, validated).
        /// </summary>
        public string[] PluginOverview()
        {
            Click(Menu("plugInsToolStripMenuItem"));
            var overview = Window("PluginOverview");
            var rows = OnGui(() => Field<ListView>(overview, "lvPlugins").Items.Cast<ListViewItem>().Select(i => $"{i.Group?.Header}|{i.Text}|{i.SubItems[4].Text}|{i.SubItems[5].Text}").ToArray());
            Close(overview);
            var loaded = new IPluginInfo[][] { PluginManager.BackupPlugins, PluginManager.BMSPlugins, PluginManager.PrintPlugins, PluginManager.OutputPlugins, PluginManager.MeasurementPlugins, PluginManager.DriverPlugins }.Sum(p => p.Length);
            return new[] { loaded.ToString() }.Concat(rows).ToArray();
        }

        /// <summary>
        /// Help > About (its labels) and Help > Support (its system information, once gathered).
        /// </summary>
        public string[] AboutAndSupport()
        {
            Click(Menu("aboutBatteryAnalyserToolStripMenuItem"));
            var about = Window("AboutForm");
            var version = OnGui(() => string.Join(" ", about.Controls.OfType<Label>().Select(l => l.Text)));
            Close(about);

            Click(Menu("supportToolStripMenuItem"));
            var support = Window("SupportInformation");
            var info = WaitFor(() => Field<Button>(support, "btCopyAll").Enabled ? Field<RichTextBox>(support, "rtbSystemInformation").Text : null, "the system information");
            Close(support);
            return new[] { version, info };
        }

        /// <summary>
        /// The log window opened with Ctrl+Shift+Alt+L: what it shows of a line logged after it
        /// opened, and whether it is still open after a click on the debug menu's Log window entry.
        /// </summary>
        public string[] LogWindow()
        {
            OnGui(() => Call(MainForm, "ProcessCmdKey", Message.Create(MainForm.Handle, 0x0100, IntPtr.Zero, IntPtr.Zero), Keys.L | Keys.Shift | Keys.Control | Keys.Alt));
            var window = Window("LogWindow");
            Logger.Info(Source.GUI, "Line for the log window");
            var line = WaitFor(() => Field<RichTextBox>(window, "rtbScrollLog").Text is var t && t.Contains("Line for the log window") ? t : null, "the logged line");
            OnGui(() => { Menu("logWindowToolStripMenuItem").PerformClick(); return ""; });
            WaitClosed(window);
            return new[] { line, OnGui(() => BelnoRo.Core.GUI.LogWindow.Displayed).ToString() };
        }

        /// <summary>
        /// Actions > Configure logger with the demo slot selected: the GUI source set to Debug
        /// (the slot's level for it), then all sources to Error (the slot's distinct levels).
        /// </summary>
        public string[] LoggerConfiguration()
        {
            var slot = SelectSlot();
            Click(Menu("configureLoggerToolStripMenuItem"));
            var configurator = Window("LogConfigurator");
            var levels = OnGui(() =>
            {
                var before = slot.Filter.Filter[Source.GUI];
                configurator.Controls.OfType<ComboBox>().Single(c => Source.GUI.Equals(c.Tag)).SelectedItem = Level.Debug;
                var one = slot.Filter.Filter[Source.GUI].ToString();
                Field<ComboBox>(configurator, "cbAll").SelectedItem = Level.Error;
                Field<Button>(configurator, "btAll").PerformClick();
                var all = string.Join(",", slot.Filter.Filter.Values.Distinct());
                Field<ComboBox>(configurator, "cbAll").SelectedItem = before;
                Field<Button>(configurator, "btAll").PerformClick();
                return new[] { one, all };
            });
            Close(configurator);
            return levels;
        }

        private static void EnableDebugSupport() => Later(() => Call(MainForm, "WndProc", Message.Create(MainForm.Handle, 0x0112, new IntPtr(3), IntPtr.Zero)));

        /// <summary>
        /// The system menu's Enable Debug Support (the message it sends) answered with a wrong
        /// password or with the program's own: whether the debug menu is shown afterwards.
        /// </summary>
        public bool DebugMenuAfterPassword(bool right)
        {
            EnableDebugSupport();
            var prompt = Window("PasswordPrompt");
            OnGui(() => { Field<TextBox>(prompt, "_tbPassword").Text = right ? Field<string>(MainForm, "DebugMenuPassword") : "wrong password"; prompt.AcceptButton.PerformClick(); });
            WaitClosed(prompt);
            return OnGui(() => Menu("debugToolStripMenuItem").Visible);
        }

        /// <summary>
        /// Enable Debug Support while the debug menu shows: hides it, asking nothing.
        /// </summary>
        public void HideDebugMenu()
        {
            if (!OnGui(() => Menu("debugToolStripMenuItem").Visible))
                return;
            EnableDebugSupport();
            WaitFor(() => Menu("debugToolStripMenuItem").Visible ? null : "", "the debug menu to hide");
        }
    }
}
