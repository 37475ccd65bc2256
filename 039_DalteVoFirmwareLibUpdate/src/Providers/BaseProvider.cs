using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DalteVo.Firmware.LibFiles.Data;

namespace DalteVo.Firmware.LibUpdate.Providers
{
    [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
    abstract class BaseProvider : IDisposable
    {
        protected abstract Stream OnOpened(Stream stream, object[] args);

        protected BaseProvider(FileInformation fileInfo, params object[] args)
        {
            Info = fileInfo;
            Stream = OnOpened(fileInfo.Open(), args);
        }

        public virtual byte[] Read(int length)
        {
            var op = new byte[length];

            var count = Stream.Read(op, 0, length);

            return count == length ? op : op.Take(count).ToArray();
        }

        public virtual void Restart()
        {
            Stream.Seek(Info?.DataOffset ?? 0, SeekOrigin.Begin);
        }

        public FileInformation Info { get; private set; }
        public Stream Stream { get; private set; }


        public void Close()
        {
            Stream.Close();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Close();
        }


        public static BaseProvider GetProvider(FileType type, IFileInformation fileInfo)
        {
            switch (type)
            {
                case FileType.Binary:
                    return new BinaryProvider(fileInfo as FileInformation);
                case FileType.AesBinary:
                    return new AesBinaryProvider(fileInfo as FileInformation);

                case FileType.XteaBinary:
                    return new XteaBinaryProvider(fileInfo as FileInformation);
                default:
                    throw new ArgumentOutOfRangeException($"The file type {type} is not handled");
            }
        }

    }
}
