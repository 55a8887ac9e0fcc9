/*
 * Checks the CmdBuilder frame codec directly: createSendData writes a header with response 0, and
 * createResponseData reads one frame at an offset and reports where reading continues.
 */
using System;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;

namespace Remote.Tests
{
    // The frame codec under SocketMng.putCmd: [id u16][response u16][length u16][payload], big-endian.
    public class FrameTests
    {
        /// <summary>
        /// Spaces are dropped before Convert.FromHexString, so test strings can group bytes freely.
        /// </summary>
        internal static byte[] Hex(string hex) => Convert.FromHexString(hex.Replace(" ", ""));

        [Fact]
        public void RequestIsIdZeroResponseLengthThenPayload()
        {
            Assert.Equal(Hex("FFF0 0000 0003 616263"), createSendData(eCmdType.AuthExecute, Hex("616263")));
            Assert.Equal(Hex("1092 0000 0000"), createSendData(eCmdType.NOOP));
        }

        [Fact]
        public void UnknownIdIsDroppedUnlessTheSendTestAcceptsIt()
        {
            var buf = Hex("1234 0000 0001 05  1092 0000 0000");

            // With the flag false, the unknown 0x1234 frame gives null and sets unavailable. next
            // lands at the buffer's end, past the NOOP frame too.
            Assert.Null(createResponseData(buf, 0, out int next, out bool unavailable, false));
            Assert.True(unavailable);
            Assert.Equal(buf.Length, next);

            var raw = createResponseData(buf, 0, out next, out unavailable, true);
            Assert.Equal((eCmdType)0x1234, raw.Id);
            // With the flag true, the frame comes back raw and next is 7: six header bytes plus
            // one payload byte.
            Assert.Equal(7, next);
        }
    }
}
