using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using ClassLibrary;
using DataClass.vxd;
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

        [Fact]
        public void PasteOnAPmInput_ReachesThePmInputBoundToItByItsChannel()
        {
            XDocMan.Instance.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 1, 0, 0), false, null);
            // PM input 1 is bound to PM input 0; as channels they are 10 and 11.
            XDocMan.Instance.Vxd.aVx(0).aPm().AudioInput[1].AnalogInput.Bind = 0;
            ushort first = df008A_AudioInputForPM.ToAinID(0), bound = df008A_AudioInputForPM.ToAinID(1);
            XDocMan.Instance.InitSoundSetting_InputSetting("0", first.ToString(), out _).Add(new XElement("VOX", new XAttribute("Enable", AppConst.Use)));
            var page = new SoundAdjInput.DataSource();
            page.SelectedID = first;

            page.CopyCmdExecuted(null, null);
            page.PasteCmdExecuted(null, null);

            Assert.NotNull(XDocMan.Instance.Xdoc.XPathSelectElement($"//SoundSetting[@VX-UnitID='0']/InputSetting[@InputChannel='{bound}']/VOX"));
            Assert.Null(XDocMan.Instance.Xdoc.XPathSelectElement("//SoundSetting[@VX-UnitID='0']/InputSetting[@InputChannel='1']"));
        }
    }
}
