/*
 * Holds at most one handler for update-permission questions and one for progress display.
 * Registering replaces the previous handler and rejects null. The request methods pass their
 * arguments to the handler and return true. When no handler is registered they return false and
 * the callbacks are never invoked.
 */
using System;
using BelnoRo.Core.Devices;

namespace BelnoRo.Core
{
    public static class DeviceUpdateManager
    {
        private static Action<IDevice, Version, Action<bool>> _questionHandler;
        private static Action<IDevice, Action<IProgressMonitor>, Action> _progressHandler;

        public static void RegisterQuestionHandler(Action<IDevice, Version, Action<bool>> questionHandler)
        {
            if (questionHandler == null) throw new ArgumentNullException(nameof(questionHandler));
            _questionHandler = questionHandler;
        }

        public static void RegisterProgressHandler(Action<IDevice, Action<IProgressMonitor>, Action> progressHandler)
        {
            if (progressHandler == null) throw new ArgumentNullException(nameof(progressHandler));
            _progressHandler = progressHandler;
        }

        /// <summary>
        /// True means only that the question reached the handler; the answer, if any, arrives
        /// through callback.
        /// </summary>
        public static bool RequestUpdatePermission(IDevice device, Version newVersion, Action<bool> callback)
        {
            if (_questionHandler == null) return false;
            _questionHandler(device, newVersion, callback);
            return true;
        }

        /// <summary>
        /// The handler receives the callback that takes the monitor and the action to run when the
        /// display closes.
        /// </summary>
        public static bool RequestProgressMonitor(IDevice device, Action<IProgressMonitor> callback, Action closed)
        {
            if (_progressHandler == null) return false;
            _progressHandler(device, callback, closed);
            return true;
        }
    }
}
