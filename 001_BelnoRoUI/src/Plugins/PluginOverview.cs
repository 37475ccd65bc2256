/*
 * Read-only dialog listing the plugins from six PluginManager collections, one list-view group per
 * plugin kind with one row per plugin. The constructor builds the columns from ListViewConfig
 * first and then fills the groups in a fixed order; the single button only closes the form.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;

namespace BelnoRo.UI.Plugins
{
    internal partial class PluginOverview : Form
    {
        /// <summary>
        /// One header per entry, added in this order; each Width comes from the entry's ColumnWidth
        /// choice.
        /// </summary>
        private static readonly PluginListViewHeaderConfig[] ListViewConfig =
        {
            new PluginListViewHeaderConfig("Name", ColumnWidth.LongestText),
            new PluginListViewHeaderConfig("Version", ColumnWidth.LongestText),
            new PluginListViewHeaderConfig("Description", ColumnWidth.LongestText),
            new PluginListViewHeaderConfig("Author", ColumnWidth.LongestText),
            new PluginListViewHeaderConfig("Signed", ColumnWidth.LongestHeader),
            new PluginListViewHeaderConfig("Validated", ColumnWidth.LongestHeader)
        };

        public PluginOverview()
        {
            this.BeginIgnoreDPI();
            InitializeComponent();
            AddColumns();
            GetAllPluginInfo();
        }

        private void AddColumns()
        {
            foreach (var config in ListViewConfig)
            {
                lvPlugins.Columns.Add(CreateColumnHeader(config));
            }
        }

        private static ColumnHeader CreateColumnHeader(PluginListViewHeaderConfig config)
        {
            return new ColumnHeader
            {
                Text = config.Text,
                Width = config.Width
            };
        }

        private void GetAllPluginInfo()
        {
            AddPluginsInfo("Backup Plugins", PluginManager.BackupPlugins);
            AddPluginsInfo("BMS Plugins", PluginManager.BMSPlugins);
            AddPluginsInfo("Print Plugins", PluginManager.PrintPlugins);
            AddPluginsInfo("Output Plugins", PluginManager.OutputPlugins);
            AddPluginsInfo("Measurement Plugins", PluginManager.MeasurementPlugins);
            AddPluginsInfo("Device Driver Plugins", PluginManager.DriverPlugins);
        }

        private void AddPluginsInfo(string groupName, IPluginInfo[] plugins)
        {
            lvPlugins.BeginUpdate();
            // BeginUpdate suspends drawing while the group and its rows are added; an empty
            // collection still adds its group.
            var group = AddGroup(groupName);

            foreach (var info in plugins)
            {
                lvPlugins.Items.Add(new PluginInfoListViewItem(info, group));
            }

            lvPlugins.EndUpdate();
        }

        private ListViewGroup AddGroup(string groupName)
        {
            var group = new ListViewGroup(groupName);
            // These groups follow the one the designer loads from resources, so the list ends up
            // holding seven groups.
            lvPlugins.Groups.Add(@group);
            return @group;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // The button is both Accept and Cancel button with DialogResult Cancel, so Enter and
            // Escape close the form the same way as a click.
            Close();
        }
    }
}
