/*
 * Groups a battery slot with the menu button and list item that show it, so UI code can reach a
 * slot's views through one object.
 */
using BelnoRo.Logic;
using BelnoRo.UI.Devices;

namespace BelnoRo.UI.Measurements
{
	internal class BatterySlotGui
	{
		public BatterySlotGui(IBatterySlot slot, DeviceMenuButton button, MeasurementSlotListItem listViewItem)
		{
			BatterySlot = slot;
			// Copied once here, so later warning changes on the slot are not reflected.
			HasWarning = slot.HasWarning;

			DeviceMenuButton = button;
			ListViewItem = listViewItem;
		}

		public IBatterySlot BatterySlot { get; }

		public DeviceMenuButton DeviceMenuButton { get; }
		public MeasurementSlotListItem ListViewItem { get; }
		public AnalysisResultTabPage TabPage { get; }
		public AnalysisResultsInsideTab TabControl { get; }
		public bool HasWarning { get; }
	}
}
