using System.ComponentModel;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Measurements.StopMeasurement
{
    /// <summary>
    /// Settings dialog of the stop step: the number of cycles after which the battery test stops.
    /// </summary>
    public class SettingsForm : Form
    {
        private InvariantCultureNumericUpDown numStopCount;
        private Label lbStopCount;
        private Button btnCancel;
        private Button btnOK;

        public SettingsForm(IMeasurementPlugin plugin, DeviceRatings ratings, IBatteryParameters battery)
        {
            InitializeComponent();
            Text += $" ({plugin.Name})";
        }

        public StopSettings Settings
        {
            get { return new StopSettings { StopCount = (short)numStopCount.Value }; }
            set { numStopCount.SetValueClipped(value.StopCount); }
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SettingsForm));
            numStopCount = new InvariantCultureNumericUpDown();
            lbStopCount = new Label();
            btnCancel = new Button();
            btnOK = new Button();
            ((ISupportInitialize)numStopCount).BeginInit();
            SuspendLayout();
            // 
            // numStopCount
            // 
            resources.ApplyResources(numStopCount, "numStopCount");
            numStopCount.Minimum = 1;
            numStopCount.Maximum = short.MaxValue;
            numStopCount.Name = "numStopCount";
            // 
            // lbStopCount
            // 
            resources.ApplyResources(lbStopCount, "lbStopCount");
            lbStopCount.Name = "lbStopCount";
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Name = "btnOK";
            btnOK.UseVisualStyleBackColor = true;
            // 
            // SettingsForm
            // 
            AcceptButton = btnOK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            Controls.Add(numStopCount);
            Controls.Add(lbStopCount);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "SettingsForm";
            ShowInTaskbar = false;
            ((ISupportInitialize)numStopCount).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
