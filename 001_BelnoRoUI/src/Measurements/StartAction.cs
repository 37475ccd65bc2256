/*
 * Actions the start form can report; None, value zero, is the default.
 */
namespace BelnoRo.UI.Measurements
{
	internal enum StartAction
	{
		None,
		Start,
		View,
		Advanced,
        AdvancedScan,
        AdvancedParameters,
        Basic,
        SelectQuickTest,
        StartQuickTest,
        GenerateParameters
    }
}
