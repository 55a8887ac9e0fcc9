using System;
using System.IO;
using System.Linq;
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

            FTP.FtpPw = password_ + "x";
            Assert.Equal(ConnectResult.Failed, new FTP(IPAddress.Loopback).InnerLogin());

            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            FTP.FtpPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.Equal(ConnectResult.Refused, new FTP(IPAddress.Loopback).InnerLogin());
        }

        [Fact]
        public void SettingFiles_UploadedToData_DownloadEqual()
        {
            var local = Path.Combine(root_, "local");
            Directory.CreateDirectory(local);
            var vxd = Path.Combine(local, "a.vxd");
            var sum = Path.Combine(local, "a.sum");
            var bytes = Enumerable.Range(0, 1500).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(vxd, bytes);
            File.WriteAllBytes(sum, new byte[] { 0x12, 0x34, 0x56, 0x78 });

            var ftp = new FTP(IPAddress.Loopback);
            Assert.True(ftp.Login());
            Assert.True(ftp.ChangeDirectory("/A/data"));
            ftp.UploadFile(vxd, "Vx3000.vxd");
            ftp.UploadFile(sum);
            Assert.Equal(new[] { "Vx3000.vxd", "a.sum" }, ftp.GetFileList().OrderBy(x => x, StringComparer.Ordinal));
            Assert.Equal(bytes.Length, ftp.GetFileSize("Vx3000.vxd"));

            var back = Path.Combine(local, "back.vxd");
            ftp.DownloadFile("Vx3000.vxd", back);
            ftp.CloseConnection();

            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(root_, "A", "data", "Vx3000.vxd")));
            Assert.Equal(bytes, File.ReadAllBytes(back));
        }

        [Fact]
        public void MailFolder_ListsTheTxtFiles()
        {
            var mail = Path.Combine(root_, "A", "mail");
            File.WriteAllText(Path.Combine(mail, "20260101_1.txt"), "Subject: a");
            File.WriteAllText(Path.Combine(mail, "20260102_2.txt"), "Subject: b");
            File.WriteAllText(Path.Combine(mail, "index.dat"), "x");

            var ftp = new FTP(IPAddress.Loopback);
            Assert.True(ftp.Login());
            Assert.True(ftp.ChangeDirectory("/A/mail"));
            Assert.Equal(new[] { "20260101_1.txt", "20260102_2.txt" }, ftp.GetFileList("*.txt"));
            ftp.CloseConnection();
        }
    }
}
