/*
 * Lets one thread block until another thread hands over a created form: WindowCreated stores the
 * form and signals a semaphore, which WaitForWindow waits on.
 */
using System;
using System.Threading;

namespace BelnoRo.Core.Windows
{
    internal class FormCreationWaiter<T> : IDisposable where T : BackgroundThreadForm
    {
        volatile T _window;
        Semaphore _windowCreated = new Semaphore(0, 1);

        public void WindowCreated(T window)
        {
            // The window is stored before the release, so a waiter that wakes on the semaphore
            // sees it.
            _window = window;
            _windowCreated.Release();
        }

        ~FormCreationWaiter(){Dispose(false);}

        public T Window {    get { return _window; }}

        public void WaitForWindow()
        {
            WaitForWindow(100);
        }

        /// <summary>
        /// The waiter polls in timeout slices and only returns once WindowCreated has released the
        /// semaphore.
        /// </summary>
        void WaitForWindow(int millisecondsTimeout)
        {
            while (!_windowCreated.WaitOne(millisecondsTimeout)) ;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_windowCreated == null)
                return;
            _windowCreated.Close();
            _windowCreated = null;
        }
    }
}
