/*
 * Serializable plain implementation of the storage settings, holding each value in an
 * auto-property with no checks or defaults.
 */
namespace BelnoRo.StorageApi
{
    using System;

    [Serializable]
    public class StorageSettingsBase : IStorageSettings
    {
        public string ServerURL { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public bool NeedsLogFile { get; set; }
        public bool ShowAlways { get; set; }
    }
}
