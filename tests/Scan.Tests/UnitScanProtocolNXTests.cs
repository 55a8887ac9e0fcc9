/*
 * Fixes the NX scan protocol byte by byte. It checks the packets Search, CtrlReq and Write build
 * from a fixed local address and unit. It also checks how AnalyzeMessage turns reports and
 * acknowledgements of each accepted length into Recorder entries. Magic recomputes the two-byte
 * check value, so the Write test needs no stored constant. The name tests rely on Shift_JIS being
 * registered through CodePages.
 */
using System;
using System.Globalization;
using System.Text;
using IUnitScan;
using Xunit;
using static Scan.Tests.Units;

namespace Scan.Tests
{
    /// <summary>011: the NX wire protocol (bare command byte, UDP 15000).</summary>
    public class UnitScanProtocolNXTests
    {
        /// <summary>
        /// Each test gets a new protocol with its own Recorder, so entries never mix between tests.
        /// </summary>
        private static IUnitScanProtocol NX(out Recorder r) => Recorder.Register(new UnitScanProtocol_NX.UnitScanProtocol(), out r);

        [Fact]
        public void SearchAndReset_FromKnownLocalAddress_HaveExactBytes_OtherCommandsGiveNoPacket()
        {
            var p = NX(out _);

            SendData search = p.Search(Loopback);
            Assert.Equal("255.255.255.255", search.DstIPAddress);
            Assert.Equal(15000, search.DstPort);
            // The two bytes after the command are Magic(Loopback, {0x90}, 1). The seed 128 is
            // folded with 127, 0, 0, 1 and then 0x90, ending at 14778, which is 0x39BA.
            Assert.Equal(Hex("90 39BA"), search.Data);
            Assert.Equal(Hex("B0 0005F9123456 E7BE"), p.CtrlReq(Loopback, Unit("x"), CtrlCommand.Reset).Data);
            // NX builds no Blink packet, so CtrlReq returns null.
            Assert.Null(p.CtrlReq(Loopback, Unit("x"), CtrlCommand.Blink));
        }

        /// <summary>The magic number as the devices check it: seed = sum of the 4 local address
        /// bytes, then c = (c * 11035 + b) &amp; 0xFFFF over address and message, big-endian.</summary>
        private static byte[] Magic(byte[] local, byte[] data, int length)
        {
            // For Loopback, the seed is 127 + 0 + 0 + 1 = 128; each address byte is then folded in
            // again by the next loop.
            uint c = (uint)(local[0] + local[1] + local[2] + local[3]);
            // c stays below 0x10000, so c * 11035 + b fits in a uint before the mask is applied.
            foreach (byte b in local) c = (c * 11035 + b) & 0xFFFF;
            for (int i = 0; i < length; i++) c = (c * 11035 + data[i]) & 0xFFFF;
            // The high byte comes first.
            return new[] { (byte)(c >> 8), (byte)c };
        }

