/*
 * Checks how history records turn into display rows by making the same calls the decoder makes.
 * For each log type code, Type.getType picks the log kind, and Date, Type, Address and the builder
 * for that kind then fill the seven columns of the row. Those columns are compared with the
 * expected texts. A second test covers the cases where decoding gives None or null, which means
 * the record is dropped instead of shown.
 */
using System.Collections.Generic;
using Xunit;
using static MelraRel.UtlPage.data.HistoryDataBuilder;
using Type = MelraRel.UtlPage.data.HistoryDataBuilder.Type;

namespace History.Tests
{
    // HistoryDataManager.convertHistoryData reads a record [u32 seconds][u16 type][u8 unit][u8 info][u16 factor]
    // [u16 contents1][u16 contents2][u16 detail] and builds its row from Date, Type, Address and the builder of the
    // record's type. That method can't run here (012's AppConst holds WPF brushes); the same calls are made below.
    public class HistoryDecodeTests
    {
        /// <summary>
        /// The delegate has the same signature as every per-type static build method, so a cast
        /// such as (Build)OperationRm.build can put a method group into the theory data.
        /// </summary>
        public delegate Contents Build(Type.eLogType type, int factor, int contents1, int contents2, int detail);

        /// <summary>
        /// Each row holds type code, unit, info, factor, contents1, contents2 and detail, then the
        /// builder, then the expected type, address, factor, contents1, contents2 and detail texts.
        /// Raw numbers are shown one-based: contents2 0x0102 (258) is expected as "Terminal(259)".
        /// Codes 10 and 25 share BehaviorSystem.build, and the kind passed in decides which texts
        /// come out.
        /// </summary>
        public static IEnumerable<object[]> OneRecordPerLogType => new List<object[]>
        {
            new object[] { 0, 3, 1, 1, 1, 0, 1, (Build)OperationVX3000.build, "VX-3000 operation", "VX(ID:3)", "Control input", "", "Terminal(1)", "Make" },
            new object[] { 1, 3, 1, 1, 1, 0, 1, (Build)OperationRm.build, "RM operation", "VX(ID:3) RM(ID:1)", "Zone SW", "", "Switch(1)", "" },
            new object[] { 3, 3, 1, 1, 1, 0, 1, (Build)OperationRemoteProtocol.build, "Remote operation", "Port=769", "Remote: control input", "VX ID(1)", "Control input(1)", "Make" },
            new object[] { 4, 3, 1, 1, 1, 0, 1, (Build)OperationAudioNw.build, "Audio network operation", "VX(ID:3)", "Broadcast Status", "0.1.0.0", "Zone(1)", "Boot" },
            new object[] { 5, 3, 1, 1, 1, 0, 1, (Build)OperationVX3000CT.build, "VX-3000CT operation", "VX(ID:3) CT(VX3-1)", "Key Control", "", "Key(1)", "" },
            new object[] { 6, 3, 1, 0, 0, 0x0102, 1, (Build)OperationVX3000PM.build, "VX-3000PM operation", "PM(VX3)", "Control input", "", "Terminal(259)", "Make" },
            new object[] { 10, 3, 1, 12, 1, 0, 1, (Build)BehaviorSystem.build, "System operation", "VX(ID:3) RM(ID:1)", "Rm Broadcasting", "AUX Input", "", "Off" },
            new object[] { 11, 3, 1, 0, 0, 0x0102, 1, (Build)FailureMailNotice.build, "Failure mail", "VX(ID:3)", "Send Mail", "Send Mail(1)", "Pattern number(259)", "Send failed: SMTP connection" },
            new object[] { 20, 3, 1, 30, 1, 0, 1, (Build)FailInfoVX3000.build, "VX-3000 failure", "VX(ID:3)", "Amplifier", "Overheat", "CH(1)", "Occurrence" },
            new object[] { 21, 3, 1, 2, 1, 0, 1, (Build)FailInfoRm.build, "RM failure", "VX(ID:3) RM(ID:1)", "KEY", "Key fault", "", "Occurrence" },
            new object[] { 23, 3, 1, 0, 1, 0x0381, 1, (Build)FailInfoIm.build, "Isolator failure", "VX(ID:3) IM(ID:1)", "Unit Error", "Speaker line error", "VX3 zone 2B", "Occurrence" },
            new object[] { 24, 3, 1, 1, 1, 0, 1, (Build)FailInfoSystemCombine.build, "Combined system failure", "System(No3)", "Failure Pattern", "Pattern number(2)", "", "On" },
            new object[] { 25, 3, 1, 6, 1, 1, 1, (Build)BehaviorSystem.build, "Combined system operation", "System(No3)", "Ext Emergency Seq", "Stop", "Sequence number(2)", "" },
            new object[] { 80, 3, 1, 0, 0, 0, 1, (Build)FailInfoAudioNw.build, "Audio network failure", "VX(ID:3)", "Communication", "Abnormal Connection", "", "Occurrence" },
            new object[] { 81, 3, 1, 0, 0, 0, 1, (Build)FailInfoVX3000CT.build, "VX-3000CT failure", "VX(ID:3) CT(VX3-1)", "VX-LINK", "Abnormal Connection", "", "Occurrence" },
            new object[] { 82, 3, 1, 0, 1, 0x0300, 1, (Build)FailInfoVX3000PM.build, "VX-3000PM failure", "PM(VX3)", "VX-LINK", "PM Unicast Error", "PM ID(3)", "Occurrence" },
        };

