/*
 * Hosts a MeasurementFileListControl that fills a closable tab page. The control's open-file
 * requests are passed up through OnOpenFileClick, and pressing close disposes the page.
 */
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI.Measurements
{
	internal class MeasurementFileListTapPage : TabPageEx
	{
		#region Properties

		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				// return
				var cp = base.CreateParams;
				// Only this one bit is cleared, and the other extended-style flags built by the
				// base class are kept.
				cp.ExStyle &= ~0x02000000;  // Turn off WS_EX_COMPOSITED
				return cp;
			}
		}

		#endregion

		#region Fields

		MeasurementFileListControl _control;

		#endregion

		#region Events

		internal delegate void OpenFileClick(string[] fileList);
		internal OpenFileClick OnOpenFileClick;

		#endregion

		#region Construct / Destruct

		public MeasurementFileListTapPage()
		{
			// The control must be created here, before its callback is wired below, or that
			// assignment would hit a null field.
			InitializeCompontents();
			ShowCloseButton = true;
			ImageIndex = (int)Ribbon.PageImage.MeasurementList;

			// OnOpenFileClick is read at each click, so subscribers attached after construction
			// still get the file list, and the call is skipped when nobody has subscribed.
			_control.OnOpenFileClick = (string[] fileList) =>
			{
				// ripple down
				OnOpenFileClick?.Invoke(fileList);
			};
		}

		#endregion

		#region Functions >> Construct

		private void InitializeCompontents()
		{
			InitializeTabPage();
		}

		private void InitializeTabPage()
		{
			this.Text = BelnoRo.Text.Strings.AllMeasurementsTitle;

			_control = new MeasurementFileListControl
			{
				Dock = System.Windows.Forms.DockStyle.Fill
			};

			Controls.Add(_control);
		}

		#endregion

		#region Functions

		public override void OnClosePressed()
		{
			// close and dispose
			Dispose();
		}

		internal void RefreshFileList()
		{
			// done by default
		}

		#endregion
	}
}
