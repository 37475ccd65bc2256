/*
 * Reads and writes the fixed 1024-byte info block at the start of a firmware file, which holds the
 * file name, VID/PID, hardware revision range, version and crypto header length, with the firmware
 * data following it. WriteInfo and ReadInfo must keep the same field order, because BinaryWriter
 * and BinaryReader add no field tags. The constructor reads the block once, and Open later reopens
 * the file positioned past it. Equality, hashing and ordering work on the parsed header values.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;


namespace DalteVo.Firmware.LibFiles.Data
{
  public class FileInformation : IFileInformation, IEquatable<IFileInformation>,
      IComparable<FileInformation>
  {
    /// <summary>
    /// A constant that states the current block version 
    /// </summary>
    public const Int32 FirmwareInfoBlockVersion = 1;

    /// <summary>
    /// The predefined size of the info block
    /// </summary>
    public const UInt32 FirmwareInfoBlockSize = 1024;



    /// <summary>
    /// Stores the full path so that Open still works if the working directory changes, then parses
    /// the header from a stream that is closed before returning.
    /// </summary>
    public FileInformation(string fileName)
    {
      FilePath = Path.GetFullPath(fileName);
      using (var fs = File.OpenRead(fileName))
      {
        ReadInfo(fs);
      }
    }



    /// <summary>
    /// The caller owns the returned stream and must dispose it, and reads start at the data at
    /// offset 1024.
    /// </summary>
    public FileStream Open()
    {
      var fs = File.OpenRead(FilePath);
      SkipInfoBlock(fs);
      return fs;
    }

    private static void SkipInfoBlock(FileStream fs)
    {
      fs.Seek(FirmwareInfoBlockSize, SeekOrigin.Begin);
    }



    public int DataOffset => (int)FirmwareInfoBlockSize;



    #region IFileInformation implementation

    public int InfoVersion { get; private set; }

    public string FileName { get; private set; }

    public string FilePath { get; }

    public UInt16 VID { get; private set; }

    public UInt16 PID { get; private set; }

    public HardwareRevision FromHardware { get; private set; }

    public HardwareRevision ToHardware { get; private set; }

    public UInt16 RawVersion { get; private set; }

    public Version Version
    {
      // The high byte is the major version and the low byte the minor, so RawVersion 0x0203 gives
      // 2.3.
      get { return new Version(RawVersion >> 8, RawVersion & 0xFF); }
    }

    public int CryptoHeaderLength { get; private set; }

    #endregion



    /// <summary>
    /// The BinaryWriter is not disposed, because disposing it would close fs, and the stream is
    /// left at offset 1024, ready for the data.
    /// </summary>
    public static void WriteInfo(FileStream fs, ApplicationInfo info, IOutputWriter writer)
    {
      if (fs.Position != 0)
        throw new ArgumentException("File stream not at the beginning");

      var bw = new BinaryWriter(fs);
      bw.Write(FirmwareInfoBlockVersion);
      // BinaryWriter stores the name with a length prefix, which ReadString expects.
      bw.Write(Path.GetFileNameWithoutExtension(info.OutputFile) ?? info.OutputFile);
      bw.Write(info.VID);
      bw.Write(info.PID);
      bw.Write(info.FromHardware.Raw);
      bw.Write(info.ToHardware.Raw);
      bw.Write(info.RawVersion);
      bw.Write(writer.CryptoHeaderLength);
      bw.Flush();

      // Advance extra space
      fs.Seek(FirmwareInfoBlockSize, SeekOrigin.Begin);
    }

    /// <summary>
    /// InfoVersion is read but not checked before the remaining fields are parsed.
    /// </summary>
    public void ReadInfo(FileStream fs)
    {
      if (fs.Position != 0)
        throw new ArgumentException("File stream not at the beginning of the stream");

      var br = new BinaryReader(fs);

      InfoVersion = br.ReadInt32();
      FileName = br.ReadString();
      VID = br.ReadUInt16();
      PID = br.ReadUInt16();
      // Three bytes are read for each revision, so they must match what Raw wrote.
      FromHardware = new HardwareRevision(br.ReadBytes(3));
      ToHardware = new HardwareRevision(br.ReadBytes(3));
      RawVersion = br.ReadUInt16();
      CryptoHeaderLength = br.ReadInt32();

      SkipInfoBlock(fs);
    }



    public bool Equals(IFileInformation other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;

      // InfoVersion, FilePath and CryptoHeaderLength are not compared, so the same firmware stored
      // at two paths is equal.
      return string.Equals(FileName, other.FileName, StringComparison.InvariantCulture) && VID == other.VID
          && PID == other.PID && Equals(FromHardware, other.FromHardware)
          && Equals(ToHardware, other.ToHardware) && Version == other.Version;
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // An instance of a derived type is never equal to an instance of this type.
      return obj.GetType() == GetType() && Equals((FileInformation)obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = FileName != null ? StringComparer.InvariantCulture.GetHashCode(FileName) : 0;
        hashCode = (hashCode * 397) ^ VID.GetHashCode();
        hashCode = (hashCode * 397) ^ PID.GetHashCode();
        hashCode = (hashCode * 397) ^ (FromHardware != null ? FromHardware.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (ToHardware != null ? ToHardware.GetHashCode() : 0);
        // RawVersion is hashed because Version is derived only from it, which keeps the hash
        // consistent with Equals.
        hashCode = (hashCode * 397) ^ RawVersion.GetHashCode();
        return hashCode;
      }
    }

    public static bool operator ==(FileInformation left, FileInformation right)
    {
      // object.Equals handles null operands before calling the virtual Equals.
      return Equals(left, right);
    }

    public static bool operator !=(FileInformation left, FileInformation right)
    {
      return !Equals(left, right);
    }


    public int CompareTo(FileInformation other)
    {
      // Both ushorts are promoted to int, so the difference cannot overflow, and the order uses
      // the version only.
      return RawVersion - other.RawVersion;
    }

    public override string ToString()
    {
      // VID 0x1A2B prints as 1A2B, padded to four hex digits.
      return $"v{Version} - (FromRev: {FromHardware} - ToRev: {ToHardware}) - ({VID:X4}:{PID:X4})";
    }
  }
}
