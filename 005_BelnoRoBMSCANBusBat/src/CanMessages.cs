/*
 * Collects the CAN identifiers and data lengths for the battery link and builds the outgoing
 * frames. IDs 0x404–0x408, 0x415 and 0x419 are the broadcast frames decoded by
 * CanBat_RegSet.DecodeParameterValue. 0x424 and 0x425 form a request/reply pair, where
 * CanBat_RegSet.DecodeProppertyValue reads the replies. Each factory returns a new CanSendMessages
 * whose payload is sized from the matching DLC constant.
 */
namespace BelnoRo.BMS.CANBus_Bat
{
    using System;

    static class CanMessages
    {
        // 0x555 HMI_BmsPowerControl: HMI to BMS power control command
        public const UInt16 ID_HMI_BmsPowerControl = 0x555;
        public const Byte DLC_HMI_BmsPowerControl = 0x01;

        // 0x554 HMI_Shutdown: HMI to BMS shutdown command
        public const UInt16 ID_HMI_Shutdown = 0x554;
        public const Byte DLC_HMI_Shutdown = 0x01;

        // 0x556 HMI_BmsWatchdog: Set to 0 to acknowledge CAN watchdog events.
        public const UInt16 ID_HMI_BmsWatchdog = 0x556;
        public const Byte DLC_HMI_BmsWatchdog = 0x01;

        // 0x404 - 0x408 BMS_BatteryStatus
        public const UInt16 ID_BMS_BatteryStatus01 = 0x404;
        public const UInt16 ID_BMS_BatteryStatus02 = 0x405;
        public const UInt16 ID_BMS_BatteryStatus03 = 0x406;
        public const UInt16 ID_BMS_BatteryStatus04 = 0x407;
        public const UInt16 ID_BMS_BatteryStatus05 = 0x408;

        // 0x415 BMS_Temperatures
        public const UInt16 ID_BMS_Temperatures = 0x415;

        // 0x419 BMS_DateTime
        public const UInt16 ID_BMS_DateTime = 0x419;

        // 1060	0x424	BMS_ReqParam
        public const UInt16 ID_BMS_ParamRequest = 0x424;
        public const Byte DLC_BMS_ParamRequest = 0x08;

        // 1061	0x425	BMS_ParamResponse
        public const UInt16 ID_BMS_ParamResponse = 0x425;


        internal static CanSendMessages CreateEnablePowerMessage(bool EnablePower)
        {
            var MsgTSK = new CanSendMessages();

            MsgTSK.CanMessageID = CanMessages.ID_HMI_BmsPowerControl;
            MsgTSK.DataLength = CanMessages.DLC_HMI_BmsPowerControl;

            MsgTSK.MessageData = new byte[MsgTSK.DataLength];
            // One byte: 1 when power is enabled, 0 when it is not.
            MsgTSK.MessageData[0] = (byte)((EnablePower) ? 1 : 0);
            return MsgTSK;
        }

        internal static CanSendMessages CreateBmsWatchDogMessage()
        {
            CanSendMessages MsgTSK = new CanSendMessages();
            MsgTSK.CanMessageID = CanMessages.ID_HMI_BmsWatchdog;
            MsgTSK.DataLength = CanMessages.DLC_HMI_BmsWatchdog;
            // The single payload byte is 0, the value the constant's comment gives for
            // acknowledging watchdog events.
            MsgTSK.MessageData = new byte[MsgTSK.DataLength]; MsgTSK.MessageData[0] = 0x00;
            return MsgTSK;
        }

        /// <summary>
        /// Creates the CAN-Bus BMS parameter request message.
        /// </summary>
        /// <param name="MessageParam">The parameter whose value shall be requested.</param>
        /// <returns></returns>
        internal static CanSendMessages CreateBMSRequestParameterMessage(UInt16 MessageParam)
        {
            var MsgTSK = new CanSendMessages();

            MsgTSK.CanMessageID = CanMessages.ID_BMS_ParamRequest;
            MsgTSK.DataLength = CanMessages.DLC_BMS_ParamRequest;

            MsgTSK.MessageData = new byte[MsgTSK.DataLength];
            // Byte 1 stays 0. Bytes 2–3 carry the parameter ID low byte first, matching where the
            // reply decoder reads it.
            MsgTSK.MessageData[0] = 0x01;
            MsgTSK.MessageData[2] = (byte)(MessageParam & 0xFF);
            MsgTSK.MessageData[3] = (byte)((MessageParam >> 8) & 0xFF);
            // Bytes 4–7 repeat the ID as a 32-bit value. Because MessageParam is 16 bits, bytes 6
            // and 7 are always 0. For example, parameter 0x0B gives 01 00 0B 00 0B 00 00 00.
            MsgTSK.MessageData[4] = (byte)(MessageParam & 0xFF);
            MsgTSK.MessageData[5] = (byte)((MessageParam >> 8) & 0xFF);
            MsgTSK.MessageData[6] = (byte)((MessageParam >> 16) & 0xFF);
            MsgTSK.MessageData[7] = (byte)((MessageParam >> 24) & 0xFF);

            return MsgTSK;
        }
    }
}
