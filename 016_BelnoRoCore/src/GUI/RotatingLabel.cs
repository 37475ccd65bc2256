/*
 * Draws NewText rotated by RotateAngle and resizes the label to the bounding box of the rotated
 * text. The origin is shifted per quadrant so the rotated text stays inside that box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelnoRo.Core.GUI
{
  /// <summary>
  /// Glöm inte att stänga av AutoSize
  /// </summary>
  public class RotatingLabel : Label
  {
    public RotatingLabel()
    {
    }

    /// <summary>
    /// The angle of rotation 0 - 360 degrees
    /// </summary>
    public int RotateAngle { get; set; }

    public string NewText { get; set; }

    protected override void OnPaint(PaintEventArgs e)
    {
      Func<double, double> deg2Rad = (degrees) => Math.PI * degrees / 180;

      var brush = new SolidBrush(this.ForeColor);

      // Text wraps at the parent's width, so the label needs a parent when painting.
      var tSize = e.Graphics.MeasureString(NewText, this.Font, this.Parent.Width);

      // Brings any angle into 0..359. For example, -30 becomes 330 and 450 becomes 90.
      int angle = ((RotateAngle % 360) + 360) % 360;

      var radians = deg2Rad(angle);

      int opp1 = (int)Math.Ceiling(tSize.Height * Math.Sin(radians)), // y
           adj1 = (int)Math.Ceiling(tSize.Width * Math.Cos(radians)),  // x
           opp2 = (int)Math.Ceiling(tSize.Width * Math.Sin(radians)),  // y
           adj2 = (int)Math.Ceiling(tSize.Height * Math.Cos(radians));  // x

      // Bounding box of the rotated text. Text 100 by 20 at 0 degrees gives 100 by 20. At 30
      // degrees, w = 10 + 87 = 97 and h = 50 + 18 = 68.
      int w = Math.Abs(opp1) + Math.Abs(adj1),
          h = Math.Abs(opp2) + Math.Abs(adj2);

      this.Width = w;
      this.Height = h;

      int coordFix = 0;

      if (angle >= 0 && angle < 90) // In first quad 
        coordFix = 1;
      else if (angle >= 90 & angle < 180)
        coordFix = 2;
      else if (angle >= 180 && angle < 270)
        coordFix = 3;
      else if (angle >= 270 && angle < 360)
        coordFix = 4;

      int originX = 0, originY = 0;

      // Positive angles turn clockwise on screen, so in each quadrant a different corner swings
      // outside the box, and the origin moves by the matching side to bring it back. In the first
      // quadrant the lower-left corner swings left by opp1, so drawing starts opp1 to the right.
      if (coordFix == 1)
      {
        originX = Math.Abs(opp1);
      }
      else if (coordFix == 2)
      {
        originX = w;
        originY = Math.Abs(adj2);
      }
      else if (coordFix == 3)
      {
        originX = Math.Abs(adj1);
        originY = h;

      }
      else if (coordFix == 4)
      {
        originY = Math.Abs(opp2);
      }

      e.Graphics.TranslateTransform(originX, originY);

      // Uses the raw angle, which is equivalent to the normalized one modulo 360.
      e.Graphics.RotateTransform(RotateAngle);
      e.Graphics.DrawString(NewText, this.Font, brush, 0, 0);
      base.OnPaint(e);
    }
  }
}
