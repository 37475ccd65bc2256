/*
 * Holds the resource path and the keys of the localized print-setting names and descriptions, so
 * that every lookup uses one spelling per key.
 */
namespace BelnoRo.BMS.PrilaLix {
    internal static class ResourceStrings {
        /// <summary>
        /// The resource path under which the keys below are resolved.
        /// </summary>
        public const string ResourcePath = "BelnoRo.BMS.PrilaLix.Resource";
        /// <summary>
        /// The key values must match the resource entries exactly. The first three use lower-case
        /// prefixes, while the later ones repeat their constant names.
        /// </summary>
        public const string CategoryPrintSettings = "catPrintSettings";
        public const string NamePrintNAC = "namePrintNAC";
        public const string DescriptionPrintNAC = "descPrintNAC";
        public const string NamePrintVoltage = "NamePrintVoltage";
        public const string DescriptionPrintVoltage = "DescriptionPrintVoltage";
        public const string NamePrintRSOC = "NamePrintRSOC";
        public const string DescriptionPrintRSOC = "DescriptionPrintRSOC";
        public const string NamePrintAI = "NamePrintAI";
        public const string DescriptionPrintAI = "DescriptionPrintAI";
        public const string NamePrintCYCT = "NamePrintCYCT";
        public const string DescriptionPrintCYCT = "DescriptionPrintCYCT";
        public const string NamePrintTemp = "NamePrintTemp";
        public const string DescriptionPrintTemp = "DescriptionPrintTemp";
    }
}
