/*
 * Holds one slot-information object behind a read/write property with no logic of its own, so a
 * get returns the same BatterySlotInfo instance that was last assigned.
 */
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;

namespace BelnoRo.Logic.OldV1
{
    public class BatterySlot
    {
        #region DataMembers

        private BatterySlotInfo _batterySlotInfo;

        #endregion DataMembers

        #region Properities

        public BatterySlotInfo BatterySlotInfo
        {
            get
            {
                return _batterySlotInfo;
            }

            set
            {
                _batterySlotInfo = value;
            }
        }

        #endregion Properities
    }
}
