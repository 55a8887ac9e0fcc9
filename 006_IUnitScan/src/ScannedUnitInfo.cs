/*
 * Holds the settings of one scanned unit and exposes them read-only through IScannedUnitInfo. It
 * can be built either from typed arguments or from a string-to-string dictionary whose recognised
 * keys fill the typed fields. Any field the dictionary does not set keeps its initial value of 0,
 * false or an empty string. Because the properties are implemented explicitly, callers read them
 * only through an IScannedUnitInfo reference, never through a ScannedUnitInfo variable.
 */
using System;
using System.Collections.Generic;


namespace IUnitScan
{
    /// <summary>
    /// ユニットスキャン結果（スキャンの対象であるユニットの情報一式を持つ）
    /// </summary>
    public class ScannedUnitInfo : IScannedUnitInfo
    {
        /// <summary>
        /// プロトコルバージョン
        /// </summary>
        private UInt16 _protocolVersion = 0;

        /// <summary>
        /// モード
        /// 設定モードならTrue
        /// 動作モードならFalse
        /// </summary>
        private Boolean _mode = false;

        /// <summary>
        /// MACアドレス
        /// 指定するサイズは12文字
        /// </summary>
        private String _macAddress = "";

        /// <summary>
        /// DHCP
        /// 0: カスタム、1: DHCP、2: BOOTP
        /// </summary>
        private byte _dhcp = 0;

        /// <summary>
        /// IPアドレス
        /// </summary>
        private String _ipAddress = "";

        /// <summary>
        /// サブネットマスク
        /// </summary>
        private String _subnet = "";

        /// <summary>
        /// デフォルトゲートウェイ
        /// </summary>
        private String _gateway = "";

        /// <summary>
        /// DNS設定
        /// </summary>
        private Boolean _dnsEnable = false;

        /// <summary>
        /// プライマリDNSサーバ
        /// </summary>
        private String _primaryDns = "";

        /// <summary>
        /// セカンダリDNSサーバ
        /// </summary>
        private String _secondaryDns = "";

        /// <summary>
        /// WEB/HTTPポート番号
        /// 0-65535
        /// </summary>
        private UInt16 _webPort = 0;

        /// <summary>
        /// モデル名
        /// </summary>
        private String _modelName = "";

        /// <summary>
        /// ホスト名
        /// </summary>
        private String _name = "";

        /// <summary>
        /// システム名
        /// </summary>
        private String _systemName = "";

