// Stand-in for the ExceptionReporter library (a dialog that shows and reports an application's
// exceptions), which no registry here serves: the settings of the dialog that BelnoRo sets.
namespace ExceptionReporting
{
    public class ExceptionReportConfig
    {
        public string TitleText { get; set; } = "Exception Report";
        public string CompanyName { get; set; }
        public string ContactEmail { get; set; }
        public string WebUrl { get; set; }
        public string EmailReportAddress { get; set; }

        /// <summary>
        /// With full detail the stack traces are shown, else only the messages.
        /// </summary>
        public bool ShowFullDetail { get; set; }

        /// <summary>
        /// Adds a line with the company, e-mail and web address under the exceptions.
        /// </summary>
        public bool ShowContactTab { get; set; }

        // The plain dialog has no tabs or button icons; these are kept for the caller.
        public bool ShowAssembliesTab { get; set; }
        public bool ShowButtonIcons { get; set; }
        public bool ShowConfigTab { get; set; }
        public bool ShowExceptionsTab { get; set; }
        public bool ShowGeneralTab { get; set; }
        public bool ShowSysInfoTab { get; set; }
    }
}
