/*
 * Builds a plain-text diagnostic report in one StringBuilder, covering the application, connected
 * measurement devices, logs, settings and the host machine's WMI data. Each GetSystemInformation
 * overload creates an instance and starts Collect. With a callback, Collect runs on a separate MTA
 * thread and hands the instance to the callback when it finishes; without one, it runs on the
 * caller's thread and the instance is returned. Collect calls the section methods in a fixed
 * order, each writing a dashed heading and its lines, and SystemInfo exposes the accumulated text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Windows;
using BelnoRo.Core.Windows.WMI;
using BelnoRo.Logic;
using BelnoRo.Logic.Devices;
using BelnoRo.Logic.Preferences;
using OperatingSystem = BelnoRo.Core.Windows.WMI.OperatingSystem;

namespace BelnoRo.UI.Helpers
{
    internal class SystemInformation
    {
        /// <summary>
        /// Set only when a callback was given and collection runs on a background thread; it stays
        /// null for synchronous collection.
        /// </summary>
        private Thread _collectionThread;
        private readonly Action<SystemInformation> _informationCallback;
        /// <summary>
        /// Shared report buffer that every section method appends to, in the order Collect calls
        /// them.
        /// </summary>
        private readonly StringBuilder _stringBuilder = new StringBuilder();

        /// <summary>
        /// Private, so instances come only from the GetSystemInformation overloads, which also
        /// start collection.
        /// </summary>
        private SystemInformation(Action<SystemInformation> informationCallback)
        {
            _informationCallback = informationCallback;
        }

        private void CollectInformation()
        {
            // With a callback, this method returns at once while the work continues on the new
            // thread; without one, Collect finishes before this method returns.
            if (_informationCallback != null)
            {
                _collectionThread = Core.Utils.StartGlobalThread(Collect, "Collect System Information", true,
                    ApartmentState.MTA);
                return;
            }

            Collect();
        }

        private void Collect()
        {
            // Clearing first keeps a repeated collection from appending a second copy of the
            // report.
            _stringBuilder.Clear();

            // The sections before OperatingSystemInformation have no exception handling, so a
            // throw there ends Collect early and the callback is never invoked.
            SoftwareInformation();
            CompanyInformation();
            LogList();
            Preferences();
            PersistentVariables();
            BatteryProfiles();
            OperatingSystemInformation();
            HardwareInformation();
            ProcessList();
            ProductList();
            DeviceList();
            DriverList();
            ServiceList();

            // Invoked on whichever thread ran Collect, which in callback mode is the collection
            // thread started above.
            _informationCallback?.Invoke(this);
        }

        private void SoftwareInformation()
        {
            _stringBuilder.AppendLine("--- SOFTWARE INFORMATION -----------------------------------------");
            // AppendFormat adds no newline; the leading line breaks of the next heading end this
            // line.
            _stringBuilder.AppendFormat("BelnoRo version: {0} ({1})", LogicRelease.Build,
                LogicRelease.Release);
            _stringBuilder.AppendLine("\n\n--- DEVICE INFORMATION -------------------------------------------");

            IMeasurementDevice[] devices = MeasurementSlotManager.ConnectedDevices.ToArray();
            // Sorting gives an order independent of how ConnectedDevices enumerates them;
            // Array.Sort throws if the elements cannot be compared.
            Array.Sort(devices);
            foreach (IMeasurementDevice dev in devices)
            {
                // {0,-30} left-aligns the name in a 30-character column, so a 12-character name
                // gets 18 trailing spaces before the colon.
                _stringBuilder.AppendFormat("{0,-30}: ({1})\n", dev.FullName,
                    dev.DeviceVersion);
            }
        }

        private void CompanyInformation()
        {
            _stringBuilder.AppendLine("\n\n--- COMPANY INFORMATION ------------------------------------------");
            _stringBuilder.AppendLine(CompanyInfo.TextLayout);
        }

        private void LogList()
        {
            _stringBuilder.AppendLine("\n\n--- LOG ACTIVE ---------------------------------------------------");
            foreach (string line in Logger.Backlog)
            {
                _stringBuilder.AppendLine(line);
            }

            _stringBuilder.AppendLine("\n\n--- LOG FILE -----------------------------------------------------");
            // FileShare.ReadWrite allows opening the file while another handle still has it open
            // for writing; FileMode.Open throws if the file is missing, and nothing here catches
            // that.
            using (FileStream fs = File.Open(Settings.LogPath, FileMode.Open, FileAccess.Read,
                FileShare.ReadWrite))
            using (StreamReader rdr = new StreamReader(fs))
            {
                foreach (string line in rdr.ReadToEnd().Split(new[] {"\r\n"},
                        StringSplitOptions.RemoveEmptyEntries)
                    .AsEnumerable().Reverse().Take(1000).ToArray())
                {
                    _stringBuilder.AppendLine(line);
                }
            }
        }

        private void Preferences()
        {
            _stringBuilder.AppendLine("\n\n--- PREFERENCES --------------------------------------------------");
            _stringBuilder.AppendLine(Settings.ToXml());
        }

        private void PersistentVariables()
        {
            _stringBuilder.AppendLine("\n\n--- PERSISTENT VARIABLES -----------------------------------------");
            _stringBuilder.AppendLine(PersistentVariableHandler.ToXml());
        }

        private void BatteryProfiles()
        {
            _stringBuilder.AppendLine("\n\n--- BATTERY PROFILES ---------------------------------------------");
            // The leading " - " plus the "\n - " separator puts a " - " bullet before every model
            // name, so names A and B become " - A" and " - B" on separate lines. With no profiles,
            // only " - " is written.
            _stringBuilder.AppendLine(" - " + string.Join("\n - ", BatteryDB.GetAll().Select(s =>
            {
                return s.ModelName;
            })));
        }

        private void OperatingSystemInformation()
        {
            // From here on, each section catches its own failures and writes the formatted
            // exception into the report instead of stopping Collect.
            try
            {
                _stringBuilder.AppendLine("\n\n--- OPERATING SYSTEM INFORMATION ---------------------------------");
                foreach (OperatingSystem os in SystemInformationProvider.OperatingSystems)
                {
                    _stringBuilder.AppendLine(os.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }
        }

        private void HardwareInformation()
        {
            _stringBuilder.AppendLine("\n\n--- SYSTEM INFORMATION -------------------------------------------");

            // Each query has its own try block, so a failure only cuts short that query's entries;
            // lines already appended remain, and later queries still run.
            try
            {
                foreach (BaseBoard bb in SystemInformationProvider.BaseBoards)
                {
                    _stringBuilder.AppendLine(bb.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }

            try
            {
                foreach (Core.Windows.WMI.Processor processor in SystemInformationProvider.Processors)
                {
                    _stringBuilder.AppendLine(processor.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }

            try
            {
                foreach (Core.Windows.WMI.ComputerSystem system in SystemInformationProvider.ComputerSystems)
                {
                    _stringBuilder.AppendLine(system.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }

            try
            {
                foreach (VideoController ctrl in SystemInformationProvider.VideoControllers)
                {
                    _stringBuilder.AppendLine(ctrl.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }
        }

        private void ProcessList()
        {
            _stringBuilder.AppendLine("\n\n--- PROCESS LIST -------------------------------------------------");

            try
            {
                foreach (Core.Windows.WMI.Process p in SystemInformationProvider.Processes)
                {
                    _stringBuilder.AppendLine(p.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }
        }

        private void ProductList()
        {
            _stringBuilder.AppendLine("\n\n--- INSTALLED PRODUCTS -------------------------------------------");
            try
            {
                foreach (Product prod in SystemInformationProvider.Products)
                {
                    _stringBuilder.AppendLine(prod.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }
        }

        private void DeviceList()
        {
            _stringBuilder.AppendLine("\n\n--- USB CONTROLLER DEVICES ---------------------------------------");
            // Each of the three lists here has its own heading and its own try block, so one
            // failing query does not hide the others.
            try
            {
                foreach (USBControllerDevice dev in SystemInformationProvider.USBControllerDevices)
                {
                    _stringBuilder.AppendLine(dev.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }

            _stringBuilder.AppendLine("\n\n--- USB CONTROLLERS ----------------------------------------------");
            try
            {
                foreach (USBController ctrl in SystemInformationProvider.USBControllers)
                {
                    _stringBuilder.AppendLine(ctrl.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }

            _stringBuilder.AppendLine("\n\n--- PNP ENTITIES -------------------------------------------------");
            try
            {
                // Materialised into an array so Array.Sort can order the entities; if the query
                // fails here, only the heading and the exception text appear.
                PnPEntity[] pnp = SystemInformationProvider.PnPEntities.ToArray();
                Array.Sort(pnp);
                foreach (PnPEntity ent in pnp)
                {
                    _stringBuilder.AppendLine(ent.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }
        }

        private void DriverList()
        {
            _stringBuilder.AppendLine("\n\n--- DRIVERS ------------------------------------------------------");
            try
            {
                foreach (Core.Windows.WMI.Driver drv in SystemInformationProvider.Drivers)
                {
                    _stringBuilder.AppendLine(drv.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }
        }

        private void ServiceList()
        {
            _stringBuilder.AppendLine("\n\n--- SERVICES -----------------------------------------------------");
            try
            {
                // Sorted like the PnP entities; because the whole list is read first, a query
                // failure appends no service lines at all.
                Core.Windows.WMI.Service[] svcs = SystemInformationProvider.Services.ToArray();
                Array.Sort(svcs);
                foreach (Core.Windows.WMI.Service svc in svcs)
                {
                    _stringBuilder.AppendLine(svc.ToString());
                }
            }
            catch (Exception ex)
            {
                _stringBuilder.AppendLine(Logger.FormatException(ex));
            }
        }

        /// <summary>
        /// Returns the buffer as it is at call time; in callback mode, read it inside the callback,
        /// since an earlier read can return a partial report.
        /// </summary>
        public string SystemInfo => _stringBuilder.ToString();

        /// <summary>
        /// Returns immediately; the finished instance reaches the caller only through the callback,
        /// and only if every unguarded section succeeds.
        /// </summary>
        public static void GetSystemInformation(Action<SystemInformation> informationCallback)
        {
            SystemInformation information = new SystemInformation(informationCallback);
            information.CollectInformation();
        }

        /// <summary>
        /// Collects on the calling thread, blocking until all queries finish; exceptions from
        /// unguarded sections propagate to the caller.
        /// </summary>
        public static SystemInformation GetSystemInformation()
        {
            SystemInformation information = new SystemInformation(null);
            information.CollectInformation();
            return information;
        }
    }
}
