using System;
using System.IO;
using BelnoRo.StorageApi;
using Xunit;

namespace BelnoRo.Tests.StorageApi
{
    /// <summary>
    /// Uploads to a WebDAV server on 127.0.0.1.
    /// </summary>
    public class WebDavStorageTests : IDisposable
    {
        private readonly WebDavServer _server = new WebDavServer("user", "secret");
        private readonly WebDavSettings _settings = new WebDavSettings { User = "user", Password = "secret" };

        public WebDavStorageTests() => _settings.ServerURL = _server.Url;

        public void Dispose() => _server.Dispose();

        [Fact]
        public void UploadCreatesTheFoldersAndStoresFileAndText()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + " result 1.csv");
            File.WriteAllText(file, "1;2;3");
            var storage = new WebDavStorage();

            Assert.True(storage.UploadToServer(file, "results\\2024", _settings));
            Assert.True(storage.UploadToServer("log.txt", "results", _settings, "log line"));
            File.Delete(file);

            Assert.Equal("1;2;3", File.ReadAllText(Path.Combine(_server.Root, "results", "2024", Path.GetFileName(file))));
            Assert.Equal("log line", File.ReadAllText(Path.Combine(_server.Root, "results", "log.txt")));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            _settings.Password = "wrong";

            Assert.False(new WebDavStorage().UploadToServer("log.txt", null, _settings, "log line"));
            Assert.Empty(Directory.GetFileSystemEntries(_server.Root));
        }
    }
}
