using DataClass;
using MelraRel;
using ResourceServiceLib.Properties;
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
        public void GeneralFaultMovesToTheChosenSystemAndIsNeverCleared()
        {
            VXP.Ins.Initialize();
            VXP.Ins.aSystemPreset().Recent = 1;
            VXP.Ins.aSystem(1);
            VXP.Ins.aSystem(2);
            var row1 = new CombineSystemViewModel.SystemData(1);
            var row2 = new CombineSystemViewModel.SystemData(2);

            row2.IsGeneralFault = true;
            Assert.Equal((ushort)2, VXP.Ins.OnlyGeneralFault);
            row1.IsGeneralFault = true;
            Assert.Equal((ushort)1, VXP.Ins.OnlyGeneralFault);
            Assert.False(row2.IsGeneralFault);
            row1.IsGeneralFault = false;                // clearing is ignored: some system keeps the role
            Assert.True(row1.IsGeneralFault);
        }

        [Fact]
        public void SystemWhoseFileFailedToLoadLosesGeneralFault()
        {
            VXP.Ins.Initialize();
            VXP.Ins.aSystemPreset().Recent = 1;
            VXP.Ins.aSystem(1);
            var s2 = VXP.Ins.aSystem(2);
            s2.GeneralFault = Use.Use;
            s2.IsVxd = DataClass.vxp.df0002_System.VxdState.Failed;
            VXP.Ins.IsModified = false;
            var row2 = new CombineSystemViewModel.SystemData(2);

            // System 2 is not the open one: detection counts as off and its general fault flag is dropped.
            Assert.False(row2.IsDetectFailure);
            Assert.Equal(Use.Unuse, s2.GeneralFault);
            Assert.True(VXP.Ins.IsModified);
            Assert.Equal(Resources.UiCombine_VXDGettingError, row2.Name);
            Assert.True(row2.IsLoadFailed);
        }
    }
}
