/*
 * Keeps an in-memory index of battery parameter files from the folder named in the settings. The
 * index is keyed by path and guarded by one reader/writer lock. Initialize runs once: it records
 * the folder, renames legacy ".bp" files, starts a FileSystemWatcher and loads every matching
 * file. After that, the watcher handlers add, replace or drop single entries and raise DBChanged
 * with the new entry count. A settings change to a different folder tears the watcher down, clears
 * the once-flag and initializes again. The query methods read under the read lock and return
 * sorted distinct values or Clone results.
 */
namespace BelnoRo.Logic
{
		using System;
		using System.IO;
		using System.Linq;
		using System.Collections.Generic;
		using System.Text.RegularExpressions;
		using System.Threading;
		using BelnoRo.Core;
		using BelnoRo.Core.Atomics;
		using BelnoRo.Core.Data;
		using BelnoRo.Core.Logic;
		using BelnoRo.Core.Plugins;
		using BelnoRo.Logic.Comparators;
		using BelnoRo.Logic.Data;
		using BelnoRo.Logic.Preferences;

		public static class BatteryDB
		{
				/// <summary>
				/// Once-flag for Initialize: the body runs only when Set() returns false, and
				/// Settings_SettingsChanged resets it so a new folder can be indexed.
				/// </summary>
				private static readonly AtomicBool _initialize = new AtomicBool();
				/// <summary>
				/// One lock shared by every index access, created thread-safely on first use; it is
				/// never re-entered, because ReaderWriterLockSlim refuses recursion by default.
				/// </summary>
				private static readonly Lazy<ReaderWriterLockSlim> _lock = new Lazy<ReaderWriterLockSlim>(() => new ReaderWriterLockSlim(), true);
				/// <summary>
				/// Keyed by the path each loaded profile reports through FullPath(), and only ever
				/// changed while the write lock is held.
				/// </summary>
				private static readonly Dictionary<string, BatteryParameters> BatteryList = new Dictionary<string, BatteryParameters>();
				private static FileSystemWatcher _fsWatcher;
				private static string _indexDirectory = null;
				/// <summary>
				/// Progress sink for the current Rebuild only; TrySendDone clears it, so later
				/// watcher-driven loads report no progress.
				/// </summary>
				private static IProgressMonitor _monitor = null;

				/// <summary>
				/// Runs on first use of the type, so the folder-change callback is hooked before
				/// any Initialize.
				/// </summary>
				static BatteryDB()
				{
						GlobalEventManager.RegisterCallback(ActionEvents.SettingsChanged, Settings_SettingsChanged);
				}

				/// <summary>
				/// Counts matching files directly on disk, without the lock or the index, so files
				/// that failed to load are still counted here.
				/// </summary>
				public static int GetProfileCount()
				{
						var files = Directory.GetFiles(Settings.Current.BatteryParametersFolder, Utils.Format("*{0}", Settings.Current.BatteryParameterExtension));
						return files.Length;
				}

				private static void Settings_SettingsChanged(object sender, EventArgs args)
				{
						// Ordinal, case-sensitive comparison: a folder path differing only in
						// letter case counts as a change and triggers a full re-index.
						if (Settings.Current.BatteryParametersFolder.Equals(_indexDirectory))
						{
								return;
						}
						
						try
						{
								_lock.Value.EnterWriteLock();
								// Before the first Initialize there is no watcher to stop.
								if (_fsWatcher != null)
								{
										EnableFileWatch(false);
										_fsWatcher.Dispose();
								}
								_fsWatcher = null;
								_initialize.Reset();
						}
						finally
						{
								_lock.Value.ExitWriteLock();
						}

						// Called only after the write lock is released, as Initialize takes the
						// write lock itself and a nested entry would throw.
						Initialize(null);
				}

				/// <summary>
				/// Receives the entry count after a watcher-driven change; it is not raised by
				/// Initialize or Rebuild.
				/// </summary>
				public static event Action<int> DBChanged = null;

				#region Initialize

