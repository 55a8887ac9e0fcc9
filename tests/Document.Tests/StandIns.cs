// Test-only stand-ins for what the linked 012 settings document files (see the csproj) name besides
// themselves: the WPF/WinForms types (which do not load on Linux), the 012 classes whose own files
// reach WPF pages, and the XDocMan members of XDocMan.InstanceProperties/.Normalization, which pull in the whole normalisation
// and validity check. Only the members the linked files use; bodies that are not on the path the
// tests run are left empty. SetDoc, ForWork, BinSave and BinLoad keep the steps of XDocMan.InstanceProperties/.Normalization that move the
// document and frames (XmlToBin, Binary.BinSave, Binary.BinLoad, checkVersion), without the mode
// question, normalisation and change notices.
using System.Collections.Generic;
using System.Xml.Linq;
using DataClass;

namespace System.Windows.Threading
{
    public class DispatcherObject { }
}
namespace System.Windows.Media
{
    /// <summary>
    /// FromRgb ignores its three components and returns the default Color, so every colour built
    /// this way is the same value.
    /// </summary>
    public struct Color { public static Color FromRgb(byte r, byte g, byte b) => new Color(); }
    public class SolidColorBrush { public SolidColorBrush() { } public SolidColorBrush(Color c) { } }
    public static class Brushes
    {
        /// <summary>
        /// Each named brush is a separate new instance with no colour. Two of them are never
        /// reference-equal, yet none differs from another in content.
        /// </summary>
        public static readonly SolidColorBrush LightGray = new(), Red = new(), Yellow = new(), White = new(), Black = new(), Cyan = new(), Lime = new();
    }
}
namespace System.Windows.Forms
{
    public enum DialogResult { None, OK, Cancel }
    /// <summary>
    /// ShowDialog always answers Cancel, so code that saves only after OK never reaches its save
    /// step. Dispose does nothing, so the dialog can sit in a using block.
    /// </summary>
    public class SaveFileDialog : IDisposable
    {
        public string FileName { get; set; }
        public string Filter { get; set; }
        public DialogResult ShowDialog() => DialogResult.Cancel;
        public void Dispose() { }
    }
}
namespace System.Windows
{
    public class DependencyPropertyChangedEventArgs : EventArgs { }
    public enum Visibility { Visible, Hidden, Collapsed }
    public enum MessageBoxButton { OK, YesNo, YesNoCancel }
    public enum MessageBoxImage { Asterisk, Exclamation }
    public enum MessageBoxResult { None, Yes, No, Cancel }
    public static class MessageBox
    {
        /// <summary>
        /// Show ignores its arguments and always answers None, which is neither Yes, No nor Cancel.
        /// A caller that branches on the answer therefore takes whatever path handles any other
        /// result.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon) => MessageBoxResult.None;
    }
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);
    public class RoutedEventArgs : EventArgs { }
    /// <summary>
    /// Current has no setter and no initialiser, so it is always null and its Dispatcher is never
    /// reached through it.
    /// </summary>
    public class Application { public static Application Current { get; } public Threading.Dispatcher Dispatcher { get; } }
}
namespace System.Windows.Threading
{
    /// <summary>
    /// BeginInvoke returns null without running the delegate, so work posted through this
    /// dispatcher does not happen.
    /// </summary>
    public class Dispatcher { public object BeginInvoke(Delegate d) => null; }
}
namespace System.Windows.Input
{
    public class ExecutedRoutedEventArgs : EventArgs { public object Parameter { get; } }
    public class CanExecuteRoutedEventArgs : EventArgs { public bool CanExecute { get; set; } }
    public class RoutedCommand { }
    public class MouseWheelEventArgs : EventArgs { public int Delta { get; } }
    /// <summary>
    /// Copy and Paste are each created once, and every read returns that same command.
    /// </summary>
    public static class ApplicationCommands { public static RoutedCommand Copy { get; } = new(); public static RoutedCommand Paste { get; } = new(); }
    public delegate void ExecutedRoutedEventHandler(object sender, ExecutedRoutedEventArgs e);
    public delegate void CanExecuteRoutedEventHandler(object sender, CanExecuteRoutedEventArgs e);
    public class CommandBinding
    {
        /// <summary>
        /// The constructor keeps none of its arguments, so a binding added to CommandBindings
        /// records only that it was added.
        /// </summary>
        public CommandBinding(RoutedCommand c, ExecutedRoutedEventHandler e, CanExecuteRoutedEventHandler ce = null) { }
    }
}
namespace System.Windows.Controls.Primitives
{
    public class ToggleButton { public bool? IsChecked { get; set; } public ContextMenu ContextMenu { get; set; } public object Tag { get; set; } }
}
namespace System.Windows.Controls
{
    public enum Orientation { Horizontal, Vertical }
    public class UserControl
    {
        /// <summary>
        /// Adding or removing a handler does nothing, so handlers for visibility changes are never
        /// called.
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsVisibleChanged { add { } remove { } }
        public object DataContext { get; set; }
        public Collections.Generic.List<Input.CommandBinding> CommandBindings { get; } = new();
    }
    /// <summary>
    /// Items is a fixed empty array, so any loop over a menu item's children runs zero times.
    /// </summary>
    public class MenuItem { public object Tag { get; set; } public Collections.IEnumerable Items { get; } = new object[0]; }
    public class ContextMenu { public object DataContext { get; set; } public object PlacementTarget { get; set; } public bool IsOpen { get; set; } }
    public class TabControl { public int SelectedIndex { get; set; } }
}
namespace MelraRel.Properties { }
namespace MelraRel.SettingPage { }
namespace MelraRel
{
    public partial class XDocMan
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Instance creates the manager on first read and returns that same object afterwards.
        /// ForWork and BinLoad build their own separate managers, which never replace it.
        /// </summary>
        public static XDocMan Instance { get { if (inst == null) { inst = new XDocMan(); } return inst; } }
        public XDocument Xdoc { get { return doc; } }
        public bool IsValid { get; }
        public bool IsModified { get; set; }
        public bool IsNetworkAreaEnable { get; }
        public void RaisePropertyChanged(string propertyName = null) { }
        public void updateAmpEnable() { }
        /// <summary>
        /// DoNormalization does no work and always reports success, whatever validate is.
        /// </summary>
        public bool DoNormalization(bool validate = true) => true;
        public DataClass.vxd.df0089_VX3000PM aPm(ushort vxId) => null;
        private static void AddXmlFromBin(XDocument doc, VXD vxd) { }
        /// <summary>
        /// SetDoc stores the XML first and then fills the binary model. With no vxd it converts the
        /// XML into Vxd_ through XmlToBin; otherwise it takes the given model as Vxd. modeCheck is
        /// not read.
        /// </summary>
        public void SetDoc(XDocument xdoc, bool modeCheck, VXD vxd)
        {
            doc = xdoc;
            if (vxd == null) XmlToBin(doc, Vxd_); else Vxd = vxd;
        }
        /// <summary>
        /// ForWork wraps the document in a new manager without touching Instance, so the shared
        /// document stays as it was.
        /// </summary>
        public static XDocMan ForWork(XDocument xdoc, VXD vxd) { var ret = new XDocMan(); ret.SetDoc(xdoc, false, vxd); return ret; }
        public ZoneTypeKind GetZoneType(string vxid, string aout) => ZoneTypeKind.Normal;
        public bool SetVxDefaultPriorityTag(string unitId, bool reset, string ainId = "", string rmId = "", string pmAinCh = "") => false;
        /// <summary>
        /// Binary is given this whole manager, so it writes the document and frames currently held
        /// by SetDoc.
        /// </summary>
        public void BinSave(string path) { new Binary(this).BinSave(path); }
        public bool BinLoad(string path, bool modeCheck)
        {
            // The file is read into a separate work manager first. A failed read therefore returns
            // false and leaves the current document untouched. Only after checkVersion does SetDoc
            // take over both the loaded XML and the loaded binary model.
            var wk = new XDocMan();
            if (!new Binary(wk).BinLoad(path)) return false;
            wk.checkVersion(wk.Xdoc);
            SetDoc(wk.Xdoc, modeCheck, wk.Vxd);
            return true;
        }
    }
    public class PcDataSetting
    {
        public static PcDataSetting Instance { get; } = new PcDataSetting();
        public bool DetailLogOutput { get; }
        public bool VX3004F2SSx4Settings { get; }
        public bool SaveXmlSettingFile { get; }
        public SettingMode SettingMode { get; set; }
    }
    public class ApplicationContext
    {
        public static ApplicationContext Instance { get; } = new ApplicationContext();
        /// <summary>
        /// Always reports failure with a value of zero, so no sum is ever taken from a sum file.
        /// </summary>
        public static bool GetSumValueFromSumFile(string sumfile, out uint value) { value = 0; return false; }
        public void RaisePropertyReseted() { }
        public string ApplicationName { get; }
        /// <summary>
        /// Always false, so any step that needs this confirmation is not taken.
        /// </summary>
        public bool MentenaceConnectionComnform() => false;
        public static System.Windows.Input.RoutedCommand PrevNoClicked { get; } = new();
        public static System.Windows.Input.RoutedCommand NextNoClicked { get; } = new();
    }
    public static class PathManager
    {
        public static readonly string Vx3000XmlDefExtension = "xml";
        public static readonly string SumDefExtension = "sum";
        /// <summary>
        /// Returns the given path unchanged, whatever isDirectory is.
        /// </summary>
        public static string GetMessageDirPath(string path, bool isDirectory = false) => path;
    }
    public static class ZonePatternPreviewPanel { public const ushort NotCare = 0xFFFF; }
    public class SoundFileMan
    {
        public void Initialize(IEnumerable<string> ids, string messageDir) { }
        public void Save(string msgDir, bool forceSave) { }
    }
    // The mail page's own parts besides its DataSource (MailSetting.xaml.cs).
    public abstract class DataSourceBase
    {
        /// <summary>
        /// Starts false, and nothing here sets it, so a derived page sees false unless it sets the
        /// field itself.
        /// </summary>
        protected bool propertyChangedDuringHide_ = false;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when none is passed.
        /// The empty body means no notice is sent.
        /// </summary>
        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) { }
        public virtual void IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) { }
        protected virtual void notifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e, bool ownerIsVisible) { }
        protected virtual void notifyToVisible(object sender, System.Windows.DependencyPropertyChangedEventArgs e) { }
        protected virtual void Dispose(bool disposing) { }
    }
    public partial class MailSetting
    {
        /// <summary>
        /// Both fields are built at construction, because InitializeComponent creates nothing.
        /// </summary>
        private System.Windows.Controls.TabControl tab_ = new System.Windows.Controls.TabControl();
        private MailSetting_ML mailingList_ = new MailSetting_ML();
        private void InitializeComponent() { }
    }
    public class MailSetting_ML { public void SetMailingListID(int no) { } }
    // The event page's control-input view (EventVxControlInput.xaml.cs), which EventCtInput reuses.
    public partial class EventVxControlInput { private void InitializeComponent() { } }
    public partial class SoundAdjInput : System.Windows.Controls.UserControl { private void InitializeComponent() { } }
}
namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    // The wizard's chime page (a WPF view model); ToXDocument reads only its user chimes. As in 012.
    public class NewPhase8ViewModel
    {
        /// <summary>
        /// Pairs indexes 0 to 3 with the four default chime resources in that order. The array is
        /// built once, when the class is first used.
        /// </summary>
        public static readonly System.Tuple<ushort, string>[] UserChimes =
        {
            new(0, ResourceServiceLib.Properties.Resources.DefaultUserChime1), new(1, ResourceServiceLib.Properties.Resources.DefaultUserChime2),
            new(2, ResourceServiceLib.Properties.Resources.DefaultUserChime3), new(3, ResourceServiceLib.Properties.Resources.DefaultUserChime4)
        };
    }
}
namespace MelraRel.Remote.Control
{
    // The sound-quality send of SoundAdjInput's page (not run here).
    public enum RemoteControlSoundQualityResult { Succeeded, Failed, Canceled }
    public class RemoteControlSoundQuality
    {
        public List<Data.CmdBuilder.SoundQualityUpdateInVolume.Param> InVolume { get; set; }
        public List<Data.CmdBuilder.SoundQualityUpdateInFilter.Param> InFilter { get; set; }
        public List<Data.CmdBuilder.SoundQualityUpdateInFBS.Param> InFBS { get; set; }
        public List<Data.CmdBuilder.SoundQualityUpdateInVOX.Param> InVOX { get; set; }
        public List<Data.CmdBuilder.SoundQualityUpdateInComp.Param> InComp { get; set; }
        /// <summary>
        /// Update always answers Canceled without sending anything, whatever the five lists hold.
        /// </summary>
        public RemoteControlSoundQualityResult Update() => RemoteControlSoundQualityResult.Canceled;
    }
}
namespace MelraRel.Remote.Data
{
    public class CmdBuilder
    {
        public class SoundQualityParam
        {
            /// <summary>
            /// One flat class carries the fields of every sound-quality kind. Each kind's Param
            /// only derives from it, so every kind can be handled through this base type.
            /// </summary>
            public ushort VxID, InputCH, BandNo, Effect, Q_Index, Holdtime, PatternKind, Zone, Ratio, Attacktime, Releasetime;
            public bool Enable;
            public short Volume, Gain, Threshold, Hysteresis, ControlOutput;
            public uint Freq, KneeType;
        }
        public class SoundQualityUpdateInVolume { public class Param : SoundQualityParam { } }
        public class SoundQualityUpdateInFilter { public class Param : SoundQualityParam { } }
        public class SoundQualityUpdateInFBS { public class Param : SoundQualityParam { } }
        public class SoundQualityUpdateInVOX { public class Param : SoundQualityParam { } }
        public class SoundQualityUpdateInComp { public class Param : SoundQualityParam { } }
    }
}
