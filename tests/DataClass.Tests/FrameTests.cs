/*
 * Checks that data frames survive their own round trips. Each writable concrete DataFrame type is
 * found by reflection, filled with non-default values, serialized to bytes and rebuilt through its
 * static Create. A few top-level frames are also rebuilt from their XML. Fill supplies the values
 * for both round trips, and the remaining facts each pin one behaviour of a helper or frame.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DataClass;
using DataClass.vxd;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataClass.Tests
{
    public class FrameTests
    {
        // Read-only frames (loaded only by VXDsc) and the unit work area, which has no frame of its own.
        static readonly Type[] NotWritten = {
            typeof(df0004_SystemPreset), typeof(df0005_Failure), typeof(df0009_VX3000Unit), typeof(df0035_ZonePattern),
            typeof(df0036_VX), typeof(df0038_ControlOutputPattern), typeof(df0039_VX), typeof(df0009_VX3000Unit_work),
        };

        /// <summary>Sets every plain public property to a value other than its default.</summary>
        internal static void Fill(object frame)
        {
            // Only public instance properties with a public setter and no index parameters are
            // filled, so other properties keep their values.
            foreach (var pi in frame.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.SetMethod?.IsPublic == true && x.GetIndexParameters().Length == 0))
            {
                var t = pi.PropertyType;
                // The value is chosen by type: "名前" for a string, true for a bool, an enum's first
                // member whose numeric value is not 0, and 1 converted for any other primitive,
                // for example (ushort)1.
                object v = t == typeof(string) ? "名前"
                    : t == typeof(bool) ? true
                    : t.IsEnum ? Enum.GetValues(t).Cast<object>().First(x => Convert.ToInt64(x) != 0)
                    : t.IsPrimitive ? Convert.ChangeType(1, t)
                    : null;
                // Null means no value was chosen for that type, so the property keeps what the
                // constructor gave it.
                if (v != null) pi.SetValue(frame, v);
            }
        }

        static SettingsBase OwnerFor(Type t) =>
            t.Namespace == "DataClass.vxp" ? new VXP() : t.Namespace == "DataClass.vxt" ? new VXT() : (SettingsBase)new VXD();

        [Fact]
        public void EveryWritableFrame_SerializeThenCreate_GivesTheSameFrame()
        {
            var types = typeof(DataFrame).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(DataFrame)) && !t.IsAbstract && !NotWritten.Contains(t)).ToArray();
            // A lower bound on the count stops the test from passing when the filter finds few or
            // no types.
            Assert.True(types.Length >= 36);
            foreach (var t in types)
            {
                var owner = OwnerFor(t);
                // Single requires exactly one public constructor whose first parameter is a
                // SettingsBase; none or several fails the test.
                var ctor = t.GetConstructors().Single(c => c.GetParameters().First().ParameterType == typeof(SettingsBase));
                // Arguments are built by position: the owner for a SettingsBase, true for a bool,
                // otherwise the position as a ushort, so (SettingsBase, ushort, ushort, bool) gets
                // (owner, 1, 2, true).
                var args = ctor.GetParameters().Select((p, i) => p.ParameterType == typeof(SettingsBase) ? owner
                    : p.ParameterType == typeof(bool) ? (object)true : (object)(ushort)i).ToArray();
                var frame = (DataFrame)ctor.Invoke(args);
                Fill(frame);
                // For this frame, Fill's value in UsedDayProgramID is replaced by NoItem before
                // serializing.
                if (frame is DataClass.vxt.df0004_WeekProgramList week) week.UsedDayProgramID = DataConst.NoItem;

                var bytes = frame.Serialize(new AdditionalInfo("x"));
                Assert.Equal(Tag.Length + frame.PayloadSize, bytes.Length);
                // Create is looked up with this exact parameter list, and GetMethod gives null
                // when a type lacks that overload.
                var create = t.GetMethod("Create", new[] { typeof(SettingsBase), typeof(Tag), typeof(AdditionalInfo) });
                var back = (DataFrame)create.Invoke(null, new object[] { owner, new Tag(bytes, 0), new AdditionalInfo("x") });

                Assert.True(back != null, t.Name);
                // Both the text form and a second serialization must match, so a field that Create
                // reads back wrongly is caught.
                Assert.Equal(frame.ToString(), back.ToString());
                Assert.Equal(bytes, back.Serialize(new AdditionalInfo("x")));
            }
        }

        [Fact]
        public void TopLevelFrames_ToXmlThenCreate_GiveTheSameXml()
        {
            var vxd = new VXD();
            var area = vxd.aNetworkArea(2);
            Fill(area);
            var seq = vxd.aEmergencySequence(3);
            Fill(seq);
            Fill(seq.aPhases(1));
            var emg = vxd.aEmergencyBroadcastPattern(4);
            Fill(emg);
            // Setting 3 replaces the filled value, so the pattern names the sequence created above
            // with that ID.
            emg.Sequence = 3;
            var phase = emg.aPhases(0);
            Fill(phase);
            var fail = vxd.aFailurePattern(5);
            Fill(fail);
            Fill(fail.aSystemFailure());
            Fill(fail.aRMUnitFailure(1));
            Fill(fail.aExtFauilure());

            // The NetworkAreaConfig wrapper gives the area XML the parent that Create checks for,
            // and Single requires ToXml to yield one element.
            var areaXml = new XElement("NetworkAreaConfig", area.ToXml(true)).Elements().Single();
            var pattern = new XElement("Pattern", seq.ToXml(true), emg.ToXml(true), fail.ToXml(true));
            Assert.Contains("名前", areaXml.ToString());

            var copy = new VXD();
            Assert.True(XNode.DeepEquals(areaXml, df0097_NetworkArea.Create(copy, areaXml).ToXml(true).Single()));
            var e = pattern.Elements().ToArray();
            Assert.True(XNode.DeepEquals(e[0], df0045_EmergencySequence.Create(copy, e[0]).ToXml(true).Single()));
            Assert.True(XNode.DeepEquals(e[1], df0047_EmergencyBroadcastPattern.Create(copy, e[1]).ToXml(true).Single()));
            Assert.True(XNode.DeepEquals(e[2], df004D_FailurePattern.Create(copy, e[2]).ToXml(true).Single()));
            // The compared elements must carry nested content, so DeepEquals cannot pass on
            // near-empty XML.
            Assert.True(e[0].Elements("Phase").Any() && e[1].Elements("Phase").Any() && e[2].Descendants().Count() >= 3);

            // Under the wrong parent the frame is refused.
            Assert.Null(df0045_EmergencySequence.Create(copy, new XElement("Other", seq.ToXml(true)).Elements().Single()));
        }

        [Fact]
        public void SystemPreset_OlderFrameWithoutTheUnicastPort_ReadsItsDefault()
        {
            var payload = new byte[80];
            // Bytes 64 and 65 hold 5000 little-endian (0x13 × 256 + 0x88 = 5000). The 80-byte
            // payload ends before the unicast port, so that port takes its default.
            payload[64] = 0x88; payload[65] = 0x13;
            var sp = df0004_SystemPreset.Create(new VXDsc(), new Tag(0x0004, new ushort[4], payload), new AdditionalInfo("x"));
            Assert.Equal((5000, df0004_SystemPreset.DefUnicastAudiotStreamPort), (sp.AudioStreamPort, sp.UnicastAudioStreamPort));
        }

        [Fact]
        public void SoundOutput_SetOutput_SelectsTheDestinationItSets()
        {
            var output = new df0049_SoundOutput(new VXD(), 1, 0, true);
            // One argument selects ZonePattern; two select Zone even when Output was ZonePattern
            // before.
            output.SetOutput(5);
            Assert.Equal((SpeakerOutput.ZonePattern, true), (output.Output, output.IsValid));
            var zone = new df0049_SoundOutput(new VXD(), 1, 0, true) { Output = SpeakerOutput.ZonePattern };
            zone.SetOutput(2, 3);
            Assert.Equal((SpeakerOutput.Zone, true), (zone.Output, zone.IsValid));
        }

        [Fact]
        public void NotifyMap_Remove_TakesANullValuedKey_AndRefusesAMissingOne()
        {
            var map = new NotifyMap<int, string>();
            map.Add(1, null);
            int removed = 0;
            // Only Remove notifications for key 1 are counted, so the count shows exactly one was
            // raised.
            map.CollectionChanged += (s, a, k, v) => { if (a == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && k == 1) removed++; };
            Assert.True(map.Remove(1));
            Assert.False(map.ContainsKey(1));
            Assert.Equal(1, removed);
            Assert.False(map.Remove(2));
        }

        [Fact]
        public void RangeOfDouble_CountsItsSteps()
        {
            // From 0 to 3 in steps of 1 includes both ends, 0, 1, 2, 3, so Count is 4.
            var range = new Range<double>(0, 3, 1, 0);
            Assert.Equal(4, range.Count);
            Assert.Equal(new[] { 0.0, 1, 2, 3 }, range.List);
        }

        [Fact]
        public void PathGetParent_OfADirectoryWithATrailingSeparator_IsItsParent()
        {
            Assert.Equal("/a", Utility.PathGetParent("/a/b/", true));
        }

        [Fact]
        public void GetMaxZone_Vx3004_ABUseHasEightZones_NormalUseFour()
        {
            Assert.Equal(8, DataConst.GetMaxZone(VXModel.VX3004F, true));
            Assert.Equal(4, DataConst.GetMaxZone(VXModel.VX3004F, false));
        }

        [Fact]
        public void Crc32_OfTheCheckString()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(path, "123456789");
            // 0xCBF43926 is the standard CRC-32 check value for the ASCII text 123456789.
            Assert.Equal(0xCBF43926u, Utility.CalcSumCheckCRC32(path));
            File.Delete(path);
        }
    }
}
