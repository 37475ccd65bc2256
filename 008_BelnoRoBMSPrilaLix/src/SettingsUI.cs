using BelnoRo.Core.UISupport;

namespace BelnoRo.BMS.PrilaLix
{
	/// <summary>
	/// Settings page of the plugin; the property grid edits the plugin's own settings object, so
	/// GetCurrentXML always holds the latest edits.
	/// </summary>
	public class SettingsUI : ISettingsUI
	{
		private readonly string _nodeName;
		private readonly PrilaLix_Settings _settings;

		public SettingsUI(string nodeName, PrilaLix_Settings settings)
		{
			_nodeName = nodeName;
			_settings = settings;
			SelectedObject = settings;
		}

		public override void Selected()
		{
		}

		public override void UnSelected()
		{
		}

		public override void Finished()
		{
		}

		public override string NodeName => _nodeName;

		public override string GetCurrentXML()
		{
			return _settings.GetXML();
		}
	}
}
