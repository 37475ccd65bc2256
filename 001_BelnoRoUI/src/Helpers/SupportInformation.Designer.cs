namespace BelnoRo.UI.Helpers
{
    partial class SupportInformation
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportInformation));
            this.btOK = new System.Windows.Forms.Button();
            this.lbSupportMail = new System.Windows.Forms.Label();
            this.llbSupportMail = new System.Windows.Forms.LinkLabel();
            this.btStartAeroAdmin = new System.Windows.Forms.Button();
            this.rtbSystemInformation = new System.Windows.Forms.RichTextBox();
            this.lbSystemInformation = new System.Windows.Forms.Label();
            this.btCopyAll = new System.Windows.Forms.Button();
            this.llbQuestionsAndAnswers = new System.Windows.Forms.LinkLabel();
            this.lbFaq = new System.Windows.Forms.Label();
            this.btHelp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // lbSupportMail
            // 
            resources.ApplyResources(this.lbSupportMail, "lbSupportMail");
            this.lbSupportMail.Name = "lbSupportMail";
            // 
            // llbSupportMail
            // 
            resources.ApplyResources(this.llbSupportMail, "llbSupportMail");
            this.llbSupportMail.Name = "llbSupportMail";
            this.llbSupportMail.TabStop = true;
            this.llbSupportMail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llbSupportMail_LinkClicked);
            // 
            // btStartAeroAdmin
            // 
            resources.ApplyResources(this.btStartAeroAdmin, "btStartAeroAdmin");
            this.btStartAeroAdmin.Name = "btStartAeroAdmin";
            this.btStartAeroAdmin.UseVisualStyleBackColor = true;
            this.btStartAeroAdmin.Click += new System.EventHandler(this.btStartAeroAdmin_Click);
            // 
            // rtbSystemInformation
            // 
            resources.ApplyResources(this.rtbSystemInformation, "rtbSystemInformation");
            this.rtbSystemInformation.Name = "rtbSystemInformation";
            this.rtbSystemInformation.ReadOnly = true;
            // 
            // lbSystemInformation
            // 
            resources.ApplyResources(this.lbSystemInformation, "lbSystemInformation");
            this.lbSystemInformation.Name = "lbSystemInformation";
            // 
            // btCopyAll
            // 
            resources.ApplyResources(this.btCopyAll, "btCopyAll");
            this.btCopyAll.Name = "btCopyAll";
            this.btCopyAll.UseVisualStyleBackColor = true;
            this.btCopyAll.Click += new System.EventHandler(this.btCopyAll_Click);
            // 
            // llbQuestionsAndAnswers
            // 
            resources.ApplyResources(this.llbQuestionsAndAnswers, "llbQuestionsAndAnswers");
            this.llbQuestionsAndAnswers.Name = "llbQuestionsAndAnswers";
            this.llbQuestionsAndAnswers.TabStop = true;
            this.llbQuestionsAndAnswers.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llbQuestionsAndAnswers_LinkClicked);
            // 
            // lbFaq
            // 
            resources.ApplyResources(this.lbFaq, "lbFaq");
            this.lbFaq.Name = "lbFaq";
            // 
            // btHelp
            // 
            resources.ApplyResources(this.btHelp, "btHelp");
            this.btHelp.Name = "btHelp";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // SupportInformation
            // 
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btOK;
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.llbQuestionsAndAnswers);
            this.Controls.Add(this.lbFaq);
            this.Controls.Add(this.btCopyAll);
            this.Controls.Add(this.lbSystemInformation);
            this.Controls.Add(this.rtbSystemInformation);
            this.Controls.Add(this.btStartAeroAdmin);
            this.Controls.Add(this.llbSupportMail);
            this.Controls.Add(this.lbSupportMail);
            this.Controls.Add(this.btOK);
            this.Name = "SupportInformation";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Label lbSupportMail;
        private System.Windows.Forms.LinkLabel llbSupportMail;
        private System.Windows.Forms.Button btStartAeroAdmin;
        private System.Windows.Forms.RichTextBox rtbSystemInformation;
        private System.Windows.Forms.Label lbSystemInformation;
        private System.Windows.Forms.Button btCopyAll;
        private System.Windows.Forms.LinkLabel llbQuestionsAndAnswers;
        private System.Windows.Forms.Label lbFaq;
        private System.Windows.Forms.Button btHelp;
    }
}
