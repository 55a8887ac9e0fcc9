/*
 * Checks that PathManager.SettingDataCopy copies a .vx3 system file into a target folder along
 * with its same-named sidecar files and its message folder. Files of another system in the same
 * folder must stay behind. A read-only source must arrive as a writable copy. Dispose clears file
 * attributes first, because the test leaves a read-only file inside the tree it deletes.
 */
using System;
using System.IO;
using Xunit;

namespace MelraRel.Tests
{
    public class PathManagerTests : IDisposable
    {
        /// <summary>
        /// The folder is not made here; the test's CreateDirectory call for the message folder
        /// creates it and all its parents.
        /// </summary>
        private readonly string dir_ = Path.Combine(Path.GetTempPath(), "MelraRel.Tests." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            foreach (var file in Directory.GetFiles(dir_, "*", SearchOption.AllDirectories))
            {
                // A read-only file could stop the recursive delete, so every file is set to Normal
                // first.
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(dir_, true);
        }

        // Opening a system file copies it with its sidecars into the working folder
        // (ApplicationContext.OpenVxd: SettingDataCopy(path, TempSystemDataFolder, true, true)).
        [Fact]
        public void SettingDataCopyTakesTheSidecarsAndTheMessageFolder()
        {
            var src = Path.Combine(dir_, "site");
            // The message folder is derived from the system file's path, and the copy is looked up
            // the same way.
            var msg = PathManager.GetMessageDirPath(Path.Combine(src, "a.vx3"));
            Directory.CreateDirectory(msg);
            File.WriteAllText(Path.Combine(src, "a.vx3"), "vx3");
            File.WriteAllText(Path.Combine(src, "a.sum"), "0000abcd");
            File.WriteAllText(Path.Combine(src, "a.vxt"), "vxt");
            File.WriteAllText(Path.Combine(src, "a.sumt"), "00001234");
            // This is a different system in the same folder, so it must not be copied.
            File.WriteAllText(Path.Combine(src, "b.vx3"), "another system");
            // The syllable file name is asked for with the int 3 here and with the string "3" when
            // it is checked, so both overloads must give the same name.
            File.WriteAllText(Path.Combine(msg, PathManager.GetSyllableFilename(3)), "wav");
            File.WriteAllText(Path.Combine(msg, PathManager.MessageSumFileName), "8,1024");
            // A file from a read-only medium stays deletable in the working folder.
            File.SetAttributes(Path.Combine(src, "a.vx3"), FileAttributes.ReadOnly);
            var dst = Path.Combine(dir_, "work");

            PathManager.SettingDataCopy(Path.Combine(src, "a.vx3"), dst, true, true);

            Assert.Equal("vx3", File.ReadAllText(Path.Combine(dst, "a.vx3")));
            Assert.Equal("0000abcd", File.ReadAllText(Path.Combine(dst, "a.sum")));
            Assert.Equal("vxt", File.ReadAllText(Path.Combine(dst, "a.vxt")));
            Assert.Equal("00001234", File.ReadAllText(Path.Combine(dst, "a.sumt")));
            // No a.xml was written in the source, and the copy must not create one either.
            Assert.False(File.Exists(Path.Combine(dst, "a.xml")));
            Assert.False(File.Exists(Path.Combine(dst, "b.vx3")));
            var dstMsg = PathManager.GetMessageDirPath(Path.Combine(dst, "a.vx3"));
            Assert.Equal("wav", File.ReadAllText(Path.Combine(dstMsg, PathManager.GetSyllableFilename("3"))));
            Assert.Equal("8,1024", File.ReadAllText(Path.Combine(dstMsg, PathManager.MessageSumFileName)));
            // Only the copy is checked; the source file stays read-only.
            Assert.False(new FileInfo(Path.Combine(dst, "a.vx3")).IsReadOnly);
        }
    }
}
