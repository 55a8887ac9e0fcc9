/*
 * Runs a Python FTP server on a fresh temporary root and points the static FTP settings at it. The
 * constructor builds the unit's folder tree, starts the process and waits until the server prints
 * its port. Dispose stops the process and deletes the tree. Because the settings are static, the
 * collection below keeps the classes that use this type from running at the same time.
 */
using System;
using System.Diagnostics;
using System.IO;
using MelraRel.Remote.Ftp;
using Xunit;

namespace RemoteOps.Tests
{
    // The stand-in unit FTP server (stubs/UnitFtp) on 127.0.0.1 over a new root with the unit's folders, and FTP.cs's
    // static settings pointed at it. Those settings are shared, so the classes that use it run one after another.
    public sealed class UnitFtpServer : IDisposable
    {
        private readonly Process server_;

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets its own root
        /// folder and its own password.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "unitftp-" + Guid.NewGuid().ToString("N"));
        public string Password { get; } = Guid.NewGuid().ToString("N");

        public UnitFtpServer()
        {
            foreach (var dir in new[] { "data", "Message", "mail" })
            {
                Directory.CreateDirectory(Path.Combine(Root, "A", dir));
            }
            // RepoRoot finds the checkout by looking for the script itself, so this works from any
            // build output folder.
            var script = Path.Combine(RepoRoot(), "stubs", "UnitFtp", "unit_ftp.py");
            server_ = Process.Start(new ProcessStartInfo("/usr/bin/python3")
            {
                ArgumentList = { script, Root, "ftp", Password },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            });
            FTP.FtpUsr = "ftp";
            FTP.FtpPw = Password;
            // Blocks on the server's first stdout line, which must be the bare port number. If the
            // process exits first, ReadLine returns null and int.Parse throws, so the constructor
            // fails.
            FTP.FtpPort = int.Parse(server_.StandardOutput.ReadLine());
            FTP.FtpPath = "";
        }

        public string Folder(string name) => Path.Combine(Root, "A", name);

        public void Dispose()
        {
            server_.Kill();
            server_.WaitForExit();
            // The delete is recursive, so files that tests left in the unit folders go too.
            Directory.Delete(Root, true);
        }

        private static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binary's folder. If no ancestor holds the script, dir becomes
            // null past the filesystem root and the loop throws.
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "UnitFtp", "unit_ftp.py")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }

    /// <summary>
    /// DisableParallelization runs this collection's classes one at a time and not alongside other
    /// collections.
    /// </summary>
    [CollectionDefinition("UnitFtp", DisableParallelization = true)]
    public class UnitFtpCollection
    {
    }
}
