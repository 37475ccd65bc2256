using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using BelnoRo.Core.Logging;

namespace BelnoRo.Logic.Windows
{
    /// <summary>
    /// Carries one incoming message across several reads. Message is the read buffer, refilled for
    /// each chunk, and StringMessage collects the decoded text until the pipe reports the end of
    /// the message.
    /// </summary>
    public class IPCPipeTransaction
    {
        public byte[] Message;
        public StringBuilder StringMessage = new StringBuilder();
    }

    /// <summary>
    /// Serves one client at a time on a single server stream. It accepts a connection, reads until
    /// the message is complete, passes the text to MessageHandlers, replies "OK", disconnects, then
    /// listens again.
    /// </summary>
    public class IPCPipeServer : IDisposable
    {
        public event Action<string> MessageHandlers;

        NamedPipeServerStream _pipeStream;
        readonly string _name;
        readonly int _msgSize;
        IAsyncResult _asyncConnect;
        IAsyncResult _asyncReceive;

        /// <summary>
        /// Instantiate IPC Pipe Server to receive messages from connected pipe.
        /// </summary>
        /// <param name="name">Pipe name</param>
        /// <param name="msgSize">Expected received message size</param>
        public IPCPipeServer(string name, int msgSize)
        {
            _name = name;
            _msgSize = msgSize;

            InitializeNamedPipe();
            StartListening();
        }

        ~IPCPipeServer()
        {
            Dispose(false);
        }

        void StartListening()
        {
            // A pipe that could not be created (logged in InitializeNamedPipe) is not listened on.
            if (_pipeStream == null) return;
            _asyncConnect = _pipeStream.BeginWaitForConnection(OnConnection, this);
        }

        void OnConnection(IAsyncResult ar)
        {
            if (!ar.IsCompleted)
            {
                return;
            }

            try
            {
                // The buffer is _msgSize bytes, which is also the pipe's in-buffer size, so a
                // longer message arrives over several OnRead calls.
                IPCPipeTransaction trans = new IPCPipeTransaction { Message = new byte[_msgSize]}; // Receive span or message size

                _pipeStream.EndWaitForConnection(ar);

                StartReceiving(trans);
            }
            catch (System.IO.IOException)
            {
                // If we did not receive complete message, restart it
                StartListening();
            }
            catch (ObjectDisposedException)
            {
                // The server was disposed while it waited for a client, so it stops listening.
            }
        }

        void StartReceiving(IPCPipeTransaction trans)
        {
            _asyncReceive = _pipeStream.BeginRead(trans.Message, 0, trans.Message.Length, OnRead, trans);
        }

        void OnRead(IAsyncResult ar)
        {
            if (!ar.IsCompleted)
            {
                return;
            }

            try
            {
                // AsyncState is the transaction given to BeginRead, so every chunk of one message
                // appends to the same builder.
                IPCPipeTransaction trans = (IPCPipeTransaction)ar.AsyncState;
                int read = _pipeStream.EndRead(ar);

                // Clean message by removing trailing zeros (we assume the message does not contain zeros inside string sequence)
                trans.StringMessage.Append(Encoding.Unicode.GetString(trans.Message, 0, read).TrimEnd('\0'));

                // A message-mode pipe tells where a message ends; on a byte-mode pipe (see
                // InitializeNamedPipe) the message ends with a read shorter than the buffer.
                if (_pipeStream.ReadMode == PipeTransmissionMode.Message ? _pipeStream.IsMessageComplete : read < trans.Message.Length)
                {
                    // Complete messages
                    Logger.Debug(Source.Commands, "Received message: {0}", trans.StringMessage.ToString());
                    // Handlers run synchronously on the callback thread before the reply is
                    // written, so the client's wait for "OK" includes all handler time.
                    MessageHandlers?.Invoke(trans.StringMessage.ToString());

                    // Answer with a short message
                    byte[] answer = System.Text.Encoding.ASCII.GetBytes("OK");
                    _pipeStream.Write(answer, 0, answer.Length);
                    _pipeStream.Flush();
                    // The same stream object is reused for every client, so it must be
                    // disconnected before it can wait for the next connection.
                    _pipeStream.Disconnect();

                    // Start to listen for a new communication
                    StartListening();
                }
                else
                {
                    // We did not receive complete message, continue reading
                    StartReceiving(trans);
                }
            }
            catch (System.IO.IOException)
            {
                // If we did not receive complete message, drop the client and restart it
                _pipeStream.Disconnect();
                StartListening();
            }
            catch (ObjectDisposedException)
            {
                // The server was disposed while it read, so it stops listening.
            }
            catch (Exception ex)
            {
                // A failed handler leaves the client without an answer; the next one is served.
                Logger.Log(Source.Commands, ex, "Failed to read on IPC pipe");
                _pipeStream.Disconnect();
                StartListening();
            }
        }

