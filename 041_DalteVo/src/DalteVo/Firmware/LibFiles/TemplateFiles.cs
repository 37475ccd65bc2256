using System.Resources;

namespace DalteVo.Firmware.LibFiles
{
	/// <summary>
	/// The C source templates that KeysGenerator fills with key bytes (TemplateFiles.resx).
	/// </summary>
	internal static class TemplateFiles
	{
		private static readonly ResourceManager ResourceManager = new ResourceManager(typeof(TemplateFiles));

		internal static string encryption_key_h => ResourceManager.GetString(nameof(encryption_key_h));

		internal static string encryption_key_c => ResourceManager.GetString(nameof(encryption_key_c));
	}
}
