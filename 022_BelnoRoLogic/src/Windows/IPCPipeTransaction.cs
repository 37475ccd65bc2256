using System.Text;

namespace BelnoRo.Logic.Windows
{
    /// <summary>
    /// Encapsules a Server-Client Transaction
    /// </summary>
    internal class IPCPipeTransaction
    {
        /// <summary>
        /// Gets the Server-Client Message.
        /// </summary>
        public byte[] Message;

        /// <summary>
        /// Gets the string created from the server message.
        /// </summary>
        public StringBuilder StringMessage = new StringBuilder();
    }
}
