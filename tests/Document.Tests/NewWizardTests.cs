/*
 * Builds a NewWizardModel for two units, names an input, adds an RM on the second unit's link A
 * and turns it into an XDocument. The test then reads the SystemPreset element. It checks the
 * simple-mode flag, the failure setting, the unit IDs, the names and the RM model string. It also
 * checks the page pattern, the events and the chime sources that ToXDocument adds from the
 * template.
 */
using System.Linq;
using DataClass;
using MelraRel;
using MelraRel.SettingPopup.NewWizard.Model;
using Xunit;

namespace Document.Tests
{
    /// <summary>
    /// Simple-mode New: the wizard's choices written into the embedded template (NewWizardModel.ToXDocument).
    /// </summary>
    [Collection("XDocMan.Instance")]
    public class NewWizardTests
    {
        [Fact]
        public void ToXDocument_PutsTheChoicesIntoTheTemplate()
        {
            var model = new NewWizardModel { PowerSupply = PowerSupply.v100 };
            model.InitVxList(1, 1, 0);                  // unit 0: VX-3004F, unit 1: VX-3008F
            model.Vx[0].AIn[0].Name = "Desk mic";
            var rm = model.Vx[1].RmLinkA[2];
            rm.Model = RMModel.RM300X;
            // The model is set before Initialize, and the name is set after it.
            rm.Initialize();
            rm.Name = "Lobby";

            var sp = model.ToXDocument().Element("VX3000System").Element("SystemPreset");

            // Simple mode is marked "1" and automatic restoration is off.
            Assert.Equal("1", sp.Attribute("SimpleSettingMode").Value);
            Assert.Equal("0", sp.Element("Failure").Attribute("AutoRestoration").Value);
            var units = sp.Element("UnitConfig").Elements("VX-3000Unit").ToArray();
            Assert.Equal(new[] { "0", "1" }, units.Select(x => x.Attribute("ID").Value));
            Assert.Equal("Desk mic", units[0].Elements("AudioInput").First(x => x.Attribute("ID").Value == "0").Attribute("Name").Value);
            var rmTag = Assert.Single(units[1].Elements("RMUnit"));
            // The RM at slot 2 keeps its ID, its name and the model string from AppConst.
            Assert.Equal(("2", "Lobby", AppConst.RmModel_300X), (rmTag.Attribute("ID").Value, rmTag.Attribute("Name").Value, rmTag.Attribute("Model").Value));
            // Each input gets a page pattern and a control input event; the RM gets its key events.
            var analog = sp.Element("Pattern").Elements("GeneralBroadcastPattern").Select(x => x.Element("InputSource").Element("Analog")).Where(x => x != null);
            // Some general broadcast pattern must take analog channel 0 of unit 1 as its input
            // source.
            Assert.Contains(analog, x => x.Attribute("UnitID").Value == "1" && x.Attribute("Channel").Value == "0");
            var events = sp.Element("Event").Elements("VXEvent").ToArray();
            Assert.Equal(new[] { "0", "1" }, events.Select(x => x.Attribute("ID").Value));
            // The second event carries the RM event with ID 2, the RM's slot.
            Assert.Equal("2", events[1].Element("RMEvent").Attribute("ID").Value);
            // The template gives four chime sources.
            Assert.Equal(4, sp.Element("EVSetting").Elements("ChimeSource").Count());
        }
    }
}