				public static void Initialize(IProgressMonitor monitor)
				{
						// A second call returns at once, even while the first is still loading, so
						// later callers may see a partly built index.
						if (_initialize.Set())
						{
								return;
						}

						try
						{
								_lock.Value.EnterWriteLock();
								_indexDirectory = Settings.Current.BatteryParametersFolder;
								RenameProfiles();
								CreateFileWatch();
								// The watcher is enabled before the scan, so files changed during
								// Rebuild still raise events; those handlers block on the write
								// lock until Initialize finishes.
								EnableFileWatch(true);
								Rebuild(monitor);
						}
						finally
						{
								_lock.Value.ExitWriteLock();
						}
				}

				private static void CreateFileWatch()
				{
						_fsWatcher = new FileSystemWatcher(_indexDirectory, Utils.Format("*{0}", Settings.Current.BatteryParameterExtension));
						_fsWatcher.Changed += fsWatcher_Changed;
						_fsWatcher.Deleted += fsWatcher_Deleted;
						_fsWatcher.Renamed += fsWatcher_Renamed;
				}

				public static void EnableFileWatch(Boolean bEna)
				{
						_fsWatcher.EnableRaisingEvents = bEna;
				}

				private static void RenameProfiles()
				{
						string[] files = Directory.GetFiles(_indexDirectory, Utils.Format("*{0}", ".bp"));
						foreach (string file in files)
						{
								// Keeps the path and base name and swaps only the extension.
								// A legacy file whose target name already exists is left as it
								// is, as File.Move would throw and the current file is kept.
								string target = Utils.Format("{0}{1}", file.Substring(0, file.LastIndexOf('.')), Settings.Current.BatteryParameterExtension);
								if (!File.Exists(target))
								{
										File.Move(file, target);
								}
						}
				}

				/// <summary>
				/// Takes no lock of its own, and Initialize calls it while holding the write lock.
				/// Progress runs SetStepCount(n), then StartStep/FinishedStep per file, then Done,
				/// so 3 files give 3 steps.
				/// </summary>
				public static bool Rebuild(IProgressMonitor monitor)
				{
						_monitor = monitor;
						BatteryList.Clear();

						string[] files = GetFileList();
						TrySetStepCount(files.Length);
						HashFiles(files);
						TrySendDone();
						return false;
				}

				private static string[] GetFileList()
				{
						return Directory.GetFiles(_indexDirectory, Utils.Format("*{0}", Settings.Current.BatteryParameterExtension));
				}

				private static void TrySetStepCount(int length)
				{
						_monitor?.SetStepCount(length);
				}

				private static void HashFiles(string[] files)
				{
						foreach (var file in files)
						{
								ProcessFile(file);
						}
				}

				private static void ProcessFile(string fileName)
				{
						// FinishedStep follows even when loading fails, because HashFile catches
						// every exception and returns false.
						TrySendStartStep(Path.GetFileNameWithoutExtension(fileName));
						HashFile(fileName);
						TrySendFinishedStep();
				}

				private static void TrySendStartStep(string fileName)
				{
						_monitor?.StartStep(fileName);
				}

				/// <summary>
				/// Entry point for single-file reloads outside Initialize; this is why the rename
				/// handler, which already holds the write lock, calls HashFile directly instead.
				/// </summary>
				private static bool RehashFile(string fileName)
				{
						try
						{
								_lock.Value.EnterWriteLock();
								return HashFile(fileName);
						}
						finally
						{
								_lock.Value.ExitWriteLock();
						}
				}

				private static void TrySendFinishedStep()
				{
						_monitor?.FinishedStep();
				}

				private static bool HashFile(string fileName)
				{
						try
						{
								// If loading throws, any entry already held for this file stays as
								// it was.
								var bp = BatteryParameters.FileLoad(fileName, true);
								TryUpdateParameters(bp);
								// The key comes from the loaded profile rather than from fileName,
								// and the delete and rename handlers look entries up by the
								// watcher's path, so the two must agree.
								var filename = bp.FullPath();
                                // Remove then Add makes a reload replace the existing entry; Add
                                // alone would throw on a duplicate key.
                                if (BatteryList.ContainsKey(filename))
                                {
                                    BatteryList.Remove(filename);
                                }
                                BatteryList.Add(filename, bp);
						}
						catch (Exception)
						{
								//Ignore error, continue with next file
								return false;
						}
						return true;
				}

