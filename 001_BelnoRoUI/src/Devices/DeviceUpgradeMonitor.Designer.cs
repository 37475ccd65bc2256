namespace BelnoRo.UI.Devices
{
    partial class DeviceUpgradeMonitor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceUpgradeMonitor));
            this.pbImage = new System.Windows.Forms.PictureBox();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lbWarning = new System.Windows.Forms.Label();
            this.lbDeviceSerial = new System.Windows.Forms.Label();
            this.lbDeviceLocation = new System.Windows.Forms.Label();
            this.gbDeviceInfo = new System.Windows.Forms.GroupBox();
            this.lbLocation = new System.Windows.Forms.Label();
            this.lbSerial = new System.Windows.Forms.Label();
            this.lbStatusMessage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
            this.gbDeviceInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbImage
            // 
            resources.ApplyResources(this.pbImage, "pbImage");
            this.pbImage.BackColor = System.Drawing.Color.White;
            this.pbImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbImage.Name = "pbImage";
            this.pbImage.TabStop = false;
            // 
            // pbProgress
            // 
            resources.ApplyResources(this.pbProgress, "pbProgress");
            this.pbProgress.Maximum = 70;
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Step = 1;
            // 
            // lbWarning
            // 
            resources.ApplyResources(this.lbWarning, "lbWarning");
            this.lbWarning.ForeColor = System.Drawing.Color.Red;
            this.lbWarning.Name = "lbWarning";
            // 
            // lbDeviceSerial
            // 
            resources.ApplyResources(this.lbDeviceSerial, "lbDeviceSerial");
            this.lbDeviceSerial.Name = "lbDeviceSerial";
            // 
            // lbDeviceLocation
            // 
            resources.ApplyResources(this.lbDeviceLocation, "lbDeviceLocation");
            this.lbDeviceLocation.Name = "lbDeviceLocation";
            // 
            // gbDeviceInfo
            // 
            resources.ApplyResources(this.gbDeviceInfo, "gbDeviceInfo");
            this.gbDeviceInfo.Controls.Add(this.lbLocation);
            this.gbDeviceInfo.Controls.Add(this.lbSerial);
            this.gbDeviceInfo.Controls.Add(this.lbDeviceSerial);
            this.gbDeviceInfo.Controls.Add(this.lbDeviceLocation);
            this.gbDeviceInfo.Name = "gbDeviceInfo";
            this.gbDeviceInfo.TabStop = false;
            // 
            // lbLocation
            // 
            resources.ApplyResources(this.lbLocation, "lbLocation");
            this.lbLocation.ForeColor = System.Drawing.Color.Green;
            this.lbLocation.Name = "lbLocation";
            // 
            // lbSerial
            // 
            resources.ApplyResources(this.lbSerial, "lbSerial");
            this.lbSerial.ForeColor = System.Drawing.Color.Green;
            this.lbSerial.Name = "lbSerial";
            // 
            // lbStatusMessage
            // 
            resources.ApplyResources(this.lbStatusMessage, "lbStatusMessage");
            this.lbStatusMessage.Name = "lbStatusMessage";
            // 
            // DeviceUpgradeMonitor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbStatusMessage);
            this.Controls.Add(this.gbDeviceInfo);
            this.Controls.Add(this.lbWarning);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.pbImage);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceUpgradeMonitor";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DeviceUpgradeMonitor_FormClosed);
            this.Shown += new System.EventHandler(this.DeviceUpgradeMonitor_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
            this.gbDeviceInfo.ResumeLayout(false);
            this.gbDeviceInfo.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pbImage;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label lbWarning;
        private System.Windows.Forms.Label lbDeviceSerial;
        private System.Windows.Forms.Label lbDeviceLocation;
        private System.Windows.Forms.GroupBox gbDeviceInfo;
        private System.Windows.Forms.Label lbLocation;
        private System.Windows.Forms.Label lbSerial;
        private System.Windows.Forms.Label lbStatusMessage;




    }
}
