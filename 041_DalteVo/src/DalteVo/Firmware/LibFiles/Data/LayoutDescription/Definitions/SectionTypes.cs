/*
 * Kinds of section found in an image layout; HardwareInformation is 1, and later members count up
 * by one.
 */
namespace DalteVo.Firmware.LibFiles.Data.LayoutDescription.Definitions
{
	public enum SectionTypes
	{
		None = 0,
		HardwareInformation = 1,
		Authentication,
		Secret,
		HmacSignature,
		DsaSignature,
		InstallationIv,
		CryptoConfiguration,
		ApplicationInformation,
		PatchConfig,
		Eeprom,
		FixedConfig
	}
}
