/*
 * Shows a window for editing one battery slot's debug variables in a property grid, and for saving
 * them under a preset name or loading a stored preset. The preset combo box holds a "<default>"
 * entry followed by every stored preset. Saving writes the edited settings under the combo text,
 * reloads the list and reselects the matching entry. It also appends a command to the window's
 * system menu and intercepts that command in WndProc to pass the presets folder to Process.Start.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

using System.IO;
using System.Linq;

using BelnoRo.Logic;
using BelnoRo.Logic.DebugSupport;
using BelnoRo.Logic.Preferences;

using static BelnoRo.Core.Utils;


namespace BelnoRo.UI.Helpers
{
    public class DebugSupport : Form
    {
        private const int WM_SYSCOMMAND = 0x112;

        // menu operations flags
        private const int MF_STRING = 0x00000000;
        private const int MF_SEPERATOR = 0x00000800;

        /// <summary>
        /// Command identifier given to the appended system menu item and matched again against the
        /// WParam of WM_SYSCOMMAND.
        /// </summary>
        private const int EnableDebugMenu = 3;

        /// <summary>
        /// Text of the current-preset label as set by the designer, later used as a format with the
        /// preset name as its argument.
        /// </summary>
        private readonly string _currentPresetFormat;
        private DebugVariables? _currentSettings;

        private IContainer components;
        private PropertyGrid debugVariables;
        private Button btSave;
        private ComboBox cbPresets;
        private Label lbDebugPresets;
        private Button btLoadPresets;
        private Label lbCurrentPreset;

        /// <summary>
        /// Order matters here. The controls must exist before the label text is captured, and the
        /// presets must be listed before the settings are shown, so that the title refresh can
        /// select the matching entry.
        /// </summary>
        public DebugSupport(IBatterySlot batterySlot)
        {
            this.InitializeComponent();

            this._currentPresetFormat = this.lbCurrentPreset.Text;

            this.BatterySlot = batterySlot;
            
            this.LoadTitle();
            this.LoadPresets();

            this.SetDebugSettings(DebugPresetFile.Current(this.BatterySlot));
        }

        private void LoadTitle()
        {
            this.Text = Format("{0}: {1}", this.Text, this.BatterySlot.Name);
        }

        private void SetDebugSettings(DebugVariables variables)
        {
            this._currentSettings = variables;
            this.debugVariables.SelectedObject = this._currentSettings;
            this.UpdateCurrentTitle();
        }

        /// <summary>
        /// Reloading the list resets the selection to &lt;default&gt;, so the title refresh
        /// afterwards reselects the entry just saved, by its name.
        /// </summary>
        private void btSave_Click(object sender, EventArgs e)
        {
            this._currentSettings!.Name = this.cbPresets.Text;
            this._currentSettings!.Save();

            this.LoadPresets();
            this.UpdateCurrentTitle();
        }

        

        private void btLoadPresets_Click(object sender, EventArgs e)
        {
            if (!(this.cbPresets.SelectedItem is DebugPresetFile file))
            {
                return;
            }

            this.SetDebugSettings(file.Variables!);
        }

        private void LoadPresets()
        {
            LoadComboBox(this.cbPresets, DebugPresetFile.AllPresets);
        }

        /// <summary>
        /// Index 0 always holds the &lt;default&gt; placeholder string, and the list ends with that
        /// entry selected; autocomplete suggestions come from each preset's ToString.
        /// </summary>
        private static void LoadComboBox(ComboBox cb, object[] list)
        {
            cb.BeginUpdate();
            cb.Items.Clear();
            cb.AutoCompleteCustomSource.Clear();

            cb.Items.Add("<default>");

            cb.Items.AddRange(list);
            cb.AutoCompleteCustomSource.AddRange(list.Select(obj => obj.ToString()).ToArray());

            cb.SelectedIndex = 0;
            cb.EndUpdate();
        }

        internal IBatterySlot BatterySlot { get; }

        /// <summary>
        /// Selects the last combo entry whose preset name equals the current settings' name; the
        /// &lt;default&gt; string is skipped, and with no match the selection stays as it is.
        /// </summary>
        private void UpdateCurrentTitle()
        {
            this.lbCurrentPreset.Text = Format(this._currentPresetFormat, this._currentSettings!.Name);

            foreach (object item in this.cbPresets.Items)
            {
                if ((item is DebugPresetFile file) && file.Name == this._currentSettings.Name)
                {
                    this.cbPresets.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Typing a name with any invalid file name character, e.g. '/', disables Save; Load stays
        /// disabled until an entry is selected from the list again.
        /// </summary>
        private void cbPresets_TextChanged(object sender, EventArgs e)
        {
            bool allowSave = true;

            string presetName = this.cbPresets.Text;
            for (int i = 0; i < presetName.Length; i++)
            {
                char c = presetName[i];

                if (Path.GetInvalidFileNameChars().Contains(c))
                {
                    allowSave = false;
                }
            }

            this.btSave.Enabled = allowSave;
            this.btLoadPresets.Enabled = false;
        }
        /// <summary>
        /// Save is off for the &lt;default&gt; entry and Load is off for index 0, so only a stored
        /// preset can be loaded.
        /// </summary>
        private void cbPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.btSave.Enabled = this.cbPresets.Text != "<default>";
            this.btLoadPresets.Enabled = this.cbPresets.SelectedIndex != 0;
        }

        /// <summary>
        /// Runs each time a handle is created, after the base class, so a recreated window gets the
        /// separator and the item appended again.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            IntPtr systemMenu = SafeNativeMethods.GetSystemMenu(this.Handle, false);


            SafeNativeMethods.AppendMenu(systemMenu, MF_SEPERATOR /*flags*/, IntPtr.Zero /*the item ID*/, string.Empty/*the text of the item*/);
            SafeNativeMethods.AppendMenu(systemMenu, MF_STRING, new IntPtr(EnableDebugMenu), "&Browse Debug Presets" /*the text of the item*/);            
        }

        protected override void WndProc(ref Message m)
        {
            if (!HandleSystemMenu(ref m))
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Returns true only for the appended item's command, which then skips the default
        /// handling; every other message goes on to the base WndProc.
        /// </summary>
        private static bool HandleSystemMenu(ref Message m)
        {
            if (m.Msg != WM_SYSCOMMAND || (int)m.WParam != EnableDebugMenu)
            {
                return false;
            }

            Process.Start(Settings.DebugPresetsDataFolder);

            return true;
        }
        


        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BelnoRo.UI.Helpers.DebugSupport));
            this.debugVariables = new System.Windows.Forms.PropertyGrid();
            this.btSave = new System.Windows.Forms.Button();
            this.cbPresets = new System.Windows.Forms.ComboBox();
            this.lbDebugPresets = new System.Windows.Forms.Label();
            this.btLoadPresets = new System.Windows.Forms.Button();
            this.lbCurrentPreset = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // debugVariables
            // 
            resources.ApplyResources(this.debugVariables, "debugVariables");
            this.debugVariables.Name = "debugVariables";
            // 
            // btSave
            // 
            resources.ApplyResources(this.btSave, "btSave");
            this.btSave.Name = "btSave";
            this.btSave.UseVisualStyleBackColor = true;
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // cbPresets
            // 
            resources.ApplyResources(this.cbPresets, "cbPresets");
            this.cbPresets.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbPresets.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.cbPresets.FormattingEnabled = true;
            this.cbPresets.Name = "cbPresets";
            this.cbPresets.SelectedIndexChanged += new System.EventHandler(this.cbPresets_SelectedIndexChanged);
            this.cbPresets.TextChanged += new System.EventHandler(this.cbPresets_TextChanged);
            // 
            // lbDebugPresets
            // 
            resources.ApplyResources(this.lbDebugPresets, "lbDebugPresets");
            this.lbDebugPresets.Name = "lbDebugPresets";
            // 
            // btLoadPresets
            // 
            resources.ApplyResources(this.btLoadPresets, "btLoadPresets");
            this.btLoadPresets.Name = "btLoadPresets";
            this.btLoadPresets.UseVisualStyleBackColor = true;
            this.btLoadPresets.Click += new System.EventHandler(this.btLoadPresets_Click);
            // 
            // lbCurrentPreset
            // 
            resources.ApplyResources(this.lbCurrentPreset, "lbCurrentPreset");
            this.lbCurrentPreset.Name = "lbCurrentPreset";
            // 
            // DebugSupport
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbCurrentPreset);
            this.Controls.Add(this.btLoadPresets);
            this.Controls.Add(this.lbDebugPresets);
            this.Controls.Add(this.cbPresets);
            this.Controls.Add(this.btSave);
            this.Controls.Add(this.debugVariables);
            this.Name = "DebugSupport";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private class SafeNativeMethods
        {
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern IntPtr GetSystemMenu(IntPtr windowHandle, bool revert);

            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern bool AppendMenu(IntPtr menuHandle, int flags, IntPtr idNewItem, string newItem);

            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            public static extern bool InsertMenu(IntPtr menuHandle, int position, int flags, IntPtr idNewItem, string newItem);
        }
    }
}
