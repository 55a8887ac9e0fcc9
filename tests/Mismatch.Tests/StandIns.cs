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
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;

    /// <summary>The setting document: XDocMan's members the checks read, with XDocMan's bodies (XDocMan.UnitElements/.PatternEventElements/.InstanceProperties/.LoadSave).</summary>
    public class XDocMan
    {
        public static XDocMan Instance { get; } = new XDocMan();
        public XDocument Xdoc { get; set; }
        public DataClass.VXD Vxd { get; } = new DataClass.VXD();
        public string XSystemPreset(string attr) => Xdoc?.Element("VX3000System")?.Element("SystemPreset")?.Attribute(attr)?.Value;
        public bool IsExist(string path) => Xdoc?.XPathSelectElement(path) != null;
        public static int StringToInt(string s, int defvalue = int.MaxValue) => int.TryParse(s, out int i) ? i : defvalue;
        public static int AttrToInt(XElement e, string attr, int defvalue = int.MaxValue) => StringToInt(e?.Attribute(attr)?.Value, defvalue);
        public bool IsNetworkAreaEnable => XSystemPreset("NetworkAreaUsed") == AppConst.Use;
        XElement XSystemPreset() => Xdoc?.Element("VX3000System")?.Element("SystemPreset");
        public IEnumerable<XElement> XVX3000Unit() => XSystemPreset()?.Element("UnitConfig")?.Elements("VX-3000Unit") ?? Enumerable.Empty<XElement>();
        public IEnumerable<XElement> XZonePatternVX(string pattern) => XSystemPreset()?.Element("Pattern")?.Elements("ZonePattern").FirstOrDefault(x => x.Attribute("ID")?.Value == pattern)?.Elements("VX") ?? Enumerable.Empty<XElement>();
        public IEnumerable<XElement> XGeneralBroadcastPattern() => XSystemPreset()?.Element("Pattern")?.Elements("GeneralBroadcastPattern") ?? Enumerable.Empty<XElement>();
        public IEnumerable<XElement> XVXEvent(DataClass.UnitType kind = DataClass.UnitType.VX) => XSystemPreset()?.Element("Event")?.Elements("VXEvent").Where(x => x.Attribute("Kind")?.Value == ((sbyte)kind).ToString()) ?? Enumerable.Empty<XElement>();
        public string GetVxUnitName(object unitId, string def = null, bool format = true) => null;
        public string GetRmUnitName(object unitId, object rmId) => null;
        public string GetRmKeyName(object unitId, object rmId, object keyId) => null;
    }
    public class EventVxControlInput
    {
        public void SetSelectedID(object type, object unitId, object subId) { }
        public class CInDataSource { public class EventUnitInfo { public enum SubType : byte { VX = 0, PM, RM } } }
    }
    public class PcDataSetting { public static PcDataSetting Instance { get; } = new PcDataSetting(); public DataClass.SettingMode SettingMode { get; set; } }
    public class ApplicationContext { public static ApplicationContext Instance { get; } = new ApplicationContext(); public MainWindow MainWindow { get; set; } }
    public class MainWindow
    {
        public void ChangeMainWindow(WindowCommandParam param) { }
        public TimerPage timerSetting;
        public MailPage svMailSetting;
        public EventPage eventSetting;
        public PatternPage patternSetting;
        public class TimerPage { public System.Windows.Controls.TabControl tabControl_; public HolidayPage holidayProgram_; }
        public class EventPage { public System.Windows.Controls.TabControl tabControl_; public InputPage ctInput_, rmInput_; public EventVxControlInput controlInput_; }
        public class InputPage { public void SetSelectedID(string unit, string id) { } }
        public class PatternPage { public System.Windows.Controls.TabControl tabControl_; public PagePatternPanel pagePattern_; }
        public class PagePatternPanel { public void SetPatternNo(string no) { } }
        public class HolidayPage { public void SetSelectedID(string id) { } }
        public class MailPage { public void SetMailingListID(int id) { } }
    }
}
namespace MelraRel.CommonCtrl.Pattern
{
    // The usable zone patterns, which the pattern checks read only with network areas off (not run here).
    public static class PatternUtility
    {
        public static System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> ValidZonePattern(XDocMan xdoc = null, DataClass.VXP vxp = null) => new System.Xml.Linq.XElement[0];
    }
}
