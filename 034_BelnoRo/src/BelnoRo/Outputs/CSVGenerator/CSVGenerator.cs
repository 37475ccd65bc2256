/*
 * Output plugin that appends one tab-separated row per battery test result to two files: a
 * per-result file and measurements.csv in the storage directory. The static constructor builds the
 * column names once, and the row writer in the second ProcessResultData must emit values in
 * exactly that order and count. Before each append, the existing header's field count is compared
 * with _columns; on a mismatch the old file is renamed with a .bak suffix and a fresh one with the
 * current header is created. Settings live in a CSVSettings instance that ParseSettingsXML
 * replaces.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;

namespace BelnoRo.Outputs.CSVGenerator
{
    public class CSVGenerator : IOutputPlugin
    {
        #region content
        #region Plugin Header Information
        /// <summary>
        /// Fields are tab-separated despite the .csv names; the header check splits on the first
        /// character of this string, so it must stay a single character.
        /// </summary>
        private const string SEPERATOR = "\t";
        private ILogger _logger = null;

        public string Name
        {
            get { return "CSV Generator"; }
        }

        public string SettingsGUID
        {
            get { return Utils.GetAssemblyGuid(); }
        }

        public string Description
        {
            get { return "Create CSV output of all the results"; }
        }

        public string Author
        {
            get { return "Example Devices"; }
        }

        public string Version
        {
            get { return Utils.GetAssemblyVersion(); }
        }
        #endregion

        #region Data

        /// <summary>
        /// Header names in output order, built once by the static constructor; its length is what
        /// the header check compares against.
        /// </summary>
        public static readonly string[] _columns;

        private CSVSettings _settings = new CSVSettings();

        static CSVGenerator()
        {
            List<string> columns = new List<string>();
            columns.AddRange(new string[] { "BatteryModel", "BatterySerial", "ChargerModel", "ChargerSerial" });

            int counter = 0;
            // Takes the first eight properties GetProperties returns, counting before the
            // display-type filter, so if two of those eight are other types only six columns are
            // added; the row loop applies the same rule and must stay in step.
            columns.AddRange(typeof(IResultData).GetProperties().TakeWhile(prop => ++counter <= 8).Where(prop => TypeExtensions.IsDisplayType(prop.PropertyType)).Select(prop => prop.Name));

            // Twenty-one fixed columns, each matching one write after the property loop, in this
            // order.
            columns.AddRange(new string[]
            {
                "MeasuredDischargeCapacity",
                "RatedCapacity", "PassedCapacityTest",
                "MeasuredDischargeEnergy",
                "RatedEnergy", "PassedEnergyTest",
                "AverageImpedance",
                "RatedImpedance", "PassedImpedanceTest",
                "ChargeEndVoltage",
                "RatedChargerOutputVoltage", "PassedChargerVoltageTest",
                "CutOffVoltage",
                "RatedCutOffVoltage", "PassedCutOffVoltageTest",
                "ChargeDuration",
                "PassedOverall", "Tester", "FirmwareVersion", "SoftwareVersion", "Errors/Warnings"
            });

            _columns = columns.ToArray();
        }

        #endregion

        #region Output Plugin Command Implementation
        /// <summary>
        /// Finish up test, write out the result to a custom file
        /// </summary>
        /// <param name="resultData">result data from the battery test</param>
        /// <param name="pathInfo">path to the file to finish</param>
        /// <returns>true for success, false for failure.</returns>
        public bool ProcessResultData(ILogger logger, IAnalysisParameters parameters, IResultData resultData,
            IResultPathInfo pathInfo, ISettingsHandler settings)
        {
            // write to csv file to path of duplicate result
            string csvPath = pathInfo.CreateCustomFilePath(_settings.FileName);

            // Without a battery serial, the configured file name is replaced by the result's file
            // prefix plus .csv.
            if (parameters.BatterySerial == null || parameters.BatterySerial.Equals(""))
            {

                csvPath = pathInfo.CreateCustomFilePath(pathInfo.FilePrefix +
                                                        ".csv"); 
            }

            var ret = ProcessResultData(logger, parameters, resultData, csvPath, settings);

            // write to measurements.csv in the root folder
            csvPath = Path.Combine(pathInfo.StorageDirectory, "measurements.csv");
            // The second write is called before ret is tested, so measurements.csv is written even
            // when the first write failed; the result is true only if both succeed.
            return ProcessResultData(logger, parameters, resultData, csvPath, settings) && ret;
        }

        /// <summary>
        /// Finish up test, write out the result to a custom file
        /// </summary>
        /// <param name="parameters">parameters of the tester</param>
        /// <param name="resultData">result data from the battery test</param>
        /// <returns>true for success, false for failure.</returns>
        public bool ProcessResultData(ILogger logger, IAnalysisParameters parameters, IResultData resultData,
            string outputFile, ISettingsHandler settings)
        {
            // Stored so that CreateCSV, which takes no logger, logs through the same one.
            _logger = logger;
            // create empty file if does not exists
            if (!File.Exists(outputFile) && !CreateCSV(outputFile))
            {
                return false;
            }

            // check if header fits
            try
            {
                string header = null;
                using (StreamReader sr = File.OpenText(outputFile))
                {
                    header = sr.ReadLine();
                }

                // An empty file gives a null header and so zero fields, which never matches and
                // forces a new file.
                int splits = header?.Split(new char[] {SEPERATOR[0]}).Length ?? 0;
                if (splits != _columns.Length)
                {
                    // The old file keeps its data under a name ending in its field count, e.g.
                    // measurements.csv.bak.30 for a 30-field header, and a new file with the
                    // current header takes its place.
                    File.Move(outputFile, outputFile + String.Format(".bak.{0}", splits));
                    if (!CreateCSV(outputFile))
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the header check are only logged; execution continues and the
                // row is still appended.
                _logger.Log(Source.OutputPlugin, ex, "Failed to parse csv header");
            }

            // Empty for the first field so the row does not start with a tab; every later field is
            // prefixed with SEPERATOR.
            String del = "";
            try
            {
                // create output line
                StreamWriter file = new StreamWriter(File.Open(outputFile, FileMode.Append));
                file.Write(Utils.Format("{0}{1}", del, parameters.BatteryParams.ModelName));
                del = SEPERATOR;

                file.Write(Utils.Format("{0}{1}", del, parameters.BatterySerial));
                // A missing charger writes an empty field, keeping the column count intact.
                file.Write(Utils.Format("{0}{1}", del, parameters.ChargerParams?.ModelName ?? String.Empty));
                file.Write(Utils.Format("{0}{1}", del, parameters.ChargerSerial));

                int counter = 0;
                // Same first-eight, display-types-only selection as the static constructor, so
                // these values sit under the matching headers.
                foreach (var property in typeof(IResultData).GetProperties())
                {
                    if (++counter > 8)
                        break;

                    if (!property.PropertyType.IsDisplayType())
                        continue;

                    file.Write(Utils.Format("{0}{1}", del, property.ToCsvString(resultData)));
                    del = SEPERATOR;
                }

                var result = resultData.ValidateWithParameters(parameters);

                file.Write(Utils.Format("{0}{1}", del, resultData.MeasuredDischargeCapacity)); // MeasuredDischargeCapacity
                file.Write(Utils.Format("{0}{1}", del, parameters.BatteryParams.RatedCapicity)); // RatedCapicity
                file.Write(Utils.Format("{0}{1}", del, result.PassedCapicityTest.ToPassFail())); // PassedCapacityTest

                file.Write(Utils.Format("{0}{1}", del, resultData.MeasuredDischargeEnergy)); // MeasuredDischargeEnergy
                file.Write(Utils.Format("{0}{1}", del, parameters.BatteryParams.RatedEnergy)); // RatedEnergy
                file.Write(Utils.Format("{0}{1}", del, result.PassedEnergyTest.ToPassFail())); // PassedEnergyTest

                file.Write(Utils.Format("{0}{1}", del, resultData.GetAverageImpedance())); // AverageImpedance
                file.Write(Utils.Format("{0}{1}", del, parameters.BatteryParams.RatedImpedance)); // RatedImpedance
                file.Write(Utils.Format("{0}{1}", del, result.PassedImpedanceTest.ToPassFail())); // PassedImpedanceTest

                file.Write(Utils.Format("{0}{1}", del, resultData.MaxChargeVoltage)); // MaxChargeVoltage
                file.Write(Utils.Format("{0}{1}", del, parameters.ChargerParams?.OutputVoltage)); // ChargerParams.OutputVoltage
                file.Write(Utils.Format("{0}{1}", del, result.PassedChargeOutputVoltageTest.ToPassFail())); // PassedChargeOutputVoltageTest

                file.Write(Utils.Format("{0}{1}", del, resultData.MinDischargeVoltage)); // MinDischargeVoltage
                file.Write(Utils.Format("{0}{1}", del, parameters.BatteryParams.MinimumVoltage)); // BatteryParams.MinimumVoltage
                file.Write(Utils.Format("{0}{1}", del, result.PassedCutOffVoltageTest.ToPassFail())); // PassedCutOffVoltageTest

                // Whole seconds, truncated by the cast: 90.9 s is written as 90.
                file.Write(Utils.Format("{0}{1}", del, (int)resultData.ChargeDuration.TotalSeconds)); // ChargeDuration

                file.Write(Utils.Format("{0}{1}", del, result.PassedOverall.ToPassFail())); // PassedOverall
                file.Write(Utils.Format("{0}{1}", del, parameters.TesterIdentification)); // Tester
                file.Write(Utils.Format("{0}{1}", del, parameters.TesterFirmwareVersion));
                file.Write(Utils.Format("{0}{1}", del, parameters.SoftwareVersion));


                // Keeps log entries whose type is Warning or higher in the enum order and formats
                // each as 'State - Message'.
                var messages = resultData.SlotMessageLog.Where(m => m.Type >= MessageType.Warning)
                    .Select(m => "'" + m.State + " - " + m.Message + "'").ToArray();

                // Messages are joined with ';' and the whole field is wrapped in double quotes;
                // with no messages it is written as two quotes.
                file.Write(Utils.Format("{0}\"{1}\"", del, messages.Length != 0 ? String.Join(";", messages) : String.Empty));

                file.WriteLine();
                file.Close();
            }
            catch (Exception ex)
            {
                // Any write failure is logged at debug level and reported to the caller as false.
                _logger?.LogDebug(Source.OutputPlugin, "[plug-in] CSV Generator (ProcessResultData): {0}", ex.Message);
                return false;
            }

            return true;
        }

        #endregion

        #region Configuration Options

        public bool DebugLogging { get; set; }
        public string GetSettingsXML()
        {
            return this._settings.GetXML();
        }

        public bool ParseSettingsXML(String settings)
        {
            // A null result means the XML could not be read; the current settings are then kept
            // and false is returned.
            CSVSettings s = CSVSettings.ParseXML(settings);

            if (s == null)
                return false;

            _settings = s;

            return true;
        }

        #endregion

        #region Private Methods

        private bool CreateCSV(string path)
        {
            try
            {
                // Create makes an empty file, truncating any existing one, and is closed at once
                // so it can be reopened for the permission call and the header write.
                File.Create(path).Close();
                Utils.AddFullAccessToEveryone(path);
                using (StreamWriter sw = new StreamWriter(File.Open(path, FileMode.Append)))
                {
                    // The header is the tab-joined _columns, the same text the header check later
                    // splits and counts.
                    sw.WriteLine(string.Join(SEPERATOR, _columns));
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                _logger?.LogDebug(Source.OutputPlugin, "[plug-in] CSV Generator (CreateCSV): {0}", ex.Message);
                return false;
            }

            return true;
        }

        #endregion

        public ISettingsUI SettingsUI
        {
            // Each read builds a new SettingsUI named after the plugin around the result of Clone
            // on the current settings.
            get { return new SettingsUI(this.Name, _settings.Clone<CSVSettings>()); }
        }


        public bool IsPDFWriter
        {
            get { return false; }
        }

        public uint Priority
        {
            get { return 1; }
        }

        #endregion
    }

    internal static class TypeExtensions
    {
        internal static bool IsDisplayType(this System.Type type)
        {
            // Only these six types become columns; a property of any other type is skipped in both
            // header and row while still counting toward the first eight.
            return type == typeof(double) || type == typeof(int) || type == typeof(DateTime) || type == typeof(String) || type == typeof(AnalysisMode) || type == typeof(TimeSpan);
        }

        internal static string ToCsvString(this PropertyInfo propInfo, IResultData data)
        {
            Type propType = propInfo.PropertyType;
            if (propType == typeof(string))
            {
                // Strings are wrapped in double quotes; a null string gives an empty quoted field.
                return $"\"{propInfo.GetValue(data, null)}\"";
            }
            else if (propType == typeof(TimeSpan))
            {
                // TimeSpans become whole seconds in the invariant culture, e.g. 2 min 5.7 s gives
                // 125.
                return ((int)((TimeSpan) propInfo.GetValue(data, null)).TotalSeconds).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            // Other display types use their own ToString, which for double and DateTime follows
            // the current culture.
            return propInfo.GetValue(data, null).ToString();        
        }
    }
}