        [Theory]
        [MemberData(nameof(OneRecordPerLogType))]
        public void OneRecordOfEachLogTypeGivesItsRow(int typeCode, int unit, int info, int factor, int contents1, int contents2, int detail, Build build,
                                                      string type, string address, string factorText, string contents1Text, string contents2Text, string detailText)
        {
            // Every later call gets the enum kind, not the raw code, so a code that getType does
            // not know reaches the builders as None.
            var kind = Type.getType(typeCode);
            // A builder gives null for a record it cannot describe, so the NotNull check has to
            // come before the fields are read.
            var contents = build(kind, factor, contents1, contents2, detail);

            Assert.NotNull(contents);
            // The time is fixed at 1600000000 seconds for every row, so only the other six columns
            // differ between cases. Unit and info are narrowed to bytes because Address.build
            // takes them as bytes.
            Assert.Equal(new[] { "2020/09/13 12:26:40", type, address, factorText, contents1Text, contents2Text, detailText },
                         new[] { Date.build(1600000000), Type.build(kind), Address.build((byte)unit, (byte)info, kind, factor), contents.Factor, contents.Contents1, contents.Contents2, contents.Detail });
        }

        [Fact]
        public void RecordsOfUnknownTypeOrThatTheUnitCannotReportAreDropped()
        {
            // Codes 7 and 50 lie between known codes but have no log kind.
            Assert.Equal(Type.eLogType.None, Type.getType(7));
            Assert.Equal(Type.eLogType.None, Type.getType(50));
            // Unit 40 is not accepted for a VX-3000 failure, so no address is made.
            Assert.Null(Address.build(40, 0, Type.eLogType.FailInfoVX3000));
            // Info 2 gives no isolator address, while the theory row with info 1 does.
            Assert.Null(Address.build(3, 2, Type.eLogType.FailInfoIsolator));
            // A mail notice whose detail is 9 gives no contents.
            Assert.Null(FailureMailNotice.build(Type.eLogType.FailNotifySendMail, 0, 0, 0, 9));
            // The theory row decodes contents2 0x0381, but the same value with the top bit set
            // (0x8381) is refused.
            Assert.Null(FailInfoIm.build(Type.eLogType.FailInfoIsolator, 0, 1, 0x8381, 1));
            // The theory row decodes contents2 0x0300, but 0x2800 is refused by the PM failure
            // builder.
            Assert.Null(FailInfoVX3000PM.build(Type.eLogType.FailInfoVX3000PM, 0, 1, 0x2800, 1));
        }
    }
}
