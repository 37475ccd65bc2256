/*
 * Connection settings an uploader reads: server URL and login credentials, plus a display name and
 * two flags.
 */
namespace BelnoRo.StorageApi
{
    public interface IStorageSettings
    {
        string Name { get; set; }
        string ServerURL { get; set; }
        string User { get; set; }
        string Password { get; set; }
        bool NeedsLogFile { get; set; }
        bool ShowAlways { get; set; }
    }
}
