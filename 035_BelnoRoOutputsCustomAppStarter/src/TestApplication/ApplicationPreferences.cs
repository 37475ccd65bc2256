/*
 * A settings dialog that loads CustomAppSettings from "test.settings" in the working directory
 * when that file exists. It shows that object's settings UI under a single tree node and lets the
 * user save it back as XML, cancel, or test-run the app starter with it. ChangePropertiesTo swaps
 * the UI shown in the panel and tracks it in _currentSettings. CloseWindow calls Finished on every
 * registered UI before closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.UISupport;
using BelnoRo.Outputs.CustomAppStarter.GUI;
using BelnoRo.Outputs.CustomAppStarter.Settings;
using BelnoRo.Text;

namespace BelnoRo.Outputs.CustomAppStarter.TestApplication
{
    internal partial class ApplicationPreferences : Form
    {
        private readonly Dictionary<TreeNode, PluginSettings> _settingUIs = new Dictionary<TreeNode, PluginSettings>();

        private readonly CustomAppSettings _settings = new CustomAppSettings();

        public ApplicationPreferences()
        {
            this.BeginIgnoreDPI();

            InitializeComponent();
            if (File.Exists("test.settings"))
            {
                using (var sr = new StreamReader(File.OpenRead("test.settings")))
                {
                    // This replaces the default settings object, so it must run before
                    // InitializeSettingsTreeView, which hands _settings to the SettingsUI.
                    _settings = CustomAppSettings.ParseXML(sr.ReadToEnd());
                }
            }

            InitializeSettingsTreeView();
        }

        private ISettingsUI _currentSettings;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // This relies on the constructor having selected a node, which is what sets
            // _currentSettings.
            _currentSettings.SetSplitter(10);
        }

        private void InitializeSettingsTreeView()
        {
            var activePluginNode = AddPlugin(tvSettingsOverview.Nodes, new SettingsUI("Custom App Settings", _settings), null);

            tvSettingsOverview.ExpandAll();
            ChangePropertiesTo(activePluginNode);
        }

        private TreeNode AddPlugin(TreeNodeCollection parent, ISettingsUI ui, string guid)
        {
            var node = new TreeNode(ui.NodeName);
            // Dictionary.Add throws on a duplicate key, but each TreeNode here is newly created.
            _settingUIs.Add(node, new PluginSettings(guid, ui));
            parent.Add(node);
            return node;
        }

        private void ChangePropertiesTo(TreeNode node)
        {
            if (node == null)
            {
                return;
            }

            // Any exception, such as a node missing from _settingUIs, is swallowed and the dialog
            // keeps running.
            try
            {
                var settingsUI = _settingUIs[node].UI;
                ((Control)settingsUI).Dock = DockStyle.Fill;
                // The previous UI is told it is being left before it is removed; on the first call
                // there is none.
                _currentSettings?.UnSelected();
                settingsPanel.Controls.Clear();
                settingsPanel.Controls.Add((Control)settingsUI);
                _currentSettings = settingsUI;
                settingsUI.SetSplitter(10);
                settingsUI.Selected();
            }
            catch (Exception)
            {
            }
        }

        private void tvSettingsOverview_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only leaf nodes switch the shown settings.
            if (e.Node.Nodes.Count > 0)
            {
                return;
            }

            ChangePropertiesTo(e.Node);
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            CloseWindow();
        }

        private void Save()
        {
            try
            {
                if (File.Exists("test.settings"))
                {
                    // The old file is deleted first because File.OpenWrite does not truncate, so
                    // shorter XML would otherwise leave old trailing bytes.
                    File.Delete("test.settings");
                }

                using (var sw = new StreamWriter(File.OpenWrite("test.settings")))
                {
                    sw.Write(_settings.GetXML());
                }
            }
            catch (Exception ex)
            {
#pragma warning disable IDE0003 // Remove qualification
                System.Windows.Forms.MessageBox.Show(this, ex.Message, Strings.FailedToSaveSettings, MessageBoxButtons.OK, MessageBoxIcon.Error);
#pragma warning restore IDE0003 // Remove qualification
            }
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            Save();
            // The window closes even if saving failed, after the error box is dismissed.
            CloseWindow();
        }

        private void CloseWindow()
        {
            foreach (var ui in _settingUIs.Values)
            {
                ui.UI.Finished();
            }

            Close();
        }

        private void btTestRun_Click(object sender, EventArgs e)
        {
            btTestRun.Enabled = false;
            var customApp = new CustomAppStarter();
            // The current in-memory settings are used, so unsaved edits take effect in the test
            // run.
            customApp.ParseSettingsXML(_settings.GetXML());
            customApp.ProcessResultData(null, new AnalysisParameters(), new ResultData(), new ResultPathInfo(), null);
            btTestRun.Enabled = true;
        }
    }
}
