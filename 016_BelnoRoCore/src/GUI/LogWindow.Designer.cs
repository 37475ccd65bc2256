namespace BelnoRo.Core.GUI
{
    partial class LogWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof(LogWindow) );
            this.rtbScrollLog = new System.Windows.Forms.RichTextBox();
            this.cbDebugLevel = new System.Windows.Forms.ComboBox();
            this.lbDebugLevel = new System.Windows.Forms.Label();
            this.btFollow = new System.Windows.Forms.Button();
            this.btClear = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rtbScrollLog
            // 
            this.rtbScrollLog.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
            | System.Windows.Forms.AnchorStyles.Left )
            | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.rtbScrollLog.Font = new System.Drawing.Font( "Lucida Console", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.rtbScrollLog.Location = new System.Drawing.Point( 12, 43 );
            this.rtbScrollLog.Name = "rtbScrollLog";
            this.rtbScrollLog.Size = new System.Drawing.Size( 992, 685 );
            this.rtbScrollLog.TabIndex = 0;
            this.rtbScrollLog.Text = "";
            // 
            // cbDebugLevel
            // 
            this.cbDebugLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDebugLevel.FormattingEnabled = true;
            this.cbDebugLevel.Location = new System.Drawing.Point( 86, 12 );
            this.cbDebugLevel.Name = "cbDebugLevel";
            this.cbDebugLevel.Size = new System.Drawing.Size( 148, 21 );
            this.cbDebugLevel.TabIndex = 1;
            this.cbDebugLevel.SelectedIndexChanged += new System.EventHandler( this.cbDebugLevel_SelectedIndexChanged );
            // 
            // lbDebugLevel
            // 
            this.lbDebugLevel.AutoSize = true;
            this.lbDebugLevel.Location = new System.Drawing.Point( 12, 15 );
            this.lbDebugLevel.Name = "lbDebugLevel";
            this.lbDebugLevel.Size = new System.Drawing.Size( 68, 13 );
            this.lbDebugLevel.TabIndex = 2;
            this.lbDebugLevel.Text = "Debug Level";
            // 
            // btFollow
            // 
            this.btFollow.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btFollow.Location = new System.Drawing.Point( 900, 10 );
            this.btFollow.Name = "btFollow";
            this.btFollow.Size = new System.Drawing.Size( 104, 23 );
            this.btFollow.TabIndex = 3;
            this.btFollow.Text = "Follow";
            this.btFollow.UseVisualStyleBackColor = true;
            this.btFollow.Click += new System.EventHandler( this.btFollow_Click );
            // 
            // btClear
            // 
            this.btClear.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btClear.Location = new System.Drawing.Point( 790, 10 );
            this.btClear.Name = "btClear";
            this.btClear.Size = new System.Drawing.Size( 104, 23 );
            this.btClear.TabIndex = 4;
            this.btClear.Text = "Clear";
            this.btClear.UseVisualStyleBackColor = true;
            this.btClear.Click += new System.EventHandler( this.btClear_Click );
            // 
            // LogWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 1016, 740 );
            this.Controls.Add( this.btClear );
            this.Controls.Add( this.btFollow );
            this.Controls.Add( this.lbDebugLevel );
            this.Controls.Add( this.cbDebugLevel );
            this.Controls.Add( this.rtbScrollLog );
            this.DoubleBuffered = true;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.Name = "LogWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Log Window";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        private System.Windows.Forms.RichTextBox rtbScrollLog;
        private System.Windows.Forms.ComboBox cbDebugLevel;
        private System.Windows.Forms.Label lbDebugLevel;
        private System.Windows.Forms.Button btFollow;
        private System.Windows.Forms.Button btClear;
    }
}
