using System;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Helper;
using Xunit;

namespace MelraRel.Tests
{
    // PcDataSetting.Load compares versions through AppConst, whose static brushes need WPF (not here):
    // only Save is run. Save rewrites the settings the program changes and keeps the rest of the file.
    public class PcDataSettingTests : IDisposable
    {
        private static readonly XNamespace ns = "http://schemas.datacontract.org/2004/07/MelraRel";
        private readonly string dir_ = Path.Combine(Path.GetTempPath(), "MelraRel.Tests." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(dir_, true);
        }

        [Fact]
        public void SaveWritesTheChangedSettingsAndKeepsHandEditedValues()
        {
            Directory.CreateDirectory(dir_);
            var path = Path.Combine(dir_, "PcDataSetting.xml");
            new XDocument(new XElement(ns + "PcDataSetting",
                new XElement(ns + "ApplicationVersion", "1.00.000"),
                new XElement(ns + "MaxConnection", "9"),
                new XElement(ns + "FtpConnectTimeout", "12345"),
                new XElement(ns + "RemoteMaintenanceSettings",
                    new XElement(ns + "Enable", "true")))).Save(path);
            var ps = PcDataSetting.Instance;
            ps.Pathname = path;
            UserLogonManager.Ins.User = LogonUsers.Installer;
            ps.SourceIPAddress = IPAddress.Parse("192.168.10.5");

            // As the program does after opening a file: the setter saves at once.
            ps.CurrentSettingPath = Path.Combine(dir_, "site", "site.vx3");
            ps.SettingMode = DataClass.SettingMode.Normal;

            var setting = XDocument.Load(path).Root;
            Assert.Equal(Path.Combine(dir_, "site", "site.vx3"), setting.Element(ns + "CurrentSettingDataPath").Value);
            Assert.Equal("Normal", setting.Element(ns + "SettingMode").Value);
            Assert.Equal("192.168.10.5", setting.Element(ns + "SourceIPAddress").Value);
            Assert.Equal("9", setting.Element(ns + "MaxConnection").Value);
            Assert.Equal("12345", setting.Element(ns + "FtpConnectTimeout").Value);
            Assert.Equal("true", setting.Element(ns + "RemoteMaintenanceSettings").Element(ns + "Enable").Value);
            Assert.Equal("", setting.Element(ns + "PcToolPort").Value);
        }
    }
}
