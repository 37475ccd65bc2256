/*
 * Decodes one raw register dump into fixed-offset fields, derives scaled physical values from
 * them, and hands these on either as formatted strings in a result dictionary or as dynamic data
 * items created through the owning device. ParseRegisterSet needs a buffer of at least 44 bytes,
 * since the highest offset read is 43. A shorter buffer is logged as a warning and yields null.
 * The scaled properties are recomputed from the raw fields on every read.
 */
using System;
using System.Collections.Generic;
using BelnoRo.Core;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.TI_BQ27000 {
     [Serializable]
     public class BQ27000RegisterSet {
          private readonly BQ27000 _bms;

          /// <summary>
          /// This constructor leaves _bms null, so CreateDynamicData needs an instance built with
          /// the device.
          /// </summary>
          public BQ27000RegisterSet() {
          }
          public BQ27000RegisterSet(BQ27000 bms) {
               _bms = bms;
          }
          public  Flags FLAGS { get; set; }
          public ushort VOLTAGE { get; set; }
          public byte RSOC { get; set; }
          public ushort NAC { get; set; }
          public ushort AI { get; set; }
          public ushort CYCT { get; set; }
          public ushort TEMP { get; set; }

          /// <summary>
          /// Raw value in hundredths: 1250 gives 12.50.
          /// </summary>
          public double  PackVoltage => VOLTAGE / 100.0;
          /// <summary>
          /// Divides by 1000, then scales by 3.57/2.5: a raw 1000 gives 1.428.
          /// </summary>
          public double PackCurrent => AI / 1000.0 * 3.57 / 2.5;
          /// <summary>
          /// Quarter steps offset by 273: a raw 1200 gives 300 - 273 = 27.
          /// </summary>
          public double PackTemperature => TEMP * 0.25 - 273;
          /// <summary>
          /// Same scaling as PackCurrent: a raw 2500 gives 3.57.
          /// </summary>
          public double RemainingCapacity => NAC / 1000.0 * 3.57 / 2.5;

          public static BQ27000RegisterSet ParseRegisterSet(BQ27000 bms, byte[] raw) {
               try {
                    // Each 16-bit field joins two adjacent bytes, with the odd offset passed first
                    // to MakeU16; FLAGS and RSOC are single bytes at offsets 10 and 11.
                    return new BQ27000RegisterSet(bms) {
                         VOLTAGE = Utils.MakeU16(raw[9], raw[8]),
                         FLAGS = (Flags) raw[10],
                         RSOC = raw[11],
                         NAC = Utils.MakeU16(raw[13], raw[12]),
                         AI = Utils.MakeU16(raw[21], raw[20]),
                         CYCT = Utils.MakeU16(raw[43], raw[42]),
                         TEMP = Utils.MakeU16(raw[7], raw[6])
                    };
               } catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentOutOfRangeException) {
                    // After logging, the method falls through to return null, which the callbacks
                    // pass on as a null payload.
                    bms.BatterySlot.LogWarning(Source.BMSCommunication, $"TI_BQ2700 readout failed: {e.Message}");
               }

               return null;
          }

          /// <summary>
          /// A field is written when the mode is not battery identification and its print setting
          /// is on, or whenever the mode is All; the indexer overwrites existing keys.
          /// </summary>
          public void AddResultDataToDictionary(ref Dictionary<string, ValidatableValue> result, BQ27000_Settings settings, ReadMode displayMode) {
               bool isBatteryIdentification = displayMode.BatteryIdentification();
               bool all = displayMode.All();
               if ((!isBatteryIdentification && settings.PrintFlagsRegister1) || all) {
                    result[Resource.FLAGS] = new ValidatableValue(FLAGS.ToString());
               }
               if ((!isBatteryIdentification && settings.PrintVoltage) || all) {
                    result[Resource.VOLT] = new ValidatableValue(Utils.Format("{0:0.00}", PackVoltage));
               }
               if ((!isBatteryIdentification && settings.PrintRSOC) || all) {
                    // RSOC is widened to double so it gets two decimals, e.g. 85 becomes "85.00".
                    result[Resource.RSOC] = new ValidatableValue(Utils.Format("{0:0.00}", (double) RSOC));
               }
               if ((!isBatteryIdentification && settings.PrintNAC) || all) {
                    result[Resource.NAC] = new ValidatableValue(Utils.Format("{0:0.00}", RemainingCapacity));
               }
               if ((!isBatteryIdentification && settings.PrintAI) || all) {
                    result[Resource.AI] = new ValidatableValue(Utils.Format("{0:0.00}", PackCurrent));
               }
               if ((!isBatteryIdentification && settings.PrintCYCT) || all) {
                    // The cycle count is the only field written as a plain integer.
                    result[Resource.CYCT] = new ValidatableValue(Utils.Format("{0}", CYCT));
               }
               if ((!isBatteryIdentification && settings.PrintTEMP) || all) {
                    result[Resource.TEMP] = new ValidatableValue(Utils.Format("{0:0.00}", PackTemperature));
               }
          }

          /// <summary>
          /// Yields four items in a fixed order; flags, RSOC and cycle count are not included.
          /// </summary>
          internal List<IDynamicData> CreateDynamicData() {
               return new List<IDynamicData> {
                    _bms.Create(DynamicIdentifier.Voltage, PackVoltage),
                    _bms.Create(DynamicIdentifier.Current, PackCurrent),
                    _bms.Create(DynamicIdentifier.Temperature, PackTemperature),
                    _bms.Create(DynamicIdentifier.Remaining, RemainingCapacity)
               };
          }

     }
}
