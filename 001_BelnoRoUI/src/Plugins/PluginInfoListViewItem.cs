/*
 * Shows one plugin's details as a list row whose text colour marks its signing and validation
 * state.
 */
using System.Drawing;
using System.Windows.Forms;

using BelnoRo.Core;
using BelnoRo.Core.Plugins;

namespace BelnoRo.UI.Plugins
{
	internal class PluginInfoListViewItem : ListViewItem
	{
		/// <summary>
		/// The cell order must match the list's column order.
		/// </summary>
		internal PluginInfoListViewItem(IPluginInfo pluginInfo, ListViewGroup group)
			: base(new[]
			{
				pluginInfo.Name,
				Core.Utils.Format("v{0}", pluginInfo.Version),
				pluginInfo.Description,
				pluginInfo.Author,
				pluginInfo.Signed.ToString(),
				pluginInfo.Validated.ToString()
			}, group)
		{
			ApplyColor(pluginInfo);
		}

		/// <summary>
		/// The checks run in rising severity so the last match wins: an unsigned but validated
		/// plugin is orange, and any unvalidated one is red.
		/// </summary>
		private void ApplyColor(IPluginInfo pluginInfo)
		{
			this.ForeColor = Color.Green;

			if (!pluginInfo.Signed)
			{
				this.ForeColor = Color.Orange;
			}

			if (!pluginInfo.Validated)
			{
				this.ForeColor = Color.Red;
			}
		}
	}
}
