/*
 * Margin constants: 50 on the right, left and bottom, and 75 on top.
 */
namespace BelnoRo.Core.Logic
{
	public static class DocumentMargines
	{
		public const int Right = 50;
		public const int Left = 50;
		public const int Top = 75;
		public const int Bottom = 50;
	}
}
