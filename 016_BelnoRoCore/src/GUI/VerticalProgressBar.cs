using System.Drawing;
using System.Windows.Forms;

namespace BelnoRo.Core.GUI
{
	public partial class VerticalProgressBar : ProgressBar
	{
		public VerticalProgressBar()
		{
			InitializeComponent();

            // Needs to be set to true, in order for the OnPaintBackground & OnPaint event to come through
			SetStyle( ControlStyles.UserPaint, true );

		}

		// http://stackoverflow.com/a/777253
		protected override CreateParams CreateParams
		{
			get
			{
				var ret = base.CreateParams;
				ret.Style |= 4;
				return ret;
			}
		}

		// Using the regular ProgressBar will yield an exception for some reason
		new public int Value
		{
			get { return base.Value; }
			set {
                // http://stackoverflow.com/a/962654
                // Valid range for Value: [Minimum..Maximum]
                if ( value > Maximum )
                    value = Maximum;
                else if ( value < Minimum )
                    value = Minimum;
                base.Value = value; // base.Value is the regular ProgressBar Value

			}
		}

		// Needed to disable the animation, as this will eat way too much CPU
		protected override void OnPaintBackground( PaintEventArgs pevent )
		{

		}

		protected override void OnPaint( PaintEventArgs e )
		{
			// Everything is drawn to a bitmap and copied in one call, since OnPaintBackground
			// paints nothing.
			using ( Image offscreen = new Bitmap( Width, Height ) )
			{
				using ( Graphics g = Graphics.FromImage( offscreen ) )
				{
					Rectangle rect = new Rectangle( 0, 0, Width, Height );
					if ( ProgressBarRenderer.IsSupported )
					{
						ProgressBarRenderer.DrawVerticalBar( g, rect );
					}

					rect.Inflate( new Size( -2, -2 ) ); // Padding yo
					// The padded height is scaled by Value / Maximum: a 104 px bar has 100 px
					// inside, so Value 30 of Maximum 120 fills 25 px.
					rect.Height = (int)(rect.Height * ((double)Value / Maximum));

					// This will mess up the layout, so fix that
					if ( rect.Height == 0 )
					{
						rect.Height = 1;
					}
					// The fill sits 2 px above the bottom edge so the bar grows upward.
					g.FillRectangle( GetBrushForValue(), 2, Height - 2 - rect.Height, rect.Width, rect.Height );
					e.Graphics.DrawImage( offscreen, 0, 0 );
				}
			}
		}

		private Brush GetBrushForValue()
		{
			// Integer division truncates: Value 121 in 0..200 gives 60, which is still green.
			int percentage = (Value - Minimum) * 100 / (Maximum - Minimum);

            if ( percentage <= 60 )
                return Brushes.Green;
            if ( percentage <= 80 )
                return Brushes.Orange;
            if ( percentage <= 90 )
                return Brushes.OrangeRed;
            
            return Brushes.Red;
		}
	}
}
