// What the wizard's unit/RM data and PcDataSetting need, for running them on Linux. Test-only.
// 012's AppConst also holds WPF brushes (which do not load here) and needs XDocMan; DefaultElement needs
// AppConst. Constants as in 012's AppConst; the name builders the data classes call give plain names.
namespace MelraRel
{
    /// <summary>
    /// Constants here are static readonly, so the three version fields are read from
    /// SettingsBase.PcToolVersion once, when AppConst is first used.
    /// </summary>
    public static class AppConst
    {
        public static readonly string Use = "1";
        public static readonly ushort AudioStreamPortDefault = 5000;
        public static readonly int SyllableFileMax = 1024;
        public static readonly int SoftwareVersion_Major = DataClass.SettingsBase.PcToolVersion.Major;
        public static readonly int SoftwareVersion_Minor = DataClass.SettingsBase.PcToolVersion.Minor;
        public static readonly int SoftwareVersion_Revision = DataClass.SettingsBase.PcToolVersion.Revision;

        /// <summary>
        /// Each part is masked to its low 8 bits before shifting, so the parts cannot spill into
        /// each other. For example, 2, 3, 4 gives 131072 + 768 + 4 = 131844 (0x020304), and a minor
        /// of 256 is stored as 0.
        /// </summary>
        public static int ToVersionValue(int major, int minor, int revision)
        {
            return ((major & 0xFF) << 16) | ((minor & 0xFF) << 8) | (revision & 0xFF);
        }

        /// <summary>
        /// The id is put in parentheses after the title, so ("Zone", 5) gives "Zone(5)" and a null
        /// id gives "Zone()".
        /// </summary>
        public static string FormattedTitle(string title, object id)
        {
            return $"{title}({id})";
        }

        /// <summary>
        /// The key comes back unchanged, whatever the title flag and language are.
        /// </summary>
        public static string ToKeyNoName(string key, bool title, DataClass.Language lng = DataClass.Language.Default)
        {
            return key;
        }
    }

    public static class DefaultElement
    {
        /// <summary>
        /// GetNameV prints these member names as they stand, so renaming one changes every name
        /// built from it.
        /// </summary>
        public enum eNames
        {
            eRmName,
            eAudioInput,
            eAudioOutput,
            eAudioOutputAB,
            eControlInput,
            eControlOutput,
        }

        /// <summary>
        /// The name is built from the enum member's text, the unit id and then the id.
        /// GetNameV(eAudioOutput, 1, 0) gives "eAudioOutput 0-1", the form the wizard test compares
        /// unit outputs against. With no unitId the result is "eRmName -3".
        /// </summary>
        public static string GetNameV(eNames e, int id, object unitId = null)
        {
            return $"{e} {unitId}-{id}";
        }
    }
}

// What CombineSystemViewModel names beside its rows' rules, for compiling it on Linux (its dialogs,
// document and application object are WPF or need XDocMan). Test-only: nothing here is run by the tests.
namespace MelraRel
{
    using System;
    using System.Windows;
    using DataClass;

