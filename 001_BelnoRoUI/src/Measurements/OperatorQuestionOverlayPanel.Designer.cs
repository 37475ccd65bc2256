using System.Drawing;
using System.Windows.Forms;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.UI.Measurements
{
	public partial class OperatorQuestionOverlayPanel : OverlayPanel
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
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperatorQuestionOverlayPanel));
			this.lbMessage = new System.Windows.Forms.Label();
			this.innerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// innerPanel
			// 
			this.innerPanel.Controls.Add(this.lbMessage);
			resources.ApplyResources(this.innerPanel, "innerPanel");
			// 
			// lbMessage
			// 
			resources.ApplyResources(this.lbMessage, "lbMessage");
			this.lbMessage.Name = "lbMessage";
			// 
			// OperatorQuestionOverlayPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "OperatorQuestionOverlayPanel";
			this.innerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private Label lbMessage;
	}
}
