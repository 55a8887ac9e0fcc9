using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DataClass;
using MelraRel;
using MelraRel.SettingPage.InvalidSetting;
using MelraRel.Utility;
using Xunit;
using Res = ResourceServiceLib.Properties.Resources;

namespace Mismatch.Tests
{
    /// <summary>
    /// Mismatch checks on the system combination (VXP), the timer (VXT) and the setting document's
    /// XML, one check per group, run as the Warning page and the upload run them (Check(any, type)).
    /// </summary>
    public class CheckTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public CheckTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        static object[] Column(InvalidSetting check, int index) => check.Content.Select(x => x.Content[index]).ToArray();

        static XDocMan Doc(params XElement[] systemPreset) =>
            new XDocMan { Xdoc = new XDocument(new XElement("VX3000System", new XElement("SystemPreset", systemPreset))) };

        static void WriteVxd(string path)
        {
            var header = new byte[128];
            header[0] = 1;
            header[2] = 7;
            Encoding.ASCII.GetBytes("VX-3000SYSTEM").CopyTo(header, 32);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, header);
        }

        [Fact]
        public void NetworkPorts_report_each_pair_of_clashing_ports()
        {
            var doc = Doc();
            var vxp = new VXP();
            vxp.aSystemPreset().Recent = 0;
            vxp.aSystem(0);
            var check = new Invalid_Network_UnitControlPortError(doc, vxp);
            Assert.False(check.Check(false, InvalidType.ALL));

            // The PC remote-control setting is the first of PcRemoteProtocolNum ports: the last one
            // counts, the next one does not.
            var sp = doc.Xdoc.Root.Element("SystemPreset");
            sp.SetAttributeValue("PcRemoteControlPort", 6000);
            sp.SetAttributeValue("ModbusPort", 6000 + AppConst.PcRemoteProtocolNum);
            Assert.False(check.Check(false, InvalidType.ALL));
            sp.SetAttributeValue("ModbusPort", 6000 + AppConst.PcRemoteProtocolNum - 1);
            Assert.True(check.Check(false, InvalidType.ALL));
            Assert.Equal(new object[] { Res.UiNet_Port_PcRemoteControl, Res.UiNet_Port_Modbus }, Column(check, 1));

            // The combination's cooperation port is compared too.
            sp.SetAttributeValue("ModbusPort", null);
            vxp.aSystemPreset().CooperationPort = AppConst.PcToolPortDefault;
            Assert.True(check.Check(false, InvalidType.ALL));
            Assert.Equal(new object[] { Res.UiCombine_CooperationPort, Res.UiNet_Port_PcControl }, Column(check, 1));
        }

        [Fact]
        public void SystemCombine_reports_other_systems_whose_setting_file_is_missing()
        {
            var vxp = new VXP { VxpPath = Path.Combine(dir, "a.vxp") };
            vxp.aSystemPreset().Recent = 0;
            vxp.aSystem(0);
            vxp.aSystem(1);
            vxp.aSystem(2);
            var check = new Invalid_SystemCombine_VxdNotExists(vxp);

            // The open system (0) has no file of its own on disk and is not reported.
            WriteVxd(vxp.Systems[1].VxdPath);
            WriteVxd(vxp.Systems[2].VxdPath);
            Assert.False(check.Check(false, InvalidType.ALL));

            File.Delete(vxp.Systems[2].VxdPath);
            File.WriteAllText(vxp.Systems[1].VxdPath, "not a setting file");
            Assert.True(check.Check(false, InvalidType.ALL));
            Assert.Equal(new object[] { (ushort)1, (ushort)2 }, Column(check, 1));
        }

        [Fact]
        public void Timer_reports_holiday_programs_whose_periods_overlap()
        {
            var vxt = new VXT();
            void Holiday(ushort id, int from, int to)
            {
                var h = vxt.aHolidayProgramList(id);
                h.UsedDayProgramID = 0;
                h.StartDateDay = new DateTime(2026, 1, from);
                h.EndDateDay = new DateTime(2026, 1, to);
            }
            Holiday(0, 1, 3);
            Holiday(1, 4, 5);
            Holiday(2, 10, 12);
            var check = new Invalid_Timer_DuplicateHolidayProgram(vxt);
            Assert.False(check.Check(false, InvalidType.ALL));

            // Sharing one day is an overlap; the list shows IDs from 1.
            Holiday(2, 5, 12);
            Assert.True(check.Check(false, InvalidType.ALL));
            Assert.Equal(new object[] { 2, 3 }, Column(check, 1));
        }

        [Fact]
        public void NoOutputZonePattern_checks_take_area_1_and_area_10_as_different_areas()
        {
            // Analog input 0 of unit 0 (area 10) goes to zone pattern 0, whose only zone is on
            // unit 1 (area 1): from an emergency event of a control input, a CT or a remote key,
            // and from a page pattern.
            var src = SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, "0", "0").ToString();
            XElement Emergency() => new XElement("Content", new XAttribute("Function", AppConst.EvFuncEmgWarningSignal),
                new XAttribute("Data1", src), new XAttribute("Data2", AppConst.EventPatternKind_Pattern), new XAttribute("Data3", 0));
            var unit1 = new XElement("VX-3000Unit", new XAttribute("ID", 1), new XAttribute("NetworkAreaID", 1));
            var doc = Doc(
                new XElement("UnitConfig", new XElement("VX-3000Unit", new XAttribute("ID", 0), new XAttribute("NetworkAreaID", 10)), unit1),
                new XElement("Pattern",
                    new XElement("ZonePattern", new XAttribute("ID", 0), new XElement("VX", new XAttribute("ID", 1), new XAttribute("Zone", "1"))),
                    new XElement("GeneralBroadcastPattern", new XAttribute("ID", 0),
                        new XElement("InputSource", new XAttribute("Kind", AppConst.InputSourceKind_AnalogIn),
                            new XElement("Analog", new XAttribute("UnitID", 0), new XAttribute("Channel", 0))),
                        new XElement("OutputTarget", new XAttribute("Kind", AppConst.OutputTargetKind_ZonePattern), new XElement("ZonePattern", new XAttribute("No", 0))))),
                new XElement("Event", new XElement("VXEvent", new XAttribute("ID", 0), new XAttribute("Kind", (sbyte)UnitType.VX),
                    new XElement("ControlInputEvent", Emergency()),
                    new XElement("CTEvent", new XElement("KeyEvent", Emergency())),
                    new XElement("RMEvent", new XElement("KeyEvent", Emergency())))));
            doc.Xdoc.Root.Element("SystemPreset").SetAttributeValue("NetworkAreaUsed", AppConst.Use);
            var vxp = new VXP();
            InvalidSetting[] checks =
            {
                new Invalid_EventCIn_NoOutputZonePattern(doc, vxp),
                new Invalid_EventCt_NoOutputZonePattern(doc, vxp),
                new Invalid_EventRm_NoOutputZonePattern(doc, vxp),
                new Invalid_PagePattern_NoOutputZonePattern(doc, vxp),
            };
            Assert.All(checks, c => Assert.True(c.Check(false, InvalidType.ALL)));

            unit1.SetAttributeValue("NetworkAreaID", 10);
            Assert.All(checks, c => Assert.False(c.Check(false, InvalidType.ALL)));
        }

        [Fact]
        public void RmAndCtInvalidOutputZone_report_the_other_keys_when_a_key_lacks_its_target_attribute()
        {
            // Unit 0 (area 1) has a remote and a CT whose key 1 selects unit 1 (area 2): a violation.
            // Key 0 is a talk key and key 2 an emergency warning to a zone, both without their Data3
            // target.
            XElement Keys(string name) => new XElement(name, new XAttribute("ID", 0),
                Key(0, AppConst.EvFuncRmTalk, new XAttribute("Data1", 0)),
                Key(1, AppConst.EvFuncRmPreliminarySelUnit, new XAttribute("Data1", 1)),
                Key(2, AppConst.EvFuncEmgWarningSignal, new XAttribute("Data1", SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, "0", "0")),
                    new XAttribute("Data2", AppConst.EventPatternKind_Zone)));
            XElement Key(int id, string function, params XAttribute[] data) =>
                new XElement("KeyEvent", new XAttribute("ID", id), new XElement("Content", new XAttribute("Function", function), data));
            var doc = Doc(
                new XElement("UnitConfig",
                    new XElement("VX-3000Unit", new XAttribute("ID", 0), new XAttribute("NetworkAreaID", 1)),
                    new XElement("VX-3000Unit", new XAttribute("ID", 1), new XAttribute("NetworkAreaID", 2))),
                new XElement("Event", new XElement("VXEvent", new XAttribute("ID", 0), new XAttribute("Kind", (sbyte)UnitType.VX),
                    Keys("RMEvent"), Keys("CTEvent"))));

            // The talk key with no target is not checked (the CT check has no talk rule); the
            // emergency key reads as a default one (no output unit) and is reported with the
            // selecting key.
            foreach (var check in new InvalidSetting[] { new Invalid_EventRm_InvalidOutputZone(doc), new Invalid_EventCt_InvalidOutputZone(doc) })
            {
                Assert.True(check.Check(false, InvalidType.ALL));
                Assert.Equal(2, check.Content.Count());
            }
        }

        [Fact]
        public void MailingList_reports_lists_with_a_recipient_without_address()
        {
            // Recipient is read from the right: "01" is recipient 0, "11" recipients 0 and 1.
            var doc = Doc(new XElement("MailNotice",
                new XElement("MailAddress",
                    new XElement("Recipient", new XAttribute("ID", 0), new XElement("RecipientAddress", new XAttribute("Address", "a"))),
                    new XElement("Recipient", new XAttribute("ID", 1), new XElement("RecipientAddress", new XAttribute("Address", "b")))),
                new XElement("MailingList", new XAttribute("ID", 0), new XAttribute("Recipient", "01")),
                new XElement("MailingList", new XAttribute("ID", 1), new XAttribute("Recipient", "11")),
                new XElement("MailingList", new XAttribute("ID", 2), new XAttribute("Recipient", "00"))));
            var check = new Invalid_MailingList_Include_InvalidRecipient(doc);
            Assert.False(check.Check(false, InvalidType.ALL));

            // An address saved empty is stored encrypted: it counts as none.
            doc.Xdoc.Root.Descendants("RecipientAddress").Last().SetAttributeValue("Address", Cryptgraphy.Empty);
            Assert.True(check.Check(false, InvalidType.ALL));
            Assert.Equal(new object[] { 2 }, Column(check, 1));
        }
    }
}
