/*
 * Contract for uploading a disk file, or string contents, to a server path.
 */
namespace BelnoRo.StorageApi
{
    public interface IStorageInterface
    {
        bool UploadToServer(string file, string path, IStorageSettings settings);

        bool UploadToServer(string file, string path, IStorageSettings settings, string fileContens);
    }
}
