using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibUpdate;
using DalteVo.Firmware.LibUpdate.Communication;
using DalteVo.Firmware.LibUpdate.RegisterTypes;
using Xunit;
using static BelnoRo.Tests.Callback;

namespace BelnoRo.Tests.LibUpdate
{
    public class BootloaderTests : IDisposable
    {
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly byte[] _image = new byte[PlayedBootloader.ApplicationSize];
        private readonly PlayedBootloader _device;

        public BootloaderTests()
        {
            new Random(7).NextBytes(_image);
            using (var writer = new BinaryWriter(File.Create(Path.Combine(_dir, "app.fwbin"))))
            {
                // the update file's header: version, name, VID, PID, hardware range, v1.0, no crypto header
                writer.Write(1);
                writer.Write("app");
                writer.Write((ushort)0x42);
                writer.Write((ushort)0x42);
                writer.Write(new byte[] { 0, 0, 0, 9, 9, 9 });
                writer.Write((ushort)0x0100);
                writer.Write(0);
                writer.Seek((int)FileInformation.FirmwareInfoBlockSize, SeekOrigin.Begin);
                writer.Write(_image);
            }
            _device = new PlayedBootloader(_dir);
            var read = new ManualResetEventSlim();
            Assert.True(_device.GetVersionInformation((o, info, result) => read.Set()));
            Assert.True(read.Wait(10000));
        }

        public void Dispose() => Directory.Delete(_dir, true);

        private static UpdateResult Run(Func<Action<UpdateResult, ResultInformation>, bool> start) => Wait<UpdateResult>(done => start((result, info) => done(result)));

        [Fact]
        public void UpdateWritesTheWholeImage()
        {
            var file = _device.AvailableFirmwareFiles.Single();
            Assert.Equal(UpdateResult.Success, Run(done => _device.Update(file, _device.CreateProgressMonitor("update"), done)));
            Assert.Equal(_image, _device.Flash.Skip((int)PlayedBootloader.StartAddress));
        }

        [Fact]
        public void DownloadReadsTheApplicationIntoTheRequestedFile()
        {
            _image.CopyTo(_device.Flash, PlayedBootloader.StartAddress);
            var target = Path.Combine(_dir, "read.bin");
            Assert.Equal(UpdateResult.Success, Run(done => _device.Download(target, null, done)));
            Assert.Equal(_image, File.ReadAllBytes(target));
        }

        [Fact]
        public void UpdateFailsWhenTheDeviceRefusesToErase()
        {
            _device.RefusedCommand = 1;
            Assert.Equal(UpdateResult.ProgrammingFailure, Run(done => _device.Update(_device.AvailableFirmwareFiles.Single(), null, done)));
        }

        [Fact]
        public void UpdateReportsAFailureWhenTheDeviceDoesNotAnswer()
        {
            var silent = new SilentBootloader(_dir);
            Assert.Equal(UpdateResult.ProgrammingFailure, Run(done => silent.Update(null, done)));
        }

        [Fact]
        public void StatusWaitReportsAFailureWhenTheStatusCannotBeReadAgain()
        {
            var device = new OnceReadBootloader(_dir);
            const BindingFlags inside = BindingFlags.NonPublic | BindingFlags.Instance;
            var library = typeof(Bootloader).Assembly;
            var register = Activator.CreateInstance(library.GetType("DalteVo.Firmware.LibUpdate.RegisterTypes.AuthenticationControlRegister"), inside, null, new object[] { device }, null);
            var waiter = Activator.CreateInstance(library.GetType("DalteVo.Firmware.LibUpdate.RegisterTypes.AuthProcessors.StatusWaiter"), inside, null, new[] { register, 10 }, null);

            // the device answers the first read with state Finished, not Calculating, and refuses the next
            var status = Wait<AuthenticationStatus>(done =>
            {
                waiter.GetType().GetMethod("Start", inside).Invoke(waiter, new object[] { new Action<object, ICommunicationResponse, AuthenticationStatus>((o, args, s) => done(s)), AuthState.Calculating, AuthStatus.Ignore });
                return true;
            });
            Assert.Equal(AuthStatus.Failed, status.Status);
        }

        /// <summary>
        /// A device that answers the first register read and refuses every later one.
        /// </summary>
        private class OnceReadBootloader : PlayedBootloader
        {
            private int _reads;

            internal OnceReadBootloader(string firmwareDirectory) : base(firmwareDirectory)
            {
            }

            public override bool Read(IRegister reg, Action<object, ICommunicationResponse> callback) => Interlocked.Increment(ref _reads) == 1 && base.Read(reg, callback);
        }

        /// <summary>
        /// A device that answers no register read.
        /// </summary>
        private class SilentBootloader : PlayedBootloader
        {
            internal SilentBootloader(string firmwareDirectory) : base(firmwareDirectory)
            {
            }

            public override bool Read(IRegister reg, Action<object, ICommunicationResponse> callback)
            {
                callback(this, new BaseResponse(FailureCode.DeviceNak, reg.RegAddress, null, null));
                return true;
            }
        }
    }
}
