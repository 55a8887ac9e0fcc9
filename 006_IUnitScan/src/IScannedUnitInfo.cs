using System;
using System.Collections.Generic;


namespace IUnitScan
{
    /// <summary>
    /// ユニットスキャン結果
    /// 上位デバイスや同等製品から送られて来たスキャン結果
    /// 自分（ユニットスキャンを行った側の手持ちの情報）とは異なっている
    /// ユニットスキャン結果情報
    /// </summary>
    public interface IScannedUnitInfo
    {
        /// <summary>
        /// プロトコルバージョン
        /// 0以上1000未満では、ユニットスキャン通信でのパケットは共通フォーマット
        /// パケット記載のパラメータの個数はこのプロトコルバージョンが示す参照先比率値より小さい場合はスキャン対象として除外する
        /// また、参照先比比率値よりパラメータが大きい場合、受信したパケットに対応したフォーマットでパースするため、パケットチェックは行わない
        /// 主に第5項「機能」のパラメータを利用する場合は1000以上に設定したプロトコルバージョンを利用する
        /// </summary>
        UInt16 ProtocolVersion { get; }

        /// <summary>
        /// モード
        /// 設定モードならTrue
        /// 動作モードならFalse
        /// </summary>
        Boolean Mode { get; }

        /// <summary>
        /// MACアドレス
        /// 指定するサイズは12文字
        /// </summary>
        String MacAddress { get; }

        /// <summary>
        /// DHCP
        /// 0: カスタム、1: DHCP、2: BOOTP
        /// </summary>
        byte DHCP { get; }

        /// <summary>
        /// IPアドレス
        /// </summary>
        String IPAddress { get; }

        /// <summary>
        /// サブネットマスク
        /// </summary>
        String SubnetMask { get; }

        /// <summary>
        /// デフォルトゲートウェイ
        /// </summary>
        String Gateway { get; }

        /// <summary>
        /// DNS設定
        /// </summary>
        Boolean DNSEnable { get; }

        /// <summary>
        /// プライマリDNSサーバ
        /// </summary>
        String PrimaryDNS { get; }

        /// <summary>
        /// セカンダリDNSサーバ
        /// </summary>
        String SecondaryDNS { get; }

        /// <summary>
        /// WEB/HTTPポート番号
        /// 0-65535
        /// </summary>
        UInt16 WebPort { get; }

        /// <summary>
        /// モデル名
        /// </summary>
        String ModelName { get; }

        /// <summary>
        /// ホスト名
        /// </summary>
        String Name { get; }

        /// <summary>
        /// システム名
        /// </summary>
        String SystemName { get; }

        /// <summary>
        /// 拡張パラメータ
        /// </summary>
        Dictionary<String, String> ExtendedParam { get; }
    }
}
