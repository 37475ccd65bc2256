using System.Drawing;

namespace BelnoRo.UI.Measurements
{
    /// <summary>
    /// The house colours of the result graphs and tables.
    /// </summary>
    internal static class JalmetecColors
    {
        public static readonly Color Blue = Color.FromArgb(0, 84, 159);
        public static readonly Color LightOrange0 = Color.FromArgb(255, 250, 240);
        public static readonly Color LightOrange1 = Color.FromArgb(255, 236, 210);
        public static readonly Color LightOrange2 = Color.FromArgb(255, 245, 230);
    }
}
