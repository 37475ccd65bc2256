using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;

namespace BelnoRo.Core.Plugins
{
	/// <summary>
	/// Do something with data.<para/>
	/// Create graph make documents put into string form etc.
	/// </summary>
	public interface IOutputPlugin : IPlugin
	{
		/// <summary>
		/// Two overloads. One writes to paths built by IResultPathInfo and the other to an explicit
		/// output path. Both return success.
		/// </summary>
		bool ProcessResultData(ILogger logger, IAnalysisParameters parameters, IResultData resultdata, IResultPathInfo pathInfo, ISettingsHandler settingsHandler);

		/// <summary>
		/// Same processing with an explicit outputPath instead of path info.
		/// </summary>
		bool ProcessResultData(ILogger logger, IAnalysisParameters parameters, IResultData resultdata, string outputPath, ISettingsHandler settingsHandler);

		/// <summary>
		/// Is this plugin a pdf writer?
		/// </summary>
		bool IsPDFWriter { get; }

		/// <summary>
		/// Priority of the plugin. Low values are preferred. PDF Writers should have low values.
		/// </summary>
		uint Priority { get; }

		/// <summary>
		/// Get the Settings User Interface for the PlugIn
		/// </summary>
		BelnoRo.Core.UISupport.ISettingsUI SettingsUI { get; }
	}
}
