/*
 * Builds a PDF battery test report with iTextSharp and can also send it to a printer.
 * CreateAnalysisPDF first stores the logger, parameters, results and settings handler in instance
 * fields and validates the results. It then writes the sections in a fixed order: test
 * information, battery picture, BMS identification, result table, message log, extra message, data
 * points, graphs, operator comments and BMS event log. Every section method reads those fields, so
 * the sections only work after that setup. Print starts DoPrint on its own thread; DoPrint writes
 * a temporary PDF, checks the page count for automatic prints, hands the file to an external
 * reader process and deletes it afterwards. Settings live in a static PDFSettings object that
 * every instance shares and that ParseSettingsXML replaces.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using BelnoRo.Text;

namespace BelnoRo.Outputs.PDFGenerator
{
    using iTextSharp.text;
    using iTextSharp.text.pdf;

    /// <summary>
    /// Serves three plugin roles: ProcessResultData writes the report to a path, Print sends it to
    /// a printer, and SettingsUI with GetSettingsXML and ParseSettingsXML handles configuration.
    /// </summary>
    public class PDFReportGenerator : IOutputPlugin, IPlugin, IOutputPrinter
    {
        #region private static members

        /// <summary>
        /// The font is embedded with IDENTITY_H encoding, which lets the report show any Unicode
        /// text; the font file (Debian's fonts-dejavu-core) must exist or type initialisation fails.
        /// </summary>
        private static readonly BaseFont BaseFont = BaseFont.CreateFont("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", BaseFont.IDENTITY_H, true);

        // font values
        private static readonly Font ErrorFont = new Font(BaseFont, 13.5f, Font.UNDERLINE, BaseColor.Red);
        private static readonly Font HeaderFont = new Font(BaseFont, 13.5f, Font.UNDERLINE);
        private static readonly Font NormalFont = new Font(BaseFont, 10f);
        private static readonly Font NormalBoldFont = new Font(BaseFont, 10f, Font.BOLD);
        private static readonly Font SmallFont = new Font(BaseFont, 7f);
        private static readonly Font SmallBoldFont = new Font(BaseFont, 7f, Font.BOLD);
        private static readonly Font ExtraSmallFont = new Font(BaseFont, 5.5f);

        /// <summary>
        /// Static, so one settings dialog is shared by all instances; SettingsUI builds it lazily,
        /// and DisposeSettingsUI or ParseSettingsXML clear it so the next access rebuilds it.
        /// </summary>
        private static SettingsUI _settingsUI = null;
        /// <summary>
        /// Created anew for each report in SetDocumentHeaderAndFooter; its HeaderImage is reused at
        /// the top of the first page and of every page that a section starts explicitly.
        /// </summary>
        private TwoColumnHeaderFooter _headerFooterHandler;

        /// <summary>
        /// Static and shared by all instances; ParseSettingsXML swaps the whole object, and the
        /// report reads it for row visibility, graph selection and the auto-print page limit.
        /// </summary>
        private static PDFSettings _settings = new PDFSettings();

        #endregion

        #region private runtime members

        /// <summary>
        /// Set together at the start of CreateAnalysisPDF and read by every section method, so one
        /// instance holds the state of one report at a time.
        /// </summary>
        private List<IMeasurementData> _measurementDataList;
        private BMSEventLogData _bmsEventLogData;
        private IOverallAnalysisResult _overallResult;
        private IAnalysisParameters _parameters;
        private ISettingsHandler _settingsHandler;
        private IResultData _results;
        private ILogger _logger;

        /// <summary>
        /// Page count of the most recent report, written in CreateAnalysisPDF's finally block; it
        /// is 0 when no writer was created.
        /// </summary>
        private int _numberOfPages;
        public int NumberOfPages => _numberOfPages;

        #endregion

        #region IOutputPlugin

        // Implemente IOutputPlugin
        public string Name => "PDF Generator";

        public string SettingsGUID => Core.Utils.GetAssemblyGuid();

        public string Description => "Create PDF output of the results";

        public string Author => "Northwind Devices";

        public string Version => Core.Utils.GetAssemblyVersion();

        public PDFReportGenerator()
        {
        }

        #endregion

        /// <summary>
        /// With measurement warnings the text is strMeasurementFailure whatever success says;
        /// otherwise it is the plain passed or failed string. ColorMeasurementResult makes the
        /// matching choice and returns purple in the warning case.
        /// </summary>
        private string PrintMeasurementResult(bool success)
        {
            if (!_overallResult.MeasurementWarnings) return PrintBool(success);
            else return Resource.strMeasurementFailure;
        }

        private static string PrintBool(bool success)
        {
            if (!success) return Resource.strFailed;
            else return Resource.strPassed;
        }

        private BaseColor ColorMeasurementResult(bool success)
        {
            if (!_overallResult.MeasurementWarnings) return ColorBool(success);
            else return new BaseColor(System.Drawing.Color.Purple);
        }

        /// <summary>
        /// Returns null on success, which the row helpers treat as no background colour, so only
        /// failures get a red cell.
        /// </summary>
        private static BaseColor ColorBool(bool success)
        {
            if (!success) return BaseColor.Red;
            else return null;
        }

        private string CreateAnalysisPDF(ILogger logger, IAnalysisParameters parameters, IResultData results, string filepath, ISettingsHandler settingsHandler)
        {
            // A4 with 50-point left and right margins, a 75-point top margin and a 50-point bottom
            // margin; GetDocumentSize derives the graph area from these values.
            Document document = new Document(PageSize.A4, 50, 50, 75, 50);
            PdfWriter writer = null;
            FileStream stream = null;

            _logger = logger;
            _results = results;
            _settingsHandler = settingsHandler;
            _parameters = parameters;
            // Validation runs once here, and every verdict, percentage and colour in the report
            // comes from this result.
            _overallResult = _results.ValidateWithParameters(parameters);
            _measurementDataList = _results.GetMeasurementData();
            _bmsEventLogData = _results.GetBMSEventLogData();

            // Any exception from a section is logged and rethrown, so ProcessResultData and
            // DoPrint both see it; the finally block still records the page count and closes the
            // document.
            try
            {
                // Create cache for properties of MeasurementData which are expensive (with regards to performance)
                var dictifyCache = new DictifyCache();

                // Setup output file for pdf generator's
                writer = PdfWriter.GetInstance(document, stream = new FileStream(filepath, FileMode.Create));
                // Tags the PDF catalog with the UI culture name, for example "de-DE", the same
                // value SetDocumentMetaData stores as the Language header.
                writer.ExtraCatalog.Put(PdfName.Lang, new PdfString(System.Windows.Forms.Application.CurrentCulture.Name));

                SetDocumentMetaData(document);
                // The page event is attached before Open so that it also receives the events of
                // the first page.
                SetDocumentHeaderAndFooter(writer);
                document.Open();
                // Add company header image if any
                AddDocumentHeader(document);
                // Add basic test parameters
                AddTestInformationTable(document);
                // Drawn at an absolute position on the page that is current at this point, outside
                // the text flow, so it overlays rather than pushes other content.
                AddBatteryImage(writer, document);
                // Add BMS if present
                AddBMSInformationTable(document, dictifyCache);
                // Add measurement results
                AddMeasurementResultTable(document);
                // Add measurement log
                AddMeasurementLog(document);
                // Add addition message of plugin
                AddAdditionalMessage(document);
                // Add detailed measurement values
                AddMeasurementDataPoints(document, dictifyCache);
                // Add all available graphics
                AddGraphImages(document);
                // Add additiona information if available
                AddOperatorComments(document);
                // Add BMS raw data if any
                AddBMSLogLines(document);
            }
            catch (Exception exception)
            {
                Log(exception, "Couldn't create PDF report");
                throw;
            }
            finally
            {
                // Before Close, PageNumber is the last page, which always holds content, so it is
                // the page count; with no writer the count is 0, and DoPrint compares this value
                // against the auto-print page limit.
                _numberOfPages = writer?.PageNumber ?? 0;
                document.Close();
                // The served iTextSharp leaves the file open after Close.
                stream?.Dispose();
            }
            // Reached only on success because the catch rethrows; the list goes to
            // ObjectPool.ClearList only after every section has used it.
            ObjectPool.ClearList(_measurementDataList);
            return filepath;
        }

        /// <summary>
        /// Fixed title, subject, creator and author strings, plus a custom Language entry taken
        /// from the current UI culture.
        /// </summary>
        private static void SetDocumentMetaData(Document document)
        {
            document.AddTitle("BelnoRoer Report");
            document.AddSubject("Battery Test Report");
            document.AddCreator("vendor.example");
            document.AddAuthor("vendor.example");
            document.AddHeader("Language", System.Windows.Forms.Application.CurrentCulture.Name);
        }

        private void SetDocumentHeaderAndFooter(PdfWriter writer)
        {
            // TestDate joins the start time in general format with the run count; for example, the
            // third of five repeats ends in "(3 / 5)".
            _headerFooterHandler = new TwoColumnHeaderFooter
            {
                Settings = _settings,
                TestDate = $"{_results.StartTime:G} ({_results.AnalysisCount} / {_parameters.MeasurementParams.TimesRepeatAnalysis})"
            };
            writer.PageEvent = _headerFooterHandler;
        }

        /// <summary>
        /// Adds the header image to the text flow when one exists; it is called at report start and
        /// after every explicit NewPage, so each of those pages begins with it.
        /// </summary>
        private void AddDocumentHeader(IElementListener document)
        { 
            if (_headerFooterHandler.HeaderImage != null)
                document.Add(_headerFooterHandler.HeaderImage);
        }

        #region Test Information

        /// <summary>
        /// Two columns in a 30:70 ratio with DefaultCell.Border set to 0; the row helpers copy that
        /// border to every cell, so this table prints without borders.
        /// </summary>
        private void AddTestInformationTable(IElementListener document)
        {
            float[] relativeColumnWidths = { 30f, 70f };

            var table = new PdfPTable(relativeColumnWidths.Length)
            {
                DefaultCell = {Border = 0},
                WidthPercentage = 100f
            };
            table.SetWidths(relativeColumnWidths);

            // Customer rows need a reason to appear (profile validation or customer data present)
            // and also need the overall result to allow showing customer data.
            if (_parameters.ValidateProfile || _parameters.HasCustomerInformation)
            {
                if (_overallResult.ShowCustomerData)
                {
                    AddCustomerInformation(table);
                }
            }

            AddBatteryInformation(table);
            AddChargerInformation(table);
            AddTesterInformation(table);

            document.Add(table);
        }

        private void AddCustomerInformation(PdfPTable table)
        {
            AddTableHeader(Resource.repHdrCustomer, HeaderFont, table);
            AddTableRow(new[] { Resource.repDealer, _parameters.DealerName }, NormalFont, table);
            AddTableRow(new[] { Resource.repCustomer, _parameters.CustomerName }, NormalFont, table);
            AddTableRow(new[] { Resource.repBike, _parameters.BikeName }, NormalFont, table);
            AddTableRow(new[] { "", "" }, NormalFont, table);
        }

        private void AddBatteryInformation(PdfPTable table)
        {
            AddTableHeader(Resource.repHdrBattery, HeaderFont, table);
            AddTableRow(new[] { Resource.repBatType, _parameters.BatteryParams.ModelName }, NormalFont, table);
            AddTableRow(new[] { Resource.repBatSerNr, _parameters.BatterySerial }, NormalFont, table);
            // Age in whole days, truncated by the int cast, so a battery made 400.9 days ago shows
            // "400 days"; basic measurements skip this row.
            if (!_parameters.BasicMeasurment) AddTableRow(new[] { Resource.repBatAge, ((int)DateTime.Now.Subtract(_parameters.BatteryManufacturingDate).TotalDays) + " days" }, NormalFont, table);
            // The verdict row appears when the profile is validated, and also on any overall
            // failure even without validation.
            if (_parameters.ValidateProfile || !_overallResult.PassedOverall)
            {
                AddTableRowItems(table, NormalFont, new[]
                {
                    new TableItem(Resource.repBatResult, Element.ALIGN_LEFT, null), 
                    new TableItem(PrintMeasurementResult(_overallResult.PassedOverall), Element.ALIGN_LEFT, ColorMeasurementResult(_overallResult.PassedOverall))
                }, BaseColor.Black);
                AddTableRow(new[] { "", "" }, NormalFont, table);
            }
        }

        private void AddChargerInformation(PdfPTable table)
        {
            // Quick tests leave out the whole charger block, including its blank spacer row.
            if (_parameters.IsQuickTest) return;

            AddTableHeader(Resource.repHdrCharger, HeaderFont, table);
            // When there is no charger profile, the repChrgUnknown text is shown instead of a
            // model name.
            AddTableRow(new[] { Resource.repChrgType, _parameters.ChargerParams != null ? _parameters.ChargerParams.ModelName : Resource.repChrgUnknown }, NormalFont, table);
            if (_parameters.ValidateProfile)
            {
                // The serial row is skipped when the serial is null or empty.
                if (_parameters.ChargerSerial != null && !_parameters.ChargerSerial.Equals(""))
                    AddTableRow(new[] { Resource.repChrgSerNr, _parameters.ChargerSerial }, NormalFont, table);
                AddTableRowItems(table, NormalFont, new[]
                {
                    new TableItem(Resource.repChrgResult, Element.ALIGN_LEFT, null), 
                    new TableItem(PrintMeasurementResult(_overallResult.PassedChargeOutputVoltageTest), Element.ALIGN_LEFT, ColorMeasurementResult(_overallResult.PassedChargeOutputVoltageTest))
                }, BaseColor.Black);
            }
            AddTableRow(new[] { "", "" }, NormalFont, table);
        }

        private void AddTesterInformation(PdfPTable table)
        {
            AddTableHeader(Resource.repHdrTester, HeaderFont, table);
            // Case-insensitive check: a tester identification that contains "demo" gets a red
            // background on its row.
            bool isDemoTester = _parameters.TesterIdentification.ToLower().Contains("demo");
            AddTableRow(new[] { Resource.repTstEquip, Core.Utils.Format("{0} ({1})", _parameters.TesterIdentification, _parameters.SoftwareVersion) }, NormalFont, table, bgColor: isDemoTester ? BaseColor.Red : null);
            AddTableRow(new[] { Resource.repTstProfile, _parameters.MeasurementParams.Name + " -- " + Core.Utils.Format(Resource.repTstRepeat + " {0}", _results.AnalysisCount) }, NormalFont, table);
            AddTableRow(new[] { Resource.strTestDate, _results.StartTime.ToString("F") }, NormalFont, table);
            AddTableRow(new[] { "", "" }, NormalFont, table);
        }

        private void AddBatteryImage(PdfWriter writer, Document document)
        {
            // Only batteries with a custom image get a picture, decoded by iTextSharp from the
            // stored bytes.
            if (!_parameters.BatteryParams.HasCustomImage) return;

            var battImage = Image.GetInstance(_parameters.BatteryParams.ImageByteArray);
            battImage.Alt = "The battery picture";
            battImage.Border = Rectangle.BOX;
            battImage.BorderColor = BaseColor.Black;
            battImage.BorderWidth = 1f;
            // Scaled to fit within 100 by 75 points and placed so that box ends 50.5 points from
            // the right edge and 155 points from the top; on A4 (595 by 842) its lower-left corner
            // lands at (444.5, 612).
            battImage.ScaleToFit(100, 75);
            battImage.SetAbsolutePosition(document.PageSize.Width - 100 - 50.5f, document.PageSize.Height - 75 - 155);
            writer.DirectContent.AddImage(battImage);
        }

        private void AddBMSInformationTable(Document document, DictifyCache dictifyCache)
        {
            float[] relativeColumnWidths = { 30f, 70f };
            // Only the first measurement that provides battery identification is shown, because
            // the break ends the loop after its table; when there is none, nothing is written, not
            // even the heading.
            foreach (IMeasurementData m in _measurementDataList.Where(data => data.IsBatteryIdentificationProvider))
            {
                document.Add(new Paragraph(Strings.BMSInformation, HeaderFont));
                document.Add(new Paragraph(" ", NormalFont));
                var table = new PdfPTable(relativeColumnWidths.Length)
                {
                    WidthPercentage = 100f
                };
                table.SetWidths(relativeColumnWidths);
                try
                {
                    // Each key/value pair becomes one small-font row, red when the value fails
                    // validation.
                    IDictionary<string, ValidatableValue> dictVals = m.Dictify(_logger, _settingsHandler, ReadMode.BatteryIdentification, dictifyCache);
                    foreach (KeyValuePair<string, ValidatableValue> kvp in dictVals)
                    {
                        AddTableRow(new[] { kvp.Key, kvp.Value.Value }, SmallFont, table, bgColor: ColorBool(kvp.Value.Valid));
                    }
                }
                catch (Exception exception)
                {
                    // A failing Dictify still produces the table, holding one bold red row with
                    // the exception type and message, so the report goes on.
                    AddTableRow(new[] { "Exception: " + exception.GetType().Name, exception.Message }, NormalBoldFont, table, bgColor: ColorBool(false));
                }
                document.Add(table);
                break;
            }
        }

        private void AddAdditionalMessage(Document document)
        {
            if (string.IsNullOrEmpty(_parameters.BatteryParams.AdditionalMessage)) return;

            document.Add(new Paragraph(Resource.repHdrAdditionalInfo, HeaderFont));
            document.Add(new Paragraph(_parameters.BatteryParams.AdditionalMessage, NormalFont));
        }

        #endregion

        #region Measurement results

        private void AddMeasurementResultTable(Document document)
        {
            // The section is skipped when the profile neither pre-charges, discharges nor
            // recharges.
            if (!_parameters.MeasurementParams.MustPreCharge && !_parameters.MeasurementParams.MustDischarge && !_parameters.MeasurementParams.MustReCharge) return;

            document.Add(new Paragraph(Resource.repHdrDetails, HeaderFont));
            document.Add(new Paragraph(" ", NormalFont));
            // Seven columns (25 plus six of 12.5, total 100) when the profile is validated,
            // otherwise four columns (25 plus three of 12.5).
            float[] relativeColumnWidths = _parameters.ValidateProfile ? new[] { 25f, 12.5f, 12.5f, 12.5f, 12.5f, 12.5f, 12.5f } : new[] { 25f, 12.5f, 12.5f, 12.5f };
            var table = new PdfPTable(relativeColumnWidths.Length)
            {
                WidthPercentage = 100f
            };
            table.SetWidths(relativeColumnWidths);
            var rows = Resource.repDetailHdr.Split('|');
            // repDetailHdr is split at '|' and needs at least six parts; without validation only
            // parts 0, 1, 2 and 5 are kept, matching the four-column widths.
            if (!_parameters.ValidateProfile) rows = new[] { rows[0], rows[1], rows[2], rows[5] };
            AddTableRow(rows, SmallBoldFont, table, Element.ALIGN_RIGHT);

            // Start voltage
            if (_settings.ShowDischargeStartVoltage || !_overallResult.PassedDischargeVoltageTest || !_parameters.ValidateProfile)
            {
                // A row shows when its setting enables it, when its test failed, or whenever the
                // profile is not validated; quick tests suppress every row here except impedance.
                if (!_parameters.IsQuickTest)
                {
                    TableItem[] tableItems = {
                        new TableItem(Resource.repDetailDischargeStartVoltage),
                        new TableItem(_parameters.ChargerParams.OutputVoltage.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_results.MaxDischargeVoltage.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_parameters.ChargerParams.GetLowerLimitChargeVoltage().ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_parameters.ChargerParams.GetUpperLimitChargeVoltage().ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_overallResult.DischargeVoltagePercentage.ToString("0.0 %"), Element.ALIGN_RIGHT),
                        new TableItem(PrintBool(_overallResult.PassedDischargeVoltageTest), Element.ALIGN_LEFT, ColorBool(_overallResult.PassedDischargeVoltageTest))
                    };
                    // Keeps items 0, 1, 2 and 5 (label, rated value, measured value, percentage)
                    // for the four-column layout and drops both limits and the verdict.
                    if (!_parameters.ValidateProfile) tableItems = new[] { tableItems[0], tableItems[1], tableItems[2], tableItems[5] };
                    AddTableRowItems(table, SmallFont, tableItems, BaseColor.Black);
                }
            }

            // Battery energy
            if (_settings.ShowBatteryEnergy || !_overallResult.PassedEnergyTest || !_parameters.ValidateProfile)
            {
                if (!_parameters.IsQuickTest)
                {
                    // The verdict cell is filled only when the battery is rated in energy;
                    // otherwise it stays empty and ColorBool(true) leaves it uncoloured. The
                    // capacity row does the opposite, so at most one of the two rows carries a
                    // verdict.
                    TableItem[] tableItems = {
                        new TableItem(Resource.repDetailEnergy),
                        new TableItem(_parameters.BatteryParams.RatedEnergy.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_results.MeasuredDischargeEnergy.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_parameters.BatteryParams.GetLowerLimitEnergy().ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(""),
                        new TableItem(_overallResult.EnergyPercentage.ToString("0.0 %"), Element.ALIGN_RIGHT),
                        new TableItem(_parameters.BatteryParams.BatteryRatedInEnergy ? PrintBool(_overallResult.PassedEnergyTest) : "", Element.ALIGN_LEFT, ColorBool(!_parameters.BatteryParams.BatteryRatedInEnergy || _overallResult.PassedEnergyTest))
                    };
                    if (!_parameters.ValidateProfile) tableItems = new[] { tableItems[0], tableItems[1], tableItems[2], tableItems[5] };
                    AddTableRowItems(table, SmallFont, tableItems, BaseColor.Black);
                }
            }

            // Battery capacity
            if (_settings.ShowBatteryCapacity || !_overallResult.PassedCapicityTest || !_parameters.ValidateProfile)
            {
                if (!_parameters.IsQuickTest)
                {
                    TableItem[] tableItems = {
                        new TableItem(Resource.repDetailCap),
                        new TableItem(_parameters.BatteryParams.RatedCapicity.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_results.MeasuredDischargeCapacity.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_parameters.BatteryParams.GetLowerLimitCapicity().ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(""),
                        new TableItem(_overallResult.CapacityPercentage.ToString("0.0 %"), Element.ALIGN_RIGHT),
                        new TableItem(!_parameters.BatteryParams.BatteryRatedInEnergy ? PrintBool(_overallResult.PassedCapicityTest) : "", Element.ALIGN_LEFT, ColorBool(_parameters.BatteryParams.BatteryRatedInEnergy || _overallResult.PassedCapicityTest))
                    };
                    if (!_parameters.ValidateProfile) tableItems = new[] { tableItems[0], tableItems[1], tableItems[2], tableItems[5] };
                    AddTableRowItems(table, SmallFont, tableItems, BaseColor.Black);
                }
            }

            // Battery Impedance
            if (_settings.ShowBatteryImpedance || !_overallResult.PassedImpedanceTest || _parameters.IsQuickTest || !_parameters.ValidateProfile)
            {
                // Impedance is the only row shown in quick tests. Its percentage is printed only
                // when the profile asks for it or the test failed; otherwise the cell is empty.
                string imppercent = _parameters.MeasurementParams.CalculateImpedancePercentage || !_overallResult.PassedImpedanceTest
                    ? _overallResult.ImpedancePercentage.ToString("0.0 %")
                    : "";
                TableItem[] tableItems = {
                    new TableItem(Resource.repDetailImp),
                    new TableItem(_parameters.BatteryParams.RatedImpedance.ToString("0.00"), Element.ALIGN_RIGHT),
                    new TableItem(_results.GetAverageImpedance().ToString("0.00"), Element.ALIGN_RIGHT),
                    new TableItem(""),
                    new TableItem(_parameters.BatteryParams.GetUpperLimitImpedance().ToString("0.00"), Element.ALIGN_RIGHT),
                    new TableItem(imppercent, Element.ALIGN_RIGHT),
                    new TableItem(PrintBool(_overallResult.PassedImpedanceTest), Element.ALIGN_LEFT, ColorBool(_overallResult.PassedImpedanceTest))
                };
                if (!_parameters.ValidateProfile) tableItems = new[] { tableItems[0], tableItems[1], tableItems[2], tableItems[5] };
                AddTableRowItems(table, SmallFont, tableItems, BaseColor.Black);
            }

            // Minimum battery voltage
            if (_settings.ShowBatteryCutOffVoltage || !_overallResult.PassedCutOffVoltageTest || !_parameters.ValidateProfile)
            {
                if (!_parameters.IsQuickTest)
                {
                    // A minimum discharge voltage equal to Double.MaxValue (within 0.001) is
                    // printed as 0.00 instead of the raw value.
                    TableItem[] tableItems = {
                        new TableItem(Resource.repDetailDischrgEndV),
                        new TableItem(_parameters.BatteryParams.MinimumVoltage.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(Math.Abs(Double.MaxValue - _results.MinDischargeVoltage) < 0.001 ? 0.ToString("0.00") : _results.MinDischargeVoltage.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_parameters.BatteryParams.GetLowerLimitCutOffVoltage().ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_parameters.BatteryParams.GetUpperLimitCutOffVoltage().ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_overallResult.CutOffVoltagePercentage.ToString("0.0 %"), Element.ALIGN_RIGHT),
                        new TableItem(PrintBool(_overallResult.PassedCutOffVoltageTest), Element.ALIGN_LEFT, ColorBool(_overallResult.PassedCutOffVoltageTest))
                    };
                    if (!_parameters.ValidateProfile) tableItems = new[] { tableItems[0], tableItems[1], tableItems[2], tableItems[5] };
                    AddTableRowItems(table, SmallFont, tableItems, BaseColor.Black);
                }
            }

            // Charge end voltage
            if (_settings.ShowChargeEndVoltage || !_overallResult.PassedChargeOutputVoltageTest || !_parameters.ValidateProfile)
            {
                if (!_parameters.IsQuickTest)
                {
                    TableItem[] tableItems = {
                        new TableItem(Resource.repDetailChrgEndV),
                        new TableItem(_parameters.ChargerParams.OutputVoltage.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_results.MaxChargeVoltage.ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_parameters.ChargerParams.GetLowerLimitChargeVoltage().ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_parameters.ChargerParams.GetUpperLimitChargeVoltage().ToString("0.00"), Element.ALIGN_RIGHT),
                        new TableItem(_overallResult.ChargeVoltagePercentage.ToString("0.0 %"), Element.ALIGN_RIGHT),
                        new TableItem(PrintBool(_overallResult.PassedChargeOutputVoltageTest), Element.ALIGN_LEFT, ColorBool(_overallResult.PassedChargeOutputVoltageTest))
                    };
                    if (!_parameters.ValidateProfile) tableItems = new[] { tableItems[0], tableItems[1], tableItems[2], tableItems[5] };
                    AddTableRowItems(table, SmallFont, tableItems, BaseColor.Black);
                }
            }

            // Charge duration
            if (_settings.ShowChargeDuration || !_overallResult.PassedChargeDurationTest || !_parameters.ValidateProfile)
            {
                // The charge duration row also needs a profile that charges (MustCharge).
                if (!_parameters.IsQuickTest && _parameters.MeasurementParams.MustCharge)
                {
                    // Durations become DateTime ticks formatted as HH:mm, which drops the seconds;
                    // adding 30 seconds to the maximum rounds it to the nearest minute, so 3:59:45
                    // shows as 04:00. HH is the hour of the day, so only spans under 24 hours read
                    // directly.
                    TableItem[] tableItems = {
                        new TableItem(Resource.repDetailChrgDuration),
                        new TableItem(new DateTime(_parameters.ChargerParams.MaxiumChargeDuration.Ticks + 30 * TimeSpan.TicksPerSecond).ToString("HH:mm"), Element.ALIGN_RIGHT),
                        new TableItem(new DateTime(_results.ChargeDuration.Ticks).ToString("HH:mm"), Element.ALIGN_RIGHT),
                        new TableItem(""),
                        new TableItem(""),
                        new TableItem(_overallResult.ChargeDurationPercentage.ToString("0.0 %"), Element.ALIGN_RIGHT),
                        new TableItem(PrintBool(_overallResult.PassedChargeDurationTest), Element.ALIGN_LEFT, ColorBool(_overallResult.PassedChargeDurationTest))
                    };
                    if (!_parameters.ValidateProfile) tableItems = new[] { tableItems[0], tableItems[1], tableItems[2], tableItems[5] };
                    AddTableRowItems(table, SmallFont, tableItems, BaseColor.Black);
                }
            }
            document.Add(table);
        }

        private void AddMeasurementDataPoints(Document document, DictifyCache cache)
        {
            // With no measurement data there is no heading and no table.
            if (!_measurementDataList.Any())
                return;

            document.Add(new Paragraph(Resource.repHrdPlugin, HeaderFont));
            document.Add(new Paragraph(" ", NormalFont));
            float[] columnWidths = { 25f, 25f, 50f };
            var table = new PdfPTable(columnWidths.Length)
            {
                WidthPercentage = 100f
            };
            table.SetWidths(columnWidths);
            AddTableRow(Resource.repPlugHdr.Split('|'), SmallBoldFont, table, Element.ALIGN_LEFT);
            int state = -1; // -1 - unknown, 0 - pre-charge, 1 - discharge, 2 - recharge
            // first suppresses the blank spacer row before the very first phase heading.
            bool first = true;

            // The branches below compare against the start of the next phase.
            TimeSpan preChargeStartTime = _results.PreChargeStartTime;
            TimeSpan dischargeStartTime = _results.DischargeStartTime;
            TimeSpan reChargeStartTime = _results.ReChargeStartTime;

            foreach (IMeasurementData data in _measurementDataList)
            {
                try
                {
                    ReadMode readMode = ReadMode.None;
                    // Only the profile named "BMS Readout" asks Dictify for complete data; every
                    // other profile uses ReadMode.None.
                    if (_parameters.MeasurementParams.Name == @"BMS Readout")
                        readMode = ReadMode.Complete;

                    // Values are sorted by key with the default string comparer, so each sample
                    // lists its fields in the same order.
                    IDictionary<string, ValidatableValue> dictVals = data.Dictify(_logger, _settingsHandler, readMode, cache).OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                    // Calculate time string
                    TimeSpan measurementTime = new TimeSpan((long)data.TimeMS * TimeSpan.TicksPerMillisecond);

                    // Samples before the discharge start count as pre-charge, samples strictly
                    // between discharge and recharge start count as discharge, and samples after
                    // the recharge start count as recharge. A heading is added only when the phase
                    // changes, and the pre-charge heading only if pre-charge finished.
                    if (measurementTime < dischargeStartTime)
                    {
                        if (state != 0)
                        {
                            if (!first) AddTableHeader(" ", SmallBoldFont, table);
                            if (_results.FinishedPreCharge)
                                AddTableHeader(Core.Utils.Format(Strings.EnterState, Strings.StatePreCharging) + " at " + _results.StartedPreCharging, SmallBoldFont, table, BaseColor.LightGray);
                        }
                        // Shown relative to the pre-charge start, with a negative result clamped
                        // to zero.
                        measurementTime = measurementTime.Subtract(_results.PreChargeStartTime);
                        if (measurementTime < TimeSpan.Zero) measurementTime = TimeSpan.Zero;
                        state = 0;
                    }
                    else if (measurementTime > dischargeStartTime && measurementTime < reChargeStartTime)
                    {
                        if (state != 1)
                        {
                            if (!first) AddTableHeader(" ", SmallBoldFont, table);
                            AddTableHeader(Core.Utils.Format(Strings.EnterState, Strings.StateDischarging) + " at " + _results.StartedDischarging, SmallBoldFont, table, BaseColor.LightGray);
                        }
                        // Relative to the discharge start, for example a sample at 1:00:00 with
                        // discharge starting at 0:30:00 shows 00:30:00.
                        measurementTime = measurementTime.Subtract(_results.DischargeStartTime);
                        if (measurementTime < TimeSpan.Zero) measurementTime = TimeSpan.Zero;
                        state = 1;
                    }
                    else if (measurementTime > reChargeStartTime)
                    {
                        if (state != 2)
                        {
                            if (!first) AddTableHeader(" ", SmallBoldFont, table);
                            AddTableHeader(Core.Utils.Format(Strings.EnterState, Strings.StateReCharging) + " at " + _results.StartedReCharging, SmallBoldFont, table, BaseColor.LightGray);
                        }
                        measurementTime = measurementTime.Subtract(_results.ReChargeStartTime);
                        if (measurementTime < TimeSpan.Zero) measurementTime = TimeSpan.Zero;
                        state = 2;
                    }
                    else LogError("Failed to add measurement data at time: {0}", measurementTime); // unknown stage
                    // A sample exactly at the discharge or recharge start matches no branch; it is
                    // logged, keeps its unshifted time and is still listed.
                    if (measurementTime < TimeSpan.Zero) measurementTime = TimeSpan.Zero;

                    // pre marks the first field of each sample, which gets a light gray background
                    // so each block starts visibly; later fields are white, and any invalid field
                    // is red.
                    var pre = true;

                    foreach (var key in dictVals.Keys)
                    {
                        var dColor = dictVals[key].Valid ? pre ? BaseColor.LightGray : BaseColor.White : BaseColor.Red;
                        AddTableRowItems(table, SmallFont, new[]
                        {
                            new TableItem(new DateTime(0).Add(measurementTime).ToString("HH:mm:ss"), Element.ALIGN_LEFT, dColor),
                            new TableItem(key, Element.ALIGN_LEFT, dColor),
                            new TableItem(dictVals[key].Value, Element.ALIGN_RIGHT, dColor),
                        }, BaseColor.Black);
                        pre = false;
                    }
                    first = false;
                }
                catch (Exception exception)
                {
                    // A failing sample is logged, and the loop continues with the next one.
                    Log(exception, Core.Utils.Format("Exception while generating measurement table: {0}", exception.Message));
                }
            }

            document.Add(table);
        }

        private void AddMeasurementLog(Document document)
        {
            // Keeps messages whose type is PrintableInfo or later in the MessageType order; with
            // none, the section is left out.
            var messages = _results.SlotMessageLog.Where(m => m.Type >= MessageType.PrintableInfo).ToArray();
            if (!messages.Any()) return;

            document.Add(new Paragraph(Resource.strLogMessages, HeaderFont));
            document.Add(new Paragraph(" ", NormalFont));
            float[] columnWidths = { 12.5f, 12.5f, 12.5f, 62.5f };
            var table = new PdfPTable(columnWidths.Length)
            {
                WidthPercentage = 100f
            };
            table.SetWidths(columnWidths);
            AddTableRow(Resource.repLogHdr.Split('|'), SmallBoldFont, table, Element.ALIGN_LEFT);

            foreach (var item in messages)
            {
                BaseColor color = null;
                var font = SmallFont;
                // Warnings get orange cells and errors red ones, PrintableInfo uses bold text
                // without colour, and any other type stays plain.
                if (item.Type == MessageType.Warning)
                    color = BaseColor.Orange;
                else if (item.Type == MessageType.Error)
                    color = BaseColor.Red;
                else if (item.Type == MessageType.PrintableInfo)
                    font = SmallBoldFont;
                AddTableRowItems(table, font, new[]
                {
                    new TableItem(item.Type.ToReadableString(), Element.ALIGN_LEFT, color),
                    new TableItem(item.DateTime.ToString(CultureInfo.CurrentUICulture), Element.ALIGN_LEFT, color),
                    new TableItem(item.State, Element.ALIGN_LEFT, color),
                    new TableItem(item.Message, Element.ALIGN_LEFT, color)
                }, BaseColor.Black);
            }
            document.Add(table);
        }

        #endregion

        #region Graphs and detailed output

        private void AddGraphImages(Document document)
        {
            // Graphs need at least one finished phase and either a graph setting or a quick test.
            if (!_results.FinishedPreCharge && !_results.FinishedDischarge && !_results.FinishedReCharge) return;
            if (!_settings.PrintCapacitatedDischargeGraph && !_settings.PrintChargeGraph && !_settings.PrintTimedDischargeGraph && !_parameters.IsQuickTest) return;

            // Bitmaps are requested at the usable page size: on A4 that is 495 by 667 points (595
            // minus 50 and 50 wide, 842 minus 75 and twice 50 high).
            System.Drawing.Rectangle size = GetDocumentSize(document);

            // Quick tests keep the graph in the flow under its own heading; otherwise the graphs
            // start a new page that repeats the header image.
            if (_parameters.IsQuickTest)
            {
                document.Add(new Paragraph(Resource.repHdrGraph, HeaderFont));
                document.Add(new Paragraph(" ", NormalFont));
            }
            else
            {
                document.NewPage();
                AddDocumentHeader(document);
            }

            // Quick tests get only the timed discharge graph; any graph that cannot be created or
            // placed is replaced by a red error paragraph.
            if (_settings.PrintTimedDischargeGraph || _parameters.IsQuickTest)
            {
                try
                {
                    AddGraphToPDF(document, CreateImageFromBitmap(_results.GetTimeDischargeGraph(size)));
                }
                catch (Exception)
                {
                    document.Add(new Paragraph(Strings.CantFindMeasurementTabPage, ErrorFont));
                }
            }
            if (_settings.PrintCapacitatedDischargeGraph && !_parameters.IsQuickTest)
            {
                try
                {
                    AddGraphToPDF(document, CreateImageFromBitmap(_results.GetCapacityDischargeGraph(size)));
                }
                catch (Exception)
                {
                    document.Add(new Paragraph(Strings.CantFindMeasurementTabPage, ErrorFont));
                }
            }
            // The charge graph also needs a profile that charges.
            if (_settings.PrintChargeGraph && _parameters.MeasurementParams.MustCharge && !_parameters.IsQuickTest)
            {
                try
                {
                    AddGraphToPDF(document, CreateImageFromBitmap(_results.GetChargeGraph(size)));
                }
                catch (Exception)
                {
                    document.Add(new Paragraph(Strings.CantFindMeasurementTabPage, ErrorFont));
                }
            }
        }

        private void AddOperatorComments(Document document)
        {
            // Skipped when there is neither text nor image; otherwise it takes a page of its own.
            if (string.IsNullOrEmpty(_parameters.AdditionalText) && !_parameters.HasAdditionalImage) return;
            document.NewPage();
            AddDocumentHeader(document);
            document.Add(new Paragraph(Resource.repHdrAdditionalInfo, HeaderFont));
            if (!string.IsNullOrEmpty(_parameters.AdditionalText))
            {
                document.Add(new Paragraph(_parameters.AdditionalText, NormalFont));
                document.Add(new Paragraph("", NormalFont));
            }
            if (_parameters.HasAdditionalImage)
            {
                // The bytes are decoded by System.Drawing and re-encoded as PNG; a failure here is
                // not caught locally, so it reaches CreateAnalysisPDF's catch, which logs and
                // rethrows.
                AddGraphToPDF(document, CreateImageFromBitmap(System.Drawing.Image.FromStream(new MemoryStream(_parameters.AdditionalImage))));
            }
        }

        private void AddBMSLogLines(Document document)
        {
            // Three gates: the profile must read the BMS log, the battery must provide a BMS
            // interface, and that interface must support event logs.
            if (!_parameters.MeasurementParams.MustReadBMSLog)
                return;

            if (!_parameters.BatteryParams.TryGetBMSInterface(out IBMSPlugin bmsInterface))
                return;

            if (!(bmsInterface is IBMSEventLogPlugin bmsLogInterface))
                return;

            // Called before EventLog and the headers are read, so the rows below use what the
            // translation leaves in the log data.
            bmsLogInterface.TranslateBMSEventLog(_bmsEventLogData);

            document.NewPage();
            AddDocumentHeader(document);

            document.Add(new Paragraph(Resource.repHdrBMSEventLog, HeaderFont));
            document.Add(new Paragraph(" ", NormalFont));

            var headers = bmsLogInterface.EventLogColumnHeaders;
            // Widths are in points: the header at the small bold size, the longest entry (by
            // character count) at the extra-small size, plus 5 points of padding; SetWidths treats
            // them as relative values.
            var headerWidths = headers.Select(s => BaseFont.GetWidthPoint(s, SmallBoldFont.Size)).ToArray();

            var items = _bmsEventLogData.EventLog;
           
            var longestStrings = new string[headers.Length];
            for (int idx = 0; idx < headers.Length; ++idx)
                longestStrings[idx] = items.OrderBy(i => i.ReportColumns[idx].Length).LastOrDefault()?.ReportColumns[idx] ?? "";

            var widths = headerWidths.Select((l, i) => Math.Max(l, BaseFont.GetWidthPoint(longestStrings[i], ExtraSmallFont.Size)) + 5).ToArray();

            var table = new PdfPTable(headers.Length)
            {
                WidthPercentage = 100f
            };
            table.SetWidths(widths);
            AddTableRow(headers, SmallBoldFont, table);


            // Cells that look like an integer, a decimal or a hexadecimal string are
            // right-aligned, and all other cells left-aligned.
            var number = new Regex("^(\\-?\\d+|\\-?\\d+\\.\\d+|[a-f0-9]+)$", RegexOptions.IgnoreCase);
            foreach (var item in items)
            {
                var array = item.ReportColumns.Select(t => new TableItem(t, number.IsMatch(t) ? Element.ALIGN_RIGHT : Element.ALIGN_LEFT)).ToArray();
                // Entries whose Index is 1 are drawn with a black top border.
                AddTableRowItems(table, ExtraSmallFont, array,
                    BaseColor.LightGray, item.Index == 1);
            }

            // An empty log still prints the header plus one gray row with "-- EMPTY --" in the
            // third column; with fewer than three columns the row stays blank.
            if (!items.Any())
            {
                AddTableRowItems(table, ExtraSmallFont, headers.Select((v, i) => new TableItem(i == 2 ? "-- EMPTY --" : "", Element.ALIGN_LEFT)).ToArray(),
                    BaseColor.LightGray, true);
            }

            document.Add(table);
        }

        #endregion

        private static System.Drawing.Rectangle GetDocumentSize(Document document)
        {
            // Returns the area used for graph bitmaps, with the bottom margin subtracted twice
            // from the height.
            System.Drawing.Point location = new System.Drawing.Point((int)document.LeftMargin, (int)document.TopMargin);
            System.Drawing.Size size = new System.Drawing.Size((int)(document.PageSize.Width - document.LeftMargin - document.RightMargin), (int)(document.PageSize.Height - document.TopMargin - document.BottomMargin*2));

            return new System.Drawing.Rectangle(location, size);
        }

        private void AddGraphToPDF(Document document, Image img)
        {
            // A null document or image is logged as a warning and turned into an exception, which
            // the graph sections catch and replace with an error paragraph.
            if (document == null || img == null)
            {
                _logger.LogWarning(Source.OutputPlugin, document == null ? "PDF document is null" : "PDF image to place is null");
                throw new Exception("no image found");
            }
            document.Add(img);
        }

        private Image CreateImageFromBitmap(System.Drawing.Image bm)
        {
            // A null source logs a warning and returns null, which AddGraphToPDF then rejects.
            if (bm == null)
            {
                _logger.LogWarning(Source.OutputPlugin, "PDF source conversion image is null");
                return null;
            }
            MemoryStream stream = new MemoryStream();
            // Re-encoded as PNG in memory, then scaled to 50 percent for placement.
            bm.Save(stream, ImageFormat.Png);
            Image retImage = Image.GetInstance(stream.GetBuffer());
            retImage.ScalePercent(50f);
            stream.Close();
            return retImage;
        }

        #region private helpers

        /// <summary>
        /// One cell spanning every column, with the table's default border; color fills the
        /// background only when given.
        /// </summary>
        private static void AddTableHeader(string text, Font f, PdfPTable table, BaseColor color = null)
        {
            PdfPCell cell = new PdfPCell(new Paragraph(text, f))
            {
                Border = table.DefaultCell.Border,
                HorizontalAlignment = Element.ALIGN_LEFT,
                Colspan = table.NumberOfColumns
            };
            if (color != null)
                cell.BackgroundColor = color;
            table.AddCell(cell);
        }

        /// <summary>
        /// Always adds exactly NumberOfColumns cells, so a row never spills into the next: missing
        /// items become empty cells and extra items are ignored. color sets the border colour of
        /// item cells, and isFirst adds a black top border at the default cell's width.
        /// </summary>
        private static void AddTableRowItems(PdfPTable table, Font f, TableItem[] items, BaseColor color, bool isFirst = false)
        {
            for (int i = 0; i < table.NumberOfColumns; i++)
            {
                PdfPCell cell;
                if (i < items.Length)
                {
                    cell = new PdfPCell(new Paragraph(items[i].ItemName, f))
                    {
                        HorizontalAlignment = items[i].Alignment,
                        BackgroundColor = items[i].BackColor
                    };
                    cell.BorderColor = color;
                }
                else
                {
                    cell = new PdfPCell(new Paragraph("", f));
                }
                cell.Border = table.DefaultCell.Border;
                if (isFirst)
                {
                    cell.BorderColorTop = BaseColor.Black;
                    cell.BorderWidth = table.DefaultCell.BorderWidth;
                }
                table.AddCell(cell);
            }
        }

        /// <summary>
        /// Follows the same column rule as AddTableRowItems, but with one alignment and one
        /// optional background for the whole row.
        /// </summary>
        private static void AddTableRow(string[] items, Font f, PdfPTable table, int nAlignment = Element.ALIGN_LEFT, BaseColor bgColor = null)
        {
            for (int i = 0; i < table.NumberOfColumns; i++)
            {
                PdfPCell cell = i < items.Length ? new PdfPCell(new Paragraph(items[i], f)) : new PdfPCell(new Paragraph("", f));
                cell.Border = table.DefaultCell.Border;
                cell.HorizontalAlignment = nAlignment;
                if (bgColor != null) cell.BackgroundColor = bgColor;
                table.AddCell(cell);
            }
        }

        private void Log(Exception exception, string message)
        {
            _logger.Log(Source.OutputPlugin, exception, message);
        }

        private void LogError(string format, params object[] args)
        {
            _logger.LogError(Source.OutputPlugin, format, args);
        }

        #endregion

        #region IOuputPlugin

        public bool ProcessResultData(ILogger logger, IAnalysisParameters parameters, IResultData resultData, IResultPathInfo pathInfo, ISettingsHandler settings)
        {
            // pathInfo builds the path with the pdf extension, and the report is written there.
            string path = pathInfo.CreateFilePath("pdf");
            return ProcessResultData(logger, parameters, resultData, path, settings);
        }

        public bool ProcessResultData(ILogger logger, IAnalysisParameters parameters, IResultData resultData, string outputFile, ISettingsHandler settings)
        {
            // Returns true once the report is written; failures surface as the exception that
            // CreateAnalysisPDF rethrows.
            CreateAnalysisPDF(logger, parameters, resultData, outputFile, settings);
            return true;
        }

        #endregion
        #region IOutputPrinter

        public bool IsPDFWriter => true;

        public uint Priority => 0; // No special priority

        public bool DebugLogging { get; set; }

        public string GetSettingsXML()
        {
            return _settings.GetXML();
        }

        public bool ParseSettingsXML(string settings)
        {
            // XML that cannot be parsed leaves the current settings in place and returns false.
            var parsed = PDFSettings.ParseXML(settings);
            if (parsed == null) return false;

            _settings = parsed;
            // Dropping the cached dialog makes SettingsUI rebuild it from the new settings.
            _settingsUI = null;
            return true;
        }

        /// <summary>
        /// Upper bound, in milliseconds, on waiting for the reader process.
        /// </summary>
        private const int MAXIMUM_WAIT_TIME_ADOBE = 5*60*1000; // 5 minutes

        private void DoPrint(ILogger logger, IAnalysisParameters parameters, IResultData result, bool automatic, ISettingsHandler settings)
        {
            // The report goes to a temporary path with a .pdf suffix, which the finally block
            // deletes however printing ends.
            string filePath = Path.GetTempFileName() + ".pdf";
            try
            {
                if (File.Exists(filePath)) File.Delete(filePath);
                CreateAnalysisPDF(logger, parameters, result, filePath, settings);
                string printerName = null;
                try
                {
                    PrinterSettings pS = new PrinterSettings();
                    // Name of the default printer; if it cannot be read, printerName stays null
                    // and the non-automatic branch is used.
                    printerName = pS.PrinterName;
                }
                catch (Exception) { /* Ignored */ }

                Process assignedProcess;
                if (automatic && printerName != null)
                {
                    // Automatic prints above the page limit need confirmation: with a limit of 10
                    // and a 12-page report the operator is asked, and No ends printing while the
                    // finally block still deletes the file.
                    if (NumberOfPages > _settings.MaximumNumberOfAutoPages)
                    {
                        IBatterySlotBase slot = _logger as IBatterySlotBase;
                        var message = Core.Utils.Format(Strings.MessagePageLimitExceeded, _settings.MaximumNumberOfAutoPages, NumberOfPages);
                        DialogResult dialogResult;

                        // When the logger is a battery slot the question goes through it and is
                        // polled every 100 ms until answered; otherwise a blocking message box is
                        // shown.
                        if (slot != null)
                        {
                            var question = slot.AskOperatorQuestion(Strings.TitlePageLimitExceeded, message, MessageBoxButtons.YesNo);
                            while (!question.GetResult(out dialogResult)) Thread.Sleep(100);
                        }
                        else
                        {
                            dialogResult = MessageBox.Show(message, Strings.TitlePageLimitExceeded, MessageBoxButtons.YesNo);
                        }

                        if (dialogResult == DialogResult.No)
                            return;
                    }
                    // Automatic prints pass the printer name explicitly, while the other branch
                    // leaves the choice to the reader's default printer.
                    assignedProcess = Process.Start("AcroRd32.exe", Core.Utils.Format("/N /H /T \"{0}\" \"{1}\"", filePath, printerName));
                }
                else
                {
                    // Print the pdf document to the standard printer as defined in the windows settings
                    assignedProcess = Process.Start("AcroRd32.exe", Core.Utils.Format("/N /P \"{0}\"", filePath));
                }
                // Waits at most five minutes; a null process skips the wait.
                assignedProcess?.WaitForExit(MAXIMUM_WAIT_TIME_ADOBE);
            }
            catch (Exception exception)
            {
                // No reader installed: the start fails and is reported in the log.
                Log(exception, "Couldn't print PDF report");
            }
            finally
            {
                // Deletion is retried every 500 ms for as long as it throws IOException, for
                // example while the reader still holds the file; the loop ends once the file is
                // gone or never existed.
                while (true)
                {
                    try
                    {
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                        break;
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(500);
                    }
                }
            }
        }

        public bool Print(IWin32Window owner, ILogger logger, IAnalysisParameters parameters, IResultData resultData, bool automatic, ISettingsHandler settings)
        {
            // Printing runs on its own thread, so this always returns true; failures are logged
            // inside DoPrint and go no further.
            Core.Utils.StartGlobalThread(() => DoPrint(logger, parameters, resultData, automatic, settings), "PDF Report generator for: " + resultData.Name);
            return true;
        }

        #endregion

        #region IPlugin

        public ISettingsUI SettingsUI
        {
            // Built lazily from a clone of the settings, so the dialog works on a copy; the
            // instance stays cached in the static field until it is cleared.
            get { return _settingsUI ?? (_settingsUI = new SettingsUI(Name, Core.Utils.Clone(_settings), this)); }
        }

        public void DisposeSettingsUI() => _settingsUI = null;

        #endregion
    }
}
