// Test-only stand-ins for what the linked 012 unit status files (see the csproj) name besides themselves:
// the WPF types (which do not load on Linux), XDocMan's base, and the 012 classes whose own files reach
// WPF pages or the settings document. Only the members the linked files use; where a body is not on the
// path the tests run it is left empty.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Linq;
using MelraRel.Remote.Data;
using static MelraRel.Remote.Data.CmdBuilder;

namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
    public class DependencyObject { }
}
namespace System.Windows.Threading
{
    public class DispatcherObject { }
}
namespace System.Windows.Controls
{
    public class Button : DependencyObject { public Visibility Visibility { get; set; } }
    public class DataGrid : DependencyObject { public Visibility Visibility { get; set; } }
}
namespace System.Windows.Media
{
    /// <summary>
    /// FromRgb ignores its arguments and always returns the default Color.
    /// </summary>
    public struct Color { public static Color FromRgb(byte r, byte g, byte b) => new Color(); }
    /// <summary>
    /// Both constructors keep nothing, so every brush is alike whatever colour it was made from.
    /// </summary>
    public class SolidColorBrush { public SolidColorBrush() { } public SolidColorBrush(Color c) { } }
    public static class Brushes
    {
        /// <summary>
        /// Each brush is a separate empty instance. Code that compares brushes by reference can
        /// still tell them apart.
        /// </summary>
        public static readonly SolidColorBrush LightGray = new(), Red = new(), Yellow = new(), White = new(), Black = new(), Cyan = new(), Lime = new();
    }
    public static class VisualTreeHelper
    {
        /// <summary>
        /// Returning 0 makes any walk over child elements end at once, so GetChild is never reached
        /// through such a loop.
        /// </summary>
        public static int GetChildrenCount(DependencyObject reference) => 0;
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) => null;
    }
}
namespace MelraRel
{
    /// <summary>XDocMan's members the linked files use besides its enums (XDocMan.Enums.cs, linked).</summary>
    public partial class XDocMan
    {
        /// <summary>
        /// Nothing here raises this event, so handlers attached to it never run.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// There is no setter or initializer, so Xdoc is always null.
        /// </summary>
        public XDocument Xdoc { get; }
        /// <summary>
        /// Parses with int.TryParse and falls back to defvalue. For example, "12" gives 12, while
        /// "x" gives int.MaxValue unless another default is passed.
        /// </summary>
        public static int StringToInt(string s, int defvalue = int.MaxValue) => int.TryParse(s, out int i) ? i : defvalue;
        /// <summary>
        /// Ignores the element and format and returns def, so a call without def yields null.
        /// </summary>
        public static string GetUnitName(XElement unit, string def = null, bool format = true) => def;
        public string GetVxUnitName(object unitId, string def = null, bool format = true) => def;
        /// <summary>
        /// Always returns null, whatever the ids.
        /// </summary>
        public XElement XIsolateUnit(string vxid, string id) => null;
    }
    /// <summary>
    /// Single shared instance with detail logging always on, so code gated on DetailLogOutput takes
    /// its logging branch.
    /// </summary>
    public class PcDataSetting { public static PcDataSetting Instance { get; } = new PcDataSetting(); public bool DetailLogOutput { get; } = true; }
    public class SettingSv { }
    /// <summary>
    /// Returns null rather than an empty collection.
    /// </summary>
    public class SettingUnitBuilder { public static ObservableCollection<SettingUnit> buildDataList() => null; }
}
namespace MelraRel.UtlPage
{
    /// <summary>
    /// The instance is created once, when the type is first used, and is shared by every caller.
    /// </summary>
    public class XDocManMant : XDocMan { public static new XDocManMant Instance { get; } = new XDocManMant(); }
}
namespace MelraRel.UtilPage.BroadcastSetting
{
    public abstract class BroadcastDataSource
    {
        public abstract class BroadcastData { public enum InputSourceType { } }
        /// <summary>
        /// Never assigned, so SourceList is always null.
        /// </summary>
        public ObservableCollection<BroadcastData> SourceList { get; }
    }
    public class BroadcastDataSourceAll : BroadcastDataSource { }
    public class BroadcastDataSourceRm : BroadcastDataSource { public class BroadcastDataRm : BroadcastData { public enum Mode { } } }
}
namespace MelraRel.Remote.Unit
{
    /// <summary>As 012's RemoteUnit.SystemData (RemoteUnit.cs): the replies getSystemData/getFailureData collect per unit id.</summary>
    public class RemoteUnit
    {
        /// <summary>
        /// Keyed by unit id. Both dictionaries stay null until a caller assigns them, and a unit
        /// with no entry has no data.
        /// </summary>
        public class SystemData
        {
            public Dictionary<int, ConfigData> Config { get; set; }
            public Dictionary<int, FailureData> Failure { get; set; }
            public class ConfigData
            {
                public GetUnitConfig.ReceiveCmd UnitConfig { get; set; }
                public GetAmpConfig.ReceiveCmd AmpConfig { get; set; }
                public GetRmConfig.ReceiveCmd RmConfig { get; set; }
                /// <summary>
                /// PmConfig and CtConfig use the base ReceiveCmd type and are never assigned in
                /// FaultDataTests, so they stay null there.
                /// </summary>
                public VxCommandBaseClass.ReceiveCmd PmConfig { get; set; }
                public VxCommandBaseClass.ReceiveCmd CtConfig { get; set; }
            }
            public class FailureData
            {
                public GetStateMainFailure.ReceiveCmd MainFailure { get; set; }
                public GetStateDataFailure.ReceiveCmd DataFailure { get; set; }
                public GetStateTermFailure.ReceiveCmd TermFailure { get; set; }
                public GetStateAmpFailure.ReceiveCmd AmpFailure { get; set; }
                public GetStateZoneFailure.ReceiveCmd ZoneFailure { get; set; }
                public GetStateDsFailure.ReceiveCmd DsFailure { get; set; }
                public GetStateRmFailure.ReceiveCmd RmFailure { get; set; }
                /// <summary>
                /// ImFailure and PmFailure likewise stay null in FaultDataTests, since Update fills
                /// only the other eight replies.
                /// </summary>
                public VxCommandBaseClass.ReceiveCmd ImFailure { get; set; }
                public VxCommandBaseClass.ReceiveCmd PmFailure { get; set; }
                public GetStateLineFailure.ReceiveCmd LineFailure { get; set; }
            }
        }
    }
}