        [Fact]
        public void Write_HasEveryField_TimeInInvariantFormatUnderGermanCulture_AndItsMagic()
        {
            CodePages();
            var p = NX(out _);
            CultureInfo saved = CultureInfo.CurrentCulture;
            byte[] d;
            try
            {
                // de-DE uses a dot as its date separator. The time field must still hold slashes
                // and colons, so Write has to format the time independently of the current
                // culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                d = p.Write(Loopback, Unit("ユニット1")).Data;
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }

            // The asserts below trace the layout. Bytes 0 to 18 hold the command, MAC, address,
            // mask and gateway. The 32-byte name starts at 19 and the 19-character time at 51.
            // Byte 70 is zero, the port sits at 71 and the check value at 73.
            Assert.Equal(75, d.Length);
            Assert.Equal(Hex("A0 0005F9123456 C000020A FFFFFF00 C0000201"), d[..19]);
            Assert.Equal(Encoding.GetEncoding("Shift_JIS").GetBytes("ユニット1"), d[19..28]);
            // "ユニット1" takes 9 Shift_JIS bytes (two per katakana, one for the digit), so the name
            // field is zero from byte 28 through 50.
            Assert.All(d[28..51], b => Assert.Equal(0, b));
            string time = Encoding.ASCII.GetString(d, 51, 19);
            Assert.True(DateTime.TryParseExact(time, "yyyy'/'MM'/'dd HH':'mm':'ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _), time);
            Assert.Equal(0, d[70]);
            Assert.Equal(Hex("1F90"), d[71..73]);
            Assert.Equal(Magic(Loopback, d, 73), d[73..75]);
        }

        [Fact]
        public void Write_LongName_IsCutOnACharacterBoundary_TimeAndPortIntact()
        {
            CodePages();
            byte[] d = NX(out _).Write(Loopback, Unit("A" + new string('ア', 30))).Data;   // 61 bytes in Shift_JIS

            // The 61-byte name is cut to 31 bytes, "A" plus 15 two-byte characters, which leaves
            // byte 50 as the zero at the end of the field.
            Assert.Equal(Encoding.GetEncoding("Shift_JIS").GetBytes("A" + new string('ア', 15)), d[19..50]);
            Assert.Equal(0, d[50]);
            Assert.Equal(Hex("1F90"), d[71..73]);
        }

        /// <summary>
        /// Builds a report in the NX layout: 91 01, then MAC, address, mask and gateway, the name
        /// at 20 and the port at 52. Only the 68-byte form carries model text at 54.
        /// </summary>
        private static byte[] Report(int length)
        {
            var d = new byte[length];
            Hex("91 01 0005F9123456 C000020A FFFFFF00 C0000201").CopyTo(d, 0);
            Encoding.GetEncoding("Shift_JIS").GetBytes("ユニット1").CopyTo(d, 20);
            Hex("1F90").CopyTo(d, 52);
            if (length == 68) Encoding.UTF8.GetBytes("N-8000").CopyTo(d, 54);
            return d;
        }

        [Fact]
        public void Reports_ParseEveryField_ModelByLength_OtherLengthsIgnored()
        {
            CodePages();
            var p = NX(out var r);
            p.AnalyzeMessage(Report(54));
            p.AnalyzeMessage(Report(70));
            p.AnalyzeMessage(Report(68));
            p.AnalyzeMessage(Report(55));
            p.AnalyzeMessage(Report(134));

            // Lengths 54, 70 and 68 give NX-100, NX-100S and N-8000. Lengths 55 and 134 produce
            // nothing, so there are exactly three entries.
            Assert.Equal(new[] { "NX-100", "NX-100S", "N-8000" }, r.Reports.ConvertAll(u => u.ModelName));
            IScannedUnitInfo u = r.Reports[0];
            Assert.True(u.Mode);
            Assert.Equal(MacText, u.MacAddress);
            Assert.Equal("192.0.2.10", u.IPAddress);
            Assert.Equal("255.255.255.0", u.SubnetMask);
            Assert.Equal("192.0.2.1", u.Gateway);
            Assert.Equal("ユニット1", u.Name);
            Assert.Equal(8080, u.WebPort);
        }

        [Fact]
        public void ShiftJisName_RoundTripsFromWriteToReport()
        {
            CodePages();
            var p = NX(out var r);
            const string name = "第１会議室ｱﾝﾌﾟ";
            byte[] written = p.Write(Loopback, Unit(name)).Data;

            byte[] report = Report(54);
            // The written name field (bytes 19 to 50) lands on the report's name field (20 to 51).
            // The decoder therefore reads exactly what the encoder wrote, half-width katakana
            // included.
            Array.Copy(written, 19, report, 20, 32);     // name field: write 19..50, report 20..51
            p.AnalyzeMessage(report);

            Assert.Equal(name, Assert.Single(r.Reports).Name);
        }

        [Fact]
        public void WriteAndResetAcks_MapResultCodes_WrongLengthIgnored()
        {
            var p = NX(out var r);
            foreach (string code in new[] { "00", "11", "12", "13", "01" })
            {
                p.AnalyzeMessage(Hex("A1" + code + "0005F9123456"));
            }
            // This ack is one byte too long (9 bytes), so it is dropped and only the five 8-byte
            // acks count.
            p.AnalyzeMessage(Hex("A100 0005F912345600"));
            // Results follow arrival order: 00 gives Success, 11, 12 and 13 give the three
            // mismatch results, and 01 gives Error.
            Assert.Equal(new[] { UnitScanResult.Success, UnitScanResult.AnmatchPassword, UnitScanResult.UnmatchAdmininstrator, UnitScanResult.UnmatchGeneral, UnitScanResult.Error },
                r.WriteAcks.ConvertAll(a => a.Result));
            Assert.All(r.WriteAcks, a => Assert.Equal(MacText, a.Mac));

            foreach (string code in new[] { "00", "01", "02" })
            {
                p.AnalyzeMessage(Hex("B1" + code + "0005F9123456"));
            }
            // This reset ack is two bytes short and is ignored. NX control acks carry no command
            // byte, and each one is reported as Reset.
            p.AnalyzeMessage(Hex("B100 0005F91234"));
            Assert.Equal(new[]
            {
                (MacText, CtrlCommand.Reset, UnitScanResult.Success),
                (MacText, CtrlCommand.Reset, UnitScanResult.UnmatchPassword),
                (MacText, CtrlCommand.Reset, UnitScanResult.Error),
            }, r.CtrlAcks);
        }
    }
}
