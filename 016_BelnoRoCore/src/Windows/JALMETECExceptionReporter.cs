/*
 * Shows exceptions that arrive through the Logger's exception hook in a reporter dialog on a
 * dedicated STA thread. Each exception is wrapped with its log message and added to a shared bag.
 * The first one starts the dialog thread. A later one arriving while a dialog is open sets
 * _noClearList and closes that dialog, so the thread's loop reopens it with the longer list. After
 * a dialog closes without such an interruption, the list is cleared. The dialog shows the product
 * title, contact details and every detail tab.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using BelnoRo.Core.Logging;
using BelnoRo.Core.WebServices;
using ExceptionReporting;
using ThreadTranslator = BelnoRo.Text.ThreadTranslator;

namespace BelnoRo.Core.Windows
{
    public class JALMETECExceptionReporter : ExceptionReporter
    {
        /// <summary> Waits for the open form to be closed </summary>
        /// <param name="unhook"></param>
        public static void WaitForDialogClose(bool unhook)
        {
            // With unhook set, a running dialog thread is aborted rather than awaited, and the
            // hook is removed afterwards. Without it, the call only blocks until the dialog thread
            // ends.
            if (unhook) {
                if (_thread?.IsAlive ?? false) {
                    _thread.Abort();
                }
            }

            _thread?.Join();

            if (!unhook) {
                return;
            }
            Logger.ExceptionHook -= Logger_ExceptionHook;
            _hooked = false;
        }

        public static void HookExceptionReporter(bool uploadExceptionViaWeb)
        {
            // The flag stops repeated calls from subscribing the handler twice. A later call only
            // updates the upload setting.
            if (!_hooked) {
                Logger.ExceptionHook += Logger_ExceptionHook;
            }
            _hooked = true;
            _uploadExceptionViaWeb = uploadExceptionViaWeb;
        }

        private static void Logger_ExceptionHook(System.Exception exception, string stackTrace, string message)
        {
            // Only expose web-service exceptions when we upload them via the web-service
            if (_uploadExceptionViaWeb && !(exception is WebServiceInternalException)) {
                return;
            }

            // Wrapping makes the log message the outer message and keeps the original exception as
            // InnerException.
            Exceptions.Add(new System.Exception(message, exception));

            // We have already shown one exception form this is to often
            if (_reporter != null) {
                // A dialog is open: closing it with _noClearList set makes ShowExceptionForms show
                // it again with this exception included.
                DoExpandExceptions();
            }
            else if (!(_thread?.IsAlive ?? false)) {
                // A thread is started only when none is alive. If a thread is alive but _reporter
                // is not yet set, the exception just waits in the bag for the next dialog.
                _thread = Utils.StartGlobalThread(ShowExceptionForms, "Exception Reporter", true, ApartmentState.STA);
            }
        }

        private static void ShowExceptionForms()
        {
            // A dialog closed to take in later exceptions is shown again with the longer list.
            do {
                TryShowExceptionForm();
            } while (_noClearList);
            // Resetting _reporter means the next hooked exception starts a new thread instead of
            // closing a dialog.
            _reporter = null;
        }

        private static void DoExpandExceptions()
        {
            _noClearList = true;
            _reporter.Close();
        }

        private static void TryShowExceptionForm()
        {
            ThreadTranslator.ApplyThreadLanguage();
            try {
                // The flag is cleared before showing. If DoExpandExceptions sets it while the
                // dialog is up, the list is kept and the loop shows the dialog again.
                _noClearList = false;

                _reporter = new JALMETECExceptionReporter();
                _reporter.Show(Exceptions.ToArray());
                if (!_noClearList)
                {
                    ClearExceptionList();
                }
            }
            catch (System.Exception)
            {
                // Just swallow everything
            }
        }

        private static void ClearExceptionList()
        {
            // Empties the bag by taking items until IsEmpty reports that none are left.
            while (!Exceptions.IsEmpty)
            {
                System.Exception ex;
                Exceptions.TryTake(out ex);
            }
        }

        private static readonly ConcurrentBag<System.Exception> Exceptions = new ConcurrentBag<System.Exception>();

        private static JALMETECExceptionReporter _reporter;
        private static volatile bool _hooked;
        private static volatile bool _noClearList;
        private static volatile bool _uploadExceptionViaWeb;

        private static Thread _thread;

        public JALMETECExceptionReporter()
        {
            // The reporter's configuration is read first, and the settings below then override the
            // title, tabs, contact and mail values.
            base.ReadConfig();

            this.SetFormConfig();
            this.SetContactInfo();
            this.SetMailConfig();
        }

        private void SetFormConfig()
        {
            // Prefixes the product name to whatever title the configuration supplied.
            base.Config.TitleText = "BelnoRo " + base.Config.TitleText;
            base.Config.ShowAssembliesTab = true;
            base.Config.ShowButtonIcons = true;
            base.Config.ShowConfigTab = true;
            base.Config.ShowExceptionsTab = true;
            base.Config.ShowFullDetail = true;
            base.Config.ShowGeneralTab = true;
            base.Config.ShowSysInfoTab = true;
        }

        private void SetContactInfo()
        {
            base.Config.CompanyName = "BelnoRo";
            base.Config.ContactEmail = "support@vendor.example";
            base.Config.WebUrl = "www.vendor.example";
            base.Config.ShowContactTab = true;
        }

        private void SetMailConfig()
        {
            base.Config.EmailReportAddress = "support+exception@vendor.example";
        }
    }
}
