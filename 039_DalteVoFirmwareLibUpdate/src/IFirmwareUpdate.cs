/*
 * Declares the public operations of a firmware updater: reading version information, updating from
 * the default or a given file, downloading to a file location, the authentication, lock and
 * key-exchange commands, and a Windows Forms update dialog. Every operation returns a bool and
 * hands its outcome to a callback instead of returning it. Update, Download and the authentication
 * calls end with an optional startWaitTimeout that defaults to -1. The authentication callbacks
 * receive the raw ICommunicationResponse together with an AuthenticationStatus, and some add a
 * typed result.
 */
using DalteVo.Firmware.LibUpdate.Atomics;
using DalteVo.Firmware.LibUpdate.Lock;
using DalteVo.Firmware.LibUpdate.Providers;
using DalteVo.Firmware.LibUpdate.RegisterSets;
using DalteVo.Firmware.LibUpdate.RegisterTypes;
using DalteVo.Firmware.LibFiles;
using DalteVo.Firmware.LibFiles.Data;
using System;
using System.Threading;

namespace DalteVo.Firmware.LibUpdate
{
    public interface IFirmwareUpdate
    {
        bool GetVersionInformation(Action<object, IFirmwareInformation, ResultInformation> versionInfo);

        bool Update(IProgressMonitor progressMonitor,
                    Action<UpdateResult, ResultInformation> callback, int startWaitTimeout = -1);

        /// <summary>
        /// Takes an explicit IFileInformation, the same type that AvailableFirmwareFiles returns,
        /// instead of leaving the file choice to the implementation.
        /// </summary>
        bool Update(IFileInformation fileInfo, IProgressMonitor progressMonitor,
                    Action<UpdateResult, ResultInformation> callback, int startWaitTimeout = -1);


        bool Download(string fileLocation, IProgressMonitor progressMonitor,
                      Action<UpdateResult, ResultInformation> callback, int startWaitTimeout = -1);

        /// <summary>
        /// The callback carries the parsed CryptographyConfiguration alongside the raw response and
        /// status.
        /// </summary>
        bool ReadCryptoConfig(
            Action<object, ICommunicationResponse, AuthenticationStatus, CryptographyConfiguration> callback,
            int startWaitTimeout = -1);

        /// <summary>
        /// HMAC checking takes a raw key as bytes, while the ECDSA variant below takes the public
        /// key as a string. Both report a bool in the callback.
        /// </summary>
        bool ReadHmacSignature(byte[] key,
                               Action<object, ICommunicationResponse, AuthenticationStatus, bool> callback,
                               int startWaitTimeout = -1);

        bool ReadEcDsaSignature(string publicKey,
                                Action<object, ICommunicationResponse, AuthenticationStatus, bool> callback,
                                int startWaitTimeout = -1);

        bool Authenticate(byte[] key,
                          Action<object, ICommunicationResponse, AuthenticationStatus> callback,
                          int startWaitTimeout = -1);

        bool Unlock(byte[] key, Action<object, ICommunicationResponse, AuthenticationStatus> callback,
                    int startWaitTimeout = -1);

        bool Lock(Action<object, ICommunicationResponse, AuthenticationStatus> callback,
                  int startWaitTimeout = -1);

        bool KeyExchange(Action<object, ICommunicationResponse, AuthenticationStatus> callback,
                         int startWaitTimeout = -1);

        /// <summary>
        /// Takes two separate byte arrays, secondHalf and finalHash, rather than a single secret
        /// buffer.
        /// </summary>
        bool WriteSecret(byte[] secondHalf, byte[] finalHash,
                         Action<object, ICommunicationResponse, AuthenticationStatus> callback,
                         int startWaitTimeout = -1);


        /// <summary>
        /// The disableFormClose flag and the resultNotification callback, which takes two strings
        /// and a bool, are handed to the returned form.
        /// </summary>
        System.Windows.Forms.Form GetUpdateForm(bool disableFormClose, Action<string, string, bool> resultNotification);

        IFileInformation[] AvailableFirmwareFiles { get; }
    }
}
