using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Logic;

namespace BelnoRo.Tests.UI.Measure
{
    /// <summary>
    /// Works in the application domain of the shared demo program: selects the demo slot, clicks
    /// the main window's Actions menu items on its GUI thread, answers the dialogs they open and
    /// reads the slot's result tab.
    /// </summary>
    public class MeasureRunner : GuiRunner
    {
        /// <summary>
        /// Selects the demo slot in the device list, as the user's click does.
        /// </summary>
        public void SelectSlot() => WaitFor(() => ClickSlot(), "the demo slot");

        public string State => OnGui(() => Slot().CurrentGUIState.ToString());

        /// <summary>
        /// Waits until the slot is in one of the given states; returns it.
        /// </summary>
        public string WaitState(int timeoutMs, params GuiBatteryState[] states) => WaitFor(() => states.Contains(Slot().CurrentGUIState) ? Slot().CurrentGUIState.ToString() : null, string.Join(" or ", states), timeoutMs);

        /// <summary>
        /// Clicks a menu item of the main window (by its field name); false when it is disabled.
        /// </summary>
        public bool Click(string menuItem)
        {
            SelectSlot();
            var item = OnGui(() => { Call(MainForm, "UpdateInterfaceActions"); return (ToolStripItem)Field(MainForm, menuItem); });
            if (!OnGui(() => item.Enabled))
                return false;
            Later(item.PerformClick);
            return true;
        }

        /// <summary>
        /// Clicks the menu item and answers the confirmation it asks for; returns the question.
        /// </summary>
        public string ClickAndAnswer(string menuItem, DialogResult answer) => Click(menuItem) ? Answer(answer.ToString()) : null;

        /// <summary>
        /// Actions > Start measurement: confirms the message that no battery profile is stored (or
        /// clicks the basic dialog's battery-not-listed button), waits for the start dialog that
        /// generates the parameters and enters the charger voltage of its 24 V battery (29.4 V).
        /// </summary>
        private Form OpenStartDialog()
        {
            LeaveReady();
            Click("startMeasurementToolStripMenuItem");
            var form = WaitFor(() => OpenForm("GenerateMeasurementProfile") ?? OpenForm("BasicMeasurement") ?? OpenForm("MessageBoxForm"), "the start dialog");
            if (form.GetType().Name == "MessageBoxForm")
                Answer("OK");
            else if (form.GetType().Name == "BasicMeasurement")
                Later(((Button)Descend(form).First(c => c.Name == "btBatteryNotListed")).PerformClick);
            form = Window("GenerateMeasurementProfile");
            WaitFor(() => form.GetType().GetProperty("AnalysisParameters").GetValue(form), "the start dialog's parameters");
            OnGui(() => ((NumericUpDown)Field(form, "numRatedChargeVoltage")).Value = 29.4m);
            return form;
        }

        /// <summary>
        /// Actions > Start measurement: confirms the message that no battery profile is stored (the
        /// start then generates its parameters), fills the start dialog with the charger voltage of
        /// its 24 V battery (29.4 V), with recharge only if asked (Change the measurement process),
        /// and clicks its Start button; waits until it charges or discharges.
        /// </summary>
        public string StartAnalysis(bool rechargeOnly = false)
        {
            var form = OpenStartDialog();
            OnGui(() =>
            {
                if (rechargeOnly)
                    foreach (var box in Descend(form).OfType<CheckBox>().Where(c => c.Name == "cbChangeMeasurementProcess" || c.Name == "cbDoPreCharge" || c.Name == "cbDoDischarge").ToArray())
                        box.Checked = box.Name == "cbChangeMeasurementProcess";
                return "";
            });
            Later(((Button)Field(form, "btStart")).PerformClick);
            return WaitState(60000, GuiBatteryState.PreCharging, GuiBatteryState.Discharging, GuiBatteryState.ReCharging);
        }

        /// <summary>
        /// Opens the slot's context menu (its Opening handler enables what the state allows) and
        /// clicks the item, answering its confirmation; returns the question, or null when the item
        /// is disabled.
        /// </summary>
        public string ClickInContextMenu(string menuItem, DialogResult answer)
        {
            SelectSlot();
            var item = OnGui(() =>
            {
                Call(MainForm, "UpdateInterfaceActions");
                Call(MainForm, "contextMenuStripDevices_Opening", Field(MainForm, "contextMenuStripDevices"), new System.ComponentModel.CancelEventArgs());
                return (ToolStripItem)Field(MainForm, menuItem);
            });
            if (!OnGui(() => item.Enabled))
                return null;
            Later(item.PerformClick);
            return Answer(answer.ToString());
        }

