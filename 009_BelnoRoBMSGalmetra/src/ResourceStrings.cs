using System.Diagnostics.CodeAnalysis;

namespace BelnoRo.BMS.Galmetra
{
    /// <summary>
    /// Defines the string resource identifiers.
    /// </summary>
    internal static class ResourceStrings
    {
        /// <summary>
        /// The qualified access path to the assembly resources.
        /// </summary>
        public const string ResourcePath = "BelnoRo.BMS.Galmetra.Resource";

        /// <summary>
        /// The category in which print settings appear.
        /// </summary>
        public const string CategoryPrintSettings = "catPrintSettings";

        // Category: Print Settings
        public const string NamePrintSNR = "NamePrintSNR";
        /// <summary>
        /// Each value is used as a resource key, so it has to match an entry name under
        /// ResourcePath exactly or the lookup finds nothing.
        /// </summary>
        public const string DescriptionPrintSNR = "DescriptionPrintSNR";
        /// <summary>
        /// Name and description keys come in pairs per print setting; adding a setting means adding
        /// both keys and both resource entries.
        /// </summary>
        public const string NamePrintFCC = "NamePrintFCC";
        public const string DescriptionPrintFCC = "DescriptionPrintFCC";
        public const string NamePrintFW_Version = "NamePrintFW_Version";
        public const string DescriptionPrintFW_Version = "DescriptionPrintFW_Version";
        public const string NamePrintSOH = "NamePrintSOH";
        public const string DescriptionPrintSOH = "DescriptionPrintSOH";
        public const string NamePrintCYCT = "NamePrintCYCT";
        public const string DescriptionPrintCYCT = "DescriptionPrintCYCT";

    }
}