				private static void TryUpdateParameters(BatteryParameters bp)
				{
						// A profile whose Update reports a change is written back before it is
						// indexed.
						if (bp.Update(null, null))
						{
								bp.FileSave(true, false);
						}
				}

				private static void TrySendDone()
				{
						_monitor?.Done();
						_monitor = null;
				}

				#endregion Initialize

				#region FileWatch

				private static void fsWatcher_Changed(object sender, FileSystemEventArgs e)
				{
						// Waits up to 10 × 10 ms, about 100 ms in all, for the file to have
						// content. A file caught while empty or mid-write is not loaded. If it is
						// still empty or gone after that, the change is ignored.
						var retry = 10;
						do
						{
								Thread.Sleep(10);
								var fi = new FileInfo(e.FullPath);
								if (fi.Exists && fi.Length > 0)
								{
										// The bool result is ignored, so DBChanged is raised even
										// when the reload failed and the index is unchanged.
										RehashFile(e.FullPath);
										OnDBChanged(BatteryList.Count);

										return;
								}
						}
						while (--retry != 0);
				}

				private static void fsWatcher_Deleted(object sender, FileSystemEventArgs e)
				{
						try
						{
								try
								{
										// An upgradeable read lets the presence check run without
										// blocking readers, and it is upgraded only when there is
										// something to remove.
										_lock.Value.EnterUpgradeableReadLock();
										if (!BatteryList.ContainsKey(e.FullPath))
										{
												// Untracked files return here; the finally blocks
												// still release the lock, and DBChanged is not
												// raised.
												return;
										}

										try
										{
												// Write-lock entry nested inside the upgradeable
												// read; both are released in reverse order by the
												// finally blocks.
												_lock.Value.EnterWriteLock();
												BatteryList.Remove(e.FullPath);
										}
										finally
										{
												_lock.Value.ExitWriteLock();
										}
								}
								finally
								{
										_lock.Value.ExitUpgradeableReadLock();
								}
								OnDBChanged(BatteryList.Count);
						}
						catch (Exception)
						{
						}
				}

				private static void fsWatcher_Renamed(object sender, RenamedEventArgs e)
				{
						try
						{
								try
								{
										_lock.Value.EnterUpgradeableReadLock();
										// Only renames of indexed files are handled, so a file
										// renamed into the watched pattern is not loaded here.
										if (!BatteryList.ContainsKey(e.OldFullPath))
										{
												return;
										}

										try
										{
												_lock.Value.EnterWriteLock();
												BatteryList.Remove(e.OldFullPath);
												// The old entry is removed first, so if loading the
												// new name fails the profile simply drops out of the
												// index.
												HashFile(e.FullPath);
										}
										finally
										{
												_lock.Value.ExitWriteLock();
										}
								}
								finally
								{
										_lock.Value.ExitUpgradeableReadLock();
								}
								OnDBChanged(BatteryList.Count);
						}
						catch (Exception)
						{
						}
				}

				#endregion FileWatch
				#region HashTable

				public static float[] GetAvailableVoltages()
				{
						// A null literal cannot bind to float, so this picks the array overload
						// and lists voltages over the whole index.
						return GetAvailableVoltages(null);
				}

