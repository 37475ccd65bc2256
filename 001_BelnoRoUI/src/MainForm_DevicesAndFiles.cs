/*
 * Connects measurement devices to a device list view and a device menu, keeps the enabled state of
 * menus and toolbar buttons in step with the selected slot and the selected analysis tab, and
 * opens, installs and saves files for the main window. Device connect and disconnect events are
 * queued onto the GUI thread before the two managers are changed. A selection change unhooks the
 * old slot and hooks the new one, so that its command changes refresh the actions. Dropped files
 * are handled on a background thread behind a PleaseWait dialog, and each file is sent back to the
 * GUI thread by extension: result files open as tabs, profiles are copied into the parameters
 * folder, and bin files are gathered for an external installer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Helpers;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic;
using BelnoRo.Logic.Devices;
using BelnoRo.Logic.Preferences;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Properties;
using BelnoRo.Text;
using BelnoRo.UI.Devices;
using BelnoRo.UI.Helpers;
using BelnoRo.UI.Measurements;
using BelnoRo.UI.Storage;
using DotNetSettings = BelnoRo.Properties.DotNetSettings;

namespace BelnoRo.UI
{
	internal partial class MainForm : Form
	{
		private void InitializeDeviceManagement()
		{
			// The managers are created and their requests subscribed before the first action
			// refresh, which reads the list view's selection.
			_deviceListViewManager = new DeviceListViewManager(listViewDevices);
			_deviceMenuManager = new DeviceMenuManager(this, devicesToolStripMenuItem);
			_deviceListViewManager.RequestAnalysisStart += _deviceListViewManager_RequestAnalysisStart;
			_deviceListViewManager.RequestOpenTabPage += _deviceListViewManager_RequestOpenTabPage;
			UpdateInterfaceActions();
		}

		private void DeviceConnected(IMeasurementDevice device)
		{
			// The work is queued through RunOnGuiAsync because the managers change WinForms
			// controls. A demo device forces the list open and disables the toggle buttons. A real
			// device re-enables them and restores the stored visibility preference.
			this.RunOnGuiAsync(delegate
			{
				_deviceMenuManager.TryAddDevice(device);
				_deviceListViewManager.TryAddDevice(device);
				ShowDeviceList(user: false, device.IsDemoDevice);
			});
		}

		private void DeviceDisconnected(IMeasurementDevice device)
		{
			this.RunOnGuiAsync(delegate
			{
				// Associated windows are closed before the device leaves the managers. Only demo
				// devices also lose their slot tabs, so result tabs of real devices stay open.
				CloseAssociatedWindows(device);
				_deviceMenuManager.TryRemoveDevice(device);
				_deviceListViewManager.TryRemoveDevice(device);
				if (device.IsDemoDevice)
				{
					CloseTabPages(device);
				}
			});
		}

		private void CloseTabPages(IMeasurementDevice device)
		{
			foreach (IBatterySlot batterySlot in device.BatterySlots)
			{
				// Tabs are keyed by each slot's UniqueIdentifier, the same key OpenTabPage
				// receives when a list item opens its tab.
				TryCloseTabPage(((IBatterySlotBase)batterySlot).UniqueIdentifier);
			}
		}

		private void _deviceListViewManager_RequestAnalysisStart(MeasurementSlotListItem item)
		{
			StartPauseMeasurement(StartAction.None);
		}

		private void _deviceListViewManager_RequestOpenTabPage(MeasurementSlotListItem item)
		{
			OpenTabPage(item.UniqueIdentifier, item);
		}

		private void tsbToggleDevicePanel_Click(object sender, EventArgs e)
		{
			ToolStripButton toolStripButton;
			if ((toolStripButton = sender as ToolStripButton) != null)
			{
				// The button's current Checked state is inverted to get the requested visibility,
				// and the call is flagged as a user action.
				ShowDeviceList(user: true, !toolStripButton.Checked);
			}
		}

		/// <summary>
		/// With user false, the toggle buttons are enabled only when display is false. A non-demo
		/// device (false) then falls back to the stored preference, while a demo device (true)
		/// shows the list with the toggles locked. With user true, display is applied as given and
		/// persisted.
		/// </summary>
		private void ShowDeviceList(bool user, bool display)
		{
			if (!user)
			{
				EnableDeviceListToggleButtons(!display);
			}
			if (!(user || display))
			{
				// TryParse leaves display false when the stored value is missing or is not "True"
				// or "False", so the list stays hidden by default.
				bool.TryParse(PersistentVariableHandler.GetValue(Core.Utils.GetAssemblyGuid(), "UI_DisplayDevices"), out display);
			}
			CheckDeviceListToggleButtons(display);
			UpdateToolStripButtonText(display);
			ShowDeviceList(display);
			// Only explicit user choices are persisted, so automatic showing for demo devices
			// never overwrites the preference.
			if (user)
			{
				SaveDeviceListShowPreference(display);
			}
		}

		private void EnableDeviceListToggleButtons(bool enable)
		{
			overviewToolStripMenuItem.Enabled = (tsbToggleDevicePanel.Enabled = enable);
		}

		private void CheckDeviceListToggleButtons(bool check)
		{
			overviewToolStripMenuItem.Checked = (tsbToggleDevicePanel.Checked = check);
		}

		private void UpdateToolStripButtonText(bool display)
		{
			// The text is cut at the first '<', or failing that the first '>', and fresh arrows
			// are appended. For example, "Devices <<<" with display false becomes "Devices >>>".
			// The text must contain one of the two characters; otherwise Substring receives -1 and
			// throws.
			int arrowIndex = tsbToggleDevicePanel.Text.IndexOf('<');
			if (arrowIndex < 0)
			{
				arrowIndex = tsbToggleDevicePanel.Text.IndexOf('>');
			}
			tsbToggleDevicePanel.Text = tsbToggleDevicePanel.Text.Substring(0, arrowIndex) + (display ? "<<<" : ">>>");
		}

		private void ShowDeviceList(bool display)
		{
			splitContainerDevices.Panel1Collapsed = !display;
			// Actions are refreshed because UpdateTabPageAction passes Panel1Collapsed on to the
			// selected tab.
			UpdateInterfaceActions();
		}

		private static void SaveDeviceListShowPreference(bool display)
		{
			PersistentVariableHandler.TrySetValue(Core.Utils.GetAssemblyGuid(), "UI_DisplayDevices", display.ToString());
		}

		private void listViewDevices_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The lock serializes selection handling. The old slot must be unhooked before
			// _slotSelected is overwritten by the out parameter, or its event subscription would
			// be lost.
			lock (_selectedIndexChangedLock)
			{
				TryUnhookSelectedSlot();
				MeasurementSlotListItem slotSelected = _slotSelected;
				// The tab is opened only when the selection really moved to another item; the
				// selected slot is hooked again either way.
				if (TryGetSelectedMeasurmentSlot(out _slotSelected) && slotSelected != _slotSelected)
					OpenAppropriateTabPage();
				TryHookMeasurementSlot();
				UpdateInterfaceActions();
			}
		}

		private void TryUnhookSelectedSlot()
		{
			if (_slotSelected != null)
			{
				_slotSelected.PossibleCommandsChanged -= _slotSelected_PossibleCommandsChanged;
				// The slot's back reference to this form is held only while the slot is selected.
				_slotSelected.MainForm = null;
			}
		}

		private void OpenAppropriateTabPage()
		{
			OpenTabPage(_slotSelected.UniqueIdentifier, _slotSelected);
		}

		private void TryHookMeasurementSlot()
		{
			if (_slotSelected != null)
			{
				_slotSelected.PossibleCommandsChanged += _slotSelected_PossibleCommandsChanged;
				_slotSelected.MainForm = this;
			}
		}

		private void _slotSelected_PossibleCommandsChanged(object sender, FsmCommandUpdatedEventArgs args)
		{
			// This keeps the enabled actions in line with the selected slot's state-machine
			// commands as they change.
			UpdateInterfaceActions();
		}

		internal void UpdateInterfaceActions()
		{
			UpdateListViewContextMenuActions();
			UpdateTabPageAction();
		}

		private void UpdateListViewContextMenuActions()
		{
			MeasurementSlotListItem item;
			bool hasSlot = TryGetSelectedMeasurmentSlot(out item);
			// Each chained assignment gives the main menu item, the toolbar button and the context
			// item the same value. Putting hasSlot first keeps item from being dereferenced when
			// nothing is selected.
			miStartAnalysis.Enabled = (newAnalysisToolStripButton.Enabled = (newAnalysisToolStripMenuItem1.Enabled = (startMeasurementToolStripMenuItem.Enabled = hasSlot && item.CanStartAnalysis)));
			miRecoverBattery.Enabled = (chargeBatteryToolStripMenuItem.Enabled = hasSlot && (item.CanStartAnalysis || item.CanStartRecovery));
			miStopAnalysis.Enabled = (stopMeasurementToolStripMenuItem.Enabled = hasSlot && item.CanStop);
			quickTestToolStripMenuItem.Enabled = (quickTestToolStripMenuItem1.Enabled = hasSlot && item.CanStartQuickTest);
			// BMS actions need both a slot that can start a blocking action and BMS support.
			bool bmsActionsEnabled = hasSlot && item.CanStartBlockingAction && item.SupportsBMS;
			bMSScannerToolStripMenuItem.Enabled = (miBMSReader.Enabled = (readBMSToolStripMenuItem.Enabled = (readBMSEventLogToolStripMenuItem.Enabled = (readBMSEventLogToolStripMenuItem1.Enabled = bmsActionsEnabled))));
			miBMSScanner.Enabled = bmsActionsEnabled;
			bool bmsFirmwareUpdateEnabled = bmsActionsEnabled && item.BatterySlot.HasBootloadableBMSPlugin;
			updateBMSFirmwareToolStripMenuItem.Enabled = (updateBMSFirmwareToolStripMenuItem1.Enabled = bmsFirmwareUpdateEnabled);
			// Cable actions need a bootloadable cable plus either allowed BMS actions or a pending
			// operator question. The left side is true only with a non-null item, so the final
			// dereference is reached only when a slot is selected.
			bool cableActionsEnabled = (bmsActionsEnabled || item?.BatterySlot?.HasOperatorQuestion == true) && item.BatterySlot.HasBootloadableCable;
			updateConverterFirmwareToolStripMenuItem.Enabled = (updateConverterFirmwareToolStripMenuItem1.Enabled = cableActionsEnabled);
			cableUnlockFormToolStripMenuItem.Enabled = (cableUnlockFormToolStripMenuItem1.Enabled = cableActionsEnabled);
			clearWarningToolStripMenuItem1.Enabled = (clearWarningToolStripMenuItem.Enabled = hasSlot && item.BatterySlot.HasWarning);
			actionsToolStripMenuItem.Enabled = startMeasurementToolStripMenuItem.Enabled || stopMeasurementToolStripMenuItem.Enabled || chargeBatteryToolStripMenuItem.Enabled || stopMeasurementToolStripMenuItem.Enabled || clearWarningToolStripMenuItem.Enabled;
			// The action panel receives a null slot when nothing is selected.
			actionPanel.UpdatePossibleActions(item?.BatterySlot, hasSlot);
		}

		private void UpdateTabPageAction()
		{
			AnalysisResultsInsideTab tabPage;
			bool hasTab = TryGetSelectedAnalysisTab(out tabPage);
			uploadToManufacturerToolStripMenuItem.Enabled = (tsbUploadToServer.Enabled = hasTab);
			printReportToolStripMenuItem.Enabled = (printToolStripButton.Enabled = (savePDFToolStripButton.Enabled = (makePDFToolStripMenuItem.Enabled = (saveToolStripMenuItem.Enabled = (saveToolStripButton.Enabled = hasTab)))));
			// Upload also requires the tab page to allow it. tabPage is dereferenced only after
			// hasTab is true.
			uploadToManufacturerToolStripMenuItem.Enabled = (tsbUploadToServer.Enabled = hasTab && tabPage.TabPage.CanUpload);
			if (hasTab)
			{
				// The tab is told whether the device list is currently visible.
				tabPage.UpdatePossibleActions(!splitContainerDevices.Panel1Collapsed);
			}
		}

		private void contextMenuStripDevices_Opening(object sender, CancelEventArgs e)
		{
			if (listViewDevices.SelectedItems.Count == 0)
			{
				// The context menu does not open at all without a selection.
				e.Cancel = true;
				return;
			}
			MeasurementSlotListItem measurementSlotListItem = listViewDevices.SelectedItems[0] as MeasurementSlotListItem;
			// Confirming the end of charging is only offered while the slot waits before its
			// recharge or recharges.
			chargeDoneToolStripMenuItem.Enabled = (measurementSlotListItem.CurrentState == GuiBatteryState.DelayBeforeRecharge || measurementSlotListItem.CurrentState == GuiBatteryState.ReCharging);
		}

		private void InitializeFileManagement()
		{
			InitializeOpenResultDialog();
			InitializeOpenExampleDialog();
			InitializeSaveFileDialog();
			InitializeSavePDFFileDialog();
		}

		private void InitializeOpenResultDialog()
		{
			openResultDialog.InitialDirectory = Settings.Current.AnalysisResultsFolder;
			openResultDialog.Filter = Settings.Current.ResultExtensionFilter;
			openResultDialog.RestoreDirectory = true;
			// Several result files can be chosen at once. RestoreDirectory resets the process
			// working directory after the dialog closes.
			openResultDialog.Multiselect = true;
		}

		private void InitializeOpenExampleDialog()
		{
			// The examples folder is resolved against the current working directory, not the
			// application folder.
			openExampleDialog.InitialDirectory = Path.Combine(Environment.CurrentDirectory, DotNetSettings.Default.AnalysisExamplesSubfolder);
			openExampleDialog.RestoreDirectory = true;
			openExampleDialog.Filter = Settings.Current.ResultExtensionFilter;
		}

		private void InitializeSaveFileDialog()
		{
			saveResultFileDialog.Filter = Settings.Current.ResultExtensionFilter;
		}

		private void InitializeSavePDFFileDialog()
		{
			savePDFFileDialog.Title = Resources.Save_as_PDF_Document;
			savePDFFileDialog.Filter = "PDF File|*.pdf";
			savePDFFileDialog.FilterIndex = 1;
			savePDFFileDialog.OverwritePrompt = true;
		}

		private void savePDFToolStripButton_Click(object sender, EventArgs e)
		{
			makePDFToolStripMenuItem_Click(sender, e);
		}

		private void makePDFToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string fileName;
			// A cancelled dialog leaves fileName null, so no error is shown. The error box appears
			// only when a name was chosen but the PDF was not produced.
			if (MakePDFFromTabPage(tabControl.SelectedTab as AnalysisResultTabPage, out fileName))
			{
				if (MessageBox.Show(this, Strings.SuccessToSavePDF, Strings.SuccessToSave, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
				{
					// Process.Start with a file name opens the PDF through the shell's file
					// association.
					Process.Start(fileName);
				}
			}
			else if (fileName != null)
			{
				MessageBox.Show(this, Strings.FailedToSavePDF, Strings.FailedToSave, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// The method returns true only when a generator exists and reports success. fileName is
		/// non-null once the dialog was confirmed, whatever the outcome.
		/// </summary>
		internal bool MakePDFFromTabPage(AnalysisResultTabPage tabPage, out string fileName)
		{
			fileName = null;
			if (tabPage == null)
			{
				return false;
			}
			if (savePDFFileDialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return false;
			}
			try
			{
				AnalysisResultsInsideTab insideControl = tabPage.InsideControl;
				IOutputPlugin pDFGenerator = PluginManager.GetPDFGenerator();
				fileName = savePDFFileDialog.FileName;
				return pDFGenerator != null && pDFGenerator.ProcessResultData(tabPage.BatterySlot, insideControl.Parameters, insideControl.Results, savePDFFileDialog.FileName, Settings.Current.GetNewSettingsHandler());
			}
			catch (Exception ex)
			{
				IOException ex2;
				// Sharing and lock violations, for example a target PDF already open elsewhere,
				// return false without logging. Other exceptions are logged against the slot.
				if ((ex2 = ex as IOException) != null && ex2.TestErrorCode(Win32ErrorCodes.ERROR_SHARING_VIOLATION, Win32ErrorCodes.ERROR_LOCK_VIOLATION))
				{
					return false;
				}
				tabPage.BatterySlot.Log(Source.GUI, ex, "Couldn't create PDF report!");
			}
			return false;
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);
			if (ContainsFileDragData(e.Data))
			{
				string[] fileList = GetFileList(e.Data);
				// The drop is offered as a copy only when at least one dragged path has a result,
				// profile or bin extension.
				if (ContainsMeasurementResultFile(fileList) || ContainsProfileFile(fileList) || ContainsBinFile(fileList))
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			if (ContainsFileDragData(e.Data))
			{
				string[] files = GetFileList(e.Data);
				// The whole list is passed on; files with unknown extensions are skipped later,
				// during loading.
				OpenFiles(files);
			}
		}

		private static bool ContainsFileDragData(IDataObject data)
		{
			return data.GetDataPresent(DataFormats.FileDrop);
		}

		private static string[] GetFileList(IDataObject data)
		{
			return data.GetData(DataFormats.FileDrop) as string[];
		}

		public void OpenFiles(string[] files)
		{
			if (base.InvokeRequired)
			{
				// Calls from other threads are re-posted with BeginInvoke and return at once,
				// without waiting for loading.
				this.BeginInvoke(new Action<string[]>(OpenFiles), new object[] { files });
				return;
			}
			if (files.Length == 0)
			{
				return;
			}
			// The file list rides on Arguments, and loading starts only once the dialog has been
			// shown.
			PleaseWait pleaseWait = new PleaseWait("Loading Files");
			pleaseWait.Shown += pwFileOpen_Shown;
			pleaseWait.Arguments = files;
			ShowAppDialog(pleaseWait, false, null);
		}

		private void pwFileOpen_Shown(object sender, EventArgs args)
		{
			PleaseWait wnd;
			if ((wnd = sender as PleaseWait) != null)
			{
				try
				{
					string[] files = wnd.Arguments as string[];
					// Loading runs on a background MTA thread so the wait dialog stays responsive.
					// If the thread cannot start, the error is logged and the dialog is closed.
					Core.Utils.StartGlobalThread(delegate
					{
						ThreadedFileOpen(wnd, files);
					}, "File open thread", isBackground: true, ApartmentState.MTA);
				}
				catch (Exception value)
				{
					Logger.Log(Source.GUI, value);
					wnd.Done();
				}
			}
		}

		/// <summary>
		/// Each file is one progress step; three files give SetStepCount(3). The handlers run on
		/// the GUI thread through the synchronous Invoke, so the shared result log and bin list
		/// fill in file order. A failing file is logged and the loop moves on.
		/// </summary>
		private void ThreadedFileOpen(IProgressMonitor pw, string[] files)
		{
			StringBuilder result = new StringBuilder();
			List<string> list = new List<string>();
			pw.SetStepCount(files.Length);
			foreach (string path in files)
			{
				pw.StartStep(path);
				try
				{
					if (IsMeasurementResultFile(path))
					{
						this.Invoke(new Action<string>(TryLoadExistingReport), path);
					}
					else if (IsProfileFile(path))
					{
						this.Invoke(new Action<string, StringBuilder>(InstallProfile), path, result);
					}
					else if (IsBinFile(path))
					{
						this.Invoke(new Action<string, List<string>>(InstallBin), path, list);
					}
				}
				catch (Exception value)
				{
					Logger.Log(Source.GUI, value);
				}
				pw.FinishedStep();
			}
			if (list.Count > 0)
			{
				// All collected bin files go to the installer executable in a single call, after
				// the user is informed.
				MessageBox.Show(Resources.We_would_like_to_install_updat, Resources.Install_JALMETEC_BIN_Files, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				AdminApplicationExecuter.Execute(Path.Combine(Core.Utils.ApplicationPath, "BelnoRo.Installer.exe"), list.ToArray());
			}
			// The wait dialog is closed before the profile log is displayed.
			pw.Done();
			DisplayInstalledProfileLog(result);
		}

		private static void DisplayInstalledProfileLog(StringBuilder log)
		{
			if (log != null && log.Length > 0)
			{
				Program.ShowMessageWindow(log.ToString(), Resources.Installed_New_Profiles, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, null);
			}
		}

		private static bool IsMeasurementResultFile(string path)
		{
			// string.EndsWith here is case-sensitive, so an extension spelled in different case is
			// not recognized.
			return path.EndsWith(Settings.Current.AnalysisResultExtension);
		}

		private static bool IsProfileFile(string path)
		{
			return path.EndsWith(Settings.Current.BatteryParameterExtension);
		}

		private static bool IsBinFile(string path)
		{
			return path.EndsWith(Settings.Current.BinFileExtension);
		}

		private void recentFileToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			if (e != null)
			{
				// The recent-file menu item's text is the file path itself.
				TryLoadExistingReport(e.ClickedItem.Text);
			}
		}

		private void TryLoadExistingReport(string filePath)
		{
			TryLoadExistingReportWithError(filePath);
		}

		private bool TryLoadExistingReportWithError(string filePath)
		{
			try
			{
				Exception ex = null;
				// num runs from 3 down to 0, giving up to four load attempts. A non-result
				// extension breaks out at once with ex still null. FileNotFoundException is
				// rethrown to the outer catch without a retry. Other failures are kept, and the
				// last one is wrapped after all attempts have failed.
				for (int num = 3; num >= 0; num--)
				{
					try
					{
						if (!(Path.GetExtension(filePath)?.EndsWith(Settings.Current.AnalysisResultExtension) ?? false))
						{
							break;
						}
						LoadExistingReport(filePath);
						return true;
					}
					catch (FileNotFoundException)
					{
						throw;
					}
					catch (Exception ex2)
					{
						Logger.Log(Source.GUI, ex2, "Failed to load existing measurement data", Level.Warning);
						ex = ex2;
					}
				}
				if (ex != null)
				{
					throw new InvalidOperationException("Failed to load existing measurement data", ex);
				}
			}
			catch (Exception ex3)
			{
				Logger.Log(Source.GUI, ex3, Core.Utils.Format("Failed to open existing measurement result ({0})", filePath));
			}
			// Every path that did not return true ends here, so the user sees the invalid-file
			// message once.
			MessageBox.Show(this, Core.Utils.Format(Strings.InvalidMeasurementFileText, Path.GetFileName(filePath), Settings.Current.AnalysisResultExtension), Strings.InvalidMeasurementFileTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return false;
		}

		private void LoadExistingReport(string file)
		{
			BatterySlot batterySlot = BatterySlot.CreateFromFile(file);
			if (batterySlot.AnalysisResults == null)
			{
				// LoadFinished is called on both the failure path and the success path.
				batterySlot.LoadFinished();
				throw new NonLoggableException("analysis results not serialized");
			}
			// Appending the current tick count makes each load get its own tab key, so opening the
			// same file twice gives two tabs.
			OpenTabPage(batterySlot.AnalysisResults.Name + DateTime.Now.Ticks, batterySlot, Core.Utils.Format("File: {0}", batterySlot.AnalysisResults.Name));
			// Only files that opened successfully are added to the recent list.
			_recentMeasurmentFiles.AddFilePath(file);
			batterySlot.LoadFinished();
		}

		private static void InstallProfile(string source, StringBuilder result)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			string value = "Installed";
			// A profile is copied into the parameters folder and marked read-only. A source
			// already at the target path is reported as Ignored; the check is a plain string
			// comparison, so a differently spelled path to the same file is not caught.
			if (IsProfileFile(source))
			{
				string targetFile = Path.Combine(Settings.Current.BatteryParametersFolder, Path.GetFileName(source));
				if (targetFile != source)
				{
					if (File.Exists(targetFile))
					{
						value = "Updated";
						// The existing copy is deleted first because File.Copy without overwrite
						// throws when the target exists.
						DeleteExistingFile(targetFile);
					}
					File.Copy(source, targetFile);
					Core.Utils.SetReadOnlyAttribute(targetFile, true);
				}
				else
				{
					value = "Ignored";
				}
				// Each handled profile adds a line such as " - Updated: name" to the log that is
				// shown after loading.
				result.AppendFormat(" - {0}: {1}\r\n", value, Path.GetFileName(source));
			}
		}

		private static void InstallBin(string source, List<string> result)
		{
			if (IsBinFile(source))
			{
				result.Add(source);
			}
		}

		private static void DeleteExistingFile(string path)
		{
			// The read-only flag is cleared first because File.Delete fails on read-only files.
			if (Core.Utils.IsReadOnlyFile(path))
			{
				Core.Utils.SetReadOnlyAttribute(path, false);
			}
			File.Delete(path);
		}

		private static bool ContainsMeasurementResultFile(string[] files)
		{
			return files.Any(IsMeasurementResultFile);
		}

		private static bool ContainsProfileFile(string[] files)
		{
			return files.Any(IsProfileFile);
		}

		private static bool ContainsBinFile(string[] files)
		{
			return files.Any(IsBinFile);
		}

		private void tsbUploadToServer_Click(object sender, EventArgs e)
		{
			try
			{
				if (TryGetSelectedAnalysisTab(out var tabInside) && tabInside.TabPage.CanUpload)
				{
					// The upload takes the battery brand from the tab's parameters together with
					// the tab's result file path.
					CloudStorageHandler.Upload(this, tabInside.Parameters.BatteryParams.Brand, tabInside.TabPage.ResultFilePath);
				}
			}
			catch (Exception ex)
			{
				Logger.Log(Source.GUI, ex, "Failed to start upload");
				MessageBox.Show(this, ex.Message, "Error During Upload", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// P/Invoke declarations for user32 system-menu functions. GetSystemMenu with revert false
		/// returns a handle to the window menu for changes, and AppendMenu and InsertMenu add items
		/// to it by flags and command id.
		/// </summary>
		private class SafeNativeMethods
		{
			[DllImport("user32.dll", EntryPoint = "GetSystemMenu", CharSet = CharSet.Auto, SetLastError = true)]
			public static extern IntPtr GetSystemMenu(IntPtr windowHandle, bool revert);

			[DllImport("user32.dll", EntryPoint = "AppendMenu", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
			public static extern bool AppendMenu(IntPtr menuHandle, int flags, IntPtr idNewItem, string newItem);

			[DllImport("user32.dll", EntryPoint = "InsertMenu", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
			public static extern bool InsertMenu(IntPtr menuHandle, int position, int flags, IntPtr idNewItem, string newItem);
		}
	}
}
