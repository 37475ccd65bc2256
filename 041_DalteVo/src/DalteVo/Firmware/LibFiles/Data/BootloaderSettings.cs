namespace DalteVo.Firmware.LibFiles.Data
{
	/// <summary>
	/// Settings of a bootloader build that name its production output file.
	/// </summary>
	public class BootloaderSettings
	{
		/// <summary>
		/// The production year and week as written in file names, e.g. "2418".
		/// </summary>
		public string ProductionDate { get; set; }
	}
}
