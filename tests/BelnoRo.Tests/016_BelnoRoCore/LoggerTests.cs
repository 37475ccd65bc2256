using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelnoRo.Core.Logging;
using Xunit;

namespace BelnoRo.Tests.Core
{
    public class LoggerTests
    {
        /// <summary>
        /// Threads logging past the size limit rotate the file once each time it is full: every
        /// kept file holds a full log. Repeated, as the threads meet at the limit only now and then.
        /// </summary>
        [Fact]
        public void ConcurrentLoggingRotatesEachFullFileOnce()
        {
            var line = new string('x', 100000);
            for (var round = 0; round < 20; round++)
            {
                var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, "run.log");
                try
                {
                    Logger.LogToFile(path, false);
                    Parallel.For(0, 8, _ =>
                    {
                        for (var i = 0; i < 8; i++)
                            Logger.Info(Source.Global, line);
                    });
                }
                finally
                {
                    Logger.Close();
                }

                var kept = Directory.GetFiles(folder).Where(file => file != path).ToArray();
                Assert.NotEmpty(kept);
                Assert.All(kept, file => Assert.True(new FileInfo(file).Length > 1 << 20, file));
                Directory.Delete(folder, true);
            }
        }
    }
}
