using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.StateMachine;

namespace BelnoRo.Tests.UI
{
    /// <summary>
    /// The base of the runners that work in the application domain of the shared demo program: reads
    /// and acts on the main window's GUI thread, finds its open windows and its battery slots, waits
    /// for what it shows and answers its message boxes.
    /// </summary>
    public abstract class GuiRunner : MarshalByRefObject
    {
        protected const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        protected const string DemoSlot = "DemoAnalyzer A";

        public override object InitializeLifetimeService() => null;

        protected static Form MainForm => (Form)typeof(Program).GetProperty("MainForm", Any).GetValue(null);

        /// <summary>
        /// The field of the owner's type or of one of its base types.
        /// </summary>
        protected static object Field(object owner, string name)
        {
            var type = owner.GetType();
            while (type.GetField(name, Any) == null)
                type = type.BaseType;
            return type.GetField(name, Any).GetValue(owner);
        }

        protected static T Field<T>(object owner, string name) => (T)Field(owner, name);

        protected static object Call(object owner, string name, params object[] args) => owner.GetType().GetMethod(name, Any).Invoke(owner, args);

        protected static T OnGui<T>(Func<T> action) => (T)MainForm.Invoke(action);

        protected static void OnGui(Action action) => MainForm.Invoke(action);

        /// <summary>
        /// Queues an action on the GUI thread, for clicks that open a modal dialog.
        /// </summary>
        protected static void Later(Action action) => MainForm.BeginInvoke(action);

        protected static Form OpenForm(string typeName) => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == typeName && f.Visible);

        /// <summary>
        /// Waits until what is read on the GUI thread is not null; after the bound it throws, naming
        /// what was waited for, the slots' states and the open windows.
        /// </summary>
        protected static T WaitFor<T>(Func<T> read, string what, int timeoutMs = 60000) where T : class
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                var value = OnGui(read);
                if (value != null)
                    return value;
                Thread.Sleep(200);
            }
            throw new TimeoutException("Waited in vain for " + what + "; slots: " + OnGui(() => string.Join(", ", SlotRows().Select(row =>
            {
                var slot = SlotOf(row);
                return slot?.Name + " " + slot?.CurrentGUIState + " " + slot?.AllowedCommands?.AllowedCommands;
            }))) + "; open: " + OnGui(() => string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name))));
        }

        protected static Form Window(string typeName) => WaitFor(() => OpenForm(typeName), typeName);

        protected static void WaitClosed(Form form) => WaitFor(() => form.Visible ? null : "", "closing " + form.GetType().Name);

        /// <summary>
        /// Clicks the button of the message box that opens within the bound and waits until the box
        /// has closed; returns its message, or null when none opened.
        /// </summary>
        protected static string Answer(string button, int timeoutMs = 60000)
        {
            Form box;
            try
            {
                box = WaitFor(() => OpenForm("MessageBoxForm"), "a message box", timeoutMs);
            }
            catch (TimeoutException)
            {
                return null;
            }
            var text = OnGui(() =>
            {
                box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
                return Field<string>(box, "msgbox_text");
            });
            WaitClosed(box);
            return text;
        }

        private static IEnumerable<ListViewItem> SlotRows() => ((ListView)MainForm.Controls.Find("listViewDevices", true).Single()).Items.Cast<ListViewItem>()
            .Where(item => item.GetType().Name == "MeasurementSlotListItem");

        private static BatterySlot SlotOf(ListViewItem row) => (BatterySlot)row.GetType().GetProperty("BatterySlot", Any).GetValue(row);

        /// <summary>
        /// The battery slot of the device list (the demo analyzer's unless named), or null while it is
        /// not listed; read on the GUI thread.
        /// </summary>
        protected static BatterySlot Slot(string name = DemoSlot) => SlotRows().Select(SlotOf).FirstOrDefault(slot => slot?.Name == name);

        /// <summary>
        /// Selects the slot's row in the device list, as the user's click does; returns the slot, or
        /// null while it is not listed. Runs on the GUI thread.
        /// </summary>
        protected static BatterySlot ClickSlot(string name = DemoSlot)
        {
            var row = SlotRows().FirstOrDefault(item => SlotOf(item)?.Name == name);
            if (row != null)
                row.Selected = true;
            return row == null ? null : SlotOf(row);
        }

        /// <summary>
        /// Whether the slot's analysis has ended (complete or in error), after its report.
        /// </summary>
        protected static bool Finished(BatterySlot slot) => slot.CurrentGUIState == GuiBatteryState.AnalysisComplete || slot.CurrentGUIState == GuiBatteryState.Error;

        /// <summary>
        /// Picks a stored battery profile in the dialog that lists them (BasicMeasurement, the start
        /// dialog and the quick test's): the voltage range of the profile, then the profile, whose
        /// only test type and charger the dialog selects; waits until the profile store holds it.
        /// </summary>
        protected static void PickStoredProfile(Form form, string profile) => WaitFor(() =>
        {
            var stored = BatteryDB.GetAll().FirstOrDefault(b => b.ModelName == profile);
            if (stored == null)
                return null;
            var voltages = (ComboBox)Field(form, "cbNominalVoltage");
            voltages.SelectedItem = voltages.Items.Cast<BelnoRo.Core.Data.VoltageRange>().First(r => r.StartVoltage <= stored.NominalVoltage && stored.NominalVoltage <= r.StopVoltage);
            var batteries = (ListBox)Field(Field(form, "simpleMeasurementProfileSelectionPanel1"), "lboxBatteries");
            return batteries.SelectedItem = batteries.Items.Cast<object>().First(b => b.ToString() == profile);
        }, "the stored profile " + profile);
    }
}
