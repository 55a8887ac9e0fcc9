using System;
using System.Collections.Generic;
using System.Linq;
using MelraRel;
using MelraRel.Remote.Control;
using MelraRel.Remote.Unit;
using VxUnit;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;

namespace Sound.Tests
{
    // The sound adjustment's send (SoundAdjInput/Output/Anc → RemoteControlSoundQuality): the parameters of one
    // channel go to the leader as their commands, in the page's order, and are then reflected. Update() opens a
    // progress dialog and the password prompt (WPF), so its worker, update_proc, is run here with the password
    // already known. The pages' own conversion of their models into these parameters sits in their WPF command
    // handlers (after a MessageBox) and is not run here.
    public class SoundQualitySendTests
    {
        private class Control : RemoteControlSoundQuality
        {
            public RemoteControlSoundQualityResult Send(RemoteUnit leader) => update_proc(leader, null);
        }

        private static readonly eCmdType[] commands =
        {
            eCmdType.SoundQualityUpdateInVolume, eCmdType.SoundQualityUpdateInFilter, eCmdType.SoundQualityUpdateInFBS,
            eCmdType.SoundQualityUpdateInVOX, eCmdType.SoundQualityUpdateInComp, eCmdType.SoundQualityReflectChange,
        };

        private static List<string> record(StandInUnit unit, Func<eCmdType, Reply> reply)
        {
            var got = new List<string>();
            foreach (var id in commands)
                unit.Answers[id] = r => { lock (got) got.Add(id + " " + Convert.ToHexString(r.PayloadData)); return reply(id); };
            return got;
        }

        // One input channel as SoundAdjInput builds it: volume, an EQ band, FBS, VOX and compressor.
        private static Control inputChannel() => new Control
        {
            InVolume = new List<SoundQualityUpdateInVolume.Param> { new SoundQualityUpdateInVolume.Param { VxID = 1, InputCH = 2, Enable = true, Volume = -20 } },
            InFilter = new List<SoundQualityUpdateInFilter.Param> { new SoundQualityUpdateInFilter.Param { VxID = 1, InputCH = 2, Enable = true, BandNo = 3, Effect = 4, Freq = 1000, Gain = -30, Q_Index = 5 } },
            InFBS = new List<SoundQualityUpdateInFBS.Param> { new SoundQualityUpdateInFBS.Param { VxID = 1, InputCH = 2 } },
            InVOX = new List<SoundQualityUpdateInVOX.Param> { new SoundQualityUpdateInVOX.Param { VxID = 1, InputCH = 2, Enable = true, Threshold = -100, Hysteresis = 30, Holdtime = 2000, ControlOutput = 7, PatternKind = 1, Zone = 9 } },
            InComp = new List<SoundQualityUpdateInComp.Param> { new SoundQualityUpdateInComp.Param { VxID = 1, InputCH = 2, Enable = true, Threshold = -200, Ratio = 4, KneeType = 1, Attacktime = 10, Releasetime = 100, Gain = 15 } },
        };

        private static RemoteUnit leader(StandInUnit unit) => new RemoteUnit(new RemoteUnitSetting("0", "VX", "127.0.0.1", "", "", "")) { Port = unit.Port };

        [Fact]
        public void ChannelSettingsReachTheUnitThenAreReflected()
        {
            using var unit = new StandInUnit { Password = "1234" };
            var got = record(unit, _ => Reply.Ok());
            ApplicationContext.Instance.AuthPassword = "1234";
            var remote = leader(unit);

            Assert.Equal(RemoteControlSoundQualityResult.Succeeded, inputChannel().Send(remote));
            Assert.Equal(new[]
            {
                "SoundQualityUpdateInVolume 00010002" + "0001FFEC",
                "SoundQualityUpdateInFilter 00010002" + "000100030004000003E8FFE20005",
                "SoundQualityUpdateInFBS 00010002" + "0000",
                "SoundQualityUpdateInVOX 00010002" + "0001FF9C001E000007D000070001" + "0009",
                "SoundQualityUpdateInComp 00010002" + "0001FF38000400000001000A0064000F",
                // Whatever is pending is dropped first, then the updates are reflected.
                "SoundQualityReflectChange 0001",
                "SoundQualityReflectChange 0000",
            }, got);
            Assert.False(remote.IsConnect);
            Assert.Null(ApplicationContext.ConnectedLeaderUnit);
        }

        [Fact]
        public void RejectedReflectFailsTheSend()
        {
            using var unit = new StandInUnit { Password = "1234" };
            var got = record(unit, id => id == eCmdType.SoundQualityReflectChange ? Reply.Code(0x0902) : Reply.Ok());
            ApplicationContext.Instance.AuthPassword = "1234";

            Assert.Equal(RemoteControlSoundQualityResult.Failed, inputChannel().Send(leader(unit)));
            Assert.Equal(7, got.Count);
        }
    }
}
