using DataClass;
using MelraRel;
using Xunit;

namespace PagesB.Tests
{
    /// <summary>
    /// The system-combination page's rows on 002's VXP: one system holds the general fault role,
    /// and a system whose file failed to load loses it.
    /// </summary>
    public class CombineSystemTests
    {
        [Fact]
        public void GeneralFaultMovesToTheChosenSystemAndFailedSystemLosesIt()
        {
            VXP.Ins.Initialize();
            VXP.Ins.aSystemPreset().Recent = 1;
            var s1 = VXP.Ins.aSystem(1);
            var s2 = VXP.Ins.aSystem(2);

            var row1 = new CombineSystemViewModel.SystemData(1);
            var row2 = new CombineSystemViewModel.SystemData(2);

            row2.IsGeneralFault = true;
            Assert.Equal((ushort)2, VXP.Ins.OnlyGeneralFault);
            row1.IsGeneralFault = true;
            Assert.Equal((ushort)1, VXP.Ins.OnlyGeneralFault);
            Assert.False(row2.IsGeneralFault);
            row1.IsGeneralFault = false;                // clearing is ignored: some system keeps the role
            Assert.True(row1.IsGeneralFault);

            // System 2 is not the open one; its file failed to load: detection counts as off and
            // a general fault flag it holds is dropped.
            s1.GeneralFault = Use.Unuse;
            s2.GeneralFault = Use.Use;
            s2.IsVxd = DataClass.vxp.df0002_System.VxdState.Failed;
            VXP.Ins.IsModified = false;

            Assert.False(row2.IsDetectFailure);
            Assert.Equal(Use.Unuse, s2.GeneralFault);
            Assert.True(VXP.Ins.IsModified);
        }
    }
}
