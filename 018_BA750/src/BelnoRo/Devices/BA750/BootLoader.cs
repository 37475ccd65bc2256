/*
 * Drives a firmware update for a device that shows up in its bootloader mode, by running an
 * external flasher program against it. Connect starts a 100 ms scheduler that keeps trying to
 * claim the single BootloaderProgressHandler slot. Once it succeeds, it asks DeviceUpdateManager
 * for a progress monitor and starts the flash run, or starts the run at once without a monitor.
 * Each run's output lines advance the progress handler, and a 60 second watchdog kills a run that
 * hangs. The _state field decides what an exit means: after the Updating run the exit code is
 * checked and a reset is requested, and after the Exiting run the progress handler is finished.
 */
using System;
using System.Diagnostics;
using System.IO;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.GUI;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.USB;
using System.Text;
using System.Threading;
using BelnoRo.Text;

namespace BelnoRo.Devices.BA750
{
	/// <summary>
	/// Reports itself as a bootloader with no channels, ratings, licence or calibration, so the
	/// measurement members inherited from MeasurementDevice are empty stubs or fixed values.
	/// </summary>
	public class BootLoader : MeasurementDevice
	{
		private const int                         RescheduleTimerIntervalMilliseconds = 100;
		/// <summary>
		/// One-shot limit for each flasher run, converted to milliseconds through
		/// Utils.MillisecFromSeconds and restarted for every process CreateProcess launches.
		/// </summary>
		private const int                         ProcessWatchdogTimeoutSeconds       = 60;
		/// <summary>
		/// Expected number of progress steps handed to BootloaderProgressHandler for a full flash
		/// run.
		/// </summary>
		private const int                         AverageStepCountToFinish            = 160;
		private const string                      BootloaderFlasher                   = "STDFUCA.exe";
		private const string                      FirmwareFile                        = "BA750Fw.dfu";
		/// <summary>
		/// These identity values are read by DeviceDrivers to match this class to the device in its
		/// bootloader mode.
		/// </summary>
		internal const string DeviceTypeString    = "BA750 Bootloader";
		internal const string ProductString       = "DFU BA-750";
		internal const int    ProductID           = 0xDF11;
		internal const int    VendorID            = 0x0483;
		private const  int    ExitSuccess         = 0;

		/// <summary>
		/// Output buffers for the current run only: ClearInputBuffers empties all three before each
		/// process starts, and _stdmixed keeps both streams in arrival order for the debug log.
		/// </summary>
		private readonly StringBuilder       _stdout                = new StringBuilder();
		private readonly StringBuilder       _stderr                = new StringBuilder();
		private readonly StringBuilder       _stdmixed              = new StringBuilder();
		/// <summary>
		/// Updating during the flash run and Exiting for the reset run; _flasherProcess_Exited
		/// dispatches on this value.
		/// </summary>
		private          State               _state;
		private          string              _exePath;
		private          string              _filePath;
		/// <summary>
		/// Previous output line, so a line repeated back to back advances progress only once.
		/// </summary>
		private          string              _lastData;
		private          Process             _flasherProcess;
		/// <summary>
		/// Null until StartFirmwareFlash runs; Disconnect uses this to tell whether an update was
		/// ever started.
		/// </summary>
		private          BootloaderProgressHandler      _progressMonitorHandler;
		private readonly bool                _failure;
		private          Timer               _processWatchdog;
		/// <summary>
		/// Fires every 100 ms after Connect until this instance claims the progress handler.
		/// </summary>
		private readonly Timer               _scheduler;

		public BootLoader(DeviceInfo info)
			: base(info, 0d)
		{
			// Throws FileNotFoundException when either file is missing, so no instance is created
			// without both the firmware image and the flasher.
			SetFilePaths();
			_scheduler = new Timer(_scheduler_Tick);
		}

		private void SetFilePaths()
		{
			_filePath = Path.Combine(Utils.ApplicationPath, "FirmwareFiles", FirmwareFile);
			_exePath  = Path.Combine(Utils.ApplicationPath, BootloaderFlasher);
			TestFileExist(_filePath, "Can't find firmware file");
			TestFileExist(_exePath, "Can't find the program needed for device updating.");
		}