        public bool HasWarning => OnGui(() => Slot().HasWarning);

        /// <summary>
        /// Waits until the result tab's charge graph holds the given number of points; returns
        /// what ResultTab reads.
        /// </summary>
        public int[] WaitForCharge(int points) => WaitFor(() => ResultTab()?[0] >= points ? ResultTab() : null, points + " charge points");

        /// <summary>
        /// The selected slot's result tab: the points of its three graphs, the rows of its value
        /// tables for the analysis and the pre-charge.
        /// </summary>
        public int[] ResultTab() => OnGui(() =>
        {
            var args = new object[1];
            if (!(bool)Call(MainForm, "TryGetSelectedAnalysisTab", args))
                return null;
            var tab = args[0];
            return new[] { "chargerGraph", "timeDischargeGraph", "capacityDischargeGraph" }
                .Select(graph => ((ZedGraph.ZedGraphControl)Field(tab, graph)).GraphPane.CurveList.Sum(curve => curve.Points.Count))
                .Concat(new[] { "dataGridViewResultsAnalysis", "dataGridViewResultsBatteryPreCharging" }.Select(table => ((DataGridView)Field(tab, table)).Rows.Count))
                .ToArray();
        });

        /// <summary>
        /// The discharge duration that the result tab's Values table shows, and the time of the
        /// last discharge point that the slot stored.
        /// </summary>
        public string[] DischargeDuration() => OnGui(() =>
        {
            var args = new object[1];
            Call(MainForm, "TryGetSelectedAnalysisTab", args);
            var table = (System.Data.DataTable)((DataGridView)Field(args[0], "dataGridViewResultsBatteryDischarge")).DataSource;
            var shown = table.Rows.Cast<System.Data.DataRow>().Single(row => (string)row["Attribute"] == "Discharge duration")["Value"];
            return new[] { (string)shown, BelnoRo.Core.Utils.GetDurationString(TimeSpan.FromMilliseconds(Slot().AnalysisResults.GetDischargerData().Last().TimeMS)) };
        });

        /// <summary>
        /// The text of the slot's progress log.
        /// </summary>
        public string Messages() => OnGui(() =>
        {
            var args = new object[1];
            return (bool)Call(MainForm, "TryGetSelectedAnalysisTab", args) ? ((RichTextBox)Field(args[0], "richTextBoxMessages")).Text : "";
        });

        /// <summary>
        /// The menu item's start dialog (the one that lists the stored profiles), from a ready slot:
        /// picks the stored profile and clicks Start.
        /// </summary>
        private void StartFromDialog(string menuItem, string profile)
        {
            LeaveReady();
            Click(menuItem);
            var form = Window("BasicMeasurement");
            PickStoredProfile(form, profile);
            Later(((Button)Field(form, "btStart")).PerformClick);
        }

        /// <summary>
        /// Actions > Start measurement: picks the stored profile in the start dialog and clicks Start;
        /// returns the discharge steps that the slot runs one after the other until the discharge
        /// ends (bounded), then the state the slot ends in; runTimes gets the longest run time (ms)
        /// seen of each of those steps.
        /// </summary>
        public string[] StartStoredProfile(string profile, out double[] runTimes)
        {
            StartFromDialog("startMeasurementToolStripMenuItem", profile);
            WaitState(60000, GuiBatteryState.Discharging);
            var run = new System.Collections.Generic.List<int>();
            var times = new System.Collections.Generic.List<double>();
            var watch = Stopwatch.StartNew();
            // read off the GUI thread, which a busy machine holds up longer than a step lasts
            var slot = OnGui(() => Slot());
            while (watch.ElapsedMilliseconds < 120000 && slot.CurrentGUIState == GuiBatteryState.Discharging)
            {
                var queue = slot.DischargeLogic?.DischargeStepQueue;
                var step = queue?.CurrentStep ?? -1;
                if (step >= 0 && (run.Count == 0 || run[run.Count - 1] != step))
                {
                    run.Add(step);
                    times.Add(0);
                }
                if (step >= 0)
                    times[times.Count - 1] = Math.Max(times[times.Count - 1], queue.StepRunTime);
                Thread.Sleep(10);
            }
            runTimes = times.ToArray();
            return run.Select(s => s.ToString()).Concat(new[] { WaitState(60000, GuiBatteryState.AnalysisComplete, GuiBatteryState.Error) }).ToArray();
        }

