/*
 * Builds a byte buffer by appending each value's BitConverter bytes, ASCII text or raw arrays,
 * then reads values back from the front in the order they were written. Readers must ask for the
 * same types and lengths the writer used, because no type tags or lengths are stored. The buffer
 * is a lazily chained sequence: every Add wraps it in Concat and every read wraps it in Skip, so
 * nothing is copied until GetBytes, IsEmpty or a read enumerates it. Each Take method throws on
 * bad data, while its Try twin catches the exception and returns false, after the bytes are
 * already consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BelnoRo.Core
{
    public class ObjectStream
    {
        /// <summary>
        /// Starts as an empty array; after Load it is the caller's own array, not a copy, so later
        /// edits to that array show up in reads.
        /// </summary>
        private IEnumerable<byte> _bytesBuffer;

        /// <summary>
        /// Reset sets the buffer to an empty array, so IsEmpty and every read work before any Add.
        /// </summary>
        public ObjectStream()
        {
            Reset();
        }

        /// <summary>
        /// Calls Reset through this() first, so a null argument throws from Load after the buffer
        /// is already set to empty.
        /// </summary>
        public ObjectStream(byte[] bytes)
            :
            this()
        {
            Load(bytes);
        }

        public void Reset()
        {
            _bytesBuffer = new byte[0];
        }

        #region Add

        /// <summary>
        /// BitConverter writes one byte for a bool and two for a char, which is a UTF-16 code unit.
        /// Multibyte numbers use the machine's byte order, so a reader with a different
        /// BitConverter.IsLittleEndian decodes other values.
        /// </summary>
        public void Add(bool value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        public void Add(char value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        public void Add(byte value)
        {
            Concat(new byte[] { value });
        }

        /// <summary>
        /// Concat keeps a reference to data, so changing the array before the buffer is read
        /// changes what is read. A null array throws from LINQ Concat.
        /// </summary>
        public void Add(byte[] data)
        {
            Concat(data);
        }

        public void Add(short value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        public void Add(ushort value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        public void Add(int value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        public void Add(uint value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        public void Add(long value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        public void Add(ulong value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        public void Add(float value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        public void Add(double value)
        {
            Concat(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Writes exactly value.Length bytes with no terminator, so reading this back needs
        /// TakeString with that count, or a 0x00 or 0xFF byte added after it.
        /// </summary>
        public void Add(string value)
        {
            Add(value, value.Length);
        }

        /// <summary>
        /// Pads with zeros or cuts to length: "AB" with length 4 gives 41 42 00 00, and "ABCDE"
        /// with length 3 gives 41 42 43. Characters outside ASCII are encoded as '?'.
        /// </summary>
        public void Add(string value, int length)
        {
            var tempBytes = new byte[length];
            var valueBytes = Encoding.ASCII.GetBytes(value);
            Array.Clear(tempBytes, 0, length);
            Array.Copy(valueBytes, tempBytes, length > valueBytes.Length ? valueBytes.Length : length);

            Concat(tempBytes);
        }

        #endregion Add

        /// <summary>
        /// Each call adds one more layer to the enumerable chain instead of copying bytes.
        /// </summary>
        private void Concat(byte[] bytes)
        {
            _bytesBuffer = _bytesBuffer.Concat(bytes);
        }

        #region TakeValue

        #region bool

        public bool TakeBool()
        {
            // ToBoolean returns true for any nonzero byte. On an empty buffer Take returns an
            // empty array and ToBoolean throws.
            return BitConverter.ToBoolean(Take(1), 0);
        }

        public bool TryTakeBool(ref bool ret)
        {
            try
            {
                ret = TakeBool();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #endregion bool

        #region char

        public char TakeChar()
        {
            return BitConverter.ToChar(Take(2), 0);
        }

        public bool TryTakeChar(ref char ret)
        {
            try
            {
                ret = TakeChar();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #endregion char

        #region byte

        public byte TakeByte()
        {
            // First throws InvalidOperationException when the buffer is empty.
            return Take(1).First();
        }

        public bool TryTakeByte(ref byte ret)
        {
            try
            {
                ret = TakeByte();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion byte

        #region byte[]

        public byte[] TakeByteArray(int count)
        {
            // A short buffer gives back fewer than count bytes without throwing, so callers must
            // check the returned length.
            return Take(count).ToArray();
        }

        public bool TryTakeByteArray(int count, ref byte[] ret)
        {
            try
            {
                ret = TakeByteArray(count);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion byte[]

        #region short

        public short TakeShort()
        {
            return BitConverter.ToInt16(Take(2), 0);
        }

        public bool TryTakeShort(ref short ret)
        {
            try
            {
                ret = TakeShort();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion short

        #region ushort

        public ushort TakeUShort()
        {
            return BitConverter.ToUInt16(Take(2), 0);
        }

        public bool TryTakeUShort(ref ushort ret)
        {
            try
            {
                ret = TakeUShort();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion ushort

        #region int

        public int TakeInt()
        {
            // With fewer than four bytes left, those bytes are still removed before ToInt32 throws
            // on the short array.
            return BitConverter.ToInt32(Take(4), 0);
        }

        public bool TryTakeInt(ref int ret)
        {
            try
            {
                ret = TakeInt();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion int

        #region uint

        public uint TakeUInt()
        {
            return BitConverter.ToUInt32(Take(4), 0);
        }

        public bool TryTakeUInt(ref uint ret)
        {
            try
            {
                ret = TakeUInt();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion uint

        #region long

        public long TakeLong()
        {
            return BitConverter.ToInt64(Take(8), 0);
        }

        public bool TryTakeLong(ref long ret)
        {
            try
            {
                ret = TakeLong();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion long

        #region ulong

        public ulong TakeULong()
        {
            return BitConverter.ToUInt64(Take(8), 0);
        }

        public bool TryTakeULong(ref ulong ret)
        {
            try
            {
                ret = TakeULong();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion ulong

        #region float

        public float TakeFloat()
        {
            return BitConverter.ToSingle(Take(4), 0);
        }

        public bool TryTakeFloat(ref float ret)
        {
            try
            {
                ret = TakeFloat();

                // NaN counts as a failure even though ret is already set to NaN and the four bytes
                // are gone.
                if (float.IsNaN(ret))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion float

        #region double

        public double TakeDouble()
        {
            return BitConverter.ToDouble(Take(8), 0);
        }

        public bool TryTakeDouble(ref double ret)
        {
            try
            {
                ret = TakeDouble();

                if (double.IsNaN(ret))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion double

        #region string

        public string TakeString()
        {
            return TakeString(-1);
        }

        /// <summary>
        /// A count of zero or more reads exactly that many bytes, or fewer at the end of the
        /// buffer. A negative count reads up to the first 0x00 or 0xFF byte. That delimiter is not
        /// removed, so the next read starts with it.
        /// </summary>
        public string TakeString(int count)
        {
            if (count >= 0)
            {
                return Encoding.ASCII.GetString(Take(count));
            }
            else
            {
                return Encoding.ASCII.GetString(TakeTill(new byte[] { 0x00, 0xFF }));
            }
        }

        public bool TryTakeString(ref string ret)
        {
            return TryTakeString(-1, ref ret);
        }

        public bool TryTakeString(int count, ref string ret)
        {
            try
            {
                ret = TakeString(count);

                // Encoding.GetString returns an empty string rather than null, so in practice only
                // an exception makes this return false.
                if (ret == null)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion string

        #endregion TakeValue

        /// <summary>
        /// Skips only the number of bytes actually taken, so a short read empties the buffer
        /// instead of skipping past its end. ToArray forces the read before the Skip is layered on.
        /// </summary>
        private byte[] Take(int count)
        {
            var takeBytes = _bytesBuffer.Take(count).ToArray();

            _bytesBuffer = _bytesBuffer.Skip(takeBytes.Length);

            return takeBytes;
        }

        private byte[] TakeTill(byte[] delimiters)
        {
            // The first byte that is in delimiters stops the scan and is left in the buffer. For
            // 41 42 00 43 this returns 41 42 and leaves 00 43.
            var takeBytes = _bytesBuffer.TakeWhile(b => !delimiters.Contains(b)).ToArray();

            _bytesBuffer = _bytesBuffer.Skip(takeBytes.Length);

            return takeBytes;
        }

        /// <summary>
        /// Enumerates the whole chain without consuming it, so the stream still holds the same
        /// bytes afterwards.
        /// </summary>
        public byte[] GetBytes()
        {
            return _bytesBuffer.ToArray();
        }

        /// <summary>
        /// Replaces everything already in the buffer instead of appending to it.
        /// </summary>
        public void Load(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            _bytesBuffer = bytes;
        }

        public bool IsEmpty
        {
            // Any enumerates through the Concat and Skip layers up to the first remaining byte.
            get { return !(_bytesBuffer.Any()); }
        }
    }
}