		private static void TestFileExist(string path, string errorMessage)
		{
			if (!File.Exists(path))
			{
				throw new FileNotFoundException(errorMessage, path);
			}
		}

		private void _scheduler_Tick(object sender)
		{
			// Only one bootloader update runs at a time; a tick that loses the claim returns, and
			// the periodic timer tries again 100 ms later.
			if (!BootloaderProgressHandler.TryClaimInstance())
			{
				return;
			}

			Debug(Source.Global, "Updating device: {0} with file: {1}", DeviceInfo.DevicePath, _filePath);
			// Stopped right after claiming so later ticks cannot start a second update for this
			// device.
			StopScheduleTimer();
			// When no progress monitor is granted, the flash begins here without one; otherwise
			// the manager calls StartFirmwareFlash with the monitor it opens.
			if(!ShowProgressDialog())
			{
				StartFirmwareFlash(null);
			}
		}

		private bool ShowProgressDialog()
		{
			return DeviceUpdateManager.RequestProgressMonitor(this,StartFirmwareFlash,BootloaderProgressHandler.ProgressMonitorClosed);
		}


		protected override bool Reconnect(bool connecting)
		{
			return false;
		}

		private void StartFirmwareFlash(IProgressMonitor monitor)
		{
			// Created before the process starts so the earliest output lines already reach it.
			_progressMonitorHandler = new BootloaderProgressHandler(this, monitor, AverageStepCountToFinish);
			_state = State.Updating;
			// Both paths are quoted so that spaces in them stay within one argument.
			string arguments = Utils.Format(@"-f ""{0}"" -d ""{1}"" -e -p -v", _filePath, DeviceInfo.DevicePath);
			CreateProcess(arguments);
		}

		public override void Connect(string devicePath, Action<MeasurementDevice, AuthenticationResult> conncted)
		{
			// The update does not start here; it waits for the scheduler to claim the handler. The
			// callback reports NotApplicable because there is nothing to authenticate.
			StartScheduleTimer();
			_deviceInfo.Reset(devicePath);
			conncted?.Invoke(this, AuthenticationResult.NotApplicable);
		}

		private void StartScheduleTimer()
		{
			// Due time and period are both 100 ms, so the tick repeats until StopScheduleTimer
			// sets both to infinite.
			_scheduler.Change(RescheduleTimerIntervalMilliseconds, RescheduleTimerIntervalMilliseconds);

		}

		private void StopScheduleTimer()
		{
			_scheduler.Change(Timeout.Infinite, Timeout.Infinite);
		}

		protected override void DriverReset(bool hardwareReset)
		{
			try
			{
				if (_failure)
				{
					_state = State.Exiting;
				}
				// Runs the flasher again with only the device path and the reset option. After a
				// finished update _state is already Exiting, so this run's exit ends in
				// FinishedExiting.
				string arguments = Utils.Format(@"-d ""{0}"" -r", DeviceInfo.DevicePath);
				CreateProcess(arguments);
			}
			catch (Exception ex)
			{
				// Launch errors are logged and not rethrown.
				LogException(Source.Global, ex, "Failed to reset the device");
			}
		}

		private void CreateProcess(string args)
		{
			Debug(Source.Global, "Executing commando: {0} {1}", _exePath, args);
			// Clearing first keeps each run's log and error message limited to that run's output.
			ClearInputBuffers();
			CreateFlasherProcess(args);
			// Started after the process so the 60 s window covers the run itself.
			CreateProcessWatchdog();
		}

		private void CreateProcessWatchdog()
		{
			_processWatchdog = new Timer(WatchdogElapsed);
			// The period is infinite, so the timer fires at most once.
			_processWatchdog.Change(Utils.MillisecFromSeconds(ProcessWatchdogTimeoutSeconds), Timeout.Infinite);
		}

