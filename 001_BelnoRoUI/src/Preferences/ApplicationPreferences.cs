/*
 * Builds a preferences dialog with a tree of settings pages on the left and one editor on the
 * right. Each tree leaf maps through _settingUIs to an ISettingsUI and an optional plugin GUID,
 * and clicking a leaf swaps that editor into settingsPanel. Edits go to _newSettings, a clone of
 * Settings.Current, so the live settings change only when Save writes each plugin's XML into the
 * clone and passes it to Settings.SetNewSettings. Save and Cancel both end in CloseWindow, which
 * calls Finished on every registered editor before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using BelnoRo.Logic.Preferences;
using BelnoRo.Text;
using ApplicationSettings = BelnoRo.Logic.Preferences.ApplicationSettings;

namespace BelnoRo.UI.Preferences
{
    internal partial class ApplicationPreferences : Form
    {
        private ApplicationSettings _newSettings;
        /// <summary>
        /// Editor now shown in settingsPanel; the constructor sets it by selecting a node, and
        /// OnLoad relies on that.
        /// </summary>
        private ISettingsUI _currentSettings;
        private readonly TreeNode _outputModules;
        private readonly TreeNode _printModules;
        private readonly TreeNode _bmsModules;
        private readonly TreeNode _backupModules;

        /// <summary>
        /// Only leaf nodes are keys; the four category nodes are never added.
        /// </summary>
        private readonly Dictionary<TreeNode, PluginSettings> _settingUIs = new Dictionary<TreeNode, PluginSettings>();

        /// <summary>
        /// GUID is null for the core application editor, which tells Save to skip it.
        /// </summary>
        private struct PluginSettings
        {
            public PluginSettings(string guid, ISettingsUI ui)
            {
                UI = ui;
                GUID = guid;
            }

            public ISettingsUI UI { get; }
            public string GUID { get; }
        }

        public ApplicationPreferences()
        {
            this.BeginIgnoreDPI();
            InitializeComponent();
            _outputModules = new TreeNode(Strings.settingsCatOutputModules);
            _printModules = new TreeNode(Strings.settingsCatPrintModules);
            _bmsModules = new TreeNode(Strings.settingsCatBMSModules);
            _backupModules = new TreeNode(Strings.settingsCatBackupModules);

            InitializeSettingsTreeView();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _currentSettings.SetSplitter(10);
        }

        private void InitializeSettingsTreeView()
        {
            //Plugin's
            foreach (var plugin in PluginManager.GetOutputGenerators())
                AddPlugin(_outputModules.Nodes, plugin.SettingsUI, plugin.SettingsGUID);

            foreach (var plugin in PluginManager.GetOutputPrinters())
                AddPlugin(_printModules.Nodes, plugin.SettingsUI, plugin.SettingsGUID);

            // BMS plugins get a handler built from the current settings, before the clone below
            // exists.
            foreach (var plugin in PluginManager.GetBMSPlugins(Settings.Current.GetNewSettingsHandler()))
                AddPlugin(_bmsModules.Nodes, plugin.SettingsUI, plugin.SettingsGUID);

            foreach (var plugin in PluginManager.GetBackupPlugins())
                AddPlugin(_backupModules.Nodes, plugin.SettingsUI, plugin.SettingsGUID);

            // The clone is made after the plugin editors exist and is emptied of plugin entries;
            // Save refills one entry per plugin from its editor.
            _newSettings = Core.Utils.Clone(Settings.Current);
            _newSettings.ClearPluginSettings();

            // The core editor receives _newSettings itself, so its edits land in the clone
            // directly.
            var rootNode = AddPlugin(tvSettingsOverview.Nodes, new ApplicationCoreSettingsUI(_newSettings), null);

            tvSettingsOverview.Nodes.Add(_outputModules);
            tvSettingsOverview.Nodes.Add(_printModules);
            tvSettingsOverview.Nodes.Add(_bmsModules);
            tvSettingsOverview.Nodes.Add(_backupModules);
            tvSettingsOverview.ExpandAll();

            // Shows the core editor first, which also sets _currentSettings before OnLoad uses it.
            ChangePropertiesTo(rootNode);
        }

        private TreeNode AddPlugin(TreeNodeCollection parent, ISettingsUI ui, string guid)
        {
            var node = new TreeNode(ui.NodeName);
            _settingUIs.Add(node, new PluginSettings(guid, ui));
            parent.Add(node);
            return node;
        }

        //draws UI
        void ChangePropertiesTo(TreeNode node)
        {
            if (node == null) return;
            try
            {
                // A category with no plugins has no children, passes the click filter and throws
                // KeyNotFoundException here; the catch swallows it and the previous editor stays
                // shown.
                var pluginSettings = _settingUIs[node];

                var proxy = pluginSettings.UI;

                ((Control)proxy).Dock = DockStyle.Fill;
                // The old editor is told it is leaving before the panel is cleared.
                _currentSettings?.UnSelected();
                settingsPanel.Controls.Clear();
                settingsPanel.Controls.Add((Control)proxy);

                _currentSettings = proxy;
                proxy.SetSplitter(10);
                proxy.Selected();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void tvSettingsOverview_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Category nodes that hold plugins are skipped; only leaves switch the editor.
            if (e.Node.Nodes.Count > 0)
                return;
             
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
                foreach (var plugin in _settingUIs.Values.Where(ps => ps.GUID != null))
                {
                    _newSettings.SetPluginSettings(plugin.GUID, plugin.UI.GetCurrentXML());
                }

                Settings.SetNewSettings(_newSettings);
            }
            catch (Exception ex)
            {
                // The error is shown, and btSave_Click still closes the window afterwards.
                MessageBox.Show(this, ex.Message, Strings.FailedToSaveSettings, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            Save();
            CloseWindow();
        }

        private void CloseWindow()
        {
            // Every editor gets Finished, whether it was shown or not, on both Save and Cancel.
            foreach (var settings in _settingUIs.Values)
                settings.UI.Finished();
            Close();
        }
    }

    internal class ApplicationCoreSettingsUI : ISettingsUI
    {
        public ApplicationCoreSettingsUI(ApplicationSettings settings)
        {
            SelectedObject = settings;
        }

        public override void Selected() { }
        public override void UnSelected() { }
        public override string NodeName => Strings.settingsCatApplicationSettings;
        public override string GetCurrentXML() => null;
        public override void Finished() { }
    }
}
