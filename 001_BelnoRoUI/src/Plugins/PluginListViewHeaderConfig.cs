/*
 * Holds a column header's caption and width, turning the width enum into an int by casting its
 * underlying value.
 */
namespace BelnoRo.UI.Plugins
{
	internal class PluginListViewHeaderConfig
	{
		private readonly ColumnWidth _width;

		public PluginListViewHeaderConfig(string text, ColumnWidth width)
		{
			Text = text;
			_width = width;
		}

		public string Text { get; }

		public int Width
		{
			get { return (int) _width; }
		}
	}
}
