/*
 * Holds the identity and network addresses of one remote unit as read from the settings XML.
 * Instances come from the constructor or from createRemoteUnit, which maps the attributes of a
 * unit element; CreateRemoteUnitLeader finds the unit whose ID attribute is '0' in the document
 * held by XDocMan and builds it the same way. Every property but DisplayName is fixed once built.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel.Remote.Unit
{
    /// <summary>
    /// リモートユニット設定（接続先ユニットの識別とアドレス）
    /// </summary>
    public class RemoteUnitSetting
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RemoteUnitSetting(string id, string name, string ip, string subnet, string gateway, string systemName)
        {
            // Values are stored as given, with no parsing or checking of the address strings.
            this.Id = id;
            this.Name = name;
            this.IPAddress = ip;
            this.Subnet = subnet;
            this.GateWay = gateway;
            this.SystemName = systemName;
        }

        /// <summary>
        /// ユニットID（"0" がリーダー）
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// ユニット名
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 制御用IPアドレス
        /// </summary>
        public string IPAddress { get; private set; }

        /// <summary>
        /// サブネットマスク
        /// </summary>
        public string Subnet { get; private set; }

        /// <summary>
        /// デフォルトゲートウェイ
        /// </summary>
        public string GateWay { get; private set; }

        /// <summary>
        /// システム名
        /// </summary>
        public string SystemName { get; private set; }

        /// <summary>
        /// 表示名（空なら SystemName / Name を使う）
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 設定ファイルの VX-3000Unit 要素から作成する
        /// </summary>
        public static RemoteUnitSetting createRemoteUnit(XElement unit)
        {
            // A missing attribute becomes an empty string rather than null, so a setting built
            // here never holds null in these properties.
            return new RemoteUnitSetting(
                unit.Attribute("ID")?.Value ?? string.Empty,
                unit.Attribute("Name")?.Value ?? string.Empty,
                unit.Attribute("ControlIp")?.Value ?? string.Empty,
                unit.Attribute("Subnet")?.Value ?? string.Empty,
                unit.Attribute("DefaultGateWay")?.Value ?? string.Empty,
                unit.Attribute("SystemName")?.Value ?? string.Empty);
        }

        /// <summary>
        /// 現在の設定ファイルのリーダー（ID=0）から作成する
        /// </summary>
        public static RemoteUnitSetting CreateRemoteUnitLeader()
        {
            // XPathSelectElement returns the first match, so if several units carry ID '0' only
            // the first is used; when none does, null is returned instead of a setting.
            XElement leader = XDocMan.Instance.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='0']");
            return leader == null ? null : createRemoteUnit(leader);
        }
    }
}
