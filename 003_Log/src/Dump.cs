/*
 * Builds a text hex dump of bytes taken from a string, a byte array or a primitive value. The
 * constructors only fix the bytes, and ToString(bool) does all the formatting. Each row holds 16
 * bytes: a hex offset, the byte values in hex and a character column. ToString() is the same
 * output with the column header.
 */
using System;
using System.Linq;
using System.Text;

namespace Log
{
    /// <summary>
    /// DUMP表示クラス
    /// </summary>
    public class Dump
    {
        private byte[] _source;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">文字列ソース</param>
        public Dump(string source)
        {
            // The string is encoded with the platform default encoding, so the bytes shown depend
            // on the machine's settings.
            _source = Encoding.Default.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">バイト配列ソース</param>
        public Dump(byte[] source)
        {
            // The array is kept by reference, so changes made to it after construction show up in
            // the dump.
            _source = source;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">倍精度浮動小数点数ソース</param>
        public Dump(double source)
        {
            // BitConverter gives the bytes in the machine's byte order, for example 8 bytes for a
            // double, or 01 00 00 00 for the int 1 on a little-endian machine.
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">単精度浮動小数点数ソース</param>
        public Dump(float source)
        {
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">符号なし64ビット整数値ソース</param>
        public Dump(ulong source)
        {
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">符号なし32ビット整数値ソース</param>
        public Dump(uint source)
        {
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">符号なし16ビット整数値ソース</param>
        public Dump(ushort source)
        {
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">64ビット符号付き整数値ソース</param>
        public Dump(long source)
        {
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">32ビット符号付き整数値ソース</param>
        public Dump(int source)
        {
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">16ビット符号付き整数値ソース</param>
        public Dump(short source)
        {
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">Unicode 16ビット文字ソース</param>
        public Dump(char source)
        {
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">ブール値型ソース</param>
        public Dump(bool source)
        {
            _source = BitConverter.GetBytes(source);
        }

        /// <summary>
        /// DUMP文字列を作成する
        /// </summary>
        /// <param name="hasHeader">ヘッダを含めるかどうか</param>
        /// <returns>作成した文字列</returns>
        public string ToString(bool hasHeader)
        {
            StringBuilder builder=new StringBuilder();

            if (hasHeader)
            {
                // Five leading spaces line up with the four-digit offset and its following space,
                // so each +n sits over its byte column.
                builder.AppendLine("     +0 +1 +2 +3 +4 +5 +6 +7 +8 +9 +A +B +C +D +E +F 0123456789ABCDEF");
            }

            for (int index = 0; index < _source.Length; index++)
            {
                // At the start of every row after the first, the character column of the previous
                // 16 bytes is written to close that row before the new offset.
                if (index % 16 == 0)
                {
                    if (index != 0)
                    {
                        // Bytes below 32 are shown as '.' (46), and all other bytes are decoded as
                        // they are.
                        var chara = _source.Skip(index - 16).Take(16).Select(b => (b >= 32) ? b : (byte)46).ToArray();
                        builder.AppendLine(Encoding.Default.GetString(chara));
                    }
                    // X4 is only a minimum width, so offsets from 0x10000 on print with more
                    // digits and shift the row.
                    builder.AppendFormat("{0:X4} ", index);
                }
                builder.AppendFormat("{0:X2} ", _source[index]);
            }

            // Finishes the last row, which the loop leaves open. With 20 bytes, amari is 4, so 36
            // spaces pad the 12 missing hex cells before the last 4 characters. With 32 bytes,
            // amari becomes 16 and no padding is added. With 0 bytes nothing is added, leaving
            // only the header if one was asked for.
            int amari = _source.Length % 16;
            if (amari == 0 && _source.Length != 0)
            {
                amari = 16;
            }
            if (amari != 0)
            {
                builder.Append(' ', (16 - amari) * 3);
                var chara = _source.Skip(_source.Length - amari).Take(amari).Select(b => (b >= 32) ? b : (byte)46).ToArray();
                builder.AppendLine(Encoding.Default.GetString(chara));
            }
            return builder.ToString();
        }

        public override string ToString()
        {
            return ToString(true);
        }
    }
}
