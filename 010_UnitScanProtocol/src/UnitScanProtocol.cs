/*
 * Builds request frames and parses reply frames for a broadcast protocol that finds units on a
 * network, rewrites their address settings and sends them control commands. Search, Write and
 * CtrlReq each lay out four identifier bytes, two version bytes, a command byte, a body and a
 * two-byte big-endian check value mixed with the sender's local IPv4 address, then return the
 * frame with the broadcast address and port for the caller to send. Received frames go to
 * AnalyzeMessage, which checks identifier and version, then picks one of three parsers by the
 * command byte at offset 6. Each parser reads fixed offsets into a key/value ScannedUnitInfo and
 * passes it to the callbacks added through RegisterCallback. Exceptions during building or parsing
 * are swallowed, so a request comes back null and a bad reply is dropped.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System;

namespace UnitScanProtocol
{
    public class UnitScanProtocol
        : IUnitScan.IUnitScanProtocol
    {
        /// <summary>
        /// Callbacks are notified in the order they were registered, and each one is notified once
        /// per parsed reply.
        /// </summary>
        private List<IUnitScan.IUnitScanCallback> _observers;               //  監視者

        /// <summary>
        /// Every frame in both directions starts with these four bytes, and AnalyzeMessage drops
        /// any frame whose first four bytes differ.
        /// </summary>
        private static readonly byte[] _identifier = { 0x9F, 0x38, 0xA5, 0x81 };    //  識別子（固定）
        /// <summary>
        /// Written at offsets 4 and 5 of each request, and read as a little-endian number when a
        /// reply's version is checked.
        /// </summary>
        private static readonly byte[] _protocolVersion = { 1, 1 };    //プロトコルバージョン

        private const byte _searchCommand = 0x90;                           //  検索コマンド
        private const byte _reportCommand = 0x91;                           //  レポート応答コマンド
        private const byte _writeCommand = 0xA0;                            //  書込みコマンド
        private const byte _writeAckCommand = 0xA1;                         //  書込み応答コマンド
        private const byte _ctrlCommand = 0xB0;                             //  制御コマンド
        private const byte _ctrlAckCommand = 0xB1;                          //  制御応答コマンド

        /// <summary>
        /// Each length counts the whole frame, including the two check bytes at its end on
        /// requests; for example, a search frame is 7 header bytes plus 2 check bytes, giving 9.
        /// </summary>
        private const uint _searchLength = 9;                               //  検索メッセージ長
        private const uint _reportLength = 134;                             //  検索応答メッセージ長
        private const uint _writeLength = 102;                               //  書込みメッセージ長
        private const uint _writeAckLength = 14;                             //  書込み応答メッセージ長
        private const uint _ctrlLength = 16;                                //  制御メッセージ長
        private const uint _ctrlAckLength = 15;                             //  制御応答メッセージ長

        /// <summary>
        /// All requests go to the limited broadcast address, so any unit on the local segment can
        /// receive them.
        /// </summary>
        private const string _ipAddress = "255.255.255.255";                //  送信先IPアドレス
        private const int _portNumber = 35286;                              //  送信先ポート番号
        private const uint _ipv4AddressLength = 4;                          //  IPv4アドレス長

        public UnitScanProtocol()
        {
            _observers = new List<IUnitScan.IUnitScanCallback>();
        }

        //  マジックナンバー取得（2byte）
        private static byte[] GetMagicNumber(byte[] ipNICLocal, byte[] aryData, int nLength)
        {
            // BitConverter yields the ushort in machine order, and the reversal below makes it
            // big-endian on little-endian hosts, so the high byte is written first.
            byte[] aryMagicBytes = BitConverter.GetBytes(CalcMagicNumber(ipNICLocal, aryData, nLength));
            if (BitConverter.IsLittleEndian == true)
            {
                Array.Reverse(aryMagicBytes);
            }
            return aryMagicBytes;
        }
        //  マジックナンバー計算（2byte）
        private static ushort CalcMagicNumber(byte[] ipNICLocal, byte[] aryData, int nLength)
        {
            // The local address comes first in the buffer, so the same frame gives a different
            // check value on each sending interface.
            byte[] target = new byte[nLength + 4];
            Array.Copy(ipNICLocal, 0, target, 0, 4);
            Array.Copy(aryData, 0, target, 4, nLength);

            uint Calc = Convert.ToUInt32(target[0] + target[1] + target[2] + target[3]);

            foreach (byte item in target)
            {
                // Masking to 16 bits each step keeps Calc at most 65535, so Calc*11035 stays below
                // the uint limit and the final ToUInt16 can't overflow.
                Calc = ((Calc * 11035 + item) & 0x0ffff);
            }

            return Convert.ToUInt16(Calc);
        }

        //  IPアドレス変換
        private byte[] ConvertAddressStringToByte(string addressString)
        {
            try
            {
                // Any number of dot-separated parts is accepted; a part that isn't a number from 0
                // to 255 makes byte.Parse throw, and the catch returns null.
                string[] splitString = addressString.Split('.');
                Byte[] bytes = new Byte[splitString.Length];
                for (uint i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = byte.Parse(splitString[i]);
                }
                return bytes;
            }
            catch
            {
                return null;
            }
        }
        //  レポート受信メッセージ解析
        private void AnalyzeReportMessage(byte[] data)
        {
            // Only a reply of exactly 134 bytes is parsed. Its layout is: 7 mode, 8-13 MAC, 14
            // DHCP, 15-18 IP, 19-22 mask, 23-26 gateway, 27 DNS flag, 28-35 two DNS servers, 36-37
            // web port, then three 32-byte names.
            if (data.Length != UnitScanProtocol._reportLength)
            {
                return;
            }

            Dictionary<string, string> pairs = new Dictionary<string, string>();

            //  通信モード
            if (data[7] == 0x01)
            {
                // Only the byte value 1 gives "true"; any other value gives "false".
                pairs.Add("Mode", "true");
            }
            else
            {
                pairs.Add("Mode", "false");
            }

            //  MACアドレス
            string mac = "";
            for (int i = 0; i < 6; i++)
            {
                // The MAC becomes 12 upper-case hex digits with no separators, which is the form
                // CtrlReq and Write parse back.
                mac += data[8 + i].ToString("X2");
            }
            pairs.Add("MacAddress", mac);

            //  DHCP
            pairs.Add("DHCP", data[14].ToString("X2"));

            string ipaddress = "";
            string subnetmask = "";
            string gateway = "";
            string primaryDNS = "";
            string secondaryDNS = "";

            for (int i = 0; i < 4; i++)
            {
                //  IPアドレス
                ipaddress += data[15 + i].ToString();

                //  サブネットマスク
                subnetmask += data[19 + i].ToString();

                //  ゲートウェイ
                gateway += data[23 + i].ToString();

                //  DNS
                primaryDNS += data[28 + i].ToString();
                secondaryDNS += data[32 + i].ToString();
                if (i < 3)
                {
                    ipaddress += ".";
                    subnetmask += ".";
                    gateway += ".";
                    primaryDNS += ".";
                    secondaryDNS += ".";
                }
            }
            pairs.Add("IPAddress", ipaddress);
            pairs.Add("SubnetMask", subnetmask);
            pairs.Add("Gateway", gateway);

            if (data[27] == 0x01)
            {
                pairs.Add("DNSEnable", "true");
            }
            else
            {
                pairs.Add("DNSEnable", "false");
            }
            pairs.Add("PrimaryDNS", primaryDNS);
            pairs.Add("SecondaryDNS", secondaryDNS);

			// The port sits big-endian at offsets 36-37. Reversing it in place changes the
			// caller's receiveData array, so reading those bytes again after this point gives them
			// swapped.
			if (BitConverter.IsLittleEndian == true)
			{
                Array.Reverse(data, 36, 2);
                
            }

			// Retrieves uint16 in Bigendian
			UInt16 webport = BitConverter.ToUInt16(data, 36);


            pairs.Add("WebPort", webport.ToString());
            // The three name fields are zero-padded; TrimEnd removes the padding. The model name
            // is read as UTF-8 and the other two with code page 932, and a failure to get that
            // encoding is caught in AnalyzeMessage.
            pairs.Add("ModelName", Encoding.UTF8.GetString(data, 38, 32).TrimEnd('\0'));
            pairs.Add("Name", Encoding.GetEncoding(932).GetString(data, 70, 32).TrimEnd('\0'));
            pairs.Add("SystemName", Encoding.GetEncoding(932).GetString(data, 102, 32).TrimEnd('\0'));

            IUnitScan.ScannedUnitInfo scanned = new IUnitScan.ScannedUnitInfo(pairs);
            foreach (IUnitScan.IUnitScanCallback callback in _observers)
            {
                callback.NotifyReport(scanned, this);
            }
        }

        //  書込み応答メッセージ解析
        private void AnalyzeWriteAckMessage(byte[] data)
        {
            // A write reply is exactly 14 bytes: result code at 7 and MAC at 8-13.
            if (data.Length != UnitScanProtocol._writeAckLength)
            {
                return;
            }

            Dictionary<string, string> pairs = new Dictionary<string, string>();
            // Result codes 0x00, 0x01 and 0x11 map to their own values; any other code is reported
            // as InvalidArgument.
            IUnitScan.UnitScanResult result = IUnitScan.UnitScanResult.InvalidArgument;

            //  結果
            byte resultCode = data[7];
            switch (resultCode)
            {
                case 0x00:
                    result = IUnitScan.UnitScanResult.Success;
                    break;
                case 0x01:
                    result = IUnitScan.UnitScanResult.DHCPAddress;
                    break;
                case 0x11:
                    result = IUnitScan.UnitScanResult.Duplication;
                    break;
                default:
                    result = IUnitScan.UnitScanResult.InvalidArgument;
                    break;
            }

            //  MACアドレス
            string mac = "";
            for (int i = 0; i < 6; i++)
            {
                mac += data[8 + i].ToString("X2");
            }
            pairs.Add("MacAddress", mac);

            IUnitScan.ScannedUnitInfo scanned = new IUnitScan.ScannedUnitInfo(pairs);
            foreach (IUnitScan.IUnitScanCallback callback in _observers)
            {
                callback.NotifyWriteAck(scanned, result, this);
            }
        }
        //  リセット応答メッセージ解析
        private void AnalyzeResetAckMessage(byte[] data)
        {
            // A control reply is exactly 15 bytes: command echo at 7, result at 8, MAC at 9-14.
            if (data.Length != UnitScanProtocol._ctrlAckLength)
            {
                return;
            }

            IUnitScan.CtrlCommand cmd = IUnitScan.CtrlCommand.Reset;

            //  コマンド
            byte dataCmd = data[7];
            // Unlike the result code, an unknown command byte stops parsing, so no callback hears
            // about that reply.
            switch (dataCmd)
            {
                case 0x00:
                    cmd = IUnitScan.CtrlCommand.Reset;
                    break;
                case 0x01:
                    cmd = IUnitScan.CtrlCommand.OperationChange;
                    break;
                case 0x02:
                    cmd = IUnitScan.CtrlCommand.Blink;
                    break;
                default:
                    //  無効コマンドの場合は即抜ける
                    return;
            }

            Dictionary<string, string> pairs = new Dictionary<string, string>();
            IUnitScan.UnitScanResult result = IUnitScan.UnitScanResult.InvalidArgument;

            //  結果
            byte resultCode = data[8];
            switch (resultCode)
            {
                case 0x00:
                    result = IUnitScan.UnitScanResult.Success;
                    break;
                case 0x01:
                    result = IUnitScan.UnitScanResult.NoAnswer;
                    break;
                default:
                    result = IUnitScan.UnitScanResult.InvalidArgument;
                    break;
            }

            //  MACアドレス
            string mac = "";
            for (int i = 0; i < 6; i++)
            {
                mac += data[9 + i].ToString("X2");
            }
            pairs.Add("MacAddress", mac);

            IUnitScan.ScannedUnitInfo scanned = new IUnitScan.ScannedUnitInfo(pairs);
            foreach (IUnitScan.IUnitScanCallback callback in _observers)
            {
                callback.NotifyCtrlAck(scanned, cmd, result, this);
            }
        }

		void IUnitScan.IUnitScanProtocol.AnalyzeMessage(byte[] receiveData)
        {
            // A frame shorter than 7 bytes, or a null one, throws on indexing; the catch below
            // turns that into a silent drop.
            try
            {
                //  先頭から4byteの一致チェック
                for (int i = 0; i < UnitScanProtocol._identifier.Length; i++)
                {
                    if (receiveData[i] != UnitScanProtocol._identifier[i])
                    {
                        return;
                    }
                }

				// プロトコルバージョン情報チェック
				UInt32 receiveVersion = 0;
				// Holds the shift, 8 times the byte index, so byte 4 lands in bits 0-7 and byte 5
				// in bits 8-15.
				int tmpshit = 0;
				UInt32 tmpData = 0;
                UInt32 currentVersion = 0;
                UInt32 tmpCurrentVersion = 0;
				// Little-endian
				for (int i = 0; i < UnitScanProtocol._protocolVersion.Length; i++)
				{
					tmpshit = 8 * i;

					tmpData = receiveData[UnitScanProtocol._identifier.Length + i];
					tmpData &= 0xFF;
					receiveVersion |= ((tmpData & 0xFF) << tmpshit);

                    tmpCurrentVersion = UnitScanProtocol._protocolVersion[i];
                    tmpCurrentVersion &= 0xFF;
                    currentVersion |= ((tmpCurrentVersion & 0xFF) << tmpshit);

                }
                // Both versions are built the same little-endian way; with the local {1,1} giving
                // 257, a reply carrying {0,1} (256) is accepted and one carrying {2,1} (258) is
                // dropped.
                if (receiveVersion > currentVersion)
                {
					return;
				}

                //  コマンドの判定
                switch (receiveData[6])
                {
                    case UnitScanProtocol._reportCommand:       //  検索応答
                        this.AnalyzeReportMessage(receiveData);
                        break;
                    case UnitScanProtocol._writeAckCommand:     //  書込み応答
                        this.AnalyzeWriteAckMessage(receiveData);
                        break;
                    case UnitScanProtocol._ctrlAckCommand:      //  制御応答
                        this.AnalyzeResetAckMessage(receiveData);
                        break;
                    default:        //  存在しないコマンドは無視
                        break;
                }
            }
            catch
            {
                //  例外が発生したら捨てる
            }
        }

        /// <summary>
        /// Builds the 16-byte control frame: command code at 7, target MAC at 8-13, check value at
        /// 14-15 over the first 14 bytes.
        /// </summary>
        IUnitScan.SendData IUnitScan.IUnitScanProtocol.CtrlReq(
            byte[] ipNICLocal,
            IUnitScan.IScannedUnitInfo unitInfo, IUnitScan.CtrlCommand command)
        {
            try
            {
                //  アドレスチェック
                if (ipNICLocal.Length != UnitScanProtocol._ipv4AddressLength)
                {
                    return null;
                }

                byte[] retProtocolMessage = new byte[UnitScanProtocol._ctrlLength];

                //  識別子コピー
                Array.Copy(UnitScanProtocol._identifier, 0, retProtocolMessage, 0,
                    UnitScanProtocol._identifier.Length);

                //  プロトコルバージョン設定
                Array.Copy(UnitScanProtocol._protocolVersion, 0, retProtocolMessage, 
                    UnitScanProtocol._identifier.Length, UnitScanProtocol._protocolVersion.Length);

                //  制御コマンド
                retProtocolMessage[6] = UnitScanProtocol._ctrlCommand;

                // Reset and any unlisted command value are both sent as code 0x00.
                switch (command)
                {
                    case IUnitScan.CtrlCommand.OperationChange:
                        retProtocolMessage[7] = 0x01;
                        break;
                    case IUnitScan.CtrlCommand.Blink:
                        retProtocolMessage[7] = 0x02;
                        break;
                    case IUnitScan.CtrlCommand.Reset:
                    default:
                        retProtocolMessage[7] = 0x00;
                        break;
                }

                //  文字列⇒バイト列変換（こんなことやってられるか！！！）
                for (int i = 0; i < 6; i++)
                {
                    // MacAddress has to begin with 12 hex digits and no separators; a shorter or
                    // non-hex string throws, and the method returns null.
                    retProtocolMessage[i + 8] =
                        byte.Parse(unitInfo.MacAddress.Substring(i * 2, 2),
                        System.Globalization.NumberStyles.HexNumber);
                }

                //  マジックナンバー付与
                Byte[] aryMagicNum = GetMagicNumber(ipNICLocal, retProtocolMessage, 14);
                Array.Copy(aryMagicNum, 0, retProtocolMessage,
                    14, aryMagicNum.Length);

                //  送信先と一緒にPDUを返す
                return new IUnitScan.SendData(UnitScanProtocol._ipAddress, UnitScanProtocol._portNumber, retProtocolMessage);


            }
            catch
            {
                //  例外が発生したら捨てる
                return null;
            }
        }

        IUnitScan.SendData IUnitScan.IUnitScanProtocol.PostReport(
            byte[] ipNICLocal, 
            IUnitScan.IScannedUnitInfo unitInfo)
        {
            return null;
        }

        /// <summary>
        /// Objects that don't implement the callback interface are ignored, and so is a second
        /// registration of an object already in the list, as judged by Equals.
        /// </summary>
        void IUnitScan.IUnitScanProtocol.RegisterCallback(object imple)
        {
            if (imple is IUnitScan.IUnitScanCallback
                && _observers.Contains(imple) == false)
            {
                _observers.Add((imple as IUnitScan.IUnitScanCallback));
            }
        }

		/// <summary>
		/// Builds the 9-byte search frame: header, command 0x90 at 6, and the check value over
		/// those 7 bytes at 7-8.
		/// </summary>
		IUnitScan.SendData IUnitScan.IUnitScanProtocol.Search(byte[] ipNICLocal)
        {
            try
            {
                //  アドレスチェック
                if (ipNICLocal.Length != UnitScanProtocol._ipv4AddressLength)
                {
                    return null;
                }

                byte[] retProtocolMessage = new byte[UnitScanProtocol._searchLength];

                //  識別子コピー
                Array.Copy(UnitScanProtocol._identifier, 0, retProtocolMessage, 0,
                    UnitScanProtocol._identifier.Length);

                //  プロトコルバージョン設定
                Array.Copy(UnitScanProtocol._protocolVersion, 0, retProtocolMessage,
                    UnitScanProtocol._identifier.Length, UnitScanProtocol._protocolVersion.Length);

                //  検索コマンド
                retProtocolMessage[6] = UnitScanProtocol._searchCommand;
                
                //  マジックナンバー付与
                Byte[] aryMagicNum = GetMagicNumber(ipNICLocal, retProtocolMessage, 7);
                Array.Copy(aryMagicNum, 0, retProtocolMessage, 
                    7, aryMagicNum.Length);

                //  送信先と一緒にPDUを返す
                return new IUnitScan.SendData(UnitScanProtocol._ipAddress, UnitScanProtocol._portNumber, retProtocolMessage);

                
            }
            catch
            {
                //  例外が発生したら捨てる
                return null;
            }
        }

        /// <summary>
        /// Builds the 102-byte write frame. Its layout differs from the report: MAC at 7-12, DHCP
        /// at 13, four 4-byte addresses at 14-33 with no DNS flag byte, port at 34-35, names at
        /// 36-99, check value at 100-101.
        /// </summary>
        IUnitScan.SendData IUnitScan.IUnitScanProtocol.Write(
            byte[] ipNICLocal, 
            IUnitScan.IScannedUnitInfo unitInfo)
        {
            try
            {
                //  アドレスチェック
                if (ipNICLocal.Length != UnitScanProtocol._ipv4AddressLength)
                {
                    return null;
                }

                byte[] retProtocolMessage = new byte[UnitScanProtocol._writeLength];

                //  識別子コピー
                Array.Copy(UnitScanProtocol._identifier, 0, retProtocolMessage, 0,
                    UnitScanProtocol._identifier.Length);

                //  プロトコルバージョン設定
                Array.Copy(UnitScanProtocol._protocolVersion, 0, retProtocolMessage,
                    UnitScanProtocol._identifier.Length, UnitScanProtocol._protocolVersion.Length);

                //  書込みコマンド
                retProtocolMessage[6] = UnitScanProtocol._writeCommand;

                //  文字列⇒バイト列変換（こんなことやってられるか！！！）
                for (int i = 0; i < 6; i++)
                {
                    retProtocolMessage[i + 7] =
                        byte.Parse(unitInfo.MacAddress.Substring(i * 2, 2),
                        System.Globalization.NumberStyles.HexNumber);
                }
                // The DHCP byte is copied as given, with no mapping.
                retProtocolMessage[13] = unitInfo.DHCP;

                //  IPアドレス
                Byte[] aryData = ConvertAddressStringToByte(unitInfo.IPAddress);
                // An address string that fails to convert leaves its four bytes at zero instead of
                // failing the whole request.
                if (aryData != null)
                {
                    Array.Copy(aryData, 0, retProtocolMessage,
                       14, aryData.Length);
                }

                //  サブネットマスク
                aryData = ConvertAddressStringToByte(unitInfo.SubnetMask);
                if (aryData != null)
                {
                    Array.Copy(aryData, 0, retProtocolMessage,
                       18, aryData.Length);
                }


                //  ゲートウェイ
                aryData = ConvertAddressStringToByte(unitInfo.Gateway);
                if (aryData != null)
                {
                    Array.Copy(aryData, 0, retProtocolMessage,
                       22, aryData.Length);
                }

                //  プライマリDNS
                aryData = ConvertAddressStringToByte(unitInfo.PrimaryDNS);
                if (aryData != null)
                {
                    Array.Copy(aryData, 0, retProtocolMessage,
                       26, aryData.Length);
                }

                //  セカンダリDNS
                aryData = ConvertAddressStringToByte(unitInfo.SecondaryDNS);
                if (aryData != null)
                {
                    Array.Copy(aryData, 0, retProtocolMessage,
                       30, aryData.Length);
                }

                //  Web port
                aryData = BitConverter.GetBytes(unitInfo.WebPort);
                // The port is written big-endian, matching how AnalyzeMessage's report parser
                // reads offsets 36-37.
                if (BitConverter.IsLittleEndian == true)
                {
                    Array.Reverse(aryData);
                }

                Array.Copy(aryData, 0, retProtocolMessage,
                   34, aryData.Length);


                //  Name
                // Name has 32 bytes at 36 to 67. A longer name is cut after its last whole
                // character that fits, so it neither spills into SystemName nor splits a character.
                System.Text.Encoding.GetEncoding(932).GetEncoder().Convert(unitInfo.Name.ToCharArray(), 0, unitInfo.Name.Length,
                   retProtocolMessage, 36, 32, true, out _, out _, out _);

                //  SystemName
                // SystemName has 32 bytes at 68 to 99, cut like Name, so it stays clear of the
                // checksum bytes.
                System.Text.Encoding.GetEncoding(932).GetEncoder().Convert(unitInfo.SystemName.ToCharArray(), 0, unitInfo.SystemName.Length,
                   retProtocolMessage, 68, 32, true, out _, out _, out _);


                //  マジックナンバー付与
                Byte[] aryMagicNum = GetMagicNumber(ipNICLocal, retProtocolMessage, 100);
                Array.Copy(aryMagicNum, 0, retProtocolMessage,
                    100, aryMagicNum.Length);

                //  送信先と一緒にPDUを返す
                return new IUnitScan.SendData(UnitScanProtocol._ipAddress, UnitScanProtocol._portNumber, retProtocolMessage);
            }
            catch
            {
                //  例外が発生したら捨てる
                return null;
            }
        }

    }
}
