/*
 * Serializes register reads and writes for a USB bootloader channel onto one background thread.
 * The constructor loads programming parameters from a settings file in the firmware directory and
 * requests version information, raising FirmwareInformationUpdated when it arrives. Prepare starts
 * the worker, which takes packets from a blocking queue and has each packet carry out its own
 * communication with this instance. Dispose closes the channel and cancels the token, which stops
 * the worker and turns DeviceConnected false. ResetCommunication drains the packets still waiting
 * and fails each one's callback.
 */
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.DeviceParameters;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;
using DalteVo.Firmware.LibUpdate;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using DalteVo.Firmware.LibFiles.WebData;

namespace DalteVo.Firmware.LibUSB
{
    public class WinUSBBootloader : Bootloader
    {
        private bool _disposed;
        private BlockingCollection<CommunicationPacket> _queue = new BlockingCollection<CommunicationPacket>();

        private Thread? _thread;
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();

        public WinUSBBootloader(string firmwareDirectory, string fileExtension, ZalbenoBootloader communication, string settingsFileName = "settings.xml")
        {
            FirmwareDirectory = firmwareDirectory;
            FileExtension = fileExtension;
            Channel = communication;

            try
            {
                // If the settings file is absent, the FileNotFoundException is swallowed and
                // ProgrammingParameters stays null; any other load error propagates out of the
                // constructor.
                var loadInfo = WebDataCollection<Stm32Parameters, SecureBootloaderParameters>.LoadFile(Path.Combine(FirmwareDirectory, settingsFileName));
#pragma warning disable CS8603
                ProgrammingParameters = loadInfo.ProgrammingParam;
#pragma warning restore CS8603
            }
            catch (FileNotFoundException) { }

            GetVersionInformation((o, info, result)
                => OnFirmwareInformationUpdated(info));
        }

        public event EventHandler FirmwareInformationUpdated;

        protected virtual void OnFirmwareInformationUpdated(IFirmwareInformation information)
        {
            this.FirmwareInformationUpdated?.Invoke(this, EventArgs.Empty);
        }

        public sealed override string FirmwareDirectory { get; }

        public override string FileExtension { get; }

        public override bool MustReturnToApplication => false;

        public override IProgrammingParameters ProgrammingParameters { get; }

        public override bool UseLargeBlockExtension => false;

        public override void Prepare()
        {
            // Once a worker has been started, further calls return without creating another;
            // _thread is never cleared in this class.
            if (_thread is not null)
                return;

            // A fresh queue and token are created together so the worker waits on a token that has
            // not already been cancelled.
            _queue = new BlockingCollection<CommunicationPacket>();
            _tokenSource = new CancellationTokenSource();

            // A background thread does not keep the process alive on exit.
            _thread = new Thread(Run)
            {
                Name = "USB Communication Thread",
                IsBackground = true
            };
            _thread.Start();
        }

        public override bool Read(IRegister reg, Action<object, ICommunicationResponse> callback)
        {
            // With an unbounded queue and a timeout of -1 the add succeeds at once. A cancelled
            // token makes TryAdd throw OperationCanceledException rather than return false.
            return _queue.TryAdd(new CommunicationPacket(reg.RegAddress, reg.Length, callback), -1, _tokenSource.Token);
        }

        public override bool Write(IRegister reg, Action<object, ICommunicationResponse> callback)
        {
            // Unlike Read, the packet carries the register's raw write value instead of its
            // length.
            return _queue.TryAdd(new CommunicationPacket(reg.RegAddress, reg.RawWriteValue, callback), -1, _tokenSource.Token);
        }

        public override void ResetCommunication()
        {
            // TryTake without a timeout returns false as soon as the queue is empty. Each pending
            // packet gets UnknownError through its callback.
            while (_queue.TryTake(out var packet))
            {
                packet?.Callback?.Invoke(this, new CommunicationResponse(packet, FailureCode.UnknownError));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path does any work, and a second call returns at once.
            if (_disposed || !disposing)
                return;

            _disposed = true;
            Channel.Dispose();

            if (_tokenSource != null && !_tokenSource.IsCancellationRequested)
            {
                _tokenSource.Cancel();
            }
        }

        private void Run()
        {
            CommunicationPacket? packetData = null;

            try
            {
                // Blocks until a packet arrives. Cancellation throws OperationCanceledException,
                // which ends the loop in the handler below. packetData keeps the last packet
                // taken, if any.
                while (_queue.TryTake(out packetData, -1, _tokenSource.Token))
                {
                    try
                    {
                        // A failure here is reported for this packet only, and the loop continues.
                        // Once cancellation is requested, the filter lets the exception escape to
                        // the outer handlers, which ends the thread.
                        packetData.DoCommunication(this);
                    }
                    catch (Exception e) when (!_tokenSource.IsCancellationRequested)
                    {
                        ShowException(e);
                        packetData?.Callback?.Invoke(this, new CommunicationResponse(packetData, FailureCode.DeviceConnectionLost));
                    }
                }
            }
            catch (NullReferenceException e)
            {
                ShowException(e);
                packetData?.Callback?.Invoke(this, new CommunicationResponse(packetData, FailureCode.DeviceConnectionLost));
            }
            catch (OperationCanceledException)
            {
                packetData?.Callback?.Invoke(this, new CommunicationResponse(packetData, FailureCode.DeviceConnectionLost));
            }
            catch (Exception e)
            {
                ShowException(e);
                packetData?.Callback?.Invoke(this, new CommunicationResponse(packetData, FailureCode.DeviceConnectionLost));
            }
        }

        /// <summary>
        /// Has no body, so exceptions passed here are dropped.
        /// </summary>
        internal void ShowException(Exception ex)
        {
        }

        internal void AddException(Exception ex)
        {
        }

        public override void ClearInternalExceptions()
        {
        }

        public override void ShowInternalExceptions(string msg, string title)
        {
        }

        public ZalbenoBootloader Channel { get; }

        /// <summary>
        /// True until Dispose cancels the token. Prepare's new token only replaces it while no
        /// worker exists.
        /// </summary>
        public override bool DeviceConnected => !_tokenSource.IsCancellationRequested;

        public static WinUSBBootloader[] GetDevices(string firmwareDirectory, string fileExtension)
        {
            // Builds one instance per bootloader channel found. Each construction loads the
            // settings and requests version information.
            return ZalbenoBootloader.GetBootloaders().Select((bl) =>
            {
                return new WinUSBBootloader(firmwareDirectory, fileExtension, bl);
            }).ToArray();
        }
    }
}
