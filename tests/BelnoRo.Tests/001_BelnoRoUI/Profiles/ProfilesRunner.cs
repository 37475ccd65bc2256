using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.UISupport;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Tests.UI.Profiles
{
    /// <summary>
    /// Works in the application domain of the program that ProgramRunner started: clicks the Options
    /// menu's items on the main window's GUI thread and answers the dialogs they open.
    /// </summary>
    public class ProfilesRunner : GuiRunner
    {
        private static void Click(string menuItem) => Later(((ToolStripItem)Field(MainForm, menuItem)).PerformClick);

        private static void Click(Form form, string buttonText) => Later(form.Controls.OfType<Button>().Single(b => b.Text == buttonText).PerformClick);

        /// <summary>
        /// Clicks Options > Administrator mode, answering its confirmation (asked only when switching
        /// it on); returns whether the item is checked and Manage battery profiles is enabled.
        /// </summary>
        public bool[] ClickAdministratorMode(DialogResult answer)
        {
            var on = !Program.AdministratorMode;
            Click("administratorModeToolStripMenuItem");
            if (on)
                Answer(answer.ToString());
            WaitFor(() => OpenForm("MessageBoxForm") == null ? "" : null, "the confirmation to close");
            // the click's handler goes on once the closed box's Show has returned
            var mode = on && answer == DialogResult.Yes;
            WaitFor(() => ((ToolStripMenuItem)Field(MainForm, "administratorModeToolStripMenuItem")).Checked == mode ? "" : null, "the mode to change");
            return OnGui(() => new[] { ((ToolStripMenuItem)Field(MainForm, "administratorModeToolStripMenuItem")).Checked, ((ToolStripItem)Field(MainForm, "manageBatteryProfilesToolStripMenuItem")).Enabled });
        }

        /// <summary>
        /// Clicks Options > Profile licence manager..., enters the licence and clicks OK. Returns the
        /// message shown (null when the dialog closed), then cancels an open dialog; then whether it
        /// stayed open and whether a licence is valid.
        /// </summary>
        public string[] EnterLicence(string username, string licence)
        {
            Click("profileLicenseManagerToolStripMenuItem");
            var form = Window("ProfileLicenseManager");
            OnGui(() => { ((TextBox)Field(form, "_tbUsername")).Text = username; ((TextBox)Field(form, "_tbLicense")).Text = licence; });
            Click(form, "OK");
            var message = WaitFor(() => OpenForm("MessageBoxForm") != null ? "box" : form.Visible ? null : "closed", "the licence check") == "box" ? Answer("OK") : null;
            var stillOpen = OnGui(() => form.Visible);
            if (stillOpen)
                Click(form, "Cancel");
            WaitClosed(form);
            return new[] { message, stillOpen.ToString(), ProfileLicense.HasValidLicense.ToString() };
        }

        /// <summary>
        /// Clicks Options > Manage battery profiles: the window that opens (the licence dialog while
        /// no licence is valid), which is closed as its Cancel closes it; then whether Manage battery
        /// profiles opened after all.
        /// </summary>
        public string[] ClickManageBatteryProfiles()
        {
            Click("manageBatteryProfilesToolStripMenuItem");
            var form = WaitFor(() => OpenForm("ProfileLicenseManager") ?? OpenForm("ManageProfiles"), "the licence dialog");
            OnGui(form.Close);
            WaitClosed(form);
            Thread.Sleep(500);
            return new[] { form.GetType().Name, OnGui(() => OpenForm("ManageProfiles") != null).ToString() };
        }

        /// <summary>
        /// Opens Manage battery profiles as the menu does once the licence is valid (behind the check).
        /// </summary>
        public void OpenManageProfiles() => Later(() => ((Form)Activator.CreateInstance(typeof(Program).Assembly.GetType("BelnoRo.UI.Profiles.ManageProfiles"), true)).ShowDialog(MainForm));

        private static ListBox ProfileList(Form manage) => manage.Controls.OfType<ListBox>().Single();

        public string[] ListedProfiles() => OnGui(() => ProfileList(OpenForm("ManageProfiles")).Items.Cast<object>().Select(o => o.ToString()).ToArray());

        /// <summary>
        /// Selects the profile in the list and clicks the button in one step on the GUI thread: the
        /// list refills when a profile file changes, which drops a selection made before.
        /// </summary>
        private static void ClickFor(Form manage, string name, string buttonText) => Later(() =>
        {
            ProfileList(manage).SelectedItem = ProfileList(manage).Items.Cast<object>().FirstOrDefault(o => o.ToString() == name);
            manage.Controls.OfType<Button>().Single(b => b.Text == buttonText).PerformClick();
        });

        /// <summary>
        /// Clicks Add..., first saves with an empty name (returns the refusal), then with the given
        /// name and a charger voltage, accepting the questions on the values; waits for the list to show it.
        /// </summary>
        public string AddProfile(string name)
        {
            Click(Window("ManageProfiles"), "Add...");
            var form = Window("GenerateMeasurementProfile");
            WaitFor(() => form.GetType().GetProperty("AnalysisParameters").GetValue(form), "the profile dialog");
            Later(() => Call(form, "btStart_Click", form, EventArgs.Empty));
            var refusal = Answer("OK");
            OnGui(() =>
            {
                ((TextBox)Field(form, "txtBatteryIdentification")).Text = name;
                ((NumericUpDown)Field(form, "numRatedChargeVoltage")).Value = 54.6m;
                return "";
            });
            Later(() => Call(form, "btStart_Click", form, EventArgs.Empty));
            while (WaitFor(() => OpenForm("MessageBoxForm") != null ? "box" : form.Visible ? null : "closed", "saving the profile") == "box")
                Answer("Yes");
            WaitFor(() => ListedProfiles().Contains(name) ? "" : null, "the new profile in the list");
            return refusal;
        }

        /// <summary>
        /// Selects the profile, clicks Edit..., sets the pause of its test in Test... and the current
        /// of its charger in Charger..., and closes the dialogs with OK; waits until the profile file
        /// holds both and returns them.
        /// </summary>
        public string[] EditProfile(string name, int pause, decimal current)
        {
            var manage = Window("ManageProfiles");
            ClickFor(manage, name, "Edit...");
            var edit = Window("EditProfile");
            Click(edit, "Test...");
            var test = Window("EditTest");
            OnGui(() => ((NumericUpDown)Field(test, "numPauseBetweenDischargeAndCharge")).Value = pause);
            Later(((Button)Field(test, "btOk")).PerformClick);
            while (WaitFor(() => OpenForm("MessageBoxForm") != null ? "box" : test.Visible ? null : "closed", "the test dialog to close") == "box")
                Answer("Yes");
            Click(edit, "Charger...");
            var charger = Window("EditCharger");
            OnGui(() => ((NumericUpDown)Field(charger, "numNominalCurrent")).Value = current);
            Later(((Button)Field(charger, "btOk")).PerformClick);
            WaitClosed(charger);
            Click(edit, "OK");
            WaitClosed(edit);
            var file = OnGui(() => BatteryDB.GetAll().First(b => b.ModelName == name).FullPath());
            // Edit...'s handler saves the profile once the closed dialog's ShowDialog has returned.
            return WaitFor(() =>
            {
                var stored = BatteryParameters.FileLoad(file, false);
                var values = new[] { stored.AvailableMeasurements[0].PauseBetweenDischargeAndCharge.ToString(), stored.AvailableChargers[0].RatedCurrent.ToString(CultureInfo.InvariantCulture) };
                return values[0] == pause.ToString() ? values : null;
            }, "the profile to be saved");
        }

        /// <summary>
        /// Selects the profile, clicks Delete and answers Yes; waits until the list no longer shows
        /// it and returns whether its file is still there.
        /// </summary>
        public bool DeleteProfile(string name)
        {
            var manage = Window("ManageProfiles");
            var file = OnGui(() => BatteryDB.GetAll().First(b => b.ModelName == name).FullPath());
            ClickFor(manage, name, "Delete");
            Answer("Yes");
            WaitFor(() => ListedProfiles().Contains(name) ? null : "", "the profile to leave the list");
            Click(manage, "OK");
            WaitClosed(manage);
            return File.Exists(file);
        }

        /// <summary>
        /// Deletes the stored copy of a shipped profile and clicks Options > Update battery profiles;
        /// returns the message it shows and whether the profile's file is there again.
        /// </summary>
        public string[] UpdateBatteryProfiles(string shipped)
        {
            var file = OnGui(() => BatteryDB.GetAll().First(b => b.ModelName == shipped).FullPath());
            File.Delete(file);
            Click("updateBatteryProfiles");
            return new[] { Answer("OK"), File.Exists(file).ToString() };
        }

        /// <summary>
        /// Opens Options > Preferences and, on every page of its tree (selected as a click does),
        /// changes one value (undo: takes it back); then clicks Save. Returns each page's name with
        /// its values before and after the change, and the values that the saved settings file gives
        /// a new start (the program's own, or those stored under the plug-in's settings GUID).
        /// </summary>
        public string[][] ChangeEverySettingsPage(bool undo)
        {
            Click("toolStripMenuItemPreferences");
            var form = Window("ApplicationPreferences");
            var pages = OnGui(() =>
            {
                var settingUIs = (IDictionary)Field(form, "_settingUIs");
                return settingUIs.Keys.Cast<TreeNode>().Select(node =>
                {
                    Call(form, "ChangePropertiesTo", node);
                    var settings = settingUIs[node];
                    return (Node: node.FullPath, Guid: (string)settings.GetType().GetProperty("GUID").GetValue(settings),
                        Object: ((ISettingsUI)settings.GetType().GetProperty("UI").GetValue(settings)).SelectedObject);
                }).ToArray();
            });
            var before = OnGui(() =>
            {
                var values = pages.Select(page => Values(page.Object)).ToArray();
                // a plug-in that is an output and a printer shows one settings object on both pages
                foreach (var settings in pages.Select(page => page.Object).Distinct())
                    Change(settings, undo);
                return values;
            });
            Later(((Button)Field(form, "btSave")).PerformClick);
            WaitClosed(form);
            var saved = SavedSettings();
            return pages.Select((page, i) => new[] { page.Node, before[i], Values(page.Object),
                Values(page.Guid == null ? saved : new XmlSerializer(page.Object.GetType()).Deserialize(new StringReader(saved.GetPluginSettings(page.Guid)))) }).ToArray();
        }

        /// <summary>
        /// The settings as the settings file holds them, which the next start reads.
        /// </summary>
        private static ApplicationSettings SavedSettings() => Path.Combine(Settings.ApplicationSettingsPath, "settings.xml").DeserializesFromFile<ApplicationSettings>(FileMode.Open);

        /// <summary>
        /// Switches administrator mode on, saves the administrator mode and the profile selection of
        /// the settings away from their defaults and clicks Options > Reset to default mode; returns
        /// whether administrator mode is then on (the menu item checked, Manage battery profiles
        /// enabled) and the two values that the saved settings hold. Puts the settings back.
        /// </summary>
        public string[] ResetToDefaultMode()
        {
            ClickAdministratorMode(DialogResult.Yes);
            var before = (Settings.Current.AdministratorMode, Settings.Current.ProfileSelectionType);
            try
            {
                Settings.Current.AdministratorMode = true;
                Settings.Current.ProfileSelectionType = ProfileSelectionType.BySerialOrBarcode;
                Settings.Save();
                Click("toolStripMenuItem1");
                WaitFor(() => Program.AdministratorMode ? null : "", "administrator mode to end");
                var saved = SavedSettings();
                return OnGui(() => new[] { ((ToolStripMenuItem)Field(MainForm, "administratorModeToolStripMenuItem")).Checked.ToString(),
                    ((ToolStripItem)Field(MainForm, "manageBatteryProfilesToolStripMenuItem")).Enabled.ToString(), saved.AdministratorMode.ToString(), saved.ProfileSelectionType.ToString() });
            }
            finally
            {
                (Settings.Current.AdministratorMode, Settings.Current.ProfileSelectionType) = before;
                Settings.Save();
            }
        }

        private static IEnumerable<PropertyDescriptor> Properties(object settings) => TypeDescriptor.GetProperties(settings).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable);

        private static string Values(object settings) => string.Join("|", Properties(settings).Select(p => p.Name + "=" + (p.GetValue(settings) is ICollection list ? "count " + list.Count : p.GetValue(settings))));

        /// <summary>
        /// Switches the first yes/no value; else appends to the first text, or adds an entry to the
        /// first list; undo takes that back.
        /// </summary>
        private static void Change(object settings, bool undo)
        {
            var property = Properties(settings).Where(p => !p.IsReadOnly).OrderBy(p => p.PropertyType == typeof(bool) ? 0 : p.PropertyType == typeof(string) ? 1 : 2).First();
            var value = property.GetValue(settings);
            if (value is bool flag)
                property.SetValue(settings, !flag);
            else if (value is string text)
                property.SetValue(settings, undo ? text.Substring(0, text.Length - 2) : text + " x");
            else if (undo)
                ((IList)value).RemoveAt(((IList)value).Count - 1);
            else
                ((IList)value).Add(Activator.CreateInstance(value.GetType().GetGenericArguments()[0]));
        }

        /// <summary>
        /// Opens Options > Company information, enters the company and a logo (as Add... does after
        /// its file dialog) and saves; reopens it and returns what it shows: name, e-mail, website,
        /// whether a logo is shown, and whether the information counts as complete.
        /// </summary>
        public string[] SaveCompanyInformation(string name, string email, string website, string logo)
        {
            Click("companyLogoToolStripMenuItem");
            var form = Window("CompanyLogo");
            OnGui(() =>
            {
                foreach (var (box, text) in new[] { ("tbCompanyName", name), ("tbCompanyEmail", email), ("tbCompanyWebsite", website) })
                {
                    var textBox = (TextBox)Field(form, box);
                    textBox.Text = text;
                    textBox.DataBindings[0].WriteValue();
                }
                Call(form, "SetPicture", logo);
                return "";
            });
            Later(((Button)Field(form, "btSave")).PerformClick);
            WaitClosed(form);
            Click("companyLogoToolStripMenuItem");
            form = Window("CompanyLogo");
            var shown = OnGui(() => new[] { ((TextBox)Field(form, "tbCompanyName")).Text, ((TextBox)Field(form, "tbCompanyEmail")).Text, ((TextBox)Field(form, "tbCompanyWebsite")).Text,
                (((PictureBox)Field(form, "picBoxAdditionalImage")).Image != null).ToString(), new CompanyInfo(true).FullInfoProvided.ToString() });
            Later(((Button)Field(form, "btCancel")).PerformClick);
            WaitClosed(form);
            return shown;
        }

        public string[] CompanyInformation()
        {
            var info = new CompanyInfo(true);
            return new[] { info.CompanyName, info.CompanyEmail, info.CompanyWebsite };
        }

        public byte[] CompanyLogo()
        {
            using (var logo = Settings.GetCompanyLogo())
                return (logo as MemoryStream)?.ToArray();
        }

        /// <summary>
        /// Puts back the company information that a test replaced.
        /// </summary>
        public void RestoreCompanyInformation(string[] info, byte[] logo)
        {
            new CompanyInfo(true) { CompanyName = info[0], CompanyEmail = info[1], CompanyWebsite = info[2] }.Save();
            Settings.SaveCompanyLogo(logo);
        }
    }
}
