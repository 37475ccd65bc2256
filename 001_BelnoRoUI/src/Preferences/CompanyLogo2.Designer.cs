namespace BelnoRo.UI.Preferences
{
    partial class CompanyLogo
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btRemoveImage;
        private System.Windows.Forms.PictureBox picBoxAdditionalImage;
        private System.Windows.Forms.Button btAddImage;
        private System.Windows.Forms.Button btSave;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.GroupBox gbLogo;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox tbCompanyCountry;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbCompanyCity;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbCompanyPostCode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbCompanyAdres;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbCompanyEmail;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbCompanyName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.BindingSource companyInfoBindingSource;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox gbLanguageSelection;
        private System.Windows.Forms.Label lbLanguage;
        private System.Windows.Forms.ComboBox cboxLanguage;
        private UI.Helpers.FancyCheckbox cbAllowStatisticsSharing;
        private System.Windows.Forms.TextBox tbCompanyWebsite;
        private System.Windows.Forms.Label lbWebsite;
        private UI.Helpers.FancyCheckbox cbBetaTester;
        private System.Windows.Forms.GroupBox gbStatisticsAndSuch;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompanyLogo));
            this.btRemoveImage = new System.Windows.Forms.Button();
            this.picBoxAdditionalImage = new System.Windows.Forms.PictureBox();
            this.btAddImage = new System.Windows.Forms.Button();
            this.btSave = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.gbLogo = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbCompanyWebsite = new System.Windows.Forms.TextBox();
            this.companyInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.lbWebsite = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tbCompanyCountry = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbCompanyCity = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tbCompanyPostCode = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbCompanyAdres = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbCompanyEmail = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbCompanyName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbLanguageSelection = new System.Windows.Forms.GroupBox();
            this.cboxLanguage = new System.Windows.Forms.ComboBox();
            this.lbLanguage = new System.Windows.Forms.Label();
            this.gbStatisticsAndSuch = new System.Windows.Forms.GroupBox();
            this.cbBetaTester = new BelnoRo.UI.Helpers.FancyCheckbox();
            this.cbAllowStatisticsSharing = new BelnoRo.UI.Helpers.FancyCheckbox();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxAdditionalImage)).BeginInit();
            this.gbLogo.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.companyInfoBindingSource)).BeginInit();
            this.gbLanguageSelection.SuspendLayout();
            this.gbStatisticsAndSuch.SuspendLayout();
            this.SuspendLayout();
            // 
            // btRemoveImage
            // 
            this.btRemoveImage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.btRemoveImage, "btRemoveImage");
            this.btRemoveImage.Name = "btRemoveImage";
            this.btRemoveImage.UseVisualStyleBackColor = true;
            this.btRemoveImage.Click += new System.EventHandler(this.btRemoveImage_Click);
            // 
            // picBoxAdditionalImage
            // 
            this.picBoxAdditionalImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.picBoxAdditionalImage, "picBoxAdditionalImage");
            this.picBoxAdditionalImage.Name = "picBoxAdditionalImage";
            this.picBoxAdditionalImage.TabStop = false;
            this.picBoxAdditionalImage.Tag = "The additional picture for this measurement";
            // 
            // btAddImage
            // 
            this.btAddImage.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.btAddImage, "btAddImage");
            this.btAddImage.Name = "btAddImage";
            this.btAddImage.UseVisualStyleBackColor = true;
            this.btAddImage.Click += new System.EventHandler(this.btAddImage_Click);
            // 
            // btSave
            // 
            resources.ApplyResources(this.btSave, "btSave");
            this.btSave.Name = "btSave";
            this.btSave.UseVisualStyleBackColor = true;
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // gbLogo
            // 
            this.gbLogo.Controls.Add(this.picBoxAdditionalImage);
            this.gbLogo.Controls.Add(this.btAddImage);
            this.gbLogo.Controls.Add(this.btRemoveImage);
            this.gbLogo.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(this.gbLogo, "gbLogo");
            this.gbLogo.Name = "gbLogo";
            this.gbLogo.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.tbCompanyWebsite);
            this.groupBox2.Controls.Add(this.lbWebsite);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.tbCompanyCountry);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.tbCompanyCity);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.tbCompanyPostCode);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.tbCompanyAdres);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.tbCompanyEmail);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.tbCompanyName);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // tbCompanyWebsite
            // 
            this.tbCompanyWebsite.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.companyInfoBindingSource, "CompanyWebsite", true));
            this.tbCompanyWebsite.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.tbCompanyWebsite, "tbCompanyWebsite");
            this.tbCompanyWebsite.Name = "tbCompanyWebsite";
            // 
            // companyInfoBindingSource
            // 
            this.companyInfoBindingSource.DataSource = typeof(BelnoRo.Logic.CompanyInfo);
            // 
            // lbWebsite
            // 
            resources.ApplyResources(this.lbWebsite, "lbWebsite");
            this.lbWebsite.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbWebsite.Name = "lbWebsite";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label7.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label7.Name = "label7";
            // 
            // tbCompanyCountry
            // 
            this.tbCompanyCountry.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.companyInfoBindingSource, "CompanyCountry", true));
            this.tbCompanyCountry.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.tbCompanyCountry, "tbCompanyCountry");
            this.tbCompanyCountry.Name = "tbCompanyCountry";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label6.Name = "label6";
            // 
            // tbCompanyCity
            // 
            this.tbCompanyCity.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.companyInfoBindingSource, "CompanyCity", true));
            this.tbCompanyCity.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.tbCompanyCity, "tbCompanyCity");
            this.tbCompanyCity.Name = "tbCompanyCity";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label5.Name = "label5";
            // 
            // tbCompanyPostCode
            // 
            this.tbCompanyPostCode.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.companyInfoBindingSource, "CompanyPostCode", true));
            this.tbCompanyPostCode.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.tbCompanyPostCode, "tbCompanyPostCode");
            this.tbCompanyPostCode.Name = "tbCompanyPostCode";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Name = "label4";
            // 
            // tbCompanyAdres
            // 
            this.tbCompanyAdres.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.companyInfoBindingSource, "CompanyAdres", true));
            this.tbCompanyAdres.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.tbCompanyAdres, "tbCompanyAdres");
            this.tbCompanyAdres.Name = "tbCompanyAdres";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Name = "label3";
            // 
            // tbCompanyEmail
            // 
            this.tbCompanyEmail.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.companyInfoBindingSource, "CompanyEmail", true));
            this.tbCompanyEmail.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.tbCompanyEmail, "tbCompanyEmail");
            this.tbCompanyEmail.Name = "tbCompanyEmail";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Name = "label2";
            // 
            // tbCompanyName
            // 
            this.tbCompanyName.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.companyInfoBindingSource, "CompanyName", true));
            this.tbCompanyName.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.tbCompanyName, "tbCompanyName");
            this.tbCompanyName.Name = "tbCompanyName";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Name = "label1";
            // 
            // gbLanguageSelection
            // 
            resources.ApplyResources(this.gbLanguageSelection, "gbLanguageSelection");
            this.gbLanguageSelection.Controls.Add(this.cboxLanguage);
            this.gbLanguageSelection.Controls.Add(this.lbLanguage);
            this.gbLanguageSelection.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbLanguageSelection.Name = "gbLanguageSelection";
            this.gbLanguageSelection.TabStop = false;
            // 
            // cboxLanguage
            // 
            this.cboxLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxLanguage.FormattingEnabled = true;
            resources.ApplyResources(this.cboxLanguage, "cboxLanguage");
            this.cboxLanguage.Name = "cboxLanguage";
            // 
            // lbLanguage
            // 
            resources.ApplyResources(this.lbLanguage, "lbLanguage");
            this.lbLanguage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbLanguage.Name = "lbLanguage";
            // 
            // gbStatisticsAndSuch
            // 
            resources.ApplyResources(this.gbStatisticsAndSuch, "gbStatisticsAndSuch");
            this.gbStatisticsAndSuch.Controls.Add(this.cbBetaTester);
            this.gbStatisticsAndSuch.Controls.Add(this.cbAllowStatisticsSharing);
            this.gbStatisticsAndSuch.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.gbStatisticsAndSuch.Name = "gbStatisticsAndSuch";
            this.gbStatisticsAndSuch.TabStop = false;
            // 
            // cbBetaTester
            // 
            resources.ApplyResources(this.cbBetaTester, "cbBetaTester");
            this.cbBetaTester.Checked = false;
            this.cbBetaTester.Description = resources.GetString("cbBetaTester.Description");
            this.cbBetaTester.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbBetaTester.Name = "cbBetaTester";
            this.cbBetaTester.Title = "Yes! I want to be a beta tester";
            this.cbBetaTester.CheckedChanged += new System.EventHandler(this.cbBetaTester_CheckedChanged);
            // 
            // cbAllowStatisticsSharing
            // 
            this.cbAllowStatisticsSharing.Checked = false;
            this.cbAllowStatisticsSharing.Description = "These will only be send to BelnoRo, this will help us improve the ap" +
    "plication significantly.";
            this.cbAllowStatisticsSharing.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.cbAllowStatisticsSharing, "cbAllowStatisticsSharing");
            this.cbAllowStatisticsSharing.Name = "cbAllowStatisticsSharing";
            this.cbAllowStatisticsSharing.Title = "Allow anonymous application statistics collection.";
            // 
            // CompanyLogo
            // 
            this.AcceptButton = this.btSave;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.gbStatisticsAndSuch);
            this.Controls.Add(this.gbLanguageSelection);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.gbLogo);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btSave);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CompanyLogo";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.picBoxAdditionalImage)).EndInit();
            this.gbLogo.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.companyInfoBindingSource)).EndInit();
            this.gbLanguageSelection.ResumeLayout(false);
            this.gbLanguageSelection.PerformLayout();
            this.gbStatisticsAndSuch.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
