// Test-only stand-ins for what the linked 012 settings document files (see the csproj) name besides
// themselves: the WPF/WinForms types (which do not load on Linux), the 012 classes whose own files
// reach WPF pages, and the XDocMan members of XDocMan.6/.8/.13, which pull in the whole normalisation
// and validity check. Only the members the linked files use; bodies that are not on the path the
// tests run are left empty. SetDoc, ForWork, BinSave and BinLoad keep the steps of XDocMan.6/.8 that move the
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
    public struct Color { public static Color FromRgb(byte r, byte g, byte b) => new Color(); }
    public class SolidColorBrush { public SolidColorBrush() { } public SolidColorBrush(Color c) { } }
    public static class Brushes
    {
        public static readonly SolidColorBrush LightGray = new(), Red = new(), Yellow = new(), White = new(), Black = new(), Cyan = new(), Lime = new();
    }
}
namespace System.Windows.Forms
{
    public enum DialogResult { None, OK, Cancel }
    public class SaveFileDialog : IDisposable
    {
        public string FileName { get; set; }
        public string Filter { get; set; }
        public DialogResult ShowDialog() => DialogResult.Cancel;
        public void Dispose() { }
    }
}
namespace System.Windows.Controls { }
namespace MelraRel.Properties { }
namespace MelraRel.SettingPage { }
namespace MelraRel
{
    public partial class XDocMan
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public static XDocMan Instance { get { if (inst == null) { inst = new XDocMan(); } return inst; } }
        public XDocument Xdoc { get { return doc; } }
        public bool IsValid { get; }
        public bool IsModified { get; set; }
        public void RaisePropertyChanged(string propertyName = null) { }
        public void updateAmpEnable() { }
        public bool DoNormalization(bool validate = true) => true;
        private static void AddXmlFromBin(XDocument doc, VXD vxd) { }
        public void SetDoc(XDocument xdoc, bool modeCheck, VXD vxd)
        {
            doc = xdoc;
            if (vxd == null) XmlToBin(doc, Vxd_); else Vxd = vxd;
        }
        public static XDocMan ForWork(XDocument xdoc, VXD vxd) { var ret = new XDocMan(); ret.SetDoc(xdoc, false, vxd); return ret; }
        public void ResetSpeakerRelatedToAmp(string unitId, int ampId, bool resetOptions = true) { }
        public void BinSave(string path) { new Binary(this).BinSave(path); }
        public bool BinLoad(string path, bool modeCheck)
        {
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
    }
    public class ApplicationContext
    {
        public static ApplicationContext Instance { get; } = new ApplicationContext();
        public static bool GetSumValueFromSumFile(string sumfile, out uint value) { value = 0; return false; }
        public void RaisePropertyReseted() { }
    }
    public static class PathManager
    {
        public static readonly string Vx3000XmlDefExtension = "xml";
        public static readonly string SumDefExtension = "sum";
        public static string GetMessageDirPath(string path, bool isDirectory = false) => path;
    }
    public class SoundFileMan
    {
        public void Initialize(IEnumerable<string> ids, string messageDir) { }
        public void Save(string msgDir, bool forceSave) { }
    }
    public class SoundAdjInput { public class DataSource { public enum InputKind { VxAudioIn = 0x01, PmAudioIn = 0x02, RsLink = 0x04, Unknown = 0x00 } } }
}
namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    // The wizard's chime page (a WPF view model); ToXDocument reads only its user chimes. As in 012.
    public class NewPhase8ViewModel
    {
        public static readonly System.Tuple<ushort, string>[] UserChimes =
        {
            new(0, ResourceServiceLib.Properties.Resources.DefaultUserChime1), new(1, ResourceServiceLib.Properties.Resources.DefaultUserChime2),
            new(2, ResourceServiceLib.Properties.Resources.DefaultUserChime3), new(3, ResourceServiceLib.Properties.Resources.DefaultUserChime4)
        };
    }
}
