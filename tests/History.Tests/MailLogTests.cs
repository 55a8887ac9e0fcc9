/*
 * Checks VxMailParser against mail log files written into a per-test temporary directory. A log
 * with a send date, subject, result line and body mark opens and is valid, and its body is
 * everything after the mark. A log with no result line still opens but is invalid, with an empty
 * result. A log with no body mark, or a missing file, fails to open and leaves no headers behind.
 */
using System;
using System.IO;
using MelraRel.Utility;
using Xunit;

namespace History.Tests
{
    public class MailLogTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps runs from sharing files. xUnit builds one instance per
        /// test, so the constructor and Dispose bracket each test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "History.Tests." + Guid.NewGuid().ToString("N"));

        public MailLogTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Deleting recursively removes every file the test wrote, together with the directory.
            Directory.Delete(dir, true);
        }

        private string Write(string name, string text)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        // The list keeps a log only when Open and IsValid both hold (SendMailLogViewModel.DoReceiveMailLog).
        [Fact]
        public void ValidMailLogGivesDateSubjectAndResult()
        {
            var valid = Write("0001.txt",
                "Sent date:2026/12/13 10:20:30\nSubject:VX-3000 fault: amplifier\nTo:someone@example.com\n" +
                "Transmission success or failure:success\n***** MailBody *****\nAmplifier 1 failed.\n");
            var parser = new VxMailParser();

            Assert.True(parser.Open(valid));
            Assert.True(parser.IsValid);
            Assert.Equal("2026/12/13 10:20:30", parser.Date);
            Assert.Equal("VX-3000 fault: amplifier", parser.Subject);
            Assert.Equal("success", parser.Result);
        }

        [Fact]
        public void MailLogBodyIsTheTextAfterTheBodyMark()
        {
            var path = Write("0001.txt",
                "Sent date:2026/12/13 10:20:30\nSubject:s\nTransmission success or failure:success\n***** MailBody *****\nAmplifier 1 failed.\nZone 2 open.\n");
            var parser = new VxMailParser();

            Assert.True(parser.Open(path));
            Assert.Equal("Amplifier 1 failed.\nZone 2 open.\n", parser.Body);
        }

        [Fact]
        public void MailLogWithoutBodyMarkOrHeaderIsNotListedAndLeavesNothingFromTheLastFile()
        {
            var valid = Write("0001.txt",
                "Sent date:2026/12/13 10:20:30\nSubject:s\nTransmission success or failure:failure\n***** MailBody *****\n");
            var noResult = Write("0002.txt", "Sent date:2026/12/13 11:00:00\nSubject:s\n***** MailBody *****\nbody\n");
            var noMark = Write("0003.txt", "Sent date:2026/12/13 11:00:00\nSubject:s\nTransmission success or failure:success\n");
            var parser = new VxMailParser();

            Assert.True(parser.Open(valid));
            // Reopening must clear what the first file left: Result becomes empty and IsValid
            // false. After the failed opens, Headers must also be empty.
            Assert.True(parser.Open(noResult));
            Assert.False(parser.IsValid);
            Assert.Equal(string.Empty, parser.Result);
            Assert.False(parser.Open(noMark));
            Assert.False(parser.Open(Path.Combine(dir, "missing.txt")));
            Assert.Empty(parser.Headers);
        }
    }
}