        void InitializeNamedPipe()
        {
            try
            {
                SecurityIdentifier sid = null;
                PipeSecurity ps = new PipeSecurity();

                // Ref: https://docs.microsoft.com/en-us/dotnet/api/system.security.principal.wellknownsidtype?view=netframework-4.7.2
                try
                {
                    // Authenticated users may connect and send, but not create instances of the pipe:
                    // an instance of their own would take the messages meant for this server
                    sid = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
                    ps.SetAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadWrite
                        | PipeAccessRights.ReadPermissions, AccessControlType.Allow));
                }
                catch (Exception ex) { Logger.Log(Source.Commands, ex, "Failed to set access rules for for " + ((sid != null) ? sid.Value : "SID:USERS")); }

                // Each rule has its own try, so a failed SID lookup drops only that rule and the
                // pipe is still created with the rules that succeeded.
                try { sid = new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null); ps.SetAccessRule(new PipeAccessRule(sid, PipeAccessRights.FullControl, AccessControlType.Allow)); }
                catch (Exception ex) { Logger.Log(Source.Commands, ex, "Failed to set access rules for for " + ((sid != null) ? sid.Value : "SID:CREATOR OWNER")); }

                try { sid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null); ps.SetAccessRule(new PipeAccessRule(sid, PipeAccessRights.FullControl, AccessControlType.Allow)); }
                catch (Exception ex) { Logger.Log(Source.Commands, ex, "Failed to set access rules for for " + ((sid != null) ? sid.Value : "SID:SYSTEM")); }

                // PipeOptions.Asynchronous is required for BeginWaitForConnection and BeginRead.
                // The out-buffer size is 0 and the in-buffer size matches the read buffer.
                try
                {
                    _pipeStream = new NamedPipeServerStream(_name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, 
                        PipeTransmissionMode.Message, PipeOptions.Asynchronous, _msgSize, 0, ps, HandleInheritability.None);
                }
                catch (PlatformNotSupportedException)
                {
                    // A host without message-mode pipes and pipe access rules (Mono) gets a
                    // byte-mode pipe with its default access.
                    _pipeStream = new NamedPipeServerStream(_name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous, _msgSize, 0);
                }

                Logger.Debug(Source.Commands, "Created named pipe: '{0}'", _name);
            }
            catch (Exception ex)
            {
                Logger.Log(Source.Commands, ex, "Failed to create named pipe server");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path does nothing and leaves the pipe stream to its own finalizer.
            if (!disposing) return;

            try
            {
                // Disposing the stream first ends a wait for a client that never connects, which
                // EndWaitForConnection would otherwise block on for good.
                _pipeStream.Dispose();

                // Clean resources
                try { if (_asyncConnect != null && !_asyncConnect.IsCompleted) { _pipeStream.EndWaitForConnection(_asyncConnect); } }
                catch (ObjectDisposedException) { }

                // Pending asynchronous operations, ended by the Dispose call above, are collected;
                // ObjectDisposedException is ignored.
                try { if (_asyncReceive != null && !_asyncReceive.IsCompleted) { _pipeStream.EndRead(_asyncReceive); } }
                catch (ObjectDisposedException) { }
            }
            catch { } // ignore any exception
        }
    }
}
