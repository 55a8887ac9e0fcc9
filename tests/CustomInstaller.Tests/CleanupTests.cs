using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace CustomInstaller.Tests
{
    // OnAfterInstall itself cannot run on .NET 10: it calls File.GetAccessControl(string), which
    // .NET 10 lacks, so the whole method fails with MissingMethodException before its first line;
    // and its folder is the fixed CommonApplicationData. The backup clean-up it ends with takes its
    // folder as an argument and runs here, from the net48 build, through reflection.
    public class CleanupTests
    {
        [Fact]
        public void CleanupKeepsEveryBackupOfTheTenNewestStampsAndNothingElseIsTouched()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            for (int i = 1; i <= 12; i++)
            {
                File.WriteAllText(Path.Combine(dir, $"202601010000{i:D2}_VX-3000OperationSoftware_de.lng"), "");
                File.WriteAllText(Path.Combine(dir, $"202601010000{i:D2}_VX-3000OperationSoftware_ja.lng"), "");
            }
            File.WriteAllText(Path.Combine(dir, "VX-3000OperationSoftware_de.lng"), "");
            File.WriteAllText(Path.Combine(dir, "20250101000000_notes.txt"), "");

            var type = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "CustomInstaller.dll")).GetType("CustomInstaller.CustomInstaller");
            type.GetMethod("cleanupOldLng", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { dir });

            var left = Directory.GetFiles(dir).Select(Path.GetFileName).ToList();
            Directory.Delete(dir, true);
            Assert.Equal(22, left.Count);
            Assert.DoesNotContain(left, x => x.StartsWith("20260101000001_") || x.StartsWith("20260101000002_"));
            Assert.Contains("20260101000003_VX-3000OperationSoftware_ja.lng", left);
            Assert.Contains("VX-3000OperationSoftware_de.lng", left);
            Assert.Contains("20250101000000_notes.txt", left);
        }
    }
}
