/*
 * Designer for OverlayPanel that lets its InnerPanel be edited in the designer as a container for
 * child controls.
 */
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace BelnoRo.UI.Measurements.Designers
{
	public class OverlayPanelControlDesigner : ParentControlDesigner
	{
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			// Other controls keep the base designer behaviour unchanged.
			var overLayPanel = Control as OverlayPanel;
			if (overLayPanel != null)
				EnableDesignMode(overLayPanel.InnerPanel, "InnerPanel");
		}
	}
}
