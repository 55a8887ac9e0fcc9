using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DataClass;
using MelraRel;
using MelraRel.Remote.Unit;
using MelraRel.Utility;
using VxUnit;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;
using static MelraRel.Remote.Windows.RemoteConst;
using MessageType = MelraRel.ProgressWaitWorkerDialog.MessageType;

namespace RemoteOps.Tests
{
    // The unit jobs as RemoteUnit runs them for the screens (RemoteControl*.cs, which are WPF, call these methods),
    // against the stand-in unit (stubs/VxUnit) and the stand-in unit FTP server (stubs/UnitFtp) on 127.0.0.1.
    [Collection("UnitFtp")]
    public class RemoteUnitJobTests : IDisposable
    {
        private readonly UnitFtpServer ftp_ = new UnitFtpServer();
        /// <summary>
        /// Authentication and password changes are checked against this password; the AuthUpdate
        /// handler in PasswordChange replaces it.
        /// </summary>
        private readonly StandInUnit unit_ = new StandInUnit { Password = "1234" };
        /// <summary>
        /// Holds every request that an Answer handler received, in arrival order; the
        /// impedance-edit test compares this whole order.
        /// </summary>
        private readonly ConcurrentQueue<ResponseData> requests_ = new ConcurrentQueue<ResponseData>();
        private readonly ProgressWaitWorkerDialog progress_ = new ProgressWaitWorkerDialog();
        private readonly string local_;

        public RemoteUnitJobTests()
        {
            local_ = Path.Combine(ftp_.Root, "local");
            Directory.CreateDirectory(local_);
        }

        public void Dispose()
        {
            unit_.Dispose();
            ftp_.Dispose();
        }

        // A unit from the settings, at the stand-ins' address and port; "0" is the leader.
        private RemoteUnit Unit(string id = "3")
        {
            return new RemoteUnit(new RemoteUnitSetting(id, "unit", "127.0.0.1", "255.255.255.0", "", "")) { Port = unit_.Port };
        }

        // The unit answers these ids with the given reply and keeps each request.
        private void Answer(eCmdType id, Func<ResponseData, Reply> reply)
        {
            // The request is logged before the reply is built, so it is recorded even when the
            // reply is a failure code; setting unit_.Answers directly, as some tests do later,
            // skips the logging.
            unit_.Answers[id] = r => { requests_.Enqueue(r); return reply(r); };
        }

        private ResponseData[] Sent(eCmdType id) => requests_.Where(r => r.Id == id).ToArray();

        /// <summary>
        /// Packs values as big-endian 16-bit words, so Words(1, 5) gives 00 01 00 05; any bits
        /// above 16 are dropped.
        /// </summary>
        private static byte[] Words(params int[] values) => values.SelectMany(v => new[] { (byte)(v >> 8), (byte)v }).ToArray();

        [Fact]
        public void ConnectAndAuth_TakeTheUnitsPasswordOnly()
        {
            var remote = Unit();
            Assert.Equal(eRemoteResult.Success, remote.executeConnect(progress_, false).ResultType);
            Assert.Equal(eRemoteResult.RemoteFail, remote.executeAuth(progress_, "0000").ResultType);
            Assert.Equal(MessageType.fail_authentication, progress_.Messages.Last());
            Assert.Equal(eRemoteResult.Success, remote.executeAuth(progress_, "1234").ResultType);

            // Takes a free ephemeral port and then stops listening on it, so a connection attempt
            // is refused, which must come back as ConnectFail with SocketRefused.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var nobody = Unit();
            nobody.Port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.Equal(eRemoteResult.ConnectFail, nobody.executeConnect(progress_, false).ResultType);
            Assert.Equal(MessageType.SocketRefused, progress_.Messages.Last());
        }

