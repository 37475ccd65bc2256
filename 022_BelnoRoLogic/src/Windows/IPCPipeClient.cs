using System.IO.Pipes;
using System.Text;

namespace BelnoRo.Logic.Windows
{
    /// <summary>
    /// The other end of IPCPipeServer: hands a message (the files a second start of the program was
    /// given) to the running instance and waits for its "OK".
    /// </summary>
    public static class IPCPipeClient
    {
        private const int ConnectTimeoutMs = 2000;

        /// <summary>
        /// True when the server answered "OK"; a message longer than size bytes arrives in parts.
        /// </summary>
        public static bool SendMessage(string name, int size, string message)
        {
            using (var pipe = new NamedPipeClientStream(".", name, PipeDirection.InOut))
            {
                pipe.Connect(ConnectTimeoutMs);
                var bytes = Encoding.Unicode.GetBytes(message);
                pipe.Write(bytes, 0, bytes.Length);
                pipe.Flush();

                var answer = new byte[size];
                var read = pipe.Read(answer, 0, answer.Length);
                return Encoding.ASCII.GetString(answer, 0, read) == "OK";
            }
        }
    }
}
