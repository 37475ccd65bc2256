using System.Collections.Generic;
using System.Linq;
using DalteVo.Firmware.LibUpdate.Atomics;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes.AuthProcessors
{
    /// <summary>
    /// Reads a multi-part block: it polls status, reads a data part whenever the status has data,
    /// and stops when the device reports completion or failure.
    /// </summary>
    class DataBlockReader
    {
        private readonly ByteArrayRegister _dataReg;
        private readonly List<byte> _receivedData = new List<byte>();
        private readonly AtomicInt _partLength = new AtomicInt();
        /// <summary>
        /// Stays null until completion, so callers get null data on failure. Nothing resets it, so
        /// each instance serves one read.
        /// </summary>
        public byte[] _completeData;
        private readonly System.Action<object, ICommunicationResponse, AuthenticationStatus, byte[]> _callback;

        internal DataBlockReader(AuthenticationControlRegister ctrlReg, ByteArrayRegister dataReg,
                System.Action<object, ICommunicationResponse, AuthenticationStatus, byte[]> callback)
        {
            ControlRegister = ctrlReg;
            _dataReg = dataReg;
            _callback = callback;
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
                // The part length from this status decides how many bytes of the next data read
                // are kept.
                _partLength.Set(status.PartLength);

                // Completion counts only once no data is left pending; until then the reader keeps
                // polling status.
                if (!status.HasData && status.HasCompleted)
                    _completeData = _receivedData.ToArray();
                else if (!status.HasData)
                    res &= ControlRegister.ReadStatus(StatusReceived);
                else
                    res &= _dataReg.Read(DataReceived);
            }

            if (!res || _completeData != null)
                Finished(args, status);
        }
        private void DataReceived(object sender, ICommunicationResponse args)
        {
            if (!args.Success)
            {
                Finished(args, AuthenticationStatus.FailureStatus);
                return;
            }

            // Takes only the valid prefix: with a part length of 5 and a 32-byte register, 27
            // padding bytes are dropped.
            _receivedData.AddRange(_dataReg.Value.Take(_partLength));

            if (!ControlRegister.ReadStatus(StatusReceived))
                Finished(args, AuthenticationStatus.FailureStatus);
        }
        private void Finished(ICommunicationResponse args, AuthenticationStatus status)
        {
            _callback.Invoke(ControlRegister, args, status, _completeData);
        }

        internal AuthenticationControlRegister ControlRegister { get; }
    }
}