        [Fact]
        public void PasswordChange_NeedsTheOldPassword()
        {
            Answer(eCmdType.AuthUpdate, r => { unit_.Password = Encoding.ASCII.GetString(r.PayloadData); return Reply.Ok(); });
            var remote = Unit();

            // With a wrong old password no AuthUpdate is sent and the stored password stays
            // "1234", so updatePw must authenticate with the old password first.
            Assert.Equal(eRemoteResult.RemoteFail, remote.updatePw(progress_, "0000", "5678"));
            Assert.Empty(Sent(eCmdType.AuthUpdate));
            Assert.Equal("1234", unit_.Password);

            Assert.Equal(eRemoteResult.Success, remote.updatePw(progress_, "1234", "5678"));
            Assert.Equal("5678", unit_.Password);
            // A fresh unit authenticating with the new password proves the change took; it passes
            // a null progress dialog.
            Assert.Equal(eRemoteResult.Success, Unit().executeAuth(null, "5678").ResultType);
        }

        [Fact]
        public void TimeGetAndSet()
        {
            Answer(eCmdType.MentTimeGet, _ => Reply.Ok(Encoding.ASCII.GetBytes("2026/12/13 21:00:00")));
            Answer(eCmdType.MentTimeUpdate, _ => Reply.Ok());
            var remote = Unit();

            Assert.Equal(eRemoteResult.Success, remote.updateTime(progress_, "20261213120000", 540));
            // Only the prefix is checked, because the payload carries the time string followed by
            // more data built from the second argument.
            Assert.StartsWith("20261213120000", Encoding.ASCII.GetString(Sent(eCmdType.MentTimeUpdate).Single().PayloadData));
            Assert.Equal("2026/12/13 21:00:00", remote.getTime());

            // A refusal to set the time is reported as ConnectFail with fail_connection, not as
            // RemoteFail.
            unit_.Answers[eCmdType.MentTimeUpdate] = _ => Reply.Code((ushort)eResponseCmd.invalidparameter);
            Assert.Equal(eRemoteResult.ConnectFail, remote.updateTime(progress_, "20261213120000", 540));
            Assert.Equal(MessageType.fail_connection, progress_.Messages.Last());
        }

        [Fact]
        public void ImpedanceInit_MeasuresTheZones_AndStopsOnABroadcast()
        {
            // The handler captures state and reads it on each poll, so setting it to 2 later
            // changes what the next run sees.
            ushort state = 0;
            Answer(eCmdType.MentImpInit, _ => Reply.Ok());
            Answer(eCmdType.MentImpGetState, _ => Reply.Ok(Words(state)));
            var remote = Unit();

            Assert.Equal(eRemoteResult.Success, remote.mentImpInitExecute(progress_, new ushort[] { 1, 5 }));
            // The first two payload bytes are skipped; the rest are the requested zones as
            // big-endian words.
            Assert.Equal(Words(1, 5), Sent(eCmdType.MentImpInit).Single().PayloadData.Skip(2).ToArray());
            Assert.NotEmpty(Sent(eCmdType.MentImpGetState));
            Assert.False(remote.IsConnect);

            state = 2;
            Assert.Equal(eRemoteResult.RemoteFail, remote.mentImpInitExecute(progress_, new ushort[] { 1 }));
            Assert.Equal(MessageType.mentImpInit_Suspended_GeneralBroadcast, progress_.Messages.Last());
        }

        [Fact]
        public void ImpedanceInit_WaitsASecondBetweenPolls_WhileTheUnitIsMeasuring()
        {
            int polls = 0;
            Answer(eCmdType.MentImpInit, _ => Reply.Ok());
            // Polls 1 to 3 answer "measuring" (0) and poll 4 answers 2, so the job stops after
            // exactly four polls.
            Answer(eCmdType.MentImpGetState, _ => Reply.Ok(Words(++polls <= 3 ? 0 : 2)));
            var watch = System.Diagnostics.Stopwatch.StartNew();

            Assert.Equal(eRemoteResult.RemoteFail, Unit().mentImpInitExecute(progress_, new ushort[] { 1 }));
            Assert.Equal(4, polls);
            // Three waits of about one second each would take roughly 3000 ms; the 2500 ms bound
            // leaves room for timer slack.
            Assert.True(watch.ElapsedMilliseconds >= 2500, $"3 measuring polls took {watch.ElapsedMilliseconds} ms");
        }

