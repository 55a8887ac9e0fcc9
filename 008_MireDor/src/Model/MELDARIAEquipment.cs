using System;
using System.ComponentModel;
using System.Diagnostics;
using IUnitScan;

namespace MireDor.Model
{
    /// <summary>
    /// One found unit, as a row of the device list. It is filled from a scan report
    /// (IScannedUnitInfo) and turned back into one for a write. The public get/set members are
    /// what XmlSerializer saves. Editing a setting of a unit found by a scan sets IsChanged.
    /// </summary>
    public class MELDARIAEquipment : INotifyPropertyChanged
    {
        public enum EquipmentType
        {
            TYPE_MELDARIA_EQUIPMENT,
            TYPE_OTHER
        }

        //---スキャン結果から作った行だけ、編集でIsChangedを立てる
        private bool trackChanges = false;

        //---DHCP (0: カスタム、1: DHCP、2: BOOTP)
        private byte dhcp;

        public MELDARIAEquipment()
        {
        }

        public MELDARIAEquipment(IScannedUnitInfo unitInfo)
        {
            ProtocolVersion = unitInfo.ProtocolVersion;
            MacAddress = FormatMacAddress(unitInfo.MacAddress);
            // A unit takes new settings only in setting mode (Mode true).
            IsWriteProtected = !unitInfo.Mode;
            CanChangeDhcp = unitInfo.Mode;
            ModelName = unitInfo.ModelName;
            dhcp = unitInfo.DHCP;
            IpAddress = unitInfo.IPAddress;
            SubnetMask = unitInfo.SubnetMask;
            DefaultGateway = unitInfo.Gateway;
            EnableDns = unitInfo.DNSEnable;
            DnsPrimary = unitInfo.PrimaryDNS;
            DnsSecondary = unitInfo.SecondaryDNS;
            WebPort_UInt16 = unitInfo.WebPort;
            EquipmentName = unitInfo.Name;
            SystemName = unitInfo.SystemName;
            IsChanged = false;
            trackChanges = true;
        }

        /// <summary>
        /// The unit's settings as a write request wants them: the MAC as 12 hex digits.
        /// </summary>
        public IScannedUnitInfo ToScannedUnitInfo()
        {
            return new ScannedUnitInfo(ProtocolVersion, !IsWriteProtected, MacAddress.Replace("-", ""), dhcp,
                IpAddress, SubnetMask, DefaultGateway, EnableDns, DnsPrimary, DnsSecondary, WebPort_UInt16,
                ModelName, EquipmentName, SystemName, null);
        }

        /// <summary>
        /// "0005F90001AB" → "00-05-F9-00-01-AB"; any other text is kept as it is.
        /// </summary>
        private static string FormatMacAddress(string mac)
        {
            if (mac.Length != 12)
                return mac;

            string ret = mac.Substring(0, 2);
            for (int i = 2; i < 12; i += 2)
            {
                ret += "-" + mac.Substring(i, 2);
            }
            return ret;
        }

        private bool _isChanged;
        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                NotifyPropertyChanged("IsChanged");
            }
        }

        public UInt16 ProtocolVersion { get; set; }
        public string MacAddress { get; set; }
        public bool IsWriteProtected { get; set; }
        public bool CanChangeDhcp { get; set; }
        public string ModelName { get; set; }

        public bool EnableDhcp
        {
            get { return dhcp != 0; }
            set
            {
                if (value == EnableDhcp)
                    return;
                dhcp = (byte)(value ? 1 : 0);
                Changed("EnableDhcp");
            }
        }

        private string _ipAddress;
        public string IpAddress
        {
            get { return _ipAddress; }
            set { if (_ipAddress != value) { _ipAddress = value; Changed("IpAddress"); } }
        }

        private string _subnetMask;
        public string SubnetMask
        {
            get { return _subnetMask; }
            set { if (_subnetMask != value) { _subnetMask = value; Changed("SubnetMask"); } }
        }

        private string _defaultGateway;
        public string DefaultGateway
        {
            get { return _defaultGateway; }
            set { if (_defaultGateway != value) { _defaultGateway = value; Changed("DefaultGateway"); } }
        }

        private bool _enableDns;
        public bool EnableDns
        {
            get { return _enableDns; }
            set { if (_enableDns != value) { _enableDns = value; Changed("EnableDns"); } }
        }

        private string _dnsPrimary;
        public string DnsPrimary
        {
            get { return _dnsPrimary; }
            set { if (_dnsPrimary != value) { _dnsPrimary = value; Changed("DnsPrimary"); } }
        }

        private string _dnsSecondary;
        public string DnsSecondary
        {
            get { return _dnsSecondary; }
            set { if (_dnsSecondary != value) { _dnsSecondary = value; Changed("DnsSecondary"); } }
        }

        private UInt16 _webPort;
        public UInt16 WebPort_UInt16
        {
            get { return _webPort; }
            set
            {
                if (_webPort == value)
                    return;
                _webPort = value;
                Changed("WebPort_UInt16");
                NotifyPropertyChanged("WebPort_String");
            }
        }

        /// <summary>
        /// The web port as text, for the edit box. Text that is not a port number is ignored.
        /// </summary>
        public string WebPort_String
        {
            get { return _webPort.ToString(); }
            set
            {
                UInt16 port;
                if (UInt16.TryParse(value, out port))
                    WebPort_UInt16 = port;
            }
        }

        private string _equipmentName;
        public string EquipmentName
        {
            get { return _equipmentName; }
            set { if (_equipmentName != value) { _equipmentName = value; Changed("EquipmentName"); } }
        }

        private string _systemName;
        public string SystemName
        {
            get { return _systemName; }
            set { if (_systemName != value) { _systemName = value; Changed("SystemName"); } }
        }

        /// <summary>
        /// Opens the unit's web page in the default browser.
        /// </summary>
        public void OpenBrowser()
        {
            Process.Start(new ProcessStartInfo("http://" + IpAddress + ":" + WebPort_String + "/") { UseShellExecute = true });
        }

        #region 機種名の解析
        public static EquipmentType getType(string modelName)
        {
            if (getModelName(modelName) != "")
                return EquipmentType.TYPE_MELDARIA_EQUIPMENT;

            return EquipmentType.TYPE_OTHER;
        }

        /// <summary>
        /// The ID a unit reports in its model name: "VX-3004F(ID:5) V1.01.23.45" → "5"; "" when
        /// there is none.
        /// </summary>
        public static string getId(string modelName)
        {
            const string label = "(ID:";
            int start = modelName.IndexOf(label);
            if (start < 0)
                return "";

            start += label.Length;
            int end = modelName.IndexOf(')', start);
            if (end < 0)
                return "";

            return modelName.Substring(start, end - start).Trim();
        }

        /// <summary>
        /// The display name of the unit's model, as the resources hold it; "" for a model that is
        /// not one of these units.
        /// </summary>
        public static string getModelName(string modelName)
        {
            string name = modelName.ToUpper();

            if (name.Contains("VX-3004F"))
                return ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3004F;
            else if (name.Contains("VX-3008F"))
                return ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3008F;
            else if (name.Contains("VX-3016F"))
                return ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3016F;
            else if (name.Contains("VX-3000PM"))
                return ResourceServiceLib.Properties.Resources.UiEqu_VX3000PM;
            else if (name.Contains("VX-3000CT"))
                return ResourceServiceLib.Properties.Resources.UiEqu_VX3000CT;
            else
                return "";
        }
        #endregion

        private void Changed(string propertyName)
        {
            if (trackChanges)
                IsChanged = true;
            NotifyPropertyChanged(propertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
