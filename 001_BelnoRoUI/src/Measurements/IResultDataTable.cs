/*
 * Lets a result table report its widest column, be resized and cleared.
 */
namespace BelnoRo.UI.Measurements
{
	internal interface IResultDataTable
	{
		int GetBiggestColumnSize();
		void SetAppropriateSize(int width);
		void ResetData();
	}
}
