/*
 * Resolves a path to its full form and reports on the drive it lives on. It tells whether the
 * drive is a fixed disk, and ToString gives the path with the drive type, file system format and
 * free space.
 */
using System.IO;

namespace BelnoRo.Core.Windows
{
    /// <summary>Path converter/analyser.</summary>
    public sealed class PathInformation
    {
        private readonly string _path;

        private readonly DriveInfo _driveInfo;
        private DirectoryInfo _directoryInfo;
        private FileInfo _fileInfo;

        public PathInformation(string path)
        {
            _path = Path.GetFullPath(path);
            // The drive comes from the path's directory. For a root such as C:\, GetDirectoryName
            // returns null, so the path itself is used.
            _driveInfo = new DriveInfo(Path.GetDirectoryName(_path) ?? _path);
            _directoryInfo = new DirectoryInfo(Path.GetDirectoryName(_path) ?? _path);
            _fileInfo = new FileInfo(_path);
        }

        public bool IsFixedDisk
        {
            get { return _driveInfo.DriveType == DriveType.Fixed; }
        }

        public override string ToString()
        {
            // DriveFormat and AvailableFreeSpace query the drive, so this throws when the drive is
            // not ready.
            return Utils.Format("Directory Info: {0} (Type: {1}, Format: {2}, Free Space: {3})", _path, _driveInfo.DriveType, _driveInfo.DriveFormat, _driveInfo.AvailableFreeSpace);
        }
    }
}
