using System;
using System.Linq;
using BelnoRo.BMS.Galmetra.ISO_TP;

namespace BelnoRo.BMS.Galmetra.Battery
{
    /// <summary>
    /// Callers are expected to loop on GetNextReadAction until it returns false, then check
    /// HasAllDataBeenRead; Reset starts the sequence over for another battery.
    /// </summary>
    internal interface IBatteryRead
    {
        /// <summary>
        /// Gets a value indicating if the battery has been completely read
        /// </summary>
        /// <returns>A boolean indicating if all the data from the battery has been read</returns>
        bool HasAllDataBeenRead();
        /// <summary>
        /// Gets the next data to send for the battery
        /// </summary>
        /// <param name="readType">The read type</param>
        /// <param name="ObjectID">The ObjectID (1 or 2 Bytes according to read length configured)</param>
        /// <param name="ReadLength">The read length</param>
        /// <returns>Is there a next thing to read from the battery</returns>
        bool GetNextReadAction(out CanTp_MessageType readType, out ushort ObjectID, out byte ReadLength);
        /// <summary>
        /// Resets the tool
        /// </summary>
        /// <returns>Was the reset performed correctly</returns>
        bool Reset();
    }

#if false // a second copy of BatteryReadInfo with three of its five fields; Battery/BatteryImplementations.cs holds the one built
    /// <summary>
    /// Serves as a utility struct to get next read action
    /// </summary>
    internal struct BatteryReadInfo
    {
        /// <summary>
        /// The read message type
        /// </summary>
        public CanTp_MessageType readType;
        /// <summary>
        /// The read OBJECT ID (1 or 2 byte according to read length
        /// </summary>
        public UInt16 ObjectID;
        /// <summary>
        /// The read length to read from the battery (in bytes)
        /// </summary>
        public byte ReadLength;
    }
#endif
}
