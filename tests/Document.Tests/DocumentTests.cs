using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MelraRel;
using Xunit;

namespace Document.Tests
{
    /// <summary>
    /// The settings document's New (template -> document), Save and Open through the .vx3 binary.
    /// </summary>
    public class Vx3FileTests : IDisposable
    {
        readonly string path_ = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".vx3");

        public void Dispose() { File.Delete(path_); }

        /// <summary>New: the embedded template with one VX-3004F unit, as the main window's New makes it.</summary>
        static XDocMan NewDoc()
        {
            var m = new XDocMan();
            m.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 1, 0, 0), false, null);
            return m;
        }

        [Fact]
        public void NewSaveOpen_GivesTheSameDocument()
        {
            var m = NewDoc();
            m.InitDNS(out _).SetAttributeValue("DNSServerIPAddress", "10.20.30.40");
            m.InitNTP(out _).SetAttributeValue("NTPServerAddress", "ntp.example.org");
            var interval = m.InitSurveillance_Interval("0", out _);
            interval.SetAttributeValue("Enable", AppConst.Use);
            interval.SetAttributeValue("StartHour", "7");
            var saved = new XDocument(m.Xdoc);

            m.BinSave(path_);
            var n = new XDocMan();
            Assert.True(n.BinLoad(path_, false));

            Assert.Equal(saved.ToString(), n.Xdoc.ToString());
        }
    
        [Fact]
        public void FramesKeptOnlyInTheVxd_ComeBackAfterOpen()
        {
            var m = NewDoc();
            m.Vxd.aEmergencySequence(1).Name = "Sequence one";
            m.Vxd.aFailurePattern(2).Name = "Failure two";

            m.BinSave(path_);
            var n = new XDocMan();
            Assert.True(n.BinLoad(path_, false));

            Assert.Equal("Sequence one", n.Vxd.EmergencySequence[1].Name);
            Assert.Equal("Failure two", n.Vxd.FailurePattern[2].Name);
        }

        [Fact]
        public void TruncatedOrForeignFile_IsRefused()
        {
            NewDoc().BinSave(path_);
            var bytes = File.ReadAllBytes(path_);

            File.WriteAllBytes(path_, bytes.Take(100).ToArray());
            Assert.False(new XDocMan().BinLoad(path_, false));

            bytes[32] = (byte)'W';
            File.WriteAllBytes(path_, bytes);
            Assert.False(new XDocMan().BinLoad(path_, false));
        }
    }

    /// <summary>
    /// The ANC sensor chosen for a zone is written to the unit's outputs (AncSensorManager.Set).
    /// </summary>
    public class AncSensorTests
    {
        [Fact]
        public void Set_OnAUnitWithoutExtendedParentID_WritesTheSensor()
        {
            var m = new XDocMan();
            m.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 1, 0, 0), false, null);
            var unit = m.XVX3000Unit().Single();
            unit.Attribute("ExtendedParentID").Remove();
            var anc = new AncSensorManager(m) { UnitID = int.Parse(unit.Attribute("ID").Value) };

            anc.Set(0, "1");

            Assert.Equal("1", unit.Elements("AudioOutput").First(x => x.Attribute("ID").Value == "0").Attribute("ANCSensor").Value);
        }
    }
}
