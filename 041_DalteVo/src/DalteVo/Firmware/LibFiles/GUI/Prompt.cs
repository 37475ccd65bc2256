using System.Windows.Forms;

namespace DalteVo.Firmware.LibFiles.GUI
{
	/// <summary>
	/// A modal input box with one text line.
	/// </summary>
	public static class Prompt
	{
		/// <summary>
		/// Returns the entered text, or null when the box is cancelled.
		/// </summary>
		public static string Show(Form owner, string text, string caption, string defaultValue)
		{
			using (Form form = new Form { Text = caption, Width = 480, Height = 150, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
			{
				Label label = new Label { Left = 10, Top = 10, Width = 450, Text = text };
				TextBox input = new TextBox { Left = 10, Top = 35, Width = 450, Text = defaultValue };
				Button ok = new Button { Text = "OK", Left = 300, Top = 70, DialogResult = DialogResult.OK };
				Button cancel = new Button { Text = "Cancel", Left = 385, Top = 70, DialogResult = DialogResult.Cancel };
				form.Controls.AddRange(new System.Windows.Forms.Control[] { label, input, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				return form.ShowDialog(owner) == DialogResult.OK ? input.Text : null;
			}
		}
	}
}
