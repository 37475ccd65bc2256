/*
 * Builds outgoing frames that carry a CRC-8 check byte and verifies that byte on received
 * responses. Two callbacks turn a decoded register set into identification or tracking data and
 * pass it to a plugin delegate. Checking can be turned off through the shared static flag.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.BMS.CANBus_Bat
{
    class CRCBufferCalculator
    {
        public static bool SupportsPEC = true;

        public static byte[] CreateSendBufferWithCRC(byte SlaveAddr, bool Write, byte cmd, byte[] data)
        {
            List<byte> lData = new List<byte>();
            // The address moves up one bit and the low bit marks a read, so address 0x0B gives
            // 0x16 for a write and 0x17 for a read.
            byte addrbyte = (byte)(SlaveAddr << 1);
            if (!Write)
                addrbyte |= 1;
            lData.Add(addrbyte);
            lData.Add(cmd);
            lData.Add((byte)data.Length);
            lData.AddRange(data);
            var CRC = CANBus_Battery.CRC8.CalculateStd(lData.ToArray());
            lData.Add(CRC);
            // The CRC covers address, command, length and data, but only length, data and CRC are
            // returned. With two data bytes, six bytes become four.
            lData.RemoveAt(0); //removing the slave address before sending
            lData.RemoveAt(0); //removing the command as well

            return lData.ToArray();
        }

        public static bool ValidateChecksum(Core.Devices.Channels.BMS.IBMSResponse response)
        {
            bool success = true;
            // Responses are accepted unchecked when checking is off or the response already
            // failed.
            if (!SupportsPEC || !response.Success)
                return true;

            SupportsPEC = true;

            int index = 0;
            // This picks where the CRC byte sits in BusData. For three or fewer data bytes it is
            // the last bus byte. Otherwise, with Data[0] = 5, it is at index 9.
            if (response.Data.Length <= 3)
            {
                index = response.BusData.Length - 1;
            }
            else
            {
                index = 4 + response.Data[0];
            }

            // An index past the end rejects the response instead of throwing.
            if (index >= response.BusData.Length)
                return false;
            // The CRC starts from 0x00 and covers every bus byte before the index.
            byte expectedCRC = CANBus_Battery.CRC8.Calculate(0x00, response.BusData.Take(index).ToArray());
            if (expectedCRC != response.BusData[index])
            {
                return false;
            }

            return success;
        }
    }

    abstract class ReadModeCallback
    {
        /// <summary>
        /// The assembly GUID is passed as the first argument of each callback.
        /// </summary>
        public string SettingsGUID { get { return Core.Utils.GetAssemblyGuid(); } }

        public abstract void DoCallback(Core.Devices.Channels.BMS.IBMSResponse resp, CanBat_RegSet regset);
    }

    class ReadBmsBatIdCallback : ReadModeCallback
    {
        public Core.Plugins.BMSPlugin.SaveBMSIdentificationData _callback = null;

        public override void DoCallback(Core.Devices.Channels.BMS.IBMSResponse resp, CanBat_RegSet regset)
        {
            // A missing register set still reaches the delegate, with null data.
            if (regset == null)
            {
                _callback(SettingsGUID, resp, null);
                return;
            }

            var bmsData = new Core.Plugins.BMSIdentificationData(
                regset.ManufacturerName,
                regset.DeviceName,
                regset.uSerialNumber,
                regset.ManufactureDate,
                "",
                0d,
                regset.DesignCapacity,
                regset.IsmACapacity,
                regset.CycleCount,
                0,
                0
                );

            _callback(SettingsGUID, resp, bmsData);
        }

        public override string ToString()
        {
            return "Battery Identification";
        }
    }

    class ReadBmsTrackingCallback : ReadModeCallback
    {
        public Core.Plugins.BMSPlugin.SaveBMSTrackingData _callback = null;

        public override void DoCallback(Core.Devices.Channels.BMS.IBMSResponse resp, CanBat_RegSet regset)
        {
            if (regset == null)
            {
                _callback(SettingsGUID, resp, null);
                return;
            }

            // Dynamic register data is combined with the pack voltage, current, temperature and
            // remaining capacity.
            var bmsData = new Core.Plugins.BMSTrackingData(regset.CreateDynamicData())
            {
                Voltage = regset.PackVoltage,
                Current = regset.PackCurrent,
                Temperature = regset.PackTemperature,
                RemainingCapacity = regset.RemainingCapacity,
            };
            _callback(this.SettingsGUID, resp, bmsData);
        }

        public override string ToString()
        {
            return "Tracking";
        }
    }
}
