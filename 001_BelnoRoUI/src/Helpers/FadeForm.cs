/*
 * When built with useInOut set, the form fades in from transparent on load and fades out before it
 * closes. Each 25 ms timer tick moves Opacity by 25/1000 = 0.025, so a fade takes about 40 ticks,
 * roughly one second. The first close is cancelled to start the fade-out; at zero opacity the tick
 * calls Close again, which then goes through because Opacity is no longer above 0.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
	internal class FadeForm : Form
	{
		private Timer _timer1;
		private IContainer components;
		private readonly bool _useInOut;
		private bool _fadingIn;

		public FadeForm() : this(false)
		{
		}

		public FadeForm(bool useInOut)
		{
			this._useInOut = useInOut;
			this.InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad( e);
			if (!this._useInOut || DesignMode) return;
			this._fadingIn = true;
			this.Opacity = 0.0;
			this._timer1.Enabled = true;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing( e);
			if (e.Cancel || !this._useInOut || !(this.Opacity > 0.0)) return;
			this._fadingIn = false;
			this._timer1.Enabled = true;
			e.Cancel = true;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (FadeForm));
			this._timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			this._timer1.Interval = 25;
			this._timer1.Tick += new System.EventHandler(this.timer1_Tick);
			resources.ApplyResources(this, "$this");
			this.Name = "FadeForm";
			this.ResumeLayout(false);
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			if (!this._fadingIn)
			{
				this.Opacity -= this._timer1.Interval/1000.0;
				if (this.Opacity > 0.0)
				{
					this._timer1.Enabled = true;
				}
				else
				{
					this._timer1.Enabled = false;
					this.Close();
				}
			}
			else
			{
				this.Opacity += this._timer1.Interval/1000.0;
				this._timer1.Enabled = this.Opacity < 1.0;
				this._fadingIn = this.Opacity < 1.0;
			}
		}
	}
}
