/*
 * Holds compile-time string constants: one dotted base path and a set of short keys grouped by
 * settings area. Each setting gets a pair of keys that differ only in a "name" or "desc" prefix.
 * Because the fields are const, their values are copied into each use site at compile time, so a
 * changed value takes effect only after the using code is rebuilt.
 */
namespace BelnoRo.Outputs.PDFGenerator
{
	internal static class ResourceStrings
	{
		/// <summary>
		/// A dotted path made of the namespace plus one final segment; it is the only constant here
		/// that is not a short key.
		/// </summary>
		public const string ResourcePath = @"BelnoRo.Outputs.PDFGenerator.Resource";

		#region Settings Categories

		/// <summary>
		/// One category key for each of the three property regions below: graph, page and report.
		/// </summary>
		public const string CategoryGraphSettings = @"catGraphSettings";
		public const string CategoryPageSettings = @"catPageSettings";
		public const string CategoryReportSettings = @"catReportSettings";

		#endregion

		#region Print Graph Properties

		public const string NamePrintChargeGraph = @"namePrintChargeGraph";
		public const string DescPrintChargeGraph = @"descPrintChargeGraph";

		public const string NamePrintTimedDischargeGraph = @"namePrintTimedDischargeGraph";
		public const string DescPrintTimedDischargeGraph = @"descPrintTimedDischargeGraph";

		public const string NamePrintCapacitatedDischargeGraph = @"namePrintCapacitatedDischargeGraph";
		public const string DescPrintCapacitatedDischargeGraph = @"descPrintCapacitatedDischargeGraph";

		#endregion

		#region Page Setting Properties

		/// <summary>
		/// The values shorten "Document" to "Doc", so the field name and the stored string differ;
		/// anything matching keys sees only the value.
		/// </summary>
		public const string NameDocumentBackgroundPg1 = @"nameDocBackgroundPg1";
		public const string DescDocumentBackgroundPg1 = @"descDocBackgroundPg1";

		public const string NameDocumentBackgroundPgOther = @"nameDocBackgroundPgOther";
		public const string DescDocumentBackgroundPgOther = @"descDocBackgroundPgOther";

		public const string NameDocumentFooterText = @"nameDocFooterText";
		public const string DescDocumentFooterText = @"descDocFooterText";

		public const string NameDocumentFooterShowJalmetecLogo = @"nameDocFooterShowJalmetecLogo";
		public const string DescDocumentFooterShowJalmetecLogo = @"descDocFooterShowJalmetecLogo";

		/// <summary>
		/// The value says "Autoprint" where the field says "Auto"; keep the value unchanged if the
		/// field is renamed.
		/// </summary>
		public const string NameDocumentMaxAutoPages = @"nameDocMaxAutoprintPages";
		public const string DescDocumentMaxAutoPages = @"descDocMaxAutoprintPages";

		#endregion

		#region Report Setting Properties

		/// <summary>
		/// Seven report options follow, each a name and desc pair.
		/// </summary>
		public const string NameShowDischargeStartVoltage = @"nameShowDischargeStartVoltage";
		public const string DescShowDischargeStartVoltage = @"descShowDischargeStartVoltage";

		public const string NameShowBatteryEnergy = @"nameShowBatteryEnergy";
		public const string DescShowBatteryEnergy = @"descShowBatteryEnergy";

		public const string NameShowBatteryCapacity = @"nameShowBatteryCapacity";
		public const string DescShowBatteryCapacity = @"descShowBatteryCapacity";

		public const string NameShowBatteryImpedance = @"nameShowBatteryImpedance";
		public const string DescShowBatteryImpedance = @"descShowBatteryImpedance";

		public const string NameShowBatteryCutOffVoltage = @"nameShowBatteryCutOffVoltage";
		public const string DescShowBatteryCutOffVoltage = @"descShowBatteryCutOffVoltage";

		public const string NameShowChargeEndVoltage = @"nameShowChargeEndVoltage";
		public const string DescShowChargeEndVoltage = @"descShowChargeEndVoltage";

		/// <summary>
		/// A new setting needs both keys added together to keep this pairing.
		/// </summary>
		public const string NameShowChargeDuration = @"nameShowChargeDuration";
		public const string DescShowChargeDuration = @"descShowChargeDuration";

		#endregion

	}
}