		private void DisposeWatchdog()
		{
			if (_processWatchdog == null)
			{
				return;
			}
			_processWatchdog?.Change(Timeout.Infinite, Timeout.Infinite);
			_processWatchdog?.Dispose();
			_processWatchdog = null;
		}

		private void WatchdogElapsed(object sender)
		{
			// Disposes the watchdog first so it cannot fire again, then ends the hung run and
			// closes the progress handler.
			DisposeWatchdog();
			_flasherProcess.Kill();
			_progressMonitorHandler?.Done();
		}

		private void ClearInputBuffers()
		{
			_stdout.Clear();
			_stderr.Clear();
			_stdmixed.Clear();
		}

		private void CreateFlasherProcess(string arguments)
		{
			_flasherProcess = new Process();
			SetStartInfo(arguments);
			SetEventHandlers();
			StartProcess();
			BeginAsyncRead();
		}

		private void SetStartInfo(string arguments)
		{
			_flasherProcess.StartInfo.FileName               = _exePath;
			_flasherProcess.StartInfo.Arguments              = arguments;
			// Redirecting the output streams requires UseShellExecute to be false; CreateNoWindow
			// keeps the flasher from opening a console window.
			_flasherProcess.StartInfo.UseShellExecute        = false;
			_flasherProcess.StartInfo.RedirectStandardOutput = true;
			_flasherProcess.StartInfo.RedirectStandardError  = true;
			_flasherProcess.StartInfo.CreateNoWindow         = true;
		}

		private void SetEventHandlers()
		{
			_flasherProcess.Exited                  += _flasherProcess_Exited;
			_flasherProcess.ErrorDataReceived       += _flasherProcess_OnErrorDataReceived;
			_flasherProcess.OutputDataReceived      += _flasherProcess_OnOutputDataReceived;
		}

		private void StartProcess()
		{
			// Start returns false when no new process was started; the user then gets the failure
			// message through TrySendErrorMessage.
			if (!_flasherProcess.Start())
			{
				Error(Source.Global, Strings.FailedToStartUpdateApplication);
				TrySendErrorMessage(Strings.FailedToStartUpdateApplication, Strings.UpdateFailed);
			}
		}

		private void BeginAsyncRead()
		{
			// Line reading can only begin after Start. EnableRaisingEvents is what lets the Exited
			// event reach _flasherProcess_Exited.
			_flasherProcess.BeginOutputReadLine();
			_flasherProcess.BeginErrorReadLine();
			_flasherProcess.EnableRaisingEvents = true;
		}

		private void _flasherProcess_OnOutputDataReceived(object sender, DataReceivedEventArgs args)
		{
			// A null Data marks the end of the redirected stream.
			if (args.Data == null)
			{
				return;
			}

			_stdout.AppendLine(args.Data);
			_stdmixed.AppendLine(args.Data);
			// Example: the lines A, A, B give two Step calls, one for A and one for B.
			if (_lastData != args.Data)
			{
				_progressMonitorHandler?.Step(args.Data);
			}
			_lastData = args.Data;
		}

		private void _flasherProcess_OnErrorDataReceived(object sender, DataReceivedEventArgs args)
		{
			if (args.Data == null)
			{
				return;
			}

			// Kept apart from stdout so a failed update can show the user only the error stream.
			_stderr.AppendLine(args.Data);
			_stdmixed.AppendLine(args.Data);
		}

		private void _flasherProcess_Exited(object sender, EventArgs args)
		{
			// This run has ended, so its watchdog is cancelled.
			DisposeWatchdog();
			switch (_state)
			{
				case State.Updating:
					FinishedUpdate();
					break;
				case State.Exiting:
					FinishedExiting();
					break;
				default:
					throw new NotImplementedException(Utils.Format("We are finished with executing an unhandled state: {0}", _state));
			}
		}

