/*
 * Drives SocketMng over TCP against StandInUnit, which listens on a local port and answers each
 * command id through its Answers table. Each test builds a RemoteUnit on that port and calls
 * connect before any request, since nothing is sent while disconnected. Results are checked
 * together with IsConnect and, for unit "0", the static ApplicationContext leader slot.
 * Reply.Chunks lets the unit deliver a reply over several writes or behind another frame. A null
 * answer sends nothing, and Reply.Close closes the socket.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MelraRel.Remote;
using MelraRel.Remote.Unit;
using VxUnit;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;

namespace Remote.Tests
{
    // SocketMng against the stand-in unit on 127.0.0.1: connect and greeting, request and reply, how replies
    // arrive (with another frame, in parts), a unit that stays silent or closes.
    public class SocketMngTests
    {
        /// <summary>
        /// ASCII bytes used as reply payloads for MentTimeGet.
        /// </summary>
        private static byte[] Time(string text) => Encoding.ASCII.GetBytes(text);

        // A unit from the settings at the stand-in's address and port; "0" is the leader.
        private static RemoteUnit Unit(string id, int port) =>
            new RemoteUnit(new RemoteUnitSetting(id, "unit", "127.0.0.1", "", "", "")) { Port = port };

        [Fact]
        public void ConnectWaitsForTheGreetingAndKeepsItsFirmwareVersion()
        {
            using var unit = new StandInUnit { MajorVer = 1, MinorVer = 6 };
            var remote = Unit("3", unit.Port);

            Assert.Equal(ConnectResult.Succeeded, remote.SocketMng.connect());
            Assert.True(remote.IsConnect);
            // The major version fills the high 16 bits and the minor the low: 1 and 6 give
            // 0x00010006. After disconnect the value reads 0xFFFFFFFF.
            Assert.Equal(0x00010006u, remote.SocketMng.FwVerValue);

            remote.SocketMng.disconnect();
            Assert.False(remote.IsConnect);
            Assert.Equal(0xFFFFFFFFu, remote.SocketMng.FwVerValue);
        }

        [Fact]
        public void GreetingWithAnErrorCodeOrNoUnitFailsTheConnect()
        {
            using var unit = new StandInUnit();
            // The greeting carries code 0x0902, so connect reports GreetingError and leaves the
            // unit disconnected.
            unit.Answers[eCmdType.Greeting] = _ => Reply.Code(0x0902);
            var remote = Unit("3", unit.Port);
            Assert.Equal(ConnectResult.GreetingError, remote.SocketMng.connect());
            Assert.False(remote.IsConnect);

            // Port 0 makes the listener take a free port; stopping it leaves nothing accepting
            // there, so connect reports Refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Assert.Equal(ConnectResult.Refused, Unit("3", port).SocketMng.connect());
        }

        [Fact]
        public void RequestGetsTheReplyOfItsCommand()
        {
            using var unit = new StandInUnit { Password = "1234" };
            unit.Answers[eCmdType.MentTimeGet] = _ => Reply.Ok(Time("2026/01/01 12:00:00"));
            // Unit id "0" makes this the leader. Once connected, it is stored in
            // ApplicationContext.ConnectedLeaderUnit, and disconnect clears that slot.
            var remote = Unit("0", unit.Port);
            remote.SocketMng.connect();

            // The unit's password is "1234": a wrong one yields fail, the right one success, and
            // the connection stays up.
            Assert.Equal(AuthExecute.ReceiveCmd.eResponseCode.fail, remote.SocketMng.authExecute("0000").ResponseCode);
            Assert.Equal(AuthExecute.ReceiveCmd.eResponseCode.success, remote.SocketMng.authExecute("1234").ResponseCode);
            Assert.Equal("2026/01/01 12:00:00", remote.SocketMng.getMentTime().TimerStr);
            Assert.True(remote.IsConnect);
            Assert.Same(remote, MelraRel.ApplicationContext.ConnectedLeaderUnit);

            remote.SocketMng.disconnect();
            Assert.Null(MelraRel.ApplicationContext.ConnectedLeaderUnit);
        }

        [Fact]
        public void ReplyBehindAnotherFrameInTheSameReadIsFound()
        {
            using var unit = new StandInUnit();
            // One chunk carries a MentImpGetState frame first and then the MentTimeGet frame.
            // getMentTime passes over the first and returns the second.
            unit.Answers[eCmdType.MentTimeGet] = _ => new Reply
            {
                Chunks = new[] { createFrame(eCmdType.MentImpGetState, 0, new byte[] { 0, 1 }).Concat(createFrame(eCmdType.MentTimeGet, 0, Time("12:00"))).ToArray() }
            };
            var remote = Unit("3", unit.Port);
            remote.SocketMng.connect();

            Assert.Equal("12:00", remote.SocketMng.getMentTime()?.TimerStr);
        }

        [Fact]
        public void ReplySplitOverTwoReadsIsJoined()
        {
            using var unit = new StandInUnit();
            var reply = createFrame(eCmdType.MentTimeGet, 0, Time("12:00"));
            // The first write holds only four header bytes, stopping before the length field, so
            // SocketMng must wait for the rest before decoding.
            unit.Answers[eCmdType.MentTimeGet] = _ => new Reply { Chunks = new[] { reply.Take(4).ToArray(), reply.Skip(4).ToArray() } };
            var remote = Unit("3", unit.Port);
            remote.SocketMng.connect();

            Assert.Equal("12:00", remote.SocketMng.getMentTime()?.TimerStr);
            Assert.True(remote.IsConnect);
        }

        // The raw send test (Send Test window): typed bytes go out as they are, and a reply with an id the
        // program does not know comes back whole.
        [Fact]
        public void SendTestGetsTheRawReplyToItsOwnId()
        {
            using var unit = new StandInUnit();
            // The unit echoes the payload reversed. SendTestExecute sends the given bytes as a
            // complete frame and returns the whole reply frame, header included, in
            // ResponseData.receive.
            unit.Answers[(eCmdType)0x1234] = r => Reply.Ok(r.PayloadData.Reverse().ToArray());
            var remote = Unit("3", unit.Port);
            remote.SocketMng.connect();

            var reply = remote.SocketMng.SendTestExecute(new byte[] { 0x12, 0x34, 0, 0, 0, 2, 0xAB, 0xCD });
            Assert.Equal(new byte[] { 0x12, 0x34, 0, 0, 0, 2, 0xCD, 0xAB }, reply.ResponseData.receive);
            Assert.True(remote.IsConnect);
        }

        [Fact]
        public void SilentOrClosingUnitGivesNullAndDropsTheConnection()
        {
            using var unit = new StandInUnit();
            // With no answer, getMentTime returns null and SocketMng disconnects.
            unit.Answers[eCmdType.MentTimeGet] = _ => null;
            unit.Answers[eCmdType.MentTimeUpdate] = _ => Reply.Close;
            var silent = Unit("3", unit.Port);
            silent.SocketMng.connect();
            Assert.Null(silent.SocketMng.getMentTime());
            Assert.False(silent.IsConnect);
            // Nothing is sent while disconnected.
            Assert.Null(silent.SocketMng.getMentTime());

            var closing = Unit("3", unit.Port);
            closing.SocketMng.connect();
            // The unit closes instead of answering; updateMentTime returns null and the unit is
            // left disconnected.
            Assert.Null(closing.SocketMng.updateMentTime("20260101120000", 0));
            Assert.False(closing.IsConnect);
        }
    }
}
