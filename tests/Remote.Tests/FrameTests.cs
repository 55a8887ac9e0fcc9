using System;
using System.Linq;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;

namespace Remote.Tests
{
    // The frame codec under SocketMng.putCmd: [id u16][response u16][length u16][payload], big-endian.
    public class FrameTests
    {
        internal static byte[] Hex(string hex) => Convert.FromHexString(hex.Replace(" ", ""));

        [Fact]
        public void RequestIsIdZeroResponseLengthThenPayload()
        {
            Assert.Equal(Hex("FFF0 0000 0003 616263"), createSendData(eCmdType.AuthExecute, Hex("616263")));
            Assert.Equal(Hex("1092 0000 0000"), createSendData(eCmdType.NOOP));
        }

        [Fact]
        public void TwoFramesInOneReadAreTakenOneAfterTheOther()
        {
            var buf = Hex("FA01 0000 0002 3132  1092 0902 0000");

            var first = createResponseData(buf, 0, out int next, out bool unavailable, false);
            Assert.Equal(eCmdType.MentTimeGet, first.Id);
            Assert.Equal(Hex("3132"), first.PayloadData);
            Assert.Equal(2, first.Len);
            Assert.Equal(Hex("FA01 0000 0002 3132"), first.receive);
            Assert.Equal(8, next);

            var second = createResponseData(buf, next, out next, out unavailable, false);
            Assert.Equal(eCmdType.NOOP, second.Id);
            Assert.Equal(0x0902, second.Response);
            Assert.Empty(second.PayloadData);
            Assert.Equal(buf.Length, next);
            Assert.False(unavailable);
        }

        [Fact]
        public void FrameSplitOverTwoReadsWaitsForTheRestAndThenParses()
        {
            var whole = Hex("A888 0000 0004 0001 0008");
            foreach (var cut in new[] { 3, 8 })
            {
                Assert.Null(createResponseData(whole.Take(cut).ToArray(), 0, out int next, out bool unavailable, false));
                Assert.Equal(0, next);
                Assert.False(unavailable);
            }
            // What SocketMng keeps (from nextPos) and prepends to the next read.
            var frame = createResponseData(whole, 0, out int end, out _, false);
            Assert.Equal(eCmdType.Greeting, frame.Id);
            Assert.Equal(whole.Length, end);
        }

        [Fact]
        public void UnknownIdIsDroppedUnlessTheSendTestAcceptsIt()
        {
            var buf = Hex("1234 0000 0001 05  1092 0000 0000");

            Assert.Null(createResponseData(buf, 0, out int next, out bool unavailable, false));
            Assert.True(unavailable);
            Assert.Equal(buf.Length, next);

            var raw = createResponseData(buf, 0, out next, out unavailable, true);
            Assert.Equal((eCmdType)0x1234, raw.Id);
            Assert.Equal(7, next);
        }
    }
}
