/*
 * Hosts a hidden form on a background thread and passes its window messages to an IMessageParser.
 * StartCatching builds the form through CreateBackgroundThread, with FormCreator as the factory.
 * The window handle is registered with the parser in OnStart and unregistered in OnStop. Each
 * message goes to the parser before default processing.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core.Logging;

namespace BelnoRo.Core.Windows
{
    internal class MessageCatcher : BackgroundThreadForm   , IMessageCatcher
    {
        /// <summary>
        /// Starts with one free slot and is not released in this class, so only the first
        /// StartCatching call gets through; later calls fail the zero-timeout wait and throw.
        /// </summary>
        static readonly Semaphore _creatingMessageCatcher = new Semaphore(1, 1);

        static volatile MessageCatcher    _ownInstance;
        readonly        IMessageParser    _messageParser;
        IContainer components;

        public static IMessageCatcher StartCatching(IMessageParser parser, string name)
        {
            if (!_creatingMessageCatcher.WaitOne(0))
                throw new InvalidOperationException("Can only create one MessageCatcher");

            _ownInstance = CreateBackgroundThread(FormCreator, parser, name, true);
            return _ownInstance;
        }

        static MessageCatcher FormCreator(IMessageParser parser)
        {
            return new MessageCatcher(parser);
        }

        MessageCatcher(IMessageParser parser)
        {
            InitializeComponent();
            _messageParser = parser;
        }

        protected override void OnShown(EventArgs e)
        {
            SetVisibility();
            base.OnShown(e);
        }

        void SetVisibility()
        {
            // Hides the form as soon as it is shown, so the window still exists to receive
            // messages but is never seen.
            Visible = false;
        }

        protected override void WndProc(ref Message m)
        {
            // Parser exceptions are logged and swallowed, so base.WndProc still handles the
            // message and the message loop keeps running.
            try
            {
                _messageParser.ParseMessages(ref m);
            }
            catch (Exception x)
            {
                Logger.Log(Source.Global, x);
            }
            base.WndProc(ref m);
        }

        protected override void OnStart()
        {
            _messageParser.RegisterHandle(Handle);
        }

        protected override void OnStop()
        {
            _messageParser.UnregisterHandle(Handle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AutoScaleDimensions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(147, 47);
            this.Name = "MessageCatcher";
            this.ShowInTaskbar = false;
            this.Text = "MessageCatcher";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
