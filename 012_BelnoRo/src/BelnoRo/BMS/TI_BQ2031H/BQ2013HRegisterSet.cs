using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.TI_BQ2031H
{
    /// <summary>
    /// Holds the register readings of the device.
    /// </summary>
    [Serializable]
    public class BQ2013HRegisterSet
    {
        public BQ2013HRegisterSet()
        {

        }

        /// <summary>
        /// Battery identification
        /// </summary>
        public Byte BATID { get; set; }

        /// <summary>
        /// Flags 1
        /// </summary>
        public Byte FLGS1 { get; set; }
        
        /// <summary>
        /// Flags 2
        /// </summary>
        public Byte FLGS2 { get; set; }

        /// <summary>
        /// Estimated capacity
        /// </summary>
        public UInt16 NAC { get; set; }

        /// <summary>
        /// Last measured discharge
        /// </summary>
        public Byte LMD { get; set; }


        /// <summary>
        /// Reads the highest index 23, so raw needs at least 24 bytes; a shorter array yields null
        /// instead of a partial set.
        /// </summary>
        public static BQ2013HRegisterSet ParseRegisterSet(Byte[] raw)
        {
            try
            {
                // Byte positions are fixed offsets in the raw block and are not in register order.
                return new BQ2013HRegisterSet()
                {
                    FLGS1 = raw[1],       // FLGS1
                    NAC = Utils.MakeU16(raw[3], raw[23]),
                    BATID = raw[4],
                    LMD = raw[5],
                    FLGS2 = raw[6],
                };
                }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
            // Reached only when an index was out of range; callers must check for null.
            return null;
        }

        #region INTERFACE

        /// <summary>
        /// Fills the data from this set into the provided dictionary of results regarding the given settings for output filtering.
        /// </summary>
        /// <param name="result">The dictionary of results to fill in data</param>
        /// <param name="settings">The settings for output filtering</param>
        /// <param name="displayMode">The requested read mode</param>
        public void AddResultDataToDictionary(ref Dictionary<String, ValidatableValue> result, BQ2031H_Settings settings, ReadMode displayMode)
        {
            // Identification mode shows only the battery ID, whatever the settings say.
            bool identificationOnly = ReadModeExtension.BatteryIdentification(displayMode);
            // "All" overrides both the mode and the settings, so every value is written.
            bool all = ReadModeExtension.All(displayMode);

            // The battery ID is the one value also shown when its setting is off, as long as
            // identification mode is active.
            if (identificationOnly || settings.PrintBatteryID || all)
                result[Resource.BatID] = new ValidatableValue(BATID.ToString());

            // Keys are localized captions, so the dictionary keys change with the UI culture;
            // existing entries under the same key are overwritten.
            if ((!identificationOnly && settings.PrintFlagsRegister1) || all)
                result[Resource.Flgs1] = new ValidatableValue(Utils.Format("0x{0:X2}", FLGS1));

            if ((!identificationOnly && settings.PrintFlagsRegister2) || all)
                result[Resource.Flgs2] = new ValidatableValue(Utils.Format("0x{0:X2}", FLGS2));

            // NAC is scaled by 3400 and shown with two decimals, e.g. a raw 6800 gives "2.00".
            if ((!identificationOnly && settings.PrintNAC) || all)
                result[Resource.NAC] = new ValidatableValue(Utils.Format("{0:0.00}", NAC / 3400d));

            if ((!identificationOnly && settings.PrintLMD) || all)
                result[Resource.LMD] = new ValidatableValue(LMD.ToString());
        }
        #endregion
    }
}
