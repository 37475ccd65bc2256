using System.Collections.Generic;
using System.Threading;
using DalteVo.Firmware.LibUpdate.Atomics;
using DalteVo.Firmware.LibFiles;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes.AuthProcessors
{
    /// <summary>
    /// Sends data in blocks of the data register's length: e.g. 70 bytes in 32-byte registers go as
    /// three blocks, at parts 0, 1 and 2.
    /// </summary>
    class DataBlockWriter
    {
        private readonly ByteArrayRegister _dataReg;
        private readonly List<byte[]> _sendDataBlocks = new List<byte[]>();
        private readonly AtomicAction<object, ICommunicationResponse, AuthenticationStatus> _callback = 
            new AtomicAction<object, ICommunicationResponse, AuthenticationStatus>();

        internal DataBlockWriter(AuthenticationControlRegister ctrlReg, ByteArrayRegister dataReg, byte[] data,
            System.Action<object, ICommunicationResponse, AuthenticationStatus> callback)
        {
            ControlRegister = ctrlReg;
            _dataReg = dataReg;
            _sendDataBlocks.AddRange(data.SplitBlocks(_dataReg.Length));
            _callback.Set(callback);
            // This waiter is not used by any code in this class.
            waiter = new StatusWaiter(ctrlReg, 100);
        }

        internal void StartWrite(object sender, ICommunicationResponse args, AuthenticationStatus status)
        {
            if (status.ExpectsData)
                StatusReceived(sender, args, status);
            else
                CommandReceived(sender, args);
        }

        internal void CommandReceived(object sender, ICommunicationResponse args)
        {
            if (!args.Success || !ControlRegister.ReadStatus(StatusReceived))
                Finished(args, AuthenticationStatus.FailureStatus);
        }
        private void StatusReceived(object sender, ICommunicationResponse args, AuthenticationStatus status)
        {
            var res = args.Success && !status.Failure;
            if (res)
            {
                // The device picks which block to send through DataPart, so blocks can be resent
                // or sent out of order; an index outside the range throws.
                if (!status.ExpectsData && status.HasCompleted)
                    _completedData = true;
                else if (status.ExpectsData)
                    res &= _dataReg.Write(_sendDataBlocks[status.DataPart], DataSend);
                else
                {
                    _pollArgs = args;
                    PollStatus();
                }
            }

            if (!res || _completedData)
                Finished(args, status);
        }
        private void DataSend(object sender, ICommunicationResponse args)
        {
            if (!args.Success)
            {
                Finished(args, AuthenticationStatus.FailureStatus);
                return;
            }

            if (!ControlRegister.ReadStatus(StatusReceived))
                Finished(args, AuthenticationStatus.FailureStatus);
        }

        /// <summary>
        /// The delay runs on a separate background thread so the response thread is not blocked; a
        /// PollInterval of zero or less polls at once.
        /// </summary>
        private void PollStatus()
        {
            if (PollInterval > 0)
            {
                new Thread(() =>
                {
                    Thread.Sleep(PollInterval);
                    RequestStatus();
                }) {IsBackground = true, Name = "Poll Interval Delay"}.Start();
            }
            else
                RequestStatus();
        }

        private void Finished(ICommunicationResponse args, AuthenticationStatus status)
        {
            _callback.Invoke(ControlRegister, args, status);
        }

        internal AuthenticationControlRegister ControlRegister { get; }
        internal int PollInterval { get; set; }
        private bool _completedData;
        private ICommunicationResponse _pollArgs;
        private readonly StatusWaiter waiter;

        void RequestStatus()
        {
            if (!ControlRegister.ReadStatus(StatusReceived))
                Finished(_pollArgs, AuthenticationStatus.FailureStatus);
        }
    }
}