		private void FinishedUpdate()
		{
			Debug(Source.Global, _stdmixed?.ToString());
			// Switching to Exiting before Reset means the exit of the following reset run is
			// handled by FinishedExiting.
			_state = State.Exiting;
			try
			{
				// HasExited is true after a normal Exited event. When Disconnect calls this while
				// the flasher still runs, WaitForExit with Timeout.Infinite blocks until it ends,
				// so only a null process reaches the else branch.
				if ((_flasherProcess?.HasExited ?? false) || _flasherProcess?.WaitForExit(Timeout.Infinite) == true)
				{
					// Any nonzero exit code counts as failure, and the captured error text is
					// shown.
					if (_flasherProcess.ExitCode != ExitSuccess)
					{
						TrySendErrorMessage(_stderr?.ToString(), Strings.UpdateFailed);
					}
				}
				else
				{
					Logger.Error(Source.BootloaderCommunication,"Device update did not finish in time");
				}

			}
			catch (Exception ex)
			{
				Logger.Log(Source.BootloaderCommunication, ex, "Unexpected error during device update");
			}

			// Reached after success, after failure and after a caught exception.
			Reset(false);
		}

		private void FinishedExiting()
		{
			Debug(Source.Global, _stdmixed.ToString());
			// The reset run has ended, so the update is reported as complete.
			_progressMonitorHandler?.Done();
		}

		private void TrySendErrorMessage(string message, string title)
		{
			// The message box is shown from a thread started by StartJalmetecThread, named with
			// UniqueIdentifier, instead of on the calling thread.
			StartJalmetecThread((ctxt) => UserInteractions.TrySendMessage(MessageType.Error, message, title, addFooter: true), "Device update show message for " + UniqueIdentifier);
		}

		protected override void Disconnect(string source)
		{
			// Stops any pending claim attempts. If an update had started, the exit handling for
			// the current state runs at once, as though the flasher had exited.
			StopScheduleTimer();
			if (_progressMonitorHandler == null)
			{
				return;
			}
			_flasherProcess_Exited(this, EventArgs.Empty);
		}

		protected override void SetSimulationMode(bool enabled)
		{
		}

		public override AdcChannel[] Channels => new AdcChannel[0];

		public override void StartRawSampleDump(AdcChannel adcChannel, AdcChannel channelA, string filePath, Func<System.Collections.Generic.List<ushort[]>, bool> dataCallback)
		{
		}

		public override void StoreRawLabel(bool valueItem, string label)
		{
		}

		public override void StopRawSampleDump()
		{
		}

		protected override void DoUpdateTester()
		{
		}

		protected override void DoUpdateInverter()
		{
		}

		protected override void Dispose(bool disposing)
		{
			// Only the managed dispose path releases the timers and the process; the finalizer
			// path touches nothing.
			if (!disposing)
			{
				return;
			}
			DisposeWatchdog();
			_scheduler?.Dispose();
			_flasherProcess?.Dispose();
		}

		public override DeviceVersion DeviceVersion => DeviceVersion.CreateEmptyDeviceVersion();

		public override DeviceRatings DeviceRatings => DeviceRatings.CreateEmptyDeviceRating();

		internal static  DeviceRatings HighestDeviceRatings => DeviceRatings.CreateEmptyDeviceRating();

		public override DeviceLicense License => DeviceLicense.CreateEmptyLicense();

		public override string ScannedSerial => DeviceInfo.UniqueKey;

		public override string LicenseSerial => DeviceInfo.UniqueKey;

		public override string DeviceTypeName => DeviceTypeString;

		public override DeviceValidity DeviceAuthentication => DeviceValidity.NotApplicable;

		public override ICalibrationData CalibrationData => new CalibrationData();

		public override IMeasurementChannel[] MeasurmentChannels => new IMeasurementChannel[0];

		public override double BoardTemperatureNoDischarge => 20;

		public override bool IsDemoDevice => false;

		public override bool CanCharge => false;

		public override bool CanMeasureChargeCurrent => true;
		public override bool CanDischarge => false;

		public override bool IsConfigurableLoad => false;
		public override bool CanAccessBMS => false;

		public override bool DoesAutonomeStatusUpdate => false;

		protected override bool CanReconnect => false;

		public override bool IsBootloader => true;

		private enum State
		{
			Updating = 0,
			Exiting = 1
		}
	}
}
