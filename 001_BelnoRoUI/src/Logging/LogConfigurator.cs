/*
 * Builds a dialog for viewing and changing a logger's level for each log source. The constructor
 * fills a master combo with every Level value. It then adds one label-and-combo row per Source
 * value, preselects each combo from the logger's current filter and tags it with its source.
 * Changing a row's combo writes that level straight into the logger filter. The master button
 * copies the master choice into every row, so it reaches the filter through the same per-row
 * handler. Rows stack downward from a running vertical offset, and that offset also sets the
 * window height at the end.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;

namespace BelnoRo.UI.Logging
{
    internal sealed class LogConfigurator : Form
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Y position for the next row. It starts below the master controls and grows by 25 per
        /// row, so after the last row it equals the client height the form needs.
        /// </summary>
        private int _heightOffset = 35;
        private IContainer components;
        private Label lbAll;
        private ComboBox cbAll;
        private Button btAll;

        public LogConfigurator(ILogger logger)
        {
            this._logger = logger;
            this.BeginIgnoreDPI();
            InitializeComponent();
            cbAll.Items.AddRange(Enum.GetValues(typeof(Level)).Cast<object>().ToArray());
            // Makes the second Level value the master's default choice.
            cbAll.SelectedIndex = 1;
            Text = Core.Utils.Format(Text, logger.ToString());

            foreach (var source in Enum.GetValues(typeof(Source)).Cast<Source>().ToArray())
            {
                ShowLogSettings(source, logger.Filter.Filter[source]);
            }

            // Keeps the current width and uses the final offset as the height: with three sources,
            // 35 + 3 × 25 = 110.
            ClientSize = new Size(Width, _heightOffset);
        }

        private void ShowLogSettings(Source source, Level level)
        {
            var label = new Label
            {
                Text = source.ToString(),
                Location = new Point(10, _heightOffset),
                AutoSize = true,
            };
            var cb = new ComboBox();
            cb.Items.AddRange(Enum.GetValues(typeof(Level)).Cast<object>().ToArray());
            cb.SelectedItem = level;
            cb.Location = new Point(190, _heightOffset);
            cb.Tag = source;
            // Subscribed only after SelectedItem is set, so loading the current level does not
            // call SetSourceLevel back into the filter.
            cb.SelectedValueChanged += cb_SelectedValueChanged;

            Controls.Add(label);
            Controls.Add(cb);

            _heightOffset += 25;
        }

        private void cb_SelectedValueChanged(object sender, EventArgs args)
        {
            var cb = sender as ComboBox;
            if (cb == null) return;

            // The Tag holds the row's Source and the items are boxed Level values, so both casts
            // match what ShowLogSettings stored.
            var source = (Source)cb.Tag;
            var level = (Level)cb.SelectedItem;
            _logger.Filter.SetSourceLevel(source, level);
        }

        private void btAll_Click(object sender, EventArgs e)
        {
            // Excludes the master combo itself; the other combos in Controls are the per-source
            // rows, and each assignment goes through cb_SelectedValueChanged to update the filter.
            foreach (var cb in Controls.Cast<Control>().Where(cb => cb is ComboBox && cb != cbAll))
                (cb as ComboBox).SelectedItem = cbAll.SelectedItem;
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(LogConfigurator));
            this.lbAll = new System.Windows.Forms.Label();
            this.cbAll = new System.Windows.Forms.ComboBox();
            this.btAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbAll
            // 
            resources.ApplyResources(this.lbAll, "lbAll");
            this.lbAll.Name = "lbAll";
            // 
            // cbAll
            // 
            this.cbAll.FormattingEnabled = true;
            resources.ApplyResources(this.cbAll, "cbAll");
            this.cbAll.Name = "cbAll";
            // 
            // btAll
            // 
            resources.ApplyResources(this.btAll, "btAll");
            this.btAll.Name = "btAll";
            this.btAll.UseVisualStyleBackColor = true;
            this.btAll.Click += new System.EventHandler(this.btAll_Click);
            // 
            // LogConfigurator
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btAll);
            this.Controls.Add(this.cbAll);
            this.Controls.Add(this.lbAll);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "LogConfigurator";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
