namespace BelnoRo.UI.Devices
{
	partial class DeviceUpgradePrompt
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceUpgradePrompt));
			this.pbImage = new System.Windows.Forms.PictureBox();
			this.lbDeviceSerial = new System.Windows.Forms.Label();
			this.lbDeviceLocation = new System.Windows.Forms.Label();
			this.gbDeviceInfo = new System.Windows.Forms.GroupBox();
			this.rtlbLocation = new System.Windows.Forms.Label();
			this.rtlbSerial = new System.Windows.Forms.Label();
			this.btUpdate = new System.Windows.Forms.Button();
			this.btLater = new System.Windows.Forms.Button();
			this.lbUpdateInfo = new System.Windows.Forms.Label();
			this.rtlbNewVersion = new System.Windows.Forms.Label();
			this.rtlbCurrentVersion = new System.Windows.Forms.Label();
			this.lbCurrentVersion = new System.Windows.Forms.Label();
			this.lbNewVersion = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
			this.gbDeviceInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// pbImage
			// 
			this.pbImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.pbImage, "pbImage");
			this.pbImage.Name = "pbImage";
			this.pbImage.TabStop = false;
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
			this.gbDeviceInfo.Controls.Add(this.rtlbNewVersion);
			this.gbDeviceInfo.Controls.Add(this.rtlbCurrentVersion);
			this.gbDeviceInfo.Controls.Add(this.lbCurrentVersion);
			this.gbDeviceInfo.Controls.Add(this.lbNewVersion);
			this.gbDeviceInfo.Controls.Add(this.rtlbLocation);
			this.gbDeviceInfo.Controls.Add(this.rtlbSerial);
			this.gbDeviceInfo.Controls.Add(this.lbDeviceSerial);
			this.gbDeviceInfo.Controls.Add(this.lbDeviceLocation);
			resources.ApplyResources(this.gbDeviceInfo, "gbDeviceInfo");
			this.gbDeviceInfo.Name = "gbDeviceInfo";
			this.gbDeviceInfo.TabStop = false;
			// 
			// rtlbLocation
			// 
			resources.ApplyResources(this.rtlbLocation, "rtlbLocation");
			this.rtlbLocation.ForeColor = System.Drawing.Color.Green;
			this.rtlbLocation.Name = "rtlbLocation";
			// 
			// rtlbSerial
			// 
			resources.ApplyResources(this.rtlbSerial, "rtlbSerial");
			this.rtlbSerial.ForeColor = System.Drawing.Color.Green;
			this.rtlbSerial.Name = "rtlbSerial";
			// 
			// btUpdate
			// 
			resources.ApplyResources(this.btUpdate, "btUpdate");
			this.btUpdate.Name = "btUpdate";
			this.btUpdate.UseVisualStyleBackColor = true;
			this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
			// 
			// btLater
			// 
			resources.ApplyResources(this.btLater, "btLater");
			this.btLater.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btLater.Name = "btLater";
			this.btLater.UseVisualStyleBackColor = true;
			this.btLater.Click += new System.EventHandler(this.btLater_Click);
			// 
			// lbUpdateInfo
			// 
			resources.ApplyResources(this.lbUpdateInfo, "lbUpdateInfo");
			this.lbUpdateInfo.ForeColor = System.Drawing.Color.Red;
			this.lbUpdateInfo.Name = "lbUpdateInfo";
			// 
			// rtlbNewVersion
			// 
			resources.ApplyResources(this.rtlbNewVersion, "rtlbNewVersion");
			this.rtlbNewVersion.ForeColor = System.Drawing.Color.Green;
			this.rtlbNewVersion.Name = "rtlbNewVersion";
			// 
			// rtlbCurrentVersion
			// 
			resources.ApplyResources(this.rtlbCurrentVersion, "rtlbCurrentVersion");
			this.rtlbCurrentVersion.ForeColor = System.Drawing.Color.Green;
			this.rtlbCurrentVersion.Name = "rtlbCurrentVersion";
			// 
			// lbCurrentVersion
			// 
			resources.ApplyResources(this.lbCurrentVersion, "lbCurrentVersion");
			this.lbCurrentVersion.Name = "lbCurrentVersion";
			// 
			// lbNewVersion
			// 
			resources.ApplyResources(this.lbNewVersion, "lbNewVersion");
			this.lbNewVersion.Name = "lbNewVersion";
			// 
			// DeviceUpgradePrompt
			// 
			this.AcceptButton = this.btUpdate;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btLater;
			this.Controls.Add(this.lbUpdateInfo);
			this.Controls.Add(this.btLater);
			this.Controls.Add(this.btUpdate);
			this.Controls.Add(this.gbDeviceInfo);
			this.Controls.Add(this.pbImage);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DeviceUpgradePrompt";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
			this.gbDeviceInfo.ResumeLayout(false);
			this.gbDeviceInfo.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.PictureBox pbImage;
		private System.Windows.Forms.Label lbDeviceSerial;
		private System.Windows.Forms.Label lbDeviceLocation;
		private System.Windows.Forms.GroupBox gbDeviceInfo;
		private System.Windows.Forms.Label rtlbLocation;
		private System.Windows.Forms.Label rtlbSerial;
		private System.Windows.Forms.Button btUpdate;
		private System.Windows.Forms.Button btLater;
		private System.Windows.Forms.Label lbUpdateInfo;
		private System.Windows.Forms.Label rtlbNewVersion;
		private System.Windows.Forms.Label rtlbCurrentVersion;
		private System.Windows.Forms.Label lbCurrentVersion;
		private System.Windows.Forms.Label lbNewVersion;
	}
}
