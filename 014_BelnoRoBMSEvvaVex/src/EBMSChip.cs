/*
 * Names the three EvvaVex chip variants this BMS plugin handles.
 */
namespace BelnoRo.BMS.EvvaVex
{
	public enum EBMSChip
	{
		EvvaVex_7S,
		EvvaVex_10S,
		EvvaVex_13S
	}
}
