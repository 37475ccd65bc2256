/*
 * Keeps the latest decoded values read from one CAN-connected battery management system and turns
 * them into text for display. A caller passes each raw payload to AddParameterValue with its
 * register number and sub index. That method picks a scaling helper for the pair, writes the
 * result into a property, and returns whether the pair was recognised and decoded.
 * AddResultDataToDictionary later reads those properties, formats them, and decodes the status
 * bitmasks against the static bit-to-text tables. Properties keep their defaults until a matching
 * register arrives, so registers can come in any order and a partly filled set still formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.CAN_Bat
{
    /// <summary>
    /// One instance per battery. Every decoded field is a plain settable property, so each
    /// successful AddParameterValue call overwrites the earlier reading of that field, and nothing
    /// is cleared between reads.
    /// </summary>
    [Serializable]
    public class CanBat_RegSet
    {
        /// <summary>
        /// Used only to send debug log lines. It is null when the parameterless constructor is
        /// used, and DebugLogging then writes nothing.
        /// </summary>
        private readonly IBMSChannel _channel;

        /// <summary>
        /// Gates DebugLogging; when false, the raw register dumps in AddParameterValue make no log
        /// calls at all.
        /// </summary>
        internal bool DebugEnabled { get; set; }

        /// <summary>
        /// The battery mode.
        /// </summary>
        public ushort BatteryMode { get; set; }

        /// <summary>
        /// The date of manufacture
        /// </summary>
        public DateTime ManufactureDate { get; set; }

        /// <summary>
        /// The manufacturer's name
        /// </summary>
        public string ManufacturerName { get; set; }

        /// <summary>
        /// The name of the Device
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// The serial number
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// The decimal value of serial number.
        /// </summary>
        /// <value>The u serial number.</value>
        public ushort uSerialNumber
        {
            // Converts the text serial number to a number on every read, returning 0 when the text
            // does not parse.
            get
            {
                // TryParse fails for empty text, letters or values above 65535. For example,
                // "1234" gives 1234, while "70000" and an empty string both fall through to 0.
                if (ushort.TryParse(SerialNumber, out var returnValue))
                    return returnValue;

                return 0;
            }
        }

        /// <summary>
        /// The chemistry of the Device
        /// </summary>
        public string DeviceChemistry { get; set; }

        /// <summary>
        /// The Package Temperature
        /// </summary>
        public double PackTemperature { get; set; }

        /// <summary>
        /// The Package Voltage
        /// </summary>
        public double PackVoltage { get; set; }

        /// <summary>
        /// The Package current
        /// </summary>
        public double PackCurrent { get; set; }

        /// <summary>
        /// The Package average current
        /// </summary>
        public double AverageCurrent { get; set; }

        /// <summary>
        /// State of Charge in %
        /// </summary>
        public int RelativeChargeState { get; set; }

        /// <summary>
        /// available capacity in Ah
        /// </summary>
        public double RemainingCapacity { get; set; }

        /// <summary>
        /// The full charge capacity in Ah
        /// </summary>
        public double FullChargeCapacity { get; set; }

        /// <summary>
        /// The number of cycles completed
        /// </summary>
        public ushort CycleCount { get; set; }

        /// <summary>
        /// The design Capacity in Ah
        /// </summary>
        public double DesignCapacity { get; set; }

        /// <summary>
        /// the designed nominal voltage
        /// </summary>
        public double DesignVoltage { get; set; }

        /// <summary>
        /// Cell 1 voltage
        /// </summary>
        public double Cell1Voltage { get; set; }

        /// <summary>
        /// Cell 2 voltage
        /// </summary>
        public double Cell2Voltage { get; set; }

        /// <summary>
        /// Cell 3 voltage
        /// </summary>
        public double Cell3Voltage { get; set; }

        /// <summary>
        /// Cell 4 voltage
        /// </summary>
        public double Cell4Voltage { get; set; }

        /// <summary>
        /// Cell 5 voltage
        /// </summary>
        public double Cell5Voltage { get; set; }

        /// <summary>
        /// Cell 6 voltage
        /// </summary>
        public double Cell6Voltage { get; set; }

        /// <summary>
        /// Cell 7 voltage
        /// </summary>
        public double Cell7Voltage { get; set; }

        /// <summary>
        /// Cell 8 voltage
        /// </summary>
        public double Cell8Voltage { get; set; }

        /// <summary>
        /// Cell 9 voltage
        /// </summary>
        public double Cell9Voltage { get; set; }

        /// <summary>
        /// Cell 10 voltage
        /// </summary>
        public double Cell10Voltage { get; set; }

        /// <summary>
        /// Temperature 1
        /// </summary>
        public double Temperature1 { get; set; }

        /// <summary>
        /// Temperature 2
        /// </summary>
        public double Temperature2 { get; set; }

        /// <summary>
        /// Temperature 3
        /// </summary>
        public double Temperature3 { get; set; }

        /// <summary>
        /// Temperature 4
        /// </summary>
        public double Temperature4 { get; set; }

        /// <summary>
        /// The Temperature of The Board
        /// </summary>
        public double BoardTemperature { get; set; }

        /// <summary>
        /// This registers holds the unsigned integer data type
        /// </summary>
        public ushort SafetyStatus { get; set; }

        /// <summary>
        /// This registers holds the unsigned integer data type
        /// </summary>
        public ushort PermanentDisableStatus { get; set; }

        /// <summary>
        /// The charge Status
        /// </summary>
        public ushort ChargeStatus { get; set; }

        /// <summary>
        /// This registers holds the unsigned integer data type
        /// </summary>
        public ushort SystemStatus { get; set; }

        /// <summary>
        /// The FET Status
        /// </summary>
        public ushort FETStatus { get; set; }

        /// <summary>
        /// The minimum pack  voltage
        /// </summary>
        public double LifetimeMinPackVoltage { get; set; }

        /// <summary>
        /// The maximum pack voltage
        /// </summary>
        public double LifetimeMaxPackVoltage { get; set; }

        /// <summary>
        /// The max discharge current the battery has underwent
        /// </summary>
        public double LifetimeMaxDischargeCurrent { get; set; }

        /// <summary>
        /// The maximum power
        /// </summary>
        public int LifetimeMaxPower { get; set; }

        /// <summary>
        /// The maximum charge current the battery has underwent
        /// </summary>
        public double LifetimeMaxChargeCurrent { get; set; }

        /// <summary>
        /// The minimum lifetime temperature the battery has underwent
        /// </summary>
        public double LifetimeMinTemperature { get; set; }

        /// <summary>
        /// The maximum lifetime temperature the battery has underwent
        /// </summary>
        public double LifetimeMaxTemperature { get; set; }

        /// <summary>
        /// The cells minimum lifetime voltage the battery has underwent
        /// </summary>
        public double LifetimeMinCellVoltage { get; set; }

        /// <summary>
        /// The cells maximum lifetime voltage the battery has underwent
        /// </summary>
        public double LifetimeMaxCellVoltage { get; set; }

        /// <summary>
        /// The delivered capacity lifetime in Ah
        /// </summary>
        public double LifetimeDeliveredAh { get; set; }
        /// <summary>
        /// Filled from register 0x2006 sub index 11 through ParseCurrent, so it holds an absolute
        /// value in amperes with a resolution of one hundredth.
        /// </summary>
        public double LastDischargeAverage { get; set; }


        /// <summary>
        /// The algorithm enable
        /// </summary>
        public ushort AlgorithmEnable { get; set; }

        /// <summary>
        /// Gathers the ten cell voltages, in cell order, into a new list for the min and max
        /// helpers. Cells never received still hold their default of 0.0.
        /// </summary>
        internal List<double> GetCellVoltageArray()
        {
            return new List<double>
                       {
                           Cell1Voltage, Cell2Voltage, Cell3Voltage, Cell4Voltage, Cell5Voltage,
                           Cell6Voltage, Cell7Voltage, Cell8Voltage, Cell9Voltage, Cell10Voltage
                       };
        }

        /// <summary>
        /// Gets the minimum cell voltage.
        /// </summary>
        public double GetMinCellVoltage()
        {
            // Because cells not yet received stay at 0.0, the minimum is 0 until all ten cell sub
            // indexes (35 to 44 of register 0x2004) have been decoded.
            return GetCellVoltageArray().Min();
        }

        /// <summary>
        /// Gets the maximum cell voltage.
        /// </summary>
        public double GetMaxCellVoltage()
        {
            // The list always has ten entries, so Max never sees an empty sequence. With cells at
            // 3.70 V and 3.72 V received and the rest unset, it returns 3.72.
            return GetCellVoltageArray().Max();
        }


        /// <summary>
        /// Shared starting value for the text properties, so the ToString calls in
        /// AddResultDataToDictionary work on a non-null string before any register arrives.
        /// </summary>
        private static readonly string Empty = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="CanBat_RegSet"/> class.
        /// </summary>
        public CanBat_RegSet()
        {
            // Starts every identity field at a known value so an instance can be formatted before
            // any payload is decoded.
            BatteryMode = 0x0000;
            // Zero ticks is the same value as DateTime.MinValue; no register handled here ever
            // writes ManufactureDate.
            ManufactureDate = new DateTime(0);
            ManufacturerName = Empty;
            DeviceName = Empty;
            SerialNumber = Empty;
            DeviceChemistry = Empty;
        }

        /// <summary>
        /// Returns true on every read; the answer does not depend on any decoded register.
        /// </summary>
        public bool IsmACapacity
        {
            get { return true; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CanBat_RegSet"/> class.
        /// </summary>
        /// <param name="chip">The chip.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="debugLogging">if set to <c>true</c> [debug logging].</param>
        public CanBat_RegSet(CAN_Battery.EBMSChip chip, IBMSChannel channel, bool debugLogging) : this()
        {
            // Runs after the parameterless constructor through the this() chain, so the string
            // defaults are already set when the channel, the debug flag and the chip are stored.
            _channel = channel;
            DebugEnabled = debugLogging;
            // Stored as given; none of the parse or formatting methods here read it.
            CurrentBMSChip = chip;
        }

        /// <summary>
        /// Gets or sets the current BMS chip.
        /// </summary>
        /// <value>The current BMS chip.</value>
        internal CAN_Battery.EBMSChip CurrentBMSChip { get; set; }

        /// <summary>
        /// Builds an unsigned 16-bit value from the first two bytes through Utils.MakeU16. Bytes
        /// past index 1 are ignored. An array shorter than two bytes throws
        /// IndexOutOfRangeException, which AddParameterValue does not catch.
        /// </summary>
        private static ushort ParseUInt16(byte[] data)
        {
            return Utils.MakeU16(data[0], data[1]);
        }

        /// <summary>
        /// Signed counterpart of ParseUInt16, used only by ParseCurrent, so a negative raw reading
        /// keeps its sign until the absolute value is taken.
        /// </summary>
        private static short ParseInt16(byte[] data)
        {
            return Utils.MakeS16(data[0], data[1]);
        }

        /// <summary>
        /// Decodes the whole payload as text with the platform default code page, unlike the
        /// numeric parsers, which read only two bytes.
        /// </summary>
        private string ParseString(byte[] data)
        {
            // Only trailing NUL, carriage return and form feed characters are removed; leading
            // spaces and characters in the middle stay. A payload of the letters ABC followed by
            // two NUL bytes becomes ABC, and an empty payload becomes an empty string.
            return System.Text.Encoding.Default.GetString(data)
                .TrimEnd(new[] { '\0', '\r', '\f' }); //Trim crap from end of strings
        }

        /// <summary>
        /// Forwards a format string and its arguments to the channel's debug log only when
        /// DebugEnabled is true and a channel exists. Each call becomes its own log entry.
        /// </summary>
        private void DebugLogging(string format, params object[] args)
        {
            if (DebugEnabled)
            {
                _channel?.LogDebug(Source.BMSPlugin, format, args);
            }
        }

        /// <summary>
        /// Adds the parameter value.
        /// </summary>
        public bool AddParameterValue(ushort registerNr, byte subindex, byte[] inp)
        {
            // Logs the register header, then one entry per payload byte, then a line break, so a
            // four-byte payload makes six log calls when debugging is on.
            DebugLogging("can register (0x{0:X4}) sub index (0x{1:X2}) : ", registerNr, subindex);

            foreach (var logByte in inp)
            {
                DebugLogging(" 0x{0:X2},", logByte);
            }

            DebugLogging("\r\n");

            // Only BMSValueException from the scaling helpers turns into false. Other exceptions,
            // such as one from a payload shorter than two bytes, leave the method.
            try
            {
                // Returns true when the register and sub index pair is known and decoded. It
                // returns false for an unknown register, an unknown sub index or a rejected value.
                // A helper throws before the assignment, so a rejected value leaves the target
                // property unchanged.
                switch (registerNr)
                {
                    // Register 0x1008 is decoded as the device name whatever the sub index. It
                    // shares DeviceName with sub index 31 of register 0x2004, so whichever arrives
                    // last wins.
                    case 0x1008:
                        DeviceName = ParseString(inp);
                        break;

                    case 0x2000: //the default manufacturer access command
                        switch (subindex)
                        {
                            // Sub index 10 is accepted and returns true without storing anything,
                            // unlike unknown sub indexes, which return false.
                            case 10:
                                break;
                            case 4:
                                // Manufacturer name and serial number are text; SerialNumber also
                                // feeds the numeric uSerialNumber.
                                ManufacturerName = ParseString(inp);
                                break;
                            case 11:
                                SerialNumber = ParseString(inp);
                                break;
                            default:
                                return false;
                        }

                        break;

                    case 0x2004: //the default device chemistry access command
                        switch (subindex)
                        {
                            // Sub index 30 is acknowledged without storing a value, so the caller
                            // still sees true.
                            case 30:
                                break;
                            case 9:
                                // Temperature registers hold tenths of a kelvin; ParseTemperature
                                // converts them to degrees Celsius.
                                PackTemperature = ParseTemperature(inp);
                                break;
                            case 10:
                                // Pack voltage arrives in millivolts, so a raw 52000 becomes 52.0
                                // V.
                                PackVoltage = ParseVoltage(inp);
                                break;
                            case 11:
                                // Current is read signed and stored as its magnitude, so charge
                                // and discharge both give a positive number.
                                PackCurrent = ParseCurrent(inp);
                                break;
                            case 12:
                                AverageCurrent = ParseCurrent(inp);
                                break;
                            case 14:
                                // State of charge is stored raw with no scaling, so a raw 87 shows
                                // as 87 percent.
                                RelativeChargeState = ParseUInt16(inp);
                                break;
                            case 16:
                                // Capacities are in hundredths of an ampere hour, so a raw 5000
                                // gives 50.00 Ah.
                                RemainingCapacity = ParseCapacity(inp);
                                break;
                            case 17:
                                FullChargeCapacity = ParseCapacity(inp);
                                break;
                            case 24:
                                // Cycle count is kept as the raw unsigned value.
                                CycleCount = ParseUInt16(inp);
                                break;
                            case 25:
                                DesignCapacity = ParseCapacity(inp);
                                break;
                            case 26:
                                // Design voltage uses the same millivolt scale as the pack
                                // voltage.
                                DesignVoltage = ParseVoltage(inp);
                                break;
                            case 31:
                                DeviceName = ParseString(inp);
                                break;
                            case 32:
                                DeviceChemistry = ParseString(inp);
                                break;
                            case 35:
                                // Sub indexes 35 to 44 map in order to cells 1 to 10, each in
                                // millivolts, so a raw 3650 becomes 3.650 V.
                                Cell1Voltage = ParseVoltage(inp);
                                break;
                            case 36:
                                Cell2Voltage = ParseVoltage(inp);
                                break;
                            case 37:
                                Cell3Voltage = ParseVoltage(inp);
                                break;
                            case 38:
                                Cell4Voltage = ParseVoltage(inp);
                                break;
                            case 39:
                                Cell5Voltage = ParseVoltage(inp);
                                break;
                            case 40:
                                Cell6Voltage = ParseVoltage(inp);
                                break;
                            case 41:
                                Cell7Voltage = ParseVoltage(inp);
                                break;
                            case 42:
                                Cell8Voltage = ParseVoltage(inp);
                                break;
                            case 43:
                                Cell9Voltage = ParseVoltage(inp);
                                break;
                            case 44:
                                Cell10Voltage = ParseVoltage(inp);
                                break;
                            case 45:
                                // Sub indexes 45 to 49 are the four sensor temperatures and then
                                // the board temperature. All go through the same kelvin-to-Celsius
                                // conversion.
                                Temperature1 = ParseTemperature(inp);
                                break;
                            case 46:
                                Temperature2 = ParseTemperature(inp);
                                break;
                            case 47:
                                Temperature3 = ParseTemperature(inp);
                                break;
                            case 48:
                                Temperature4 = ParseTemperature(inp);
                                break;
                            case 49:
                                BoardTemperature = ParseTemperature(inp);
                                break;
                            case 50:
                                // Sub indexes 50 to 54 are status bitmasks kept raw.
                                // AddResultDataToDictionary later decodes their bits against the
                                // matching static tables.
                                SafetyStatus = ParseUInt16(inp);
                                break;
                            case 51:
                                PermanentDisableStatus = ParseUInt16(inp);
                                break;
                            case 52:
                                ChargeStatus = ParseUInt16(inp);
                                break;
                            case 53:
                                SystemStatus = ParseUInt16(inp);
                                break;
                            case 54:
                                FETStatus = ParseUInt16(inp);
                                break;
                            default:
                                // Any other sub index of 0x2004 is reported as unknown, such as
                                // 13, 15, 18 to 23, 27 to 29, 33 and 34.
                                return false;
                        }

                        break;

                    // Lifetime extremes use the same helpers as the live readings, so their units
                    // match the corresponding live properties.
                    case 0x2006:
                        switch (subindex)
                        {
                            case 1:
                                LifetimeMinPackVoltage = ParseVoltage(inp);
                                break;
                            case 2:
                                LifetimeMaxPackVoltage = ParseVoltage(inp);
                                break;
                            case 3:
                                LifetimeMaxDischargeCurrent = ParseCurrent(inp);
                                break;
                            case 4:
                                // Lifetime maximum power is the raw unsigned value with no
                                // scaling.
                                LifetimeMaxPower = ParseUInt16(inp);
                                break;
                            case 5:
                                LifetimeMaxChargeCurrent = ParseCurrent(inp);
                                break;
                            case 6:
                                LifetimeMinTemperature = ParseTemperature(inp);
                                break;
                            case 7:
                                LifetimeMaxTemperature = ParseTemperature(inp);
                                break;
                            case 8:
                                LifetimeMinCellVoltage = ParseVoltage(inp);
                                break;
                            case 9:
                                LifetimeMaxCellVoltage = ParseVoltage(inp);
                                break;
                            case 10:
                                // Delivered capacity uses its own coarser scale of ten per raw
                                // count, unlike the other capacities.
                                LifetimeDeliveredAh = ParseDeliveredCapacity(inp);
                                break;
                            case 11:
                                LastDischargeAverage = ParseCurrent(inp);
                                break;
                            default:
                                return false;
                        }

                        break;
                    // Register 0x2007 carries only the algorithm enable bitmask, at sub index 74;
                    // every other sub index returns false.
                    case 0x2007:
                        if (subindex == 74)
                            AlgorithmEnable = ParseUInt16(inp);
                        else
                            return false;
                        break;

                    // For the four counter registers 0x6159 to 0x615C, sub index 1 builds a text
                    // from the payload length and its bytes but stores no property. A true result
                    // here therefore changes no state.
                    case 0x6159:
                        if (subindex == 1)
                        {
                            // The header carries the byte count; each byte is then added after a
                            // semicolon in lowercase hex without padding, so 0x0A becomes ;a.
                            var hexStr = Utils.Format("Battery 1 Output Ah Counter - Length = {0}", inp.Length);
                            foreach (var b in inp)
                            {
                                hexStr += Utils.Format(";{0:x}", b);
                            }
                        }
                        else
                            return false;
                        break;

                    // Same handling as 0x6159, with an input Ah label.
                    case 0x615A:
                        if (subindex == 1)
                        {
                            var hexStr = Utils.Format("Battery 1 Input Ah Counter - Length = {0}", inp.Length);
                            foreach (var b in inp)
                            {
                                hexStr += Utils.Format(";{0:x}", b);
                            }
                        }
                        else
                            return false;
                        break;

                    // Same handling as 0x6159, with an output Wh label.
                    case 0x615B:
                        if (subindex == 1)
                        {
                            var hexStr = Utils.Format("Battery 1 - Output Wh Counter - Length = {0}", inp.Length);
                            foreach (var b in inp)
                            {
                                hexStr += Utils.Format(";{0:x}", b);
                            }
                        }
                        else
                            return false;
                        break;

                    // Same handling as 0x6159, with an input Wh label.
                    case 0x615C:
                        if (subindex == 1)
                        {
                            var hexStr = Utils.Format("Battery 1 - Input Wh Counter - Length = {0}", inp.Length);
                            foreach (var b in inp)
                            {
                                hexStr += Utils.Format(";{0:x}", b);
                            }
                        }
                        else
                            return false;
                        break;

                    // Unknown registers are rejected before any parsing, so no property changes.
                    default:
                        return false;
                }
            }
            catch (BMSValueException)
            {
                //There was an error parsing the value. So we return false.
                return false;
            }

            // Reached only for a recognised pair. A zero-length payload for a string register also
            // ends here, with an empty string stored.
            return true;
        }

        /// <summary>
        /// Writes formatted values into the caller's dictionary by key, replacing any entries
        /// already there, so the same dictionary can be refilled on each call. displayMode decides
        /// which of the two groups is written.
        /// </summary>
        public void AddResultDataToDictionary(ref Dictionary<string, ValidatableValue> result, CANBat_Settings settings, ReadMode displayMode)
        {
            bool boolShowBattId = displayMode.BatteryIdentification();
            bool boolShowAll = displayMode.All();

            // The identity group runs when identification or all is requested.
            if (boolShowBattId || boolShowAll) //show all
            {
                // These strings are non-null because the constructor seeds them with an empty
                // string and ParseString always returns a string.
                result[Resource.ManufacturerName] = new ValidatableValue(ManufacturerName.ToString());
                result[Resource.DeviceName] = new ValidatableValue(DeviceName.ToString());
                result[Resource.SerialNum] = new ValidatableValue(SerialNumber.ToString());
                result[Resource.DeviceChemistry] = new ValidatableValue(DeviceChemistry.ToString());
                // Fixed at two decimals, so 50 Ah becomes 50.00, using the current culture's
                // decimal separator.
                result[Resource.DesignedCapacityAh] = new ValidatableValue(DesignCapacity.ToString("0.00"));
                result[Resource.CycleCount] = new ValidatableValue(CycleCount.ToString());
                // F3 always shows three decimals, so 48 becomes 48.000.
                result[Resource.DesignedVoltage] = new ValidatableValue(DesignVoltage.ToString("F3"));
            }

            // The measurement group runs whenever identification is not requested, and also when
            // all is requested. With all, both groups run and this one overwrites CycleCount,
            // DesignedCapacityAh and DesignedVoltage, so a design capacity of 50 ends up as 50
            // rather than 50.00.
            if (!boolShowBattId || boolShowAll) //show all
            {
                // Values without a format string use the default double text, so their number of
                // decimals is not fixed the way the F3 fields are.
                result[Resource.Temperature] = new ValidatableValue(PackTemperature.ToString());
                result[Resource.Voltage] = new ValidatableValue(PackVoltage.ToString("F3"));
                result[Resource.Current] = new ValidatableValue(PackCurrent.ToString());
                result[Resource.AverageCurrent] = new ValidatableValue(AverageCurrent.ToString());
                result[Resource.RelativeStateOfCharge] = new ValidatableValue(RelativeChargeState.ToString());
                result[Resource.RemainingCapacityAh] = new ValidatableValue(RemainingCapacity.ToString());
                result[Resource.FullChargedCapacityAh] = new ValidatableValue(FullChargeCapacity.ToString());
                result[Resource.CycleCount] = new ValidatableValue(CycleCount.ToString());
                result[Resource.DesignedCapacityAh] = new ValidatableValue(DesignCapacity.ToString());
                result[Resource.DesignedVoltage] = new ValidatableValue(DesignVoltage.ToString("F3"));
                // Cell voltages use F3, so 3.65 V shows as 3.650.
                result[Resource.Cell1Voltage] = new ValidatableValue(Cell1Voltage.ToString("F3"));
                result[Resource.Cell2Voltage] = new ValidatableValue(Cell2Voltage.ToString("F3"));
                result[Resource.Cell3Voltage] = new ValidatableValue(Cell3Voltage.ToString("F3"));
                result[Resource.Cell4Voltage] = new ValidatableValue(Cell4Voltage.ToString("F3"));
                result[Resource.Cell5Voltage] = new ValidatableValue(Cell5Voltage.ToString("F3"));
                result[Resource.Cell6Voltage] = new ValidatableValue(Cell6Voltage.ToString("F3"));
                result[Resource.Cell7Voltage] = new ValidatableValue(Cell7Voltage.ToString("F3"));
                result[Resource.Cell8Voltage] = new ValidatableValue(Cell8Voltage.ToString("F3"));
                result[Resource.Cell9Voltage] = new ValidatableValue(Cell9Voltage.ToString("F3"));
                result[Resource.Cell10Voltage] = new ValidatableValue(Cell10Voltage.ToString("F3"));
                result[Resource.Temperature1] = new ValidatableValue(Temperature1.ToString());
                result[Resource.Temperature2] = new ValidatableValue(Temperature2.ToString());
                result[Resource.Temperature3] = new ValidatableValue(Temperature3.ToString());
                result[Resource.Temperature4] = new ValidatableValue(Temperature4.ToString());
                result[Resource.BoardTemperature] = new ValidatableValue(BoardTemperature.ToString());
                // Status registers are shown as hex followed by the names of their set bits from
                // the matching table.
                result[Resource.SafetyStatus] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(SafetyStatus, _regListSafetyStatus));
                result[Resource.PermanentDisableStatus] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(PermanentDisableStatus, _regListPermanentDisableStatus));
                result[Resource.ChargeStatus] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(ChargeStatus, _regListChargeStatus));
                result[Resource.Status] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(SystemStatus, _regListSystemStatus));
                result[Resource.FETStatus] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(FETStatus, _regListFetStatus));
                result[Resource.LifetimeMinPackVoltage] = new ValidatableValue(LifetimeMinPackVoltage.ToString("F3"));
                result[Resource.LifetimeMaxPackVoltage] = new ValidatableValue(LifetimeMaxPackVoltage.ToString("F3"));
                result[Resource.LifetimeMaxDischargeCurrent] = new ValidatableValue(LifetimeMaxDischargeCurrent.ToString());
                result[Resource.LifetimeMaxPower] = new ValidatableValue(LifetimeMaxPower.ToString());
                result[Resource.LifetimeMaxChargeCurrent] = new ValidatableValue(LifetimeMaxChargeCurrent.ToString());
                result[Resource.LifetimeMinTemperature] = new ValidatableValue(LifetimeMinTemperature.ToString());
                result[Resource.LifetimeMaxTemperature] = new ValidatableValue(LifetimeMaxTemperature.ToString());
                result[Resource.LifetimeMinCellVoltage] = new ValidatableValue(LifetimeMinCellVoltage.ToString("F3"));
                result[Resource.LifetimeMaxCellVoltage] = new ValidatableValue(LifetimeMaxCellVoltage.ToString("F3"));
                result[Resource.LifetimeDeliveredAh] = new ValidatableValue(LifetimeDeliveredAh.ToString());
                result[Resource.LastDischargeAverage] = new ValidatableValue(LastDischargeAverage.ToString());
                // Algorithm enable uses the same hex-and-bits decoding as the status registers.
                result[Resource.AlgorithmEnable] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(AlgorithmEnable, _regListAlgorithmEnable));
            }

        }

        /// <summary>
        /// Starts with the value in uppercase hex without padding, then appends the text of each
        /// table entry whose bit is set, in table order. Set bits with no entry add nothing beyond
        /// the hex.
        /// </summary>
        private string GetHexValueAndbitsfromRegisterArray(ushort regValue, RegisterValueToText[] regArray)
        {
            string ResultText = "0x" + regValue.ToString("X"); //hex dis

            foreach (RegisterValueToText val in regArray)
            {
                // For example, FETStatus 0x0005 matches the DFET and PFET entries, giving 0x5
                // (DFET on) (PFET on); a value of 0 gives just 0x0.
                if ((regValue & val.BitValue) > 0)
                {
                    ResultText += val.StrValue;
                }
            }
            return ResultText;
        }

        #region Parse actual current values
        /// <summary>
        /// Parses the current.
        /// </summary>
        /// <param name="inp">The input array of 2 bytes.</param>
        /// <returns>current in Ampere</returns>
        /// <exception cref="BelnoRo.Core.Measurements.BMSValueException"></exception>
        private double ParseCurrent(byte[] inp)
        {
            // The raw value is signed hundredths of an ampere and the sign is dropped, so raw -250
            // and raw 250 both give 2.50 A.
            double current = Math.Abs(ParseInt16(inp) / 100.0);
            // A rejected value surfaces as BMSValueException, which AddParameterValue catches and
            // turns into false.
            if (double.IsInfinity(current))
                throw new BMSValueException("the parsed current is infinite, this is impossible");
            if (double.IsNaN(current))
                throw new BMSValueException("the parsed current is NaN, this is impossible");

            return current;
        }

        /// <summary>
        /// Parses the voltage.
        /// </summary>
        /// <param name="inp">The input array of 2 values.</param>
        /// <returns>voltage in volt</returns>
        /// <exception cref="BelnoRo.Core.Measurements.BMSValueException"></exception>
        private double ParseVoltage(byte[] inp)
        {
            // Millivolts to volts: a raw 3700 gives 3.700 V. The unsigned read limits the range to
            // 0 to 65.535 V.
            double parsedVoltage = ParseUInt16(inp) / 1000.0;
            if (double.IsInfinity(parsedVoltage))
                throw new BMSValueException("the parsed voltage is infinite, this is impossible");
            if (double.IsNaN(parsedVoltage))
                throw new BMSValueException("the parsed voltage is NaN, this is impossible");

            return parsedVoltage;
        }

        /// <summary>
        /// Parses the temperature value.
        /// </summary>
        /// <param name="data">The input array of 2 values.</param>
        /// <returns>temperature in degrees celsius</returns>
        /// <exception cref="BelnoRo.Core.Measurements.BMSValueException"></exception>
        private double ParseTemperature(byte[] data)
        {
            // The raw value is tenths of a kelvin. A raw 2982 gives 298.2 K, minus 273.15, about
            // 25.05 °C; a raw 0 gives -273.15.
            double parsedTemperature = (ParseUInt16(data) / 10.0) - 273.15;
            if (double.IsInfinity(parsedTemperature))
                throw new BMSValueException("the parsed temperature is infinite, this is impossible");
            if (double.IsNaN(parsedTemperature))
                throw new BMSValueException("the parsed temperature is NaN, this is impossible");
            return parsedTemperature;
        }

        /// <summary>
        /// Parses the capacity.
        /// </summary>
        /// <param name="inp">The input array of 2 values.</param>
        /// <returns>capacity in A Hour</returns>
        /// <exception cref="BelnoRo.Core.Measurements.BMSValueException"></exception>
        private double ParseCapacity(byte[] inp)
        {
            double parsedCapacity;
            // Hundredths of an ampere hour: a raw 1234 gives 12.34 Ah, and the largest raw value
            // gives 655.35.
            parsedCapacity = (ParseUInt16(inp) / 100.0);
            if (double.IsInfinity(parsedCapacity))
                throw new BMSValueException("the parsed capacity is infinite, this is impossible");

            return parsedCapacity;
        }

        /// <summary>
        /// Parses the delivered capacity.
        /// </summary>
        /// <param name="inp">The input array of 2 values.</param>
        /// <returns>capacity in A Hour</returns>
        /// <exception cref="BelnoRo.Core.Measurements.BMSValueException"></exception>
        private double ParseDeliveredCapacity(byte[] inp)
        {
            // Scales up rather than down: each raw count is ten units, so a raw 1234 gives 12340,
            // with a top of 655350.
            var parsedCapacity = ParseUInt16(inp) * 10.0;
            if (double.IsInfinity(parsedCapacity))
                throw new BMSValueException("the parsed delivered capacity is infinite, this is impossible");
            if (double.IsNaN(parsedCapacity))
                throw new BMSValueException("the parsed delivered capacity is NaN, this is impossible");

            return parsedCapacity;
        }
        #endregion

        /// <summary>
        /// Creates the dynamic data.
        /// </summary>
        /// <returns></returns>
        internal List<IDynamicData> CreateDynamicData()
        {
            // Returns a new, empty list on every call; no decoded register is added to it.
            return new List<IDynamicData>();
        }

        /// <summary>
        /// Immutable pair of one bit mask and the text appended when that bit is set. Both fields
        /// are fixed at construction.
        /// </summary>
        private struct RegisterValueToText
        {
            private readonly ushort _bitvalue;
            private readonly string _strvalue;

            public RegisterValueToText(ushort bitvalue, string strvalue)
            {
                this._bitvalue = bitvalue;
                this._strvalue = strvalue;
            }

            public ushort BitValue
            {
                get { return _bitvalue; }
            }
            public string StrValue
            {
                get { return _strvalue; }
            }
        }

        /// <summary>
        /// FET status names only the three low bits, each in parentheses on the same line as the
        /// hex value.
        /// </summary>
        static RegisterValueToText[] _regListFetStatus = new RegisterValueToText[]
        {
                 new RegisterValueToText(0x0001, " (DFET on)"),
                 new RegisterValueToText(0x0002, " (CFET on)"),
                 new RegisterValueToText(0x0004, " (PFET on)")
        };
        /// <summary>
        /// Safety status names all 16 bits. Each text starts with a line break, so every set flag
        /// prints on its own line. For example, 0x0021 gives 0x21 followed by a Hardware Over
        /// Current Discharge line and a Cell Over Voltage line.
        /// </summary>
        static RegisterValueToText[] _regListSafetyStatus = new RegisterValueToText[]
        {
                 new RegisterValueToText(0x0001, "\r\nHardware Over Current Discharge"),
                 new RegisterValueToText(0x0002, "\r\nHardware Over Current Charge"),
                 new RegisterValueToText(0x0004, "\r\n Hardware Short Circuit"),
                 new RegisterValueToText(0x0008, "\r\nExtreme Cell Under Voltage"),
                 new RegisterValueToText(0x0010, "\r\nHost Watchdog Alert"),
                 new RegisterValueToText(0x0020, "\r\nCell Over Voltage"),
                 new RegisterValueToText(0x0040, "\r\nBoard Over Temperature"),
                 new RegisterValueToText(0x0080, "\r\nCell Under Voltage"),
                 new RegisterValueToText(0x0100, "\r\nPack Over Voltage"),
                 new RegisterValueToText(0x0200, "\r\nPack Under Voltage"),
                 new RegisterValueToText(0x0400, "\r\nOver Current Charge Tier 2"),
                 new RegisterValueToText(0x0800, "\r\nOver Current Discharge Tier 2"),
                 new RegisterValueToText(0x1000, "\r\nOver Current Charge"),
                 new RegisterValueToText(0x2000, "\r\n Over Current Discharge"),
                 new RegisterValueToText(0x4000, "\r\nOver Temperature Charge"),
                 new RegisterValueToText(0x8000, "\r\nOver Temperature Discharge")
        };

        /// <summary>
        /// Bit 0x0001 has no entry, so when it is set it shows only in the hex part. The other
        /// fifteen bits each print on their own line.
        /// </summary>
        static RegisterValueToText[] _regListPermanentDisableStatus = new RegisterValueToText[]
        {
                 new RegisterValueToText(0x0002, "\r\n Secondary Over Voltage"),
                 new RegisterValueToText(0x0004, "\r\nSecondary Over Temperature Charge"),
                 new RegisterValueToText(0x0008, "\r\nSecondary Over Temperature Discharge"),
                 new RegisterValueToText(0x0010, "\r\nCell Imbalance"),
                 new RegisterValueToText(0x0020, "\r\nCharge FET Fail"),
                 new RegisterValueToText(0x0040, "\r\nDischarge FET Fail"),
                 new RegisterValueToText(0x0080, "\r\nOpen Temperature Sensor"),
                 new RegisterValueToText(0x0100, "\r\nCurrent Modulator Fail"),
                 new RegisterValueToText(0x0200, "\r\nVirtual Local Area Network"),
                 new RegisterValueToText(0x0400, "\r\nSecondary Over Current Charge"),
                 new RegisterValueToText(0x0800, "\r\nSecondary Over Current Discharge"),
                 new RegisterValueToText(0x1000, "\r\nCell Rate of Rise"),
                 new RegisterValueToText(0x2000, "\r\nImpedance Growth Rate Ratio"),
                 new RegisterValueToText(0x4000, "\r\nImpedance Growth Rate"),
                 new RegisterValueToText(0x8000, "\r\nFuse Blow Failure")
        };

        /// <summary>
        /// Only bits 0x0040 and above are named; the six low bits appear only in the hex part.
        /// </summary>
        static RegisterValueToText[] _regListChargeStatus = new RegisterValueToText[]
        {
                 new RegisterValueToText(0x0040, "\r\nCharge Suspend Low Temperature"),
                 new RegisterValueToText(0x0080, "\r\nCharge Suspend High Temperature"),
                 new RegisterValueToText(0x0100, "\r\nCharge Inhibit Low Temperature"),
                 new RegisterValueToText(0x0200, "\r\nCharge Inhibit High Temperature"),
                 new RegisterValueToText(0x0400, "\r\nPre-Charge Voltage"),
                 new RegisterValueToText(0x0800, "\r\nPre-Charge Temperature"),
                 new RegisterValueToText(0x1000, "\r\nCharge Timeout"),
                 new RegisterValueToText(0x2000, "\r\nPre-Charge Timeout"),
                 new RegisterValueToText(0x4000, "\r\nCharge Completion"),
                 new RegisterValueToText(0x8000, "\r\nDischarge Completion")
        };

        /// <summary>
        /// Bits 0x0001 to 0x0008, 0x0400 and 0x2000 have no entry and show only in the hex part.
        /// Named flags print in parentheses on the same line.
        /// </summary>
        static RegisterValueToText[] _regListSystemStatus = new RegisterValueToText[]
        {
                 new RegisterValueToText(0x0010, " (FULLY_DISCHARGED)"),
                 new RegisterValueToText(0x0020, " (FULLY_CHARGED)"),
                 new RegisterValueToText(0x0040, " (DISCHARGING)"),
                 new RegisterValueToText(0x0080, " (INITIALIZED)"),
                 new RegisterValueToText(0x0100, " (REMAINING_TIME_ALARM)"),
                 new RegisterValueToText(0x0200, " (REMAINING_CAPACITY_ALARM)"),
                 new RegisterValueToText(0x0800, " (TERMINATE_DISCHARGE_ALARM)"),
                 new RegisterValueToText(0x1000, " (OVER_TEMP_ALARM)"),
                 new RegisterValueToText(0x4000, " (TERMINATE_CHARGE_ALARM)"),
                 new RegisterValueToText(0x8000, " (OVER_CHARGED_ALARM)")
        };

        /// <summary>
        /// Bits 0x0010 and 0x0800 have no entry; the other fourteen bits are named in parentheses
        /// on the same line.
        /// </summary>
        static RegisterValueToText[] _regListAlgorithmEnable = new RegisterValueToText[]
        {
                 new RegisterValueToText(0x0001, " (PumpAlgorithm 0)"),
                 new RegisterValueToText(0x0002, " (PumpAlgorithm 1)"),
                 new RegisterValueToText(0x0004, " (Pump Mode)"),
                 new RegisterValueToText(0x0008, " (WIRED)"),
                 new RegisterValueToText(0x0020, " (Inhibit Pump During Charge)"),
                 new RegisterValueToText(0x0040, " (Inhibit Pump During Discharge)"),
                 new RegisterValueToText(0x0080, " (Turbo 0)"),
                 new RegisterValueToText(0x0100, " (Turbo 1)"),
                 new RegisterValueToText(0x0200, " (Turbo 2)"),
                 new RegisterValueToText(0x0400, " (Turbo 3)"),
                 new RegisterValueToText(0x1000, " (Force DFET)"),
                 new RegisterValueToText(0x2000, " (Force CFET)"),
                 new RegisterValueToText(0x4000, " (Force PFET)"),
                 new RegisterValueToText(0x8000, " (Inhibit safety rules)")
        };

        /// <summary>
        /// Pairs each of the 16 bits with a bare line break and no name. Passing it to
        /// GetHexValueAndbitsfromRegisterArray would add one line break per set bit after the hex
        /// value.
        /// </summary>
        static RegisterValueToText[] _regList = new RegisterValueToText[]
        {
                 new RegisterValueToText(0x0001, "\r\n"),
                 new RegisterValueToText(0x0002, "\r\n"),
                 new RegisterValueToText(0x0004, "\r\n"),
                 new RegisterValueToText(0x0008, "\r\n"),
                 new RegisterValueToText(0x0010, "\r\n"),
                 new RegisterValueToText(0x0020, "\r\n"),
                 new RegisterValueToText(0x0040, "\r\n"),
                 new RegisterValueToText(0x0080, "\r\n"),
                 new RegisterValueToText(0x0100, "\r\n"),
                 new RegisterValueToText(0x0200, "\r\n"),
                 new RegisterValueToText(0x0400, "\r\n"),
                 new RegisterValueToText(0x0800, "\r\n"),
                 new RegisterValueToText(0x1000, "\r\n"),
                 new RegisterValueToText(0x2000, "\r\n"),
                 new RegisterValueToText(0x4000, "\r\n"),
                 new RegisterValueToText(0x8000, "\r\n")
        };

    }
}