        /// <summary>
        /// 拡張パラメータ
        /// </summary>
        private Dictionary<String, String> _extendedParam;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pVer">プロトコルバージョン </param>
        /// <param name="mode">モード</param>
        /// <param name="macAddr">MACアドレス</param>
        /// <param name="dhcp">DHCP</param>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="subnet">サブネットマスク</param>
        /// <param name="gateway">デフォルトゲートウェイ</param>
        /// <param name="dnsEnable">DNS設定</param>
        /// <param name="primaryDns">プライマリDNSサーバ</param>
        /// <param name="secondaryDns">セカンダリDNSサーバ</param>
        /// <param name="webPort">WEB/HTTPポート番号</param>
        /// <param name="modelName">モデル名</param>
        /// <param name="name">ホスト名</param>
        /// <param name="systemName">システム名</param>
        /// <param name="extendedParam">拡張パラメータ</param>
        public ScannedUnitInfo(UInt16 pVer, Boolean mode, String macAddr, byte dhcp, String ipAddr, String subnet, String gateway, Boolean dnsEnable, String primaryDns, String secondaryDns, UInt16 webPort, String modelName, String name, String systemName, Dictionary<String, String> extendedParam)
        {
            this._protocolVersion = pVer;
            this._mode = mode;
            // A MAC address is kept only when it is exactly 12 characters long, so "00112233AABB"
            // is stored while "00:11:22:33:AA:BB" (17 characters) leaves the field as "". macAddr
            // must not be null, because .Length is read without a check.
            if (12 == macAddr.Length) { this._macAddress = macAddr; }
            this._dhcp = dhcp;
            // The IP, subnet, gateway and DNS strings are stored exactly as given, without any
            // format check.
            this._ipAddress = ipAddr;
            this._subnet = subnet;
            this._gateway = gateway;
            this._dnsEnable = dnsEnable;
            this._primaryDns = primaryDns;
            this._secondaryDns = secondaryDns;
            this._webPort = webPort;
            this._modelName = modelName;
            this._name = name;
            this._systemName = systemName;
            // A null dictionary becomes a new empty one, so ExtendedParam is never null after this
            // constructor. A non-null dictionary is stored by reference, so the caller and this
            // object share the same instance.
            if (null == extendedParam) { this._extendedParam = new Dictionary<String, String>(); }
            else { this._extendedParam = (extendedParam); }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="param">パラメータ</param>
        public ScannedUnitInfo(Dictionary<String, String> param)
        {
            // 拡張パラメータの初期化
            this._extendedParam = new Dictionary<String, String>();

            // パラメータの設定
            foreach (var pair in param)
            {
                // Only the key is upper-cased for matching, so "ipAddress" and "IPADDRESS" both
                // reach the same case. Values keep their original casing.
                switch (pair.Key.ToUpper())   // キー文字の大文字小文字は無視
                {
                    case "PROTOCOLVERSION":
                        // When TryParse fails, its out argument is set to 0, so a value such as
                        // "abc" or "70000" leaves the protocol version at 0 rather than at an
                        // earlier value.
                        UInt16.TryParse(pair.Value, out this._protocolVersion);
                        break;
                    case "MODE":
                        // Mode is true only for "true" in any casing or for "1". Values such as
                        // "yes" or "2" give false.
                        if (("TRUE" == pair.Value.ToUpper()) || ("1" == pair.Value)) { this._mode = true; }
                        else { this._mode = false; }
                        break;
                    case "MACADDRESS":
                        // Unlike the typed constructor, this path stores a MAC string of any
                        // length.
                        this._macAddress = pair.Value;
                        break;
                    case "DHCP":
                        // A value outside 0–255, such as "256", fails to parse, so DHCP becomes 0.
                        byte.TryParse(pair.Value, out this._dhcp);
                        break;
                    case "IPADDRESS":
                        this._ipAddress = pair.Value;
                        break;
                    case "SUBNETMASK":
                        this._subnet = pair.Value;
                        break;
                    case "GATEWAY":
                        this._gateway = pair.Value;
                        break;
                    case "DNSENABLE":
                        // DNSEnable uses the same rule as MODE: only "true" in any casing or "1"
                        // gives true.
                        if (("TRUE" == pair.Value.ToUpper()) || ("1" == pair.Value)) { this._dnsEnable = true; }
                        else { this._dnsEnable = false; }
                        break;
                    case "PRIMARYDNS":
                        this._primaryDns = pair.Value;
                        break;
                    case "SECONDARYDNS":
                        this._secondaryDns = pair.Value;
                        break;
                    case "WEBPORT":
                        // A port above 65535, such as "65536", does not fit in UInt16, so the port
                        // becomes 0.
                        UInt16.TryParse(pair.Value, out this._webPort);
                        break;
                    case "MODELNAME":
                        this._modelName = pair.Value;
                        break;
                    case "NAME":
                        this._name = pair.Value;
                        break;
                    case "SYSTEMNAME":
                        this._systemName = pair.Value;
                        break;
                    default:
                        // Any key not listed above goes into the extended parameters under its
                        // original spelling, not the upper-cased form used for matching.
                        this._extendedParam.Add(pair.Key, pair.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// These are explicit interface implementations with getters only, so nothing outside the
        /// constructors can change the stored values.
        /// </summary>
        UInt16 IScannedUnitInfo.ProtocolVersion { get { return _protocolVersion; } }

        Boolean IScannedUnitInfo.Mode { get { return _mode; } }

        String IScannedUnitInfo.MacAddress { get { return _macAddress; } }

        byte IScannedUnitInfo.DHCP { get { return _dhcp; } }

        String IScannedUnitInfo.IPAddress { get { return _ipAddress; } }
        String IScannedUnitInfo.SubnetMask { get { return _subnet; } }

        String IScannedUnitInfo.Gateway { get { return _gateway; } }
        Boolean IScannedUnitInfo.DNSEnable { get { return _dnsEnable; } }
        String IScannedUnitInfo.PrimaryDNS { get { return _primaryDns; } }
        String IScannedUnitInfo.SecondaryDNS { get { return _secondaryDns; } }

        UInt16 IScannedUnitInfo.WebPort { get { return _webPort; } }

        String IScannedUnitInfo.ModelName { get { return _modelName; } }

        String IScannedUnitInfo.Name { get { return _name; } }

        String IScannedUnitInfo.SystemName { get { return _systemName; } }

        /// <summary>
        /// This returns the live dictionary, so a caller who adds or removes entries changes this
        /// object's extended parameters.
        /// </summary>
        Dictionary<String, String> IScannedUnitInfo.ExtendedParam { get { return _extendedParam; } }
    }
}
