/*
 * Holds the resource base name plus the keys for the category, display-name and description texts
 * of the settings properties.
 */
namespace BelnoRo.Outputs.CustomAppStarter
{
    static class ResourceStrings
    {
        /// <summary>
        /// The AppSettings attributes repeat these literals instead of referencing the constants,
        /// so renaming a key means changing both places.
        /// </summary>
        public const string ResourcePath = "BelnoRo.Outputs.CustomAppStarter.Resource";

        public const string CategoryFileSettings = "catCustomAppSettings";
        public const string NameCustomApplications = "nameCustomApps";
        public const string DescCustomApplications = "descCustomApps";

        public const string CategoryAppSettings = "catAppSettings";
        public const string NameApplicationName = "nameAppName";
        public const string DescApplicationName = "descAppName";
        public const string NameApplicationPath = "nameAppPath";
        public const string DescApplicationPath = "descAppPath";
        public const string NameApplicationArguments = "nameAppArguments";
        public const string DescApplicationArguments = "descAppArguments";

    }
}
