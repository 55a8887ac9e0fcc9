using System.Linq;
using DataClass;
using MelraRel.SettingPopup.NewWizard.Model;
using Xunit;

namespace PagesB.Tests
{
    /// <summary>
    /// The simple-mode wizard's RM and unit data: the keys an RM gets are the ones the document's
    /// RM tag gets (DataConst.GetRmKeys), the RM page's re-initialisation follows the chosen model,
    /// and a unit lists only fitted RMs on two links.
    /// </summary>
    public class NewWizardModelTests
    {
        [Fact]
        public void RmKeysFollowModelAndExtensionCount()
        {
            var rm = new NewRmUnitData(2, 0, "VX 0") { Model = RMModel.RM300X, ExtCount = 2 };

            // RM-300X: keys 0-3, talk key 4, then 10 own + 2 x 10 extension function keys from 5.
            Assert.Equal(DataConst.GetRmKeys(RMModel.RM300X, 2).Select(x => (uint)x), rm.Keys.Select(x => x.ID));
            Assert.Equal(new uint[] { 0, 1, 2, 3, 4 }, rm.Keys.Take(5).Select(x => x.ID));
            Assert.Equal(34u, rm.Keys.Last().ID);
        }

        [Fact]
        public void InitializeRebuildsKeysAndTalkTypeForTheChosenModel()
        {
            var rm = new NewRmUnitData(0, 1, "VX 1");
            Assert.Empty(rm.Keys);                      // nothing fitted yet
            Assert.Equal(TalkControl.PTT, rm.TalkType);

            rm.Model = RMModel.RM500;
            rm.ExtCount = 1;
            rm.TalkType = TalkControl.PTT;
            rm.StartChime = ChimeKind.Chime2;
            rm.Initialize();

            // RM-500: fixed keys 86-90 instead of 0-3, lock talk, chimes back to none.
            Assert.Equal(new uint[] { 86, 87, 88, 89, 90, 4 }, rm.Keys.Take(6).Select(x => x.ID));
            Assert.Equal(TalkControl.Lock, rm.TalkType);
            Assert.Equal(NewRmUnitData.NoChime, rm.StartChime);
            Assert.False(System.Enum.IsDefined(typeof(ChimeKind), NewRmUnitData.NoChime));
        }

        [Fact]
        public void UnitListsFittedRmsOnBothLinks()
        {
            var vx = new NewVxUnitData(3, VXModel.VX3008F, PowerSupply.v230);
            Assert.Equal(Enumerable.Range(0, DataConst.MaxRm).Select(x => (uint)x), vx.RmAll.Select(x => x.ID));
            Assert.Empty(vx.Rm);

            vx.RmLinkA[1].Model = RMModel.RM200SF;
            vx.RmLinkB[0].Model = RMModel.RM500;

            Assert.Equal(new uint[] { 1, DataConst.MaxRmOnRslink }, vx.Rm.Select(x => x.ID));
        }

        // As the document's 3004F unit tag: A/B apart (8 zones, A/B names) only under 100 V with the
        // 2SSx4 setting on; 230 V, the setting off or another model keep the regular layout.
        [Theory]
        [InlineData(VXModel.VX3004F, PowerSupply.v100, true, 8, true)]
        [InlineData(VXModel.VX3004F, PowerSupply.v230, true, 4, false)]
        [InlineData(VXModel.VX3004F, PowerSupply.v100, false, 4, false)]
        [InlineData(VXModel.VX3008F, PowerSupply.v100, true, 8, false)]
        public void PowerSupplyAndSettingSelect2SSx4Zones(VXModel model, PowerSupply ps, bool setting, int zones, bool is2SSx4)
        {
            Setting2SSx4.Use(setting);
            try
            {
                var vx = new NewVxUnitData(0, model, ps);
                Assert.Equal(is2SSx4, vx.Is2SSx4);
                Assert.Equal(zones, vx.AOut.Count);
                Assert.Equal(is2SSx4 ? "eAudioOutputAB 0-1" : "eAudioOutput 0-1", vx.AOut[0].Name);
            }
            finally
            {
                Setting2SSx4.Use(null);
            }
        }

        // Puts a PcDataSetting with the given 2SSx4 setting in place of the process's one (null: back to a fresh one).
        private class Setting2SSx4 : MelraRel.PcDataSetting
        {
            public static void Use(bool? on)
            {
                Instans_ = on == null ? null : new Setting2SSx4 { VX3004F2SSx4Settings = on.Value };
            }
        }
    }
}
