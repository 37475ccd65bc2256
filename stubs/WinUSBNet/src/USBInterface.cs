// Stand-in for the MadWizard.WinUSBNet library (a .NET wrapper of the Windows WinUSB API), which no
// registry here serves: an interface of a device, its pipes and their policy, with the members BelnoRo calls.
using System;
using System.Linq;

namespace MadWizard.WinUSBNet
{
    /// <summary>
    /// An interface of a WinUSB device with the pipes of its endpoints.
    /// </summary>
    public class USBInterface
    {
        internal USBInterface(IntPtr handle)
        {
            Handle = handle;
            var descriptor = new byte[9];
            API.Check(API.WinUsb_QueryInterfaceSettings(handle, 0, descriptor));
            // bNumEndpoints is byte 4 of the interface descriptor.
            Pipes = Enumerable.Range(0, descriptor[4]).Select(i =>
            {
                var information = new byte[12];
                API.Check(API.WinUsb_QueryPipe(handle, 0, (byte) i, information));
                return new USBPipe(handle, information[4]);
            }).ToArray();
            InPipe = Pipes.FirstOrDefault(p => p.IsIn);
            OutPipe = Pipes.FirstOrDefault(p => !p.IsIn);
        }

        internal IntPtr Handle { get; }

        public USBPipe[] Pipes { get; }

        /// <summary>The first pipe from device to host, or null.</summary>
        public USBPipe InPipe { get; }

        /// <summary>The first pipe from host to device, or null.</summary>
        public USBPipe OutPipe { get; }
    }

    /// <summary>
    /// A bulk or interrupt pipe; the top bit of its endpoint address marks the in direction.
    /// </summary>
    public class USBPipe
    {
        private readonly IntPtr _handle;
        private readonly byte _pipeId;

        internal USBPipe(IntPtr handle, byte pipeId)
        {
            _handle = handle;
            _pipeId = pipeId;
            Policy = new USBPipePolicy(handle, pipeId);
        }

        internal bool IsIn => (_pipeId & 0x80) != 0;

        public USBPipePolicy Policy { get; }

        public void Write(byte[] buffer)
        {
            API.Check(API.WinUsb_WritePipe(_handle, _pipeId, buffer, buffer.Length, out _, IntPtr.Zero));
        }

        /// <summary>
        /// Reads into the buffer and returns the number of bytes received.
        /// </summary>
        public int Read(byte[] buffer)
        {
            API.Check(API.WinUsb_ReadPipe(_handle, _pipeId, buffer, buffer.Length, out var transferred, IntPtr.Zero));
            return transferred;
        }
    }

    /// <summary>
    /// The WinUSB policy of a pipe.
    /// </summary>
    public class USBPipePolicy
    {
        private readonly IntPtr _handle;
        private readonly byte _pipeId;

        internal USBPipePolicy(IntPtr handle, byte pipeId)
        {
            _handle = handle;
            _pipeId = pipeId;
        }

        /// <summary>
        /// Milliseconds a transfer may take before it fails; 0 waits without end.
        /// </summary>
        public int PipeTransferTimeout
        {
            get
            {
                var length = sizeof(int);
                API.Check(API.WinUsb_GetPipePolicy(_handle, _pipeId, API.PIPE_TRANSFER_TIMEOUT, ref length, out var value));
                return value;
            }
            set
            {
                API.Check(API.WinUsb_SetPipePolicy(_handle, _pipeId, API.PIPE_TRANSFER_TIMEOUT, sizeof(int), ref value));
            }
        }
    }
}
