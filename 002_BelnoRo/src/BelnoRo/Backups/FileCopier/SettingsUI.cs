/*
 * Exposes the settings object to the host settings page through SelectedObject and returns its
 * XML; the selection hooks do nothing.
 */
using BelnoRo.Core.UISupport;

namespace BelnoRo.Backups.FileCopier
{
	public class SettingsUI : ISettingsUI
	{
		private readonly FileCopier_Settings _settings;

		public SettingsUI(string nodeName, FileCopier_Settings settings)
		{
			NodeName = nodeName;
			_settings = settings;
			SelectedObject = _settings;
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

		public override string GetCurrentXML()
		{
			// Serializes the same object the grid edits, so it includes edits made there.
			return _settings.GetXML();
		}

		public override string NodeName { get; }
	}
}