        /// <summary>
        /// Actions > Quick test: picks the stored profile in the quick test's dialog and clicks Start;
        /// waits for the result dialog (QuickTestResult) and returns its overall result and internal
        /// resistance, then closes it.
        /// </summary>
        public string[] RunQuickTest(string profile)
        {
            StartFromDialog("quickTestToolStripMenuItem1", profile);
            var result = WaitFor(() => OpenForm("QuickTestResult"), "the quick test's result", 120000);
            return OnGui(() =>
            {
                var shown = new[] { ((Label)Field(result, "lbOverallResult")).Text, ((Label)Field(result, "rtlbInternalResistance")).Text };
                result.Close();
                return shown;
            });
        }

        /// <summary>
        /// Actions > Quick test with the stored profile; while its result dialog shows, the test is
        /// marked incomplete, as the slot marks one that ended without a resistance, and the dialog
        /// is shown once more: the message it then shows (null: none). Both dialogs are closed.
        /// </summary>
        public string IncompleteQuickTestMessage(string profile)
        {
            StartFromDialog("quickTestToolStripMenuItem1", profile);
            var result = WaitFor(() => OpenForm("QuickTestResult"), "the quick test's result", 120000);
            OnGui(() => Slot().AnalysisResults.MarkInvalid = true);
            Later(() => ((Form)Activator.CreateInstance(result.GetType(), Any, null, new[] { Slot(), Field(result, "_tabPage") }, null)).ShowDialog());
            var message = Answer("OK", 30000);
            // The dialog shown last is closed first, as its modal loop runs inside the other's.
            foreach (var form in OnGui(() => Application.OpenForms.Cast<Form>().Where(f => f.GetType() == result.GetType()).Reverse().ToList()))
            {
                OnGui(() => form.Close());
                WaitClosed(form);
            }
            return message;
        }

        /// <summary>
        /// Picks the single measurement of the start dialog's test type panel (its radio button),
        /// switches pre-charge and recharge off (Change the measurement process) and clicks Start;
        /// returns the measurement that the slot runs and the state it ends in (bounded).
        /// </summary>
        public string[] RunSingleMeasurement(string name)
        {
            var form = OpenStartDialog();
            OnGui(() =>
            {
                var radios = Descend((Control)Field(form, "gbTestType")).OfType<RadioButton>().ToArray();
                radios.First(r => ((BelnoRo.Core.Plugins.ISingleMeasurementPlugin)r.Tag).Name == name).Checked = true;
                var capacity = (NumericUpDown)Field(form, "numRatedCapacity");
                capacity.Value = Math.Max(capacity.Minimum, capacity.Value / 4);
                foreach (var box in Descend(form).OfType<CheckBox>().Where(c => c.Name == "cbChangeMeasurementProcess" || c.Name == "cbDoPreCharge" || c.Name == "cbDoReCharge"))
                    box.Checked = box.Name == "cbChangeMeasurementProcess";
            });
            Later(((Button)Field(form, "btStart")).PerformClick);
            while (WaitFor(() => OpenForm("MessageBoxForm") != null ? "box" : Slot().CurrentGUIState == GuiBatteryState.Discharging ? "" : null, "the discharge") == "box")
                Answer("Yes");
            return new[] { OnGui(() => Slot().AnalysisParameters.Measurement.Name), WaitState(600000, GuiBatteryState.AnalysisComplete, GuiBatteryState.Error) };
        }

        private static System.Collections.Generic.IEnumerable<Control> Descend(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descend(x)));

        /// <summary>
        /// Leaves the slot as the tests find it: a running measurement stopped, the slot reset to
        /// ready for analysis, no dialog left open.
        /// </summary>
        public void LeaveReady()
        {
            foreach (var name in new[] { "MessageBoxForm", "GenerateMeasurementProfile", "BasicMeasurement" })
                OnGui(() => { OpenForm(name)?.Close(); return ""; });
            if (OnGui(() => Slot().AllowedCommands.CanStop && Slot().IsBusy))
                ClickAndAnswer("stopMeasurementToolStripMenuItem", DialogResult.Yes);
            if (OnGui(() => Slot().CurrentGUIState) != GuiBatteryState.ReadyForAnalysis)
            {
                Thread.Sleep(1000);
                if (OnGui(() => Slot().CurrentGUIState) != GuiBatteryState.ReadyForAnalysis)
                    ClickAndAnswer("resetSlotStateToolStripMenuItem1", DialogResult.Yes);
            }
            WaitState(60000, GuiBatteryState.ReadyForAnalysis);
        }
    }
}
