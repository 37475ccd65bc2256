using System;
using System.Windows.Forms;
// ReSharper disable UnusedMember.Global
// ReSharper disable UnusedMember.Local

namespace DalteVo.Firmware.LibUpdate.UI
{
    /// <summary>
    ///     Just a few control extensions
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        ///     Run on the gui thread.
        /// </summary>
        /// <param name="ctrl">The ProgressControl.</param>
        /// <param name="action">The Action.</param>
        public static void RunOnGui(this Control ctrl, Action action)
        {
            ctrl.RunOnGui(action, InvokeAction.Automatically);
        }

        /// <summary>
        ///     Run on the gui thread.
        /// </summary>
        /// <param name="ctrl">The ProgressControl.</param>
        /// <param name="action">The Action.</param>
        /// <param name="invoke">The invoke mode.</param>
        public static void RunOnGui(this Control ctrl, Action action, InvokeAction invoke)
        {
            // The action is dropped silently while the control has no created handle.
            if (!ctrl.Created)
            {
                return;
            }

            if (ctrl.InvokeRequired)
            {
                // Invoke blocks the caller until the GUI thread has run the action.
                ctrl.Invoke(action);
            }
            else
            {
                action();
            }
        }

        public static void RunOnGuiAsync(this Control ctrl, Action action)
        {
            ctrl.RunOnGuiAsync(action, InvokeAction.Automatically);
        }

        public static void RunOnGuiAsync(this Control ctrl, Action action, InvokeAction invoke)
        {
            if (!ctrl.Created)
            {
                return;
            }

            // Force queues the action even on the GUI thread, so it runs after the current message
            // is handled. Otherwise it runs inline.
            if (ctrl.InvokeRequired || invoke == InvokeAction.Force)
            {
                ctrl.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// There is no Created check here. Without a handle InvokeRequired is false, and the action
        /// runs on the calling thread.
        /// </summary>
        public static T RunOnGui<T>(this Control ctrl, Func<T> action)
        {
            if (ctrl.InvokeRequired)
            {
                return (T)ctrl.Invoke(action);
            }

            return action();
        }
    }
}
