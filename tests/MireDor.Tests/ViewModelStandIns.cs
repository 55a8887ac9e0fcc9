// What MainViewModel.cs and ProgressViewModel.cs name of WPF and of 009's service. The tests hand
// ProgressViewModel their own scan service, so this UnitScanService is never asked anything.
// Test-only; kept apart from WpfTypes.cs, which Sound.Tests compiles too.
namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; } = new Application();
        public Threading.Dispatcher Dispatcher { get; } = Threading.Dispatcher.CurrentDispatcher;
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public static Dispatcher CurrentDispatcher { get; } = new Dispatcher();
    }
}

namespace Microsoft.Win32
{
    public class SaveFileDialog
    {
        public string Filter { get; set; }
        public string FileName { get; set; }
        public string InitialDirectory { get; set; }
        public bool? ShowDialog() { return false; }
    }
}

namespace UnitScan
{
    public class UnitScanService : IUnitScan.IUnitScanService
    {
        public UnitScanService(System.Net.IPAddress ipAddress, System.Windows.Threading.Dispatcher dispatcher) { }
        public System.Net.IPAddress _ipAddress { get { throw new System.NotSupportedException(); } }
        public void RegisterCallback(object imple) { throw new System.NotSupportedException(); }
        public void ReleaseCallback(object imple) { throw new System.NotSupportedException(); }
        public void Search() { throw new System.NotSupportedException(); }
        public void Search(uint count, double interval) { throw new System.NotSupportedException(); }
        public void Write(IUnitScan.IScannedUnitInfo unitInfo) { throw new System.NotSupportedException(); }
        public void CtrlReq(IUnitScan.IScannedUnitInfo unitInfo, IUnitScan.CtrlCommand command) { throw new System.NotSupportedException(); }
    }
}
