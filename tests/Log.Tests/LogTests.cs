/*
 * Checks that DetailLog writes a .tra file in LogBase.LogFolderPath. The file must hold the fixed
 * header line, the column heading line and one line per Write. A message written without arguments
 * must appear as is, even when it holds a brace.
 */
using System.IO;
using Xunit;

namespace Log.Tests
{
    public class LogTests
    {
        [Fact]
        public void DetailLogWritesHeaderColumnsAndOneRowPerWrite_EvenWithBraces()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            LogBase.LogFolderPath = dir;
            LogBase.FixedHeaderString = "FIXED HEADER";
            DetailLog.Write("first {0}", 1);
            DetailLog.Write("a{b");
            DetailLog.Dispose();

            // Each row starts with date, time and TID columns, so only the end of each line is
            // compared.
            var lines = File.ReadAllLines(Directory.GetFiles(dir, "*.tra")[0]);
            Assert.Equal(4, lines.Length);
            Assert.Equal("FIXED HEADER", lines[0]);
            Assert.Equal("日付\t時間\tTID\t内容", lines[1]);
            Assert.EndsWith("\tfirst 1", lines[2]);
            Assert.EndsWith("\ta{b", lines[3]);
            Directory.Delete(dir, true);
        }
    }
}
