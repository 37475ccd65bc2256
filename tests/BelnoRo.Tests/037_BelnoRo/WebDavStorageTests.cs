using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BelnoRo.StorageApi;
using Xunit;

namespace BelnoRo.Tests.StorageApi
{
    /// <summary>
    /// Uploads to a WebDAV server on 127.0.0.1: Debian's nginx with its dav module and basic auth
    /// (packages nginx and libnginx-mod-http-dav-ext).
    /// </summary>
    public class WebDavStorageTests : IDisposable
    {
        private const string Nginx = "/usr/sbin/nginx", DavExt = "/usr/lib/nginx/modules/ngx_http_dav_ext_module.so";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Process _nginx;
        private readonly WebDavSettings _settings = new WebDavSettings { User = "user", Password = "secret" };

        public WebDavStorageTests()
        {
            Assert.True(File.Exists(Nginx) && File.Exists(DavExt), "nginx is not installed: apt-get install nginx libnginx-mod-http-dav-ext");
            Directory.CreateDirectory(Path.Combine(_dir, "www"));
            File.WriteAllText(Path.Combine(_dir, "users"), "user:{PLAIN}secret\n");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.WriteAllText(Path.Combine(_dir, "nginx.conf"), $@"load_module {DavExt};
master_process off; daemon off; pid {_dir}/nginx.pid; error_log {_dir}/error.log;
events {{}}
http {{
  access_log off;
  client_body_temp_path {_dir}/tmp; proxy_temp_path {_dir}/tmp; fastcgi_temp_path {_dir}/tmp; uwsgi_temp_path {_dir}/tmp; scgi_temp_path {_dir}/tmp;
  server {{
    listen 127.0.0.1:{port}; root {_dir}/www; client_max_body_size 0;
    auth_basic dav; auth_basic_user_file {_dir}/users;
    dav_methods PUT MKCOL; dav_ext_methods PROPFIND;
  }}
}}");
            _nginx = Process.Start(new ProcessStartInfo(Nginx, $"-e {_dir}/error.log -c {_dir}/nginx.conf") { UseShellExecute = false });
            _settings.ServerURL = $"http://127.0.0.1:{port}/";
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) break;
                }
                catch (SocketException) when (i < 50 && !_nginx.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            if (_nginx != null && !_nginx.HasExited)
            {
                _nginx.Kill();
                _nginx.WaitForExit();
            }

            Directory.Delete(_dir, true);
        }

        [Fact]
        public void UploadCreatesTheFoldersAndStoresFileAndText()
        {
            string file = Path.Combine(_dir, "result 1.csv");
            File.WriteAllText(file, "1;2;3");
            var storage = new WebDavStorage();

            Assert.True(storage.UploadToServer(file, "results\\2024", _settings));
            Assert.True(storage.UploadToServer("log.txt", "results", _settings, "log line"));

            Assert.Equal("1;2;3", File.ReadAllText(Path.Combine(_dir, "www", "results", "2024", "result 1.csv")));
            Assert.Equal("log line", File.ReadAllText(Path.Combine(_dir, "www", "results", "log.txt")));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            _settings.Password = "wrong";

            Assert.False(new WebDavStorage().UploadToServer("log.txt", null, _settings, "log line"));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(_dir, "www")));
        }
    }
}