        [Fact]
        public void ImpedanceEdit_SendsValuesThenThresholds()
        {
            Answer(eCmdType.MentImpUpdateValue, _ => Reply.Ok());
            Answer(eCmdType.MentFaultUpdateZone, _ => Reply.Ok());
            var remote = Unit();
            var values = new[] { new ImpedanceInfo(3, 1, "00001234") };
            var thresholds = new[] { new ThresholdInfo(3, 20, 30) };

            Assert.Equal(eRemoteResult.Success, remote.ImpEditUpdateExecute(progress_, values, thresholds));
            Assert.Equal(new[] { eCmdType.MentImpUpdateValue, eCmdType.MentFaultUpdateZone }, requests_.Select(r => r.Id));

            unit_.Answers[eCmdType.MentFaultUpdateZone] = _ => Reply.Code((ushort)eResponseCmd.invalidparameter);
            // The values step still succeeds, so this shows that a failed threshold step fails the
            // whole job.
            Assert.Equal(eRemoteResult.RemoteFail, remote.ImpEditUpdateExecute(progress_, values, thresholds));
        }

        // Setting files as the program saves them: each beside its sum file.
        private (string vxd, string vxp, string vxt) SaveSettings(string name)
        {
            var vxd = Path.Combine(local_, name + ".vx3");
            // The 600 bytes need no meaning beyond the type marker at offset 32; the sum file
            // holds their CRC32 as eight lowercase hex digits.
            var bytes = Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray();
            Encoding.ASCII.GetBytes("VX-3000SYSTEM").CopyTo(bytes, 32);
            File.WriteAllBytes(vxd, bytes);
            File.WriteAllText(Path.ChangeExtension(vxd, "sum"), Utility.CalcSumCheckCRC32(vxd).ToString("x8"));

            var vxp = new VXP();
            vxp.aSystemPreset().CooperationPort = 40000;
            Assert.Equal(SettingsBase.rcode.Succeeded, vxp.Save(Path.ChangeExtension(vxd, "vxp")));
            var vxt = new VXT();
            // The timer file records the vx3's CRC32, which ties it to that setting file.
            vxt.aSystemConfig().Checksum = Utility.CalcSumCheckCRC32(vxd);
            Assert.Equal(SettingsBase.rcode.Succeeded, vxt.Save(Path.ChangeExtension(vxd, "vxt")));
            return (vxd, Path.ChangeExtension(vxd, "vxp"), Path.ChangeExtension(vxd, "vxt"));
        }

        /// <summary>
        /// Pairs each local extension with its name in the unit's data folder; sump and sumt are
        /// not written by SaveSettings, so the VXP and VXT saves must create them.
        /// </summary>
        private static readonly (string local, string unit)[] Files =
        {
            ("vx3", "Vx3000.vx3"), ("sum", "Vx3000.sum"), ("vxp", "Vx3000.vxp"), ("sump", "Vx3000.sump"), ("vxt", "Vx3000.vxt"), ("sumt", "Vx3000.sumt"),
        };

