using System.IO;
using DalteVo.Firmware.LibFiles.Data;

namespace DalteVo.Firmware.LibUpdate.Providers
{
    class XteaBinaryProvider : BinaryProvider
    {
        public XteaBinaryProvider(FileInformation fileInfo)
            : base(fileInfo)
        {
        }

        protected override Stream OnOpened(Stream stream, object[] args)
        {
            return stream;
        }
    }
}
