using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;
using BelnoRo.Text;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace BelnoRo.BMS.SmartBat
{
    [Serializable]
    public class SmartBatRegSet
    {
        #region Private Fields

        /// <summary>
        /// Defined maximum for voltage. Only used for test purpose
        /// </summary>
        private const int MaximumVoltage = 120;

        /// <summary>
        /// Defined maximum for current. Only used for test purpose
        /// </summary>
        private const int MaximumCurrent = 50;

        /// <summary>
        /// Defined maximum for capacity. Only used for test purpose
        /// </summary>
        private const int MaximumCapacity = 100;

        /// <summary>
        /// Defined maximum for temperature. Only used for test purpose
        /// </summary>
        private const int MaximumTemperature = 200;

        /// <summary>
        /// Defined if debug logging enabled from plugin settings
        /// </summary>
        private readonly bool _debugEnabled;

        /// <summary>
        /// Reference to _channel object
        /// </summary>
        private readonly IBMSChannel _channel;

        /// <summary>
        /// Identfier for empty string
        /// </summary>
        private const string Empty = "";

        /// <summary>
        /// The current bms chip
        /// </summary>
        private readonly EBMSChip _currentBMSChip;

        #endregion

        #region Smart Battery constant definitions

        //masks for battery mode
        /// <summary>
        /// Bit definition in BatteryMode property, 0 = mAh capacity
        /// </summary>
        private const ushort MaskCapacityMode = 0x8000;

        //masks for status flags
        /// <summary>
        /// Bit definition in Status property, 1 = terminate charge alarm.
        /// </summary>
        private const ushort MaskStatusTerminateChargeAlarm = 0x4000;

        /// <summary>
        /// Bit definition in Status property, 1 = battery over temperated.
        /// </summary>
        private const ushort MaskStatusOverTempAlarm = 0x1000;

        /// <summary>
        /// Bit definition in Status property, 1 = terminate discharge alarm.
        /// </summary>
        private const ushort MaskStatusTerminateDischargeAlarm = 0x0800;

        /// <summary>
        /// Bit definition in Status property, 1 = battery in full charged state.
        /// </summary>
        private const ushort MaskStatusFullycharged = 0x0020;

        /// <summary>
        /// Bit definition in Status property, 1 = battery in full discharged state.
        /// </summary>
        private const ushort MaskStatusFullydischarged = 0x0010;

        #endregion

        #region Public Properties

        public ushort BatteryMode { get; set; }

        public ushort MinutesTillFull { get; set; }

        public ushort MinutesTillEmpty { get; set; }

        public ushort Status { get; set; }

        public double Temperature { get; set; }

        public double Voltage { get; set; }

        public double Current { get; set; }

        public double AverageCurrent { get; set; }

        public double AbsoluteStateOfCharge { get; set; }

        public double RemainingCapacity { get; set; }

        public double FullChargedCapacity { get; set; }

        public ushort RuntimeTillEmpty { get; set; }

        public ushort AverageRuntimeTillEmpty { get; set; }

        public ushort AverageTimeToFull { get; set; }

        public double AdvicedChargeCurrent { get; set; }

        public double AdvicedChargeVoltage { get; set; }

        public ushort CycleCount { get; set; }

        public double DesignedCapacity { get; set; }

        public double DesignedVoltage { get; set; }

        public ushort BMSVersion { get; set; }

        public double VScale { get; set; }
        public double IpScale { get; set; }

        public SmartBatteryVersion SmartBatteryVersion { get; set; }

        public DateTime ManufactureDate { get; set; }

        #region String Properties

        #region ManufacturerName
        string _manufacturerName;
        public string ManufacturerName { get { return _manufacturerName; } set { _manufacturerName = value; } }
        #endregion //ManufacturerName

        #region DeviceName
        string _deviceName;
        public string DeviceName { get { return _deviceName; } set { _deviceName = value; } }
        #endregion //DeviceName

        public ushort SerialNumber { get; set; }

        #region DeviceChemistry
        string _deviceChemistry;
        public string DeviceChemistry { get { return _deviceChemistry; } set { _deviceChemistry = value; } }
        #endregion //DeviceChemistry

        #endregion

        public SmartBatRegSet()
        {
            BatteryMode = 0;
            MinutesTillFull = 0;
            MinutesTillEmpty = 0;
            Status = 0;
            Temperature = 0;
            Voltage = 0;
            Current = 0;
            AverageCurrent = 0;
            AbsoluteStateOfCharge = 0;
            RemainingCapacity = 0;
            FullChargedCapacity = 0;
            RuntimeTillEmpty = 0;
            AverageRuntimeTillEmpty = 0;
            AverageTimeToFull = 0;
            AdvicedChargeCurrent = 0;
            AdvicedChargeVoltage = 0;
            CycleCount = 0;
            DesignedCapacity = 0;
            DesignedVoltage = 0;
            BMSVersion = 0;
            VScale = 0;
            IpScale = 0;

            ManufactureDate = new DateTime(0);
            ManufacturerName = Empty;
            DeviceName = Empty;
            SerialNumber = 0;
            DeviceChemistry = Empty;

            SmartBatteryVersion = new SmartBatteryVersion();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartBatRegSet"/> class.
        /// </summary>
        /// <param name="chip">The chip.</param>
        /// <param name="channel">The _channel.</param>
        /// <param name="debugLogging">if set to <c>true</c> [debug logging].</param>
        public SmartBatRegSet(EBMSChip chip, IBMSChannel channel, bool debugLogging)
            : this()
        {
            _channel = channel;
            _debugEnabled = debugLogging;
            _currentBMSChip = chip;
        }
        #endregion

        #region Public Members

        #region Public methods

        /// <summary>
        /// Determines whether the CurrentChargeMode is set to mAh mode
        /// </summary>
        public bool IsmACapacity => (BatteryMode & MaskCapacityMode) == 0;

        /// <summary>
        /// Determines whether the CurrentChargeMode is overtemp
        /// </summary>
        public bool IsOvertemp => (Status & MaskStatusOverTempAlarm) != 0;

        /// <summary>
        /// Determines whether the CurrentChargeMode is end of charge
        /// </summary>
        public bool IsEndOfCharge => (Status & MaskStatusFullycharged) != 0;

        /// <summary>
        /// Determines whether the CurrentChargeMode is end of discharge
        /// </summary>
        public bool IsEndOfDischarge => (Status & MaskStatusFullydischarged) != 0;

        /// <summary>
        /// Determines whether the battery supports packet error checking
        /// </summary>
        public bool SupportsPEC => SmartBatteryVersion != null && SmartBatteryVersion.UsePEC;

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Parse a given pair of _bytes to a string
        /// </summary>
        /// <param name="data">The _bytes to convert. 1st byte shows the number of valid _bytes following, rest are ASCII encoded characters</param>
        /// <returns>A string with the content</returns>
        private static string ParseString(byte[] data)
        {
            var text = "---";
            var byteCount = data[0];

            //if we get a to big byte count from the read we are outside of the expected size and so we don't use it
            if (byteCount > 0x1F)
                return text;

            //check that the byte count can not be exceed the read _bytes
            byteCount = (byteCount > data.Length - 1) ? (byte)(data.Length - 1) : byteCount;
            text = Encoding.ASCII.GetString(data, 1, byteCount);

            return text;
        }

        /// <summary>
        /// Parse a given pair of _bytes to a DateTime
        /// </summary>
        /// <param name="packed">Date in Smart Battery Data specific format, only 16 bit used</param>
        /// <returns>DateTime specification</returns>
        private static DateTime ParseDate(ushort packed)
        {
            try
            {
                var day = packed & 0x1F;
                var month = (packed & 0x01E0) >> 5;
                var year = ((packed & 0xFE00) >> 9) + 1980;

                return new DateTime(year, month, day);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Parse a given pair of bytes to a unsigned integer
        /// </summary>
        /// <param name="data">The pair of bytes to convert. Lo _byte followed by hi _byte</param>
        /// <returns>A 16 bit unsigned integer</returns>
        private static ushort ParseUInt16(byte[] data)
        {
            return Utils.MakeU16(data[1], data[0]);
        }

        /// <summary>
        /// Parse a given pair of bytes to a signed integer
        /// </summary>
        /// <param name="data">The pair of bytes to convert. Lo _byte followed by hi _byte</param>
        /// <returns>A 16 bit signed integer</returns>
        private static short ParseInt16(byte[] data)
        {
            return Utils.MakeS16(data[1], data[0]);
        }

        /// <summary>
        /// Parses a given pair of bytes to voltage. Checks for a valid value in terms of
        /// not out of range.
        /// </summary>
        /// <param name="data">The pair of bytes to convert. Lo _byte followed by hi _byte</param>
        /// <returns>The parsed voltage in volt</returns>
        private double ParseVoltage(byte[] data)
        {
            var voltage = VScale * ParseUInt16(data) / 1000.0;

            if (double.IsInfinity(voltage)) throw new BMSValueException("The calculated voltage is infinite, this is not possible");

            if (double.IsNaN(voltage)) throw new BMSValueException("The calculated voltage is NaN, this is not possible"); ;

            //test for to high values, only for test
            if (voltage > MaximumVoltage) throw new BMSValueException("The calculated voltage is to high");

            return voltage;
        }

        /// <summary>
        /// Parses a given pair of bytes to current. Checks for a valid value in terms of
        /// not out of range.
        /// </summary>
        /// <param name="data">The pair of bytes to convert. Lo _byte followed by hi _byte</param>
        /// <returns>The parsed current in ampere</returns>
        private double ParseCurrent(byte[] data)
        {
            var current = IpScale * ParseInt16(data) / 1000.0;
            if (double.IsInfinity(current)) throw new BMSValueException("The calculated ampere is infinite, this is not possible");

            if (double.IsNaN(current)) throw new BMSValueException("The calculated ampere is NaN, this is not possible"); ;

            //test for to high values, only for test
            if (current > MaximumCurrent) throw new BMSValueException("The calculated ampere is to high");

            return Math.Abs(current);
        }

        /// <summary>
        /// Parses a given pair of bytes to capacity. Checks for a valid value in terms of
        /// not out of range.
        /// </summary>
        /// <param name="data">The pair of bytes to convert. Lo _byte followed by hi _byte</param>
        /// <returns>The parsed capacity in Ah/Wh</returns>
        private double ParseCapacity(byte[] data)
        {
            var capacity = IpScale * ParseUInt16(data) / 1000.0;

            if (!IsmACapacity) capacity *= VScale / 10.0;

            if (double.IsInfinity(capacity)) throw new BMSValueException("The calculated capacity is infinite, this is not possible");

            if (double.IsNaN(capacity)) throw new BMSValueException("The calculated capacity is NaN, this is not possible"); ;

            //test for to high values, only for test
            if (capacity > MaximumCapacity) throw new BMSValueException("The calculated capacity is to high");

            return capacity;
        }

        /// <summary>
        /// Parses to temperature. Checks for a valid value in terms of
        /// not out of range.
        /// </summary>
        /// <param name="data">The pair of bytes to convert. Lo _byte followed by hi _byte</param>
        /// <returns>The parsed temperature in °C</returns>
        private static double ParseTemperature(byte[] data)
        {
            var temperature = (ParseUInt16(data) * 0.1) - 273.15;

            if (double.IsInfinity(temperature)) throw new BMSValueException("The calculated temperature is infinite, this is not possible");

            if (double.IsNaN(temperature)) throw new BMSValueException("The calculated temperature is NaN, this is not possible"); ;

            //test for to high values, only for test
            if (temperature > MaximumTemperature) throw new BMSValueException("The calculated temperature is to high");

            return temperature;
        }

        /// <summary>
        /// Write the given arguments into debug output depending whether debug logging
        /// enabled or not.
        /// </summary>
        /// <param name="format">Formatstring</param>
        /// <param name="args">Arguments for the format information</param>
        private void DebugLogging(string format, params object[] args)
        {
            if (_debugEnabled && _channel != null)
                _channel.LogDebug(Source.BMSCommunication, format, args);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Try's to collect Smart Battery values by his self from bytes read from bus.
        /// </summary>
        /// <param name="reg">The register address</param>
        /// <param name="inp">__The read back _bytes from bus</param>
        /// <returns>True if value interpreted correct, else False</returns>
        public bool AddParameterValue(int reg, byte[] inp)
        {
            DebugLogging("I2C addr (0x{0:X2}) : ", reg);

            foreach (var _byte in inp)
                DebugLogging(" 0x{0:X2},", _byte);

            DebugLogging("\r\n");

            try
            {
                if (inp.Length >= 2)
                {
                    switch (reg)
                    {
                        case 0x03: BatteryMode = ParseUInt16(inp); break;
                        case 0x05: MinutesTillFull = (ushort)ParseInt16(inp); break;
                        case 0x06: MinutesTillEmpty = (ushort)ParseInt16(inp); break;
                        case 0x08: Temperature = ParseTemperature(inp); break;
                        case 0x09: Voltage = ParseVoltage(inp); break;
                        case 0x0A: Current = ParseCurrent(inp); break;
                        case 0xB: AverageCurrent = ParseCurrent(inp); break;
                        case 0x0E: AbsoluteStateOfCharge = ParseUInt16(inp); break;
                        case 0x0F: RemainingCapacity = ParseCapacity(inp); break;
                        case 0x10: FullChargedCapacity = ParseCapacity(inp); break;
                        case 0x11: RuntimeTillEmpty = (ushort)ParseInt16(inp); break;
                        case 0x12: AverageRuntimeTillEmpty = (ushort)ParseInt16(inp); break;
                        case 0x13: AverageTimeToFull = (ushort)ParseInt16(inp); break;
                        case 0x14: AdvicedChargeCurrent = ParseUInt16(inp) / 1000.0; break;
                        case 0x15: AdvicedChargeVoltage = ParseVoltage(inp); break;
                        case 0x16: Status = ParseUInt16(inp); break;
                        case 0x17: CycleCount = ParseUInt16(inp); break;
                        case 0x18: DesignedCapacity = ParseCapacity(inp); break;
                        case 0x19: DesignedVoltage = ParseVoltage(inp); break;

                        case 0x1A:
                            BMSVersion = ParseUInt16(inp);
                            SmartBatteryVersion = new SmartBatteryVersion((BMSVersion >> 4) & 0xf);

                            VScale = Math.Pow(10, (BMSVersion >> 8) & 0xF);
                            IpScale = Math.Pow(10, (BMSVersion >> 12) & 0xF);
                            BMSVersion &= 0xFF;
                            break;

                        case 0x1B: ManufactureDate = ParseDate(ParseUInt16(inp)); break;
                        case 0x1C: SerialNumber = ParseUInt16(inp); break;
                        case 0x20: ManufacturerName = ParseString(inp); break;
                        case 0x21: DeviceName = ParseString(inp); break;
                        case 0x22: DeviceChemistry = ParseString(inp); break;
                    }
                    return true;
                }
            }
            catch (BMSValueException)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Add the corresponding measurement values to data to a dictionaery
        /// </summary>
        /// <param name="result">A dictionary where readed values to be add</param>
        /// <param name="settings">Settings will determinate which values are to be add to dictionary and readed</param>
        /// <param name="displaMode">The Display mode.</param>
        public void AddResultDataToDictionary(ref Dictionary<string, ValidatableValue> result,
            SmartBatSettings settings, ReadMode displaMode)
        {
            bool identOnly = displaMode.BatteryIdentification();
            bool completeRead = displaMode.All();

            if (identOnly || completeRead)
            {
                result[Resource.AdvicedChargeCurrent] = new ValidatableValue(AdvicedChargeCurrent.ToString("0.00"));
                result[Resource.AdvicedChargeVoltage] = new ValidatableValue(AdvicedChargeVoltage.ToString("0.00"));

                if (IsmACapacity)
                {
                    result[Resource.DesignedCapacityAh] = new ValidatableValue(DesignedCapacity.ToString("0.00"));
                }
                else
                {
                    result[Resource.DesignedCapacityWh] = new ValidatableValue(DesignedCapacity.ToString("0.00"));
                }

                result[Resource.DesignedVoltage] = new ValidatableValue(DesignedVoltage.ToString("0.00"));
                result[Resource.BMSVersion] = new ValidatableValue((BMSVersion / 10.0).ToString("0.0"));

                result[Resource.ProtocolVersion] = new ValidatableValue(this.SmartBatteryVersion.ProtocolVersion.ToString(2));
                result[Resource.SupportsPEC] = new ValidatableValue(this.SmartBatteryVersion.UsePEC.ToString());

                result[Resource.ManufacturerDate] = new ValidatableValue(ManufactureDate.ToString("D"));
                result[Resource.ManufacturerName] = new ValidatableValue(ManufacturerName);
                result[Resource.DeviceName] = new ValidatableValue(DeviceName);
                result[Resource.SerialNum] = new ValidatableValue(SerialNumber.ToString("0"));
                result[Resource.DeviceChemistry] = new ValidatableValue(DeviceChemistry.ToString());
            }

            if (identOnly && !completeRead) return;

            if (settings.PrintBatteryMode || completeRead)
            {
                result[Resource.BatteryMode] = new ValidatableValue(Utils.Format(@"0x{0:X4}", BatteryMode));
            }

            if (settings.PrintMinutesTillFull || completeRead)
            {
                result[Resource.MinutesTillFull] = new ValidatableValue(((short)MinutesTillFull).ToString("0"));
            }

            if (settings.PrintMinutesTillEmpty || completeRead)
            {
                result[Resource.MinutesTillEmpty] = new ValidatableValue(((short)MinutesTillEmpty).ToString("0"));
            }

            if (settings.PrintTemperature || completeRead)
            {
                result[Resource.Temperature] = new ValidatableValue(Utils.Format(@"{0:0.0 °C}", Temperature));
            }

            if (settings.PrintVoltage || completeRead)
            {
                result[Resource.Voltage] = new ValidatableValue(Voltage.ToString("0.0"));
            }

            if (settings.PrintCurrent || completeRead)
            {
                result[Resource.Current] = new ValidatableValue(Current.ToString("0.0"));
            }

            if (settings.PrintAverageCurrent || completeRead)
            {
                result[Resource.AverageCurrent] = new ValidatableValue(AverageCurrent.ToString("0.0"));
            }

            if (settings.PrintAbsoluteStateOfCharge || completeRead)
            {
                result[Resource.AbsoluteStateOfCharge] = new ValidatableValue(Utils.Format(@"{0} %", AbsoluteStateOfCharge));
            }

            if (settings.PrintRemainingCapacity || completeRead)
            {
                if (IsmACapacity)
                {
                    result[Resource.RemainingCapacityAh] = new ValidatableValue(RemainingCapacity.ToString("0.00"));
                }
                else
                {
                    result[Resource.RemainingCapacityWh] = new ValidatableValue(RemainingCapacity.ToString("0.00"));
                }
            }

            if (settings.PrintFullChargedCapacity || completeRead)
            {
                if (IsmACapacity)
                {
                    result[Resource.FullChargedCapacityAh] = new ValidatableValue(FullChargedCapacity.ToString("0.00"));
                }
                else
                {
                    result[Resource.FullChargedCapacityWh] = new ValidatableValue(FullChargedCapacity.ToString("0.00"));
                }
            }

            if (settings.PrintRuntimeTillEmpty || completeRead)
            {
                result[Resource.RuntimeTillEmpty] = new ValidatableValue(((short)RuntimeTillEmpty).ToString("0"));
            }

            if (settings.PrintAverageRuntimeTillEmpty || completeRead)
            {
                result[Resource.AverageRuntimeTillEmpty] = new ValidatableValue(((short)AverageRuntimeTillEmpty).ToString("0"));
            }

            if (settings.PrintAverageTimeToFull || completeRead)
            {
                result[Resource.AverageTimeToFull] = new ValidatableValue(((short)AverageTimeToFull).ToString("0"));
            }

            if (settings.PrintCycleCount || completeRead)
            {
                result[Resource.CycleCount] = new ValidatableValue(CycleCount.ToString());
            }
        }

        public List<Core.Data.Dynamics.IDynamicData> CreateDynamicData()
        {
            var dynamicData = new List<Core.Data.Dynamics.IDynamicData>();

            return dynamicData;
        }
        #endregion
    }


    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode]
    public class Resource
    {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        internal Resource()
        {
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("BelnoRo.BMS.SmartBat.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        public static string AbsoluteStateOfCharge
        {
            get
            {
                return ResourceManager.GetString("AbsoluteStateOfCharge", resourceCulture);
            }
        }
        
        public static string AdvicedChargeCurrent
        {
            get
            {
                return ResourceManager.GetString("AdvicedChargeCurrent", resourceCulture);
            }
        }
        
        public static string AdvicedChargeVoltage
        {
            get
            {
                return ResourceManager.GetString("AdvicedChargeVoltage", resourceCulture);
            }
        }
        
        public static string AverageCurrent
        {
            get
            {
                return ResourceManager.GetString("AverageCurrent", resourceCulture);
            }
        }
        
        public static string AverageRuntimeTillEmpty
        {
            get
            {
                return ResourceManager.GetString("AverageRuntimeTillEmpty", resourceCulture);
            }
        }
        
        public static string AverageTimeToFull
        {
            get
            {
                return ResourceManager.GetString("AverageTimeToFull", resourceCulture);
            }
        }
        
        public static string BatteryMode
        {
            get
            {
                return ResourceManager.GetString("BatteryMode", resourceCulture);
            }
        }
        
        public static string BMSVersion
        {
            get
            {
                return ResourceManager.GetString("BMSVersion", resourceCulture);
            }
        }
        
        public static string catPrintSettings
        {
            get
            {
                return ResourceManager.GetString("catPrintSettings", resourceCulture);
            }
        }
        
        public static string code5A
        {
            get
            {
                return ResourceManager.GetString("code5A", resourceCulture);
            }
        }
        
        public static string codeA5
        {
            get
            {
                return ResourceManager.GetString("codeA5", resourceCulture);
            }
        }
        
        public static string codeA7
        {
            get
            {
                return ResourceManager.GetString("codeA7", resourceCulture);
            }
        }
        
        public static string codeAA
        {
            get
            {
                return ResourceManager.GetString("codeAA", resourceCulture);
            }
        }
        
        public static string codeB1
        {
            get
            {
                return ResourceManager.GetString("codeB1", resourceCulture);
            }
        }
        
        public static string codeB2
        {
            get
            {
                return ResourceManager.GetString("codeB2", resourceCulture);
            }
        }
        
        public static string codeB3
        {
            get
            {
                return ResourceManager.GetString("codeB3", resourceCulture);
            }
        }
        
        public static string codeB4
        {
            get
            {
                return ResourceManager.GetString("codeB4", resourceCulture);
            }
        }
        
        public static string codeFF
        {
            get
            {
                return ResourceManager.GetString("codeFF", resourceCulture);
            }
        }
        
        public static string Current
        {
            get
            {
                return ResourceManager.GetString("Current", resourceCulture);
            }
        }
        
        public static string CycleCount
        {
            get
            {
                return ResourceManager.GetString("CycleCount", resourceCulture);
            }
        }
        
        public static string descPrintAbsoluteStateOfCharge
        {
            get
            {
                return ResourceManager.GetString("descPrintAbsoluteStateOfCharge", resourceCulture);
            }
        }
        
        public static string descPrintAdvicedChargeCurrent
        {
            get
            {
                return ResourceManager.GetString("descPrintAdvicedChargeCurrent", resourceCulture);
            }
        }
        
        public static string descPrintAdvicedChargeVoltage
        {
            get
            {
                return ResourceManager.GetString("descPrintAdvicedChargeVoltage", resourceCulture);
            }
        }
        
        public static string descPrintAverageCurrent
        {
            get
            {
                return ResourceManager.GetString("descPrintAverageCurrent", resourceCulture);
            }
        }
        
        public static string descPrintAverageRuntimeTillEmpty
        {
            get
            {
                return ResourceManager.GetString("descPrintAverageRuntimeTillEmpty", resourceCulture);
            }
        }
        
        public static string descPrintAverageTimeToFull
        {
            get
            {
                return ResourceManager.GetString("descPrintAverageTimeToFull", resourceCulture);
            }
        }
        
        public static string descPrintBatteryMode
        {
            get
            {
                return ResourceManager.GetString("descPrintBatteryMode", resourceCulture);
            }
        }
        
        public static string descPrintBMSVersion
        {
            get
            {
                return ResourceManager.GetString("descPrintBMSVersion", resourceCulture);
            }
        }
        
        public static string descPrintCurrent
        {
            get
            {
                return ResourceManager.GetString("descPrintCurrent", resourceCulture);
            }
        }
        
        public static string descPrintCycleCount
        {
            get
            {
                return ResourceManager.GetString("descPrintCycleCount", resourceCulture);
            }
        }
        
        public static string descPrintDesignedCapacity
        {
            get
            {
                return ResourceManager.GetString("descPrintDesignedCapacity", resourceCulture);
            }
        }
        
        public static string descPrintDesignedVoltage
        {
            get
            {
                return ResourceManager.GetString("descPrintDesignedVoltage", resourceCulture);
            }
        }
        
        public static string descPrintDeviceName
        {
            get
            {
                return ResourceManager.GetString("descPrintDeviceName", resourceCulture);
            }
        }
        
        public static string descPrintFullChargedCapacity
        {
            get
            {
                return ResourceManager.GetString("descPrintFullChargedCapacity", resourceCulture);
            }
        }
        
        public static string descPrintManufacturerDate
        {
            get
            {
                return ResourceManager.GetString("descPrintManufacturerDate", resourceCulture);
            }
        }
        
        public static string descPrintManufacturerName
        {
            get
            {
                return ResourceManager.GetString("descPrintManufacturerName", resourceCulture);
            }
        }
        
        public static string descPrintMinutesTillEmpty
        {
            get
            {
                return ResourceManager.GetString("descPrintMinutesTillEmpty", resourceCulture);
            }
        }
        
        public static string descPrintMinutesTillFull
        {
            get
            {
                return ResourceManager.GetString("descPrintMinutesTillFull", resourceCulture);
            }
        }
        
        public static string descPrintRemainingCapacity
        {
            get
            {
                return ResourceManager.GetString("descPrintRemainingCapacity", resourceCulture);
            }
        }
        
        public static string descPrintRuntimeTillEmpty
        {
            get
            {
                return ResourceManager.GetString("descPrintRuntimeTillEmpty", resourceCulture);
            }
        }

        public static string descPrintSerial
        {
            get
            {
                return ResourceManager.GetString("descPrintSerial", resourceCulture);
            }
        }

        public static string descPrintStatus
        {
            get
            {
                return ResourceManager.GetString("descPrintStatus", resourceCulture);
            }
        }

        public static string descPrintTemperature
        {
            get
            {
                return ResourceManager.GetString("descPrintTemperature", resourceCulture);
            }
        }
        
        public static string descPrintVoltage
        {
            get
            {
                return ResourceManager.GetString("descPrintVoltage", resourceCulture);
            }
        }
        
        public static string DesignedCapacityAh
        {
            get
            {
                return ResourceManager.GetString("DesignedCapacityAh", resourceCulture);
            }
        }
        
        public static string DesignedCapacityWh
        {
            get
            {
                return ResourceManager.GetString("DesignedCapacityWh", resourceCulture);
            }
        }
        
        public static string DesignedVoltage
        {
            get
            {
                return ResourceManager.GetString("DesignedVoltage", resourceCulture);
            }
        }
        
        public static string DeviceChemistry
        {
            get
            {
                return ResourceManager.GetString("DeviceChemistry", resourceCulture);
            }
        }
        
        public static string DeviceName
        {
            get
            {
                return ResourceManager.GetString("DeviceName", resourceCulture);
            }
        }
        
        public static string FullChargedCapacityAh
        {
            get
            {
                return ResourceManager.GetString("FullChargedCapacityAh", resourceCulture);
            }
        }
        
        public static string FullChargedCapacityWh
        {
            get
            {
                return ResourceManager.GetString("FullChargedCapacityWh", resourceCulture);
            }
        }
        
        public static string ManufacturerDate
        {
            get
            {
                return ResourceManager.GetString("ManufacturerDate", resourceCulture);
            }
        }
        
        public static string ManufacturerName
        {
            get
            {
                return ResourceManager.GetString("ManufacturerName", resourceCulture);
            }
        }
        
        public static string MinutesTillEmpty
        {
            get
            {
                return ResourceManager.GetString("MinutesTillEmpty", resourceCulture);
            }
        }
        
        public static string MinutesTillFull
        {
            get
            {
                return ResourceManager.GetString("MinutesTillFull", resourceCulture);
            }
        }
        
        public static string namePrintAbsoluteStateOfCharge
        {
            get
            {
                return ResourceManager.GetString("namePrintAbsoluteStateOfCharge", resourceCulture);
            }
        }
        
        public static string namePrintAdvicedChargeCurrent
        {
            get
            {
                return ResourceManager.GetString("namePrintAdvicedChargeCurrent", resourceCulture);
            }
        }
        
        public static string namePrintAdvicedChargeVoltage
        {
            get
            {
                return ResourceManager.GetString("namePrintAdvicedChargeVoltage", resourceCulture);
            }
        }
        
        public static string namePrintAverageCurrent
        {
            get
            {
                return ResourceManager.GetString("namePrintAverageCurrent", resourceCulture);
            }
        }
        
        public static string namePrintAverageRuntimeTillEmpty
        {
            get
            {
                return ResourceManager.GetString("namePrintAverageRuntimeTillEmpty", resourceCulture);
            }
        }
        
        public static string namePrintAverageTimeToFull
        {
            get
            {
                return ResourceManager.GetString("namePrintAverageTimeToFull", resourceCulture);
            }
        }
        
        public static string namePrintBatteryMode
        {
            get
            {
                return ResourceManager.GetString("namePrintBatteryMode", resourceCulture);
            }
        }
        
        public static string namePrintBMSVersion
        {
            get
            {
                return ResourceManager.GetString("namePrintBMSVersion", resourceCulture);
            }
        }
        
        public static string namePrintCurrent
        {
            get
            {
                return ResourceManager.GetString("namePrintCurrent", resourceCulture);
            }
        }
        
        public static string namePrintCycleCount
        {
            get
            {
                return ResourceManager.GetString("namePrintCycleCount", resourceCulture);
            }
        }
        
        public static string namePrintDesignedCapacity
        {
            get
            {
                return ResourceManager.GetString("namePrintDesignedCapacity", resourceCulture);
            }
        }
        
        public static string namePrintDesignedVoltage
        {
            get
            {
                return ResourceManager.GetString("namePrintDesignedVoltage", resourceCulture);
            }
        }
        
        public static string namePrintDeviceName
        {
            get
            {
                return ResourceManager.GetString("namePrintDeviceName", resourceCulture);
            }
        }
        
        public static string namePrintFullChargedCapacity
        {
            get
            {
                return ResourceManager.GetString("namePrintFullChargedCapacity", resourceCulture);
            }
        }
        
        public static string namePrintManufacturerDate
        {
            get
            {
                return ResourceManager.GetString("namePrintManufacturerDate", resourceCulture);
            }
        }
        
        public static string namePrintManufacturerName
        {
            get
            {
                return ResourceManager.GetString("namePrintManufacturerName", resourceCulture);
            }
        }
        
        public static string namePrintMinutesTillEmpty
        {
            get
            {
                return ResourceManager.GetString("namePrintMinutesTillEmpty", resourceCulture);
            }
        }
        
        public static string namePrintMinutesTillFull
        {
            get
            {
                return ResourceManager.GetString("namePrintMinutesTillFull", resourceCulture);
            }
        }
        
        public static string namePrintRemainingCapacity
        {
            get
            {
                return ResourceManager.GetString("namePrintRemainingCapacity", resourceCulture);
            }
        }
        
        public static string namePrintRuntimeTillEmpty
        {
            get
            {
                return ResourceManager.GetString("namePrintRuntimeTillEmpty", resourceCulture);
            }
        }

        public static string namePrintSerial
        {
            get
            {
                return ResourceManager.GetString("namePrintSerial", resourceCulture);
            }
        }

        public static string namePrintStatus
        {
            get
            {
                return ResourceManager.GetString("namePrintStatus", resourceCulture);
            }
        }

        public static string namePrintTemperature
        {
            get
            {
                return ResourceManager.GetString("namePrintTemperature", resourceCulture);
            }
        }
        
        public static string namePrintVoltage
        {
            get
            {
                return ResourceManager.GetString("namePrintVoltage", resourceCulture);
            }
        }
        
        public static string nodeName
        {
            get
            {
                return ResourceManager.GetString("nodeName", resourceCulture);
            }
        }
        
        public static string ProtocolVersion
        {
            get
            {
                return ResourceManager.GetString("ProtocolVersion", resourceCulture);
            }
        }
        
        public static string RemainingCapacityAh
        {
            get
            {
                return ResourceManager.GetString("RemainingCapacityAh", resourceCulture);
            }
        }
        
        public static string RemainingCapacityWh
        {
            get
            {
                return ResourceManager.GetString("RemainingCapacityWh", resourceCulture);
            }
        }
        
        public static string RuntimeTillEmpty
        {
            get
            {
                return ResourceManager.GetString("RuntimeTillEmpty", resourceCulture);
            }
        }
        
        public static string SerialNum
        {
            get
            {
                return ResourceManager.GetString("SerialNum", resourceCulture);
            }
        }

        public static string Status
        {
            get
            {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }

        public static string SupportsPEC
        {
            get
            {
                return ResourceManager.GetString("SupportsPEC", resourceCulture);
            }
        }
        
        public static string Temperature
        {
            get
            {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string Voltage
        {
            get
            {
                return ResourceManager.GetString("Voltage", resourceCulture);
            }
        }
    }
}
