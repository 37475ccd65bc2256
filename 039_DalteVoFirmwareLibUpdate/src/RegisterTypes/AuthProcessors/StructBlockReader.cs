using System;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes.AuthProcessors
{
    /// <summary>
    /// Reads a block and converts it into a struct of type T.
    /// </summary>
    class StructBlockReader<T> where T:struct
    {
        private readonly DataBlockReader _reader;
        private T _struct;
        private readonly Action<object, ICommunicationResponse, AuthenticationStatus, T> _callback;

        internal StructBlockReader(AuthenticationControlRegister ctrlReg, ByteArrayRegister dataReg, T str,
                                    Action<object, ICommunicationResponse, AuthenticationStatus, T> callback)
        {
            _reader = new DataBlockReader(ctrlReg, dataReg, DataBlockReceived);
            _struct = str;
            _callback = callback;
        }

        internal void CommandReceived(object sender, ICommunicationResponse args)
        {
            _reader.CommandReceived(sender, args);
        }

        private void DataBlockReceived(object sender, ICommunicationResponse args, AuthenticationStatus status, byte[] data)
        {
            // On failure or missing data the struct passed to the constructor is returned
            // unchanged, so callers always get a value.
            if(args.Success && data!=null)
                Utils.ByteArrayToStructure(data, out _struct);

            _callback.Invoke(_reader.ControlRegister, args, status, _struct);
        }
    }
}
