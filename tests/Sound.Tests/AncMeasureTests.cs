using System;
using System.Collections.Generic;
using System.Linq;
using MelraRel.Remote.Unit;
using VxUnit;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;

namespace Sound.Tests
{
    // The ANC setting's measure (MaintAncSettingViewModel → RemoteControlANC → RemoteUnit.ANC_Measure): the
    // measure command, then the state polled until no chosen channel runs the measurement any more. RemoteControlANC
    // only spreads the units over tasks under its WPF progress dialog; ANC_Measure is run here without a dialog.
    public class AncMeasureTests
    {
        private static byte[] state(params ushort[] channels) => channels.SelectMany(x => new[] { (byte)(x >> 8), (byte)x }).ToArray();

        private static RemoteUnit unitOf(StandInUnit unit) => new RemoteUnit(new RemoteUnitSetting("2", "VX", "127.0.0.1", "", "", "")) { Port = unit.Port };

        [Fact]
        public void MeasurePollsTheStateUntilTheChannelsAreDone()
        {
            using var unit = new StandInUnit();
            var measures = new List<string>();
            int polls = 0;
            unit.Answers[eCmdType.AncMeasure] = r => { measures.Add(Convert.ToHexString(r.PayloadData)); return Reply.Ok(); };
            unit.Answers[eCmdType.AncGetState] = _ => Reply.Ok(++polls < 3 ? state(1, 0, 1, 0) : state(0, 0, 0, 0));
            var remote = unitOf(unit);

            var result = remote.ANC_Measure(null, new AncMeasure.Param { VxID = 2, Anc1 = 1, Anc3 = 1 });

            Assert.Equal(VxCommandBaseClass.ReceiveCmd.eResponseCode.success, result.ResponseCode);
            Assert.Equal(3, polls);
            // Finished by itself: no stop is sent.
            Assert.Equal(new[] { "00020001000000010000" }, measures);
            Assert.False(remote.IsConnect);
        }

        [Fact]
        public void FailedPollStopsTheMeasurement()
        {
            using var unit = new StandInUnit();
            var measures = new List<string>();
            unit.Answers[eCmdType.AncMeasure] = r => { measures.Add(Convert.ToHexString(r.PayloadData)); return Reply.Ok(); };
            unit.Answers[eCmdType.AncGetState] = _ => Reply.Code(0x0902);

            var result = unitOf(unit).ANC_Measure(null, new AncMeasure.Param { VxID = 2, Anc2 = 2 });

            Assert.NotEqual(VxCommandBaseClass.ReceiveCmd.eResponseCode.success, result.ResponseCode);
            Assert.Equal(new[] { "00020000000200000000", "00020000000000000000" }, measures);
        }
    }
}