    /// <summary>
    /// Dispose() calls the virtual Dispose(true), so an override in a derived data source still
    /// runs. The notification members do nothing.
    /// </summary>
    public abstract class DataSourceBase : IDisposable
    {
        public void RaisePropertyChanged(string propertyName) { }
        public virtual void IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) { }
        protected virtual void notifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e, bool ownerIsVisible) { }
        protected virtual void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e) { }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>
    /// The add and remove accessors are empty, so a handler attached here is never kept or called.
    /// </summary>
    public class CombineSystemView { public event DependencyPropertyChangedEventHandler IsVisibleChanged { add { } remove { } } }
    public class WaitCursor : IDisposable { public void Dispose() { } }
    public class MediaPlayer { public static MediaPlayer Man { get; } = new MediaPlayer(); public void MediaPlayerStop(bool all) { } }
    public class CreateWizard : Window { public bool InitVXP { get; set; } }
    /// <summary>
    /// There is one shared Instance. Blocking and releasing the check have no effect.
    /// </summary>
    public class MissmatchChecker { public static MissmatchChecker Instance { get; } = new MissmatchChecker(); public void CheckBlock() { } public void CheckRelease(bool check) { } }

    /// <summary>
    /// Model has no setter and no initializer, so it is always null here.
    /// </summary>
    public class CombineSystemRemoveWindow : Window
    {
        public class Row { public bool IsChecked; public ushort ID; }
        public class ViewModel { public Row[] Systems; public bool IsVxdDelete; }
        public ViewModel Model { get; }
    }

    /// <summary>
    /// getMessage returns null for every type. MsgBox answers None, which matches no Yes, No or OK
    /// branch.
    /// </summary>
    public class ProgressWaitDialog : Window
    {
        public enum MessageType { FileReading, FileWriting, PcInternalExecute }
        public static string getMessage(MessageType type) { return null; }
        public void SetMessage(string msg) { }
        public void SetMessage2(string msg) { }
        public void SetTitle(string msg) { }
        public MessageBoxResult MsgBox(string message, string caption, MessageBoxButton button, MessageBoxImage image) { return MessageBoxResult.None; }
    }

    /// <summary>
    /// Both constructors ignore proc, so the work is never run. Result and Error keep their
    /// defaults unless they are assigned.
    /// </summary>
    public class Progress<T> : ProgressWaitDialog
    {
        public T Result { get; set; }
        public Exception Error { get; set; }
        public Progress(MessageType type, Func<T> proc) { }
        public Progress(MessageType type, Func<Progress<T>, T> proc) { }
    }

    /// <summary>
    /// Every file operation reports failure: SaveVx3 and OpenVxd give false, OpenRecentVxd gives
    /// VXP.NoID and OpenVxFileDialog gives null. ApplicationName and MainWindow are null.
    /// </summary>
    public class ApplicationContext
    {
        public static ApplicationContext Instance { get; } = new ApplicationContext();
        public string ApplicationName { get; }
        public Window MainWindow { get; }
        public bool SaveVx3(bool saveAs, bool silent) { return false; }
        public bool OpenVxd(string path, bool a, bool b, bool c) { return false; }
        public ushort OpenRecentVxd(VXP vxp, bool a, bool b, bool c) { return VXP.NoID; }
        public void InitializeVx3(object doc, int a, int b, int c, bool d, bool e, bool f) { }
        public void RaisePropertyReseted() { }
        public void UpdateMainWindowTitle() { }
        public static string OpenVxFileDialog(string fileName, string filter, string ext) { return null; }
        public static void saveVx3SubFunc(string a, string path, bool b) { }
    }

    /// <summary>
    /// Only IsModified keeps state. Every element or attribute read returns null, and SetAttr
    /// stores nothing.
    /// </summary>
    public class XDocMan
    {
        public static XDocMan Instance { get; } = new XDocMan();
        public bool IsModified { get; set; }
        public System.Xml.Linq.XElement XSystemPreset() { return null; }
        public string XSystemPreset(string attr) { return null; }
        public System.Xml.Linq.XElement XVX3000Unit(string id) { return null; }
        public System.Xml.Linq.XElement XFailure() { return null; }
        public void SetAttr(string path, string attr, string value, bool a) { }
    }
}

// The WPF types CombineSystemViewModel and PcDataSetting name (WPF does not load here).
namespace System.Windows
{
    /// <summary>
    /// Only the member names are needed to compile; the numeric values follow declaration order.
    /// </summary>
    public enum Visibility { Visible, Hidden, Collapsed }
    public enum MessageBoxButton { OK, OKCancel, YesNoCancel, YesNo }
    public enum MessageBoxImage { None, Error, Question, Exclamation, Asterisk }
    public enum MessageBoxResult { None, OK, Cancel, Yes, No }
    public static class MessageBox { public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image) { return MessageBoxResult.None; } }
    /// <summary>
    /// ShowDialog returns null, neither true nor false, so code that waits for true treats every
    /// dialog as not confirmed. GetWindow always returns null.
    /// </summary>
    public class Window { public Window Owner { get; set; } public bool? ShowDialog() { return null; } public static Window GetWindow(object o) { return null; } }
    /// <summary>
    /// Current has no initializer, so it is null here, and so is Dispatcher on any instance.
    /// </summary>
    public class Application { public static Application Current { get; } public Threading.Dispatcher Dispatcher { get; } }
    public class DependencyPropertyChangedEventArgs : EventArgs { }
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);
    namespace Threading { public class Dispatcher { public System.Threading.Tasks.Task BeginInvoke(Delegate d) { return null; } } }
    namespace Controls { }      // named by a using only
}
