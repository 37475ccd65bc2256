/*
 * Shows one error as a header followed by a stacked label for each of its solutions. The
 * designer's info label serves only as a template for position, size, font and anchor and is
 * removed once copied; ResizeControls later restacks the labels under the header.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using BelnoRo.Logic.Data;
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI.Measurements
{
    public partial class ErrorSolutionItemView : UserControl
    {
		private const int SpaceWidth = 6;

		private readonly List<GrowLabel> _labels = new List<GrowLabel>();

	    private readonly int _locationX;
		private readonly int _locationY;

		public ErrorSolutionItemView()
        {
            InitializeComponent();
        }

        public ErrorSolutionItemView(ErrorSolutionItem item)
            : this()
        {
	        lbHeader.Text = item.Error;

			var template = lbInfoField1;
			Controls.Remove(template);

	        _locationX = template.Location.X;
			_locationY = template.Location.Y;

			int maxY = _locationY;
	        foreach (string s in item.Solutions)
	        {
				AddSolutionLabel(template, s, ref maxY);
	        }

	        // The height set here includes the 6-pixel gap after the last label; with no solutions
	        // it equals the template's Y.
	        SetSize(maxY);
		}

	    private void AddSolutionLabel(Control template, string text, ref int yOffset)
	    {
		    GrowLabel lbSolutionText = new GrowLabel
		    {
			    Anchor = template.Anchor,
			    Font = template.Font,
			    Location = new Point(template.Location.X, yOffset),
			    Size = template.Size,
			    Text = text
		    };
		    _labels.Add(lbSolutionText);
		    Controls.Add(lbSolutionText);

			int newHeight = lbSolutionText.Size.Height + SpaceWidth;
			yOffset += newHeight;
		}

	    internal void ResizeControls()
	    {
		    GrowLabel last = null;
		    foreach (var label in _labels)
		    {
			    // The first label sits 12 pixels below the header's bottom and each next one 6
			    // below its predecessor: a header at Y 3 and 20 high puts the first label at 35,
			    // and a 30-high label there puts the next at 71.
			    label.Location = new Point(_locationX, (last?.Location.Y ?? (lbHeader.Height + lbHeader.Location.Y + SpaceWidth)) + (last?.Height ?? 0) + SpaceWidth);
			    last = label;
		    }

		    SetSize((last?.Height ?? 0) + (last?.Location.Y ?? _locationY));
		}

	    private void SetSize(int size)
	    {
		    Size = new Size(Size.Width, size);
	    }
	}
}
