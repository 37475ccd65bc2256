/*
 * Static helpers shared across the program: binary marshalling of structs and big-endian integers,
 * hex hashing, file and directory checks that also open access to everyone, time and unit
 * conversions, tolerant image comparison, list and enumerable extensions, and thread creation that
 * applies the thread language. The members hold no shared mutable state beyond the MemCpy
 * delegate, which the static constructor binds before any member runs. File and ACL helpers chain
 * together: CreatePublicDirectory, OpenPublicFile and CopyFile all finish by calling
 * AddFullAccessToEveryone. Failures are often logged through Logger and turned into false, a
 * default value or the unformatted text rather than thrown.
 */
using BelnoRo.Core.Logging;
using BelnoRo.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace BelnoRo.Core
{
    /// <summary>
    /// Stateless extension and helper methods; the static fields are either readonly tables or the
    /// one delegate set in the static constructor.
    /// </summary>
    public static class Utils
    {

        private static readonly Version WindowsXP = new Version(5, 1);
        /// <summary>
        /// Version 6.0 is the cut-off used by DefaultHashLength and GenerateRandomHash to choose
        /// SHA-256 over MD5.
        /// </summary>
        private static readonly Version WindowsVista = new Version(6, 0);

        /// <summary>
        /// Pointer signature matching the non-public Buffer.Memcpy overload bound below:
        /// destination, source, byte count.
        /// </summary>
        public unsafe delegate void MemCpyDelegate(byte* dst, byte* src, int len);
        public static MemCpyDelegate MemCpy;

        /// <summary>
        /// Unit suffixes indexed by the scaling level reached in _ToUnitString; the last entry caps
        /// the level, so values beyond it stay in the largest unit.
        /// </summary>
        private static readonly string[] FrequencyUnits = new[] { "Hz", "KHz", "MHz", "GHz" };
        private static readonly string[] ByteUnits = new[] { "B", "KB", "MB", "GB" };

        /// <summary>
        /// Runs once before first use of Utils and binds MemCpy by reflection to the non-public
        /// static Buffer.Memcpy(byte*, byte*, int).
        /// </summary>
        static unsafe Utils()
        {
            MethodInfo mi = typeof(Buffer).GetMethod("Memcpy", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(byte*), typeof(byte*), typeof(int) }, null);
            // Create a delegate to the MethodInfo.
            MemCpy = (MemCpyDelegate)Delegate.CreateDelegate(typeof(MemCpyDelegate), mi);
        }

        /// <summary>
        /// Copies a struct into a new byte array sized by Marshal.SizeOf, using the marshalled
        /// layout rather than the managed one; the buffer is pinned only while StructureToPtr
        /// writes into it.
        /// </summary>
        public static byte[] StructureToByteArray<T>(T obj) where T : struct
        {
            byte[] buffer = new byte[Marshal.SizeOf(typeof(T))];
            GCHandle h = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(obj, h.AddrOfPinnedObject(), false);
            }
            finally
            {
                if (h.IsAllocated)
                {
                    h.Free();
                }
            }
            return buffer;
        }

        /// <summary>
        /// Returns -1 and a default T for a null array, otherwise 0; an access violation while
        /// reading also yields a default T but still returns 0, so callers cannot tell it from a
        /// real read.
        /// </summary>
        [SecurityCritical]
        public static int ByteArrayToStructure<T>(byte[] bytearray, out T output) where T : struct
        {
            if (bytearray == null)
            {
                output = new T();
                return -1;
            }

            GCHandle h = GCHandle.Alloc(bytearray, GCHandleType.Pinned);
            try
            {
                output = (T)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(T));
            }
            catch (AccessViolationException)
            {
                output = new T();
            }
            finally
            {
                if (h.IsAllocated)
                {
                    h.Free();
                }
            }
            return 0;
        }

        /// <summary>
        /// Produces 32 uppercase hex characters from the ASCII bytes of the input; characters
        /// outside ASCII encode as '?' before hashing.
        /// </summary>
        public static string GenerateMD5Hash(string input)
        {
            // Create a new instance of the MD5CryptoServiceProvider object.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5Hasher.ComputeHash(data);

            // Create a new Stringbuilder to collect the bytes and create a string.
            var sBuilder = new System.Text.StringBuilder();

            foreach (var b in hash)
            {
                // Convert the integer value to uppercase hexadecimal string.
                sBuilder.Append(b.ToString("X2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// Returns 64 lowercase hex characters with no separator, unlike GenerateMD5Hash, which is
        /// uppercase.
        /// </summary>
        public static string GenerateSHA256Hash(string input)
        {
            SHA256 hasher = SHA256.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = hasher.ComputeHash(data);

            // Clears the encoded copy of the input once the hash has been computed.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0;
            }

            // Return the hexadecimal string.
            return hash.ToAsciiArray("", "x2");
        }

        /// <summary>
        /// Hex length of GenerateRandomHash output on this OS: SHA-256 gives 32 bytes, which is 64
        /// characters, and MD5 gives 16 bytes, which is 32 characters.
        /// </summary>
        public static int DefaultHashLength
        {
            get
            {
                if (Environment.OSVersion.Version >= WindowsVista)
                {
                    return 64;
                }

                return 32;
            }
        }

        /// <summary>
        /// Hashes the computer name, user name and current UTC time; BitConverter yields
        /// "AB-CD-..." and removing the dashes leaves uppercase hex of DefaultHashLength
        /// characters.
        /// </summary>
        public static string GenerateRandomHash()
        {
            HashAlgorithm alg;

            if (Environment.OSVersion.Version >= WindowsVista)
            {
                alg = new SHA256CryptoServiceProvider();
            }
            else
            {
                alg = new MD5CryptoServiceProvider();
            }
            var info = SystemInformation.ComputerName + SystemInformation.UserName + DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Convert the string into an array of UTF-8 encoded bytes.
            var inputBytes = System.Text.Encoding.UTF8.GetBytes(info);
            var outputBytes = alg.ComputeHash(inputBytes);

            return BitConverter.ToString(outputBytes).Replace("-", "");
        }

        /// <summary>
        /// Leading zeros of the serial are dropped: ("Pump", "000123") gives "Pump 123", and a null
        /// serial gives just the product name.
        /// </summary>
        internal static string GetUniqueIdentifier(string productName, string serialString)
        {
            if (serialString != null)
            {
                return productName + " " + serialString.TrimStart('0');
            }

            return productName;
        }

        /// <summary>
        /// Needs at least one open form, because the answer is taken from the first entry in
        /// Application.OpenForms.
        /// </summary>
        internal static bool CheckIfMainThread()
        {
            // Must be called the MainThread to work properly
            return !Application.OpenForms[0].InvokeRequired;
        }

        /// <summary>
        /// Makes a deep copy by a BinaryFormatter round trip through memory; the serializable check
        /// uses the static type T and runs before the null check, so a null of a non-serializable T
        /// still throws.
        /// </summary>
        public static T Clone<T>(this T source)
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serialization.", nameof(source));
            }

            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (Stream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                // The stream must be rewound to the start, or Deserialize would read from the end
                // of what was just written.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Returns true only when this call created the directory, but the everyone-access rule is
        /// applied to existing directories too when requested.
        /// </summary>
        public static bool CreatePublicDirectory(string path, bool addAccessForAll)
        {
            var created = false;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                created = true;
            }

            if (addAccessForAll)
            {
                Utils.AddFullAccessToEveryone(path);
            }

            return created;
        }

        /// <summary>
        /// Test if the directory is accessible and writable.
        /// </summary>
        /// <param name="path">Path of the directory.</param>
        /// <returns>True if directory is fully accessible. False if directory is not accessible.</returns>
        public static bool DirectoryWritable(string path)
        {
            // Uses a random-hash name so the probe file is unlikely to clash with a real file in
            // the directory.
            var guid = Utils.GenerateRandomHash() + ".tmp";
            var testPath = Path.Combine(path, guid);

            try
            {
                // Writing one byte checks that data can actually be written, not only that an
                // empty file can be created.
                using (var stream = File.Create(testPath))
                {
                    stream.WriteByte(0x01);
                }

                File.Delete(testPath);
                return true;
            }
            catch (Exception e)
            {
                Logger.Log(Source.Settings, e, "Directory writable");
                return false;
            }
        }

        /// <summary>
        /// The file list is discarded; only whether listing succeeds matters, and any failure is
        /// logged and reported as false.
        /// </summary>
        public static bool DirectoryReadable(string path)
        {
            try
            {
                var files = Directory.GetFiles(path);

                return true;
            }
            catch (Exception e)
            {
                Logger.Log(Source.Settings, e, "Directory readable");
                return false;
            }

        }

        /// <summary>
        /// Opens for read and write with no sharing, so other handles are refused until the
        /// returned writer is disposed.
        /// </summary>
        public static StreamWriter OpenPublicFile(string path, FileMode mode)
        {
            return OpenPublicFile(path, mode, FileAccess.ReadWrite, FileShare.None);
        }

        /// <summary>
        /// The access rule is added after File.Open, so with a creating mode the new file already
        /// exists when its ACL is changed; the caller owns the returned writer and its file stream.
        /// </summary>
        public static StreamWriter OpenPublicFile(string path, FileMode mode, FileAccess access, FileShare share)
        {
            var file = File.Open(path, mode, access, share);

            AddFullAccessToEveryone(path);

            return new StreamWriter(file);
        }

        /// <summary>
        /// Grants the world SID full control unless an allow rule for it already gives full
        /// control; missing paths, missing files and access denial end silently, and other errors
        /// are only logged at debug level.
        /// </summary>
        public static void AddFullAccessToEveryone(string path)
        {
            try
            {
                if (!File.Exists(path) && !Directory.Exists(path))
                {
                    return;
                }

                var exists = false;
                var identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                var accessRule = new FileSystemAccessRule(identity, FileSystemRights.FullControl, AccessControlType.Allow);
                FileSecurity accessControl = File.GetAccessControl(path);
                // Includes inherited rules, so full control inherited from a parent folder also
                // counts as already present.
                var currentRules = accessControl.GetAccessRules(true, true, typeof(SecurityIdentifier));


                // Only the first rule for the world SID is examined: if it is a deny rule or lacks
                // full control, the loop stops with exists still false and a new allow rule is
                // added.
                foreach (AuthorizationRule rule in currentRules)
                {
                    if (rule.IdentityReference != identity)
                    {
                        continue;
                    }

                    var lRule = (FileSystemAccessRule)rule;
                    if (lRule.AccessControlType != AccessControlType.Allow | !lRule.FileSystemRights.HasFlag(FileSystemRights.FullControl))
                    {
                        break;
                    }

                    exists = true;
                    break;
                }

                if (exists)
                {
                    return;
                }

                accessControl.AddAccessRule(accessRule);
                File.SetAccessControl(path, accessControl);
            }
            catch (FileNotFoundException)
            {
                return;
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
            catch (Exception e)
            {
                Logger.Log(Source.Global, e, Utils.Format("Path: {0}", path), Level.Debug);
            }
        }

        /// <summary>
        /// A missing source file makes this a silent no-op; the copied file then gets the
        /// everyone-access rule.
        /// </summary>
        public static void CopyFile(string from, string to, bool overwrite)
        {
            if (!File.Exists(from))
            {
                return;
            }

            File.Copy(from, to, overwrite);
            AddFullAccessToEveryone(to);
        }

        /// <summary>
        /// Swallows only access denial; other copy errors such as a missing target folder still
        /// propagate.
        /// </summary>
        public static void TryCopyFile(string from, string to, bool overwrite)
        {
            try
            {
                CopyFile(from, to, overwrite);
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
        }

        public static bool IsReadOnlyFile(string path)
        {
            FileAttributes attributes = File.GetAttributes(path);
            return attributes.HasFlag(FileAttributes.ReadOnly);
        }

        /// <summary>
        /// Returns true only when the attribute had to change: a read-only file with readOnly false
        /// is cleared and returns true, while a read-only file with readOnly true is left alone and
        /// returns false.
        /// </summary>
        public static bool SetReadOnlyAttribute(string path, bool readOnly)
        {
            var updated = false;
            FileAttributes attributes = File.GetAttributes(path);
            if (attributes.HasFlag(FileAttributes.ReadOnly) && !readOnly)
            {
                // Ensure READ ONLY flag is RESET
                attributes &= ~FileAttributes.ReadOnly;

                File.SetAttributes(path, attributes);

                updated = true;
            }
            else if (!attributes.HasFlag(FileAttributes.ReadOnly) & readOnly)
            {
                // ensure READ ONLY flag is SET
                attributes |= FileAttributes.ReadOnly;

                File.SetAttributes(path, attributes);

                updated = true;
            }

            return updated;

        }


        /// <summary>
        /// NoInlining keeps this frame in place, so GetCallingAssembly reports the assembly of the
        /// real caller instead of one the JIT has merged into it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetAssemblyGuid()
        {
            return GetAssemblyGuid(Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Returns the assembly's GuidAttribute value in uppercase, or an empty string when the
        /// attribute is absent.
        /// </summary>
        public static string GetAssemblyGuid(Assembly assembly)
        {
            var attribs = assembly.GetCustomAttributes(typeof(GuidAttribute), false);

            if (attribs.Length > 0)
            {
                return ((System.Runtime.InteropServices.GuidAttribute)attribs[0]).Value.ToUpper();
            }

            return string.Empty;
        }

        /// <summary>
        /// Also marked NoInlining so GetCallingAssembly resolves to the caller's assembly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetAssemblyVersion()
        {
            return Assembly.GetCallingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// The cast truncates toward zero: 1.5 hours gives 5,400,000 and 0.0000001 hours gives 0.
        /// </summary>
        public static ulong MillisecFromHours(double hours)
        {
            return (ulong)(hours * 60 * 60 * 1000);
        }

        /// <summary>
        /// Int arithmetic, so above 35,791 minutes the product exceeds int.MaxValue and wraps in an
        /// unchecked context.
        /// </summary>
        public static int MillisecFromMinutes(int minutes)
        {
            return minutes * 60 * 1000;
        }

        public static int MillisecFromSeconds(int seconds)
        {
            return seconds * 1000;
        }

        public static string GetDurationString(TimeSpan duration)
        {
            // Hours come from TotalHours, so they are not limited to 24: 26 h 5 min 3 s formats as
            // "26:05:03".
            return string.Format("{0:0}:{1:00}:{2:00}", Math.Floor(duration.TotalHours), duration.Minutes, duration.Seconds);
        }

        public static string GetDurationString(TimeSpan duration, bool hideHours)
        {
            // Minutes come from TotalMinutes, so hours fold into them: 1 h 2 min 5 s formats as
            // "62:05".
            return string.Format("{0:0}:{1:00}", Math.Floor(duration.TotalMinutes), duration.Seconds);
        }

        public static string ApplicationPath
        {
            get { return Path.GetDirectoryName(Application.ExecutablePath); }
        }

        public static int MB2KB(int mbs)
        {
            return mbs * 1024;
        }

        /// <summary>
        /// 1 MB gives 1,048,576; from 2048 upward the int result overflows.
        /// </summary>
        public static int MB2B(int mbs)
        {
            return MB2KB(mbs) * 1024;
        }

        /// <summary>
        /// DateTime.MinValue maps to 0; otherwise whole seconds since the Unix epoch with the
        /// fraction truncated, so 1970-01-01 00:01:30.9 gives 90.
        /// </summary>
        public static ulong ToTimestamp(DateTime dateTime)
        {
            if (dateTime == DateTime.MinValue)
            {
                return 0;
            }

            // DateTime subtraction ignores Kind, so a local time is counted as if it were already
            // UTC.
            return (ulong)(dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// Negative timestamps give DateTime.MinValue; note that FromTimestamp(0) gives the epoch,
        /// not MinValue, so ToTimestamp(MinValue) does not round-trip.
        /// </summary>
        public static DateTime FromTimestamp(long timestamp)
        {
            if (timestamp < 0)
            {
                return DateTime.MinValue;
            }

            return FromTimestamp((ulong)timestamp);
        }

        /// <summary>
        /// The result has Kind Utc; 90 gives 1970-01-01 00:01:30 UTC.
        /// </summary>
        public static DateTime FromTimestamp(ulong timestamp)
        {
            var start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            if (timestamp == 0)
            {
                return start;
            }
            else
            {
                return start.AddSeconds(timestamp);
            }
        }

        /// <summary>
        /// A null argument also fails the type test, so it throws TargetException as well.
        /// </summary>
        public static T CastEventArgs<T>(EventArgs args) where T : EventArgs
        {
            if (!(args is T lArgs))
            {
                throw new TargetException(Utils.Format("EventArgs must be of type: {0}", typeof(T).FullName));
            }

            return lArgs;
        }

        /// <summary>
        /// Trapezoidal step between two samples: both outputs stay 0 if time ran backwards. With
        /// the stated units, 3,600,000 ms at 500 and 500 gives 500 for ah, and wh is that times the
        /// mean voltage.
        /// </summary>
        public static void CalculateAhWh(ulong lastTime, ulong currentTime, double lastCurrent, double currentCurrent, double lastVoltage, double currentVoltage, out double ah, out double wh)
        {
            ah = wh = 0;

            if (lastTime > currentTime)
            {
                return;
            }

            // Current [mA], Time [ms]
            ah = (currentTime - lastTime) * Math.Round(((lastCurrent + currentCurrent) / 2), 3) / 1000 / 60 / 60;
            wh = ah * (Math.Round(((lastVoltage + currentVoltage) / 2), 3));
        }

        /// <summary>
        /// Big-endian join: high 0x12 and low 0x34 give 0x1234.
        /// </summary>
        public static ushort MakeU16(byte high, byte low)
        {
            return (ushort)(((ushort)high << 8) | low);
        }

        /// <summary>
        /// Same join reinterpreted as signed: 0xFF and 0xFE give 0xFFFE, which is -2.
        /// </summary>
        public static short MakeS16(byte high, byte low)
        {
            return (short)(((ushort)high << 8) | low);
        }

        /// <summary>
        /// Byte a is the most significant: 0x11, 0x22, 0x33, 0x44 give 0x11223344.
        /// </summary>
        public static uint MakeU32(byte a, byte b, byte c, byte d)
        {
            return ((uint)a << 0x18) | ((uint)b << 0x10) | ((uint)c << 0x8) | d;
        }

        /// <summary>
        /// The shifts happen in int, so an a of 0x80 or more yields a negative result.
        /// </summary>
        public static int MakeS32(byte a, byte b, byte c, byte d)
        {
            return (a << 0x18) | (b << 0x10) | (c << 0x8) | d;
        }

        /// <summary>
        /// Reverses the two bytes: 0x1234 becomes 0x3412.
        /// </summary>
        public static ushort Swap(ushort input)
        {
            return (ushort)(((input << 8) & 0xFF00) | ((input >> 8) & 0x00FF));
        }

        public static void Swap(ref ushort input)
        {
            input = (ushort)(((input << 8) & 0xFF00) | ((input >> 8) & 0x00FF));
        }

        /// <summary>
        /// Reverses all four bytes: 0x11223344 becomes 0x44332211.
        /// </summary>
        public static uint Swap(uint sw)
        {
            sw = ((sw >> 24) | ((sw << 8) & 0x00FF0000) | ((sw >> 8) & 0x0000FF00) | (sw << 24));
            return sw;
        }

        /// <summary>
        /// Reverses all eight bytes; each shifted term is masked so that exactly one byte lands in
        /// each position.
        /// </summary>
        public static ulong Swap(ulong sw)
        {
            sw = ((sw >> 56) | ((sw << 40) & 0x00FF000000000000) | ((sw << 24) & 0x0000FF0000000000) | ((sw << 8) & 0x000000FF00000000) | ((sw >> 8) & 0x00000000FF000000) | ((sw >> 24) & 0x0000000000FF0000) | ((sw >> 40) & 0x000000000000FF00) | (sw << 56));
            return sw;
        }

        /// <summary>
        /// On any formatting error the error is logged and the unformatted pattern is returned, so
        /// "{0} {1}" with one argument comes back as "{0} {1}".
        /// </summary>
        public static string Format(string format, params object[] parms)
        {
            try
            {
                return string.Format(format, parms);
            }
            catch (Exception e)
            {
                Logger.Log(Source.Global, e);
                return format;
            }
        }

        /// <summary>
        /// Converts the image to a new Bitmap so the pointer comparison below can lock its bits.
        /// </summary>
        public static bool EqualImages(Bitmap bmp1, Image bmp2)
        {
            return EqualImages(bmp1, new Bitmap(bmp2));
        }

        /// <summary>
        /// Images of different size are unequal; otherwise every pixel-data byte may differ by at
        /// most 2, which tolerates small colour shifts.
        /// </summary>
        public static unsafe bool EqualImages(Bitmap bmp1, Bitmap bmp2)
        {
            if (bmp1.Size != bmp2.Size)
                return false;

            var rect = new Rectangle(0, 0, bmp1.Width, bmp1.Height);
            var bmpData1 = bmp1.LockBits(rect, ImageLockMode.ReadOnly, bmp1.PixelFormat);
            try
            {
                // The second bitmap is locked in the first one's pixel format, so both buffers
                // have the same bytes per pixel and can be walked in step.
                var bmpData2 = bmp2.LockBits(rect, ImageLockMode.ReadOnly, bmp1.PixelFormat);
                try
                {
                    byte* ptr1 = (byte*)bmpData1.Scan0.ToPointer();
                    byte* ptr2 = (byte*)bmpData2.Scan0.ToPointer();
                    // Row byte count follows the pixel format. The stride step below skips each row's padding.
                    int width = (rect.Width * Image.GetPixelFormatSize(bmp1.PixelFormat) + 7) / 8; // bytes of pixel data per row
                    for (int y = 0; y < rect.Height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            if (Math.Abs(*ptr1 - *ptr2) > 2)
                                return false;

                            ptr1++;
                            ptr2++;
                        }
                        ptr1 += bmpData1.Stride - width;
                        ptr2 += bmpData2.Stride - width;
                    }
                }
                finally { bmp2.UnlockBits(bmpData2); }
            }
            finally { bmp1.UnlockBits(bmpData1); }

            return true;
        }

        /// <summary>
        /// Null is unset, and so is any string that is empty or whitespace; every other non-null
        /// object counts as set, so " " gives false and 0 gives true.
        /// </summary>
        public static bool IsSet(this object obj)
        {
            bool isSet = (obj != null);

            if (isSet && obj is string)
            {
                isSet &= !string.IsNullOrWhiteSpace((string)obj);
            }

            return isSet;
        }

        /// <summary>
        /// Groups consecutive items by position divided by chunkSize: five items with chunkSize 2
        /// give [[a, b], [c, d], [e]]. An empty list gives an empty result, and chunkSize 0 throws
        /// a divide-by-zero when the query runs.
        /// </summary>
        public static List<List<T>> Split<T>(this List<T> list, int chunkSize)
        {
            var idx = 0;

            // The captured counter is bumped once per element; the final ToList runs the query at
            // once, so the indexes are assigned exactly once.
            return list.Select(v => new { idx = idx++, val = v }).GroupBy(v => v.idx / chunkSize).Select(x => x.Select(v => v.val).ToList()).ToList();
        }

        /// <summary>
        /// {0x0A, 0xFF} gives "0A:FF"; a null array gives the "&lt;&lt; NULL &gt;&gt;" marker
        /// instead of throwing.
        /// </summary>
        public static string ToAsciiArray(this byte[] data, string seperator = ":", string hexFormatter = "X2")
        {
            if (data != null)
            {
                var select = data.Select(d => d.ToString(hexFormatter));

                return string.Join(seperator, select);
            }
            return "<< NULL >>";

        }

        /// <summary>
        /// Unlike the array overload, this one has no null check, so a null sequence throws from
        /// Select.
        /// </summary>
        public static string ToAsciiArray(this IEnumerable<byte> data, string seperator = ":", string hexFormatter = "X2")
        {
            var select = data.Select(d => d.ToString(hexFormatter));

            return string.Join(seperator, select);
        }

        /// <summary>
        /// Scales by 1000 with three decimals: 2,400,000 gives "2.400 [MHz]" in a culture that uses
        /// a dot as the decimal separator.
        /// </summary>
        public static string ToFrequencyString<T>(this T hertz, bool showUnit = true, string format = "F3")
        {
            return hertz._ToUnitString(FrequencyUnits, 1000.0, showUnit, out double unitDivider, format);
        }

        /// <summary>
        /// Scales by 1024 and shows no decimals.
        /// </summary>
        public static string ToByteUnitString<T>(this T bytes, bool showUnit = true, string format = "F0")
        {
            return bytes._ToUnitString(ByteUnits, 1024.0, showUnit, out double unitDivider, format);
        }

        /// <summary>
        /// Also returns the divisor used, so callers can scale other values into the same unit.
        /// </summary>
        public static string ToByteUnitString<T>(this T bytes, out double unitDivider, bool showUnit = true, string format = "F0")
        {
            return bytes._ToUnitString(ByteUnits, 1024.0, showUnit, out unitDivider, format);
        }

        /// <summary>
        /// Uses dynamic arithmetic, so T must support division at run time. For 1,500,000 bytes the
        /// loop divides by 1024 twice, stopping at 1.43, and gives "1 [MB]" with divider 1,048,576;
        /// the comparison is strict, so exactly 1024 stays "1024 [B]".
        /// </summary>
        public static string _ToUnitString<T>(this T value, string[] unitPostfixes, dynamic multiplier, bool showUnit, out double unitDivider, string format = "F3")
        {
            int level = 0;
            // Starts as int 1, so an unscaled integer value divides as an integer; after the first
            // multiply by a double multiplier it becomes a double.
            dynamic thousand = 1;
            while (value / thousand > multiplier && level < unitPostfixes.Length - 1)
            {
                thousand *= multiplier;
                level += 1;
            }
            unitDivider = thousand;
            string unitString = (value / thousand).ToString(format);
            if (showUnit)
            {
                unitString += " [" + unitPostfixes[level] + "]";
            }
            return unitString;
        }

        /// <summary>
        /// True when value is a multiple of divider, zero, or equal to max: with divider 10 and max
        /// 95, 30 and 95 are true and 47 is false.
        /// </summary>
        public static bool IsMultipleOrFirstLast<T>(this T value, dynamic divider, dynamic max)
        {
            dynamic mod = (value % divider);
            dynamic is0th = (mod == 0);

            dynamic preThresholdResult = is0th || ((dynamic)value == 0) || (value == max);
            return preThresholdResult;
        }

        /// <summary>
        /// Runs the action on each item eagerly, and stops at the first exception the action
        /// throws.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> item, Action<T> func)
        {
            foreach (var val in item)
            {
                func(val);
            }
        }

        /// <summary>
        /// Builds but does not start the thread; the wrapper applies the thread language on the new
        /// thread before run, and the apartment state is set here because it can only be set before
        /// Start.
        /// </summary>
        public static Thread CreateGlobalThread(Action run, string name, bool background = true, ApartmentState apartment = ApartmentState.MTA)
        {
            var thread = new Thread(() =>
            {
                ThreadTranslator.ApplyThreadLanguage();
                run();
            })
            {
                IsBackground = background,
                Name = name,
            };

            thread.SetApartmentState(apartment);

            return thread;
        }

        /// <summary>
        /// Same thread as CreateGlobalThread, started before it is returned.
        /// </summary>
        public static Thread StartGlobalThread(Action run, string name, bool isBackground = true, ApartmentState apartment = ApartmentState.MTA)
        {
            var thread = CreateGlobalThread(run, name, isBackground, apartment);

            thread.Start();

            return thread;
        }

        /// <summary>
        /// A null thread is tolerated, and errors from Abort or Join are swallowed; Join waits at
        /// most 100 ms, so the thread may still be running when this returns.
        /// </summary>
        public static void AbortAndJoin(this Thread thread)
        {
            try
            {
                thread?.Abort();
            }
            catch (Exception)
            {
                // In case the thread already is not responding.
            }
            try
            {
                thread?.Join(100);
            }
            catch (Exception)
            {
                // In case the thread already is not responding.
            }
        }

        /// <summary>
        /// Pads the phase to the digit count of the total: phase 3 of 120 gives "003 / 120".
        /// </summary>
        public static string PrintPhaseOfTotal(int phase, int total)
        {
            var totalCountString = total.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var totalCountLength = totalCountString.Length;
            var phaseCountString = phase.ToString("D" + totalCountLength.ToString());


            return phaseCountString + " / " + totalCountString;
        }

        /// <summary>
        /// Any exception from func, of any type, yields dflt, and the exception itself is
        /// discarded.
        /// </summary>
        public static T ExecuteOrDefault<T>(Func<T> func, T dflt)
        {
            try
            {
                return func();
            }
            catch (Exception)
            {
                return dflt;
            }
        }

    }
}
