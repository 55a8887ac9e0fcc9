/*
 * Writes integers, raw byte blocks, fill bytes and fixed-width strings into a byte buffer at a
 * given offset, and reads fixed-width strings back. Each writer returns the offset just past what
 * it wrote, so calls can be chained to lay out a record field by field. GetString instead advances
 * a ref offset.
 */
using System.Text;
using System.Linq;

namespace DataClass
{
    public static class DFHelper
    {
        /// <summary>
        /// Writes little-endian, lowest byte first: value 0x1234 with size 2 writes 0x34 then 0x12.
        /// Because value is a signed int, the right shift copies the sign bit, so a negative value
        /// gives 0xff in every byte past the fourth.
        /// </summary>
        public static int SetValue(byte[] data, int offset, int value, int size)
        {
            for(int i = 0; i < size; ++i)
            {
                data[offset++] = (byte)(value & 0xff);
                value = value >> 8;
            }
            return offset;
        }
        /// <summary>
        /// Writes big-endian, highest byte first: value 0x1234 with size 2 writes 0x12 then 0x34.
        /// </summary>
        public static int SetValueBE(byte[] data, int offset, uint value, int size)
        {
            for(--size; size >= 0; --size)
            {
                data[offset++] = (byte)((value >>(8* size)) & 0xff);
            }
            return offset;
        }

        public static int CopyValue(byte[] data, int offset, byte[] src, int size)
        {
            System.Buffer.BlockCopy(src, 0, data, offset, size);
            offset += size;
            return offset;
        }

        public static int FillValue(byte[] data, int offset, byte value, int size)
        {
            for(int i = 0; i < size; ++i)
            {
                data[offset++] = value;
            }
            return offset;
        }

        /// <summary>
        /// The field always takes exactly size bytes. Longer encodings are cut at size bytes, and
        /// shorter ones are zero-filled up to size.
        /// </summary>
        public static int CopyString(byte[] data, int offset, string src, Encoding enc, int size)
        {
            var b = enc.GetBytes(src).Take(size).ToArray();
            System.Buffer.BlockCopy(b, 0, data, offset, b.Length);
            var sp = offset + b.Length;
            var ep = offset + size;
            for(int i = sp; i < ep; ++i)
            {
                data[i] = 0;
            }
            offset += size;
            return offset;
        }

        /// <summary>
        /// Trailing NULs are trimmed, so the zero padding written by CopyString does not come back
        /// in the string. The offset still moves by the full length.
        /// </summary>
        public static string GetString(byte[] data, ref int offset, int length, Encoding enc)
        {
            var str = enc.GetString(data, offset, length).TrimEnd('\0');
            offset += length;
            return str;
        }
    }
}
