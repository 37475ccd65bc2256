/*
 * Two read plans list which battery objects to fetch and in what order, as multi-frame reads of
 * length 8. A caller calls GetNextReadAction repeatedly, and each call hands out the next entry
 * and advances the shared iReadIdx cursor. Once the cursor passes the last entry,
 * HasAllDataBeenRead turns true, and Reset starts the plan over. The two classes share the same
 * logic and differ only in entry order and object ID values.
 */
using BelnoRo.BMS.Galmetra.ISO_TP;
using System.Linq;

namespace BelnoRo.BMS.Galmetra.Battery
{
    /// <summary>
    /// Describes one read step. The read tables here and CanTp.StartReadObject fill only readType,
    /// ObjectID and ReadLength.
    /// </summary>
    struct BatteryReadInfo
    {
        public CanTp_MessageType readType;
        public ushort ObjectID;
        public byte[] ReceivedData;
        public bool HasFinishedReceiving;
        public byte ReadLength;
    }
    
    /// <summary>
    /// Configure the reading order from the battery to build the batt state
    /// </summary>
    class Galmetra_A1C_906_006_BatteryRead : BelnoRo.BMS.Galmetra.Battery.IBatteryRead
    {
        /// <summary>
        /// The field initializer may use the constants declared further down because they are
        /// compile-time constants. Entry order is the order in which reads are handed out.
        /// </summary>
        BatteryReadInfo[] ReadArray = new BatteryReadInfo[]
        {
            new BatteryReadInfo { readType = CanTp_MessageType.MultiFrame, ObjectID = ObjectID_batterySnr, ReadLength = 8 },
            new BatteryReadInfo { readType = CanTp_MessageType.MultiFrame, ObjectID = ObjectID_FFC, ReadLength = 8 },
            new BatteryReadInfo { readType = CanTp_MessageType.MultiFrame, ObjectID = ObjectID_FwInfo, ReadLength = 8 },
            new BatteryReadInfo { readType = CanTp_MessageType.MultiFrame, ObjectID = ObjectID_SOH_Cycle, ReadLength = 8 },
        };

        /// <summary>
        /// Cursor into ReadArray: the index of the next entry to hand out, running from 0 to
        /// ReadArray.Length.
        /// </summary>
        int iReadIdx;

        internal Galmetra_A1C_906_006_BatteryRead()
        {
            iReadIdx = 0;
        }

        internal const ushort ObjectID_batterySnr = 0x0101;
        internal const ushort ObjectID_FFC = 0x0B;
        internal const ushort ObjectID_FwInfo = 0x11;
        internal const ushort ObjectID_SOH_Cycle = 0x0C;

        /// <summary>
        /// Returns false once the plan is exhausted; otherwise it copies the current entry and
        /// advances. Example: after four successful calls iReadIdx is 4, so the fifth call returns
        /// false.
        /// </summary>
        public bool GetNextReadAction(out CanTp_MessageType readType, out ushort ObjectID, out byte ReadLength)
        {
            // Out parameters must be set on every path, so a finished plan yields MultiFrame, 0
            // and 0 alongside the false result.
            readType = CanTp_MessageType.MultiFrame;
            ObjectID = 0;
            ReadLength = 0;

            if (HasAllDataBeenRead())
                return false;

            readType = ReadArray[iReadIdx].readType;
            ObjectID = ReadArray[iReadIdx].ObjectID;
            ReadLength = ReadArray[iReadIdx].ReadLength;
            iReadIdx++;
            return true;
        }

        public bool HasAllDataBeenRead()
        {
            // Uses >= rather than ==, so the check holds even if the index somehow runs past the
            // end.
            return iReadIdx >= ReadArray.Length;
        }

        /// <summary>
        /// Rewinds the cursor so the whole plan is read again from the first entry; it returns true
        /// unconditionally.
        /// </summary>
        public bool Reset()
        {
            iReadIdx = 0;
            return true;
        }
    }

    /// <summary>
    /// Configure the reading order from the battery to build the batt state
    /// </summary>
    class Galmetra_BxC_906_061_BatteryRead : BelnoRo.BMS.Galmetra.Battery.IBatteryRead
    {
        /// <summary>
        /// Same entry layout as the other plan, but the serial number is read last and the ID
        /// values differ.
        /// </summary>
        BatteryReadInfo[] ReadArray = new BatteryReadInfo[]
        {
            new BatteryReadInfo { readType = CanTp_MessageType.MultiFrame, ObjectID = ObjectID_FFC, ReadLength = 8 },
            new BatteryReadInfo { readType = CanTp_MessageType.MultiFrame, ObjectID = ObjectID_FwInfo, ReadLength = 8 },
            new BatteryReadInfo { readType = CanTp_MessageType.MultiFrame, ObjectID = ObjectID_SOH_Cycle, ReadLength = 8 },
            new BatteryReadInfo { readType = CanTp_MessageType.MultiFrame, ObjectID = ObjectID_batterySnr, ReadLength = 8 },
        };

        int iReadIdx;

        internal Galmetra_BxC_906_061_BatteryRead()
        {
            iReadIdx = 0;
        }
        internal const ushort ObjectID_batterySnr = 0x12;
        internal const ushort ObjectID_FFC = 0x0C;
        internal const ushort ObjectID_FwInfo = 0x0F;
        internal const ushort ObjectID_SOH_Cycle = 0x0D;

        public bool GetNextReadAction(out CanTp_MessageType readType, out ushort ObjectID, out byte ReadLength)
        {
            readType = CanTp_MessageType.MultiFrame;
            ObjectID = 0;
            ReadLength = 0;

            if (HasAllDataBeenRead())
                return false;

            readType = ReadArray[iReadIdx].readType;
            ObjectID = ReadArray[iReadIdx].ObjectID;
            ReadLength = ReadArray[iReadIdx].ReadLength;
            iReadIdx++;
            return true;
        }

        public bool HasAllDataBeenRead()
        {
            return iReadIdx >= ReadArray.Length;
        }

        public bool Reset()
        {
            iReadIdx = 0;
            return true;
        }
    }
}
