/*
 * Builds request payloads and parses replies for maintenance commands on test-injection impedance
 * zones, per-zone fault thresholds, fault history and the fault-detection state. On the way out,
 * each sendDataBuild packs its input as big-endian 16-bit fields, often as a 16-bit count followed
 * by fixed-length records, and hands the payload to createSendData with the command's type. On the
 * way back, each receiveDataParser wraps the ResponseData in its nested ReceiveCmd, whose
 * constructor maps the reply code and decodes the payload. The parser logs that result and turns
 * an unacceptable one into null. ImpedanceInfo (8-byte records) and ThresholdInfo (6-byte records)
 * each serialize one record and parse one from a buffer, advancing an index passed by ref so the
 * reply constructors can walk a list of records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace MelraRel.Remote.Data {
    /// <summary>コマンドデータ管理</summary>
    public partial class CmdBuilder {
        #region MentImpGetState テスト注入用高インピーダンスゾーン情報
        /// <summary>テスト注入用高インピーダンスゾーン情報状態取得コマンドで使用する</summary>
        public partial class MentImpGetState : CmdBase, ISendCmd, IReceiveCmd<MentImpGetState.ReceiveCmd> {
            /// <summary>受信データパーサー</summary>
            /// <param name="response">受信データ</param>
            /// <returns>パース後の受信データ[成功:パース後の受信データ, 失敗:null]</returns>
            public ReceiveCmd receiveDataParser(ResponseData response) {
                // Stays null when no response is given; the ReceiveCmd constructor dereferences
                // its argument without checking, so this guard turns a missing response into a
                // null result instead of an exception.
                ReceiveCmd receiveCmd = null;

                if (response != null) {
                    receiveCmd = new ReceiveCmd(response);
                }

                // The reply is logged through ReceiveCmd.ToString before it is judged, so a
                // rejected reply still leaves its code in the detail log.
                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);

                // Only success passes; a null response or any other code is logged as a parser
                // error and handed back as null, so callers test the return value for null rather
                // than reading ResponseCode.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success) {
                    Log.DetailLog.Write("MentImpGetState Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");

                    receiveCmd = null;
                }

                return receiveCmd;
            }

            /// <summary>受信データ</summary>
            public class ReceiveCmd {
                /// <summary>レスポンスコード</summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>ゾーン状態</summary>
                public ushort State { get; set; }

                /// <summary>コンストラクタ</summary>
                /// <param name="receiveData">受信データ</param>
                public ReceiveCmd(ResponseData receiveData) {
                    // The raw reply is kept so ToString can add it to the log when detail logging
                    // is on.
                    this.ResponseData = receiveData;
                    // Starts as other, so a reply that is not normal, or whose payload is shorter
                    // than the 2-byte state, is rejected by the parser.
                    this.ResponseCode = eResponseCode.other;

                    // The length test protects BitConverter.ToInt16, which reads two bytes from
                    // offset 0 and would throw on a shorter payload; any bytes after the state are
                    // ignored.
                    if (receiveData.Response == (ushort)eResponseCmd.normal && this.ResponseData.PayloadData.Length >= 2) {
                        byte[] readBuff = this.ResponseData.PayloadData;

                        // The state arrives big-endian; ToInt16 reads it in host order and
                        // NetworkToHostOrder swaps it back, so bytes 01 02 give 0x0102 = 258. The
                        // ushort cast keeps values above 32767 from turning negative.
                        this.State = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(readBuff, 0));

                        this.ResponseCode = eResponseCode.success;
                    }
                }

                /// <summary>レスポンスコード</summary>
                public enum eResponseCode {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>その他エラー</summary>
                    other
                };

                /// <summary>レスポンスデータ</summary>
                public ResponseData ResponseData { get; set; }

                /// <summary>文字列取得</summary>
                /// <returns>文字列</returns>
                public override string ToString() {
                    StringBuilder sb = new StringBuilder();

                    // The code is always written; the raw ResponseData is appended only while the
                    // DetailLogOutput setting is on, which keeps normal logs short.
                    sb.Append("Ret=" + this.ResponseCode);

                    if (PcDataSetting.Instance.DetailLogOutput == true) {
                        sb.Append(",ResData=" + this.ResponseData);
                    }

                    return sb.ToString();
                }
            }
        }
        #endregion テスト注入用高インピーダンスゾーン情報
        #region テスト注入用高インピーダンスゾーン情報クラス
        /// <summary>テスト注入用高インピーダンスゾーン情報</summary>
        public class ImpedanceInfo {
            /// <summary>ゾーン番号(1～1023, 高インピーダンスモード制約の為PCは2while設定値を入れる)</summary>
            public ushort ZoneNo { get; set; }
            /// <summary>ゾーン状態(RW)</summary>
            /// <remarks>コマンドはRWだがPCは全て新規注入ゾーンとする為Readのみとする</remarks>
            public ushort State { get; set; }
            /// <summary>インピーダンス値(RW)</summary>
            /// <remarks>コマンドはRWだがPCは全て新規注入ゾーンとする為Readのみとする、可変長フィールドだが00000000の時は見つからなかったと判定する</remarks>
            public String Value { get; set; }
            /// <summary>有効/無効</summary>
            /// <remarks>PCは新規注入ゾーンのみをデータ格納するようにしている為、自分自身が無効となる事が無いようにTrueで初期化する</remarks>
            public bool IsEnable { get; set; }
            
            /// <summary>1データ分長(Byte)</summary>
            public static int RecordLen {
                get {
                    // One record is 8 bytes: a 16-bit zone number, a 16-bit state and a 4-byte
                    // float value. Parse and the length check in MentImpGetValue.ReceiveCmd both
                    // depend on this figure, so it must match the layout GetNetworkBytes writes.
                    return 8;
                }
            }

            /// <summary>コンストラクタ</summary>
            public ImpedanceInfo() {
            }
            /// <summary>コンストラクタ</summary>
            /// <param name="zoneNo">ゾーンNo</param>
            /// <param name="state">ゾーン状態</param>
            /// <param name="value">値</param>
            public ImpedanceInfo(ushort zoneNo, ushort state, string value) {
                this.ZoneNo = zoneNo;
                this.State = state;
                this.Value = value;

                // IsEnable is set to true only by this constructor; the parameterless constructor
                // leaves it false and every property at its default.
                this.IsEnable = true;
            }

            /// <summary>送信用データ取得</summary>
            /// <param name="send">送信コマンドか(true:送信コマンド, false:受信コマンド)</param>
            /// <returns>送信用データ</returns>
            public IEnumerable<byte> GetNetworkBytes(bool send) {
                // "-"ならば、-1fを指定する(C#コントローラでは-1f=見つからない)
                if (this.Value == "-") {
                    // Both branches choose state the same way; only the 4-byte value field differs
                    // between them.
                    int state;
                    // 送信コマンドは0, 受信コマンドは受信から取得した値を使用
                    if (send == false) {
                        state = this.State;
                    } else {
                        state = 0;
                    }
                    
                    // Yields 8 bytes, matching RecordLen: zone and state as big-endian 16-bit
                    // values, then the -1f marker. With default unchecked arithmetic, casting a
                    // ushort above 32767 to Int16 keeps its 16 bits, so zone 40000 goes out as 9C
                    // 40.
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)this.ZoneNo)).
                        Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)state))).
                        Concat(BitConverter.GetBytes(-1f));
                // "-"以外の場合
                } else {
                    // float.Parse uses the current culture and throws on null or on text it can't
                    // read as a number, so Value must be "-" or a number written in that culture.
                    // getParseValue produces values with float.ToString under the same culture, so
                    // values taken from a reply parse back.
                    float floatValue = float.Parse(this.Value);
                    int state;
                    // 送信コマンドは0, 受信コマンドは受信から取得した値を使用
                    if (send == false) {
                        state = this.State;
                    } else {
                        state = 0;
                    }
                    
                    // Same layout as the "-" branch, with the parsed float in place of -1f. For
                    // example, zone 3, send true and Value "12.5" give 00 03 00 00 followed by the
                    // four bytes BitConverter yields for 12.5f.
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)this.ZoneNo)).
                        Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)state))).
                        Concat(BitConverter.GetBytes(floatValue));
                }
            }
            
            /// <summary>文字列出力</summary>
            /// <returns>変化点情報文字列</returns>
            public override string ToString() {
                // Produces text such as [ImpedanceInfo]:ZoneNo=3,State=0,Value=12.5; IsEnable is
                // not included.
                StringBuilder sb = new StringBuilder();

                sb.Append("[ImpedanceInfo]:");
                sb.Append("ZoneNo=" + this.ZoneNo);
                sb.Append(",State=" + this.State);
                sb.Append(",Value=" + this.Value);

                return sb.ToString();
            }

            /// <summary>バイト配列から変化点情報に変換して返す</summary>
            /// <param name="data">データ</param>
            /// <param name="index">インデックス</param>
            /// <returns>変化点情報, 無効の場合はnull</returns>
            public static CmdBuilder.ImpedanceInfo Parse(byte[] data, ref int index) {
                // Parses only when the whole 8-byte record lies inside data. Otherwise it returns
                // null and leaves index unchanged. For example, index 2 in a 10-byte array passes
                // (2 + 8 = 10), but index 3 would not.
                if ((index + RecordLen) <= data.Length) {
                    // The fields sit at offsets 0, 2 and 4 of the record. The two 16-bit fields
                    // are big-endian and are cast to ushort so their full 0–65535 range survives,
                    // and the value text comes from getParseValue.
                    CmdBuilder.ImpedanceInfo info = new CmdBuilder.ImpedanceInfo(
                        (ushort)System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(data, index)), // ゾーン番号
                        (ushort)System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(data, index + 2)), // ゾーン状態
                        getParseValue(data, index + 4)); // 値

                    // Because the caller's index is advanced by ref, repeated calls walk
                    // consecutive records, for example from 2 to 10 to 18.
                    index += RecordLen;
                    return info;
                }

                return null;
            }

            /// <summary>データを解析して返す</summary>
            /// <param name="data">データ</param>
            /// <param name="index">インデックス</param>
            /// <returns>取りだしたデータ</returns>
            private static string getParseValue(byte[] data, int index) {
                // バイト配列からデータ取りだし
                float result = System.BitConverter.ToSingle(data, index);

                // マイナス(または数値でない)ならば、無し
                if (!(result >= 0f)) {
                    // !(result >= 0f) is true for negative values and also for NaN, because every
                    // comparison with NaN is false. Both become the "-" marker, which
                    // GetNetworkBytes turns back into -1f.
                    return "-";
                // プラスならば、文字列に変換して返す
                } else {
                    // Non-negative values are returned as current-culture text, which is what
                    // float.Parse in GetNetworkBytes expects when the record is sent again.
                    return result.ToString();
                }
            }
        }
        #endregion テスト注入用高インピーダンスゾーン情報クラス
        #region MentImpGetValue テスト注入用インピーダンス一覧取得
        /// <summary>テスト注入用インピーダンス一覧取得コマンドで使用する</summary>
        public class MentImpGetValue : CmdBase, ISendCmd, IReceiveCmd<MentImpGetValue.ReceiveCmd> {
            /// <summary>コマンドの種類</summary>
            public override eCmdType CmdType {
                get { return eCmdType.MentImpGetValue; }
            }
            
            /// <summary>送信データ構築</summary>
            /// <returns>ソケット送信用バイト配列</returns>
            public byte[] sendDataBuild() {
                // ソケット送信用バイト配列取得
                byte[] sendData = CmdBuilder.createSendData(this.CmdType);

                // The request has no payload: createSendData frames only the command type, and the
                // frame bytes are logged before they are returned.
                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}]", this.CmdType, Log.LogUtil.outputByteStr(sendData));

                return sendData;
            }

            /// <summary>受信データパーサー</summary>
            /// <param name="response">受信データ</param>
            /// <returns>パース後の受信データ[成功:パース後の受信データ, 失敗:null]</returns>
            public ReceiveCmd receiveDataParser(ResponseData response) {
                // Same contract as the other parsers: a null response, or any code other than
                // success, is logged and yields null.
                ReceiveCmd receiveCmd = null;

                if (response != null) {
                    receiveCmd = new ReceiveCmd(response);
                }

                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);

                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success) {
                    Log.DetailLog.Write("MentImpGetValue Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");

                    receiveCmd = null;
                }

                return receiveCmd;
            }

            /// <summary>受信データ</summary>
            public class ReceiveCmd {
                /// <summary>レスポンスコード</summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>変化点情報</summary>
                public CmdBuilder.ImpedanceInfo[] Info { get; set; } 

                /// <summary>コンストラクタ</summary>
                /// <param name="receiveData">受信データ</param>
                public ReceiveCmd(ResponseData receiveData) {
                    // Keeping the raw reply lets ToString show it next to the parsed Info under
                    // detail logging.
                    this.ResponseData = receiveData;
                    // Stays other unless the reply is normal, carries the 2-byte count and has
                    // room for every record the count announces.
                    this.ResponseCode = eResponseCode.other;

                    if (receiveData.Response == (ushort)eResponseCmd.normal && this.ResponseData.PayloadData.Length >= 2) {
                        // The first two bytes are the record count, big-endian. It is cast to
                        // ushort, so it ranges from 0 to 65535 and is never negative.
                        byte[] readBuff = this.ResponseData.PayloadData;
                        // receiveDataにてPayloadデータに格納時に常にリトルエンディアンになっている為ネットワークバイトオーダ取得に変換
                        int count = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(readBuff, 0));

                        // The payload must hold the count plus count × 8 bytes, so a count of 3
                        // needs at least 26 bytes. Trailing bytes are ignored, and a count of 0
                        // gives an empty Info array with success.
                        if ((2 + CmdBuilder.ImpedanceInfo.RecordLen * count) <= readBuff.Length) {
                            this.Info = new CmdBuilder.ImpedanceInfo[count];
                            // k starts just after the count. Because the total length was checked
                            // above, every Parse call finds a full record, so no element of Info
                            // is null and k ends at 2 + 8 × count.
                            for (int i = 0, k = 2; i < this.Info.Length; i++) {
                                this.Info[i] = CmdBuilder.ImpedanceInfo.Parse(readBuff, ref k);
                            }
                            // Success is set only after all records are parsed; a short payload
                            // leaves Info null and the code other.
                            this.ResponseCode = eResponseCode.success;
                        }
                    }
                }

                /// <summary>レスポンスコード</summary>
                public enum eResponseCode {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>その他エラー</summary>
                    other
                };

                /// <summary>レスポンスデータ</summary>
                public ResponseData ResponseData { get; set; }

                /// <summary>文字列取得</summary>
                /// <returns>文字列</returns>
                public override string ToString() {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("Ret=" + this.ResponseCode);

                    if (PcDataSetting.Instance.DetailLogOutput == true) {
                        sb.Append(",ResData=" + this.ResponseData);
                        // Info is added to the log text only under detail logging; it is still
                        // null when the length check failed.
                        sb.Append(",Info=" + Log.LogUtil.outputObjectStr(this.Info));
                    }

                    return sb.ToString();
                }
            }
        }
        #endregion MentImpGetValue テスト注入用インピーダンス一覧取得
        #region MentImpUpdateValue テスト注入用インピーダンス一覧更新
        /// <summary>テスト注入用インピーダンス一覧更新コマンドで使用する</summary>
        /// <remarks>MentImpUpdateValue時はPCは新規判定したゾーン情報を入力するのみであるので、itemDataは不要。テスト注入用インピーダンス情報の新規分に対して設定する</remarks>
        public class MentImpUpdateValue : CmdBase, ISendCmd<CmdBuilder.ImpedanceInfo[]>, IReceiveCmd<MentImpUpdateValue.ReceiveCmd> {
            /// <summary>コマンドの種類</summary>
            public override eCmdType CmdType {
                get { return eCmdType.MentImpUpdateValue; }
            }
            
            /// <summary>送信データ構築</summary>
            /// <param name="inputData">入力データ</param>
            /// <returns>ソケット送信用バイト配列</returns>
            public byte[] sendDataBuild(ImpedanceInfo[] inputData) {
                // The payload starts with the entry count as a big-endian 16-bit value, followed
                // by 8 bytes per entry, so two entries give 2 + 16 = 18 bytes. A null array throws
                // when Length is read.
                IEnumerable<byte> payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData.Length));

                foreach (var info in inputData) {
                    // send: true makes each entry go out with state 0, whatever its State holds.
                    // GetNetworkBytes runs float.Parse as it is called, so a bad Value throws here
                    // while the payload is built, not later when ToArray runs.
                    payload = payload.Concat(info.GetNetworkBytes(send: true));
                }

                // ソケット送信用バイト配列取得
                byte[] sendData = CmdBuilder.createSendData(CmdType, payload.ToArray());

                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, Log.LogUtil.outputByteStr(sendData), Log.LogUtil.outputObjectStr(inputData));

                return sendData;
            }

            /// <summary>受信データパーサー</summary>
            /// <param name="response">受信データ</param>
            /// <returns>パース後の受信データ[成功:パース後の受信データ, 失敗:null]</returns>
            public ReceiveCmd receiveDataParser(ResponseData response) {
                // The parser follows the usual contract. An invalidparameter reply is kept in
                // ResponseCode but is still not success, so it is logged and the caller receives
                // null, just as for other.
                ReceiveCmd receiveCmd = null;

                if (response != null) {
                    receiveCmd = new ReceiveCmd(response);
                }

                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);

                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success) {
                    Log.DetailLog.Write("MentImpUpdateValue Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");

                    receiveCmd = null;
                }

                return receiveCmd;
            }

            /// <summary>受信データ</summary>
            public class ReceiveCmd {
                /// <summary>レスポンスコード</summary>
                public eResponseCode ResponseCode { get; set; }
                
                /// <summary>コンストラクタ</summary>
                /// <param name="receiveData">受信データ</param>
                public ReceiveCmd(ResponseData receiveData) {
                    this.ResponseData = receiveData;
                    // Only the reply code is examined; this reply's payload is never read.
                    this.ResponseCode = eResponseCode.other;

                    // Codes other than normal and invalidparameter stay other.
                    if (receiveData.Response == (ushort)eResponseCmd.normal) {
                        this.ResponseCode = eResponseCode.success;
                    } else if (receiveData.Response == (ushort)eResponseCmd.invalidparameter) {
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>レスポンスコード</summary>
                public enum eResponseCode {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>パラメータ異常</summary>
                    invalidparameter,
                    /// <summary>その他エラー</summary>
                    other
                };

                /// <summary>レスポンスデータ</summary>
                public ResponseData ResponseData { get; set; }

                /// <summary>文字列取得</summary>
                /// <returns>文字列</returns>
                public override string ToString() {
                    StringBuilder sb = new StringBuilder();

                    // The text is only the code unless detail logging adds the raw reply.
                    sb.Append("Ret=" + this.ResponseCode);

                    if (PcDataSetting.Instance.DetailLogOutput == true) {
                        sb.Append(",ResData=" + this.ResponseData);
                    }

                    return sb.ToString();
                }
            }
        }
        #endregion MentImpUpdateValue テスト注入用インピーダンス一覧更新

        #region MentImpClearValue テスト注入用インピーダンス一覧クリア
        /// <summary>テスト注入用インピーダンス一覧クリアコマンドで使用する</summary>
        public class MentImpClearValue : CmdBase, ISendCmd<ushort[]>, IReceiveCmd<MentImpClearValue.ReceiveCmd> {
            /// <summary>コマンドの種類</summary>
            public override eCmdType CmdType {
                get { return eCmdType.MentImpClearValue; }
            }
            
            /// <summary>送信データ構築</summary>
            /// <param name="inputData">入力データ</param>
            /// <returns>ソケット送信用バイト配列</returns>
            public byte[] sendDataBuild(ushort[] inputData) {
                // The payload is the count followed by each zone number, all as big-endian 16-bit
                // values, so zones {5, 7} give 00 02 00 05 00 07. An empty array sends just 00 00.
                IEnumerable<byte> payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData.Length));
                foreach (ushort id in inputData) {
                    payload = payload.Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)id)));
                }

                // ソケット送信用バイト配列取得
                byte[] sendData = CmdBuilder.createSendData(CmdType, payload.ToArray());

                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, Log.LogUtil.outputByteStr(sendData), Log.LogUtil.outputObjectStr(inputData));

                return sendData;
            }

            /// <summary>受信データパーサー</summary>
            /// <param name="response">受信データ</param>
            /// <returns>パース後の受信データ[成功:パース後の受信データ, 失敗:null]</returns>
            public ReceiveCmd receiveDataParser(ResponseData response) {
                ReceiveCmd receiveCmd = null;

                if (response != null) {
                    // A null response skips construction and is rejected below.
                    receiveCmd = new ReceiveCmd(response);
                }

                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);

                // Unlike the other parsers here, this one rejects only other and a null response.
                // Processing and invalidparameter replies are returned to the caller, which must
                // check ResponseCode itself before treating the clear as done.
                if (receiveCmd == null || receiveCmd.ResponseCode == ReceiveCmd.eResponseCode.other) {
                    Log.DetailLog.Write("MentImpClearValue Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");

                    receiveCmd = null;
                }

                return receiveCmd;
            }

            /// <summary>受信データ</summary>
            public class ReceiveCmd {
                /// <summary>レスポンスコード</summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>コンストラクタ</summary>
                /// <param name="receiveData">受信データ</param>
                public ReceiveCmd(ResponseData receiveData) {
                    this.ResponseData = receiveData;
                    // Each recognised reply code maps to one enum value; any other code stays
                    // other and makes the parser return null.
                    this.ResponseCode = eResponseCode.other;

                    // The payload is not read; the outcome is carried entirely by the reply code.
                    if (receiveData.Response == (ushort)eResponseCmd.normal) {
                        this.ResponseCode = eResponseCode.success;
                    } else if (receiveData.Response == (ushort)eResponseCmd.processing) {
                        this.ResponseCode = eResponseCode.processing;
                    } else if (receiveData.Response == (ushort)eResponseCmd.invalidparameter) {
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>レスポンスコード</summary>
                public enum eResponseCode {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>処理中</summary>
                    processing,
                    /// <summary>パラメータ異常</summary>
                    invalidparameter,
                    /// <summary>その他エラー</summary>
                    other
                };

                /// <summary>レスポンスデータ</summary>
                public ResponseData ResponseData { get; set; }

                /// <summary>文字列取得</summary>
                /// <returns>文字列</returns>
                public override string ToString() {
                    StringBuilder sb = new StringBuilder();

                    // The text is limited to the code unless detail logging appends the raw reply.
                    sb.Append("Ret=" + this.ResponseCode);

                    if (PcDataSetting.Instance.DetailLogOutput == true) {
                        sb.Append(",ResData=" + this.ResponseData);
                    }

                    return sb.ToString();
                }
            }
        }
        #endregion MentImpClearValue テスト注入用インピーダンス一覧クリア

        #region ThresholdInfo 故障点情報クラス
        /// <summary>故障点情報</summary>
        public class ThresholdInfo {
            /// <summary>ゾーン番号(1～1023)</summary>
            public ushort ZoneNo { get; set; }

            /// <summary>断閾値(RW)</summary>
            public ushort Open { get; set; }
            /// <summary>短閾値(RW)</summary>
            public ushort Short { get; set; }
            
            /// <summary>有効/無効</summary>
            public bool IsEnable { get; set; }
            
            /// <summary>1データ分長(Byte)</summary>
            public static int RecordLen {
                get {
                    // One record is 6 bytes: zone number, open threshold and short threshold, each
                    // a big-endian 16-bit value. Parse and the length check in
                    // MentFaultGetZone.ReceiveCmd use this figure.
                    return 6;
                }
            }

            /// <summary>コンストラクタ</summary>
            public ThresholdInfo() {
            }
            /// <summary>コンストラクタ</summary>
            /// <param name="zoneNo">ゾーンNo</param>
            /// <param name="openV">断閾値</param>
            /// <param name="shortV">短閾値</param>
            public ThresholdInfo(ushort zoneNo, ushort openV, ushort shortV) {
                this.ZoneNo = zoneNo;
                this.Open = openV;
                this.Short = shortV;

                // IsEnable is set only by this constructor; the parameterless constructor leaves
                // it false.
                this.IsEnable = true;
            }

            /// <summary>送信用データ取得</summary>
            /// <returns>送信用データ</returns>
            public IEnumerable<byte> GetNetworkBytes() {
                // Writes the three fields in record order, so zone 1, open 100 and short 20 give
                // 00 01 00 64 00 14. Values above 32767 keep their 16 bits through the Int16 cast.
                return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)this.ZoneNo)).
                    Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)this.Open))).
                    Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)this.Short)));
            }
            
            /// <summary>文字列出力</summary>
            /// <returns>変化点情報文字列</returns>
            public override string ToString() {
                // Produces text such as [ThresholdInfo]:ZoneNo=1,Open=100,Short=20; IsEnable is
                // not shown.
                StringBuilder sb = new StringBuilder();

                sb.Append("[ThresholdInfo]:");
                sb.Append("ZoneNo=" + this.ZoneNo);
                sb.Append(",Open=" + this.Open);
                sb.Append(",Short=" + this.Short);

                return sb.ToString();
            }

            /// <summary>バイト配列から変化点情報に変換して返す</summary>
            /// <param name="data">データ</param>
            /// <param name="index">インデックス</param>
            /// <returns>変化点情報, 無効の場合はnull</returns>
            public static CmdBuilder.ThresholdInfo Parse(byte[] data, ref int index) {
                // Same bounds rule as ImpedanceInfo.Parse but for a 6-byte record: with too few
                // bytes it returns null and leaves index untouched.
                if ((index + RecordLen) <= data.Length) {
                    CmdBuilder.ThresholdInfo info = new CmdBuilder.ThresholdInfo(
                        (ushort)System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(data, index)), // ゾーン番号
                        (ushort)System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(data, index + 2)), // 断閾値
                        (ushort)System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(data, index + 4))); // 短閾値

                    // Moves the shared index past this record so the next call reads the following
                    // one.
                    index += RecordLen;

                    return info;
                }

                return null;
            }
        }
        #endregion 故障点情報クラス
        #region MentFaultGetZone ゾーンテスト用故障点検出閾値取得
        /// <summary>ゾーンテスト用故障点検出閾値取得コマンドで使用する</summary>
        public class MentFaultGetZone : CmdBase, ISendCmd, IReceiveCmd<MentFaultGetZone.ReceiveCmd> {
            /// <summary>コマンドの種類</summary>
            public override eCmdType CmdType {
                get { return eCmdType.MentFaultGetZone; }
            }
            
            /// <summary>送信データ構築</summary>
            /// <returns>ソケット送信用バイト配列</returns>
            public byte[] sendDataBuild() {
                // ソケット送信用バイト配列取得
                byte[] sendData = CmdBuilder.createSendData(this.CmdType);

                // Like the impedance list request, this one carries no payload, only the framed
                // command type.
                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}]", this.CmdType, Log.LogUtil.outputByteStr(sendData));

                return sendData;
            }

            /// <summary>受信データパーサー</summary>
            /// <param name="response">受信データ</param>
            /// <returns>パース後の受信データ[成功:パース後の受信データ, 失敗:null]</returns>
            public ReceiveCmd receiveDataParser(ResponseData response) {
                // The usual contract applies: anything but a success reply, including a null
                // response, becomes null after being logged.
                ReceiveCmd receiveCmd = null;

                if (response != null) {
                    receiveCmd = new ReceiveCmd(response);
                }

                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);

                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success) {
                    Log.DetailLog.Write("MentFaultGetZone Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");

                    receiveCmd = null;
                }

                return receiveCmd;
            }

            /// <summary>受信データ</summary>
            public class ReceiveCmd {
                /// <summary>レスポンスコード</summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>変化点情報</summary>
                public CmdBuilder.ThresholdInfo[] Info { get; set; } 

                /// <summary>コンストラクタ</summary>
                /// <param name="receiveData">受信データ</param>
                public ReceiveCmd(ResponseData receiveData) {
                    this.ResponseData = receiveData;
                    // Stays other for a reply that is not normal, for a payload without the count,
                    // or for one too short for the announced records.
                    this.ResponseCode = eResponseCode.other;

                    if (receiveData.Response == (ushort)eResponseCmd.normal && this.ResponseData.PayloadData.Length >= 2) {
                        byte[] readBuff = this.ResponseData.PayloadData;
                        // receiveDataにてPayloadデータに格納時に常にリトルエンディアンになっている為ネットワークバイトオーダ取得に変換
                        int count = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(readBuff, 0));

                        // Needs 2 + 6 × count bytes, so a count of 4 needs 26. A shorter payload
                        // leaves the code as other and Info null, and a count of 0 yields an empty
                        // array.
                        if ((2 + CmdBuilder.ThresholdInfo.RecordLen * count) <= readBuff.Length) {
                            this.Info = new CmdBuilder.ThresholdInfo[count];
                            // Records are parsed in order after the count; because of the length
                            // check above, none of the results is null.
                            for (int i = 0, k = 2; i < this.Info.Length; i++) {
                                this.Info[i] = CmdBuilder.ThresholdInfo.Parse(readBuff, ref k);
                            }
                            // Success is reached only once Info is fully populated.
                            this.ResponseCode = eResponseCode.success;
                        }
                    }
                }

                /// <summary>レスポンスコード</summary>
                public enum eResponseCode {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>その他エラー</summary>
                    other
                };

                /// <summary>レスポンスデータ</summary>
                public ResponseData ResponseData { get; set; }

                /// <summary>文字列取得</summary>
                /// <returns>文字列</returns>
                public override string ToString() {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("Ret=" + this.ResponseCode);

                    if (PcDataSetting.Instance.DetailLogOutput == true) {
                        sb.Append(",ResData=" + this.ResponseData);
                        sb.Append(",Info=" + Log.LogUtil.outputObjectStr(this.Info));
                    }

                    return sb.ToString();
                }
            }
        }
        #endregion MentFaultGetZone ゾーンテスト用故障点検出閾値取得
        #region MentFaultUpdateZone ゾーンテスト用故障点検出閾値更新
        /// <summary>ゾーンテスト用故障点検出閾値更新コマンドで使用する</summary>
        public class MentFaultUpdateZone : CmdBase, ISendCmd<CmdBuilder.ThresholdInfo[]>, IReceiveCmd<MentFaultUpdateZone.ReceiveCmd> {
            /// <summary>コマンドの種類</summary>
            public override eCmdType CmdType {
                get { return eCmdType.MentFaultUpdateZone; }
            }
            
            /// <summary>送信データ構築</summary>
            /// <param name="inputData">入力データ</param>
            /// <returns>ソケット送信用バイト配列</returns>
            public byte[] sendDataBuild(ThresholdInfo[] inputData) {
                // The payload is the count followed by 6 bytes per threshold. One entry for zone 1
                // with open 100 and short 20 gives 00 01 00 01 00 64 00 14, and a null array
                // throws on Length.
                IEnumerable<byte> payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData.Length));

                foreach (var info in inputData) {
                    payload = payload.Concat(info.GetNetworkBytes());
                }

                // ソケット送信用バイト配列取得
                byte[] sendData = CmdBuilder.createSendData(CmdType, payload.ToArray());

                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, Log.LogUtil.outputByteStr(sendData), Log.LogUtil.outputObjectStr(inputData));

                return sendData;
            }

            /// <summary>受信データパーサー</summary>
            /// <param name="response">受信データ</param>
            /// <returns>パース後の受信データ[成功:パース後の受信データ, 失敗:null]</returns>
            public ReceiveCmd receiveDataParser(ResponseData response) {
                ReceiveCmd receiveCmd = null;

                if (response != null) {
                    receiveCmd = new ReceiveCmd(response);
                }

                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);

                // Only success is returned; an invalidparameter reply is logged and becomes null
                // like any other failure.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success) {
                    Log.DetailLog.Write("MentFaultUpdateZone Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");

                    receiveCmd = null;
                }

                return receiveCmd;
            }

            /// <summary>受信データ</summary>
            public class ReceiveCmd {
                /// <summary>レスポンスコード</summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>変化点情報</summary>
                public CmdBuilder.ImpedanceInfo[] Info { get; set; }

                /// <summary>コンストラクタ</summary>
                /// <param name="receiveData">受信データ</param>
                public ReceiveCmd(ResponseData receiveData) {
                    this.ResponseData = receiveData;
                    // The payload is not read; only the reply code decides the outcome.
                    this.ResponseCode = eResponseCode.other;

                    if (receiveData.Response == (ushort)eResponseCmd.normal) {
                        this.ResponseCode = eResponseCode.success;
                    } else if (receiveData.Response == (ushort)eResponseCmd.invalidparameter) {
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>レスポンスコード</summary>
                public enum eResponseCode {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>パラメータ異常</summary>
                    invalidparameter,
                    /// <summary>その他</summary>
                    other
                };

                /// <summary>レスポンスデータ</summary>
                public ResponseData ResponseData { get; set; }

                /// <summary>文字列取得</summary>
                /// <returns>文字列</returns>
                public override string ToString() {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("Ret=" + this.ResponseCode);

                    if (PcDataSetting.Instance.DetailLogOutput == true) {
                        sb.Append(",ResData=" + this.ResponseData);
                    }

                    return sb.ToString();
                }
            }
        }
        #endregion MentFaultUpdateZone ゾーンテスト用故障点検出閾値更新

        #region MentHistoryInit 故障点履歴情報初期化
        /// <summary>故障点履歴情報初期化コマンドで使用する</summary>
        public class MentHistoryInit : CmdBase, ISendCmd<ushort>, IReceiveCmd<MentHistoryInit.ReceiveCmd> {
            /// <summary>コマンドの種類</summary>
            public override eCmdType CmdType {
                get { return eCmdType.MentHistoryInit; }
            }

            /// <summary>送信データ構築</summary>
            /// <param name="inputData">入力データ</param>
            /// <returns>ソケット送信用バイト配列</returns>
            public byte[] sendDataBuild(ushort inputData) {
                // The single 16-bit argument is the whole payload, written big-endian, so 0x0102
                // goes out as 01 02.
                byte[] payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData));

                // ソケット送信用バイト配列取得
                byte[] sendData = CmdBuilder.createSendData(CmdType, payload);

                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, Log.LogUtil.outputByteStr(sendData), inputData);

                return sendData;
            }

            /// <summary>受信データパーサー</summary>
            /// <param name="response">受信データ</param>
            /// <returns>パース後の受信データ[成功:パース後の受信データ, 失敗:null]</returns>
            public ReceiveCmd receiveDataParser(ResponseData response) {
                ReceiveCmd receiveCmd = null;

                if (response != null) {
                    receiveCmd = new ReceiveCmd(response);
                }

                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);

                // Only success is returned to the caller; invalidparameter and other are logged
                // and become null.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success) {
                    Log.DetailLog.Write("MentHistoryInit Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");

                    receiveCmd = null;
                }

                return receiveCmd;
            }

            /// <summary>受信データ</summary>
            public class ReceiveCmd {
                /// <summary>レスポンスコード</summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>履歴情報初期化時間</summary>
                public ushort State { get; set; }

                /// <summary>コンストラクタ</summary>
                /// <param name="receiveData">受信データ</param>
                public ReceiveCmd(ResponseData receiveData) {
                    this.ResponseData = receiveData;
                    // Only normal and invalidparameter are told apart; every other reply code
                    // stays other.
                    this.ResponseCode = eResponseCode.other;

                    if (receiveData.Response == (ushort)eResponseCmd.normal) {
                        this.ResponseCode = eResponseCode.success;
                    } else if (receiveData.Response == (ushort)eResponseCmd.invalidparameter) {
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>レスポンスコード</summary>
                public enum eResponseCode {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>パラメータ異常</summary>
                    invalidparameter,
                    /// <summary>その他</summary>
                    other
                };

                /// <summary>レスポンスデータ</summary>
                public ResponseData ResponseData { get; set; }

                /// <summary>文字列取得</summary>
                /// <returns>文字列</returns>
                public override string ToString() {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("Ret=" + this.ResponseCode);

                    if (PcDataSetting.Instance.DetailLogOutput == true) {
                        sb.Append(",ResData=" + this.ResponseData);
                    }

                    return sb.ToString();
                }
            }
        }
        #endregion MentHistoryInit 故障点履歴情報初期化

        #region MentHistoryGet 故障点履歴情報取得
        /// <summary>故障点履歴情報取得コマンドで使用する</summary>
        public class MentHistoryGet : CmdBase, ISendCmd<ushort>, IReceiveCmd<MentHistoryGet.ReceiveCmd> {
            /// <summary>コマンドの種類</summary>
            public override eCmdType CmdType {
                get { return eCmdType.MentHistoryGet; }
            }

            /// <summary>送信データ構築</summary>
            /// <param name="inputData">入力データ</param>
            /// <returns>ソケット送信用バイト配列</returns>
            public byte[] sendDataBuild(ushort inputData) {
                // Same 2-byte big-endian argument layout as MentHistoryInit.
                byte[] payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData));

                // ソケット送信用バイト配列取得
                byte[] sendData = CmdBuilder.createSendData(CmdType, payload);

                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, Log.LogUtil.outputByteStr(sendData), inputData);

                return sendData;
            }

            /// <summary>受信データパーサー</summary>
            /// <param name="response">受信データ</param>
            /// <returns>パース後の受信データ[成功:パース後の受信データ, 失敗:null]</returns>
            public ReceiveCmd receiveDataParser(ResponseData response) {
                ReceiveCmd receiveCmd = null;

                if (response != null) {
                    receiveCmd = new ReceiveCmd(response);
                }

                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);

                // Only success replies are returned; invalidparameter and other are logged and
                // become null.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success) {
                    Log.DetailLog.Write("MentHistoryGet Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");

                    receiveCmd = null;
                }

                return receiveCmd;
            }

            /// <summary>受信データ</summary>
            public class ReceiveCmd {
                /// <summary>レスポンスコード</summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>履歴ログ</summary>
                public List<byte[]> Log { get; set; }

                /// <summary>コンストラクタ</summary>
                /// <param name="receiveData">受信データ</param>
                public ReceiveCmd(ResponseData receiveData) {
                    this.ResponseData = receiveData;
                    // A normal reply must at least carry its 2-byte count to leave other.
                    this.ResponseCode = eResponseCode.other;
                    
                    if (receiveData.Response == (ushort)eResponseCmd.normal) {
                        if (this.ResponseData.PayloadData.Length >= 2) {
                            byte[] readBuff = this.ResponseData.PayloadData;
                            // receiveDataにてPayloadデータに格納時に常にリトルエンディアンになっている為ネットワークバイトオーダ取得に変換
                            int count = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(readBuff, 0));

                            // Entries are fixed 16-byte blocks after the 2-byte count, so a count
                            // of 3 needs at least 50 bytes; bytes after the last entry are
                            // ignored.
                            if ((2 + 16 * count) <= readBuff.Length) {
                                // Inside ReceiveCmd the simple name Log finds this property before
                                // the Log namespace, so calling the logging API from within this
                                // class needs a qualified name.
                                this.Log = new List<byte[]>();
                                for (int i = 0, k = 2; i < count; i++) {
                                    // Each 16-byte block is copied into its own array, so the
                                    // entries share no storage with the payload buffer.
                                    this.Log.Add(new ArraySegment<byte>(readBuff, k, 16).ToArray());
                                    k += 16;
                                }
                            }
                            this.ResponseCode = eResponseCode.success;
                        }
                    } else if (receiveData.Response == (ushort)eResponseCmd.invalidparameter) {
                        // An invalidparameter reply is recorded here but is still rejected by the
                        // parser above.
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>レスポンスコード</summary>
                public enum eResponseCode {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>パラメータ異常</summary>
                    invalidparameter,
                    /// <summary>その他</summary>
                    other
                };

                /// <summary>レスポンスデータ</summary>
                public ResponseData ResponseData { get; set; }

                /// <summary>文字列取得</summary>
                /// <returns>文字列</returns>
                public override string ToString() {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("Ret=" + this.ResponseCode);

                    if (PcDataSetting.Instance.DetailLogOutput == true) {
                        sb.Append(",ResData=" + this.ResponseData);
                    }

                    return sb.ToString();
                }
            }
        }
        #endregion MentHistoryGet 故障点履歴情報取得

        #region MentSystemUpdateState 故障点検出状態更新
        /// <summary>故障点検出状態更新コマンドで使用する</summary>
        public partial class MentSystemUpdateState : CmdBase, ISendCmd<MentSystemUpdateState.SystemStatus>, IReceiveCmd<MentSystemUpdateState.ReceiveCmd> {
            /// <summary>コマンドの種類</summary>
            public override eCmdType CmdType {
                get { return eCmdType.MentSystemUpdateState; }
            }

            /// <summary>送信データ構築</summary>
            /// <param name="inputData">送信データ</param>
            /// <returns>ソケット送信用バイト配列</returns>
            public byte[] sendDataBuild(SystemStatus inputData) {
                // The payload is a 2-byte big-endian value whose high byte is 0 and whose low byte
                // is inputData cast to byte, so only the low 8 bits of the status are sent.
                byte[] payload = new byte[2];
                payload[0] = (byte)0;
                payload[1] = (byte)inputData;

                // ソケット送信用バイト配列取得
                byte[] sendData = CmdBuilder.createSendData(CmdType, payload);

                // The status is logged in its own form next to the framed bytes, which helps match
                // a log entry to the value that was sent.
                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, Log.LogUtil.outputByteStr(sendData), inputData);

                return sendData;
            }
        }
        #endregion MentSystemUpdateState 故障点検出状態更新
    }
}
