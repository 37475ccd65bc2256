/*
 * Memory region kinds, each shifted left four bits, so Application is 0x10.
 */
namespace DalteVo.Firmware.LibFiles.Data.LayoutDescription.Definitions
{
	public enum RegionTypes
	{
		Bootloader = 0 << 4,
		Application = 1 << 4,
		RAM = 2 << 4,
		Storage = 3 << 4,
		ExternalMemory = 4 << 4,

		CustomSections = 0xF << 4
	}
}
