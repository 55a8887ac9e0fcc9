// Test-only stand-ins for what the linked 012 maintenance files (see the csproj) name besides themselves:
// the WPF types (which do not load on Linux) and the 012 classes that derive from them or call them.
// Only the members the linked files use.
using System;
using System.ComponentModel;

namespace System.Windows
{
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);
    public class DependencyPropertyChangedEventArgs { public object NewValue { get; set; } }
    public class UIElement { public event DependencyPropertyChangedEventHandler IsVisibleChanged { add { } remove { } } }
    /// <summary>
    /// Current and its Dispatcher are each created once, so every caller posts to the same
    /// Dispatcher object.
    /// </summary>
    public class Application { public static Application Current { get; } = new Application(); public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher(); }
}
namespace System.Windows.Threading
{
    /// <summary>Runs each callback at once; <see cref="Running"/> is true while it runs.</summary>
    public class Dispatcher { public bool Running; public void BeginInvoke(Delegate method, params object[] args) { Running = true; try { method.DynamicInvoke(args); } finally { Running = false; } } }
    /// <summary>
    /// Tick handlers are dropped and Start and Stop do nothing, so this timer never raises a
    /// callback.
    /// </summary>
    public class DispatcherTimer { public TimeSpan Interval { get; set; } public event EventHandler Tick { add { } remove { } } public void Start() { } public void Stop() { } }
}
namespace MelraRel
{
    /// <summary>
    /// Returns the exception it is given, unchanged.
    /// </summary>
    public static class App { public static Exception GetInnerException(Exception e) => e; }
    /// <summary>
    /// Returns defvalue when the text does not parse as an int. For example, "12" gives 12 and "x"
    /// gives defvalue.
    /// </summary>
    public class XDocMan { public static int StringToInt(string s, int defvalue) => int.TryParse(s, out int i) ? i : defvalue; }
    /// <summary>
    /// Fixed values: a polling interval of 1000 and a single connection.
    /// </summary>
    public class PcDataSetting { public static PcDataSetting Instance { get; } = new PcDataSetting(); public int RemoteReceivePollingInterval { get; } = 1000; public int MaxConnection { get; } = 1; }
    public class ApplicationContext : INotifyPropertyChanged
    {
        public enum ConnectStatusType { disconnected, connected }
        public static ApplicationContext Instance { get; } = new ApplicationContext();
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Subscribers run synchronously on the calling thread, so assertions made right after the
        /// call see every handler's effect. With no subscribers, the call does nothing.
        /// </summary>
        public void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        public ConnectStatusType ConnectStatus { get; set; }
        public bool IsDisconnectEnable { get; set; }
        public bool IsConnectEnable { get; set; }
        public uint FwVersion { get; set; } = uint.MaxValue;
    }
}
namespace MelraRel.UtlPage
{
    public class XDocManMant { public static XDocManMant Instance { get; } = new XDocManMant(); }
}
namespace MelraRel.Remote
{
    /// <summary>
    /// connectLeader never calls resultAction, so a caller waiting for the connect result gets no
    /// answer.
    /// </summary>
    public class UnitManager { public static UnitManager Instance { get; } = new UnitManager(); public void connectLeader(Unit.RemoteUnitSetting settingUnit, bool isMentenance, Action<bool> resultAction) { } }
}
namespace MelraRel.Remote.Unit
{
    public class RemoteUnitSetting { public string Id { get; set; } }
    public class RemoteUnit
    {
        /// <summary>
        /// Config holds one element, which stays null.
        /// </summary>
        public class SystemData { public class ConfigData { } public ConfigData[] Config { get; } = new ConfigData[1]; }
        public RemoteUnitSetting RemoteUnitSetting { get; set; }
        public string IpAddress { get; set; }
        public bool IsConnect { get; set; }
        public void disconnect() { }
        /// <summary>Runs inside each fetch of a polling round.</summary>
        public Action Fetching;
        /// <summary>
        /// Runs Fetching, if it is set, before returning null. This lets a test hold a polling
        /// round inside the fetch.
        /// </summary>
        public SystemData.ConfigData getSystemDataWithConnect() { Fetching?.Invoke(); return null; }
    }
}
namespace MelraRel.Remote.Control
{
    /// <summary>The unit fetches: each hands back <see cref="Reply"/> and records its name in <see cref="Called"/>.</summary>
    public class RemoteControlSimpleCmd
    {
        public static object Reply;
        public static System.Collections.Generic.List<string> Called = new();
        /// <summary>
        /// The name is recorded before Reply goes to the result action on the caller's thread, so
        /// Called shows which fetch ran even if the action throws.
        /// </summary>
        private void get(string name, Action<object> resultAction) { Called.Add(name); resultAction(Reply); }
        public void executeGetMentenanceSetting(bool isShowDialog, Action<object> resultAction) => get(nameof(executeGetMentenanceSetting), resultAction);
        public void executeGetSystemData(bool isShowDialog, Action<object> resultAction) => get(nameof(executeGetSystemData), resultAction);
        public void executeGetBroadcastData(bool isShowDialog, Action<object> resultAction) => get(nameof(executeGetBroadcastData), resultAction);
        /// <summary>
        /// checkLogical is not read; the call records its name and hands back Reply like the other
        /// fetches.
        /// </summary>
        public void executeGetTerminalData(bool isShowDialog, bool checkLogical, Action<object> resultAction) => get(nameof(executeGetTerminalData), resultAction);
        public void executeGetTime(bool isShowDialog, Action<object> resultAction) => get(nameof(executeGetTime), resultAction);
        public void executeGetSummerTime(bool isShowDialog, Action<object> resultAction) => get(nameof(executeGetSummerTime), resultAction);
        public void executeGetOnlineHistory(bool isShowDialog, Action<object> resultAction) => get(nameof(executeGetOnlineHistory), resultAction);
        public void executeGetAllHistory(bool isShowDialog, Action<object> resultAction) => get(nameof(executeGetAllHistory), resultAction);
    }
}
