using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BelnoRo.Core;
using Xunit;

namespace BelnoRo.Tests.Installer
{
    public class InstallerTests
    {
        [Fact]
        public void InstallsTwoFilesReadOnlyAndIgnoresAFileAlreadyInPlace()
        {
            var exe = new Uri(typeof(BelnoRo.Installer.Program).Assembly.CodeBase).LocalPath;
            var folder = Path.Combine(Path.GetDirectoryName(exe), "FirmwareFiles");
            var name = Guid.NewGuid().ToString("N");
            var sources = new[] { ".a", ".b" }.Select(n => Path.Combine(Path.GetTempPath(), name + n)).ToArray();
            var copies = sources.Select(s => Path.Combine(folder, Path.GetFileName(s))).ToArray();
            var placed = Path.Combine(folder, name + ".placed");
            Directory.CreateDirectory(folder);
            File.WriteAllText(placed, "placed");
            Array.ForEach(sources, s => File.WriteAllText(s, s));
            // the file in place is named relative to the working folder, as a user types it
            var start = new ProcessStartInfo("mono", $"\"{exe}\" FirmwareFiles/{name}.placed \"{sources[0]}\" \"{sources[1]}\"")
            {
                UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe)
            };
            using (var installer = Process.Start(start))
            {
                try
                {
                    // the installer ends with its summary box, which waits for the user
                    for (var i = 0; i < 300 && !(File.Exists(copies[1]) && BelnoRo.Core.Utils.IsReadOnlyFile(copies[1])); i++)
                    {
                        Thread.Sleep(100);
                    }

                    Assert.False(installer.HasExited);
                    Assert.Equal("placed", File.ReadAllText(placed));
                    for (var i = 0; i < 2; i++)
                    {
                        Assert.Equal(sources[i], File.ReadAllText(copies[i]));
                        Assert.True(BelnoRo.Core.Utils.IsReadOnlyFile(copies[i]));
                    }
                }
                finally
                {
                    if (!installer.HasExited) installer.Kill();
                    sources.Concat(copies).Append(placed).Where(File.Exists).ToList().ForEach(File.Delete);
                }
            }
        }
    }
}
