using System.IO;
using DalteVo.Firmware.LibUSB;
using Xunit;

namespace BelnoRo.Tests.LibUSB
{
    public class WinUSBBootloaderTests
    {
        [Fact]
        public void ListingBootloadersFindsNoneWhereNoDeviceIsAttached()
        {
            Assert.Empty(WinUSBBootloader.GetDevices(Path.GetTempPath(), ".bin"));
        }
    }
}
