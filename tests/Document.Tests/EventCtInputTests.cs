using System.Linq;
using MelraRel;
using Xunit;

namespace Document.Tests
{
    /// <summary>
    /// The CT event page lists the CTs of the VXD and its key rows write to the CT's key events.
    /// </summary>
    [Collection("XDocMan.Instance")]
    public class EventCtInputTests
    {
        [Fact]
        public void KeyRowFunction_IsWrittenToTheCtKeyEvent()
        {
            XDocMan.Instance.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 1, 0, 0), false, null);
            string vxid = XDocMan.Instance.XVX3000Unit().First().Attribute("ID").Value;
            XDocMan.Instance.Vxd.aVx(ushort.Parse(vxid)).aCt(1);
            var page = new EventCtInput.DataSource();

            Assert.Equal(vxid + ",1", page.IDList.Single().Item2);
            var key = page.SourceList.OfType<EventCtInput.CtInputData>().Last();
            key.SelectedFunction = AppConst.EvFuncBgmStop;

            Assert.Equal(AppConst.EvFuncBgmStop, XDocMan.Instance.XCtKeyContent(vxid, "1", key.TermID, "Function"));
            Assert.Null(XDocMan.Instance.XCtVolContent(vxid, "1", key.TermID));
        }

        [Fact]
        public void ControlInputPage_WithNoUnitToSelect_GivesEmptyIds()
        {
            XDocMan.Instance.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 1, 0, 0), false, null);
            XDocMan.Instance.XVX3000Unit().ToList().ForEach(x => x.Remove());

            var page = new EventVxControlInput.CInDataSource();

            Assert.Empty(page.IDList);
            Assert.Null(page.SelectedID);
        }
    }
}
