/*
 * Defines the register layout of an I2C-attached CAN interface and the callbacks that hand decoded
 * battery registers to the host. The two channel configurations choose the I2C address used for
 * commands and for identification reads. The byte constants are offsets into the command register
 * space. Each ReadModeCallback subclass turns a CanBat_RegSet into one result shape and passes it
 * to a caller-supplied delegate, tagged with the assembly GUID.
 */
using BelnoRo.BMS.CAN_Bat;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.BMS.CAN_Bat {
    class I2C_Can_Interface
    {
        internal enum I2CCommands
        {
            CMD_none = 0,
            CMD_InitSlave,
            CMD_ReadExpr,
            CMD_ReadSegmented
        };

        internal enum CanInterfaceStatus
        {
            CanStatus_None = 0,
            CanStatus_Busy,
            CanStatus_LssInit_ok,
            CanStatus_LssInit_fail,
            CanStatus_CRC_ERROR
        }

        /// <summary>
        /// These are static shared instances, so setting Address or Mode on one of them affects
        /// every later user of that configuration.
        /// </summary>
        internal static readonly BelnoRo.Core.Devices.Channels.BMS.BMSChannelConfiguration CommandChannelConfiguration = new Core.Devices.Channels.BMS.BMSChannelConfiguration()
        {
            Address = 0x53,
            Mode = Core.Devices.BMSModeRegister.I2CUseStopStart,
        };
        internal static readonly BelnoRo.Core.Devices.Channels.BMS.BMSChannelConfiguration IdChannelConfiguration = new Core.Devices.Channels.BMS.BMSChannelConfiguration()
        {
            Address = 0x50,
            Mode = Core.Devices.BMSModeRegister.I2CUseStopStart,
        };

        /// <summary>
        /// The offsets are packed back to back: each one equals the previous offset plus the size
        /// in its trailing comment. For example, SPEED at 8 spans 4 bytes, so DATA starts at 12.
        /// </summary>
        public const byte I2C_ADDR_CMD = 0;                    // 1 bytes
        public const byte I2C_ADDR_STATUS = 1;                 // 1 byte
        public const byte I2C_ADDR_CAN_ADDR = 2;               // 2 bytes
        public const byte I2C_ADDR_CAN_REGIDX = 4;             // 2 bytes
        public const byte I2C_ADDR_CAN_SUBIDX = 6;             // 1 bytes
        public const byte I2C_ADDR_CAN_DATALEN = 7;            // 1 bytes
        public const byte I2C_ADDR_CAN_SPEED = 8;              // 4 bytes
        public const byte I2C_ADDR_CAN_DATA = 12;              // .. bytes

        public const byte I2C_IDADDR_START = 0;                 //  1 byte
    }

    abstract class ReadModeCallback
    {
        public string SettingsGUID
        {
            // Reads the assembly GUID on every access, so every subclass in this assembly passes
            // the same identifier as the first argument to its delegate.
            get { return Core.Utils.GetAssemblyGuid(); }
        }
        public abstract void DoCallback(Core.Devices.Channels.BMS.IBMSResponse resp, CanBat_RegSet regset);
    }

    class ReadBmsBatIdCallback : ReadModeCallback
    {
        public BelnoRo.Core.Plugins.BMSPlugin.SaveBMSIdentificationData Callback;

        public override void DoCallback(Core.Devices.Channels.BMS.IBMSResponse resp, CanBat_RegSet regset)
        {
            // A null register set still invokes the delegate, with null data, so the response is
            // delivered even when no register set is available.
            if (regset != null)
            {
                var idData = new Core.Plugins.BMSIdentificationData(
                            regset.ManufacturerName, regset.DeviceName,
                            regset.uSerialNumber,
                            regset.ManufactureDate, regset.DeviceChemistry,
                            regset.DesignVoltage, regset.DesignCapacity, regset.IsmACapacity,
                            regset.CycleCount,
                            0, 0
                            );
                Callback(SettingsGUID, resp, idData);
            }
            else
                Callback(SettingsGUID, resp, null);
        }

        public override string ToString()
        {
            return "Battery Identification";
        }
    }

    class ReadBmsTrackingCallback : ReadModeCallback
    {
        public BelnoRo.Core.Plugins.BMSPlugin.SaveBMSTrackingData Callback;

        public override void DoCallback(Core.Devices.Channels.BMS.IBMSResponse resp, CanBat_RegSet regset)
        {
            if (regset != null)
            {
                // The tracking data starts from the register set's dynamic values. Voltage,
                // current, temperature, remaining capacity and the min/max cell voltage range are
                // then set on top.
                var value = new Core.Plugins.BMSTrackingData(regset.CreateDynamicData())
                {
                    Voltage = regset.PackVoltage,
                    Current = regset.PackCurrent,
                    Temperature = regset.PackTemperature,
                    RemainingCapacity = regset.RemainingCapacity,
                    CellVoltages = new Core.Plugins.MinMaxValue(regset.GetMinCellVoltage(), regset.GetMaxCellVoltage()),
                };
                Callback(SettingsGUID, resp, value);
            }
            else
                Callback(SettingsGUID, resp, null);
        }

        public override string ToString()
        {
            return "Tracking";
        }
    }

    class ReadBmsDataCallback : ReadModeCallback
    {
        public BelnoRo.Core.Plugins.BMSPlugin.SaveBMSData Callback;

        public override void DoCallback(Core.Devices.Channels.BMS.IBMSResponse resp, CanBat_RegSet regset)
        {
            // Unlike the other two callbacks, this one passes the whole register set as serialized
            // text, or null when there is none.
            Callback(SettingsGUID, resp, regset != null ? regset.Serialize() : null);
        }

        public override string ToString()
        {
            return "All Data";
        }
    }

}
