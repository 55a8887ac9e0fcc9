/*
 * Saves and reloads project (.vxp) and program (.vxt) files in a temporary folder. It checks the
 * CRC32 side file written with each save and which reader accepts which kind of file. It also
 * covers how SafeLoad replaces the static instance and that a .vxd read during a background load
 * waits for it. xUnit creates a new class instance for each test, so each test gets its own
 * folder, created in the constructor and deleted in Dispose. The Lines helpers flatten a loaded
 * object into frame strings, so a saved and a reloaded object can be compared frame by frame.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DataClass;
using DataClass.vxp;
using Xunit;
using rcode = DataClass.SettingsBase.rcode;

namespace DataClass.Tests
{
    public class FileTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public FileTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Systems are sorted by key and the program frames by FrameId, then Key, so the comparison
        /// does not depend on dictionary order.
        /// </summary>
        static string[] Lines(VXP vxp) =>
            vxp.Systems.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames).Select(x => x.ToString()).ToArray();
        static string[] Lines(VXT vxt) =>
            new DataFrame[] { vxt.Vx3000SystemConfig }.Concat(vxt.DayProgramList.Values.SelectMany(x => x.Frames))
                .Concat(vxt.WeekProgramList.Values.SelectMany(x => x.Frames)).Concat(vxt.HolidayProgramList.Values.SelectMany(x => x.Frames))
                .OrderBy(x => x.FrameId).ThenBy(x => x.Key).Select(x => x.ToString()).ToArray();

        string SaveVxp() => SaveVxp(out _);
        /// <summary>
        /// The a-prefixed accessors reach entries that did not exist yet. After the reload the
        /// project holds systems 0 and 1.
        /// </summary>
        string SaveVxp(out VXP vxp)
        {
            vxp = new VXP();
            vxp.aSystemPreset().Recent = 1;
            vxp.aSystemPreset().CooperationPort = 40000;
            var s0 = vxp.aSystem(0);
            s0.LeaderIP = 0xC0A80101;
            s0.GeneralFault = Use.Use;
            s0.aRsZone(2, 1).RlPatternID = 3;
            vxp.aSystem(1).LeaderSubnet = 0xFFFFFF00;
            var path = Path.Combine(dir, "a.vxp");
            Assert.Equal(rcode.Succeeded, vxp.Save(path));
            return path;
        }

        string SaveVxt() => SaveVxt(out _);
        string SaveVxt(out VXT vxt)
        {
            vxt = new VXT();
            vxt.aSystemConfig().Checksum = 0x1234;
            var content = vxt.aDayProgramList(0).aDayProgramContent(0);
            content.Function = EventFunc.RmPageBgmStart;
            content.StartTimeHour = 8;
            content.EndTimeHour = 9;
            vxt.aWeekProgramList(0).UsedDayProgramID = 0;
            // A named holiday that uses no day program ("none") is saved all the same.
            var holiday = vxt.aHolidayProgramList(2);
            holiday.HolidayProgramName = "休日";
            holiday.StartDateDay = new DateTime(2026, 1, 1);
            holiday.EndDateDay = new DateTime(2026, 1, 3);
            var path = Path.Combine(dir, "a.vxt");
            Assert.Equal(rcode.Succeeded, vxt.Save(path));
            return path;
        }

        string WriteVxd(string path)
        {
            // A 128-byte header with a few set bytes and an ASCII tag at offset 32; VXDsc accepts
            // it and the other two readers refuse it.
            var header = new byte[128];
            header[0] = 1;
            header[2] = 7;
            Encoding.ASCII.GetBytes("VX-3000SYSTEM").CopyTo(header, 32);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, header);
            return path;
        }

        [Fact]
        public void Vxp_SaveWritesTheSumFile_AndLoadGivesTheSameProjectUnmodified()
        {
            var path = SaveVxp(out var saved);
            // The side file a.sump holds the CRC32 of the saved file as eight lowercase hex
            // digits.
            Assert.Equal(Utility.CalcSumCheckCRC32(path).ToString("x8"), File.ReadAllText(Path.Combine(dir, "a.sump")));

            var back = new VXP();
            Assert.Equal(rcode.Succeeded, back.Load(path));
            // A fresh load must not mark the project modified.
            Assert.False(back.IsModified);
            Assert.Equal(1, back.RecentID);
            Assert.Equal(40000, back.SystemPreset.CooperationPort);
            Assert.Equal(0, back.OnlyGeneralFault);
            Assert.Equal(3, back.Systems[0].RsZone[2][1].RlPatternID);
            Assert.Equal(Lines(saved), Lines(back));
            // The reloaded systems serialize to three frames in all, matching the saved ones line
            // for line.
            Assert.Equal(3, Lines(back).Length);
        }

        [Fact]
        public void Vxt_SaveWritesTheSumFile_AndLoadGivesTheSameProgramsUnmodified()
        {
            var path = SaveVxt(out var saved);
            Assert.Equal(Utility.CalcSumCheckCRC32(path).ToString("x8"), File.ReadAllText(Path.Combine(dir, "a.sumt")));

            var back = new VXT();
            Assert.Equal(rcode.Succeeded, back.Load(path));
            Assert.False(back.IsModified);
            Assert.Equal(Lines(saved), Lines(back));
            Assert.Equal(0x1234u, back.Vx3000SystemConfig.Checksum);
            Assert.Equal(EventFunc.RmPageBgmStart, back.DayProgramList[0].DayProgramContent[0].Function);
            Assert.Equal(0, back.WeekProgramList[0].UsedDayProgramID);
            Assert.Equal("休日", back.HolidayProgramList[2].HolidayProgramName);
            // The holiday that uses no day program reads back as DataConst.NoItem.
            Assert.Equal(DataConst.NoItem, back.HolidayProgramList[2].UsedDayProgramID);

            // A file from a unit may hold a week program that uses "none": it loads unmodified too.
            using (var fs = File.Open(path, FileMode.Append))
            {
                // A serialized week program for index 1 is appended to the saved file and must
                // load without marking the program modified.
                fs.Write(new DataClass.vxt.df0004_WeekProgramList(saved, 1, true).Serialize(new AdditionalInfo(path)));
            }
            Assert.Equal(rcode.Succeeded, back.Load(path));
            Assert.False(back.IsModified);
            Assert.Equal(DataConst.NoItem, back.WeekProgramList[1].UsedDayProgramID);
        }

        [Fact]
        public void EachReader_RefusesTheOtherKindsFiles()
        {
            var vxp = SaveVxp();
            var vxt = SaveVxt();
            var vxd = WriteVxd(Path.Combine(dir, "a.vxd"));

            // IsSupported is passed as a method group, giving one result per file in the order
            // vxp, vxt, vxd.
            Assert.Equal(new[] { true, false, false }, new[] { vxp, vxt, vxd }.Select(new VXP().IsSupported));
            Assert.Equal(new[] { false, true, false }, new[] { vxp, vxt, vxd }.Select(new VXT().IsSupported));
            Assert.Equal(new[] { false, false, true }, new[] { vxp, vxt, vxd }.Select(new VXDsc().IsSupported));
            Assert.Equal(rcode.Unsupported, new VXDsc().Load(vxp));
            Assert.Equal(rcode.Unsupported, new VXDsc().Load(vxt));
            Assert.Equal(rcode.Unsupported, new VXP().Load(vxt));
        }

        [Fact]
        public void SafeLoad_ReplacesIns_EvenWhenInsWasNeverRead_AndKeepsItWhenTheCallbackRefuses()
        {
            var vxp = SaveVxp();
            var vxt = SaveVxt();
            // The private static Ins_ fields are cleared through reflection, so SafeLoad runs with
            // no instance ever created.
            typeof(VXP).GetField("Ins_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(VXT).GetField("Ins_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Assert.Equal(rcode.Succeeded, VXP.SafeLoad(vxp, vxp, null));
            Assert.Equal(vxp, VXP.Ins.VxpPath);
            Assert.Equal(2, VXP.Ins.Systems.Count);
            Assert.Equal(rcode.Succeeded, VXT.SafeLoad(vxt, null));
            Assert.Equal(0, VXT.Ins.WeekProgramList[0].UsedDayProgramID);

            var ins = VXP.Ins;
            // A callback that returns false makes SafeLoad report FailedCallback and leaves the
            // same instance in place.
            Assert.Equal(rcode.FailedCallback, VXP.SafeLoad(vxp, vxp, x => false));
            Assert.Same(ins, VXP.Ins);
        }

        [Fact]
        public void SystemVxd_ReadDuringABackgroundLoad_WaitsForIt()
        {
            // The project is saved first, then the .vxd header is written at the system's VxdPath.
            var vxp = new VXP();
            var system = vxp.aSystem(0);
            Assert.Equal(rcode.Succeeded, vxp.Save(Path.Combine(dir, "a.vxp")));
            WriteVxd(system.VxdPath);

            // Reading Vxd right after VxdDelayLoad must block until the load ends, so it is not
            // null and the state is Loaded.
            system.VxdDelayLoad(null);
            Assert.NotNull(system.Vxd);
            Assert.Equal(df0002_System.VxdState.Loaded, system.IsVxd);
        }
    }
}
