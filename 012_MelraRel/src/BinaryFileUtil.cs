/*
 * Reads and writes a binary file made of an optional ASCII header followed by fixed 16-byte
 * records. Load checks the header and splits the rest into 16-byte arrays. Save writes the header
 * and then each array back-to-back. The class keeps no state and is reached through one shared
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MelraRel
{
    public class BinaryFileUtil
    {
        private static BinaryFileUtil sInstance = new BinaryFileUtil();
        public static BinaryFileUtil Instance { get { return sInstance; } }

        public List<Byte[]> Load(String path, String header = null)
        {
            List<Byte[]> rowList = new List<byte[]>();

            try
            {
                using (var stream = new BinaryReader(File.OpenRead(path)))
                {
                    Byte[] row = null;
                    if (header != null)
                    {
                        var headerBytes = Encoding.ASCII.GetBytes(header);
                        // ReadBytes returns fewer bytes at end of file, so a file shorter than the
                        // header also fails the comparison below and is rejected.
                        row = stream.ReadBytes(headerBytes.Length);
                        if (!headerBytes.SequenceEqual(row))
                        {
                            throw new FileLoadException("Invalid file.");
                        }
                    }
                    do
                    {
                        // A final read of 1 to 15 bytes means the length after the header is not a
                        // multiple of 16. For example, 40 bytes gives two rows and then an 8-byte
                        // remainder, which rejects the whole file instead of dropping the tail.
                        row = stream.ReadBytes(16);
                        if (row.Length != 0)
                        {
                            if (row.Length == 16)
                            {
                                rowList.Add(row);
                            }
                            else
                            {
                                throw new FileLoadException("Invalid file.");
                            }
                        }
                    } while (row.Length != 0);
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return rowList;
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. Rows are written as given, without
        /// checking their length, so Load reads the file back only when every row has 16 bytes.
        /// Failures surface as exceptions rather than a false return.
        /// </summary>
        public Boolean Save(String path, List<Byte[]> rowList, String header = null)
        {
            try
            {
                using (var stream = new BinaryWriter(File.Open(path, FileMode.Create)))
                {
                    if (header != null)
                    {
                        var headerBytes = Encoding.ASCII.GetBytes(header);
                        stream.Write(headerBytes);
                    }

                    foreach (var row in rowList)
                    {
                        stream.Write(row);
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
