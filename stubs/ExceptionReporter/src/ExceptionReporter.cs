// Stand-in for the ExceptionReporter library (a dialog that shows and reports an application's
// exceptions), which no registry here serves: a plain dialog listing the exceptions, with the
// members BelnoRo calls.
using System;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ExceptionReporting
{
    public class ExceptionReporter
    {
        private Form _form;

        public ExceptionReportConfig Config { get; } = new ExceptionReportConfig();

        /// <summary>
        /// Sets every Config property that the application's configuration file names in its
        /// appSettings.
        /// </summary>
        public void ReadConfig()
        {
            foreach (var property in typeof(ExceptionReportConfig).GetProperties())
            {
                var text = ConfigurationManager.AppSettings[property.Name];
                if (text != null)
                    property.SetValue(Config, Convert.ChangeType(text, property.PropertyType));
            }
        }

        /// <summary>
        /// Shows the exceptions in a dialog and returns when it is closed.
        /// </summary>
        public void Show(params Exception[] exceptions)
        {
            var text = string.Join(Environment.NewLine + Environment.NewLine,
                exceptions.Select(e => Config.ShowFullDetail ? e.ToString() : Messages(e)));
            if (Config.ShowContactTab)
                text += Environment.NewLine + Environment.NewLine +
                        string.Join(Environment.NewLine, new[] { Config.CompanyName, Config.ContactEmail, Config.EmailReportAddress, Config.WebUrl }.Where(s => !string.IsNullOrEmpty(s)));

            using (var form = new Form { Text = Config.TitleText, Size = new Size(700, 450), StartPosition = FormStartPosition.CenterScreen })
            {
                var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(new TextBox { Text = text, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill });
                form.Controls.Add(close);
                form.AcceptButton = close;
                _form = form;
                form.ShowDialog();
                _form = null;
            }
        }

        /// <summary>
        /// Closes the dialog, also from another thread.
        /// </summary>
        public void Close()
        {
            var form = _form;
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke(new Action(form.Close));
        }

        private static string Messages(Exception exception)
        {
            return exception == null ? "" : (exception.GetType().Name + ": " + exception.Message + Environment.NewLine + Messages(exception.InnerException)).Trim();
        }
    }
}
