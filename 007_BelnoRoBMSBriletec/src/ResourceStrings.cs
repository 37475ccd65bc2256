/*
 * Holds the base name of a resource set and constant keys that are looked up in it. There is one
 * key for the print-settings category and a name/description key pair for each printable value.
 * Each key string is its constant's name with a lowercase first letter.
 */
namespace BelnoRo.BMS.Briletec
{
    // ReSharper disable once InconsistentNaming
    internal static class ResourceStrings
    {
        /// <summary>
        /// Base name of the resource set the keys below belong to.
        /// </summary>
        public const string ResourcePath = "BelnoRo.BMS.Briletec.Resource";

        #region print settings

        /// <summary>
        /// Key for the category that groups the print settings.
        /// </summary>
        public const string CatPrintSettings = "catPrintSettings";

        /// <summary>
        /// There are nine name/description pairs. RelativeStateOfCharge, which carries
        /// PrintSettingsProperty in BmsRegisterSet, has no pair here.
        /// </summary>
        public const string NamePrintTemperature = "namePrintTemperature";
        public const string DescPrintTemperature = "descPrintTemperature";
        public const string NamePrintVoltage = "namePrintVoltage";
        public const string DescPrintVoltage = "descPrintVoltage";
        public const string NamePrintCurrent = "namePrintCurrent";
        public const string DescPrintCurrent = "descPrintCurrent";

        public const string NamePrintRemainingCapacity = "namePrintRemainingCapacity";
        public const string DescPrintRemainingCapacity = "descPrintRemainingCapacity";
        public const string NamePrintCycleCount = "namePrintCycleCount";
        public const string DescPrintCycleCount = "descPrintCycleCount";

        public const string NamePrintLastCutOffReason = "namePrintLastCutOffReason";
        public const string DescPrintLastCutOffReason = "descPrintLastCutOffReason";

        public const string NamePrintLast10CutOffReasons = "namePrintLast10CutOffReasons";
        public const string DescPrintLast10CutOffReasons = "descPrintLast10CutOffReasons";

        public const string NamePrintNumberOfChargeEvents = "namePrintNumberOfChargeEvents";
        public const string DescPrintNumberOfChargeEvents = "descPrintNumberOfChargeEvents";

        public const string NamePrintReadInput = "namePrintReadInput";
        public const string DescPrintReadInput = "descPrintReadInput";
        #endregion
    }
}
