/*
 * Checks the CmdBuilder command classes without a socket. Each sendDataBuild result is compared
 * with a frame assembled by hand from an id and a hex payload. Each receiveDataParser is fed a
 * reply frame that goes through createResponseData. Frame and Reply build the six-byte big-endian
 * header, and Hex from FrameTests turns spaced hex text into bytes. Sends supplies the rows for
 * the SendBytes theory. The Fact methods check field decoding, how response codes map, and which
 * bad or short replies give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;
using static Remote.Tests.FrameTests;

namespace Remote.Tests
{
    // Every command SocketMng sends: the bytes it puts on the wire, and what it makes of a reply.
    public class CommandTests
    {
        /// <summary>
        /// Builds the frame a builder should produce: id high byte then low byte, a zero response
        /// word, the payload length as two big-endian bytes, then the payload. For "0001 000A" the
        /// header ends 00 04 and is followed by 00 01 00 0A. The length casts keep only the low 16
        /// bits of the length.
        /// </summary>
        private static byte[] Frame(eCmdType id, string payload)
        {
            var p = Hex(payload);
            return new[] { (byte)((ushort)id >> 8), (byte)id, (byte)0, (byte)0, (byte)(p.Length >> 8), (byte)p.Length }.Concat(p).ToArray();
        }

        /// <summary>
        /// Same header as Frame, but the given response code fills bytes 2 and 3. The frame is
        /// handed to createResponseData from offset 0, so every parser test goes through the real
        /// frame decoder. The final false keeps unknown ids dropped, as FrameTests shows. The
        /// next-offset and unavailable outputs are discarded because the buffer holds one frame.
        /// </summary>
        private static ResponseData Reply(eCmdType id, ushort response, string payload = "")
        {
            var p = Hex(payload);
            var buf = new[] { (byte)((ushort)id >> 8), (byte)id, (byte)(response >> 8), (byte)response, (byte)(p.Length >> 8), (byte)p.Length }.Concat(p).ToArray();
            return createResponseData(buf, 0, out _, out _, false);
        }

        /// <summary>
        /// Rows for SendBytes: display name, expected id, expected payload hex, and a deferred
        /// builder call. Ids written as number casts pin the literal value on the wire, so a change
        /// to the enum member they match would fail the row. For named members, the expected id is
        /// whatever the enum holds.
        /// </summary>
        public static IEnumerable<object[]> Sends()
        {
            // Packs the four values into the object[] that MemberData passes as the theory's
            // arguments. The builder is a Func, so the command object is created while the test
            // runs, not while rows are enumerated.
            object[] row(string name, eCmdType id, string payload, Func<byte[]> build) => new object[] { name, id, payload, build };

            yield return row("GetStateLeader", eCmdType.GetStateLeader, "", () => new GetStateLeader().sendDataBuild());
            yield return row("GetStateBasePattern", eCmdType.GetStateBasePattern, "", () => new GetStateBasePattern().sendDataBuild());
            // Each ushort argument becomes one big-endian word: 1 and 10 give 0001 000A.
            yield return row("GetStateBroadcastingPattern", eCmdType.GetStateBroadcastingPattern, "0001 000A", () => new GetStateBroadcastingPattern().sendDataBuild(1, 10));
            // 0x8001 keeps its top bit and goes out unsigned as 80 01.
            yield return row("GetStateEmergencyPattern", eCmdType.GetStateEmergencyPattern, "8001 0002", () => new GetStateEmergencyPattern().sendDataBuild(0x8001, 2));
            yield return row("GetStateEmergencySeq", eCmdType.GetStateEmergencySeq, "", () => new GetStateEmergencySeq().sendDataBuild());
            // One word argument, 3 as 0003; the control, sound and failure rows below repeat this
            // single-word layout with their own ids.
            yield return row("GetStateControlInputVx", eCmdType.GetStateControlInputVx, "0003", () => new GetStateControlInputVx().sendDataBuild(3));
            yield return row("GetStateControlInputNw", eCmdType.GetStateControlInputNw, "0003", () => new GetStateControlInputNw().sendDataBuild(3));
            yield return row("GetStateControlOutputVx", eCmdType.GetStateControlOutputVx, "0003", () => new GetStateControlOutputVx().sendDataBuild(3));
            yield return row("GetStateControlOutputNw", eCmdType.GetStateControlOutputNw, "0003", () => new GetStateControlOutputNw().sendDataBuild(3));
            yield return row("GetStateControlInputVxPm", eCmdType.GetStateControlInputVxPm, "0003", () => new GetStateControlInputVxPm().sendDataBuild(3));
            yield return row("GetStateControlOutputVxPm", eCmdType.GetStateControlOutputVxPm, "0003", () => new GetStateControlOutputVxPm().sendDataBuild(3));
            yield return row("GetStateControlInputVxPmRm", (eCmdType)32675, "0003", () => new GetStateControlInputVxPmRm().sendDataBuild(3));
            yield return row("GetStateControlOutputVxPmRm", (eCmdType)32677, "0003", () => new GetStateControlOutputVxPmRm().sendDataBuild(3));
            yield return row("GetStateControlLogicalInputVxPmRm", (eCmdType)20236, "0003", () => new GetStateControlLogicalInputVxPmRm().sendDataBuild(3));
            yield return row("GetStateControlLogicalOutputVxPmRm", (eCmdType)20238, "0003", () => new GetStateControlLogicalOutputVxPmRm().sendDataBuild(3));
            yield return row("GetStateBroadcastingSoundVx", eCmdType.GetStateBroadcastingSoundVx, "0005", () => new GetStateBroadcastingSoundVx().sendDataBuild(5));
            yield return row("GetStateBroadcastingSoundNw", eCmdType.GetStateBroadcastingSoundNw, "0005", () => new GetStateBroadcastingSoundNw().sendDataBuild(5));
            yield return row("GetStateMainFailure", eCmdType.GetStateMainFailure, "0002", () => new GetStateMainFailure().sendDataBuild(2));
            yield return row("GetStateDataFailure", eCmdType.GetStateDataFailure, "0002", () => new GetStateDataFailure().sendDataBuild(2));
            yield return row("GetStateTermFailure", eCmdType.GetStateTermFailure, "0002", () => new GetStateTermFailure().sendDataBuild(2));
            yield return row("GetStateAmpFailure", eCmdType.GetStateAmpFailure, "0002", () => new GetStateAmpFailure().sendDataBuild(2));
            yield return row("GetStateZoneFailure", eCmdType.GetStateZoneFailure, "0007", () => new GetStateZoneFailure().sendDataBuild(7));
            yield return row("GetStateDsFailure", eCmdType.GetStateDsFailure, "0007", () => new GetStateDsFailure().sendDataBuild(7));
            yield return row("GetStateRmFailure", eCmdType.GetStateRmFailure, "0007", () => new GetStateRmFailure().sendDataBuild(7));
            yield return row("GetStateLineFailure", eCmdType.GetStateLineFailure, "0007", () => new GetStateLineFailure().sendDataBuild(7));
            // These builders take a Param object; VxID 0x0102 goes out as bytes 01 02 and nothing
            // else.
            yield return row("GetStateIsolatorFailure", eCmdType.GetStateIsolatorFailure, "0102", () => new GetStateIsolatorFailure().sendDataBuild(new GetStateIsolatorFailure.Param { VxID = 0x0102 }));
            yield return row("GetStatePmFailure", eCmdType.GetStatePmFailure, "0102", () => new GetStatePmFailure().sendDataBuild(new GetStatePmFailure.Param { VxID = 0x0102 }));
            yield return row("MentTimeGet", (eCmdType)64001, "", () => new MentTimeGet().sendDataBuild());
            // The date string goes out as its eight ASCII characters, with no length or
            // terminator. Then 540 follows as a four-byte big-endian integer, 0x0000021C.
            yield return row("MentTimeUpdate", (eCmdType)64003, "3230323630313031 0000021C", () => new MentTimeUpdate().sendDataBuild("20260101", 540));
            yield return row("MentSummerTimeGet", eCmdType.MentSummerTimeGet, "", () => new MentSummerTimeGet().sendDataBuild());
            // A default Param yields these nine single bytes, so this row fixes the field defaults
            // as well as the layout.
            yield return row("MentSummerTimeUpdate", eCmdType.MentSummerTimeUpdate, "00 01 01 00 00 0C 05 06 17", () => new MentSummerTimeUpdate().sendDataBuild(new MentSummerTimeUpdate.Param()));
            // An array is sent as a word count followed by each element: { 1, 2 } gives 0002 0001
            // 0002.
            yield return row("MentImpInit", (eCmdType)64014, "0002 0001 0002", () => new MentImpInit().sendDataBuild(new ushort[] { 1, 2 }));
            yield return row("MentImpGetState", (eCmdType)64016, "", () => new MentImpGetState().sendDataBuild());
            yield return row("MentImpGetValue", (eCmdType)64019, "", () => new MentImpGetValue().sendDataBuild());
            // The measured value travels as a little-endian float; the state is not sent.
            yield return row("MentImpUpdateValue", (eCmdType)64022, "0001 0003 0000 00004040", () => new MentImpUpdateValue().sendDataBuild(new[] { new ImpedanceInfo(3, 9, "3") }));
            // Same count-then-items layout with one element: { 4 } gives 0001 0004.
            yield return row("MentImpClearValue", (eCmdType)64026, "0001 0004", () => new MentImpClearValue().sendDataBuild(new ushort[] { 4 }));
            yield return row("MentFaultGetZone", (eCmdType)64029, "", () => new MentFaultGetZone().sendDataBuild());
            // Each ThresholdInfo adds three words after the count: zone 1, then 100 (0064) and 200
            // (00C8).
            yield return row("MentFaultUpdateZone", (eCmdType)64031, "0001 0001 0064 00C8", () => new MentFaultUpdateZone().sendDataBuild(new[] { new ThresholdInfo(1, 100, 200) }));
            yield return row("MentHistoryInit", (eCmdType)64032, "0001", () => new MentHistoryInit().sendDataBuild(1));
            yield return row("MentHistoryGet", (eCmdType)64034, "0002", () => new MentHistoryGet().sendDataBuild(2));
            // The enum member is written as one word, here 0001.
            yield return row("MentSystemUpdateState", (eCmdType)64038, "0001", () => new MentSystemUpdateState().sendDataBuild(MentSystemUpdateState.SystemStatus.mentenance));
            // The integer argument to these two setting builders does not reach the wire; only the
            // six-byte header is sent.
            yield return row("MentSettingUpdate", (eCmdType)64080, "", () => new MentSettingUpdate().sendDataBuild(0));
            yield return row("MentTimerSettingUpdate", (eCmdType)64081, "", () => new MentTimerSettingUpdate().sendDataBuild(0));
            // Signed fields go out as 16-bit two's complement, so Volume -20 becomes FFEC. Enable
            // true becomes the word 0001.
            yield return row("SoundQualityUpdateInVolume", (eCmdType)64147, "0001 0002 0001 FFEC", () => new SoundQualityUpdateInVolume().sendDataBuild(new SoundQualityUpdateInVolume.Param { VxID = 1, InputCH = 2, Enable = true, Volume = -20 }));
            // Freq is the one 32-bit field in the filter layout (1000 as 000003E8); Gain -30
            // becomes FFE2.
            yield return row("SoundQualityUpdateInFilter", (eCmdType)64153, "0001 0002 0001 0003 0004 000003E8 FFE2 0005", () => new SoundQualityUpdateInFilter().sendDataBuild(new SoundQualityUpdateInFilter.Param { VxID = 1, InputCH = 2, Enable = true, BandNo = 3, Effect = 4, Freq = 1000, Gain = -30, Q_Index = 5 }));
            // Enable is left unset here and goes out as 0000, so its default is false.
            yield return row("SoundQualityUpdateInFBS", (eCmdType)64155, "0001 0002 0000", () => new SoundQualityUpdateInFBS().sendDataBuild(new SoundQualityUpdateInFBS.Param { VxID = 1, InputCH = 2 }));
            // Threshold -200 becomes FF38. KneeType takes four bytes (00000001), while Ratio,
            // Attacktime, Releasetime and Gain take two each.
            yield return row("SoundQualityUpdateInComp", (eCmdType)64159, "0001 0002 0001 FF38 0004 00000001 000A 0064 000F", () => new SoundQualityUpdateInComp().sendDataBuild(new SoundQualityUpdateInComp.Param { VxID = 1, InputCH = 2, Enable = true, Threshold = -200, Ratio = 4, KneeType = 1, Attacktime = 10, Releasetime = 100, Gain = 15 }));
            // The output filter puts OutputCH in the second word but otherwise matches the input
            // filter, so both rows expect the same bytes.
            yield return row("SoundQualityUpdateOutFilter", (eCmdType)64165, "0001 0002 0001 0003 0004 000003E8 FFE2 0005", () => new SoundQualityUpdateOutFilter().sendDataBuild(new SoundQualityUpdateOutFilter.Param { VxID = 1, OutputCH = 2, Enable = true, BandNo = 3, Effect = 4, Freq = 1000, Gain = -30, Q_Index = 5 }));
            // Same bytes as the input compressor row, with OutputCH in the channel word.
            yield return row("SoundQualityUpdateOutComp", (eCmdType)64167, "0001 0002 0001 FF38 0004 00000001 000A 0064 000F", () => new SoundQualityUpdateOutComp().sendDataBuild(new SoundQualityUpdateOutComp.Param { VxID = 1, OutputCH = 2, Enable = true, Threshold = -200, Ratio = 4, KneeType = 1, Attacktime = 10, Releasetime = 100, Gain = 15 }));
            yield return row("SoundQualityUpdateOutVolume", (eCmdType)64169, "0001 0002 0001 FFEC", () => new SoundQualityUpdateOutVolume().sendDataBuild(new SoundQualityUpdateOutVolume.Param { VxID = 1, OutputCH = 2, Enable = true, Volume = -20 }));
            // Volume -6 gives FFFA.
            yield return row("SoundQualityUpdateOutBGMOffset", (eCmdType)64171, "0001 0002 0001 FFFA", () => new SoundQualityUpdateOutBGMOffset().sendDataBuild(new SoundQualityUpdateOutBGMOffset.Param { VxID = 1, OutputCH = 2, Enable = true, Volume = -6 }));
            // Time 48 goes out as 0030.
            yield return row("SoundQualityUpdateOutDelay", (eCmdType)64173, "0001 0002 0001 0030", () => new SoundQualityUpdateOutDelay().sendDataBuild(new SoundQualityUpdateOutDelay.Param { VxID = 1, OutputCH = 2, Enable = true, Time = 48 }));
            // Three signed words sit among unsigned ones: -100 as FF9C, -300 as FED4 and -5 as
            // FFFB. The three frequencies close the payload as 32-bit words.
            yield return row("SoundQualityUpdateOutANC", (eCmdType)64175, "0001 0002 0001 000A FF9C FED4 0032 FFFB 000003E8 000007D0 00000FA0", () => new SoundQualityUpdateOutANC().sendDataBuild(new SoundQualityUpdateOutANC.Param { VxID = 1, InputCH = 2, Enable = true, Sampletime = 10, MaxLevel = -100, MinLevel = -300, AncRatio = 50, AdjustZero = -5, Freq1 = 1000, Freq2 = 2000, Freq3 = 4000 }));
            // Holdtime is the 32-bit field here: 2000 becomes 000007D0, placed between Hysteresis
            // 30 (001E) and ControlOutput 7.
            yield return row("SoundQualityUpdateInVOX", (eCmdType)64177, "0001 0002 0001 FF9C 001E 000007D0 0007 0001 0009", () => new SoundQualityUpdateInVOX().sendDataBuild(new SoundQualityUpdateInVOX.Param { VxID = 1, InputCH = 2, Enable = true, Threshold = -100, Hysteresis = 30, Holdtime = 2000, ControlOutput = 7, PatternKind = 1, Zone = 9 }));
            // The constructor flag alone picks the payload: true sends 0001, false sends 0000.
            // sendDataBuild takes no argument.
            yield return row("SoundQualityReflectChange abort", (eCmdType)64179, "0001", () => new SoundQualityReflectChange(true).sendDataBuild());
            yield return row("SoundQualityReflectChange reflect", (eCmdType)64179, "0000", () => new SoundQualityReflectChange(false).sendDataBuild());
            // Five words: VxID first, then four slots. Anc1 lands in the second word and Anc3 in
            // the fourth; unset slots stay 0.
            yield return row("AncMeasure", (eCmdType)64182, "0001 0001 0000 0002 0000", () => new AncMeasure().sendDataBuild(new AncMeasure.Param { VxID = 1, Anc1 = 1, Anc3 = 2 }));
            // StopParam keeps VxID 1 and zeroes every other slot, even the ones set to 1 and 2.
            yield return row("AncMeasure stop", (eCmdType)64182, "0001 0000 0000 0000 0000", () => new AncMeasure().sendDataBuild(new AncMeasure.Param { VxID = 1, Anc1 = 1, Anc3 = 2 }.StopParam()));
            yield return row("AncGetState", (eCmdType)64183, "", () => new AncGetState().sendDataBuild());
            yield return row("AncGetValue", (eCmdType)64185, "0003", () => new AncGetValue().sendDataBuild(new AncGetValue.Param { VxID = 3 }));
            // NOOP's integer argument is not sent; the frame is header only.
            yield return row("NOOP", (eCmdType)4242, "", () => new NOOP().sendDataBuild(0));
            // The password goes out as raw ASCII, "abc" as 61 62 63, sized only by the header's
            // length field.
            yield return row("AuthExecute", (eCmdType)65520, "616263", () => new AuthExecute().sendDataBuild("abc"));
            yield return row("AuthUpdate", (eCmdType)65523, "78797A", () => new AuthUpdate().sendDataBuild("xyz"));
            // The configuration requests send an empty payload whatever integer they are given.
            yield return row("GetUnitConfig", eCmdType.GetUnitConfig, "", () => new GetUnitConfig().sendDataBuild(0));
            yield return row("GetAmpConfig", eCmdType.GetAmpConfig, "", () => new GetAmpConfig().sendDataBuild(0));
            yield return row("GetRmConfig", eCmdType.GetRmConfig, "", () => new GetRmConfig().sendDataBuild(0));
            yield return row("GetPmConfig", eCmdType.GetPmConfig, "", () => new GetPmConfig().sendDataBuild());
            yield return row("GetCtConfig", eCmdType.GetCtConfig, "", () => new GetCtConfig().sendDataBuild());
        }

        /// <summary>
        /// Uses SequenceEqual rather than an array Assert.Equal and passes the row name as the
        /// failure message, so a failing row is reported by command name.
        /// </summary>
        [Theory]
        [MemberData(nameof(Sends))]
        public void SendBytes(string name, eCmdType id, string payload, Func<byte[]> build)
        {
            Assert.True(Frame(id, payload).SequenceEqual(build()), name);
        }

        [Fact]
        public void GreetingGivesTheFirmwareVersion()
        {
            // The two payload words become MajorVer and MinorVer: 0001 0008 gives 1 and 8.
            var greeting = new Greeting().receiveDataParser(Reply(eCmdType.Greeting, 0, "0001 0008"));
            Assert.Equal(Greeting.ReceiveCmd.eResponseCode.success, greeting.ResponseCode);
            Assert.Equal(1, greeting.MajorVer);
            Assert.Equal(8, greeting.MinorVer);

            // A payload with only the major word, or a non-zero code with a full payload, still
            // gives an object whose code is not success. Only a null frame gives null.
            Assert.NotEqual(Greeting.ReceiveCmd.eResponseCode.success, new Greeting().receiveDataParser(Reply(eCmdType.Greeting, 0, "0001")).ResponseCode);
            Assert.NotEqual(Greeting.ReceiveCmd.eResponseCode.success, new Greeting().receiveDataParser(Reply(eCmdType.Greeting, 0x0902, "0001 0008")).ResponseCode);
            Assert.Null(new Greeting().receiveDataParser(null));
        }

        /// <summary>
        /// For these commands any non-zero response code makes the parser return null, even code 1
        /// for NOOP. Response 0 with an empty payload gives an object.
        /// </summary>
        [Fact]
        public void NoopAndSettingUpdatesAcceptOnlyNormal()
        {
            Assert.NotNull(new NOOP().receiveDataParser(Reply(eCmdType.NOOP, 0)));
            Assert.Null(new NOOP().receiveDataParser(Reply(eCmdType.NOOP, 1)));
            Assert.NotNull(new MentSettingUpdate().receiveDataParser(Reply(eCmdType.MentSettingUpdate, 0)));
            Assert.Null(new MentSettingUpdate().receiveDataParser(Reply(eCmdType.MentSettingUpdate, 0x0906)));
            Assert.NotNull(new MentTimerSettingUpdate().receiveDataParser(Reply(eCmdType.MentTimerSettingUpdate, 0)));
            Assert.Null(new MentTimerSettingUpdate().receiveDataParser(Reply(eCmdType.MentTimerSettingUpdate, 0x0902)));
            Assert.NotNull(new MentTimeUpdate().receiveDataParser(Reply(eCmdType.MentTimeUpdate, 0)));
            Assert.Null(new MentTimeUpdate().receiveDataParser(Reply(eCmdType.MentTimeUpdate, 0x0902)));
            Assert.NotNull(new MentImpUpdateValue().receiveDataParser(Reply(eCmdType.MentImpUpdateValue, 0)));
            Assert.Null(new MentImpUpdateValue().receiveDataParser(Reply(eCmdType.MentImpUpdateValue, 0x0902)));
            Assert.NotNull(new MentFaultUpdateZone().receiveDataParser(Reply(eCmdType.MentFaultUpdateZone, 0)));
            Assert.Null(new MentFaultUpdateZone().receiveDataParser(Reply(eCmdType.MentFaultUpdateZone, 0x0902)));
            Assert.NotNull(new MentHistoryInit().receiveDataParser(Reply(eCmdType.MentHistoryInit, 0)));
            Assert.Null(new MentHistoryInit().receiveDataParser(Reply(eCmdType.MentHistoryInit, 0x0902)));
        }

        [Fact]
        public void AuthTellsAWrongPasswordFromAFailure()
        {
            // AuthExecute has its own code set: 0 maps to success, 0x0902 to fail and 0x0906 to
            // other. This lets SocketMngTests tell a wrong password apart from other failures.
            Assert.Equal(AuthExecute.ReceiveCmd.eResponseCode.success, new AuthExecute().receiveDataParser(Reply(eCmdType.AuthExecute, 0)).ResponseCode);
            Assert.Equal(AuthExecute.ReceiveCmd.eResponseCode.fail, new AuthExecute().receiveDataParser(Reply(eCmdType.AuthExecute, 0x0902)).ResponseCode);
            Assert.Equal(AuthExecute.ReceiveCmd.eResponseCode.other, new AuthExecute().receiveDataParser(Reply(eCmdType.AuthExecute, 0x0906)).ResponseCode);
            // AuthUpdate's result uses the VxCommandBaseClass codes, not AuthExecute's.
            Assert.Equal(VxCommandBaseClass.ReceiveCmd.eResponseCode.success, new AuthUpdate().receiveDataParser(Reply(eCmdType.AuthUpdate, 0)).ResponseCode);
        }

        // The sound-quality, summer-time, PM/CT and isolator commands share VxCommandBaseClass's reply codes.
        [Fact]
        public void VxCommandRepliesMapTheirCodeAndKeepFailures()
        {
            // Unlike the commands above, a failure code still gives an object here: 0x0907 maps to
            // busy_emg, 0x090A to error_vxlink and 0x0906 to other.
            Assert.Equal(VxCommandBaseClass.ReceiveCmd.eResponseCode.success, new SoundQualityUpdateOutVolume().receiveDataParser(Reply(eCmdType.SoundQualityUpdateOutVolume, 0)).ResponseCode);
            Assert.Equal(VxCommandBaseClass.ReceiveCmd.eResponseCode.busy_emg, new SoundQualityReflectChange(false).receiveDataParser(Reply(eCmdType.SoundQualityReflectChange, 0x0907)).ResponseCode);
            Assert.Equal(VxCommandBaseClass.ReceiveCmd.eResponseCode.error_vxlink, new MentSummerTimeGet().receiveDataParser(Reply(eCmdType.MentSummerTimeGet, 0x090A)).ResponseCode);
            Assert.Equal(VxCommandBaseClass.ReceiveCmd.eResponseCode.other, new AncMeasure().receiveDataParser(Reply(eCmdType.AncMeasure, 0x0906)).ResponseCode);
            Assert.Null(new AncMeasure().receiveDataParser(null));
        }

        [Fact]
        public void AncStateEndsWhenNoChannelRunsTheMeasurementAndValuesAreTenthsOfDb()
        {
            // Four words, the second being 0002; with it non-zero, IsStateChanged over the set {2,
            // 1} reports false.
            var running = new AncGetState().receiveDataParser(Reply(eCmdType.AncGetState, 0, "0000 0002 0000 0000")) as AncGetState.ReceiveCmd_AncGetState;
            Assert.False(running.IsStateChanged(new HashSet<int> { 2, 1 }));
            // All words are zero, so IsStateChanged reports true for the same set.
            var done = new AncGetState().receiveDataParser(Reply(eCmdType.AncGetState, 0, "0000 0000 0000 0000")) as AncGetState.ReceiveCmd_AncGetState;
            Assert.True(done.IsStateChanged(new HashSet<int> { 2, 1 }));
            // A payload shorter than four words gives other even though the response code is 0, so
            // short data comes back as a failure, not as null.
            Assert.Equal(VxCommandBaseClass.ReceiveCmd.eResponseCode.other, new AncGetState().receiveDataParser(Reply(eCmdType.AncGetState, 0, "0000")).ResponseCode);

            // Words are signed tenths: FECF is -305, so SensorLv(0) is -30.5. 8000 is -32768, so
            // NoizeLv(0) is -3276.8, the lowest a word can carry. The first two words belong to
            // index 0.
            var value = new AncGetValue().receiveDataParser(Reply(eCmdType.AncGetValue, 0, "FECF 8000 0000 0000 0000 0000 0000 0000")) as AncGetValue.ReceiveCmd_AncGetValue;
            Assert.Equal(VxCommandBaseClass.ReceiveCmd.eResponseCode.success, value.ResponseCode);
            Assert.Equal(-30.5, value.SensorLv(0));
            Assert.Equal(-3276.8, value.NoizeLv(0));
        }

        [Fact]
        public void LeaderGivesItsUnitAndAddress()
        {
            // First word 0 gives IsIPv6 false. Then come unit 3, a byte count of 4, and the four
            // address bytes, kept raw as IpAddress.
            var leader = new GetStateLeader().receiveDataParser(Reply(eCmdType.GetStateLeader, 0, "0000 0003 0004 7F000001"));
            Assert.False(leader.IsIPv6);
            Assert.Equal(3, leader.UnitID);
            Assert.Equal(Hex("7F000001"), leader.IpAddress);
            // With the first word 1, the reply claims 16 (0x10) address bytes but carries four, so
            // the parser returns null. A non-zero code with no payload also gives null.
            Assert.Null(new GetStateLeader().receiveDataParser(Reply(eCmdType.GetStateLeader, 0, "0001 0003 0010 7F000001")));
            Assert.Null(new GetStateLeader().receiveDataParser(Reply(eCmdType.GetStateLeader, 0x0200)));
        }

        [Fact]
        public void PatternAndControlStateReplies()
        {
            // A single word 0005 gives BasePatternNo 5.
            Assert.Equal(5, new GetStateBasePattern().receiveDataParser(Reply(eCmdType.GetStateBasePattern, 0, "0005")).BasePatternNo);

            // StartPatternNo word, then a byte count (3), then that many raw State bytes.
            var broadcasting = new GetStateBroadcastingPattern().receiveDataParser(Reply(eCmdType.GetStateBroadcastingPattern, 0, "0001 0003 AABBCC"));
            Assert.Equal((1, "AABBCC"), (broadcasting.StartPatternNo, Convert.ToHexString(broadcasting.State)));
            // A count of 4 with only three bytes present gives null rather than a short State.
            Assert.Null(new GetStateBroadcastingPattern().receiveDataParser(Reply(eCmdType.GetStateBroadcastingPattern, 0, "0001 0004 AABBCC")));
            var emergency = new GetStateEmergencyPattern().receiveDataParser(Reply(eCmdType.GetStateEmergencyPattern, 0, "0002 0001 DD"));
            Assert.Equal((2, "DD"), (emergency.StartPatternNo, Convert.ToHexString(emergency.State)));
            // For this command a non-zero code gives null, not an object with a failure code.
            Assert.Null(new GetStateEmergencyPattern().receiveDataParser(Reply(eCmdType.GetStateEmergencyPattern, 0x0902)));

            // A count word, then that many words: 0002 0001 0002 gives { 1, 2 }.
            Assert.Equal(new ushort[] { 1, 2 }, new GetStateEmergencySeq().receiveDataParser(Reply(eCmdType.GetStateEmergencySeq, 0, "0002 0001 0002")).Phase);
            // The count claims two words but one follows, so the parser returns null.
            Assert.Null(new GetStateEmergencySeq().receiveDataParser(Reply(eCmdType.GetStateEmergencySeq, 0, "0002 0001")));

            // The same count-prefixed layout serves all four control-state commands; 0xFFFF stays
            // 65535 because the values are unsigned.
            const string states = "0002 0001 FFFF";
            var expected = new ushort[] { 1, 0xFFFF };
            Assert.Equal(expected, new GetStateControlInputVx().receiveDataParser(Reply(eCmdType.GetStateControlInputVx, 0, states)).State);
            Assert.Equal(expected, new GetStateControlInputNw().receiveDataParser(Reply(eCmdType.GetStateControlInputNw, 0, states)).State);
            Assert.Equal(expected, new GetStateControlOutputVx().receiveDataParser(Reply(eCmdType.GetStateControlOutputVx, 0, states)).State);
            Assert.Equal(expected, new GetStateControlOutputNw().receiveDataParser(Reply(eCmdType.GetStateControlOutputNw, 0, states)).State);
            // A count of 3 with two values present gives null.
            Assert.Null(new GetStateControlInputVx().receiveDataParser(Reply(eCmdType.GetStateControlInputVx, 0, "0003 0001 0002")));
        }

        [Fact]
        public void BroadcastingSoundGivesPageAndBgmOfEachOutput()
        {
            // Count 1, then eight words for that output: the first four describe the page, the
            // last four the BGM.
            const string sound = "0001  0100 0003 0000 0000  0000 0000 0000 0000";
            foreach (var s in new[] { new GetStateBroadcastingSoundVx().receiveDataParser(Reply(eCmdType.GetStateBroadcastingSoundVx, 0, sound)).Sound,
                                      new GetStateBroadcastingSoundNw().receiveDataParser(Reply(eCmdType.GetStateBroadcastingSoundNw, 0, sound)).Sound })
            {
                Assert.Single(s);
                // The test expects page words 0100 0003 to give kind eEv with 3 as the first
                // parameter, and all-zero BGM words to give a disabled BGM.
                Assert.Equal(OutputSound.SoundInfo.eKind.eEv, s[0].Page.Kind);
                Assert.Equal(3, s[0].Page.Parameters[0]);
                Assert.False(s[0].Bgm.IsEnable);
            }
            // A count of 2 with only four words, not sixteen, gives null.
            Assert.Null(new GetStateBroadcastingSoundVx().receiveDataParser(Reply(eCmdType.GetStateBroadcastingSoundVx, 0, "0002 0100 0003 0000 0000")));
        }

        [Fact]
        public void MaintenanceReplies()
        {
            // The payload is ASCII text, taken whole as TimerStr.
            Assert.Equal("2026/01/01 12:00:00", new MentTimeGet().receiveDataParser(Reply(eCmdType.MentTimeGet, 0, Convert.ToHexString(System.Text.Encoding.ASCII.GetBytes("2026/01/01 12:00:00")))).TimerStr);

            // For MentImpInit and MentImpClearValue, response code 1 is not an error: it yields
            // processing, while 0x0902 yields null.
            Assert.Equal(MentImpInit.ReceiveCmd.eResponseCode.processing, new MentImpInit().receiveDataParser(Reply(eCmdType.MentImpInit, 1)).ResponseCode);
            Assert.Null(new MentImpInit().receiveDataParser(Reply(eCmdType.MentImpInit, 0x0902)));
            // The single word 0002 becomes State 2.
            Assert.Equal(2, new MentImpGetState().receiveDataParser(Reply(eCmdType.MentImpGetState, 0, "0002")).State);
            Assert.Equal(MentImpClearValue.ReceiveCmd.eResponseCode.processing, new MentImpClearValue().receiveDataParser(Reply(eCmdType.MentImpClearValue, 1)).ResponseCode);

            // Each entry is a zone word, a state word and a four-byte little-endian float. Zone 3,
            // state 9 and 3.0f give Value "3".
            var imp = new MentImpGetValue().receiveDataParser(Reply(eCmdType.MentImpGetValue, 0, "0002  0003 0009 00004040  0004 0000 000080BF")).Info;
            Assert.Equal(((ushort)3, (ushort)9, "3"), (imp[0].ZoneNo, imp[0].State, imp[0].Value));
            // The second entry, with zone 4, state 0 and the float -1.0 (bytes 00 00 80 BF), is
            // expected as "-".
            Assert.Equal("-", imp[1].Value);

            // A count, then zone, open and short words: 1, 100 and 200.
            var zone = new MentFaultGetZone().receiveDataParser(Reply(eCmdType.MentFaultGetZone, 0, "0001 0001 0064 00C8")).Info;
            Assert.Equal(((ushort)1, (ushort)100, (ushort)200), (zone[0].ZoneNo, zone[0].Open, zone[0].Short));

            // After the count word, each log record is 16 raw bytes, returned unchanged.
            var history = new MentHistoryGet().receiveDataParser(Reply(eCmdType.MentHistoryGet, 0, "0001" + string.Concat(Enumerable.Repeat("AB", 16))));
            Assert.Equal(Hex(string.Concat(Enumerable.Repeat("AB", 16))), history.Log.Single());
            Assert.Null(new MentHistoryGet().receiveDataParser(Reply(eCmdType.MentHistoryGet, 0x0902)));

            // 0, 0x0909 and 0x0200 each give an object, with codes success, busy and
            // nofSettingFile; 0x0902 gives null.
            Assert.Equal(MentSystemUpdateState.ReceiveCmd.eResponseCode.success, new MentSystemUpdateState().receiveDataParser(Reply(eCmdType.MentSystemUpdateState, 0)).ResponseCode);
            Assert.Equal(MentSystemUpdateState.ReceiveCmd.eResponseCode.busy, new MentSystemUpdateState().receiveDataParser(Reply(eCmdType.MentSystemUpdateState, 0x0909)).ResponseCode);
            Assert.Equal(MentSystemUpdateState.ReceiveCmd.eResponseCode.nofSettingFile, new MentSystemUpdateState().receiveDataParser(Reply(eCmdType.MentSystemUpdateState, 0x0200)).ResponseCode);
            Assert.Null(new MentSystemUpdateState().receiveDataParser(Reply(eCmdType.MentSystemUpdateState, 0x0902)));
        }
    }
}
