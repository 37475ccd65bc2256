using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BelnoRo.Tests.StorageApi
{
    /// <summary>
    /// A WebDAV server on 127.0.0.1 for the upload tests: Debian's nginx with its dav module and
    /// basic auth (packages nginx and libnginx-mod-http-dav-ext), serving a folder of its own.
    /// </summary>
    public sealed class WebDavServer : IDisposable
    {
        private const string Nginx = "/usr/sbin/nginx", DavExt = "/usr/lib/nginx/modules/ngx_http_dav_ext_module.so";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "webdav-" + Guid.NewGuid().ToString("N"));
        private readonly Process _nginx;

        public WebDavServer(string user, string password)
        {
            if (!File.Exists(Nginx) || !File.Exists(DavExt))
                throw new InvalidOperationException("nginx is not installed: apt-get install nginx libnginx-mod-http-dav-ext");
            Directory.CreateDirectory(Root);
            File.WriteAllText(Path.Combine(_dir, "users"), user + ":{PLAIN}" + password + "\n");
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
            Url = $"http://127.0.0.1:{port}/";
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

        public string Url { get; }

        public string Root => Path.Combine(_dir, "www");

        public void Dispose()
        {
            if (!_nginx.HasExited)
            {
                _nginx.Kill();
                _nginx.WaitForExit();
            }
            Directory.Delete(_dir, true);
        }
    }
}
