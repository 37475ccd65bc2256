using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace DalteVo.Firmware.LibUpdate
{
    public static unsafe class Utils
    {
        public delegate void MemCpyDelegate(byte* dst, byte* src, int len);

        public static MemCpyDelegate MemCpy;

        /// <summary>
        /// Binds the non-public Buffer.Memcpy(byte*, byte*, int) by reflection. If no such method
        /// is found, CreateDelegate throws and every use of Utils fails with a
        /// TypeInitializationException.
        /// </summary>
        static Utils()
        {
            var cpy = typeof(Buffer).GetMethod("Memcpy", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] {typeof(byte*), typeof(byte*), typeof(int)}, null);
            MemCpy = (MemCpyDelegate) Delegate.CreateDelegate(typeof(MemCpyDelegate), cpy);
        }


        /// <summary>
        ///     Converts the structur to byte array.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static byte[] StructureToByteArray<T>(T obj) where T : struct
        {
            // Sized by the unmanaged (marshalled) size of T, which can differ from its managed
            // size. The buffer is pinned so its address stays fixed while StructureToPtr writes
            // into it.
            var buffer = new byte[Marshal.SizeOf(typeof(T))];
            var gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);

            try
            {
                // false: the fresh buffer holds no earlier structure that would need freeing.
                Marshal.StructureToPtr(obj, gcHandle.AddrOfPinnedObject(), false);
            }
            finally
            {
                if (gcHandle.IsAllocated)
                {
                    gcHandle.Free();
                }
            }


            return buffer;
        }

        /// <summary>
        ///     Converts a byte array to structur T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bytearray">The bytearray.</param>
        /// <param name="output">The output.</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static int ByteArrayToStructure<T>(byte[] bytearray, out T output) where T : struct
        {
            // A null array gives default(T) and -1. Otherwise the result is 0, and the array must
            // hold at least Marshal.SizeOf(typeof(T)) bytes.
            if (bytearray == null)
            {
                output = default(T);
                return -1;
            }

            var gcHandle = GCHandle.Alloc(bytearray, GCHandleType.Pinned);

            try
            {
                output = (T) Marshal.PtrToStructure(gcHandle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                if (gcHandle.IsAllocated)
                {
                    gcHandle.Free();
                }
            }


            return 0;
        }

        /// <summary>
        ///     Gets the assembly GUID.
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyGuid()
        {
            // Uses the assembly of the method that called this one.
            return GetAssemblyGuid(Assembly.GetCallingAssembly());
        }

        /// <summary>
        ///     Gets the assembly GUID.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        public static string GetAssemblyGuid(Assembly assembly)
        {
            var data = assembly.GetCustomAttributes(typeof(GuidAttribute), false);

            // Returns an upper-case GUID, or an empty string when the assembly has no
            // GuidAttribute.
            return data.Length != 0 ? ((GuidAttribute) data[0]).Value.ToUpper() : string.Empty;
        }

        /// <summary>
        ///     Gets the assembly version.
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyVersion()
        {
            return Assembly.GetCallingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        ///     Milliseconds the hours.
        /// </summary>
        /// <param name="hours">The hours.</param>
        /// <returns></returns>
        public static ulong MillisecFromHours(double hours)
        {
            // Example: 1.5 hours gives 5,400,000.
            return (ulong) (hours * 60 * 60 * 1000);
        }

        /// <summary>
        ///     Milliseconds the minutes.
        /// </summary>
        /// <param name="minutes">The minutes.</param>
        /// <returns></returns>
        public static int MillisecFromMinutes(int minutes)
        {
            // Unchecked int arithmetic: values above 35791 minutes wrap around.
            return minutes * 60 * 1000;
        }

        /// <summary>
        ///     Milliseconds the seconds.
        /// </summary>
        /// <param name="seconds">The seconds.</param>
        /// <returns></returns>
        public static int MillisecFromSeconds(int seconds)
        {
            // Values above 2147483 seconds overflow int.
            return seconds * 1000;
        }

        /// <summary>
        /// Gets the duration string.
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <returns></returns>
        public static string GetDurationString(TimeSpan duration)
        {
            // Hours are not capped at 24. Example: 1 day 2 h 5 min 3 s gives "26:05:03".
            return $"{Math.Floor(duration.TotalHours):0}:{duration.Minutes:00}:{duration.Seconds:00}";
        }

        /// <summary>
        /// Gets the duration string.
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <param name="hideHours">if set to <c>true</c> [hide hours].</param>
        /// <returns></returns>
        public static string GetDurationString(TimeSpan duration, bool hideHours)
        {
            // Minutes absorb the hours. Example: 1 h 2 min 5 s gives "62:05".
            return $"{Math.Floor(duration.TotalMinutes):0}:{duration.Seconds:00}";
        }

        /// <summary>
        /// Gets the application path.
        /// </summary>
        /// <value>
        /// The application path.
        /// </value>
        public static string ApplicationPath => System.IO.Path.GetDirectoryName(Application.ExecutablePath);

        /// <summary>
        /// Converts Mbs to Kilo bytes.
        /// </summary>
        /// <param name="mbs">The MBS.</param>
        /// <returns></returns>
        public static int MB2KB(int mbs)
        {
            return mbs * 1024;
        }

        /// <summary>
        /// Converts Mbs to Bytes.
        /// </summary>
        /// <param name="mbs">The MBS.</param>
        /// <returns></returns>
        public static int MB2B(int mbs)
        {
            // 2048 MB or more overflows int, so 2047 is the largest usable input.
            return MB2KB(mbs) * 1024;
        }

        /// <summary>
        /// Casts the EventArgs to T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        /// <exception cref="TargetException">Format("EventArgs must be of type: {0}", typeof(T).FullName</exception>
        public static T CastEventArgs<T>(EventArgs args) where T : EventArgs
        {
            if (args is T casted)
            {
                return casted;
            }

            throw new TargetException(Format("EventArgs must be of type: {0}", typeof(T).FullName));
        }

        /// <summary>
        /// Makes a U16 from 2 bytes.
        /// </summary>
        /// <param name="high">The high Byte.</param>
        /// <param name="low">The Low Byte.</param>
        /// <returns></returns>
        public static ushort MakeU16(byte high, byte low)
        {
            // Example: MakeU16(0x12, 0x34) gives 0x1234.
            return (ushort) ((high << 8) | low);
        }

        /// <summary>
        /// Makes a S16 from 2 bytes.
        /// </summary>
        /// <param name="high">The high Byte.</param>
        /// <param name="low">The Low Byte.</param>
        /// <returns></returns>
        public static short MakeS16(byte high, byte low)
        {
            // The high bit of the high byte becomes the sign. Example: MakeS16(0xFF, 0xFE) gives
            // -2.
            return (short) ((high << 8) | low);
        }

        /// <summary>
        /// a is the most significant byte. Example: (0x12, 0x34, 0x56, 0x78) gives 0x12345678.
        /// </summary>
        public static uint MakeU32(byte a, byte b, byte c, byte d)
        {
            return (uint) ((a << 24) | (b << 16) | (c << 8) | d);
        }

        public static int MakeS32(byte a, byte b, byte c, byte d)
        {
            // When a is 0x80 or above, the result is negative.
            return (a << 24) | (b << 16) | (c << 8) | d;
        }

        /// <summary>
        /// Swap the specified value
        /// </summary>
        /// <param name="input">The value to be swapped.</param>
        /// <returns>returns the swap short(16bit) value</returns>
        public static ushort Swap(ushort input)
        {
            // The shift happens in int, and the cast drops the bits above 16. Example: 0x1234
            // gives 0x3412.
            return (ushort) ((input << 8) | (input >> 8));
        }

        /// <summary>
        /// Swaps the specified value.
        /// </summary>
        /// <param name="input">The input.</param>
        public static void Swap(ref ushort input)
        {
            input = (ushort) ((input << 8) | (input >> 8));
        }

        /// <summary>
        /// Swaps the byte order of the specified unsigned 32bit integer.
        /// </summary>
        /// <param name="sw">The int to be swapped.</param>
        /// <returns>Returns the swapped int value</returns>
        public static uint Swap(uint sw)
        {
            // Example: 0x11223344 gives 0x44332211.
            return ((sw >> 24) & 0x000000ff) | ((sw << 8) & 0x00ff0000)
                                             | ((sw >> 8) & 0x0000ff00) | ((sw << 24) & 0xff000000);
        }

        /// <summary>
        /// Swaps the byte order of the specified unsigned 64bit integer.
        /// </summary>
        /// <param name="sw">The int to be swapped.</param>
        /// <returns>Returns the swapped int value</returns>
        public static ulong Swap(ulong sw)
        {
            // Reverses all eight bytes. Example: 0x0102030405060708 gives 0x0807060504030201.
            return 0
                   | ((sw >> 56) & 0x00000000000000FF)
                   | ((sw >> 40) & 0x000000000000FF00)
                   | ((sw >> 24) & 0x0000000000FF0000)
                   | ((sw >> 8) & 0x00000000FF000000)
                   | ((sw << 8) & 0x000000FF00000000)
                   | ((sw << 24) & 0x0000FF0000000000)
                   | ((sw << 40) & 0x00FF000000000000)
                   | ((sw << 56) & 0xFF00000000000000);
        }

        /// <summary>
        /// Formats the specified format information.
        /// </summary>
        /// <param name="format">The format information.</param>
        /// <param name="parms">The parms.</param>
        /// <returns>Returns the formatted string is valid otherwise the input</returns>
        public static string Format(string format, params object[] parms)
        {
            // Any formatting error returns the format string unchanged instead of throwing.
            try
            {
                return string.Format(format, parms);
            }
            catch (Exception)
            {
                // ignored
            }

            return format;
        }

        /// <summary>
        /// Creates the byte array.
        /// </summary>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        public static byte[] CreateByteArray(int length)
        {
            return new byte[length];
        }
    }
}
