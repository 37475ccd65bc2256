/*
 * Keeps one reading cycle of a CAN-bus battery and turns raw frames into typed values.
 * DecodeParameterValue decodes the broadcast status frames and records each frame ID it sees in
 * RecievedCanMessages, and IsReadCompleate checks that list. Static data such as serial number,
 * dates, versions, article numbers, capacity and cycle count comes from a request queue.
 * SetupReadParameters fills ParametersToRead, GetNextProppertyToRead and NeedToReadParameters
 * drain it, and DecodeProppertyValue stores each reply. AddResultDataToDictionary then formats the
 * collected values as strings for the caller's result dictionary.
 */
namespace BelnoRo.BMS.CANBus_Bat
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using BelnoRo.Core;
    using BelnoRo.Core.Data.Dynamics;
    using BelnoRo.Core.Devices.Channels.BMS;
    using BelnoRo.Core.Logging;
    using BelnoRo.Core.Measurements;
    using BelnoRo.Core.Plugins;

    /// <summary>
    /// The two lists are private and the properties are plain settable values, so each instance
    /// holds exactly one cycle; a new cycle starts with a new instance.
    /// </summary>
    [Serializable]
    public class CanBat_RegSet
    {
        /// <summary>
        /// Default for SerialNumber, set both by the parameterless constructor and by Init.
        /// </summary>
        private readonly static string Empty = "";
        private IBMSChannel _channel;

        /// <summary>
        /// Leaves most properties at their defaults, so ManufactureDate is DateTime.MinValue and
        /// numbers are zero until frames arrive. No channel is set, so debug output is dropped.
        /// </summary>
        public CanBat_RegSet()
        {
            BatteryMode = 0;
            SerialNumber = Empty;

            RecievedCanMessages = new List<uint>(); 
            ParametersToRead = new List<ushort>();
        }

        /// <summary>
        /// Chains to the parameterless constructor, then Init replaces its lists with fresh empty
        /// ones and stores the channel, the debug flag and the chip.
        /// </summary>
        public CanBat_RegSet(CANBus_Battery.EBMSChip chip, IBMSChannel channel, bool debugLogging)
            : this()
        {
            Init(channel, debugLogging, chip);
        }

        /// <summary>
        /// A null regset gives the same result as the three-argument constructor. HWVersion and
        /// SWVersion are not carried over, so they stay null until parameters 4 and 5 are read
        /// again.
        /// </summary>
        public CanBat_RegSet(CANBus_Battery.EBMSChip currentBMSChip, IBMSChannel channel, bool debugLogging, CanBat_RegSet regset)
            : this()
        {
            Init(channel, debugLogging, currentBMSChip);

            // copy some elements from last reading cycle (this was a "dirty" preventing emulator from measuring serial products twice and more)
            if (regset != null)
            {
                this.ManufactureDate = regset.ManufactureDate;
                this.ManufacturerName = regset.ManufacturerName;
                this.DeviceName = regset.DeviceName;
                this.SerialNumber = regset.SerialNumber;
                this.CycleCount = regset.CycleCount;
                this.DesignCapacity = regset.DesignCapacity;
                this.ArticleNumberBattery = regset.ArticleNumberBattery;
                this.ArticleNumberBMS = regset.ArticleNumberBMS;
            }
        }

        /// <summary>
        /// Shared by both chip-aware constructors. It resets SerialNumber and both lists, so
        /// anything queued or received before the call is discarded.
        /// </summary>
        private void Init(IBMSChannel channel, bool debugLogging, CANBus_Battery.EBMSChip chip)
        {
            this._channel = channel;
            this.DebugEnabled = debugLogging;
            this.SerialNumber = Empty;
            this.CurrentBMSChip = chip;
            this.RecievedCanMessages = new List<uint>();
            this.ParametersToRead = new List<ushort>();
        }

        internal bool DebugEnabled { get; set; }

        public UInt16 BatteryMode { get; set; }

        public DateTime ManufactureDate { get; set; }

        public String ManufacturerName { get; set; }

        public String DeviceName { get; set; }

        public String SerialNumber { get; set; }

        public String HWVersion { get; set; }

        public String SWVersion { get; set; }

        public Double PackTemperature { get; set; }

        public Double PackVoltage { get; set; }

        public Double PackCurrent { get; set; }

        public Double AverageCurrent { get; set; }

        /// <summary>
        /// Parses SerialNumber as a decimal number and returns 0 when that fails.
        /// DecodeProppertyValue writes the serial number in hex, so "1234" gives 1234, while
        /// "1A2B", or any value above 65535, gives 0.
        /// </summary>
        public ushort uSerialNumber
        {
            get
            {
                ushort result;

                if (ushort.TryParse(this.SerialNumber, out result))
                {
                    return result;
                }

                return 0;
            }
        }

        public int RelativeChargeState { get; set; }

        public int StateOfHealth { get; set; }

        public double RemainingCapacity { get; set; }

        public double FullChargeCapacity { get; set; }

        public ushort CycleCount { get; set; }

        public double DesignCapacity { get; set; }
        
        public UInt64 ArticleNumberBattery { get; set; }
        public UInt64 ArticleNumberBMS { get; set; }

        /// <summary>
        /// Gets the temperature 1.
        /// </summary>
        /// <value>The temperature 1.</value>
        public double Temperature1 { get; set; }

        /// <summary>
        /// Gets the temperature 2.
        /// </summary>
        /// <value>The temperature 2.</value>
        public double Temperature2 { get; set; }

        /// <summary>
        /// Gets the temperature maximum.
        /// </summary>
        /// <value>The temperature maximum.</value>
        public double TemperatureMax { get; set; }

        /// <summary>
        /// Gets the temperature minimum.
        /// </summary>
        /// <value>The temperature minimum.</value>
        public double TemperatureMin { get; set; }

        /// <summary>
        /// Gets the minimum voltage.
        /// </summary>
        /// <value>The minimum voltage.</value>
        public double MinVoltage { get; set; }

        /// <summary>
        /// Gets the maximum voltage.
        /// </summary>
        /// <value>The maximum voltage.</value>
        public double MaxVoltage { get; set; }

        /// <summary>
        /// Gets the maximum charge current.
        /// </summary>
        /// <value>The maximum charge current.</value>
        public double MaximumChargeCurrent { get; set; }

        /// <summary>
        /// Gets the maximum discharge current.
        /// </summary>
        /// <value>The maximum discharge current.</value>
        public double MaximumDischargeCurrent { get; set; }

        /// <summary>
        /// Gets the status register1.
        /// </summary>
        /// <value>The status register1.</value>
        public ushort BMS_StatusRegister1 { get; set; }

        /// <summary>
        /// Gets the status register2.
        /// </summary>
        /// <value>The status register2.</value>
        public ushort BMS_StatusRegister2 { get; set; }

        /// <summary>
        /// Gets the system status register.
        /// </summary>
        /// <value>The system status register.</value>
        public ushort BMS_SystemStatusRegister { get; set; }

        /// <summary>
        /// Gets the alarm register1.
        /// </summary>
        /// <value>The alarm register1.</value>
        public uint AlarmRegister1 { get; set; }

        /// <summary>
        /// Gets the alarm register2.
        /// </summary>
        /// <value>The alarm register2.</value>
        public byte AlarmRegister2 { get; set; }

        /// <summary>
        /// Gets the cell monitor alarm register.
        /// </summary>
        /// <value>The cell monitor alarm register.</value>
        public byte CellMonitorAlarmRegister { get; set; }

        /// <summary>
        /// Gets the fuel gauge alarm register.
        /// </summary>
        /// <value>The fuel gauge alarm register.</value>
        public ushort FuelGaugeAlarmRegister { get; set; }
        
        public bool IsmACapacity { get { return true; } }

        /// <summary>
        /// Holds every distinct non-zero CAN ID passed to DecodeParameterValue, including IDs the
        /// switch does not handle. IsReadCompleate looks for entries in this list.
        /// </summary>
        private List<uint> RecievedCanMessages = new List<uint>();
        /// <summary>
        /// Queue of parameter IDs still to request. Entries are taken from the front by
        /// GetNextProppertyToRead.
        /// </summary>
        private List<ushort> ParametersToRead = new List<ushort>();

        /// <summary>
        /// True only after all seven broadcast IDs (0x404–0x408, 0x415, 0x419) have been seen at
        /// least once. The queued parameter replies do not affect it, so the caller has to check
        /// NeedToReadParameters separately.
        /// </summary>
        public bool IsReadCompleate 
        { 
            get 
            {
                return RecievedCanMessages.Contains(CanMessages.ID_BMS_DateTime)
                    && RecievedCanMessages.Contains(CanMessages.ID_BMS_BatteryStatus01)
                    && RecievedCanMessages.Contains(CanMessages.ID_BMS_BatteryStatus02)
                    && RecievedCanMessages.Contains(CanMessages.ID_BMS_BatteryStatus03)
                    && RecievedCanMessages.Contains(CanMessages.ID_BMS_BatteryStatus04)
                    && RecievedCanMessages.Contains(CanMessages.ID_BMS_BatteryStatus05)
                    && RecievedCanMessages.Contains(CanMessages.ID_BMS_Temperatures);
            } 
        }
        /// <summary>
        /// The initializer applies before the constructors run; Init overwrites it with the chip it
        /// is given.
        /// </summary>
        internal CANBus_Battery.EBMSChip CurrentBMSChip { get; set; } = CANBus_Battery.EBMSChip.TWS_10SxP;

        #region Reading TWS BMS

        /// <summary>
        /// Appends IDs 2–9, 11 and 12 only when the chip is TWS_10SxP; any other chip leaves the
        /// queue empty. The call appends rather than replaces, so calling it twice queues every ID
        /// twice.
        /// </summary>
        public void SetupReadParameters()
        {
            if (this.CurrentBMSChip == CANBus_Battery.EBMSChip.TWS_10SxP)
            {
                this.ParametersToRead.AddRange(new List<ushort>
                {
                    2,3,4,5,6,7,8,9,11,12,               
                });
            }
        }

        private ushort ParseUInt16(byte[] data)
        {
            return Utils.MakeU16(data[0], data[1]);
        }

        private short ParseInt16(byte[] data)
        {
            return Utils.MakeS16(data[0], data[1]);
        }

        private string ParseString(byte[] data)
        {
            // Encoding.Default depends on the platform, and trailing NUL, CR and form-feed
            // characters are cut off.
            return System.Text.Encoding.Default.GetString(data).TrimEnd('\0', '\r', '\f');
        }

        /// <summary>
        /// Writes only when DebugEnabled is set and a channel exists; with a null channel the ?.
        /// operator skips the call.
        /// </summary>
        private void DebugLogging(string format, params object[] args)
        {
            if (DebugEnabled)
            { 
                this._channel?.LogDebug(Source.BMSCommunication, format, args);
            }
        }

        /// <summary>
        /// Logs the raw bytes, builds a CanReceivedMessage from them, records the ID, then decodes
        /// the payload by ID. It returns false for an unhandled ID or a BMSValueException, and true
        /// otherwise.
        /// </summary>
        public Boolean DecodeParameterValue(Byte[] inp)
        {
            foreach (var b in inp)
            {
                DebugLogging(" 0x{0:X2},", b);
            }
            DebugLogging("\r\n");

            var DecodeMessage = new CanReceivedMessage(inp);

            // The ID is recorded before decoding. A frame that later fails still counts toward
            // IsReadCompleate, and ID 0 is never recorded.
            if (!RecievedCanMessages.Contains(DecodeMessage.CanMessageID) && DecodeMessage.CanMessageID > 0)
            {
                RecievedCanMessages.Add(DecodeMessage.CanMessageID);
            }
            
            try
            {
                switch (DecodeMessage.CanMessageID)
                {
                    case CanMessages.ID_BMS_BatteryStatus01:
                        // Current is a signed 16-bit value in thousandths, and its sign is
                        // dropped. For example, bytes 0x18, 0xFC give 0xFC18 = -1000, which
                        // becomes -1.0 and then 1.0.
                        PackCurrent = Math.Abs(this.ReadInt16Scale1000FromMessage(DecodeMessage, 0));
                        PackVoltage = this.ReadUInt16Scale1000FromMessage(DecodeMessage, 2);
                        // Bytes 4 and 5 are stored unscaled as whole numbers.
                        RelativeChargeState = DecodeMessage.MessageData[4];
                        StateOfHealth = DecodeMessage.MessageData[5];
                        break;
                    case CanMessages.ID_BMS_BatteryStatus02:
                        // All four values are unsigned 16-bit little-endian numbers divided by
                        // 1000. For example, bytes 0x10, 0x27 give 10000, which becomes 10.0.
                        RemainingCapacity = this.ReadUInt16Scale1000FromMessage(DecodeMessage, 0);
                        FullChargeCapacity = this.ReadUInt16Scale1000FromMessage(DecodeMessage, 2);
                        MaxVoltage = this.ReadUInt16Scale1000FromMessage(DecodeMessage, 4);
                        MinVoltage = this.ReadUInt16Scale1000FromMessage(DecodeMessage, 6);
                        break;
                    case CanMessages.ID_BMS_BatteryStatus03:
                        AverageCurrent = Math.Abs(this.ReadInt16Scale1000FromMessage(DecodeMessage, 0));
                        // Unlike PackCurrent and AverageCurrent, these two keep their sign.
                        MaximumChargeCurrent = this.ReadInt16Scale1000FromMessage(DecodeMessage, 2);
                        MaximumDischargeCurrent = this.ReadInt16Scale1000FromMessage(DecodeMessage, 4);
                        break;
                    case CanMessages.ID_BMS_BatteryStatus04:
                        BMS_StatusRegister1 = this.ReadUInt16FromMessage(DecodeMessage, 0);
                        BMS_StatusRegister2 = this.ReadUInt16FromMessage(DecodeMessage, 2);
                        BMS_SystemStatusRegister = this.ReadUInt16FromMessage(DecodeMessage, 4);
                        break;
                    case CanMessages.ID_BMS_BatteryStatus05:
                        // BitConverter reads in the machine's byte order. The other fields in this
                        // method are built little-endian by explicit shifts.
                        AlarmRegister1 = BitConverter.ToUInt32(DecodeMessage.MessageData, 0);
                        AlarmRegister2 = DecodeMessage.MessageData[4];
                        CellMonitorAlarmRegister = DecodeMessage.MessageData[5];
                        FuelGaugeAlarmRegister = BitConverter.ToUInt16(DecodeMessage.MessageData, 6); 
                        break;
                    case CanMessages.ID_BMS_Temperatures:
                        // Each byte is read as a signed whole degree, so 0xF6 becomes -10.
                        Temperature1 = (sbyte)DecodeMessage.MessageData[0];
                        Temperature2 = (sbyte)DecodeMessage.MessageData[1];
                        TemperatureMax = (sbyte)DecodeMessage.MessageData[2];
                        TemperatureMin = (sbyte)DecodeMessage.MessageData[3];
                        PackTemperature = (sbyte)DecodeMessage.MessageData[4];

                        break;
                    // This frame has no payload to decode, but it must still arrive before
                    // IsReadCompleate can return true.
                    case CanMessages.ID_BMS_DateTime:
                        break;
                    // The ID was already recorded above, even though false is returned.
                    default:                        
                        return false;
                }
            }
            catch (BMSValueException)
            {
                // Values decoded before the exception in the same case stay assigned.
                return false;
            }
                        
            return true;
        }

        /// <summary>
        /// Little-endian: the byte at startidx is the low byte. For example, 0x34, 0x12 gives
        /// 0x1234.
        /// </summary>
        private ushort ReadUInt16FromMessage(CanReceivedMessage DecodeMessage, short startidx)
        {
            return (ushort)((DecodeMessage.MessageData[startidx]) | ((DecodeMessage.MessageData[startidx + 1]) << 8));
        }

        private Double ReadUInt16Scale1000FromMessage(CanReceivedMessage DecodeMessage, short startidx)
        {
            return (double)this.ReadUInt16FromMessage(DecodeMessage, startidx) / (double)1000;
        }

        /// <summary>
        /// Same byte order as ReadUInt16FromMessage, but the cast to short makes values of 0x8000
        /// and above negative.
        /// </summary>
        private Int16 ReadInt16FromMessage(CanReceivedMessage DecodeMessage, short startidx)
        {
            return (short)((DecodeMessage.MessageData[startidx]) | ((DecodeMessage.MessageData[startidx + 1]) << 8));
        }

        private Double ReadInt16Scale1000FromMessage(CanReceivedMessage DecodeMessage, short startidx)
        {
            return (double)this.ReadInt16FromMessage(DecodeMessage, startidx) / (double)1000;
        }
        #endregion

        /// <summary>
        /// Adds the result data to dictionary.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="settings"></param>
        /// <param name="displayMode">The display mode.</param>
        public void AddResultDataToDictionary(ref Dictionary<string, ValidatableValue> result, CANBat_Settings settings, ReadMode displayMode)
        {
            // Three cases follow from these two flags. Identification only writes the first block,
            // all writes both, and any other mode writes only the second block.
            var onlyid = displayMode.BatteryIdentification();
            var all = displayMode.All();

            if (onlyid || all)
            {   // for identification and all add all parameters needed for identification
                result[Resource.SerialNum] = new ValidatableValue(this.SerialNumber);
                result[Resource.HWVersion] = new ValidatableValue(this.HWVersion);
                result[Resource.SWVersion] = new ValidatableValue(this.SWVersion);
                // In the "all" mode, this key and CycleCount are written again by the second
                // block. The later, unformatted DesignCapacity string is what remains.
                result[Resource.DesignedCapacityAh] = new ValidatableValue(this.DesignCapacity.ToString("0.00"));
                result[Resource.CycleCount] = new ValidatableValue(this.CycleCount.ToString());
                // The "D" long date pattern follows the current culture. If parameter 3 never
                // arrived, the value is DateTime.MinValue.
                result[Resource.ManufacturerDate] = new ValidatableValue(this.ManufactureDate.ToString("D"));
                // Printed as hex, so halves 0x1 (upper) and 0x2 (lower) show as "100000002".
                result[Resource.ArticleNumberBattery] = new ValidatableValue(this.ArticleNumberBattery.ToString("X"));
            }

            if (!onlyid || all)
            {   // for all or check only battery add all static values
                result[Resource.Temperature] = new ValidatableValue(this.PackTemperature.ToString());
                result[Resource.Voltage] = new ValidatableValue(this.PackVoltage.ToString("F3"));
                result[Resource.Current] = new ValidatableValue(this.PackCurrent.ToString());
                result[Resource.AverageCurrent] = new ValidatableValue(this.AverageCurrent.ToString());
                result[Resource.RelativeStateOfCharge] = new ValidatableValue(this.RelativeChargeState.ToString());
                result[Resource.RemainingCapacityAh] = new ValidatableValue(this.RemainingCapacity.ToString());
                result[Resource.FullChargedCapacityAh] = new ValidatableValue(this.FullChargeCapacity.ToString());
                result[Resource.CycleCount] = new ValidatableValue(this.CycleCount.ToString());
                result[Resource.DesignedCapacityAh] = new ValidatableValue(this.DesignCapacity.ToString());
                result[Resource.MinVoltage] = new ValidatableValue(this.MinVoltage.ToString("F3"));
                result[Resource.MaxVoltage] = new ValidatableValue(this.MaxVoltage.ToString("F3"));
                result[Resource.Temperature1] = new ValidatableValue(this.Temperature1.ToString());
                result[Resource.Temperature2] = new ValidatableValue(this.Temperature2.ToString());

                // Byte-sized registers are widened to UInt16 and use the 16-bit table. Only
                // AlarmRegister1 uses the 32-bit overload.
                result[Resource.StatusRegister1] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(BMS_StatusRegister1, regList_unknown));
                result[Resource.StatusRegister2] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(BMS_StatusRegister2, regList_unknown));
                result[Resource.SystemStatusRegister] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(BMS_SystemStatusRegister, regList_unknown));
                result[Resource.AlarmRegister1] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(AlarmRegister1, regList_unknown32));
                result[Resource.AlarmRegister2] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(AlarmRegister2, regList_unknown));
                result[Resource.CellMonitorAlarmRegister] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(CellMonitorAlarmRegister, regList_unknown));
                result[Resource.FuelGaugeAlarmRegister] = new ValidatableValue(GetHexValueAndbitsfromRegisterArray(FuelGaugeAlarmRegister, regList_unknown));
            }
        }   

        /// <summary>
        /// Starts with the hex value and appends the text of every entry whose mask overlaps the
        /// value. For example, 0x0005 with regList_unknown gives "0x5 bit 0 \r\n bit 2 \r\n", and 0
        /// gives "0x0".
        /// </summary>
        private String GetHexValueAndbitsfromRegisterArray(UInt16 RegValue, RegisterValueToText[] RegArray)
        {
            string result = "0x" + RegValue.ToString("X");

            foreach (RegisterValueToText rvt in RegArray)
            {
                if ((RegValue & rvt.BitValue) > 0)
                {
                    result += rvt.StrValue;
                }
            }

            return result;
        }

        /// <summary>
        /// Same as the 16-bit overload, for 32-bit registers and 32-bit masks.
        /// </summary>
        private String GetHexValueAndbitsfromRegisterArray(UInt32 RegValue, RegisterValue32ToText[] RegArray)
        {
            string result = "0x" + RegValue.ToString("X");

            foreach (RegisterValue32ToText rvt in RegArray)
            {
                if ((RegValue & rvt.BitValue) > 0)
                {
                    result += rvt.StrValue;
                }
            }

            return result;
        }


        /// <summary>
        /// Takes the front entry of the queue. If the queue is empty, FirstOrDefault yields 0,
        /// Remove does nothing, and lastItem is true. With a queue of [2, 3], the first call
        /// returns 2 with lastItem false, and the second returns 3 with lastItem true.
        /// </summary>
        public void GetNextProppertyToRead(out UInt16 PropId, out bool lastItem)
        {
            PropId = this.ParametersToRead.FirstOrDefault();
            // Remove deletes the first matching entry, which is the one just read, so duplicates
            // come out one at a time.
            this.ParametersToRead.Remove(PropId);
            lastItem = this.ParametersToRead.Count == 0;
        }

        public Boolean NeedToReadParameters()
        {
            return ParametersToRead.Count > 0;
        }

        /// <summary>
        /// Handles only frames with ID 0x425; any other ID is ignored without an error. Unknown
        /// property IDs are also ignored. Nothing here updates RecievedCanMessages.
        /// </summary>
        internal void DecodeProppertyValue(Byte[] data)
        {
            var DecodeMessage = new CanReceivedMessage(data);

            if (DecodeMessage.CanMessageID == CanMessages.ID_BMS_ParamResponse)
            {
                // The property ID sits in bytes 2–3, low byte first, the same place where
                // CreateBMSRequestParameterMessage writes it.
                UInt16 propertyID = (UInt16)(DecodeMessage.MessageData[2] + ((DecodeMessage.MessageData[3] << 8)));
                // Bytes 4–7 form a little-endian 32-bit value. Some cases use this value and
                // others decode the raw bytes as BCD instead.
                UInt32 propertyValue = (UInt32)(DecodeMessage.MessageData[4] | (DecodeMessage.MessageData[5] << 8) | (DecodeMessage.MessageData[6] << 16) | (DecodeMessage.MessageData[7] << 24));
                switch (propertyID)
                {
                    case 2: //      0x02 0x0002 0x0000 0x0000 0x0000 Read the “Serial number” field in UMF 
                        // Stored as uppercase hex without leading zeros, so 0x00001A2B becomes
                        // "1A2B".
                        SerialNumber = propertyValue.ToString("X");
                        break;
                    case 3: //      0x02 0x0003 0x0000 0x0000 0x0000 Read the “Manufacture date” field in UMF
                        // BCD bytes hold day, month and year. For example, 0x15, 0x07, 0x23 give
                        // 15 July 2023. An invalid month or day makes the DateTime constructor
                        // throw ArgumentOutOfRangeException.
                        ManufactureDate = new DateTime(2000 + GetIntergerFromBCDByte(DecodeMessage.MessageData[6]), GetIntergerFromBCDByte(DecodeMessage.MessageData[5]), GetIntergerFromBCDByte(DecodeMessage.MessageData[4]));
                        break;
                    case 4: //      0x02 0x0004 0x0000 0x0000 0x0000 Read the “Hardware ID” field in UMF
                        HWVersion = string.Format("{0}.{1}.{2}.{3}",
                            GetIntergerFromBCDByte(DecodeMessage.MessageData[7]),
                            GetIntergerFromBCDByte(DecodeMessage.MessageData[6]),
                            GetIntergerFromBCDByte(DecodeMessage.MessageData[5]),
                            GetIntergerFromBCDByte(DecodeMessage.MessageData[4]));
                        break;
                    case 5: //      0x02 0x0005 0x0000 0x0000 0x0000 Read the “Firmware ID” field in UMF
                        SWVersion = string.Format("{0}.{1}.{2}.{3}",
                            GetIntergerFromBCDByte(DecodeMessage.MessageData[7]),
                            GetIntergerFromBCDByte(DecodeMessage.MessageData[6]),
                            GetIntergerFromBCDByte(DecodeMessage.MessageData[5]),
                            GetIntergerFromBCDByte(DecodeMessage.MessageData[4]));
                        break;
                    case 6: //      0x02 0x0006 0x0000 0x0000 0x0000 Read the “Article number BMS” => first part of the article code
                        // Each half is masked before it is OR-ed in, so parameters 6 and 7 can
                        // arrive in either order and a repeated reply replaces its half. The eight
                        // BCD digits are read as a decimal number, for example 0x12 0x34 0x56 0x78
                        // gives 12345678, and that number goes into the upper 32 bits.
                        ArticleNumberBMS = ArticleNumberBMS & 0x00000000FFFFFFFF; // get rid off upper four bytes
                        ArticleNumberBMS = ArticleNumberBMS | ((UInt64)GetIntergerFromBCDByte(new byte[] { DecodeMessage.MessageData[4], DecodeMessage.MessageData[5], DecodeMessage.MessageData[6], DecodeMessage.MessageData[7] }) << 32);
                        break;
                    case 7: //      0x02 0x0007 0x0000 0x0000 0x0000 Read the “Article number BMS” => second part of the article code
                        // Fills the lower 32 bits the same way and keeps the upper half written by
                        // parameter 6.
                        ArticleNumberBMS = ArticleNumberBMS & 0xFFFFFFFF00000000; // get rid off lower four bytes
                        ArticleNumberBMS = ArticleNumberBMS | ((UInt64)GetIntergerFromBCDByte(new byte[] { DecodeMessage.MessageData[4], DecodeMessage.MessageData[5], DecodeMessage.MessageData[6], DecodeMessage.MessageData[7] }));
                        break;
                    case 8:
                        // Like parameters 6 and 7, but it uses the raw 32-bit propertyValue
                        // without BCD conversion.
                        this.ArticleNumberBattery = this.ArticleNumberBattery & 0x00000000FFFFFFFF; // get rid off upper four bytes
                        this.ArticleNumberBattery = this.ArticleNumberBattery | ((UInt64)propertyValue << 32);
                        break;
                    case 9:
                        this.ArticleNumberBattery = this.ArticleNumberBattery & 0xFFFFFFFF00000000; // get rid off lower four bytes
                        this.ArticleNumberBattery = this.ArticleNumberBattery | ((UInt64)propertyValue);
                        break;
                    case 11://      0x0B Reading Design capacity value of the battery
                        // Only bytes 4–5 are used. For example, 0xB8, 0x0B is 3000, which gives a
                        // DesignCapacity of 3.0.
                        UInt16 value1 = (UInt16)(DecodeMessage.MessageData[4] | (DecodeMessage.MessageData[5] << 8));
                        DesignCapacity = (double)value1 / 1000.0;
                        break;
                    case 12://      0x0C Reading battery cycle count
                        UInt16 value2 = (UInt16)(DecodeMessage.MessageData[4] | (DecodeMessage.MessageData[5] << 8));
                        CycleCount = value2;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one packed BCD byte as two decimal digits. For example, 0x25 gives 2 × 10 + 5 =
        /// 25.
        /// </summary>
        private Int32 GetIntergerFromBCDByte(byte bcd)
        {
            return (int)(0 + 10 * (bcd >> 4) + (bcd & 0x0f));
        }

        /// <summary>
        /// Each byte shifts the result two decimal digits left, so the first byte holds the highest
        /// digits. For example, {0x12, 0x34} gives 12 × 100 + 34 = 1234. Four bytes give at most
        /// 99999999, which still fits in an Int32.
        /// </summary>
        private Int32 GetIntergerFromBCDByte(byte[] bcds)
        {
          int res = 0;
          foreach(var code in bcds)
            {
                res *= 100;
                res += 10 * (code >> 4);
                res += code & 0x0f;
            }

            return res;
        }

        /// <summary>
        /// Returns a new, empty list on each call.
        /// </summary>
        internal List<IDynamicData> CreateDynamicData()
        {
            return new List<IDynamicData>();
        }

        /// <summary>
        /// Pairs a bit mask with the text that is appended when that bit is set. It is immutable
        /// once built.
        /// </summary>
        private struct RegisterValueToText
        {
            private readonly UInt16 bitvalue;
            private readonly string strvalue;

            public RegisterValueToText(UInt16 bitvalue, string strvalue)
            {
                this.bitvalue = bitvalue;
                this.strvalue = strvalue;
            }

            public UInt16 BitValue
            {
                get { return this.bitvalue; }
            }

            public string StrValue
            {
                get { return this.strvalue; }
            }
        }

        private struct RegisterValue32ToText
        {
            private readonly UInt32 bitvalue;
            private readonly string strvalue;

            public RegisterValue32ToText(UInt32 bitvalue, string strvalue)
            {
                this.bitvalue = bitvalue;
                this.strvalue = strvalue;
            }

            public UInt32 BitValue
            {
                get { return this.bitvalue; }
            }

            public string StrValue
            {
                get { return this.strvalue; }
            }
        }

        /// <summary>
        /// These entries have the same shape as regList_unknown, with one suffix per set bit of a
        /// 16-bit register.
        /// </summary>
        private static RegisterValueToText[] regList_FETStatus = new RegisterValueToText[] {
            new RegisterValueToText( 0x0001, " (DFET on)"),
            new RegisterValueToText( 0x0002, " (CFET on)"),
            new RegisterValueToText( 0x0004, " (PFET on)")
        };

        private static RegisterValueToText[] regList_SafetyStatus = new RegisterValueToText[] {
            new RegisterValueToText( 0x0001, "\r\nHardware Over Current Discharge"),
            new RegisterValueToText( 0x0002, "\r\nHardware Over Current Charge"),
            new RegisterValueToText( 0x0004, "\r\n Hardware Short Circuit"),
            new RegisterValueToText( 0x0008, "\r\nExtreme Cell Under Voltage"),
            new RegisterValueToText( 0x0010, "\r\nHost Watchdog Alert"),
            new RegisterValueToText( 0x0020, "\r\nCell Over Voltage"),
            new RegisterValueToText( 0x0040, "\r\nBoard Over Temperature"),
            new RegisterValueToText( 0x0080, "\r\nCell Under Voltage"),
            new RegisterValueToText( 0x0100, "\r\nPack Over Voltage"),
            new RegisterValueToText( 0x0200, "\r\nPack Under Voltage"),
            new RegisterValueToText( 0x0400, "\r\nOver Current Charge Tier 2"),
            new RegisterValueToText( 0x0800, "\r\nOver Current Discharge Tier 2"),
            new RegisterValueToText( 0x1000, "\r\nOver Current Charge"),
            new RegisterValueToText( 0x2000, "\r\n Over Current Discharge"),
            new RegisterValueToText( 0x4000, "\r\nOver Temperature Charge"),
            new RegisterValueToText( 0x8000, "\r\nOver Temperature Discharge"),
        };

        /// <summary>
        /// One entry per bit. This is the table that AddResultDataToDictionary passes for every
        /// 16-bit and byte register.
        /// </summary>
        private static RegisterValueToText[] regList_unknown = new RegisterValueToText[] {
            new RegisterValueToText( 0x0001, " bit 0 \r\n"),
            new RegisterValueToText( 0x0002, " bit 1 \r\n"),
            new RegisterValueToText( 0x0004, " bit 2 \r\n"),
            new RegisterValueToText( 0x0008, " bit 3 \r\n"),
            new RegisterValueToText( 0x0010, " bit 4 \r\n"),
            new RegisterValueToText( 0x0020, " bit 5 \r\n"),
            new RegisterValueToText( 0x0040, " bit 6 \r\n"),
            new RegisterValueToText( 0x0080, " bit 7 \r\n"),
            new RegisterValueToText( 0x0100, " bit 8 \r\n"),
            new RegisterValueToText( 0x0200, " bit 9 \r\n"),
            new RegisterValueToText( 0x0400, " bit 10 \r\n"),
            new RegisterValueToText( 0x0800, " bit 11 \r\n"),
            new RegisterValueToText( 0x1000, " bit 12 \r\n"),
            new RegisterValueToText( 0x2000, " bit 13 \r\n"),
            new RegisterValueToText( 0x4000, " bit 14 \r\n"),
            new RegisterValueToText( 0x8000, " bit 15 \r\n"),
        };

        /// <summary>
        /// The 32-bit version, with one entry for each of the bits 0–31, used for AlarmRegister1.
        /// </summary>
        private static RegisterValue32ToText[] regList_unknown32 = new RegisterValue32ToText[] {
            new RegisterValue32ToText( 0x000001, " bit 0 \r\n"),
            new RegisterValue32ToText( 0x000002, " bit 1 \r\n"),
            new RegisterValue32ToText( 0x000004, " bit 2 \r\n"),
            new RegisterValue32ToText( 0x000008, " bit 3 \r\n"),
            new RegisterValue32ToText( 0x000010, " bit 4 \r\n"),
            new RegisterValue32ToText( 0x000020, " bit 5 \r\n"),
            new RegisterValue32ToText( 0x000040, " bit 6 \r\n"),
            new RegisterValue32ToText( 0x000080, " bit 7 \r\n"),
            new RegisterValue32ToText( 0x000100, " bit 8 \r\n"),
            new RegisterValue32ToText( 0x000200, " bit 9 \r\n"),
            new RegisterValue32ToText( 0x000400, " bit 10 \r\n"),
            new RegisterValue32ToText( 0x000800, " bit 11 \r\n"),
            new RegisterValue32ToText( 0x001000, " bit 12 \r\n"),
            new RegisterValue32ToText( 0x002000, " bit 13 \r\n"),
            new RegisterValue32ToText( 0x004000, " bit 14 \r\n"),
            new RegisterValue32ToText( 0x008000, " bit 15 \r\n"),
            new RegisterValue32ToText( 0x010000, " bit 16 \r\n"),
            new RegisterValue32ToText( 0x020000, " bit 17 \r\n"),
            new RegisterValue32ToText( 0x040000, " bit 18 \r\n"),
            new RegisterValue32ToText( 0x080000, " bit 19 \r\n"),
            new RegisterValue32ToText( 0x100000, " bit 20 \r\n"),
            new RegisterValue32ToText( 0x200000, " bit 21 \r\n"),
            new RegisterValue32ToText( 0x400000, " bit 22 \r\n"),
            new RegisterValue32ToText( 0x800000, " bit 23 \r\n"),
            new RegisterValue32ToText( 0x1000000, " bit 24 \r\n"),
            new RegisterValue32ToText( 0x2000000, " bit 25 \r\n"),
            new RegisterValue32ToText( 0x4000000, " bit 26 \r\n"),
            new RegisterValue32ToText( 0x8000000, " bit 27 \r\n"),
            new RegisterValue32ToText( 0x10000000, " bit 28 \r\n"),
            new RegisterValue32ToText( 0x20000000, " bit 29 \r\n"),
            new RegisterValue32ToText( 0x40000000, " bit 30 \r\n"),
            new RegisterValue32ToText( 0x80000000, " bit 31 \r\n"),
        };

        private static RegisterValueToText[] regList_ = new RegisterValueToText[] {
            new RegisterValueToText( 0x0001, "\r\n"),
            new RegisterValueToText( 0x0002, "\r\n"),
            new RegisterValueToText( 0x0004, "\r\n"),
            new RegisterValueToText( 0x0008, "\r\n"),
            new RegisterValueToText( 0x0010, "\r\n"),
            new RegisterValueToText( 0x0020, "\r\n"),
            new RegisterValueToText( 0x0040, "\r\n"),
            new RegisterValueToText( 0x0080, "\r\n"),
            new RegisterValueToText( 0x0100, "\r\n"),
            new RegisterValueToText( 0x0200, "\r\n"),
            new RegisterValueToText( 0x0400, "\r\n"),
            new RegisterValueToText( 0x0800, "\r\n"),
            new RegisterValueToText( 0x1000, "\r\n"),
            new RegisterValueToText( 0x2000, "\r\n"),
            new RegisterValueToText( 0x4000, "\r\n"),
            new RegisterValueToText( 0x8000, "\r\n"),
        };
    }
}
