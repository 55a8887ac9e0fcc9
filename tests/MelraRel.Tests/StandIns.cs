// What PcDataSetting needs, for running it on Linux. Test-only.
// The AppConst members it uses: 012's AppConst also holds WPF brushes (which do not load here) and
// needs XDocMan. Values as in 012's AppConst.
namespace MelraRel
{
    public static class AppConst
    {
        public static readonly int SoftwareVersion_Major = DataClass.SettingsBase.PcToolVersion.Major;
        public static readonly int SoftwareVersion_Minor = DataClass.SettingsBase.PcToolVersion.Minor;
        public static readonly int SoftwareVersion_Revision = DataClass.SettingsBase.PcToolVersion.Revision;

        public static int ToVersionValue(int major, int minor, int revision)
        {
            return ((major & 0xFF) << 16) | ((minor & 0xFF) << 8) | (revision & 0xFF);
        }
    }
}

// The WPF type of PcDataSetting.SimpleView/NormalView (WPF does not load here).
namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
}
