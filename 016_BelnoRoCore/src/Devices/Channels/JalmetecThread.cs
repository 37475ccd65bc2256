using System;
using System.Threading;

// ReSharper disable RedundantIfElseBlock

namespace BelnoRo.Core.Devices.Channels
{
    using Atomics;
    using Logging;
    using Text;

    /// <summary>
    /// A thread to control a device
    /// </summary>
    public class JalmetecThread : IJalmetecAsyncObject, IDisposable
    {
        /// <summary>
        /// The worker is a background MTA thread, so it does not keep the process alive on exit.
        /// </summary>
        private readonly Thread _thread;
        /// <summary>
        /// Setting this event wakes any Sleep early and tells the run delegate to stop.
        /// </summary>
        private readonly ManualResetEventSlim _stop = new ManualResetEventSlim(false);
        private readonly AtomicObject<MeasurementDevice> _parent = new AtomicObject<MeasurementDevice>();

        internal JalmetecThread(MeasurementDevice parent, Action<JalmetecThread> run, string name)
        {
            _parent.Set(parent);
            parent.Attache(this);
            _thread = new Thread(() =>
            {
                // Applied inside the new thread, because the language setting belongs to the
                // thread that runs the delegate.
                ThreadTranslator.ApplyThreadLanguage();
                try
                {
                    run(this);
                }
                catch (ObjectDisposedException e)
                {
                    // Disposal and abort are the expected ways a stop ends the run, so they are
                    // logged only at debug level.
                    Logger.Debug(Source.Global, Logger.FormatException(e));
                }
                catch (ThreadAbortException e)
                {
                    Logger.Debug(Source.Global, Logger.FormatException(e));
                }
                catch (Exception e)
                {
                    // _parent may already be null after Dispose, in which case the error is
                    // dropped.
                    _parent.Value?.Log(Source.Global, e, "JalmetecThread run exception");
                }
                finally
                {
                    // Set returns the old value, so only the first clearer detaches. If Dispose
                    // cleared it first, the detach never happens here.
                    _parent.Set(null)?.Detache(this);
                }
            }) { IsBackground = true, Name = name };
            _thread.SetApartmentState(ApartmentState.MTA);
            _thread.Start();
        }

        /// <summary>
        /// Sleeps the specified milliseconds.
        /// </summary>
        /// <param name="milliSeconds">The milli seconds.</param>
        /// <returns>Sleep run to end</returns>
        public bool Sleep(int milliSeconds)
        {
            // Returns false when a stop was requested, so loops should exit on false.
            return !_stop.Wait(milliSeconds);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is alive.
        /// </summary>
        public bool IsAlive => _thread.IsAlive;


        /// <summary>
        /// Gets a value indicating whether this instance is background.
        /// </summary>
        public bool IsBackground => _thread.IsBackground;

        /// <summary>
        /// Gets the name of the thread.
        /// </summary>
        public string Name => _thread.Name;

        /// <summary>
        /// Suspends the work of the thread.
        /// </summary>
        public bool Suspend()
        {
            try
            {
                if (_thread.IsAlive) _stop.Set();
                // Gives the run delegate one second to notice the stop before the thread is
                // aborted. Returns false if it is still alive after the further 100 ms wait.
                if (_thread.Join(1000)) return true;
                _thread.Abort();
                return _thread.Join(100);
            }
            catch (Exception e)
            {
                _parent.Value?.Log(Source.Global, e, "JalmetecThread suspend");
            }
            return false;
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Cleared before stopping so that an exception raised during the stop is not logged
            // against a device that is being released.
            _parent.Set(null)?.Detache(this);
            Suspend();
            try
            {
                _stop.Dispose();
            }
            catch
            {
                // stays empty
            }
        }

    }
}
