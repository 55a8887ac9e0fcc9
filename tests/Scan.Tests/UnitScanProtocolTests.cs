/*
 * Fixes the v1 scan protocol, whose packets begin with four identifier bytes and two version
 * bytes. It checks the exact Search, CtrlReq and Write packets for the fixed address and unit. It
 * also checks the report layout AnalyzeMessage decodes, the input it drops, and how ack codes map
 * to UnitScanResult. Unlike NX, control packets and acks carry a command byte, and Write also
 * sends the DNS addresses and a system name.
 */
using System;
using System.Text;
using IUnitScan;
using Xunit;
using static Scan.Tests.Units;

namespace Scan.Tests
{
    /// <summary>010: the v1 wire protocol (identifier 9F 38 A5 81, version 01 01, UDP 35286).</summary>
    public class UnitScanProtocolTests
    {
        private static IUnitScanProtocol V1(out Recorder r) => Recorder.Register(new global::UnitScanProtocol.UnitScanProtocol(), out r);

        [Fact]
        public void SearchWriteAndCtrl_FromKnownLocalAddress_HaveExactBytes()
        {
            CodePages();
            var p = V1(out _);

            SendData search = p.Search(Loopback);
            Assert.Equal("255.255.255.255", search.DstIPAddress);
            Assert.Equal(35286, search.DstPort);
            Assert.Equal(Hex("9F38A581 0101 90 D6F5"), search.Data);

            // The byte after B0 is the command; here 02 is Blink, the same value that control acks
            // below carry for Blink.
            Assert.Equal(Hex("9F38A581 0101 B0 02 0005F9123456 17D5"), p.CtrlReq(Loopback, Unit("x"), CtrlCommand.Blink).Data);

            // Layout: identifier, version and A0 (7 bytes), the MAC, one zero byte, four
            // addresses, and the port 1F90. Then come the 32-byte name at 36 and the 32-byte
            // system name at 68, and two check bytes, 102 bytes in all.
            Assert.Equal(Hex(
                "9F38A5810101A0 0005F9123456 00 C000020A FFFFFF00 C0000201 C0000235 C0000236 1F90" +
                "8386836A8362836731" + new string('0', 46) +          // ユニット1 (Shift_JIS), 32 bytes
                "5359532D41" + new string('0', 54) +                  // SYS-A, 32 bytes
                "A5D2"), p.Write(Loopback, Unit("ユニット1")).Data);
        }

        [Fact]
        public void Write_LongNameOrSystemName_IsCutOnACharacterBoundary()
        {
            CodePages();
            byte[] d = V1(out _).Write(Loopback, Unit("A" + new string('ア', 20))).Data;   // 41 bytes in Shift_JIS

            // The 41-byte name is cut to 31 bytes, "A" plus 15 two-byte characters, with byte 67
            // left zero; the system name after it is unchanged.
            Assert.Equal(Encoding.GetEncoding(932).GetBytes("A" + new string('ア', 15)), d[36..67]);
            Assert.Equal(0, d[67]);
            Assert.Equal(Hex("5359532D41" + new string('0', 54)), d[68..100]);   // SYS-A, 32 bytes

            // A 33-byte system name is cut the same way, to 31 bytes ending at byte 98, with byte
            // 99 zero.
            d = V1(out _).Write(Loopback, Unit("x", "B" + new string('ア', 16))).Data;   // 33 bytes
            Assert.Equal(Encoding.GetEncoding(932).GetBytes("B" + new string('ア', 15)), d[68..99]);
            Assert.Equal(0, d[99]);
        }

        /// <summary>
        /// Builds a 134-byte report. The header through the port fills bytes 0 to 37. After that
        /// come 32-byte fields: the model at 38, the name at 70 and the system name at 102, the
        /// last ending at byte 133.
        /// </summary>
        private static byte[] Report()
        {
            var d = new byte[134];
            Hex("9F38A581 0101 91 01 0005F9123456 02 C000020A FFFFFF00 C0000201 01 C0000235 C0000236 1F90").CopyTo(d, 0);
            Encoding.UTF8.GetBytes("VX-3000F").CopyTo(d, 38);
            Encoding.GetEncoding(932).GetBytes("ユニット1").CopyTo(d, 70);
            Encoding.GetEncoding(932).GetBytes("SYS-A").CopyTo(d, 102);
            return d;
        }

