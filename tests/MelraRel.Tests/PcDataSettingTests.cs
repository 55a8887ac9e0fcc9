using System;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Helper;
using Xunit;

namespace MelraRel.Tests
{
    // PcDataSetting is one instance for the process; each test points it at its own file.
    [Collection("PcDataSetting")]
    public class PcDataSettingTests : IDisposable
    {
        private static readonly XNamespace ns = "http://schemas.datacontract.org/2004/07/MelraRel";
        private readonly string dir_ = Path.Combine(Path.GetTempPath(), "MelraRel.Tests." + Guid.NewGuid().ToString("N"));
        private readonly string path_;

        public PcDataSettingTests()
        {
            Directory.CreateDirectory(dir_);
            path_ = Path.Combine(dir_, "PcDataSetting.xml");
            PcDataSetting.Instance.Pathname = path_;
            // Only an installer's setting mode is kept (others always get Normal).
            UserLogonManager.Ins.User = LogonUsers.Installer;
        }

        public void Dispose()
        {
            Directory.Delete(dir_, true);
        }

        // As the program uses it: the setters write the file at once, Load at the next start reads it.
        [Fact]
        public void SavedSettingsComeBackOnLoad()
        {
            var ps = PcDataSetting.Instance;
            ps.SourceIPAddress = IPAddress.Parse("192.168.10.5");
            ps.CurrentSettingPath = Path.Combine(dir_, "site", "site.vx3");
            ps.RMLabelPath = Path.Combine(dir_, "label.xls");
            ps.SelectedLanguage = eSelectedLanguage.Deutsch;
            ps.SettingMode = DataClass.SettingMode.Normal;
            var saved = File.ReadAllText(path_);

            ps.SourceIPAddress = null;
            ps.CurrentSettingPath = "other.vx3";
            ps.RMLabelPath = "other.xls";
            ps.SelectedLanguage = eSelectedLanguage.English;
            ps.SettingMode = DataClass.SettingMode.Simple;
            File.WriteAllText(path_, saved);

            ps.Load();

            Assert.Equal(Path.Combine(dir_, "site", "site.vx3"), ps.CurrentSettingPath);
            Assert.Equal(Path.Combine(dir_, "label.xls"), ps.RMLabelPath);
            Assert.Equal(eSelectedLanguage.Deutsch, ps.SelectedLanguage);
            Assert.Equal(IPAddress.Parse("192.168.10.5"), ps.SourceIPAddress);
            Assert.Equal(DataClass.SettingMode.Normal, ps.SettingMode);
        }

        // Save rewrites what the program changes and keeps values edited in the file by hand.
        [Fact]
        public void SaveKeepsHandEditedValues()
        {
            new XDocument(new XElement(ns + "PcDataSetting",
                new XElement(ns + "MaxConnection", "9"),
                new XElement(ns + "RemoteMaintenanceSettings", new XElement(ns + "Enable", "true")))).Save(path_);

            PcDataSetting.Instance.CurrentSettingPath = Path.Combine(dir_, "site.vx3");

            var setting = XDocument.Load(path_).Root;
            Assert.Equal(Path.Combine(dir_, "site.vx3"), setting.Element(ns + "CurrentSettingDataPath").Value);
            Assert.Equal("9", setting.Element(ns + "MaxConnection").Value);
            Assert.Equal("true", setting.Element(ns + "RemoteMaintenanceSettings").Element(ns + "Enable").Value);
            Assert.Equal("", setting.Element(ns + "PcToolPort").Value);
        }

        // A file written by an older version gets its communication values back to the defaults
        // (and the current version); the others (log size, given in MB) are kept.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OlderFileVersionResetsTheCommunicationValues(bool older)
        {
            var current = string.Format("{0}.{1:D2}.{2:D3}", AppConst.SoftwareVersion_Major, AppConst.SoftwareVersion_Minor, AppConst.SoftwareVersion_Revision);
            new XDocument(new XElement(ns + "PcDataSetting",
                new XElement(ns + "ApplicationVersion", older ? "0.00.000" : current),
                new XElement(ns + "MaxConnection", "9"),
                new XElement(ns + "LogFileMaxLength", "5"),
                new XElement(ns + "RemoteMaintenanceSettings"))).Save(path_);

            PcDataSetting.Instance.Load();

            Assert.Equal(older ? 4 : 9, PcDataSetting.Instance.MaxConnection);
            Assert.Equal(5L * 1024 * 1024, PcDataSetting.Instance.LogFileMaxLength);
            Assert.Equal(current, XDocument.Load(path_).Root.Element(ns + "ApplicationVersion").Value);
        }
    }
}
