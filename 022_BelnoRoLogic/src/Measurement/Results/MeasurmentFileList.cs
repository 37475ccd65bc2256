/*
 * Keeps a list of measurement file records together with the database version they were built
 * under, and raises PropertyChanged for InfoList whenever the list is replaced or changed through
 * Add, Remove or Trim. Update walks the list in chunks of 25 and reports progress per chunk. When
 * the stored version is below 2, each chunk is processed in parallel: records whose file exists
 * reload their slot information, and records whose file is gone are removed. Afterwards the
 * version is set to the compiled one, so NeedsUpdate turns false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using BelnoRo.Core;
using BelnoRo.Core.Logging;
using BelnoRo.Logic.Helpers;

namespace BelnoRo.Logic.Measurement.Results
{
    public class MeasurmentFileList : INotifyPropertyChanged
    {
        private List<MeasurmentFileInfo> _infoList = new List<MeasurmentFileInfo>();
        private const int CompiledDatabaseVersion = 2;

        public event PropertyChangedEventHandler PropertyChanged;

        public List<MeasurmentFileInfo> InfoList
        {
            get { return _infoList; }
            set
            {
                _infoList = value;
                PropertyChanged.Notify(() => InfoList);
            }
        } 

        public int DatabaseVersion { get; set; }

        public bool NeedsUpdate
        {
            // True for any mismatch, including a stored version higher than the compiled one.
            get { return DatabaseVersion != CompiledDatabaseVersion; }
        }

        internal void Update(IProgressMonitor monitor)
        {
            int numberOfFilesToUpdate = InfoList.Count;
            int filesUpdated = 0;
            if (monitor != null)
            {
                // Integer division, so 60 files give 2 steps.
                monitor.SetStepCount(numberOfFilesToUpdate / 25);
            }
            foreach (var list in InfoList.Split(25))
            {
                if (monitor != null)
                {
                    // Shows the files handled before this chunk; for the second chunk of 60 files
                    // this reads "25 / 60".
                    monitor.StartStep(string.Format("Updating files: {0} / {1}", filesUpdated, numberOfFilesToUpdate));
                }
                if (DatabaseVersion < 2)
                {
                    list.AsParallel().ForAll(f =>
                            {
                                if (File.Exists(f.FilePath))
                                {
                                    try
                                    {
                                        // The slot is disposed once its information has been
                                        // copied into the record.
                                        using (BatterySlot m = BatterySlot.CreateFromFile(f.FilePath))
                                        {
                                            f.SetSlotInformation(m);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failing file is logged and keeps its record, and the
                                        // other files still run.
                                        Logger.Log(Source.StateProcess,
                                                   ex,
                                                   "Failed to update measurement information for measurement: " +
                                                   Path.GetFileName(
                                                       f.FilePath));
                                    }
                                }
                                else
                                {
                                    // Removals from parallel workers are serialized on the shared
                                    // list.
                                    lock (_infoList)
                                    {
                                        Remove(f);
                                    }
                                }
                    });
                }
                // Advances by a fixed 25, not by the chunk's actual size.
                filesUpdated += 25;

                if (monitor != null)
                {
                    monitor.FinishedStep();
                }
            }
            DatabaseVersion = CompiledDatabaseVersion;
        }

        public void Sort()
        {
            InfoList.Sort();
        }

        internal void Add(MeasurmentFileInfo inf)
        {
            InfoList.Add(inf);
            PropertyChanged.Notify(() => InfoList);
        }

        internal void Remove(MeasurmentFileInfo inf)
        {
            InfoList.Remove(inf);
            PropertyChanged.Notify(() => InfoList);
        }

        internal void Trim(int numberOfItemsToKeep)
        {
            // Assigns through the setter so listeners are notified. A count of zero or less leaves
            // an empty list, and a count above the size keeps every item.
            InfoList = _infoList.Take(numberOfItemsToKeep).ToList();
        }
    }
}
