/*
 * Base for forms that each run on their own background thread with a private message loop.
 * CreateBackgroundThread starts the thread, optionally as STA, and the caller blocks on a
 * FormCreationWaiter until the form is handed back. On the new thread the language is applied, the
 * factory builds the form, and the form is named after the thread, shown and given OnStart. The
 * thread then pumps messages until disposing the form releases a semaphore. Stop closes the form
 * from any thread by marshalling onto the form's own thread.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace BelnoRo.Core.Windows
{
    public abstract class BackgroundThreadForm : Form
    {
        protected BackgroundThreadForm()
        {
            this.InitializeComponent();
        }

        protected static TU CreateBackgroundThread<T, TU>(Func<T, TU> formCreator, T argument, string name, bool makeStaThread) where TU : BackgroundThreadForm
        {
            if (formCreator == null) {
                throw new ArgumentException("formCreator", "must be a valid function");
            }

            var creationWaiter = new FormCreationWaiter<TU>();
            var thread = new Thread(() =>
            {
                BelnoRo.Text.ThreadTranslator.ApplyThreadLanguage();
                RealCreateBackgroundThread(creationWaiter, formCreator, argument, name);
            })
            {
                // As a background thread, it does not keep the process alive at exit.
                IsBackground = true,
            };

            if (makeStaThread)
            {
                thread.SetApartmentState(ApartmentState.STA);
            }
            if (name != null)
            {
                thread.Name = name;
            }

            thread.Start();
            // Returns only after WindowCreated runs on the new thread, so Show and OnStart have
            // already completed.
            creationWaiter.WaitForWindow();
            return creationWaiter.Window;
        }

        private static void RealCreateBackgroundThread<T, TU>(FormCreationWaiter<TU> waiter, Func<T, TU> formCreator, T argument, string name) where TU : BackgroundThreadForm
        {
            var window = formCreator(argument);
            window.ApplyName();
            window.Show();
            window.OnStart();
            waiter.WindowCreated(window);
            window.FetchMessages();
        }

        private void ApplyName()
        {
            // Both the form's Name and its caption take the thread's name, which is null when no
            // name was passed in.
            this.Name = this.Text = Thread.CurrentThread.Name;
        }

        public void Stop()
        {
            if (this.InvokeRequired)
            {
                try {
                    // Invoke throws InvalidOperationException once the form's handle is gone, and
                    // that case counts as already stopped.
                    this.Invoke(new Action(SyncStop));
                } catch (InvalidOperationException) {
                    // form is already closed
                }
            }
            else
            {
                SyncStop();
            }
        }

        private void SyncStop()
        {
            this.OnStop();
            this.Close();
        }

        private void FetchMessages()
        {
            try {
                // Polls the semaphore every millisecond and pumps pending window messages between
                // polls. When Dispose releases the semaphore, the loop ends and the thread
                // returns.
                while (!_backgroundThreadRunning.Wait(1)) {
                    Application.DoEvents();
                }

                _backgroundThreadRunning?.Dispose();
            } catch (ObjectDisposedException) { }
        }

        protected abstract void OnStart();
        protected abstract void OnStop();

        private readonly SemaphoreSlim _backgroundThreadRunning = new SemaphoreSlim(0, 1);
        #region Windows Form Designer generated code

        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing && _backgroundThreadRunning != null) {
                // The release is what lets FetchMessages leave its loop on the form's thread.
                _backgroundThreadRunning.Release();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "BackgroundThreadForm";
        }

        #endregion
    }
}
