/*
 * Wraps a Windows HID device path in a read/write stream and runs two background threads. One
 * thread reads 64-byte input reports and passes each to the handler; the other drains the queue
 * that Write fills and writes each buffer to the device. Initialise starts both threads first and
 * opens the device second. The threads wait in SleepLock while the shared block flag is set, and
 * OpenDevice clears the flag once the stream is ready. After a failed read or write, a worker
 * calls ReopenDevice with the stream it was using. Unrecoverable errors or cancellation lead to
 * Disconnected, which cancels the token that stops both workers.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Helpers;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Performance;
using Microsoft.Win32.SafeHandles;

namespace BelnoRo.Core.USB
{
    public class HidDevice : IDisposable
    {
        #region Fields
        /// <summary>
        /// The device statistics
        /// </summary>
        private readonly StreamStatisticsManager _streamStatistics;
        /// <summary>
        /// Cancellation token use for aborting worker threads
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Receives each 64-byte input report on the input thread through OnUsbDataReceived.
        /// </summary>
        private readonly IHidDeviceHandler _dataHandler;
        /// <summary>
        /// The output thread
        /// </summary>
        private Thread _outputThread;
        /// <summary>
        /// The input thread
        /// </summary>
        private Thread _inputThread;
        /// <summary>
        /// The device path.
        /// </summary>
        private string _strPath;
        /// <summary>
        /// Device handle.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Holds which thread actually sent the disconnected notification
        /// </summary>
        private readonly AtomicObject<Thread> _disconnectedThread = new AtomicObject<Thread>();
        /// <summary>
        /// The output queue.
        /// </summary>
        private BlockingCollection<byte[]> _outputQueue = new BlockingCollection<byte[]>();
        /// <summary>
        /// The input queue.
        /// </summary>
        private BlockingCollection<byte[]> _inputQueue = new BlockingCollection<byte[]>();
        /// <summary>
        /// The stream shared by both workers and the File property; ReopenDevice swaps it with
        /// CompareSet, and Connected treats a non-null value as connected.
        /// </summary>
        private readonly AtomicObject<FileStream> _file = new AtomicObject<FileStream>();
        /// <summary>
        /// Whether the threads are currently waiting for the device to reconnect
        /// </summary>
        private readonly AtomicBool _mustBlock = new AtomicBool(true);
        #endregion
    
        /// <summary>
        /// Reads handler.DevicePath at once, so a null handler throws here.
        /// </summary>
        public HidDevice(IHidDeviceHandler handler)
        {
            _dataHandler = handler;
            _streamStatistics = new StreamStatisticsManager(handler.DevicePath, 2);
        }

    
        /// <summary>
        /// Dispose(false) returns at once, so finalization does no cleanup; only an explicit
        /// Dispose stops the threads and closes the device.
        /// </summary>
        ~HidDevice()
        {
            Dispose(false);
        }
        
        #region Public Methods & Operators
        /// <summary>
        /// A reconnect request is ignored while a token source already exists. Otherwise a fresh
        /// token and fresh queues are created, both workers start, and the device is opened. Open
        /// failures propagate to the caller.
        /// </summary>
        public void Initialise(string strPath, bool connecting, bool reconnecting)
        {
            if (reconnecting && _cancellationTokenSource != null) return;

            // With 250 ms between attempts, 20 failed attempts spend about 5 seconds sleeping and
            // 2 failed attempts about 0.5 seconds.
            int iRetries = connecting ? 20 : 2;
            _strPath = strPath;
            _handle = IntPtr.Zero;

            _cancellationTokenSource = new CancellationTokenSource();
            _outputQueue = new BlockingCollection<byte[]>();
            _inputQueue = new BlockingCollection<byte[]>();
            
            var now = DateTime.Now.ToString("dd:MM:yyyy HH:mm:ss");
            
            // Both threads start before the device is open and wait in SleepLock until OpenDevice
            // calls WakeThreads.
            _outputThread = Utils.StartGlobalThread(OutputThread, $"HID output thread: ({now}) {strPath}", true, ApartmentState.MTA);
            _inputThread = Utils.StartGlobalThread(InputThread, $"HID input thread: ({now}) {strPath}", true, ApartmentState.MTA);

            OpenDevice(iRetries, out var disconnected);
        }

        /// <summary>
        /// Opens the path with overlapped read/write access, reads the report lengths from the HID
        /// capabilities, wraps the handle in a FileStream and stores it, then wakes the workers.
        /// Cancellation seen at any checkpoint throws NonLoggableException. disconnected is set
        /// only when the final open failure is ERROR_FILE_NOT_FOUND, and it is set before the
        /// exception is thrown.
        /// </summary>
        private void OpenDevice(int retries, out bool disconnected)
        {
            disconnected = false;

            const uint accessMode = NativeMethods.GENERIC_WRITE | NativeMethods.GENERIC_READ;

            // Skipped when a handle is already valid. With retries 2, the loop makes two attempts
            // and sleeps 250 ms after each failure. After the second failure, --retries yields -1,
            // the loop exits and the retries < 0 branch reports the failure.
            while (!_handle.IsValid() && --retries >= 0)
            {
                _handle = NativeMethods.CreateFile(_strPath,
                                                   accessMode,
                                                   0,
                                                   IntPtr.Zero,
                                                   NativeMethods.OPEN_EXISTING,
                                                   NativeMethods.FILE_FLAG_OVERLAPPED,
                                                   IntPtr.Zero);

                if (_handle.IsValid())
                    break;

                if (_cancellationTokenSource.IsCancellationRequested)
                    throw new NonLoggableException("Device disconnected 1");

                Thread.Sleep(250);
            }

            if (_cancellationTokenSource.IsCancellationRequested)
                throw new NonLoggableException("Device disconnected 2");

            if (retries < 0)
            {
                _handle = IntPtr.Zero;
                // The last Win32 error left by the failed open decides the exception type:
                // file-not-found becomes an IOException flagged as disconnected, and anything else
                // becomes a HidDeviceException.
                var error = Marshal.GetLastWin32Error();

                if (error.IsErrorCode(Win32ErrorCodes.ERROR_FILE_NOT_FOUND))
                {
                    disconnected = true;
                    throw new IOException($"Failed to create device file after retrying: Win32ErrorCode={ (Win32ErrorCodes) error}");
                }

                throw HidDeviceException.GenerateWithWinError("Failed to create device file after retrying");
            }

            if (!_handle.IsValid())
            {
                _handle = IntPtr.Zero;
                throw HidDeviceException.GenerateWithWinError("Failed to create device file");
            }

            // Allows up to 50 attempts, 100 ms apart, to read the capabilities and build the
            // stream. A failed HidD_GetPreparsedData call throws at once without retrying.
            retries = 50;
            bool retry;

            do
            {
                retry = false;

                if (_cancellationTokenSource.IsCancellationRequested)
                    throw new NonLoggableException("Device disconnected 3");

                if (NativeMethods.HidD_GetPreparsedData(_handle, out var lpData))
                {
                    try
                    {
                        NativeMethods.HidP_GetCaps(lpData, out var oCaps);

                        InputReportLength = oCaps.InputReportByteLength;
                        OutputReportLength = oCaps.OutputReportByteLength;

                        // ownsHandle is false, so closing the FileStream leaves the native handle
                        // open; CloseDevice closes it separately with CloseHandle.
                        var safeHandle = new SafeFileHandle(_handle, false);
                        // isAsync true matches the overlapped flag used to open the handle; the
                        // buffer size is the input report length.
                        var file = new FileStream(safeHandle, FileAccess.ReadWrite, InputReportLength, true);

                        if (file.CanTimeout)
                            file.WriteTimeout = 5000;

                        _file.Set(file);
                    }
                    catch (Exception e)
                    {
                        if (--retries > 0)
                            retry = true;
                        else
                            throw HidDeviceException.GenerateWithWinError("Failed to get the detailed data from the hid.", e);
                    }
                    finally
                    {
                        // The preparsed data is freed on every attempt, including failed ones.
                        NativeMethods.HidD_FreePreparsedData(ref lpData);
                    }
                }
                else
                {
                    throw HidDeviceException.GenerateWithWinError("GetPreparsedData failed");
                }

                if (retry)
                    Thread.Sleep(100);
            } while (retry);

            // Workers resume only after the stream has been stored.
            WakeThreads();
        }

        /// <summary>
        /// Called by a worker whose read or write failed, passing the stream it was using. Returns
        /// false when the token is cancelled or when reopening throws. Returns true without
        /// reopening when CompareSet returns a stream other than the caller's; otherwise it closes
        /// the device and reopens it with 20 attempts. A file-not-found failure returns false with
        /// disconnected already true.
        /// </summary>
        public bool ReopenDevice(FileStream file, out bool disconnected)
        {
            disconnected = false;
            if (_cancellationTokenSource.IsCancellationRequested) return false;

            var prevFile = _file.CompareSet(null, file);

            if (!ReferenceEquals(prevFile, file))
                return true;

            try
            {
                CloseDevice(file);
                OpenDevice(20, out disconnected);
                return true;
            }
            catch (Exception e)
            {
                Logger.Log(Source.Commands, e, "Failed to re-open device");
                return false;
            }
        }

        /// <summary>
        /// The queue is unbounded, so the buffer is accepted without waiting for the device. Once
        /// the token is cancelled or the queue disposed, the call throws HidDeviceException
        /// instead.
        /// </summary>
        public void Write(byte[] oOutRep)
        {
            try
            {
                _streamStatistics.OutputQueued();
                _outputQueue.Add(oOutRep, _cancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                if (e is OperationCanceledException || e is ObjectDisposedException)
                    throw new HidDeviceException("The device was probably removed", e);

                throw;
            }
        }
        
        private void SuspendThreads()
        {
            // Skipped after cancellation, leaving the flag as Disconnected or Dispose set it.
            if (!_cancellationTokenSource.IsCancellationRequested)
                _mustBlock.Set(true);
        }

        private void WakeThreads()
        {
            _mustBlock.Set(false);

            // Interrupting a thread in Thread.Sleep lets SleepLock see the cleared flag at once. A
            // worker interrupted while blocked elsewhere gets ThreadInterruptedException, which
            // both worker loops treat as a cue to reopen.
            if (_inputThread.ThreadState.HasFlag(ThreadState.WaitSleepJoin))
                _inputThread.Interrupt();

            if (_outputThread.ThreadState.HasFlag(ThreadState.WaitSleepJoin))
                _outputThread.Interrupt();
        }

        /// <summary>
        /// Polls every 10 ms while the block flag is set and the token is not cancelled. Returns
        /// true when the worker may proceed and false once cancelled, which ends the worker loops;
        /// interrupts are swallowed so polling continues.
        /// </summary>
        private bool SleepLock()
        {
            while (_mustBlock.Value && !_cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    Thread.Sleep(10);
                }
                catch (ThreadInterruptedException) { }
            }

            return !_cancellationTokenSource.IsCancellationRequested;
        }

        private void CloseDevice(FileStream file)
        {
            // Setting the block flag first ends the input read loop, and both workers wait in
            // SleepLock when they next reach it.
            SuspendThreads();

            try
            {
                file?.Close();

                if (_handle == IntPtr.Zero)
                    return;

                // Retried every 100 ms until CloseHandle returns 1; any exception here is logged
                // rather than thrown.
                while (NativeMethods.CloseHandle(_handle) != 1)
                    Thread.Sleep(100);

                _handle = IntPtr.Zero;
            }
            catch (Exception e)
            {
                Logger.Log(Source.DeviceManager, e, "Failed to dispose");
            }
        }

        /// <summary>
        /// Runs on the worker that failed. It notifies DeviceManager and OnDeviceRemoved
        /// subscribers, then cancels the shared token, which makes SleepLock return false and ends
        /// both worker loops. Failures are logged, not thrown.
        /// </summary>
        private void Disconnected()
        {
            //Don't get send two disconnected messages, one for input and one for output
            try
            {
                var thread = Thread.CurrentThread;
                if (_disconnectedThread.CompareSet(thread, null) != null) return;
            }
            catch (Exception e)
            {
                Logger.Log(Source.DeviceManager, e, "Cancelation token source cancellation check");
                return;
            }

            try
            {
                DeviceManager._HIDDisconnected(_strPath);
                OnDeviceRemoved?.Invoke(this, EventArgs.Empty);

                //Abort the work threads
                _cancellationTokenSource.Cancel();

                //The worker threads should already be in a wait
                _mustBlock.Reset();
            }
            catch (Exception e)
            {
                Logger.Log(Source.Commands, e, "Disconnected failed");
            }
        }

        #endregion
        #region Dispose
        public event EventHandler OnDeviceRemoved;
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposed is set first, so repeated calls return at once. The loop cancels the token,
        /// clears the block flag and pauses 100 ms until the flag reads false. Both threads are
        /// then ended and the current stream and handle closed; failures are logged.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if ((Disposed) || (!bDisposing))
                return;

            try
            {
                Disposed = true;

                //Break out of thread loops
                do
                {
                    if (!_cancellationTokenSource.IsCancellationRequested)
                        _cancellationTokenSource.Cancel();

                    _mustBlock.Set(false);

                    Thread.Sleep(100);
                } while (_mustBlock.Value);

                Utils.AbortAndJoin(_outputThread);
                Utils.AbortAndJoin(_inputThread);

                CloseDevice(_file.Value);
            }
            catch (Exception e)
            {
                Logger.Log(Source.DeviceManager, e, "Failed to dispose");
            }
        }

        /// <summary>
        /// True while either a stream or a raw handle is held, including the window in OpenDevice
        /// after CreateFile succeeds and before the stream is stored.
        /// </summary>
        public bool Connected => _file.Value != null || _handle != IntPtr.Zero;

        public int OutputReportLength { get; private set; }
        
        public int InputReportLength { get; private set; }

        public bool Disposed { get; private set; }

        public StreamStatisticsManager Statistics
        {
            get
            {
                return _streamStatistics;
            }
        }

        /// <summary>
        /// Waits in SleepLock until the flag clears or the token is cancelled, then returns the
        /// current stream even if cancellation ended the wait.
        /// </summary>
        internal FileStream File
        {
            get
            {
                SleepLock();
                return _file.Value;
            }
        }
        #endregion
        #region Private Methods & Operators

        /// <summary>
        /// Handles the data  received by the low-level device.
        /// </summary>
        private void InputThread()
        {
            var closed = false;

            try
            {
                // Counts reopen attempts after interrupts and is reset to 10 after every processed
                // report, so the eleventh interrupt in a row without a successful read ends the
                // thread.
                var retries = 10;
                while (SleepLock())
                {
                    // Captured for ReopenDevice, which compares it with the current stream before
                    // reopening.
                    var file = _file.Value;
                    try
                    {
                        // Reads until the block flag is set or the token is cancelled. Each read
                        // must return a full 64-byte report; a short read becomes an IOException,
                        // which ends in Disconnected.
                        while (!_mustBlock && !_cancellationTokenSource.IsCancellationRequested)
                        {
                            _streamStatistics.InputQueued();

                            var buffer = new byte[64];
                            var read = _file.Value.Read(buffer, 0, 64);
                            if (read != 64) throw new IOException("failed to read from device");

                            _streamStatistics.InputDequeue();
                            _dataHandler.OnUsbDataReceived(new DataRecievedEventArgs(buffer));

                            _streamStatistics.InputProcessingSuccessful();
                            retries = 10;
                        }

                        // If cancellation ended the loop this throws and the thread exits; if only
                        // the block flag was set, the outer loop waits in SleepLock for the
                        // reopen.
                        _cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    }
                    catch (Exception e)
                    {
                        _streamStatistics.InputProcessingFailed();
                        
                        Logger.Log(Source.Commands, e);

                        // Only interrupts lead to a reopen here; if ReopenDevice returns false,
                        // the exception falls through to the checks below and then back to
                        // SleepLock.
                        if (e is ThreadInterruptedException)
                        {
                            if (--retries < 0)
                                throw;

                            if (ReopenDevice(file, out closed))
                                continue;
                        }

                        // These exception types leave the outer loop and end the thread; any other
                        // type was logged above, and the outer loop waits again.
                        if (e is IOException
                            || e is OperationCanceledException
                            || e is ObjectDisposedException
                            || e is ThreadAbortException)
                        {
                            throw;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Only unexpected exception types are logged here. Disconnected is raised for an
                // IOException or when ReopenDevice reported the device gone.
                if (!(e is IOException
                    || e is OperationCanceledException
                    || e is ObjectDisposedException
                    || e is ThreadAbortException))
                {
                    Logger.Log(Source.Commands, e);
                }

                if (e is IOException || closed)
                    Disconnected();
            }
        }

        /// <summary>
        /// Writes each queued buffer to the stream captured at the start of the pass, and reopens
        /// the device after write or cancellation failures while the retry budget lasts.
        /// </summary>
        private void OutputThread()
        {
            // Sometimes after a disconnect the thread tries to re-open
            var retries = 10;

            while (SleepLock())
            {
                var file = _file.Value;

                try
                {
                    while(true)
                    {
                        // A timeout of -1 waits until an item arrives; cancelling the token throws
                        // OperationCanceledException, which the catch below handles.
                        if (!_outputQueue.TryTake(out var item, -1, _cancellationTokenSource.Token))
                            break;

                        _streamStatistics.OutputDequeue();

                        file.Write(item, 0, item.Length);
                        retries = 10;

                        _streamStatistics.OutputWriteSuccessful();
                    }
                }
                catch (Exception e)
                {
                    _streamStatistics.OutputWriteFailed();

                    if (!(e is IOException
                        || e is OperationCanceledException
                        || e is ObjectDisposedException
                        || e is ThreadAbortException))
                    {
                        Logger.Log(Source.DeviceManager, e, "Write exception");
                    }

                    bool disconnected = false;
                    // Starting from 10, each failure decrements the budget and reopens while the
                    // result is at least 0, so ten reopens are tried between successful writes.
                    // After cancellation, ReopenDevice returns false, so an
                    // OperationCanceledException goes on to Disconnected and the loop breaks.
                    if (e is IOException || e is ThreadInterruptedException || e is OperationCanceledException)
                    {
                        if (--retries >= 0)
                        {
                            if (ReopenDevice(file, out disconnected))
                                continue;
                        }
                    }

                    // Other cases, such as ThreadInterruptedException with no budget left, fall
                    // through, and the outer loop waits in SleepLock again.
                    if (e is IOException || e is ObjectDisposedException || e is OperationCanceledException || e is ThreadAbortException || disconnected)
                    {
                        Disconnected();
                        break;
                    }
                }
            }
        }
        #endregion
    }
}
