/*
 * Keeps remote-maintenance settings in one lazily created shared instance: an IP address and
 * subnet mask, a list of address entries, a selected system number and a map from device IP
 * address to an id string. GetPortNo builds a port number by OR-ing the base 49152 with an offset
 * for the traffic type and a device id. The IP overload first looks the id up in the map set by
 * SetRmtMntDictionary and records it for RmtMnt_EquipmentId. The map must therefore be supplied
 * before addresses can yield ports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Helper
{
    /// <summary>
    /// 遠隔保守対応
    /// </summary>
    public class RmtMntManager : INotifyPropertyChanged
    {
        //; ポート番号(0 ～ 49151は特定機能用に割当)
        public enum VxConnectPort : int
        {
            FTP_Command_Port = 21,      //; FTPサーバ コマンド待受ポート
            Command_Port = 50000,       //; VxWinコマンド電文 待受ポート
            FTP_Data_Port = 42236,      //; FTPサーバ データ待受ポート
            HTTP_Port = 80,             //; Webブラウザ用 HTTPサーバ
        }
        /// <summary>
        /// ユーザーマニュアルより
        /// </summary>
        public enum UseConnectPort : int
        {
            /// <summary>
            /// The offsets use bits 10 and 11 above the 0xC000 base. A device id below 1024 never
            /// collides with them, so each traffic type gets its own block of 1024 ports.
            /// </summary>
            Dynamic_Port = 49152, //    //; (0xC000) 各社アプリケーション 標準接続元ポート先頭
            Use_Command_Port = 0,       //; VxWinコマンド電文用     ポート番号下位byte
            Use_FTP_Command_Port = 1024,//; FTPコマンド パケット用 ポート番号下位 byte
            Use_FTP_Data_Port = 2048,   //; FTPデータ パケット用    ポート番号下位 byte
            Use_HTTP_Port = 3072,       //; HTTP パケット用         ポート番号下位 byte
        }

        public enum UseType : int
        {
            Command = 0,     // コマンド発行
            FTP_Command = 1, // FTP  
            FTP_Data = 2,    // データ送信
            HTTP = 3,        // HTTP
        }

        /// <summary>
        /// 各装置のポート番号下位bye 未使用領域
        /// </summary>
        public enum Equipment_Start_Id : int
        {
            Equipment_VX = 0,    //; VX ポート番号下位byte
            Equipment_PM = 50,   //; PM ポート番号下位byte
            Equipment_CT = 100,   //; CT ポート番号下位byte
        }
        /// <summary>
        /// Only sets the starting capacity of the entry list; the list can still grow past it.
        /// </summary>
        public static int DataCount = 10;

        private System.Net.IPAddress RmtMnt_Ip_Confirm_ = System.Net.IPAddress.Parse("0.0.0.0");
        private System.Net.IPAddress RmtMnt_Subnet_Confirm_ = System.Net.IPAddress.Parse("255.255.0.0");

        private List<RmtMntData> rmtMntDataList = new List<RmtMntData>(DataCount);
        private int SelectSystem_ = 0; // 選択システム
        private int EquipmentId_ = 0; // 装置ナンバー

        /// <summary>
        /// Keys are device addresses and values are device ids as text, which GetPortNo parses with
        /// Int32.TryParse. SetRmtMntDictionary keeps the caller's dictionary object, so later
        /// changes the caller makes to it are seen here.
        /// </summary>
        private Dictionary<System.Net.IPAddress, string> dict_ = new Dictionary<System.Net.IPAddress, string>();
        public System.Net.IPAddress RmtMnt_Ip { get { return RmtMnt_Ip_Confirm_; } set { RmtMnt_Ip_Confirm_ = value; } }
        public System.Net.IPAddress RmtMnt_Subnet { get { return RmtMnt_Subnet_Confirm_; } set { RmtMnt_Subnet_Confirm_ = value; } }

        public List<RmtMntData> RmtMntDataList
        {
            get { return rmtMntDataList; }
            set { rmtMntDataList = value; }
        }

        public int SelectSystem { get { return SelectSystem_; } set { SelectSystem_ = value; } }

        public void SetRmtMntDictionary(Dictionary<System.Net.IPAddress, string> src_)
        {
            dict_ = src_;
        }

        public Dictionary<System.Net.IPAddress, string> GetRmtMntDictionary()
        {
            return dict_;
        }
        public int GetPortNo(System.Net.IPAddress ip_addr_, UseType use_type_)
        {
            string value_;
            int _value = 0;
            // Both the lookup and the parse must succeed. An unknown address or non-numeric text
            // makes the method return 0, and EquipmentId_ keeps its previous value.
            var rtn_ = dict_.TryGetValue(ip_addr_, out value_) && Int32.TryParse(value_, out _value);
            // 装置がない場合
            if (rtn_ == true)
            {
                var portStart_ = (int)UseConnectPort.Dynamic_Port; // 常に一定
                int equipment_id_;

                switch (use_type_)
                {
                    case UseType.FTP_Command:
                        equipment_id_ = (int)UseConnectPort.Use_FTP_Command_Port;
                        break;

                    case UseType.FTP_Data:
                        equipment_id_ = (int)UseConnectPort.Use_FTP_Data_Port;
                        break;

                    case UseType.HTTP:
                        equipment_id_ = (int)UseConnectPort.Use_HTTP_Port;
                        break;

                    // UseType.Command lands here, and 0 matches Use_Command_Port, so command
                    // traffic adds no offset.
                    default:
                        equipment_id_ = 0;
                        break;
                }
                // []( ->装置番号 /////////
                portStart_ = portStart_ | equipment_id_ | _value;
                // Only this overload records the id; the int overload leaves RmtMnt_EquipmentId
                // untouched.
                EquipmentId_ = _value;
                return portStart_;
            }
            return 0;
        }

        /// <summary>
        /// Applies the same formula without the lookup. For id 5 and FTP_Data, the result is 49152
        /// | 2048 | 5 = 51205. Ids of 1024 or more overlap the type bits and merge into them.
        /// </summary>
        public int GetPortNo(int id_, UseType use_type_)
        {
            var portStart_ = (int)UseConnectPort.Dynamic_Port; // 常に一定
            int equipment_id_;

            switch (use_type_)
            {
                case UseType.FTP_Command:
                    equipment_id_ = (int)UseConnectPort.Use_FTP_Command_Port;
                    break;

                case UseType.FTP_Data:
                    equipment_id_ = (int)UseConnectPort.Use_FTP_Data_Port;
                    break;

                case UseType.HTTP:
                    equipment_id_ = (int)UseConnectPort.Use_HTTP_Port;
                    break;

                default:
                    equipment_id_ = 0;
                    break;
            }
            // []( ->装置番号 /////////
            portStart_ = portStart_ | equipment_id_ | id_;
            return portStart_;
        }

        /// <summary>
        /// 装置ナンバー
        /// </summary>
        public int RmtMnt_EquipmentId
        {
            get
            {
                return EquipmentId_;
            }
        }

        //³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³ SingleTon ³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³
        private static RmtMntManager Ins_ = null;

        /// <summary>
        /// Public プロパティ
        /// </summary>
        public static RmtMntManager Ins
        {
            get
            {
                // The instance is created on the first read of Ins, and that same object is
                // returned on every later read.
                if (Ins_ != null)
                {
                    return Ins_;
                }
                else
                {
                    return Ins_ = new RmtMntManager();
                }
            }
        }
        /// <summary>
        /// Pairs one address with one mask, both supplied at construction. Changing them later
        /// through the setters raises no notification.
        /// </summary>
        public class RmtMntData : INotifyPropertyChanged
        {
            private System.Net.IPAddress RmtMnt_Ip_ = System.Net.IPAddress.Parse("0.0.0.0");
            public System.Net.IPAddress RmtMnt_Ip { get { return RmtMnt_Ip_; } set { RmtMnt_Ip_ = value; } }

            private System.Net.IPAddress RmtMnt_Subnet_ = System.Net.IPAddress.Parse("255.255.0.0");
            public System.Net.IPAddress RmtMnt_Subnet { get { return RmtMnt_Subnet_; } set { RmtMnt_Subnet_ = value; } }

            public RmtMntData(System.Net.IPAddress ipAddress, System.Net.IPAddress subnetMask)
            {
                RmtMnt_Ip_ = ipAddress;
                RmtMnt_Subnet_ = subnetMask;
            }

            public event PropertyChangedEventHandler PropertyChanged;
            public void NotifyPropertyChanged([CallerMemberName]string propertyName = null)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
