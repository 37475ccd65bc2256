using System;
using System.Security.Cryptography;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.CableUnlocker.StateProcesses
{
    /// <summary>
    /// Proves the device ID by decoding the encrypted copy, then writes it back re-encrypted with
    /// fresh random padding.
    /// </summary>
    internal class Unlock
    {
        #region --- Fields ---
        private volatile bool _busy;

        private readonly DeviceUnlocker _device;

        private FirmwareInformation _firmwareInformation;

        private readonly IProgressMonitor _progressMonitor;
        private readonly Action<CableUnlockInformation> _callback;
        #endregion

        #region --- Construction ---

        internal Unlock(DeviceUnlocker device, IProgressMonitor progressMonitor, Action<CableUnlockInformation> callback)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            _progressMonitor = progressMonitor;
            _device = device;
            _callback = callback;
        }

        #endregion

        #region --- Methods ---

        internal bool Start()
        {
            // Stops a second unlock from starting while one is running; Finish clears the flag on
            // failure.
            if (_busy)
            {
                return false;
            }
            _busy = true;
            CheckDevicePresent checkDevicePresent = new CheckDevicePresent(_device, ReceivedDeviceRegisterSet);
            bool started = checkDevicePresent.Start();
            if (started)
            {
                _progressMonitor?.StartStep("checking device");
            }
            return started;
        }

        private void ReceivedDeviceRegisterSet(object sender, DevPresentRegisterSet regSet)
        {
            if (regSet?.VendorID?.Value == 0x088D)
            {
                GetFirmwareVersions fwInfoRequester = new GetFirmwareVersions(_device, ReceivedFirmwareInformation);
                if (fwInfoRequester.Start())
                {
                    _progressMonitor?.StartStep("Retrieving firmware information");
                }
                else
                {
                    Finish(true);
                }
            }
            else
            {
                Finish(true);
            }
        }

        private void ReceivedFirmwareInformation(object sender, IFirmwareInformation info)
        {
            _progressMonitor?.FinishedStep();
            if ((info != null) && (info.VendorID != 0) &&(info.ProductID != 0))
            {
                // Cast assumes GetFirmwareVersions always delivers a FirmwareInformation; any
                // other type throws here.
                _firmwareInformation = (FirmwareInformation)info;
                if (_firmwareInformation.DeviceIDEncoded == null || _firmwareInformation.TeabKey == null)
                {
                    Finish(true);
                    return;
                }
                byte[] decodedDeviceId = Teab.Decode(_firmwareInformation.DeviceIDEncoded, _firmwareInformation.TeabKey);
                int deviceIdLength = _firmwareInformation.DeviceID.Length;
                // The decoded block must be at least as long as the plain device ID, or the
                // comparison below would run past its end.
                if (decodedDeviceId.Length < deviceIdLength)
                {
                    Finish(true);
                    return;
                }
                for (int i = 0; i < deviceIdLength; i++)
                {
                    if (decodedDeviceId[i] != _firmwareInformation.DeviceID[i])
                    {
                        Finish(true);
                        return;
                    }
                }
                // Only the bytes after the device ID are replaced; for example a 16-byte block
                // with a 12-byte ID gets 4 random bytes.
                byte[] padding = new byte[decodedDeviceId.Length - deviceIdLength];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(padding);
                }
                Array.Copy(padding, 0, decodedDeviceId, deviceIdLength, padding.Length);
                byte[] encodedId = Teab.Encode(decodedDeviceId, _firmwareInformation.TeabKey);
                _device.Registers.UnlockData.Write(encodedId, WriteDataStarted);

                _progressMonitor?.StartStep("unlocking");
            }
            else
            {
                Finish(true);
            }
        }

        private void WriteDataStarted(object sender, ISBSResponse args)
        {
            if (args.Success)
            {
                _progressMonitor?.Done();
                _callback?.Invoke(new CableUnlockInformation(true, _device, args));
            }
            else
            {
                Finish(true);
            }
        }

        private void Finish(bool dueToFailure)
        {
            // The busy flag is cleared only here, so it stays set after a successful unlock.
            _busy = false;
            if (!dueToFailure)
            {
                return;
            }
            _progressMonitor?.Done();
            _callback?.Invoke(new CableUnlockInformation( false, _device, BMSResponse.CreateFailure(_device.ChannelConfiguration)));
        }

        #endregion
    }
}
