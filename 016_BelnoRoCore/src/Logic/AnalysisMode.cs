/*
 * Flags choosing which analysis steps run. The low three bits select discharge, pre-charge and
 * post-charge, and the MODE_ names combine them; for example, MODE_FULL is 7.
 */
using System;

namespace BelnoRo.Core.Logic
{
	[Flags]
	public enum AnalysisMode
	{
		NONE = 0,
		DO_DISCHARGE = 1 << 0,
		DO_PRE_CHARGE = 1 << 1,
		DO_POST_CHARGE = 1 << 2,
		MODE_CHARGE_ONLY = DO_PRE_CHARGE,
		MODE_DISCHARGE_ONLY = DO_DISCHARGE,
		MODE_PRE_CHARGE = DO_DISCHARGE | DO_PRE_CHARGE,
		MODE_POST_CHARGE = DO_DISCHARGE | DO_POST_CHARGE,
		MODE_FULL = DO_DISCHARGE | DO_PRE_CHARGE | DO_POST_CHARGE,
		/// <summary>
		/// Bits 3 to 5 enable extra tests and can be OR-ed with any mode.
		/// </summary>
		EndVoltageTestingEnabled = 1 << 3,
		ConformanceTestingEnabled = 1 << 4,
		DieselGeneratorTestingEnabled = 1 << 5,
	}
}