        // Upload (RemoteControlSettingBase.remoteUploadSetting): in maintenance state the changed files go to /A/data
        // with their sums, then the setting-update command makes the unit take them. Unchanged files are not sent again.
        [Fact]
        public void Upload_WritesTheSettingFilesToData_ThenTheSettingUpdate()
        {
            Answer(eCmdType.MentSystemUpdateState, _ => Reply.Ok());
            Answer(eCmdType.MentSettingUpdate, _ => Reply.Ok());
            var (vxd, vxp, vxt) = SaveSettings("site");
            var remote = Unit("0");
            var info = new RemoteUnit.UploadInfo(remote, vxd, vxp, vxt, null);

            // Authenticates first; the upload runs on that session with leader unit "0".
            Assert.Equal(eRemoteResult.Success, remote.executeAuth(progress_, "1234").ResultType);
            Assert.Equal(eRemoteResult.UploadComplete, remote.executeUpload(info, false, progress_, "1234").ResultType);
            // The update-state request carries exactly the two bytes 0 and 1, which puts the unit
            // into the state in which it accepts files.
            Assert.Equal(new byte[] { 0, 1 }, Sent(eCmdType.MentSystemUpdateState).Single().PayloadData);
            foreach (var (local, onUnit) in Files)
            {
                Assert.Equal(File.ReadAllBytes(Path.ChangeExtension(vxd, local)), File.ReadAllBytes(Path.Combine(ftp_.Folder("data"), onUnit)));
            }
            Assert.Equal(eRemoteResult.Success, remote.executeSystemReset(progress_));
            Assert.Single(Sent(eCmdType.MentSettingUpdate));

            // Gives the unit a one-byte vx3 that differs from the local file; the upload is still
            // skipped and the file is left as it is, so a differing vx3 alone does not trigger a
            // resend.
            File.Delete(Path.Combine(ftp_.Folder("data"), "Vx3000.vx3"));
            File.WriteAllBytes(Path.Combine(ftp_.Folder("data"), "Vx3000.vx3"), new byte[] { 1 });
            remote.executeAuth(progress_, "1234");
            Assert.Equal(eRemoteResult.UploadSkipped, remote.executeUpload(info, false, progress_, "1234").ResultType);
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(ftp_.Folder("data"), "Vx3000.vx3")));
        }

        [Fact]
        public void Download_BringsTheUnitsSettingFilesBack()
        {
            var (vxd, _, _) = SaveSettings("site");
            foreach (var (local, onUnit) in Files)
            {
                File.Copy(Path.ChangeExtension(vxd, local), Path.Combine(ftp_.Folder("data"), onUnit));
            }
            var remote = Unit();
            // Downloads under a new folder and base name, so each file is compared by its
            // extension.
            var back = Path.Combine(local_, "back", "copy.vx3");
            var info = new RemoteUnit.DownloadInfo(remote, back, Path.ChangeExtension(back, "vxp"), Path.ChangeExtension(back, "vxt"));

            Assert.Equal(eRemoteResult.Success, remote.executeDownload(info, false, progress_).ResultType);
            foreach (var (local, _) in Files)
            {
                Assert.Equal(File.ReadAllBytes(Path.ChangeExtension(vxd, local)), File.ReadAllBytes(Path.ChangeExtension(back, local)));
            }

            File.Delete(Path.Combine(ftp_.Folder("data"), "Vx3000.vx3"));
            // With the unit's vx3 missing, the download fails as a whole and reports
            // downloadFileNoneError.
            Assert.Equal(eRemoteResult.RemoteFail, remote.executeDownload(info, false, progress_).ResultType);
            Assert.Equal(MessageType.downloadFileNoneError, progress_.Messages.Last());
        }

        // The mail log (SendMailLogViewModel.DoReceiveMailLog): the unit's mail logs are fetched into a folder and
        // each is listed when VxMailParser reads it as valid.
        [Fact]
        public void MailLog_FetchedAndParsed()
        {
            // The first log has the sent date, subject, result and body marker; the second has
            // only a date and a subject.
            File.WriteAllText(Path.Combine(ftp_.Folder("mail"), "0001.txt"),
                "Sent date:2026/12/13 10:20:30\nSubject:fault\nTransmission success or failure:success\n***** MailBody *****\nAmp 1.\n");
            File.WriteAllText(Path.Combine(ftp_.Folder("mail"), "0002.txt"), "Sent date:2026/12/13 11:00:00\nSubject:cut\n");
            var into = Path.Combine(local_, "mail");

            var paths = Unit("0").ReceiveMailList(into);

            // Sorted by ordinal comparison, because the order in which the logs are fetched is not
            // checked.
            Assert.Equal(new[] { Path.Combine(into, "0001.txt"), Path.Combine(into, "0002.txt") }, paths.OrderBy(p => p, StringComparer.Ordinal));
            var parser = new VxMailParser();
            Assert.True(parser.Open(paths.Single(p => p.EndsWith("0001.txt"))) && parser.IsValid);
            Assert.Equal("fault", parser.Subject);
            // Passes when either Open fails or the log opens but is not valid.
            Assert.False(parser.Open(paths.Single(p => p.EndsWith("0002.txt"))) && parser.IsValid);
        }
    }
}
