using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using VxUnit;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;

namespace Remote.Tests
{
    // SocketMng itself can't run here: its send/receive path and its IsConnect setter call App and
    // ApplicationContext, which derive from WPF types. What runs under it does: the command classes and
    // the codec, over TCP to the stand-in unit, read the way SocketMng reads (frames cut from what arrived).
    public class UnitExchangeTests
    {
        private sealed class Line : IDisposable
        {
            private readonly TcpClient tcp_ = new TcpClient();
            private byte[] pending_ = new byte[0];

            public Line(int port)
            {
                tcp_.Connect(IPAddress.Loopback, port);
                tcp_.ReceiveTimeout = 2000;
            }

            public ResponseData Next()
            {
                var buffer = new byte[1024];
                while (true)
                {
                    var frame = createResponseData(pending_, 0, out int next, out _, false);
                    if (frame != null)
                    {
                        pending_ = pending_.Skip(next).ToArray();
                        return frame;
                    }
                    int count;
                    try { count = tcp_.GetStream().Read(buffer, 0, buffer.Length); }
                    catch (IOException) { return null; }
                    if (count == 0) return null;
                    pending_ = pending_.Concat(buffer.Take(count)).ToArray();
                }
            }

            public ResponseData Ask(byte[] request)
            {
                tcp_.GetStream().Write(request);
                return Next();
            }

            public void Dispose() => tcp_.Dispose();
        }

        [Fact]
        public void UnitGreetsThenAnswersAuthByThePasswordItHolds()
        {
            using var unit = new StandInUnit { Password = "1234", MajorVer = 1, MinorVer = 6 };
            using var line = new Line(unit.Port);

            var greeting = new Greeting().receiveDataParser(line.Next());
            Assert.Equal((1, 6), (greeting.MajorVer, greeting.MinorVer));

            var auth = new AuthExecute();
            Assert.Equal(AuthExecute.ReceiveCmd.eResponseCode.fail, auth.receiveDataParser(line.Ask(auth.sendDataBuild("0000"))).ResponseCode);
            Assert.Equal(AuthExecute.ReceiveCmd.eResponseCode.success, auth.receiveDataParser(line.Ask(auth.sendDataBuild("1234"))).ResponseCode);

            var update = new AuthUpdate();
            Assert.Equal(VxCommandBaseClass.ReceiveCmd.eResponseCode.success, update.receiveDataParser(line.Ask(update.sendDataBuild("5678"))).ResponseCode);
            Assert.Equal(AuthExecute.ReceiveCmd.eResponseCode.success, auth.receiveDataParser(line.Ask(auth.sendDataBuild("5678"))).ResponseCode);
        }

        [Fact]
        public void SilentUnitOrClosedSocketGivesNoReplyAndTheParserNull()
        {
            using var unit = new StandInUnit();
            unit.Answers[eCmdType.NOOP] = _ => null;
            unit.Answers[eCmdType.MentTimeGet] = _ => Reply.Close;
            using var line = new Line(unit.Port);
            line.Next();

            Assert.Null(new NOOP().receiveDataParser(line.Ask(new NOOP().sendDataBuild(0))));
            Assert.Null(new MentTimeGet().receiveDataParser(line.Ask(new MentTimeGet().sendDataBuild())));
        }
    }
}
