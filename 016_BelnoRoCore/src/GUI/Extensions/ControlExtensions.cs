using System;
using System.Windows.Forms;

namespace BelnoRo.Core.GUI.Extensions
{
    /// <summary>
    /// Runs code on the thread of a control: directly when already there, else through Invoke
    /// (waits) or BeginInvoke (queues). Force queues even on the GUI thread. Work for a control
    /// without a handle is dropped.
    /// </summary>
    public static class ControlExtensions
    {
        public static void RunOnGui(this Control ctrl, Action action)
        {
            ctrl.RunOnGui(action, InvokeAction.Automatically);
        }

        public static void RunOnGui(this Control ctrl, Action action, InvokeAction invoke)
        {
            if (!ctrl.IsHandleCreated) return;

            if (ctrl.InvokeRequired || invoke == InvokeAction.Force)
                ctrl.Invoke(action);
            else
                action();
        }

        public static T RunOnGui<T>(this Control ctrl, Func<T> func)
        {
            return ctrl.InvokeRequired ? (T)ctrl.Invoke(func) : func();
        }

        public static void RunOnGuiAsync(this Control ctrl, Action action)
        {
            ctrl.RunOnGuiAsync(action, InvokeAction.Automatically);
        }

        public static void RunOnGuiAsync(this Control ctrl, Action action, InvokeAction invoke)
        {
            if (!ctrl.IsHandleCreated) return;

            if (ctrl.InvokeRequired || invoke == InvokeAction.Force)
                ctrl.BeginInvoke(action);
            else
                action();
        }
    }
}
