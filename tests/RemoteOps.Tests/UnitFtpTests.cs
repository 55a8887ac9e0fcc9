/*
 * Drives the FTP client against a local FTP server on the loopback address, which each test gets
 * fresh and disposes at its end. The tests cover login results for the right password, a wrong one
 * and a port with nothing listening. They also cover a masked listing, deletes, uploads, failures
 * after a bad login, a greeting split over two reads and a manager logging in twice. The client's
 * password and port are static fields that several tests overwrite, so the class sits in an xUnit
 * collection, whose tests do not run in parallel with each other.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelraRel.Remote;
using MelraRel.Remote.Ftp;
using MelraRel.Remote.Unit;
using Xunit;

namespace RemoteOps.Tests
{
    // The FTP client (FTP.cs) under upload, download and the mail log, against the stand-in unit FTP server
    // (stubs/UnitFtp) on 127.0.0.1: login, transfers of the setting files, the file mask of the mail folder.
    [Collection("UnitFtp")]
    public class UnitFtpTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// server here and Dispose stops it when that test ends.
        /// </summary>
        private readonly UnitFtpServer server_ = new UnitFtpServer();
        private string root_ => server_.Root;
        private string password_ => server_.Password;

        public void Dispose()
        {
            server_.Dispose();
        }

        [Fact]
        public void Login_TakesTheSetPasswordOnly_AndTellsARefusedPort()
        {
            // No password or port is set before this login, so it can only succeed because
            // FTP.FtpPw and FTP.FtpPort already point at server_ when the test begins.
            var ftp = new FTP(IPAddress.Loopback);
            Assert.Equal(ConnectResult.Succeeded, ftp.InnerLogin());
            ftp.CloseConnection();

            // One appended character makes the password wrong, and the server must then answer the
            // login as Failed, not Refused.
            FTP.FtpPw = password_ + "x";
            Assert.Equal(ConnectResult.Failed, new FTP(IPAddress.Loopback).InnerLogin());

            // Binding port 0 lets the system pick a free port, and stopping the listener again
            // leaves nothing behind that port, so the connect is refused rather than answered.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            FTP.FtpPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.Equal(ConnectResult.Refused, new FTP(IPAddress.Loopback).InnerLogin());
        }

        [Fact]
        public void MailFolder_ListsTheTxtFiles()
        {
            var mail = Path.Combine(root_, "A", "mail");
            File.WriteAllText(Path.Combine(mail, "20260101_1.txt"), "Subject: a");
            File.WriteAllText(Path.Combine(mail, "20260102_2.txt"), "Subject: b");
            File.WriteAllText(Path.Combine(mail, "2026-01-03 3.txt"), "Subject: c");
            File.WriteAllText(Path.Combine(mail, "index.dat"), "x");

            var ftp = new FTP(IPAddress.Loopback);
            Assert.True(ftp.Login());
            Assert.True(ftp.ChangeDirectory("/A/mail"));
            // The expected order is ordinal: '-' sorts before every digit, so the dashed name
            // comes ahead of the two names that continue with digits, and index.dat is left out by
            // the mask.
            Assert.Equal(new[] { "2026-01-03 3.txt", "20260101_1.txt", "20260102_2.txt" }, ftp.GetFileList("*.txt"));
            ftp.CloseConnection();
        }

        // A failed login (wrong password) before a listing or a transfer is told as an FTP error.
        [Fact]
        public void ListingAndTransfers_AfterAFailedLogin_ThrowAnFtpError()
        {
            FTP.FtpPw = password_ + "x";
            var local = Path.Combine(root_, "site.vx3");
            File.WriteAllText(local, "x");

            // Login is never called here, and the test expects each of the three calls below to
            // throw FTPException while the wrong password is set.
            var ftp = new FTP(IPAddress.Loopback);
            Assert.Throws<FTPException>(() => ftp.GetFileList("*.txt"));
            Assert.Throws<FTPException>(() => ftp.DownloadFile("Vx3000.vx3", Path.Combine(root_, "copy.vx3")));
            Assert.Throws<FTPException>(() => ftp.UploadFile(local));
        }

        [Fact]
        public void Upload_OfAMissingLocalFile_StoresNothingOnTheUnit()
        {
            File.WriteAllText(Path.Combine(server_.Folder("data"), "Vx3000.vx3"), "x");
            var ftp = new FTP(IPAddress.Loopback);
            Assert.True(ftp.Login());
            Assert.True(ftp.ChangeDirectory("/A/data"));

            // A missing local file surfaces as FTPException too, and afterwards neither the folder
            // nor the listing may hold anything new.
            Assert.Throws<FTPException>(() => ftp.UploadFile(Path.Combine(root_, "none.vx3")));
            Assert.False(File.Exists(Path.Combine(server_.Folder("data"), "none.vx3")));
            Assert.Equal(new[] { "Vx3000.vx3" }, ftp.GetFileList("*.vx3"));
            ftp.CloseConnection();
        }

        [Fact]
        public void Delete_TellsWhetherTheUnitDeletedTheFile()
        {
            var old = Path.Combine(server_.Folder("data"), "Vx3000.vx3old");
            File.WriteAllText(old, "x");
            var ftp = new FTP(IPAddress.Loopback);
            Assert.True(ftp.Login());
            Assert.True(ftp.ChangeDirectory("/A/data"));

            // The first delete returns true and the file is gone, and repeating it on the now
            // missing file returns false instead of throwing.
            Assert.True(ftp.DeleteFile("Vx3000.vx3old"));
            Assert.False(File.Exists(old));
            Assert.False(ftp.DeleteFile("Vx3000.vx3old"));
            ftp.CloseConnection();
        }

        // The unit's greeting comes in two reads, the first without its line end.
        [Fact]
        public void Login_TakesAReplySplitAcrossReads()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            FTP.FtpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            var unit = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                {
                    Action<string> send = text => client.GetStream().Write(Encoding.ASCII.GetBytes(text));
                    send("220 Unit");
                    // Each send writes straight to the network stream, and the 200 ms gap makes
                    // the client's first read end at the greeting's first half with no line end,
                    // so it must read again to get the full reply.
                    Thread.Sleep(200);
                    send(" ready\r\n");
                    // The loop answers USER with 230, so no PASS step is needed, and anything else
                    // with 250, until the client sends QUIT or closes the connection and ReadLine
                    // returns null.
                    for (string line; (line = reader.ReadLine()) != null && line != "QUIT";)
                    {
                        send(line.StartsWith("USER ") ? "230 Logged in\r\n" : "250 OK\r\n");
                    }
                    send("221 Bye\r\n");
                }
            });

            var ftp = new FTP(IPAddress.Loopback);
            Assert.Equal(ConnectResult.Succeeded, ftp.InnerLogin());
            ftp.CloseConnection();
            Assert.True(unit.Wait(5000));
            listener.Stop();
        }

        // A second login of the same manager starts again at the unit's root, so the data folder is entered anew.
        [Fact]
        public void Manager_LoginAgain_ListsTheDataFolder()
        {
            File.WriteAllText(Path.Combine(server_.Folder("data"), "Vx3000.vx3"), "x");
            File.WriteAllText(Path.Combine(server_.Folder("data"), "Vx3000.sum"), "0");
            var manager = new FtpManager(new RemoteUnit(new RemoteUnitSetting("0", "unit", "127.0.0.1", "255.255.255.0", "", "")));
            Assert.Equal(FtpLoginResult.Success, manager.Login());
            Assert.True(manager.changeSettingDataDirectory());
            manager.Close();

            Assert.Equal(FtpLoginResult.Success, manager.Login());
            // No changeSettingDataDirectory call comes between the second Login and this check, so
            // the check must find the data folder's files on its own.
            Assert.True(manager.isExistsSettingFile());
            manager.Close();
        }
    }
}
