// Little Endian (LSB first, MSB last)

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelnoRo.Core.Plugins;
using static BelnoRo.Core.Utils;

namespace BelnoRo.BMS.Galmetra.RegisterSets
{
    /// <summary>
    /// A property stays null or zero when its data block is absent, because each parser fills only
    /// the keys it finds.
    /// </summary>
    [Serializable]
    public class GalmetraRegisterSet
    {
        #region Constructors

        public GalmetraRegisterSet()
        {
        }

        #endregion

        #region Properties
        public string SNR { get; set; }
        public uint FCC { get; set; }
        public string FW_Version { get; set; }
        public byte SOH { get; set; }
        public ushort CycleCount { get; set; }

        public string DeviceName => GetDeviceName();
        /// <summary>
        /// Gives 0 when SNR is null, not numeric or above 65535. For example, "1234" gives 1234,
        /// "70000" gives 0, and an ASCII serial containing letters gives 0.
        /// </summary>
        public ushort SerialNumber
        {
            get
            {
                ushort result;
                if (ushort.TryParse(this.SNR, out result))
                    return result;
                return 0;
            }
        }
            
        #endregion

        #region Methods
        // The model's parser names it here; being internal, it is not written by XmlSerializer,
        // which ReadBmsDataCallback runs on the base type.
        internal string ModelName = "";

        public virtual string GetDeviceName()
        {
            return ModelName;
        }

        /// <summary>
        /// Chooses the model parser by battery type; any other type gives null.
        /// </summary>
        public static GalmetraRegisterSet ParseRegisterSet(Galmetra bms, Galmetra.Battery Type, Dictionary<uint, byte[]> Data)
        {
            switch (Type)
            {
                case Galmetra.Battery.Galmetra_BxC_906_061:
                    return Galmetra_BxC_906_061_RegisterSet.ParseRegisterSet(bms, Data);
                case Galmetra.Battery.Galmetra_A1C_906_006:
                    return Galmetra_A1C_906_006_RegisterSet.ParseRegisterSet(bms, Data);
            }
            return null;
        }

        /// <summary>
        /// Writes entries under the localized Resource names and replaces any entry already there.
        /// An entry goes in when the mode is All, or when the mode is not battery identification
        /// and its Print switch is on. Identification mode alone adds nothing.
        /// </summary>
        public void AddResultDataToDictionary(ref Dictionary<string, Core.Plugins.ValidatableValue> result, Galmetra_Settings settings, Core.Plugins.ReadMode displayMode)
        {
            bool flag = displayMode.BatteryIdentification();
            var flag2 = displayMode.All();

            // && binds tighter than ||, so this reads (!flag && PrintSNR) || flag2. The four
            // checks below follow the same form.
            if ((!flag) && settings.PrintSNR || flag2)
                result[Resource.SNR] = new ValidatableValue(this.SNR);

            if ((!flag) && settings.PrintFCC || flag2)
                result[Resource.FCC] = new ValidatableValue(Format("{0:0.00}", this.FCC));

            if ((!flag) && settings.PrintFW_Version || flag2)
                result[Resource.FW_Version] = new ValidatableValue(this.FW_Version);

            if ((!flag) && settings.PrintSOH || flag2)
                result[Resource.SOH] = new ValidatableValue(Format("{0}", this.SOH));

            if ((!flag) && settings.PrintCYCT || flag2)
                result[Resource.CYCT] = new ValidatableValue(Format("{0}", this.CycleCount));
        }
        #endregion
    }

    [Serializable]
    public class Galmetra_BxC_906_061_RegisterSet : GalmetraRegisterSet
    {
        public override string GetDeviceName() => "BxC.906.061";

        #region Methods
        /// <summary>
        /// BitConverter reads in host byte order, which on little-endian hosts matches the
        /// LSB-first layout. A block that is present must hold every byte read: 4 for keys 0x12 and
        /// 0xc, 2 for 0x0f and 5 for 0x0d.
        /// </summary>
        public static GalmetraRegisterSet ParseRegisterSet(Galmetra bms, Dictionary<uint, byte[]> Data)
        {
            // Both parsers build the base type, which serializes, and give it the model name.
            var set = new GalmetraRegisterSet { ModelName = "BxC.906.061" };
            if (Data.ContainsKey(0x12))
            {
                var buffer = Data[0x12];
                uint serial_number = BitConverter.ToUInt32(buffer, 0);
                set.SNR = serial_number.ToString();
            }
            if (Data.ContainsKey(0xc))
            {
                var buffer = Data[0xc];
                set.FCC = BitConverter.ToUInt16(buffer, 2);
            }
            if (Data.ContainsKey(0x0f))
            {
                var buffer = Data[0x0f];
                // Byte 1 comes first, so bytes 03 01 give "1.3".
                set.FW_Version = $"{buffer[1]}.{buffer[0]}";

            }
            if (Data.ContainsKey(0x0d))
            {
                var buffer = Data[0x0d];
                set.SOH = buffer[2];
                // Bytes 3 and 4 are read LSB first, so 2C 01 gives 300.
                set.CycleCount = BitConverter.ToUInt16(buffer, 3);
            }
            return set;
        }

        #endregion
    }

    [Serializable]
    public class Galmetra_A1C_906_006_RegisterSet : GalmetraRegisterSet
    {
        public override string GetDeviceName() => "A1C.906.006";

        #region Methods
        /// <summary>
        /// The values here are bit fields that cross byte edges. Each block needs 6 bytes for 0x0b,
        /// 3 for 0x11 and 5 for 0x0c.
        /// </summary>
        public static GalmetraRegisterSet ParseRegisterSet(Galmetra bms, Dictionary<uint, byte[]> Data)
        {
            var set = new GalmetraRegisterSet { ModelName = "A1C.906.006" };
            if (Data.ContainsKey(0x0101))
            {
                var buffer = Data[0x0101];
                // Only trailing NUL bytes are cut, and bytes above 0x7F decode as '?'.
                set.SNR = Encoding.ASCII.GetString(buffer).TrimEnd('\0');
            }
            if (Data.ContainsKey(0x0b))
            {
                var buffer = Data[0x0b];
                // A 21-bit field that starts at bit 5 of byte 2. For example, bytes 20 01 00 00 at
                // offsets 2 to 5 give 1 + 8 = 9.
                uint full_charge_capacity = (uint)(buffer[2] >> 5);
                full_charge_capacity |= (uint)buffer[3] << 3;
                full_charge_capacity |= (uint)buffer[4] << 11;
                full_charge_capacity |= (uint)(buffer[5] & 3) << 19;
                set.FCC = full_charge_capacity;
            }
            if (Data.ContainsKey(0x11))
            {
                var buffer = Data[0x11];
                set.FW_Version = $"{buffer[0]}.{buffer[1]}.{buffer[2]}";
            }
            if (Data.ContainsKey(0x0c))
            {
                var buffer = Data[0x0c];
                // Seven bits: the top two bits of byte 1, then the low five bits of byte 2. For
                // example, byte 1 = 0x40 and byte 2 = 0x19 give 100 | 1 = 101.
                set.SOH = (byte)(((buffer[2] << 2) | (buffer[1] >> 6)) & 0x7f);
                // The field starts at bit 5 of byte 2, right after the SOH bits, and the ushort
                // cast keeps only the low five bits of byte 4. For example, byte 2 = 0x20 and byte
                // 3 = 0x02 give 1 + 16 = 17.
                set.CycleCount = (ushort)((buffer[2] >> 5) | (buffer[3] << 3) | (buffer[4] << 11));
            }
            return set;
        }

        #endregion
    }
}
