/*
 * Converts text to and from a fixed-length XOR-chained byte form and its hex text. Encrypt pads
 * the ASCII plaintext with zero bytes to the requested length. It XORs each byte with the cycling
 * key byte and with a running factor that starts as the last key byte and absorbs each output
 * byte. Decrypt replays the same factor from the cipher bytes and strips trailing zero characters.
 * The string overloads use AppConst.CommonKey and catch exceptions, returning null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelraRel.Utility
{
    public static class Cryptgraphy
    {
        //暗号化は指定された長さで行う。格納側で求められるデータ長を越えると、ヌルデータ以外で上書きされるので注意
        public static byte[] Encrypt(string plaintext, string keytext, int length)
        {
            var key = System.Text.Encoding.ASCII.GetBytes(keytext);
            if (key.Length == 0)
            {
                return null;
            }

            var plainbuf = System.Text.Encoding.ASCII.GetBytes(plaintext);
            // Text longer than the length gives null, which the string overload turns into empty
            // text.
            if (plainbuf.Length > length)
            {
                return null;
            }

            byte[] cipherbuf = new byte[length];
            // Example with key bytes 10 20 (hex), plaintext 41 and length 3. The factor starts at
            // 20. Byte 0 is 41^20^10 = 71, and the factor becomes 51. Byte 1 is 00^51^20 = 71, and
            // the factor becomes 20. Byte 2 is 00^20^10 = 30. The output is 71 71 30.
            byte factor = key[key.Length - 1];
            for (int i = 0; i < length; i += key.Length)
            {
                for (int j = 0; j < key.Length; j++)
                {
                    int ni = i + j;
                    // The last key cycle can run past the end, so it stops once the output is
                    // full.
                    if (ni >= length)
                    {
                        break;
                    }

                    byte c = (byte)((ni >= plainbuf.Length ? 0 : plainbuf[ni]) ^ factor ^ key[j]);
                    cipherbuf[ni] = c;
                    factor ^= c;
                }
            }

            return cipherbuf;
        }
        public static string Encrypt(string plaintext, int length)
        {
            try
            {
                // ToHexString turns a null result (empty key or over-length plaintext) into empty
                // text. Exceptions, such as from a null plaintext, end in the null return below.
                return ToHexString(Encrypt(plaintext, MelraRel.AppConst.CommonKey, length));
            }
            catch
            {
            }

            return null;
        }
        /// <summary>
        /// Computed once when the type is initialised: the hex text Encrypt gives for an empty
        /// plaintext at MailMaxLength.
        /// </summary>
        public static string Empty { get; } = Encrypt(string.Empty, MelraRel.AppConst.MailMaxLength);


        public static string Decrypt(byte[] cipher, string keytext)
        {
            var key = System.Text.Encoding.ASCII.GetBytes(keytext);
            if (key.Length == 0)
            {
                return null;
            }

            var plainbuf = new List<byte>(cipher.Length);

            byte factor = key[key.Length - 1];
            for (int i = 0; i < cipher.Length; i += key.Length)
            {
                for (int j = 0; j < key.Length; j++)
                {
                    int ni = i + j;
                    if (ni >= cipher.Length)
                    {
                        break;
                    }

                    byte c = (byte)(cipher[ni] ^ key[j] ^ factor);
                    plainbuf.Add(c);
                    // The factor must absorb the cipher byte, not the recovered one, to stay in
                    // step with Encrypt. With the example above, 71 71 30 yields 41 00 00, which
                    // is trimmed to "A".
                    factor ^= cipher[ni];
                }
            }

            // Removing trailing zero characters drops the padding Encrypt added up to the fixed
            // length.
            return System.Text.Encoding.ASCII.GetString(plainbuf.ToArray()).TrimEnd('\0');
        }

        public static string Decrypt(string cipher)
        {
            try
            {
                if (cipher != null)
                {
                    return Decrypt(Cryptgraphy.FromHexString(cipher), MelraRel.AppConst.CommonKey);
                }
            }
            catch
            {
            }

            return null;
        }

        public static byte[] FromHexString(string hex)
        {
            // An odd-length string gets a trailing 0, so "ABC" becomes bytes AB and C0. Non-hex
            // characters make Convert.ToByte throw, which Decrypt(string) turns into null.
            string hexstr = (hex.Length % 2 != 0) ? hex + "0" : hex;
            return Enumerable.Range(0, hexstr.Length / 2).Select(x => Convert.ToByte(hexstr.Substring(2 * x, 2), 16)).ToArray();
        }

        public static string ToHexString(byte[] data)
        {
            if ((data == null) || (data.Length == 0))
            {
                return string.Empty;
            }

            // Each byte becomes two uppercase hex digits, so the text is twice as long as the
            // array.
            return data.Select(x => x.ToString("X02")).Aggregate((x, y) => x + y).TrimEnd('\0');
        }
    }
}
