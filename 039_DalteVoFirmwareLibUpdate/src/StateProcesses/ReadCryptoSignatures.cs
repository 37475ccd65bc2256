/*
 * Reads a device's cryptography configuration, HMAC signature and ECDSA signature through three
 * AuthControl requests, each started from the previous one's callback. It delivers them together
 * as one CryptoConfiguration. A read that fails or reports an authentication failure leaves its
 * value null but does not stop the chain. Only a request that cannot be started ends it with a
 * null result.
 */
namespace DalteVo.Firmware.LibUpdate.StateProcesses
{
    using System;
    using Atomics;
    using DalteVo.Firmware.LibFiles.Data;
    using RegisterTypes;

    /// <summary>
    /// Any of the three values is null when its read failed; the byte arrays are the references
    /// received from the reads.
    /// </summary>
    public class CryptoConfiguration
    {
        internal CryptoConfiguration(CryptographyConfiguration config, Byte[] hmac, Byte[] ecDsa)
        {
            Config = config;
            HmacSignature = hmac;
            EcDsaSignature = ecDsa;
        }

        public CryptographyConfiguration Config { get; }
        public Byte[] HmacSignature { get; }
        public Byte[] EcDsaSignature { get;  }
    }

    internal class ReadCryptoSignatures
    {
        private readonly AtomicAction<Object, CryptoConfiguration> _callback = new AtomicAction<Object, CryptoConfiguration>();

        private readonly Bootloader _bootloader;

        private CryptographyConfiguration _config;
        private Byte[] _hmac;
        private Byte[] _ecDsa;

        public ReadCryptoSignatures(Bootloader bootloader, Action<Object, CryptoConfiguration> callback)
        {
            _bootloader = bootloader;
            _callback.Set(callback);
        }

        internal Boolean Start()
        {
            // If this first request is not started, false is returned and _callback is never
            // invoked.
            return _bootloader.AuthControl.ReadConfig(ReceivedCryptoConfig);
        }

        private void ReceivedCryptoConfig(Object sender, ICommunicationResponse commResponse, AuthenticationStatus authStatus, CryptographyConfiguration crytpConfig)
        {
            // The value is kept only when both the transfer and the authentication succeeded;
            // either way the next read follows.
            if (commResponse.Success && !authStatus.Failure) _config = crytpConfig;
            if (!_bootloader.AuthControl.ReadHmac(ReceivedHmacSignature))
            {
                SendRegisterSet(false);
            }
        }

        private void ReceivedHmacSignature(Object sender, ICommunicationResponse commResponse, AuthenticationStatus authStatus, Byte[] hmacSignature)
        {
            if (commResponse.Success && !authStatus.Failure) _hmac = hmacSignature;
            if (!_bootloader.AuthControl.ReadSignature(ReceivedEcDsaSignature))
            {
                SendRegisterSet(false);
            }
        }

        private void ReceivedEcDsaSignature(Object sender, ICommunicationResponse commResponse, AuthenticationStatus authStatus, Byte[] ecdsaSignature)
        {
            if (commResponse.Success && !authStatus.Failure) _ecDsa = ecdsaSignature;

            // Reports success even when some or all of the three values stayed null.
            SendRegisterSet(true);
        }

        private void SendRegisterSet(Boolean sendData)
        {
            _callback.InvokeAndClear(this, sendData ? new CryptoConfiguration(_config, _hmac, _ecDsa) : null);
        }
    }
}
