/*
 * Checks the filter tables against FILTERKIND and the Q lookup. The init, min and max parameter
 * tables must be indexable by the kind's integer value. GetQValue reads the fine or the coarse Q
 * table depending on the kind, and returns −1.0 for a kind or index it cannot look up. Each kind
 * with a selectable Q must reach a real value at both ends of its index range.
 */
using System;
using System.Linq;
using ClassLibrary;
using Xunit;

namespace ClassLibrary.Tests
{
    public class EQDataConstTests
    {
        [Fact]
        public void TablesHaveOneRowPerKindAtTheKindsValue()
        {
            var kinds = (FILTERKIND[])Enum.GetValues(typeof(FILTERKIND));
            Assert.Equal(kinds.Length, EQDataConst.tbTypeName.Length);
            // Each table is read as table[(int)kind], so row i must carry nType i; a reordered
            // enum or table would fail here.
            foreach (var table in new[] { EQDataConst.tbInitPara, EQDataConst.tbMinPara, EQDataConst.tbMaxPara })
            {
                Assert.Equal(kinds.Length, table.Length);
                foreach (var kind in kinds)
                    Assert.Equal(kind, table[(int)kind].nType);
            }
            // 96 fine and 51 coarse Q values; the menus build one item per entry.
            Assert.Equal(96, EQDataConst.tbFineQ.Length);
            Assert.Equal(51, EQDataConst.tbCoarseQ.Length);
            // 012 writes Type "1" with tbInitPara[1] as a new filter's PEQ defaults
            Assert.Equal(1, (int)FILTERKIND.PEQ);
        }

        [Fact]
        public void GetQValueUsesTheTableOfTheKind()
        {
            // PEQ reads the fine table and HPF12 the coarse one.
            Assert.Equal(1.414213562, EQDataConst.GetQValue(FILTERKIND.PEQ, 48));
            Assert.Equal(0.707107, EQDataConst.GetQValue(FILTERKIND.HPF12, 17));
            // Index 87 is below Notch's range (88 upward), so the lookup gives −1.0, and HPF6
            // gives −1.0 even at index 0.
            Assert.Equal(-1.0, EQDataConst.GetQValue(FILTERKIND.Notch, 87));
            Assert.Equal(8.651358596, EQDataConst.GetQValue(FILTERKIND.Notch, 88));
            Assert.Equal(-1.0, EQDataConst.GetQValue(FILTERKIND.HPF6, 0));
        }

        [Fact]
        public void LimitsFollowTheKind()
        {
            Assert.Equal(6000, EQDataConst.GetMinFreq(FILTERKIND.HiShelving));
            Assert.Equal(500, EQDataConst.GetMaxFreq(FILTERKIND.LoShelving));
            Assert.Equal(-15, EQDataConst.GetMinGain(FILTERKIND.PEQ));
            Assert.Equal(18, EQDataConst.GetMaxGain(FILTERKIND.HornEQ));
            Assert.Equal(88, EQDataConst.GetMinQIndex(FILTERKIND.Notch));
            Assert.Equal(50, EQDataConst.GetMaxQIndex(FILTERKIND.LPF12));
            // every selectable Q kind can reach its whole index range in its table
            foreach (FILTERKIND kind in Enum.GetValues(typeof(FILTERKIND)))
            {
                // Kinds without a selectable Q are skipped because their lookups return −1.0.
                if (!EQDataConst.IsSelectableQ(kind)) continue;
                Assert.NotEqual(-1.0, EQDataConst.GetQValue(kind, EQDataConst.GetMinQIndex(kind)));
                Assert.NotEqual(-1.0, EQDataConst.GetQValue(kind, EQDataConst.GetMaxQIndex(kind)));
            }
        }
    }
}
