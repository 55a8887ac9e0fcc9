/*
 * Round-trips history records through BinaryFileUtil's Save and Load, using the header string that
 * HistoryDataManager uses. Load must refuse a file whose header differs or is cut short, or whose
 * data is not a whole number of 16-byte records. Each test runs in its own temp folder, which the
 * constructor makes and Dispose deletes with everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MelraRel;
using Xunit;

namespace History.Tests
{
    public class HistoryFileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the Guid gives every test a folder of its
        /// own.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "History.Tests." + Guid.NewGuid().ToString("N"));

        public HistoryFileTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // [u32 seconds since 1970][u16 type][u8 unit][u8 info][u16 factor][u16 contents1][u16 contents2][u16 detail], big-endian
        private static byte[] Record(int seconds, int type, int unit, int info, int factor, int contents1, int contents2, int detail)
        {
            // Each field is written most significant byte first, and each byte cast keeps the low
            // eight bits. For example, seconds 90061 (0x00015FCD) is written as 00 01 5F CD.
            return new byte[]
            {
                (byte)(seconds >> 24), (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds,
                (byte)(type >> 8), (byte)type, (byte)unit, (byte)info,
                (byte)(factor >> 8), (byte)factor, (byte)(contents1 >> 8), (byte)contents1,
                (byte)(contents2 >> 8), (byte)contents2, (byte)(detail >> 8), (byte)detail,
            };
        }

        /// <summary>
        /// The parts are joined into a single file, so a test can build a file from a header,
        /// records and stray bytes.
        /// </summary>
        private string Write(string name, params byte[][] parts)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, parts.SelectMany(p => p).ToArray());
            return path;
        }

        [Fact]
        public void SavedHistoryLoadsBackRecordByRecord()
        {
            var rows = new List<byte[]> { Record(90061, 0, 1, 0, 0, 0, 0, 0), Record(90062, 20, 2, 0, 0, 0, 0, 1) };
            var path = Path.Combine(dir, "OperationLog.v3l");

            BinaryFileUtil.Instance.Save(path, rows, HistoryDataManagerHeader);

            // Save writes the ASCII header and then the records back to back, with no counts or
            // separators between them.
            Assert.Equal(Encoding.ASCII.GetBytes(HistoryDataManagerHeader).Concat(rows.SelectMany(r => r)), File.ReadAllBytes(path));
            var loaded = BinaryFileUtil.Instance.Load(path, HistoryDataManagerHeader);
            // The records come back split at 16-byte boundaries, with the same content and order.
            Assert.Equal(rows, loaded);
        }

        [Fact]
        public void FileWithShortTailOrOtherHeaderIsRefused()
        {
            var header = Encoding.ASCII.GetBytes(HistoryDataManagerHeader);
            // Eight stray bytes after one whole record leave half a record at the end.
            var shortTail = Write("short.v3l", header, Record(1, 0, 1, 0, 0, 0, 0, 0), new byte[8]);
            var otherHeader = Write("other.v3l", Encoding.ASCII.GetBytes("VX3000Systen"), Record(1, 0, 1, 0, 0, 0, 0, 0));
            // Only the first five header bytes are written, so the header is cut off before it
            // ends.
            var headerCut = Write("cut.v3l", header.Take(5).ToArray());

            Assert.Throws<FileLoadException>(() => BinaryFileUtil.Instance.Load(shortTail, HistoryDataManagerHeader));
            Assert.Throws<FileLoadException>(() => BinaryFileUtil.Instance.Load(otherHeader, HistoryDataManagerHeader));
            Assert.Throws<FileLoadException>(() => BinaryFileUtil.Instance.Load(headerCut, HistoryDataManagerHeader));
            // A file with the header and no records loads as an empty list instead of being
            // refused.
            Assert.Empty(BinaryFileUtil.Instance.Load(Write("empty.v3l", header), HistoryDataManagerHeader));
        }

        /// <summary>
        /// Taking the header from HistoryDataManager keeps these tests on the header that the
        /// program actually writes.
        /// </summary>
        private static readonly string HistoryDataManagerHeader = HistoryDataManager.HISTORYDATA_HEADER_STR;
    }
}
