namespace BelnoRo.Outputs.CSVGenerator
{
    internal static class ResourceStrings
    {
        public const string ResourcePath = "BelnoRo.Outputs.CSVGenerator.Resource";
        public const string CategoryFileSettings = "catFileSettings";
        public const string NameFileName = "nameFileName";
        public const string DescriptionFileName = "descFileName";
    }
}
