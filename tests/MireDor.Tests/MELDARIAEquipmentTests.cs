/*
 * Checks how MELDARIAEquipment turns a scan report into a row and back, how IsChanged follows
 * edits, how MainViewModel saves the list as XML, and how a model name gives the unit ID, type and
 * display name. Report builds the scan report that ProgressViewModelTests also uses.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using IUnitScan;
using MireDor.Model;
using MireDor.Test;
using MireDor.ViewModel;
using Xunit;

namespace MireDor.Tests
{
    public class MELDARIAEquipmentTests
    {
        /// <summary>
        /// Every value is a string, as in the key-value report that ScannedUnitInfo parses; callers
        /// change only the MAC and sometimes the model, mode or DHCP value.
        /// </summary>
        internal static IScannedUnitInfo Report(string mac, string modelName = "VX-3004F(ID:7) V1.00", string mode = "false", string dhcp = "2")
        {
            return new ScannedUnitInfo(new Dictionary<string, string>
            {
                { "Mode", mode }, { "MacAddress", mac }, { "DHCP", dhcp },
                { "IPAddress", "127.0.0.7" }, { "SubnetMask", "255.0.0.0" }, { "Gateway", "127.0.0.254" },
                { "DNSEnable", "true" }, { "PrimaryDNS", "127.0.0.53" }, { "SecondaryDNS", "127.0.0.54" },
                { "WebPort", "8080" }, { "ModelName", modelName }, { "Name", "unit7" }, { "SystemName", "system" },
            });
        }

        [Fact]
        public void AFoundUnitBecomesARowAndGoesBackUnchangedUntilEdited()
        {
            var row = new MELDARIAEquipment(Report("0005F90001AB"));

            // A MAC given without separators comes back as hyphenated pairs.
            Assert.Equal("00-05-F9-00-01-AB", row.MacAddress);
            // Mode "false" gives a write-protected row, and DHCP "2" gives EnableDhcp true.
            Assert.True(row.IsWriteProtected);
            Assert.True(row.EnableDhcp);
            Assert.Equal("127.0.0.254", row.DefaultGateway);
            Assert.True(row.EnableDns);
            Assert.Equal("8080", row.WebPort_String);
            Assert.Equal("unit7", row.EquipmentName);
            // Filling a row from a report does not count as an edit.
            Assert.False(row.IsChanged);

            IScannedUnitInfo back = row.ToScannedUnitInfo();
            // Converting back restores the bare MAC and the raw DHCP value 2, not the flags
            // derived from them.
            Assert.Equal("0005F90001AB", back.MacAddress);
            Assert.Equal(2, back.DHCP);
            Assert.False(back.Mode);
            Assert.Equal("127.0.0.7", back.IPAddress);
            Assert.Equal("127.0.0.254", back.Gateway);
            Assert.Equal((ushort)8080, back.WebPort);
            Assert.Equal("unit7", back.Name);
            Assert.Equal("system", back.SystemName);

            row.IpAddress = "127.0.0.8";
            // A port text that does not parse still counts as an edit, but the row keeps port
            // 8080, as the last check shows.
            row.WebPort_String = "not a port";
            Assert.True(row.IsChanged);
            Assert.Equal("127.0.0.8", row.ToScannedUnitInfo().IPAddress);
            Assert.Equal((ushort)8080, row.ToScannedUnitInfo().WebPort);
        }

        [Fact]
        public void RowsFilledByHandKeepTheIsChangedTheyAreGiven()
        {
            // The creator sets IsChanged on half of its 500 rows, and the count shows that the
            // given values are not reset.
            var rows = new MELDARIAEquipmentCreator().GetMELDARIAEquipments();

            Assert.Equal(500, rows.Count);
            Assert.Equal(250, rows.Count(x => x.IsChanged));
        }

        [Fact]
        public void TheListSavesAsXml()
        {
            string path = Path.GetTempFileName();
            var rows = new ObservableCollection<MELDARIAEquipment> { new MELDARIAEquipment(Report("0005F90001AB")) };

            // commandSave writes to the path given to MainViewModel and returns whether the save
            // worked.
            bool saved = new MainViewModel(rows, path).commandSave();
            string xml = File.ReadAllText(path);
            File.Delete(path);

            Assert.True(saved);
            // The saved XML holds the hyphenated MAC, not the bare one from the report.
            Assert.Contains("<MacAddress>00-05-F9-00-01-AB</MacAddress>", xml);
        }

        /// <summary>
        /// The ID comes from "(ID:n)" and is empty when the name has none. Known models map to
        /// resource display names, and NX-300 is unknown, so it gives an empty name and TYPE_OTHER.
        /// </summary>
        [Theory]
        [InlineData("VX-3004F(ID:5) V1.01.23.45", "5", "UiAddUnit_VX_3004F")]
        [InlineData("VX-3016F(ID:12) V1", "12", "UiAddUnit_VX_3016F")]
        [InlineData("VX-3000CT V2", "", "UiEqu_VX3000CT")]
        [InlineData("NX-300", "", null)]
        public void ModelNameGivesIdTypeAndDisplayName(string modelName, string id, string resourceName)
        {
            // The expected name is read from the same resource manager, so it follows whatever
            // culture the resources resolve to.
            string name = resourceName == null ? "" : ResourceServiceLib.Properties.Resources.ResourceManager.GetString(resourceName);

            Assert.Equal(id, MELDARIAEquipment.getId(modelName));
            Assert.Equal(name, MELDARIAEquipment.getModelName(modelName));
            Assert.Equal(resourceName == null ? MELDARIAEquipment.EquipmentType.TYPE_OTHER : MELDARIAEquipment.EquipmentType.TYPE_MELDARIA_EQUIPMENT,
                MELDARIAEquipment.getType(modelName));
        }
    }
}
