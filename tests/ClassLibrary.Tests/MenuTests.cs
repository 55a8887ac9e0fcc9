/*
 * Checks the popup menu view models that list Q values, compressor times, ANC choices and filter
 * kinds. Each is built from a data model and fills ItemViewModels with items that pair a table
 * index with a header text. The header shows the current choice, and the select command writes the
 * chosen index back into the model and moves the check mark. The lists shown depend on the filter
 * kind and on whether the channel is an input or an output.
 */
using System;
using System.Globalization;
using System.Linq;
using ClassLibrary;
using ResourceServiceLib;
using ResourceServiceLib.Properties;
using Xunit;

namespace ClassLibrary.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Builds a filter on channel 0 of the given kind, on an output unless another
        /// SoundQualityKind is passed.
        /// </summary>
        private static FilterData Filter(FILTERKIND kind, SoundQualityKind sq = SoundQualityKind.SoundQualityOut)
        {
            return new FilterData(sq, 0) { FilterKind = kind };
        }

        [Fact]
        public void QMenuHeadersMatchTheQTables()
        {
            // The Q view model holds three lists: 96 fine entries, 8 Notch entries and 51 coarse
            // entries.
            var vm = new QPopupMenuViewModel(Filter(FILTERKIND.PEQ));
            Assert.Equal(96, vm._FineQMenuList.Count);
            Assert.Equal(8, vm._NotchQMenuList.Count);
            Assert.Equal(51, vm._CoarseQMenuList.Count);
            // Each header parsed with the invariant culture must match the table value at its
            // index to three decimal places.
            foreach (var item in vm._FineQMenuList.Concat(vm._NotchQMenuList))
                Assert.Equal(EQDataConst.tbFineQ[item.Index], double.Parse(item.Header, CultureInfo.InvariantCulture), 3);
            // the coarse headers carry 3 or 4 decimals
            foreach (var item in vm._CoarseQMenuList)
                Assert.Equal(EQDataConst.tbCoarseQ[item.Index], double.Parse(item.Header, CultureInfo.InvariantCulture), 3);
        }

        [Theory]
        [InlineData(FILTERKIND.PEQ, 96)]
        [InlineData(FILTERKIND.Notch, 8)]
        [InlineData(FILTERKIND.HPF12, 51)]
        [InlineData(FILTERKIND.LPF12, 51)]
        public void QMenuListFollowsTheFilterKind(FILTERKIND kind, int count)
        {
            var data = Filter(kind);
            // Setting the highest Q index for the kind makes the list's last item that index and
            // gives a non-empty header.
            data.QIndex = EQDataConst.GetMaxQIndex(kind);
            var vm = new QPopupMenuViewModel(data);
            Assert.Equal(count, vm.ItemViewModels.Count);
            Assert.Equal(EQDataConst.GetMaxQIndex(kind), vm.ItemViewModels.Last().Index);
            Assert.NotEqual(string.Empty, vm.HeaderText);
        }

        [Fact]
        public void CompTimeMenusRunFromShortestToLongest()
        {
            var data = new CompData(SoundQualityKind.BGM, 0);
            // 25 attack times from 0.2 to 5000 and 17 release times from 10 to 10000, in ascending
            // order.
            var attack = new CompAttackTimePopupMenuViewModel(data)._CompAttackTimeMenuList;
            Assert.Equal(25, attack.Count);
            Assert.Equal("0.2", attack.First().Header);
            Assert.Equal("5000", attack.Last().Header);
            var release = new CompReleaseTimePopupMenuViewModel(data)._CompReleaseTimeMenuList;
            Assert.Equal(17, release.Count);
            Assert.Equal("10", release.First().Header);
            Assert.Equal("10000", release.Last().Header);
            // Release items are numbered 0 to 16 in list order.
            Assert.Equal(Enumerable.Range(0, 17), release.Select(x => x.Index));
        }

        [Fact]
        public void AncMenusListSampleTimesAndRatios()
        {
            var data = new AncData(SoundQualityKind.Anc, 0);
            // The sample time list holds five entries and the gain ratio list seven, while
            // MaxLevel has no menu at all and its list is null.
            var sample = new AncPopupMenuViewModel(data, AncValueParam.SampleTime).ItemViewModels;
            Assert.Equal(new[] { "10", "20", "30", "60", "300" }, sample.Select(x => x.Header));
            var ratio = new AncPopupMenuViewModel(data, AncValueParam.GainRatio).ItemViewModels;
            Assert.Equal(7, ratio.Count);
            Assert.Equal(ResourceService.GetString("UiSoundAdj_Item_ANC_Ratio_6_3"), ratio.First().Header);
            Assert.Equal(ResourceService.GetString("UiSoundAdj_Item_ANC_Ratio_3_6"), ratio.Last().Header);
            Assert.Null(new AncPopupMenuViewModel(data, AncValueParam.MaxLevel).ItemViewModels);
        }

        [Fact]
        public void TypeMenuOffersSevenKindsOnInputsAndTenOnOutputs()
        {
            // An input offers seven kinds ending with HiShelving; an output offers ten, from PEQ
            // to HornEQ.
            var input = new TypePopupMenuViewModel(Filter(FILTERKIND.PEQ, SoundQualityKind.AnalogInput));
            Assert.Equal(7, input.ItemViewModels.Count);
            Assert.Equal((int)FILTERKIND.HiShelving, input.ItemViewModels.Last().Index);
            var output = new TypePopupMenuViewModel(Filter(FILTERKIND.Notch, SoundQualityKind.SoundQualityOut));
            Assert.Equal(10, output.ItemViewModels.Count);
            Assert.Equal((int)FILTERKIND.PEQ, output.ItemViewModels.First().Index);
            Assert.Equal((int)FILTERKIND.HornEQ, output.ItemViewModels.Last().Index);
            // The header is the kind's display name with surrounding spaces trimmed.
            Assert.Equal(ResourceService.GetString(nameof(Resources.UiSoundAdj_Item_Filter_Type_Notch)), output.HeaderText.Trim());
            // Notch is not offered on an input: no header
            Assert.Equal(string.Empty, new TypePopupMenuViewModel(Filter(FILTERKIND.Notch, SoundQualityKind.AnalogInput)).HeaderText);
        }

        [Fact]
        public void SelectingAMenuItemStoresItsIndexAndMovesTheCheck()
        {
            var data = Filter(FILTERKIND.PEQ);
            var vm = new QPopupMenuViewModel(data);
            // The Q select command takes the index as a string; only item 5 stays checked and the
            // header shows its Q value.
            vm.QMenuSelectCmd.Execute("5");
            Assert.Equal(5, data.QIndex);
            Assert.Equal(new[] { 5 }, vm.ItemViewModels.Where(x => x.IsChecked).Select(x => x.Index));
            Assert.Equal("0.315", vm.HeaderText);

            var comp = new CompData(SoundQualityKind.SoundQualityOut, 0);
            // The compressor attack time command takes an int and stores it as AttackTime.
            new CompAttackTimePopupMenuViewModel(comp).TypeMenuSelectCmd.Execute(24);
            Assert.Equal(24, comp.AttackTime);

            // the type menu ignores an index that is no filter kind
            var type = new TypePopupMenuViewModel(data);
            type.TypeMenuSelectCmd.Execute((int)FILTERKIND.HPF12);
            Assert.Equal(FILTERKIND.HPF12, data.FilterKind);
            // 99 is no FILTERKIND value, so the kind set by the previous command is kept.
            type.TypeMenuSelectCmd.Execute(99);
            Assert.Equal(FILTERKIND.HPF12, data.FilterKind);
        }

        [Fact]
        public void MenuItemsFillColumnsOfTurnCountRows()
        {
            // With three rows per column, this item must land in the third column, in its first
            // row.
            var item = new PopupMenuItemViewModel(7, "x", null, 3, 1);
            Assert.Equal(2, item.Col);
            Assert.Equal(0, item.Row);
        }
    }
}
