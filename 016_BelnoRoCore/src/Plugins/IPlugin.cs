using BelnoRo.Core.Logging;

namespace BelnoRo.Core.Plugins
{
	/// <summary>
	/// Base contract for all plugins. Settings are stored as XML under SettingsGUID.
	/// </summary>
	public interface IPlugin
	{
		string Name { get; }

		string SettingsGUID { get; }

		/// <summary>
		/// Plugin descritpion for display.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Author(s) of the plugin for display.
		/// </summary>
		string Author { get; }

		string Version { get; }

		bool DebugLogging { get; set; }

		string GetSettingsXML();

		/// <summary>
		/// Returns false when the XML could not be applied.
		/// </summary>
		bool ParseSettingsXML(string settings);
	}
}