        [Fact]
        public void Report_ParsesEveryField()
        {
            CodePages();
            var p = V1(out var r);
            p.AnalyzeMessage(Report());

            IScannedUnitInfo u = Assert.Single(r.Reports);
            Assert.True(u.Mode);
            Assert.Equal(MacText, u.MacAddress);
            // DHCP is read as the number in the 02 byte after the MAC, not as a flag.
            Assert.Equal(2, u.DHCP);
            Assert.Equal("192.0.2.10", u.IPAddress);
            Assert.Equal("255.255.255.0", u.SubnetMask);
            Assert.Equal("192.0.2.1", u.Gateway);
            Assert.True(u.DNSEnable);
            Assert.Equal("192.0.2.53", u.PrimaryDNS);
            Assert.Equal("192.0.2.54", u.SecondaryDNS);
            Assert.Equal(8080, u.WebPort);
            Assert.Equal("VX-3000F", u.ModelName);
            Assert.Equal("ユニット1", u.Name);
            Assert.Equal("SYS-A", u.SystemName);
        }

        [Fact]
        public void WrongLengthIdentifierOrNewerVersion_IsIgnored()
        {
            CodePages();
            var p = V1(out var r);
            byte[] good = Report();

            // Drops, in turn, a report one byte short, one a byte long, one with version 01 02,
            // one whose identifier starts with 9E, and an NX ack. The same good report is then
            // accepted, so rejected input leaves the protocol usable.
            p.AnalyzeMessage(good[..133]);
            byte[] longer = new byte[135]; good.CopyTo(longer, 0);
            p.AnalyzeMessage(longer);
            // Byte 5 is the second version byte.
            byte[] newer = Report(); newer[5] = 0x02;      // version 01 02
            p.AnalyzeMessage(newer);
            byte[] foreign = Report(); foreign[0] = 0x9E;
            p.AnalyzeMessage(foreign);
            p.AnalyzeMessage(Hex("A1 00 0005F9123456"));    // an NX ack: not this protocol
            Assert.Empty(r.Reports);
            Assert.Empty(r.WriteAcks);

            p.AnalyzeMessage(good);
            Assert.Single(r.Reports);
        }

        [Fact]
        public void WriteAndCtrlAcks_MapResultCodes_UnknownCtrlCodeIgnored()
        {
            var p = V1(out var r);
            foreach (string code in new[] { "00", "01", "11", "7F" })
            {
                p.AnalyzeMessage(Hex("9F38A5810101 A1" + code + "0005F9123456"));
            }
            // Codes 00, 01, 11 and 7F map, in order, to Success, DHCPAddress, Duplication and
            // InvalidArgument.
            Assert.Equal(new[] { UnitScanResult.Success, UnitScanResult.DHCPAddress, UnitScanResult.Duplication, UnitScanResult.InvalidArgument },
                r.WriteAcks.ConvertAll(a => a.Result));
            Assert.All(r.WriteAcks, a => Assert.Equal(MacText, a.Mac));

            // A control ack is B1, command, result, MAC, so 02 01 reads as Blink with NoAnswer.
            p.AnalyzeMessage(Hex("9F38A5810101 B1 02 01 0005F9123456"));
            p.AnalyzeMessage(Hex("9F38A5810101 B1 00 00 0005F9123456"));
            // Command 01 is OperationChange; result 09 comes back as InvalidArgument, as 7F did
            // for writes.
            p.AnalyzeMessage(Hex("9F38A5810101 B1 01 09 0005F9123456"));
            // 05 is not a known command, so no ack is reported and only three entries remain.
            p.AnalyzeMessage(Hex("9F38A5810101 B1 05 00 0005F9123456"));   // unknown command
            Assert.Equal(new[]
            {
                (MacText, CtrlCommand.Blink, UnitScanResult.NoAnswer),
                (MacText, CtrlCommand.Reset, UnitScanResult.Success),
                (MacText, CtrlCommand.OperationChange, UnitScanResult.InvalidArgument),
            }, r.CtrlAcks);
        }
    }
}
