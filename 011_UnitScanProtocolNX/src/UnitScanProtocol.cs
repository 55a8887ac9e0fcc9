/*
 * Builds and parses the UDP datagrams used to find and configure units on the local network.
 * Search, Write and CtrlReq each fill a byte array that ends in a two-byte magic number computed
 * from the local NIC's IPv4 address and the bytes before it. They wrap it in a SendData aimed at
 * the broadcast address and fixed port. Received datagrams enter through AnalyzeMessage, which
 * picks a parser from the first byte. Each parser checks the exact length, unpacks the fields into
 * a string dictionary wrapped in ScannedUnitInfo, and passes it to every callback added through
 * RegisterCallback. Callbacks must be registered before messages arrive to hear about them, and
 * failures surface as a null return or a silently dropped message rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using IUnitScan;

namespace UnitScanProtocol_NX
{
    /// <summary>
    /// The interface members are implemented explicitly, so they are reachable only through an
    /// IUnitScanProtocol reference, not through a UnitScanProtocol variable.
    /// </summary>
    public class UnitScanProtocol : IUnitScanProtocol
    {
        /// <summary>
        /// Callbacks in registration order; each parser notifies them in this order.
        /// </summary>
        private List<IUnitScanCallback> _observers;

        /// <summary>
        /// Request command bytes pair with reply bytes one higher: search 0x90 with report 0x91,
        /// write 0xA0 with ack 0xA1, reset 0xB0 with ack 0xB1.
        /// </summary>
        private const byte _searchCommand = 0x90;
        private const byte _reportCommand = 0x91;
        private const byte _writeCommand = 0xA0;
        private const byte _writeAckCommand = 0xA1;
        private const byte _resetCommand = 0xB0;
        private const byte _resetAckCommand = 0xB1;

        private const uint _searchLength = 0x03;
        /// <summary>
        /// The three accepted report lengths are what tells the models apart in
        /// AnalyzeReportMessage.
        /// </summary>
        private const uint _reportLength_NX100 = 0x36;
        private const uint _reportLength_NX100S = 0x46;
        private const uint _reportLength_N8K = 0x44;
        private const uint _writeLength = 0x4B;
        private const uint _writeAckLength = 0x08;
        private const uint _resetLength = 0x09;
        private const uint _resetAckLength = 0x08;

        /// <summary>
        /// Every request goes to the IPv4 limited broadcast address, so it reaches all hosts on the
        /// local segment rather than one unit.
        /// </summary>
        private const string _ipAddress = "255.255.255.255";
        private const int _portNumber = 0x3A98;
        private const uint _ipv4AddressLength = 0x04;

        public UnitScanProtocol()
        {
            _observers = new List<IUnitScanCallback>();
        }

        /// <summary>
        /// 受け取ったデータのマジックナンバーを計算し返す
        /// </summary>
        /// <param name="ipNICLocal">ローカルにあるネットワークカードのIPv4アドレス</param>
        /// <param name="aryData">受け取ったデータ</param>
        /// <param name="nLength">aryDataのうちマジックナンバー計算に使用する長さ</param>
        /// <returns>マジックナンバー（2バイト長）</returns>
        private static byte[] GetMagicNumber(byte[] ipNICLocal, byte[] aryData, int nLength)
        {
            //マジックナンバー計算
            byte[] tmp = BitConverter.GetBytes(CalcMagicNumber(ipNICLocal, aryData, nLength));

            //リトルエンディアンなら順番を入れ替える
            if (BitConverter.IsLittleEndian)
            {
                // BitConverter yields host order, so on little-endian machines the bytes are
                // swapped to put the high byte first, e.g. 0x1234 becomes {0x12, 0x34}.
                Array.Reverse(tmp);
            }
            return tmp;
        }


        /// <summary>
        /// 受け取ったデータからマジックナンバーを計算し返す
        /// </summary>
        /// <param name="ipNICLocal">ローカルにあるネットワークカードのIPv4アドレス</param>
        /// <param name="aryData">受け取ったデータ</param>
        /// <param name="nLength">aryDataのうちマジックナンバー計算に使用する長さ</param>
        /// <returns>マジックナンバー</returns>
        private static ushort CalcMagicNumber(byte[] ipNICLocal, byte[] aryData, int nLength)
        {
            uint uTotal = 0;

            // Holds the four address bytes followed by the first nLength message bytes, so the
            // checksum depends on which local NIC sends.
            byte[] aryHex = new byte[nLength + _ipv4AddressLength];

            // Copies exactly four bytes; every caller rejects addresses whose length is not 4
            // before getting here.
            Array.Copy(ipNICLocal, 0, aryHex, 0, 0x04);
            Array.Copy(aryData, 0, aryHex, (int)_ipv4AddressLength, nLength);

            uTotal = Convert.ToUInt32(aryHex[0] + aryHex[1] + aryHex[2] + aryHex[3]);
            foreach (byte b in aryHex)
            {
                // The address bytes are folded in again after the seed. Masking keeps the total at
                // or below 65535, so the product stays under about 7.3e8 and never overflows a
                // uint. With seed 371 and first byte 192: (371*11035+192) & 0xFFFF = 4094177 mod
                // 65536 = 30945.
                uTotal = (uint)(uTotal * 11035 + b) & 0xFFFF;
            }

            // The mask guarantees the value fits a ushort, so this conversion cannot throw.
            return Convert.ToUInt16(uTotal);
        }


        /// <summary>
        /// [追記] IPアドレスの文字列をbyte配列に変換する(拡張部分)
        /// </summary>
        /// <param name="addressString">IPアドレスの文字列</param>
        /// <returns>IPアドレスのbyte配列表現</returns>
        private byte[] ConvertAddressStringToByte(string addressString)
        {
            try
            {
                // 文字列をドットで分割して、それぞれを10進数から変換
                string[] strAryAddress = addressString.Split('.');
                byte[] ret = new byte[strAryAddress.Length];
                for (uint i = 0; i < ret.Length; i++)
                {
                    ret[i] = byte.Parse(strAryAddress[i]);
                }
                return ret;
            }
            catch
            {
                // A null string or any part that does not parse as 0 to 255 gives null, and Write
                // then leaves that field as zeros.
                return null;
            }
        }

        #region 電文解析

        /// <summary>
        /// [追記]報告応答受信時の処理
        /// </summary>
        /// <param name="data">受信した報告応答電文</param>
        private void AnalyzeReportMessage(byte[] data)
        {
            bool isNX100 = false;
            bool isNX100S = false;

            // 報告電文の長さが妥当かを確認
            if (data.Length == _reportLength_NX100) //54
            {
                isNX100 = true;
            }
            else if (data.Length == _reportLength_NX100S) //70
            {
                isNX100S = true;
            }
            else if (data.Length != _reportLength_N8K) //68
            {
                // A reply of any other length raises no callback, so the caller sees no answer
                // from that unit.
                return; //強制タイムアウト&リトライ
            }

            // 機器情報のディクショナリを作成
            Dictionary<string, string> infoDict = new Dictionary<string, string>();

            // MODE表示
            if (data[1] == 0x01)
            {
                // Only 0x01 in byte 1 is reported as "true"; any other value becomes "false".
                infoDict.Add("Mode", "true"); 
            }
            else
            {
                infoDict.Add("Mode", "false"); 
            }

            // MACアドレス
            string macAddress = "";
            // Bytes 2 to 7 become 12 uppercase hex digits, e.g. 00 1A 2B 3C 4D 5E gives
            // "001A2B3C4D5E", the form Write and CtrlReq parse back.
            for (int i = 0; i < 6; i++)
            {
                macAddress += (data[2 + i]).ToString("X2");
            }
            infoDict.Add("MacAddress", macAddress);

            // IPアドレスの読み取り
            string ipAddress = "";
            string subnetMask = "";
            string gateway = "";

            // Bytes 8 to 11, 12 to 15 and 16 to 19 become dotted-decimal address, mask and
            // gateway.
            for (int i = 0; i < 4; i++)
            {
                ipAddress += (data[8 + i]).ToString();
                subnetMask += (data[12 + i]).ToString();
                gateway += (data[16 + i]).ToString();

                if (i < 3)
                {
                    ipAddress += ".";
                    subnetMask += ".";
                    gateway += ".";
                }
            }

            infoDict.Add("IPAddress", ipAddress);
            infoDict.Add("SubnetMask", subnetMask);
            infoDict.Add("Gateway", gateway);


            // ユーザー区分名の読み取り
            infoDict.Add("Name", Encoding.GetEncoding("Shift_JIS").GetString(data, 20, 32).TrimEnd('\0'));

            // WebPortの読み取り
            if (BitConverter.IsLittleEndian)
            {
                // The port at offsets 52 and 53 is big-endian, e.g. 0x1F 0x90 gives 8080. The swap
                // is done in place, so the caller's array is changed.
                Array.Reverse(data, 52, 2);
            }
            ushort webPort = BitConverter.ToUInt16(data, 52);
            infoDict.Add("WebPort", webPort.ToString());

            // モデル名の読み取り
            if (isNX100)
            {
                infoDict.Add("ModelName", "NX-100");
            }
            else if (isNX100S)
            {
                infoDict.Add("ModelName", "NX-100S");
            }
            else
            {
                // In the 68-byte report the model name fills offsets 54 to 67 as UTF-8, with
                // trailing NULs removed.
                infoDict.Add("ModelName", Encoding.UTF8.GetString(data, 54, 14).TrimEnd('\0'));
            }

            // UnitInfoインスタンスを作る
            ScannedUnitInfo scannedInfo = new ScannedUnitInfo(infoDict);

            // 観察者に伝える
            foreach (IUnitScanCallback observer in _observers)
            {
                // Observers run synchronously. An exception from one skips the rest and is
                // swallowed by AnalyzeMessage.
                observer.NotifyReport(scannedInfo, this);
            }
        }


        /// <summary>
        /// [追記]書き込み応答受診時の処理
        /// </summary>
        /// <param name="data">受信した書き込み応答電文</param>
        private void AnalyzeWriteAckMessage(byte[] data)
        {
            // 書き込み応答電文の長さが妥当かを確認
            if (data.Length != _writeAckLength) //8
            {
                // An ack of any length other than 8 raises no callback.
                return; //強制タイムアウト&リトライ
            }

            Dictionary<string, string> infoDict = new Dictionary<string, string>();
            UnitScanResult result = UnitScanResult.Error;
            // Status byte to result; any code not listed stays Error.
            switch (data[1])
            {
                case 0x00:
                    result = UnitScanResult.Success;
                    break;
                case 0x11:
                    result = UnitScanResult.AnmatchPassword;
                    break;
                case 0x12:
                    result = UnitScanResult.UnmatchAdmininstrator;
                    break;
                case 0x13:
                    result = UnitScanResult.UnmatchGeneral;
                    break;
            }

            // MACアドレス
            string macAddress = "";
            for (int i = 0; i < 6; i++)
            {
                macAddress += (data[2 + i]).ToString("X2");
            }
            infoDict.Add("MacAddress", macAddress);

            // UnitInfoインスタンスを作る
            ScannedUnitInfo scannedInfo = new ScannedUnitInfo(infoDict);

            // 観察者に伝える
            foreach (IUnitScanCallback observer in _observers)
            {
                observer.NotifyWriteAck(scannedInfo, result, this);
            }
        }


        /// <summary>
        /// [追記]リセット指示応答応答受診時の処理
        /// </summary>
        /// <param name="data">受信したリセット指示応答応答電文</param>
        private void AnalyzeResetAckMessage(byte[] data)
        {
            // リセット応答電文の長さが妥当かを確認
            if (data.Length != _resetAckLength) //8
            {
                return; //強制タイムアウト&リトライ
            }

            Dictionary<string, string> infoDict = new Dictionary<string, string>();
            UnitScanResult result = UnitScanResult.Error;
            // Only 0x00 and 0x01 are recognised; anything else is reported as Error.
            switch (data[1])
            {
                case 0x00:
                    result = UnitScanResult.Success;
                    break;
                case 0x01:
                    result = UnitScanResult.UnmatchPassword;
                    break;
            }

            // MACアドレス
            string macAddress = "";
            for (int i = 0; i < 6; i++)
            {
                macAddress += (data[2 + i]).ToString("X2");
            }
            infoDict.Add("MacAddress", macAddress);

            // UnitInfoインスタンスを作る
            ScannedUnitInfo scannedInfo = new ScannedUnitInfo(infoDict);

            // 観察者に伝える
            foreach (IUnitScanCallback observer in _observers)
            {
                // Only reset acknowledgements are parsed, so the command reported is always Reset.
                observer.NotifyCtrlAck(scannedInfo, CtrlCommand.Reset, result, this);
            }
        }

        #endregion

        /// <summary>
        /// 受信した機器情報報告などのメッセージを解析し、ハンドラに通知する
        /// </summary>
        /// <param name="receiveData">UDPによって受信した機器情報報告のデータ配列</param>
        void IUnitScanProtocol.AnalyzeMessage(byte[] receiveData)
        {
            // Any exception, including an empty array that has no first byte or a failure inside a
            // parser or observer, is swallowed, and the message is dropped.
            try
            {
                switch (receiveData[0])
                {
                    case _reportCommand: //0x91
                        AnalyzeReportMessage(receiveData);
                        break;
                    case _writeAckCommand: //0xA1
                        AnalyzeWriteAckMessage(receiveData);
                        break;
                    case _resetAckCommand: //0xB1
                        AnalyzeResetAckMessage(receiveData);
                        break;
                    default:
                        break; //ありえないが、何か受信した
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// [追記]制御指示要求
        /// </summary>
        /// <param name="ipNICLocal">ローカルにあるネットワークカードのIPv4アドレス</param>
        /// <param name="unitInfo">制御対象の機器情報</param>
        /// <param name="command">リセット&初期化指示のみ対応</param>
        SendData IUnitScanProtocol.CtrlReq(byte[] ipNICLocal, IScannedUnitInfo unitInfo, CtrlCommand command)
        {
            try
            {
                // ローカルIPの長さとコマンドのパターンを確認する
                if (ipNICLocal.Length != 4 || command != CtrlCommand.Reset)
                {
                    return null;
                }

                // Layout: byte 0 command, bytes 1 to 6 target MAC, bytes 7 and 8 magic number.
                byte[] aryData = new byte[9];

                // リセット要求コマンド
                aryData[0] = 0xB0;

                // MACアドレス 2文字ごとにバイトに変換して配置
                for (int i = 0; i < 6; i++)
                {
                    // MacAddress must start with 12 hex digits such as "001A2B3C4D5E". A shorter,
                    // null or non-hex value throws, and the method returns null.
                    aryData[1 + i] = byte.Parse(unitInfo.MacAddress.Substring(i * 2, 2), NumberStyles.HexNumber);
                }

                // マジックナンバー
                byte[] MagicNumber = GetMagicNumber(ipNICLocal, aryData, 7);
                // The checksum covers the local address plus bytes 0 to 6 and is written into the
                // last two bytes.
                Array.Copy(MagicNumber, 0, aryData, 7, MagicNumber.Length);

                return (new SendData(_ipAddress, _portNumber, aryData));
            }
            catch
            {
                return null;
            }
        }

        SendData IUnitScanProtocol.PostReport(byte[] ipNICLocal, IScannedUnitInfo unitInfo)
        {
            return null;
        }

        void IUnitScanProtocol.RegisterCallback(object imple)
        {
            // Objects that do not implement IUnitScanCallback, and callbacks already in the list,
            // are ignored without error.
            if ((imple is IUnitScanCallback) && (!_observers.Contains(imple as IUnitScanCallback)))
            {
                _observers.Add((IUnitScanCallback)imple);
            }
        }

        /// <summary>
        /// 機器情報検索要求の送信データを直接送信できるように作る
        /// </summary>
        /// <param name="ipNICLocal">ローカルにあるネットワークカードのIPv4アドレス</param>
        /// <returns>送信先アドレス、送信ポート番号、および送信データ</returns>
        SendData IUnitScanProtocol.Search(byte[] ipNICLocal)
        {
            try
            {
                if (ipNICLocal.Length != 4)
                {
                    return null;
                }

                // Layout: byte 0 command, bytes 1 and 2 magic number computed over the local
                // address plus the command byte.
                byte[] aryData = new byte[3];

                // 機器情報検索要求コマンド
                aryData[0] = _searchCommand;

                // マジックナンバー
                byte[] MagicNumber = GetMagicNumber(ipNICLocal, aryData, 1);
                Array.Copy(MagicNumber, 0, aryData, 1, MagicNumber.Length);

                return (new SendData(_ipAddress, _portNumber, aryData));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// [追記]変更指示要求の送信データを直接送信できるように作る
        /// </summary>
        /// <param name="ipNICLocal">ローカルにあるネットワークカードのIPv4アドレス</param>
        /// <param name="unitInfo">継電器機器情報</param>
        /// <returns>送信先アドレス、送信ポート番号、および送信データ</returns>
        SendData IUnitScanProtocol.Write(byte[] ipNICLocal, IScannedUnitInfo unitInfo)
        {
            try
            {
                if (ipNICLocal.Length != 4)
                {
                    return null;
                }

                // Layout: 0 command, 1 to 6 MAC, 7 to 10 IP, 11 to 14 mask, 15 to 18 gateway, 19
                // to 50 name, 51 to 70 time, 71 and 72 web port, 73 and 74 magic number. Unfilled
                // bytes stay zero.
                byte[] aryData = new byte[75];

                // 変更指示要求コマンド
                aryData[0] = 0xA0; // NX

                // MACアドレスの文字列
                for (int i = 0; i < 6; i++)
                {
                    aryData[1 + i] = byte.Parse(unitInfo.MacAddress.Substring(i * 2, 2), NumberStyles.HexNumber);
                }

                // IPアドレス
                byte[] converted = ConvertAddressStringToByte(unitInfo.IPAddress);
                if (converted != null)
                {
                    // A four-part address fills its four bytes. A null result leaves zeros there,
                    // and the request is still built.
                    Array.Copy(converted, 0, aryData, 7, converted.Length);
                }

                // SubnetMask
                converted = ConvertAddressStringToByte(unitInfo.SubnetMask);
                if (converted != null)
                {
                    Array.Copy(converted, 0, aryData, 11, converted.Length);
                }

                // Gateway
                converted = ConvertAddressStringToByte(unitInfo.Gateway);
                if (converted != null)
                {
                    Array.Copy(converted, 0, aryData, 15, converted.Length);
                }

                // ユーザ区分名
                // A Shift_JIS name longer than the 32-byte field is cut after its last whole
                // character that fits, so it does not spill into the time field.
                Encoding.GetEncoding("Shift_JIS").GetEncoder().Convert(unitInfo.Name.ToCharArray(), 0, unitInfo.Name.Length,
                    aryData, 19, 32, true, out _, out _, out _);

                // "yyyy/MM/dd HH:mm:ss" is 19 ASCII bytes, so it fits the 20-byte field with a
                // trailing zero. The invariant culture keeps the slash and colon whatever the
                // current culture.
                byte[] timeAry = Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
                Array.Copy(timeAry, 0, aryData, 51, timeAry.Length);

                // Bytes are swapped to big-endian on little-endian hosts, the same order
                // AnalyzeReportMessage reads the port in.
                byte[] snum = BitConverter.GetBytes(unitInfo.WebPort);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(snum);
                }
                Array.Copy(snum, 0, aryData, 71, snum.Length);

                // マジックナンバー
                byte[] MagicNumber = GetMagicNumber(ipNICLocal, aryData, 73);
                // The checksum covers every byte before it, including the time and port, so it
                // must be computed after all other fields are written.
                Array.Copy(MagicNumber, 0, aryData, 73, MagicNumber.Length);

                return (new SendData(_ipAddress, _portNumber, aryData));
            }
            catch
            {
                // A null unitInfo, a null Name or a malformed MacAddress ends up here, and the
                // caller gets null instead of a datagram.
                return null;
            }
        }
    }
}
