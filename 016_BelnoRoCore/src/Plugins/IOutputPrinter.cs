using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.UISupport;
using System.Windows.Forms;

namespace BelnoRo.Core.Plugins
{
	/// <summary>
	/// Do something with data.<para/>
	/// Data handling was done by the PDF generator.
	/// </summary>
	public interface IOutputPrinter : IPlugin
	{
		/// <summary>
		/// Prints the finished report. When automatic is set, printing runs without operator
		/// interaction.
		/// </summary>
		bool Print(IWin32Window owner, ILogger logger, IAnalysisParameters parameters, IResultData resultData, bool automatic, ISettingsHandler settingsHandler);

		/// <summary>
		/// Get the Settings User Interface for the PlugIn
		/// </summary>
		ISettingsUI SettingsUI { get; }
	}
}