				public static float[] GetAvailableVoltages(float capacity)
				{
						try
						{
								_lock.Value.EnterReadLock();
								// The -1 arguments switch off the voltage and energy tests, and a
								// capacity of 0 or less switches off its test too, so every
								// profile passes.
								return BatteryList.Values
										.Where(bp => MatchingParamters(bp, -1, capacity, -1))
										.Distinct(new BatteryParameterVoltageEqualityComparer())
										.OrderBy(bp => bp.NominalVoltage)
										.Select(bp => bp.NominalVoltage)
										.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				public static float[] GetAvailableVoltages(BatteryParameters[] inputArray)
				{
						try
						{
								_lock.Value.EnterReadLock();
								// ToArray takes a snapshot of the index; a caller-supplied array
								// is used as given and only needs the lock for the null case.
								var array = inputArray ?? BatteryList.Values.ToArray();
								return array
									.Distinct(new BatteryParameterVoltageEqualityComparer())
									.OrderBy(bp => bp.NominalVoltage)
									.Select(bp => bp.NominalVoltage)
									.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				public static float[] GetAvailableCapacities()
				{
						// The cast selects the array overload; a bare null would be ambiguous
						// against the VoltageRange overload.
						return GetAvailableCapacities((BatteryParameters[])null);
				}

				public static float[] GetAvailableCapacities(float voltage)
				{
						try
						{
								_lock.Value.EnterReadLock();
								return BatteryList.Values
										.Where(bp => MatchingParamters(bp, voltage, -1, -1))
										.Distinct(new BatteryParameterCapacityEqualityComparer())
										.OrderBy(bp => bp.RatedCapicity)
										.Select(bp => bp.RatedCapicity)
										.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				public static float[] GetAvailableCapacities(VoltageRange range)
				{
						try
						{
								_lock.Value.EnterReadLock();
								return BatteryList.Values
										.Where(bp => range.MinMax.InBetween(bp.NominalVoltage))
										.Distinct(new BatteryParameterCapacityEqualityComparer())
										.OrderBy(bp => bp.RatedCapicity)
										.Select(bp => bp.RatedCapicity)
										.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				public static float[] GetAvailableCapacities(BatteryParameters[] inputArray)
				{
						try
						{
								_lock.Value.EnterReadLock();
								var array = inputArray ?? BatteryList.Values.ToArray();
								return array
										.Distinct(new BatteryParameterCapacityEqualityComparer())
										.OrderBy(bp => bp.RatedCapicity)
										.Select(bp => bp.RatedCapicity)
										.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				public static float[] GetAvailableEnergies()
				{
						return GetAvailableEnergies((BatteryParameters[])null);
				}

				public static float[] GetAvailableEnergies(float voltage)
				{
						try
						{
								_lock.Value.EnterReadLock();
								return BatteryList.Values
										.Where(bp => MatchingParamters(bp, voltage, -1, -1))
										.Distinct(new BatteryParameterEnergyEqualityComparer())
										.OrderBy(bp => bp.RatedEnergy)
										.Select(bp => bp.RatedEnergy)
										.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				public static float[] GetAvailableEnergies(VoltageRange range)
				{
						try
						{
								_lock.Value.EnterReadLock();
								return BatteryList.Values
										.Where(bp => range.MinMax.InBetween(bp.NominalVoltage))
										.Distinct(new BatteryParameterEnergyEqualityComparer())
										.OrderBy(bp => bp.RatedEnergy)
										.Select(bp => bp.RatedEnergy)
										.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				public static float[] GetAvailableEnergies(BatteryParameters[] inputArray)
				{
						try
						{
								_lock.Value.EnterReadLock();
								var array = inputArray ?? BatteryList.Values.ToArray();
								return array
									.Distinct(new BatteryParameterEnergyEqualityComparer())
									.OrderBy(bp => bp.RatedEnergy)
									.Select(bp => bp.RatedEnergy)
									.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				public static BatteryParameters[] SearchBarcode(string barcode)
				{
						try
						{
								_lock.Value.EnterReadLock();
								return BatteryList.Values.Where(bp => MatchingBarcode(bp, barcode))
										.Select(bp => bp.Clone<BatteryParameters>())
										.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				private static bool MatchingBarcode(BatteryParameters bp, string barcode)
				{
						// Profiles without a pattern never match, not even for an empty search
						// barcode.
						if (String.IsNullOrEmpty(bp.BarCodeMatch))
						{
								return false;
						}

						// An empty barcode lists every profile that has a pattern.
						if (String.IsNullOrEmpty(barcode))
						{
								return true;
						}

						// Regex.Match finds the pattern anywhere in the barcode unless it is
						// anchored, and an invalid pattern throws out of SearchBarcode.
						return Regex.Match(barcode, bp.BarCodeMatch, RegexOptions.IgnoreCase).Success;
				}

				public static BatteryParameters[] SearchParameters(double volt, double capacity, double energy)
				{
						try
						{
								_lock.Value.EnterReadLock();
								// With voltage and capacity both near zero, every profile is
								// returned and energy is not checked, e.g. (0, 0, 50) lists all.
								if (Math.Abs(volt) < 0.0001 && Math.Abs(capacity) < 0.0001)
								{
										return BatteryList.Values.Select(bp => bp.Clone<BatteryParameters>())
												.ToArray();
								}
								else
								{
										return BatteryList.Values.Where(bp => MatchingParamters(bp, volt, capacity, energy))
												.Select(bp => bp.Clone<BatteryParameters>())
												.ToArray();
								}
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				private static bool MatchingParamters(BatteryParameters bp, double volt, double capacity, double energy)
				{
						// Each criterion passes within an absolute 0.001, or when its value is 0
						// or less. For example, (12, 0, 0) returns every 12 V profile, whatever
						// its capacity or energy.
						if ((Math.Abs(bp.NominalVoltage - volt) < 0.001 || volt <= 0) &&
							(Math.Abs(bp.RatedCapicity - capacity) < 0.001 || capacity <= 0) &&
							(Math.Abs(bp.RatedEnergy - energy) < 0.001 || energy <= 0))
						{
								return true;
						}

						return false;
				}

				public static BatteryParameters[] SearchBestMatch(float volt, float capacity)
				{
						try
						{
								_lock.Value.EnterReadLock();
								return BatteryList.Values.Where(bp => CloseMatchingParameters(bp, volt, capacity))
										.Select(bp => bp.Clone<BatteryParameters>())
										.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				private static bool CloseMatchingParameters(BatteryParameters bp, double volt, double capacity)
				{
						// Voltage must match within 0.001, and capacity within just under 1. For a
						// search of 12 V and 10, ratings of 9.2 or 10.9 pass, but exactly 9 or 11
						// fail.
						if (Math.Abs(bp.NominalVoltage - volt) < 0.001 && Math.Abs(bp.RatedCapicity - capacity) <= 1 - 1e-8)
						{
								return true;
						}

						return false;
				}

				public static BatteryParameters[] SearchBestMatch(float startVoltage, float stopVoltage, float capacity)
				{
			try
			{
				_lock.Value.EnterReadLock();
				return BatteryList.Values.Where(bp => CloseMatchingParameters(bp, startVoltage, stopVoltage, capacity))
					.Select(bp => bp.Clone<BatteryParameters>())
					.ToArray();
			}
			finally
			{
				_lock.Value.ExitReadLock();
			}
		}

		private static bool CloseMatchingParameters(BatteryParameters bp, double startVoltage, double stopVoltage, double capacity)
		{
			// Voltage limits are inclusive; with startVoltage above stopVoltage nothing passes.
			// Capacity uses the same just-under-1 window as the two-argument overload.
			if (bp.NominalVoltage >= startVoltage && bp.NominalVoltage <= stopVoltage && Math.Abs(bp.RatedCapicity - capacity) <= 1 - 1e-8)
			{
				return true;
			}

			return false;

		}

		#endregion

		#region Get Clones

		public static BatteryParameters[] GetAll()
		{
						try
						{
								_lock.Value.EnterReadLock();
								// Hands out Clone results instead of the indexed objects, and only
								// while the read lock is held.
								return
										(from entry in BatteryList.Values
												select entry.Clone<BatteryParameters>())
										.ToArray();
						}
						finally
						{
								_lock.Value.ExitReadLock();
						}
				}

				public static object[] GetAllProfilesSupporting<T>()
				{
						return GetAllProfilesSupporting<T>(null);
				}

				public static object[] GetAllProfilesSupporting<T>(Func<T, bool> validator)
				{

						// Works on the GetAll result, so filtering and sorting run after the lock
						// is released. Profiles without a BMS interface of type T, or rejected by
						// the validator, are dropped, and the rest are sorted by ModelName.
						return (from b in GetAll()
										where b.TryGetBMSInterface(out IBMSPlugin bms) &&
													bms is T &&
													(validator == null || validator((T)bms))
										orderby b.ModelName
										select b)
										.Cast<object>()
										.ToArray();
				}
				#endregion Get Clones

				private static void OnDBChanged(int count)
				{
						// Raised on whatever thread delivered the watcher event and outside the
						// lock, so handlers may query the index again.
						DBChanged?.Invoke(count);
				}
		}
}
