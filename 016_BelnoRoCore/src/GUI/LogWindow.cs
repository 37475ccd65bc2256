/*
 * Shows logger output in a window that colours each line by level and keeps the caret at the end
 * unless the user has moved it. A creator enforces one window at a time through the static
 * Displayed flag. The form can be shown on the calling thread or on its own background thread.
 * Once the form is shown, AddLogLine is hooked to Logger.WriteHook, and it is unhooked again when
 * closing starts. Lines from other threads are marshalled onto the UI thread with BeginInvoke.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using BelnoRo.Core.Logging;
using BelnoRo.Core.Windows;

namespace BelnoRo.Core.GUI
{
    public partial class LogWindow : BackgroundThreadForm
    {
        public static bool Displayed { get; private set; }

        private Level _logLevel;

        private LogWindow()
        {
            InitializeComponent();
            // Set here rather than in the creator, so any constructed instance blocks further
            // creation until OnClosed clears it.
            Displayed = true;

            cbDebugLevel.Items.AddRange( Enum.GetNames( typeof(Level) ) );
            // Selects the second enum name in value order; this raises SelectedIndexChanged, which
            // initialises _logLevel.
            cbDebugLevel.SelectedIndex = 1;
        }

        public static LogWindow CreateLogWindow() => CreateLogWindow( false );
        public static LogWindow CreateLogWindow( bool createOwnBackgroundThread )
        {
            // Only an open window is checked, so a new one may be created after the previous one
            // has closed.
            if ( Displayed )
                throw new InvalidOperationException( "Can only create one LogWindow per instance" );

            return createOwnBackgroundThread ? CreateStandAloneBackgroundThreadLogWindow() : CreateDefaultLogWindow();
        }

        private static LogWindow CreateDefaultLogWindow()
        {
            var logWindow = FormCreator( null );
            logWindow.Show();
            return logWindow;
        }

        private static LogWindow CreateStandAloneBackgroundThreadLogWindow() => CreateBackgroundThread<object, LogWindow>
        (
            FormCreator,
            new object(),
            "Log Window Thread",
            true
        );

        private static LogWindow FormCreator( object dummy ) => new LogWindow();

        private void AddLogLine( Level level, string line )
        {
            // Filtered before marshalling so dropped lines cost no BeginInvoke; the check runs
            // again on the UI thread after re-entry.
            if ( level < _logLevel )
                return;

            if ( InvokeRequired )
            {
                BeginInvoke
                (
                    new Action<Level, string>( AddLogLine ),
                    level,
                    line
                );
                return;
            }

            // A queued BeginInvoke can arrive after the form has begun disposing.
            if ( rtbScrollLog.IsDisposed || rtbScrollLog.Disposing )
                return;

            NativeMethods.SuspendDrawing( rtbScrollLog ); // prevent flickering

            int start = rtbScrollLog.SelectionStart;
            int len = rtbScrollLog.SelectionLength;

            int beginAppend = rtbScrollLog.TextLength;
            rtbScrollLog.AppendText( Utils.Format( "{0}\r\n", line ) );
            int endAppend = rtbScrollLog.TextLength;

            // Lines at the default level are appended without colour and without moving the caret.
            if ( level != default( Level ) )
            {
                SetTextColorByLevel( beginAppend, endAppend, level );

                // Select, if we are not currently selecting text
                rtbScrollLog.Select( start == beginAppend ? rtbScrollLog.TextLength : start, 0 );
            }

            // Preserve user selected text if there was any
            if ( start != beginAppend )
                rtbScrollLog.Select( start, len );

            rtbScrollLog.ScrollToCaret();

            NativeMethods.ResumeDrawing( rtbScrollLog );
        }

        private void SetTextColorByLevel( int start, int end, Level level )
        {
            // The range is selected only to set its background, then collapsed so no highlight is
            // left behind.
            rtbScrollLog.Select( start, end - start );
            rtbScrollLog.SelectionBackColor = GetColorByLevel( level );
            rtbScrollLog.SelectionLength = 0; // Deselect
        }

        private Color GetColorByLevel( Level level )
        {
            switch ( level )
            {
                case Level.Debug: return Color.White;
                case Level.Info: return Color.LightGreen;
                case Level.Warning: return Color.Orange;
                case Level.Error: return Color.Red;
                default:
                    // Any Level value not listed here throws when a line at that level is
                    // coloured.
                    throw new NotSupportedException( "This log level is not implemented" );
            }
        }

        private void btFollow_Click( object sender, EventArgs e )
        {
            // Moving the caret to the end resumes auto-following on the next appended line.
            rtbScrollLog.Select( rtbScrollLog.TextLength, 0 );
        }

        private void cbDebugLevel_SelectedIndexChanged( object sender, EventArgs e )
        {
            _logLevel = (Level)Enum.Parse( typeof(Level), cbDebugLevel.SelectedItem.ToString() );
        }

        protected override void OnShown( EventArgs e )
        {
            base.OnShown( e );
            // Hooked only after the form is shown, so early writes never reach an unshown control.
            Logger.WriteHook += AddLogLine;
        }

        protected override void OnClosing( CancelEventArgs e )
        {
            Logger.WriteHook -= AddLogLine;
            base.OnClosing( e ); // We are done with hooking Write events
        }

        protected override void OnClosed( EventArgs e )
        {
            base.OnClosed( e );
            // Cleared only after the base close completes, allowing a new window to be created.
            Displayed = false;
        }

        private void btClear_Click( object sender, EventArgs e )
        {
            rtbScrollLog.Clear();
        }

        protected override void OnStart()
        {
        }

        protected override void OnStop()
        {
        }
    }
}
