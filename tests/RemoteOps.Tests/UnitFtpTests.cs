using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MelraRel.Remote;
using MelraRel.Remote.Ftp;
using Xunit;

namespace RemoteOps.Tests
{
    // The FTP client (FTP.cs) under upload, download and the mail log, against the stand-in unit FTP server
    // (stubs/UnitFtp) on 127.0.0.1: login, transfers of the setting files, the file mask of the mail folder.
    [Collection("UnitFtp")]
    public class UnitFtpTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own server and root,
        /// and Dispose removes them.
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
            var ftp = new FTP(IPAddress.Loopback);
            Assert.Equal(ConnectResult.Succeeded, ftp.InnerLogin());
            ftp.CloseConnection();

            // This changes only the static setting. The next test's server constructor sets FtpPw
            // and FtpPort again.
            FTP.FtpPw = password_ + "x";
            Assert.Equal(ConnectResult.Failed, new FTP(IPAddress.Loopback).InnerLogin());

            // The port is taken from a listener that is stopped again, so nothing listens there
            // and the connect is refused.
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
            // index.dat must not be listed. The asserted order is by name.
            File.WriteAllText(Path.Combine(mail, "index.dat"), "x");

            var ftp = new FTP(IPAddress.Loopback);
            Assert.True(ftp.Login());
            Assert.True(ftp.ChangeDirectory("/A/mail"));
            Assert.Equal(new[] { "20260101_1.txt", "20260102_2.txt" }, ftp.GetFileList("*.txt"));
            ftp.CloseConnection();
        }
    }
}
