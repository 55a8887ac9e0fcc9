// Test-only stand-ins for what the linked 012 mismatch checks (see the csproj) name besides
// themselves: the WPF types (which do not load on Linux) and the 012 classes that derive from them
// or hold WPF pages. Only the members the linked files use; the jump handlers (CorrectError,
// jumpPage) are compiled, never run.
namespace System.Windows
{
    public class Application { public static Application Current { get; } public System.Windows.Threading.Dispatcher Dispatcher { get; } }
}
namespace System.Windows.Threading
{
    public class Dispatcher { public object BeginInvoke(Delegate method, params object[] args) => null; }
}
namespace System.Windows.Controls
{
    public class TabControl { public int SelectedIndex { get; set; } }
}
namespace System.Windows.Media
{
    public struct Color { public static Color FromRgb(byte r, byte g, byte b) => new Color(); }
    public class SolidColorBrush { public SolidColorBrush() { } public SolidColorBrush(Color c) { } }
    public static class Brushes
    {
        public static readonly SolidColorBrush LightGray = new(), Red = new(), Yellow = new(), White = new(), Black = new(), Cyan = new(), Lime = new();
    }
}
namespace MelraRel
{
    using System.Xml.Linq;
    using System.Xml.XPath;

    /// <summary>The setting document: XDocMan's members the checks read, with XDocMan's bodies (XDocMan.4/.5/.6/.7).</summary>
    public class XDocMan
    {
        public static XDocMan Instance { get; } = new XDocMan();
        public XDocument Xdoc { get; set; }
        public DataClass.VXD Vxd { get; } = new DataClass.VXD();
        public string XSystemPreset(string attr) => Xdoc?.Element("VX3000System")?.Element("SystemPreset")?.Attribute(attr)?.Value;
        public bool IsExist(string path) => Xdoc?.XPathSelectElement(path) != null;
        public static int StringToInt(string s, int defvalue = int.MaxValue) => int.TryParse(s, out int i) ? i : defvalue;
        public static int AttrToInt(XElement e, string attr, int defvalue = int.MaxValue) => StringToInt(e?.Attribute(attr)?.Value, defvalue);
    }
    public class PcDataSetting { public static PcDataSetting Instance { get; } = new PcDataSetting(); public DataClass.SettingMode SettingMode { get; set; } }
    public class ApplicationContext { public static ApplicationContext Instance { get; } = new ApplicationContext(); public MainWindow MainWindow { get; set; } }
    public class MainWindow
    {
        public void ChangeMainWindow(WindowCommandParam param) { }
        public TimerPage timerSetting;
        public MailPage svMailSetting;
        public class TimerPage { public System.Windows.Controls.TabControl tabControl_; public HolidayPage holidayProgram_; }
        public class HolidayPage { public void SetSelectedID(string id) { } }
        public class MailPage { public void SetMailingListID(int id) { } }
    }
}
