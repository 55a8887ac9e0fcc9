using System.Linq;
using System.Xml.XPath;
using ClassLibrary;
using MelraRel;
using Xunit;

namespace Document.Tests
{
    /// <summary>
    /// The input sound page's EQ controls: a gain typed out of range is kept in the control's range, and a
    /// band the document does not hold yet starts from the PEQ table; both reach the document.
    /// </summary>
    [Collection("XDocMan.Instance")]
    public class SoundAdjInputTests
    {
        /// <summary>
        /// The document's Filter element of the page's selected input channel for the band.
        /// </summary>
        private static System.Xml.Linq.XElement FilterElement(SoundAdjInput.DataSource page, FilterViewModel band)
        {
            return XDocMan.Instance.Xdoc.XPathSelectElement(
                $"//SoundSetting[@VX-UnitID='{page.SelectedID >> 16}']/InputSetting[@InputChannel='{page.SelectedID & 0xFFFF}']/Filter[@BandNo='{band.ActiveDataObj.Order}']");
        }

        [Fact]
        public void EqGainTypedIntoItsControl_IsKeptInRangeAndWrittenToTheDocument()
        {
            XDocMan.Instance.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 1, 0, 0), false, null);
            var page = new SoundAdjInput.DataSource();
            var band = page.EQModel.Filters.First();

            band.GainModel.ValueBtnCmd.Execute(null);
            band.GainModel.ValueViewModel.SingleValueString = "99";
            band.GainModel.ValueViewModel.OKCmd.Execute();

            double max = EQDataConst.GetMaxGain(band.ActiveDataObj.FilterKind);
            Assert.Equal(max, band.ActiveDataObj.Gain);
            Assert.False(band.GainModel.SpinUpCommand.CanExecute(null));
            var filter = FilterElement(page, band);
            Assert.Equal(((int)(max * 10)).ToString(), filter.Attribute("Gain").Value);
        }

        [Fact]
        public void EqBandOfANewDocument_StartsFromThePeqTableAndItsFreqPlusWritesTheNextStep()
        {
            XDocMan.Instance.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 1, 0, 0), false, null);
            var page = new SoundAdjInput.DataSource();
            var band = page.EQModel.Filters.First();

            Assert.Equal(1000, band.FreqModel.UpDownValue);
            Assert.Equal(80, band.QModel.UpDownValue);
            band.FreqModel.SpinUpCommand.Execute(null);
            var filter = FilterElement(page, band);
            Assert.Equal("10100000", filter.Attribute("Freq").Value);
        }
    }
}
