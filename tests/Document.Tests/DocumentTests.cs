/*
 * Tests the settings document through XDocMan. Vx3FileTests builds a document from the embedded
 * template, edits it, and writes it with BinSave to a temporary .vx3 file. It reads the file back
 * with BinLoad into a fresh XDocMan, expects the same XML or VXD frames, and checks that damaged
 * files are refused. DocumentEditTests starts from the same kind of document and checks the
 * find-or-create initialisers, the lookups and the Reset*Tag methods; each reset must clear only
 * the entries tied to the item reset. AncSensorTests checks that AncSensorManager.Set writes the
 * chosen sensor into a unit's audio output.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using MelraRel;
using Xunit;

namespace Document.Tests
{
    /// <summary>
    /// The settings document's New (template -> document), Save and Open through the .vx3 binary.
    /// </summary>
    public class Vx3FileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own file name, and
        /// Dispose deletes it afterwards; File.Delete does not throw when the file was never
        /// written.
        /// </summary>
        readonly string path_ = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".vx3");

        public void Dispose() { File.Delete(path_); }

        /// <summary>New: the embedded template with one VX-3004F unit, as the main window's New makes it.</summary>
        internal static XDocMan NewDoc()
        {
            var m = new XDocMan();
            // The three counts after the power supply differ across the tests: 1, 0, 0 here, 0, 1,
            // 0 for a VX-3008F parent and 0, 0, 1 for a VX-3016F.
            m.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 1, 0, 0), false, null);
            return m;
        }

        [Fact]
        public void NewSaveOpen_GivesTheSameDocument()
        {
            var m = NewDoc();
            // The edited values make the document differ from the template, so the round trip must
            // carry edits, not only the template.
            m.InitDNS(out _).SetAttributeValue("DNSServerIPAddress", "10.20.30.40");
            m.InitNTP(out _).SetAttributeValue("NTPServerAddress", "ntp.example.org");
            var interval = m.InitSurveillance_Interval("0", out _);
            interval.SetAttributeValue("Enable", AppConst.Use);
            interval.SetAttributeValue("StartHour", "7");
            // The XDocument copy constructor copies the tree, which fixes the expected text before
            // BinSave runs.
            var saved = new XDocument(m.Xdoc);

            m.BinSave(path_);
            var n = new XDocMan();
            Assert.True(n.BinLoad(path_, false));

            // The whole document text must match, including attribute order.
            Assert.Equal(saved.ToString(), n.Xdoc.ToString());
        }
    
        [Fact]
        public void FramesKeptOnlyInTheVxd_ComeBackAfterOpen()
        {
            var m = NewDoc();
            // These names are set on VXD frames rather than in the XML, so the asserts check that
            // the binary also carries the VXD.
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

            // A file cut to its first 100 bytes must make BinLoad return false.
            File.WriteAllBytes(path_, bytes.Take(100).ToArray());
            Assert.False(new XDocMan().BinLoad(path_, false));

            // Changing the single byte at offset 32 of an otherwise complete file must also be
            // refused.
            bytes[32] = (byte)'W';
            File.WriteAllBytes(path_, bytes);
            Assert.False(new XDocMan().BinLoad(path_, false));
        }

        [Fact]
        public void BasePatternWithTwoEvSources_KeepsEachSourcesZonesThroughSaveOpen()
        {
            var m = NewDoc();
            // Two EV sources, numbers 1 and 2, go into base pattern 0, each with its own Zone bit
            // string.
            m.InitPattern_BasePattern_InputSource_VX("0", AppConst.InputSourceKind_Ev, "0", new[] { "1" }, out _).SetAttributeValue("Zone", "0000000000000011");
            m.InitPattern_BasePattern_InputSource_VX("0", AppConst.InputSourceKind_Ev, "0", new[] { "2" }, out _).SetAttributeValue("Zone", "0000000000000100");

            m.BinSave(path_);
            var n = new XDocMan();
            Assert.True(n.BinLoad(path_, false));

            // One InputSource per EV, each with its own zones.
            var sources = n.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern[@ID='0']/InputSource").ToArray();
            // Both sources must come back in order, each paired with its own zones, not merged or
            // swapped.
            Assert.Equal(new[] { ("1", "0000000000000011"), ("2", "0000000000000100") },
                sources.Select(x => (x.Element("EV").Attribute("No").Value, x.Element("VX").Attribute("Zone").Value)));
        }
    }

    /// <summary>
    /// Edits of the settings document: lookups and the find-or-create initialisers of XDocMan.
    /// </summary>
    public class DocumentEditTests
    {
        [Fact]
        public void RmPriorityLookup_FindsTheRmPriorityOfTheUnit()
        {
            var m = Vx3FileTests.NewDoc();
            var rm = m.InitPriority_RMPriority("0", "2", out _);

            Assert.Same(rm, m.XRMPriority("0", "2"));
            // With a third argument, the lookup returns that attribute's value, here the default
            // for GeneralMIC.
            Assert.Equal(AppConst.PriorityPageDefault.ToString(), m.XRMPriority("0", "2", "GeneralMIC"));
        }

        [Fact]
        public void RemoveElements_RemovesEveryMatch()
        {
            var m = Vx3FileTests.NewDoc();
            foreach (var id in new[] { "0", "1", "2" }) m.InitEVSetting_SyllableData(id, out _);

            // RemoveElements returns true when it removed something, and afterwards no match
            // remains.
            Assert.True(m.RemoveElements("//VX3000System/SystemPreset/EVSetting/SyllableData"));
            Assert.False(m.IsExist("//VX3000System/SystemPreset/EVSetting/SyllableData"));
        }

        [Fact]
        public void CtKey_IsFoundOrCreatedOnce_BesideAVolumeOfTheSameId()
        {
            var m = Vx3FileTests.NewDoc();
            m.XVX3000Unit("0").Add(DefaultElement.UnitConfig_VX3000Unit_VX3000CT("0", "0"));
            // A Volume with ID 0 already exists, so the Key lookup must match by element name and
            // not take the Volume.
            m.UnitConfig_VX3000Unit_VX3000CT_Volume("0", "0", "0", out _);

            var key = m.UnitConfig_VX3000Unit_VX3000CT_Key("0", "0", "0", out var created);
            Assert.Equal(("Key", true), (key.Name.LocalName, created));
            // The second call finds the Key it created: same element, created false, and only one
            // Key in the CT.
            Assert.Same(key, m.UnitConfig_VX3000Unit_VX3000CT_Key("0", "0", "0", out created));
            Assert.False(created);
            Assert.Single(m.XVX3000CT("0", "0").Elements("Key"));
        }

        [Fact]
        public void ResetIsolator_UnlinksOnlyTheEightZonesOfThatIsolator()
        {
            var m = new XDocMan();
            m.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 0, 0, 1), false, null);    // one VX-3016F
            foreach (var aout in m.XAudioOutput("0")) aout.SetAttributeValue("IsolatorLink", AppConst.Use);

            // The second isolator, one past ImRangeStart, covers zones 8 to 15.
            m.ResetIsolatorTag("0", (AppConst.ImRangeStart + 1).ToString());                        // the second isolator: zones 8-15

            // The exact sequence is compared, so zones outside 8 to 15 must stay linked.
            Assert.Equal(Enumerable.Range(8, 8).Select(x => x.ToString()),
                m.XAudioOutput("0").Where(x => x.Attribute("IsolatorLink").Value == AppConst.UnUse).Select(x => x.Attribute("ID").Value));
        }

        [Fact]
        public void RemovingAChildOfAVirtualVx3008F_KeepsTheChildrenInNumericOrder()
        {
            var m = new XDocMan();
            m.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 0, 1, 0), false, null);    // parent 0: VX-3008F
            var parent = m.XVX3000Unit("0");
            // The template's DAUnits are replaced by IDs 1 and 2, and child units 2 and 10 are
            // later attached to parent 0.
            parent.Elements("DAUnit").Remove();
            parent.Add(DefaultElement.UnitConfig_VX3000Unit_DAUnit("1"), DefaultElement.UnitConfig_VX3000Unit_DAUnit("2"));
            var vx3008f = m.InitUnitConfig_VX3000Unit_VX3008F("0", out _);
            vx3008f.SetAttributeValue("Ch1SpeakerCount", "8");                                      // the last unit's eight zones
            vx3008f.SetAttributeValue("Ch2SpeakerCount", "0");
            foreach (var id in new[] { "2", "10" }) m.XUnitConfig().Add(new XElement("VX-3000Unit", new XAttribute("ID", id), new XAttribute("ExtendedParentID", "0")));

            // Removing unit 10 must set Ch1SpeakerCount back to 0.
            m.ResetVX3008FTag("10", "0", false);                                                     // unit 10, the last, goes

            Assert.Equal("0", vx3008f.Attribute("Ch1SpeakerCount").Value);
            // The AmpScope IDs must come in numeric order, 0 then 2, each with all eight Amp1Zone
            // flags set.
            Assert.Equal(new[] { ("0", "11111111"), ("2", "11111111") },
                vx3008f.Elements("AmpScope").Select(x => (x.Attribute("ID").Value, x.Attribute("Amp1Zone").Value)));
        }

        [Fact]
        public void ResetControlOutputPattern_ClearsOnlyThePhasesThatUseIt()
        {
            var m = Vx3FileTests.NewDoc();
            m.InitPattern_ControlOutputPattern("1", out _);
            m.Vxd.aEmergencySequence(0);
            var ebp = m.Vxd.aEmergencyBroadcastPattern(0);
            ebp.Sequence = 0;
            // Phase 0 uses control output pattern 1, which is reset; phase 1 uses pattern 2, which
            // must stay.
            ebp.aPhases(0).ControlOutput = 1;
            ebp.aPhases(1).ControlOutput = 2;

            m.ResetControlOutputPatternTag("1");

            Assert.Equal(((short)DataClass.DataConst.NoItem, (short)2), (ebp.Phases[0].ControlOutput, ebp.Phases[1].ControlOutput));
        }

        [Fact]
        public void ResetUnit_ClearsOnlyThatUnitsFailureEntries()
        {
            var m = Vx3FileTests.NewDoc();
            var fp = m.Vxd.aFailurePattern(0);
            // Unit 1 is marked in the VX unit failures, and RM failure entries exist for units 0
            // and 1.
            fp.aVXUnitFailure()[1] = true;
            fp.aRMUnitFailure(0).RM.Add(0);
            fp.aRMUnitFailure(1).RM.Add(0);

            m.ResetUnitTag("1", "1");

            // Resetting unit 1 clears its VX flag and its RM entry, while unit 0's RM entry stays
            // valid.
            Assert.Equal((false, true, false), (fp.VXUnitFailure[1], fp.RMUnitFailure[0].IsValid, fp.RMUnitFailure[1].IsValid));
        }

        [Fact]
        public void ResetAudioOutput_ClearsOnlyThePhasesThatOutputToThatZone()
        {
            var m = Vx3FileTests.NewDoc();
            m.Vxd.aEmergencySequence(0);
            var ebp = m.Vxd.aEmergencyBroadcastPattern(0);
            ebp.Sequence = 0;
            // Phase 0 outputs to zone 1 and phase 1 to zone 2, both on unit 0.
            foreach (var (phase, zone) in new[] { ((ushort)0, (sbyte)1), ((ushort)1, (sbyte)2) })
            {
                var output = ebp.aPhases(phase).aOutput();
                output.Output = DataClass.SpeakerOutput.Zone;
                (output.aZone().UnitID, output.Zone.Zone) = (0, zone);
            }

            m.ResetVxAudioOutputTag("0", "1");

            // Resetting zone 1 of unit 0 sets only phase 0's zone to NoItem.
            Assert.Equal(((sbyte)DataClass.DataConst.NoItem, (sbyte)2), (ebp.Phases[0].Output.Zone.Zone, ebp.Phases[1].Output.Zone.Zone));
        }

        [Fact]
        public void ResetZonePattern_ClearsOnlyThePhasesThatOutputToThatPattern()
        {
            var m = Vx3FileTests.NewDoc();
            m.InitPattern_ZonePattern("1", out _);
            m.Vxd.aEmergencySequence(0);
            var ebp = m.Vxd.aEmergencyBroadcastPattern(0);
            ebp.Sequence = 0;
            // Phase 0 outputs to zone pattern 1 and phase 1 to pattern 2; only pattern 1 is reset.
            ebp.aPhases(0).aOutput().SetOutput(1);
            ebp.aPhases(1).aOutput().SetOutput(2);

            m.ResetZonePatternTag("1", true, false);

            Assert.Equal(((short)DataClass.DataConst.NoItem, (short)2), (ebp.Phases[0].Output.ZonePattern.ZonePattern, ebp.Phases[1].Output.ZonePattern.ZonePattern));
        }

        [Fact]
        public void ResetBasePattern_RemovesEverySourceWithoutZones()
        {
            var m = Vx3FileTests.NewDoc();
            foreach (var no in new[] { "1", "2", "3" }) m.InitPattern_BasePattern_InputSource_EV("0", no, out _);

            m.ResetBasePatternTag("0");

            // The three EV sources were created with no Zone set, and every InputSource of base
            // pattern 0 must be gone.
            Assert.Empty(m.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern[@ID='0']/InputSource"));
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
            // ExtendedParentID is removed, so Set must work on a unit without it.
            unit.Attribute("ExtendedParentID").Remove();
            var anc = new AncSensorManager(m) { UnitID = int.Parse(unit.Attribute("ID").Value) };

            anc.Set(0, "1");

            // The sensor number lands in the ANCSensor attribute of the audio output with ID 0.
            Assert.Equal("1", unit.Elements("AudioOutput").First(x => x.Attribute("ID").Value == "0").Attribute("ANCSensor").Value);
        }
    }
}
