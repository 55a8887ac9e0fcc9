using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using DataClass;
using MelraRel.SettingPage.InvalidSetting;
using Xunit;

namespace Mismatch.Tests
{
    /// <summary>
    /// Mismatch checks that read only the system combination (VXP) or the timer (VXT).
    /// Every check's constructor passes through InvalidSetting(XDocMan, VXP, VXT), and XDocMan is a
    /// WPF DispatcherObject whose assembly this host lacks: the check is made without running its
    /// constructor and given its VXP/VXT where the constructor would put them.
    /// </summary>
    public class CheckTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public CheckTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        static InvalidSetting Make(string name, VXP vxp = null, VXT vxt = null)
        {
            var type = typeof(InvalidSetting).Assembly.GetType("MelraRel.SettingPage.InvalidSetting." + name, true);
            var check = (InvalidSetting)RuntimeHelpers.GetUninitializedObject(type);
            typeof(InvalidSetting).GetField("Vxp_", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(check, vxp);
            typeof(InvalidSetting).GetField("Vxt_", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(check, vxt);
            return check;
        }

        static object[] Column(InvalidSetting check, int index) => check.Content.Select(x => x.Content[index]).ToArray();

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
        public void SystemCombine_reports_other_systems_whose_setting_file_is_missing()
        {
            var vxp = new VXP { VxpPath = Path.Combine(dir, "a.vxp") };
            vxp.aSystemPreset().Recent = 0;
            vxp.aSystem(0);
            vxp.aSystem(1);
            vxp.aSystem(2);
            var check = Make("Invalid_SystemCombine_VxdNotExists", vxp);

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
            var check = Make("Invalid_Timer_DuplicateHolidayProgram", vxt: vxt);
            Assert.False(check.Check(false, InvalidType.ALL));

            // Sharing one day is an overlap; the list shows IDs from 1.
            Holiday(2, 5, 12);
            Assert.True(check.Check(false, InvalidType.ALL));
            Assert.Equal(new object[] { 2, 3 }, Column(check, 1));
        }
    }
}
