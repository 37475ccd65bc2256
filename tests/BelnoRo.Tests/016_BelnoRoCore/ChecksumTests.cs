using System.Linq;
using System.Text;
using BelnoRo.Core.Checksums;
using Xunit;

namespace BelnoRo.Tests.Core
{
    public class ChecksumTests
    {
        private static readonly byte[] Check = Encoding.ASCII.GetBytes("123456789");

        [Fact]
        public void CrcsGiveTheCatalogueCheckValues()
        {
            Assert.Equal(0xF4, new ChecksumCRC8().CalculateStd(Check));
            Assert.Equal(0xBB3D, new ChecksumCRC16(ChecksumCRC16.PolynominalStandard).CalculateStd(Check));
            Assert.Equal(0xCBF43926u, new ChecksumCRC32(ChecksumCRC32.PolynomialStandard).CalculateStd(Check));
        }

        [Fact]
        public void ACcittChecksumContinuedAfterAPartGivesTheChecksumOfTheWhole()
        {
            var crc = new ChecksumCRC16Ccitt(0x1021);
            Assert.Equal(crc.CalculateStd(Check), crc.Calculate(crc.CalculateStd(Check.Take(4).ToArray()), Check.Skip(4).ToArray()));
        }
    }
}
