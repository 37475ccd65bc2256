using System;
using System.Linq;
using System.Runtime.InteropServices;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibUpdate.RegisterSets;
using DalteVo.Firmware.LibUpdate.RegisterTypes.AuthProcessors;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes
{
    /// <summary>
    /// Runs the authentication commands: a command is written here, its data goes through
    /// DataRegister in blocks, and reading this register gives the AuthenticationStatus.
    /// </summary>
    class AuthenticationControlRegister : ByteArrayRegister
    {
        private static readonly ushort StatusLength = (ushort)Marshal.SizeOf(typeof(AuthenticationStatus));

        internal AuthenticationControlRegister(IParentDevice dev) : base(dev, Registers.AuthenticationControl)
        {
            DataRegister = new ByteArrayRegister(dev, Registers.AuthenticationData);
        }

        public override ushort Length => StatusLength;

        internal ByteArrayRegister DataRegister { get; }

        internal bool ReadStatus(Action<object, ICommunicationResponse, AuthenticationStatus> callback)
        {
            return Read((sender, args) =>
            {
                var status = AuthenticationStatus.FailureStatus;
                if (args.Success && Value?.Length >= StatusLength)
                    Utils.ByteArrayToStructure(Value, out status);
                callback(this, args, status);
            });
        }

        internal bool ReadConfig(Action<object, ICommunicationResponse, AuthenticationStatus, CryptographyConfiguration> callback)
        {
            var reader = new StructBlockReader<AuthenticationCryptoConfig>(this, DataRegister, default(AuthenticationCryptoConfig),
                (o, args, status, config) => callback(o, args, status, new CryptographyConfiguration(config)));
            return Command(AuthCommand.ReadConfig, reader.CommandReceived);
        }

        internal bool ReadHmac(Action<object, ICommunicationResponse, AuthenticationStatus, byte[]> callback)
            => Command(AuthCommand.HmacSignature, new DataBlockReader(this, DataRegister, callback).CommandReceived);

        internal bool ReadSignature(Action<object, ICommunicationResponse, AuthenticationStatus, byte[]> callback)
            => Command(AuthCommand.GetSignature, new DataBlockReader(this, DataRegister, callback).CommandReceived);

        /// <summary>
        /// Reads the session secret the device offers; WriteSecret masks with it.
        /// </summary>
        internal bool StartKeyExchange(Action<object, ICommunicationResponse, AuthenticationStatus, byte[]> callback)
            => Command(AuthCommand.KeyExReadSecret, new DataBlockReader(this, DataRegister, callback).CommandReceived);

        internal bool Authenticate(byte[] key, Action<object, ICommunicationResponse, AuthenticationStatus> callback)
            => Command(AuthCommand.Authenticate, key, callback);

        internal bool Unlock(byte[] key, Action<object, ICommunicationResponse, AuthenticationStatus> callback)
            => Command(AuthCommand.Unlock, key, callback);

        internal bool Lock(Action<object, ICommunicationResponse, AuthenticationStatus> callback)
            => Command(AuthCommand.Lock, new DataBlockWriter(this, DataRegister, new byte[0], callback).CommandReceived);

        /// <summary>
        /// Sends the second half of the split secret, masked with the session key when a key
        /// exchange gave one, followed by the hash of the whole secret.
        /// </summary>
        internal bool WriteSecret(byte[] session, byte[] secondHalf, byte[] finalHash, Action<object, ICommunicationResponse, AuthenticationStatus> callback)
        {
            var half = session == null || session.Length == 0 ? secondHalf : secondHalf.Select((b, i) => (byte)(b ^ session[i % session.Length]));
            return Command(AuthCommand.WriteSecret, half.Concat(finalHash).ToArray(), callback);
        }

        private bool Command(AuthCommand command, Action<object, ICommunicationResponse> sent)
            => Write(Utils.StructureToByteArray(new SimpleAuthCommand { Command = command }), sent);

        private bool Command(AuthCommand command, byte[] data, Action<object, ICommunicationResponse, AuthenticationStatus> callback)
        {
            var writer = new DataBlockWriter(this, DataRegister, data, callback);
            return Write(Utils.StructureToByteArray(new ComplexAuthCommand { Command = command, DataLength = (uint)data.Length }), writer.CommandReceived);
        }
    }
}
