/*
 * Builds request byte arrays and parses replies for a set of device commands: zone, DS branch, RM,
 * line, isolator and amplifier-kit failure queries, time get and set, summer-time get and set, and
 * IMP initialization and state requests. Each CmdBase-derived command encodes its argument as
 * big-endian bytes, passes them with its CmdType to createSendData, and logs the frame. Its
 * receiveDataParser wraps a ResponseData in a nested ReceiveCmd, whose constructor maps the
 * numeric Response code to an enum and copies fixed-length state bytes out of the payload. The
 * parser returns null unless the mapped code is one it accepts. The VxCommandBaseClass-derived
 * commands instead hand a Param to the base build method, and their ModelControl classes read
 * records out of a payload at fixed offsets.
 */
namespace MelraRel.Remote.Data
{
    using Log;
    using System;
    using System.Linq;
    using System.Net;
    using System.Text;

    //-----------------------------------------------------------------------
    /// <summary>
    /// コマンドビルダー情報クラス
    /// 生成したコマンド情報を設定する
    /// </summary>
    //-----------------------------------------------------------------------
    public partial class CmdBuilder
    {
        //-----------------------------------------------------------------------
        /// <summary>
        /// ゾーン障害コマンド
        /// </summary>
        //-----------------------------------------------------------------------
        public class GetStateZoneFailure : CmdBase, ISendCmd<UInt16>, IReceiveCmd<GetStateZoneFailure.ReceiveCmd>
        {
            /// <summary>
            /// コマンド種別
            /// </summary>
            public override eCmdType CmdType
            {
                // Fixed command kind for zone-failure queries; sendDataBuild passes it to
                // createSendData and prints it in the log line.
                get { return eCmdType.GetStateZoneFailure; }
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 送信データ作成
            /// </summary>
            /// <param name="inputData">Param</param>
            /// <returns>送信データ</returns>
            //-----------------------------------------------------------------------
            public byte[] sendDataBuild(ushort inputData)
            {
                // Casting the unsigned value to short selects the short overload of
                // HostToNetworkOrder and keeps the bit pattern, so 0xFFFF becomes -1 and still
                // goes out as FF FF. After the swap, BitConverter yields two bytes with the high
                // byte first, e.g. 0x0102 becomes 01 02.
                Byte[] byteData = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) inputData));
                // Only the two parameter bytes are supplied here; createSendData combines them
                // with CmdType into the complete request.
                byte[] sendData = createSendData(CmdType, byteData);
                // Logs the finished frame in hex next to the raw parameter value, so both the
                // number and its encoded form appear in the detail log.
                DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 受信処理
            /// </summary>
            /// <param name="response">受信データ</param>
            /// <returns>受信結果解析情報（ゾーン情報障害情報）</returns>
            //-----------------------------------------------------------------------
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Starts as null so that a null response skips construction and falls into the
                // error branch below.
                ReceiveCmd receiveCmd = null;

                if (response != null)
                {
                    // The ReceiveCmd constructor reads receiveData.Response directly, so it is
                    // only constructed when a response exists.
                    receiveCmd = new ReceiveCmd(response);
                }

                // Logged before the acceptance check, so every reply appears once in the detail
                // log with its mapped code, whether or not it is accepted.
                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                // Only success passes. Replies mapped to nodata, invalidparameter or other all
                // reach the error branch and come back as null, so the caller cannot tell them
                // apart from the return value; the distinction survives only in the log.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    // The string concatenation calls ReceiveCmd.ToString; a null receiveCmd
                    // contributes an empty string to the message.
                    DetailLog.Write("GetStateZoneFailure Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                // Either a success result with 16 State bytes, or null.
                return receiveCmd;
            }

            /// <summary>
            /// Outcome of one zone-failure reply: the mapped result code, the first 16 payload
            /// bytes as State, and the ResponseData it was built from.
            /// </summary>
            public class ReceiveCmd
            {
                //--------------------------------------------
                // enum定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>該当データなし</summary>
                    nodata,
                    /// <summary>パラメータ不正</summary>
                    invalidparameter,
                    /// <summary>検知なし</summary>
                    other
                }

                /// <summary>
                /// ゾーン状態（State の1バイト）: 正常 / 短絡 / 断線 / 地絡 / インピーダンス異常 / 断線・短絡
                /// </summary>
                public const byte SP_NORMAL = 0;
                /// <summary>
                /// State values as listed in the summary above; the parsing in this class copies
                /// State unchanged and never compares it against these constants.
                /// </summary>
                public const byte SP_SHORT = 1;
                public const byte SP_OPEN = 2;
                public const byte SP_EARTH = 3;
                public const byte SP_FAULT = 4;
                public const byte SP_OPEN_SHORT = 5;

                //--------------------------------------------
                // プロパティ定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>
                /// 解析したデータ
                /// </summary>
                public byte[] State { get; set; }

                //-----------------------------------------------------------------------
                /// <summary>
                /// デフォルトコンストラクタ。
                /// </summary>
                /// <param name="receiveData">値の受信になったレスポンス情報</param>
                //-----------------------------------------------------------------------
                public ReceiveCmd(ResponseData receiveData)
                {
                    // Kept so that ToString can include the raw response in detailed logs.
                    ResponseData = receiveData;
                    // Default result: a Response code not matched below, or a success reply whose
                    // payload is too short, leaves the code at other.
                    ResponseCode = eResponseCode.other;

                    // 0x0000 is the only code that yields data; 0x0200 maps to nodata, 0x0902 to
                    // invalidparameter, and every other code stays other.
                    if (receiveData.Response == 0x0000)
                    {
                        // Requires at least 16 payload bytes. A success reply carrying, say, 12
                        // bytes keeps the code at other and leaves State null, so
                        // receiveDataParser rejects it. Longer payloads are accepted and the extra
                        // bytes are ignored.
                        if (this.ResponseData.PayloadData.Length >= 0x10)
                        {
                            var payloadData = this.ResponseData.PayloadData;
                            // Copies bytes 0 through 15 into a new array, so State does not share
                            // storage with the payload.
                            State = payloadData.Skip(0).Take(0x10).ToArray();
                            // Set only after State is filled, so a success code always comes with
                            // exactly 16 State bytes.
                            ResponseCode = eResponseCode.success;
                        }
                    }
                    else if (receiveData.Response == 0x0200)
                    {
                        // No State is set for this code; it stays null.
                        ResponseCode = eResponseCode.nodata;
                    }
                    else if (receiveData.Response == 0x0902)
                    {
                        ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                #region プロパティ定義
                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                #endregion

                /// <summary>
                /// 内容文字列取得
                /// </summary>
                /// <returns>文字列</returns>
                public override string ToString()
                {
                    StringBuilder buf = new StringBuilder();

                    buf.Append("Ret=" + ResponseCode);
                    // Only the result code is printed unless detailed log output is enabled in
                    // PcDataSetting; in that case the raw response and the State bytes are
                    // appended.
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        buf.Append(",ResData=" + this.ResponseData);
                        // State is null here for any reply that was not a successful one.
                        buf.Append(",State=" + LogUtil.outputObjectStr(State));
                    }
                    return buf.ToString();
                }
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// DS枝障害情報格納クラス
        /// </summary>
        //-----------------------------------------------------------------------
        public class DsFailureInfo
        {
            //-----------------------------------------------------------------------
            /// <summary>
            /// ブロック状態
            /// </summary>
            //-----------------------------------------------------------------------
            public byte[] State { get; set; }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 取得データ有無
            /// </summary>
            //-----------------------------------------------------------------------
            public bool IsEnable { get; set; }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 結果取得用のデータサイズ
            /// </summary>
            //-----------------------------------------------------------------------
            public static int RecordLen { get { return 5; } }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 文字化処理
            /// </summary>
            /// <returns>文字列</returns>
            //-----------------------------------------------------------------------
            public override string ToString()
            {
                StringBuilder buf = new StringBuilder();

                buf.Append("[DsFailureInfo]:");
                // Only State is printed; IsEnable is not part of the text.
                buf.Append("State=" + LogUtil.outputObjectStr(State));

                return buf.ToString();
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 解析処理
            /// </summary>
            /// <param name="data">解析データ</param>
            /// <param name="index">解析開始位置（解析終了後の位置が設定される）</param>
            /// <returns>解析情報</returns>
            //-----------------------------------------------------------------------
            public static DsFailureInfo Parse(byte[] data, ref int index)
            {
                // Bounds check for one 5-byte record starting at index. With a 12-byte array,
                // index 5 passes (5 + 5 = 10 ≤ 12) and reads bytes 5–9, while index 10 fails (15 >
                // 12). An index already past the end also fails, so a partial record is never
                // returned.
                if (index + RecordLen <= data.Length)
                {
                    DsFailureInfo info = new DsFailureInfo();
                    // Takes exactly RecordLen bytes starting at index into a fresh array.
                    info.State = data.Skip(index).Take(DsFailureInfo.RecordLen).ToArray();
                    // Within this file IsEnable is set only here, to true; a newly constructed
                    // instance starts with false.
                    info.IsEnable = true;

                    // Advances the caller's cursor by one record so that consecutive calls read
                    // consecutive records.
                    index += DsFailureInfo.RecordLen;
                    return info;
                }
                else
                {
                    // Null, rather than an empty record, signals that too few bytes remained;
                    // index is left unchanged in this case.
                    return null;
                }
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// DS枝障害確認コマンド
        /// </summary>
        //-----------------------------------------------------------------------
        public class GetStateDsFailure : CmdBase, ISendCmd<UInt16>, IReceiveCmd<GetStateDsFailure.ReceiveCmd>
        {
            /// <summary>
            /// コマンド種別
            /// </summary>
            public override eCmdType CmdType
            {
                // Fixed command kind for DS branch failure queries.
                get { return eCmdType.GetStateDsFailure; }
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 送信データ作成
            /// </summary>
            /// <param name="inputData">Param</param>
            /// <returns>送信データ</returns>
            //-----------------------------------------------------------------------
            public byte[] sendDataBuild(ushort inputData)
            {
                // Same two-byte big-endian encoding as the zone query: the ushort is reinterpreted
                // as short, swapped to network order and split into bytes, so 0x0A0B is sent as 0A
                // 0B.
                Byte[] byteData = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) inputData));
                // createSendData receives the command kind and the two parameter bytes.
                byte[] sendData = createSendData(CmdType, byteData);
                DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 受信処理
            /// </summary>
            /// <param name="response">受信データ</param>
            /// <returns>受信結果解析情報（DS枝障害情報）</returns>
            //-----------------------------------------------------------------------
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Stays null when no response was received.
                ReceiveCmd receiveCmd = null;

                if (response != null)
                {
                    // Built only for a non-null response, since the constructor reads its Response
                    // field without a check.
                    receiveCmd = new ReceiveCmd(response);
                }

                // Every reply is logged once here, before acceptance is decided.
                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                // Accepts only success; nodata, invalidparameter and other each produce a log
                // entry and a null return.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateDsFailure Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            /// <summary>
            /// Outcome of one DS branch reply; on success State holds exactly one
            /// DsFailureInfo-sized record of raw bytes.
            /// </summary>
            public class ReceiveCmd
            {
                //--------------------------------------------
                // enum定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>該当データなし</summary>
                    nodata,
                    /// <summary>パラメータ不正</summary>
                    invalidparameter,
                    /// <summary>検知なし</summary>
                    other
                }

                //--------------------------------------------
                // プロパティ定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>
                /// 解析したデータ
                /// </summary>
                public byte[] State { get; set; }

                //-----------------------------------------------------------------------
                /// <summary>
                /// デフォルトコンストラクタ。
                /// </summary>
                /// <param name="receiveData">値の受信になったレスポンス情報</param>
                //-----------------------------------------------------------------------
                public ReceiveCmd(ResponseData receiveData)
                {
                    // Reuses DsFailureInfo.RecordLen, so the minimum payload length and the copied
                    // length are both 5 and stay in step if the record size changes.
                    int lenData = DsFailureInfo.RecordLen;

                    ResponseData = receiveData;
                    // Any code not matched below, or a short success payload, leaves the result at
                    // other.
                    ResponseCode = eResponseCode.other;

                    // Same code mapping as the zone reply: 0x0000 gives success when enough data
                    // is present, 0x0200 nodata, 0x0902 invalidparameter, anything else other.
                    if (receiveData.Response == 0x0000)
                    {
                        // A success reply with fewer than 5 payload bytes stays at other and is
                        // rejected by the parser.
                        if (this.ResponseData.PayloadData.Length >= lenData)
                        {
                            var payloadData = this.ResponseData.PayloadData;
                            // Copies the first record directly rather than through
                            // DsFailureInfo.Parse, so State is a raw byte array, not a
                            // DsFailureInfo object.
                            State = payloadData.Skip(0).Take(lenData).ToArray();
                            ResponseCode = eResponseCode.success;
                        }
                    }
                    else if (receiveData.Response == 0x0200)
                    {
                        ResponseCode = eResponseCode.nodata;
                    }
                    else if (receiveData.Response == 0x0902)
                    {
                        ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                #region プロパティ定義
                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                #endregion

                /// <summary>
                /// 内容文字列取得
                /// </summary>
                /// <returns>文字列</returns>
                public override string ToString()
                {
                    StringBuilder buf = new StringBuilder();

                    buf.Append("Ret=" + ResponseCode);
                    // Detailed log output adds the raw response and the State bytes; otherwise
                    // only the result code is printed.
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        buf.Append(",ResData=" + this.ResponseData);
                        buf.Append(",State=" + LogUtil.outputObjectStr(State));
                    }
                    return buf.ToString();
                }
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// RM障害情報格納クラス
        /// </summary>
        //-----------------------------------------------------------------------
        public class RmFailureInfo
        {
            //-----------------------------------------------------------------------
            /// <summary>
            /// ブロック状態
            /// </summary>
            //-----------------------------------------------------------------------
            public byte[] State { get; set; }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 取得データ有無
            /// </summary>
            //-----------------------------------------------------------------------
            public bool IsEnable { get; set; }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 結果取得用のデータサイズ
            /// </summary>
            //-----------------------------------------------------------------------
            public static int RecordLen { get { return 10; } }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 文字化処理
            /// </summary>
            /// <returns>文字列</returns>
            //-----------------------------------------------------------------------
            public override string ToString()
            {
                StringBuilder buf = new StringBuilder();

                buf.Append("[RmFailureInfo]:");
                buf.Append("State=" + LogUtil.outputObjectStr(State));

                return buf.ToString();
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 解析処理
            /// </summary>
            /// <param name="data">解析データ</param>
            /// <param name="index">解析開始位置（解析終了後の位置が設定される）</param>
            /// <returns>解析情報</returns>
            //-----------------------------------------------------------------------
            public static RmFailureInfo Parse(byte[] data, ref int index)
            {
                // Same bounds rule as DsFailureInfo.Parse but for 10-byte records: reading at
                // index 70 from an 80-byte array needs 70 + 10 = 80 ≤ 80, so it succeeds and moves
                // the cursor to 80.
                if (index + RecordLen <= data.Length)
                {
                    RmFailureInfo info = new RmFailureInfo();
                    // Copies exactly ten bytes from the current cursor position into a new array.
                    info.State = data.Skip(index).Take(RmFailureInfo.RecordLen).ToArray();
                    info.IsEnable = true;

                    // Moves the shared cursor past the record just read, so the next call starts
                    // at the following record.
                    index += RmFailureInfo.RecordLen;
                    return info;
                }
                else
                {
                    // Too few bytes remain for a full record; the cursor is not moved.
                    return null;
                }
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// RM障害確認コマンド
        /// </summary>
        //-----------------------------------------------------------------------
        public class GetStateRmFailure : CmdBase, ISendCmd<UInt16>, IReceiveCmd<GetStateRmFailure.ReceiveCmd>
        {
            /// <summary>
            /// コマンド種別
            /// </summary>
            public override eCmdType CmdType
            {
                // Fixed command kind for RM failure queries.
                get { return eCmdType.GetStateRmFailure; }
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 送信データ作成
            /// </summary>
            /// <param name="inputData">Param</param>
            /// <returns>送信データ</returns>
            //-----------------------------------------------------------------------
            public byte[] sendDataBuild(ushort inputData)
            {
                // Two-byte big-endian encoding of the parameter, identical to the other failure
                // queries in this file.
                Byte[] byteData = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) inputData));
                byte[] sendData = createSendData(CmdType, byteData);
                DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 受信処理
            /// </summary>
            /// <param name="response">受信データ</param>
            /// <returns>受信結果解析情報（RM障害情報）</returns>
            //-----------------------------------------------------------------------
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;

                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                // Only success yields a result; every other code produces a log entry and a null
                // return.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateRmFailure Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            /// <summary>
            /// Outcome of one RM reply; on success Rm holds eight parsed RmFailureInfo records.
            /// </summary>
            public class ReceiveCmd
            {
                //--------------------------------------------
                // enum定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>該当データなし</summary>
                    nodata,
                    /// <summary>パラメータ不正</summary>
                    invalidparameter,
                    /// <summary>検知なし</summary>
                    other
                }

                /// <summary>
                /// RM接続状態（State[0]）: 接続 / 未接続 / 接続数超過 / ID重複 / 接続異常
                /// </summary>
                public const byte RM_CONNECT = VxCommandBaseClass.ReceiveCmd.RM_CONNECT;
                /// <summary>
                /// These take their values from VxCommandBaseClass.ReceiveCmd, so both classes
                /// compare against the same numbers. Per the summary they describe State[0] of an
                /// RM record; the parsing here does not use them.
                /// </summary>
                public const byte RM_NON = VxCommandBaseClass.ReceiveCmd.RM_NON;
                public const byte RM_OVER = VxCommandBaseClass.ReceiveCmd.RM_OVER;
                public const byte RM_DUPLICATION = VxCommandBaseClass.ReceiveCmd.RM_DUPLICATION;
                public const byte RM_ERROR = VxCommandBaseClass.ReceiveCmd.RM_ERROR;

                //--------------------------------------------
                // プロパティ定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>
                /// 解析したデータ
                /// </summary>
                public RmFailureInfo[] Rm { get; set; }

                //-----------------------------------------------------------------------
                /// <summary>
                /// デフォルトコンストラクタ。
                /// </summary>
                /// <param name="receiveData">値の受信になったレスポンス情報</param>
                //-----------------------------------------------------------------------
                public ReceiveCmd(ResponseData receiveData)
                {
                    // Eight records of 10 bytes each, so a success reply needs at least 80 payload
                    // bytes.
                    int lenData = RmFailureInfo.RecordLen * 8;

                    ResponseData = receiveData;
                    ResponseCode = eResponseCode.other;

                    if (receiveData.Response == 0x0000)
                    {
                        // Checking all 80 bytes up front means each of the eight Parse calls below
                        // finds a full record, so on success no element of Rm is null. A 79-byte
                        // payload keeps the code at other and leaves Rm null.
                        if (this.ResponseData.PayloadData.Length >= lenData)
                        {
                            var payloadData = this.ResponseData.PayloadData;

                            // RM障害情報作成
                            this.Rm = new RmFailureInfo[8];
                            // Cursor passed by reference to each Parse call; each call advances it
                            // by 10, giving offsets 0, 10, …, 70.
                            int index = 0;
                            for (int loop = 0; loop < this.Rm.Length; loop++)
                            {
                                // Records are read in order, so Rm[k] holds payload bytes 10k
                                // through 10k+9; bytes from offset 80 onward are ignored.
                                this.Rm[loop] = RmFailureInfo.Parse(payloadData, ref index);
                            }

                            // Set only after all eight records are parsed.
                            ResponseCode = eResponseCode.success;
                        }
                    }
                    else if (receiveData.Response == 0x0200)
                    {
                        // Rm stays null for nodata, as it does for invalidparameter and other.
                        ResponseCode = eResponseCode.nodata;
                    }
                    else if (receiveData.Response == 0x0902)
                    {
                        ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                #region プロパティ定義
                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                #endregion

                /// <summary>
                /// 内容文字列取得
                /// </summary>
                /// <returns>文字列</returns>
                public override string ToString()
                {
                    StringBuilder buf = new StringBuilder();

                    buf.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        buf.Append(",ResData=" + this.ResponseData);
                        // Rm is null here for any reply that was not a successful one.
                        buf.Append(",Rm=" + LogUtil.outputObjectStr(this.Rm));
                    }
                    return buf.ToString();
                }
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// 行障害確認コマンド
        /// </summary>
        //-----------------------------------------------------------------------
        public class GetStateLineFailure : CmdBase, ISendCmd<UInt16>, IReceiveCmd<GetStateLineFailure.ReceiveCmd>
        {
            /// <summary>
            /// コマンド種別
            /// </summary>
            public override eCmdType CmdType
            {
                // Fixed command kind for line failure queries.
                get { return eCmdType.GetStateLineFailure; }
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 送信データ作成
            /// </summary>
            /// <param name="inputData">Param</param>
            /// <returns>送信データ</returns>
            //-----------------------------------------------------------------------
            public byte[] sendDataBuild(ushort inputData)
            {
                // Two-byte big-endian parameter, encoded the same way as in the other failure
                // queries.
                Byte[] byteData = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) inputData));
                byte[] sendData = createSendData(CmdType, byteData);
                DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 受信処理
            /// </summary>
            /// <param name="response">受信データ</param>
            /// <returns>受信結果解析情報（行障害情報）</returns>
            //-----------------------------------------------------------------------
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;

                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                // Accepts only success; all other mapped codes are logged and turned into null.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateLineFailure Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            /// <summary>
            /// Outcome of one line reply; on success State holds the first four payload bytes.
            /// </summary>
            public class ReceiveCmd
            {
                //--------------------------------------------
                // enum定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>該当データなし</summary>
                    nodata,
                    /// <summary>パラメータ不正</summary>
                    invalidparameter,
                    /// <summary>検知なし</summary>
                    other
                }

                //--------------------------------------------
                // プロパティ定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>
                /// 解析したデータ
                /// </summary>
                public byte[] State { get; set; }

                //-----------------------------------------------------------------------
                /// <summary>
                /// デフォルトコンストラクタ。
                /// </summary>
                /// <param name="receiveData">値の受信になったレスポンス情報</param>
                //-----------------------------------------------------------------------
                public ReceiveCmd(ResponseData receiveData)
                {
                    ResponseData = receiveData;
                    // Default for unmatched codes and for success replies that are too short.
                    ResponseCode = eResponseCode.other;

                    if (receiveData.Response == 0x0000)
                    {
                        // Four bytes is the fixed minimum here. A shorter success payload stays at
                        // other and State stays null.
                        if (this.ResponseData.PayloadData.Length >= 4)
                        {
                            var payloadData = this.ResponseData.PayloadData;
                            // Copies exactly four bytes; anything after them in the payload is
                            // ignored.
                            State = payloadData.Skip(0).Take(4).ToArray();
                            ResponseCode = eResponseCode.success;
                        }
                    }
                    else if (receiveData.Response == 0x0200)
                    {
                        ResponseCode = eResponseCode.nodata;
                    }
                    else if (receiveData.Response == 0x0902)
                    {
                        ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                #region プロパティ定義
                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                #endregion

                /// <summary>
                /// 内容文字列取得
                /// </summary>
                /// <returns>文字列</returns>
                public override string ToString()
                {
                    StringBuilder buf = new StringBuilder();

                    buf.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        buf.Append(",ResData=" + this.ResponseData);
                        // State is null here unless the reply succeeded.
                        buf.Append(",State=" + LogUtil.outputObjectStr(State));
                    }
                    return buf.ToString();
                }
            }
        }

        /// <summary>
        /// ユニット障害（アイソレーター）問い合わせコマンド
        /// </summary>
        public class GetStateIsolatorFailure : VxCommandBaseClass
        {
            /// <summary>
            /// Command kind reported to the VxCommandBaseClass base.
            /// </summary>
            public override eCmdType CmdType => eCmdType.GetStateIsolatorFailure;

            /// <summary>
            /// Delegates entirely to the base build method with the given Param; this class adds no
            /// encoding of its own.
            /// </summary>
            public byte[] sendDataBuild(Param inputData)
            {
                return build(inputData);
            }

            /// <summary>
            /// 送受信パラメータ
            /// </summary>
            public class Param : BaseParam
            {
                /// <summary>
                /// Unit identifier that GetNetworkOrderedBytes sends as two big-endian bytes.
                /// </summary>
                public UInt16 VxID;

                public override string ToString()
                {
                    // X2 pads to at least two hex digits, so 0x0005 logs as 0x05 and 0x1234 as
                    // 0x1234.
                    return $"VxID=0x{VxID:X2}";
                }

                public override byte[] GetNetworkOrderedBytes()
                {
                    // Same reinterpret-and-swap as the CmdBase queries: VxID 0x0102 produces 01
                    // 02. ToArray returns a copy of the array GetBytes already created.
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)VxID)).ToArray();
                }
            }

            /// <summary>
            /// ユニット障害（アイソレーター） 応答パラメータ
            /// </summary>
            public class ModelControl
            {
                /// <summary>
                /// Turns the payload of an isolator reply into two five-byte records.
                /// </summary>
                public ModelControl(byte[] payload)
                {
                    // Needs 10 bytes for two records; a null or shorter payload leaves State null
                    // rather than partly filled.
                    if (payload != null && payload.Length >= 10)
                    {
                        // Records start at offsets 0 and 5, so the first covers bytes 0–4 and the
                        // second bytes 5–9; bytes beyond offset 9 are ignored.
                        State = new[] {
                        new Isolator(payload, 0),
                        new Isolator(payload, 5)
                        };
                    }
                }

                /// <summary>
                /// Get-only and assigned in the constructor only; null when the payload was too
                /// short.
                /// </summary>
                public Isolator[] State { get; }

                /// <summary>
                /// アイソレーター障害情報（1台分）
                /// </summary>
                public class Isolator
                {
                    /// <summary>
                    /// Reads five consecutive bytes starting at start. If the array is too short,
                    /// every property stays 0, so a zero value cannot be told apart from missing
                    /// data.
                    /// </summary>
                    public Isolator(byte[] d, int start)
                    {
                        if (d.Length >= start + 5)
                        {
                            // Byte order within one record: Connect, Unit, Communication, Power
                            // and SPLine at offsets 0 through 4 from start.
                            this.Connect = d[start + 0];
                            this.Unit = d[start + 1];
                            this.Communication = d[start + 2];
                            this.Power = d[start + 3];
                            this.SPLine = d[start + 4];
                        }
                    }

                    public byte Connect { get; }
                    public byte Unit { get; }
                    public byte Communication { get; }
                    public byte Power { get; }
                    public byte SPLine { get; }
                }
            }
        }

        /// <summary>
        /// ユニット障害 アンプキットトラブル問い合わせコマンド
        /// </summary>
        public class GetStatePmFailure : VxCommandBaseClass
        {
            /// <summary>
            /// Command kind reported to the VxCommandBaseClass base for amplifier-kit queries.
            /// </summary>
            public override eCmdType CmdType => eCmdType.GetStatePmFailure;

            /// <summary>
            /// Framing is left to the base build method; only the Param is supplied here.
            /// </summary>
            public byte[] sendDataBuild(Param inputData)
            {
                return build(inputData);
            }

            /// <summary>
            /// 送受信パラメータ
            /// </summary>
            public class Param : BaseParam
            {
                /// <summary>
                /// Identifier sent as two big-endian bytes, as in the isolator query.
                /// </summary>
                public UInt16 VxID;

                public override string ToString()
                {
                    return $"VxID=0x{VxID:X2}";
                }

                public override byte[] GetNetworkOrderedBytes()
                {
                    // VxID 0x00FF becomes 00 FF; the cast to short keeps the bit pattern for
                    // values above 0x7FFF.
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)VxID)).ToArray();
                }

                /// <summary>
                /// Parameterless constructor; VxID stays 0 until it is assigned.
                /// </summary>
                public Param()
                {
                }
            }

            /// <summary>
            /// ユニット障害 アンプキットトラブル 応答パラメータ
            /// </summary>
            public class ModelControl
            {
                /// <summary>
                /// Turns an amplifier-kit reply into a single one-byte record.
                /// </summary>
                public ModelControl(byte[] payload)
                {
                    // A null or empty payload leaves State null.
                    if (payload != null && payload.Length >= 1)
                    {
                        // Only the first payload byte is read, so when State is set it always has
                        // exactly one element.
                        State = new[] {
                        new PM(payload, 0)
                        };
                    }
                }

                public PM[] State { get; }

                /// <summary>
                /// アンプキットトラブル情報（1台分）
                /// </summary>
                public class PM
                {
                    public PM(byte[] d, int start)
                    {
                        // Guards against a start offset beyond the array; PmUnicast stays 0 in
                        // that case.
                        if (d.Length >= start + 1)
                        {
                            this.PmUnicast = d[start + 0];
                        }
                    }

                    public byte PmUnicast { get; }
                }
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// 時刻取得コマンド
        /// </summary>
        //-----------------------------------------------------------------------
        public class MentTimeGet : CmdBase, ISendCmd, IReceiveCmd<MentTimeGet.ReceiveCmd>
        {
            /// <summary>
            /// コマンド種別
            /// </summary>
            public override eCmdType CmdType
            {
                // Fixed command kind for the time query.
                get { return eCmdType.MentTimeGet; }
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 送信データ作成
            /// </summary>
            /// <returns>送信データ</returns>
            //-----------------------------------------------------------------------
            public byte[] sendDataBuild()
            {
                // This request carries no parameter bytes; createSendData is given only the
                // command kind.
                byte[] sendData = createSendData(CmdType);
                DetailLog.WriteA("CmdType=[{0}], sendData=[{1}]", CmdType, LogUtil.outputByteStr(sendData));
                return sendData;
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 受信処理
            /// </summary>
            /// <param name="response">受信データ</param>
            /// <returns>受信結果解析情報</returns>
            //-----------------------------------------------------------------------
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;

                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                // Only success is accepted; every other reply maps to other and comes back as
                // null.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("MentTimeGet Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            /// <summary>
            /// Outcome of a time query; on success TimerStr holds the whole payload as text.
            /// </summary>
            public class ReceiveCmd
            {
                //--------------------------------------------
                // enum定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>検知なし</summary>
                    other
                }

                //--------------------------------------------
                // プロパティ定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }

                /// <summary>
                /// 解析した時刻
                /// </summary>
                public string TimerStr { get; set; }

                //-----------------------------------------------------------------------
                /// <summary>
                /// デフォルトコンストラクタ。
                /// </summary>
                /// <param name="receiveData">値の受信になったレスポンス情報</param>
                //-----------------------------------------------------------------------
                public ReceiveCmd(ResponseData receiveData)
                {
                    ResponseData = receiveData;
                    // Any code other than 0x0000 leaves the result at other; this enum has no
                    // nodata or invalidparameter case.
                    ResponseCode = eResponseCode.other;

                    // Unlike the failure replies, any 0x0000 reply counts as success, whatever its
                    // payload length.
                    if (receiveData.Response == 0x0000)
                    {
                        ResponseCode = eResponseCode.success;

                        var payloadData = this.ResponseData.PayloadData;
                        int len = payloadData.Length;
                        // Take(len) with len equal to the full length copies the whole payload
                        // into a new array.
                        var buf = payloadData.Skip(0).Take(len).ToArray();
                        // Decodes every payload byte as ASCII without trimming; bytes above 0x7F
                        // become '?', and an empty payload gives an empty string.
                        TimerStr = System.Text.Encoding.ASCII.GetString(buf);
                    }
                }

                #region プロパティ定義
                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                #endregion

                /// <summary>
                /// 内容文字列取得
                /// </summary>
                /// <returns>文字列</returns>
                public override string ToString()
                {
                    StringBuilder buf = new StringBuilder();

                    buf.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        buf.Append(",ResData=" + this.ResponseData);
                        buf.Append(",TimerStr=" + TimerStr);
                    }
                    return buf.ToString();
                }
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// 時刻補正コマンド
        /// </summary>
        //-----------------------------------------------------------------------
        public class MentTimeUpdate : CmdBase, ISendCmd<string, int>, IReceiveCmd<MentTimeUpdate.ReceiveCmd>
        {
            /// <summary>
            /// コマンド種別
            /// </summary>
            public override eCmdType CmdType
            {
                // Fixed command kind for the time-set request.
                get { return eCmdType.MentTimeUpdate; }
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 送信データ作成
            /// </summary>
            /// <param name="inputData">ユニット情報</param>
            /// <param name="timezone">タイムゾーン</param>
            /// <returns>送信データ</returns>
            //-----------------------------------------------------------------------
            public byte[] sendDataBuild(string inputData, int timezone)
            {
                // The time text is sent as ASCII with no length prefix or terminator; characters
                // outside ASCII become '?', and a null string makes GetBytes throw
                // ArgumentNullException.
                byte[] byteData = System.Text.Encoding.ASCII.GetBytes(inputData);

                // 文字列にタイムゾーンデータを追加
                byteData = byteData.Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(timezone))).ToArray();

                // The payload is the text followed by a four-byte big-endian timezone, e.g. text
                // "AB" with timezone 9 gives 41 42 00 00 00 09. The int overload of
                // HostToNetworkOrder is used, so a negative timezone goes out in two's complement.
                byte[] sendData = createSendData(CmdType, byteData);
                // Logs the full frame together with both inputs, so the encoded and raw forms can
                // be compared.
                DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}], timezone=[{3}]", CmdType, LogUtil.outputByteStr(sendData), inputData, timezone);
                return sendData;
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 受信処理
            /// </summary>
            /// <param name="response">受信データ</param>
            /// <returns>受信結果解析情報</returns>
            //-----------------------------------------------------------------------
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;

                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                // Only success is accepted; invalidparameter and other are logged and returned as
                // null.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("MentTimeUpdate Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            /// <summary>
            /// Outcome of a time-set reply; it carries only a result code and the raw response,
            /// with no payload data.
            /// </summary>
            public class ReceiveCmd
            {
                //--------------------------------------------
                // enum定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>パラメータ不正</summary>
                    invalidparameter,
                    /// <summary>検知なし</summary>
                    other,
                }

                //--------------------------------------------
                // プロパティ定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }

                //-----------------------------------------------------------------------
                /// <summary>
                /// デフォルトコンストラクタ。
                /// </summary>
                /// <param name="receiveData">値の受信になったレスポンス情報</param>
                //-----------------------------------------------------------------------
                public ReceiveCmd(ResponseData receiveData)
                {
                    ResponseData = receiveData;
                    ResponseCode = eResponseCode.other;

                    // 0x0000 maps to success and 0x0902 to invalidparameter; there is no nodata
                    // case here, so 0x0200 becomes other.
                    if (receiveData.Response == 0x0000)
                    {
                        ResponseCode = eResponseCode.success;
                    }
                    else if (receiveData.Response == 0x0902)
                    {
                        ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                #region プロパティ定義
                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                #endregion

                /// <summary>
                /// 内容文字列取得
                /// </summary>
                /// <returns>文字列</returns>
                public override string ToString()
                {
                    StringBuilder buf = new StringBuilder();

                    buf.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        // The response is the only detail this reply has to print.
                        buf.Append(",ResData=" + this.ResponseData);
                    }
                    return buf.ToString();
                }
            }
        }

        /// <summary>
        /// サマータイム確認コマンド
        /// </summary>
        public class MentSummerTimeGet : VxCommandBaseClass
        {
            /// <summary>
            /// Command kind reported to the base class for the summer-time query.
            /// </summary>
            public override eCmdType CmdType => eCmdType.MentSummerTimeGet;

            public byte[] sendDataBuild()
            {
                // Passes an explicit null Param, so this class contributes no parameter bytes.
                return build(inputData: null);
            }
        }

        /// <summary>
        /// サマータイム更新コマンド
        /// </summary>
        public class MentSummerTimeUpdate : VxCommandBaseClass
        {
            /// <summary>
            /// Command kind reported to the base class for the summer-time update.
            /// </summary>
            public override eCmdType CmdType => eCmdType.MentSummerTimeUpdate;

            public byte[] sendDataBuild(Param inputData)
            {
                // The whole request is produced by the base build method from this Param.
                return build(inputData);
            }

            /// <summary>
            /// 送受信パラメータ
            /// </summary>
            public class Param : BaseParam
            {
                /// <summary>
                /// Use has no initializer and therefore starts at 0.
                /// </summary>
                public byte Use;
                /// <summary>
                /// Initial values when not overridden: StartMonth 1, StartWeek 1, StartDay 0,
                /// StartHour 0, EndMonth 12, EndWeek 5, EndDay 6, EndHour 23.
                /// </summary>
                public byte StartMonth = 1;
                public byte StartWeek = 1;
                public byte StartDay;
                public byte StartHour;
                public byte EndMonth = 12;
                public byte EndWeek = 5;
                public byte EndDay = 6;
                public byte EndHour = 23;

                public override string ToString()
                {
                    // Each field is a single byte, so X2 always prints exactly two hex digits.
                    return $"Use=0x{Use:X2}, StartMonth=0x{StartMonth:X2}, StartWeek=0x{StartWeek:X2}, StartDay=0x{StartDay:X2}, StartHour=0x{StartHour:X2}, EndMonth=0x{EndMonth:X2}, EndWeek=0x{EndWeek:X2}, EndDay=0x{EndDay:X2}, EndHour=0x{EndHour:X2}";
                }

                public override byte[] GetNetworkOrderedBytes()
                {
                    // Exactly nine bytes, one per field in declaration order. Single bytes need no
                    // byte-order conversion, so this array order is the wire layout, and
                    // reordering it changes what is sent.
                    return new[] { Use, StartMonth, StartWeek, StartDay, StartHour, EndMonth, EndWeek, EndDay, EndHour };
                }
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// IMP初期化コマンド
        /// </summary>
        //-----------------------------------------------------------------------
        public class MentImpInit : CmdBase, ISendCmd<ushort[]>, IReceiveCmd<MentImpInit.ReceiveCmd>
        {
            /// <summary>
            /// コマンド種別
            /// </summary>
            public override eCmdType CmdType
            {
                // Fixed command kind for IMP initialization.
                get { return eCmdType.MentImpInit; }
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 送信データ作成
            /// </summary>
            /// <param name="inputData">ユニット情報</param>
            /// <returns>送信データ</returns>
            //-----------------------------------------------------------------------
            public byte[] sendDataBuild(ushort[] inputData)
            {
                // The frame starts with the element count as a two-byte big-endian value; casting
                // the count to short keeps its low 16 bits.
                var byteData = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) inputData.Length));
                // Each id follows as two big-endian bytes, so {1, 0x0203} yields 00 02 00 01 02
                // 03, and an empty array yields just 00 00. A null array throws when Length is
                // read above.
                foreach (ushort u in inputData)
                {
                    // Concat followed by ToArray builds a new array on each pass, appending the
                    // ids in input order.
                    byteData = byteData.Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) u))).ToArray();
                }
                // byteData is already an array; ToArray hands createSendData a copy of it.
                byte[] sendData = createSendData(CmdType, byteData.ToArray());
                // The input ids are logged as a list next to the encoded frame.
                DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, LogUtil.outputByteStr(sendData), LogUtil.outputObjectStr(inputData));
                return sendData;
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 受信処理
            /// </summary>
            /// <param name="response">受信データ</param>
            /// <returns>受信結果解析情報</returns>
            //-----------------------------------------------------------------------
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;

                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                // Unlike the other parsers, this one accepts processing as well as success, so a
                // non-null result may mean the work is still under way; callers must read
                // ResponseCode to tell the two apart.
                if (receiveCmd == null || (receiveCmd.ResponseCode == ReceiveCmd.eResponseCode.invalidparameter || receiveCmd.ResponseCode == ReceiveCmd.eResponseCode.other))
                {
                    DetailLog.Write("MentImpInit Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            /// <summary>
            /// Outcome of an IMP initialization reply, with four possible codes.
            /// </summary>
            public class ReceiveCmd
            {
                //--------------------------------------------
                // enum定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>成功</summary>
                    success,
                    /// <summary>処理中</summary>
                    processing,
                    /// <summary>パラメータ不正</summary>
                    invalidparameter,
                    /// <summary>検知なし</summary>
                    other,
                }

                //--------------------------------------------
                // プロパティ定義
                //--------------------------------------------

                /// <summary>
                /// 受信結果コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }

                //-----------------------------------------------------------------------
                /// <summary>
                /// デフォルトコンストラクタ。
                /// </summary>
                /// <param name="receiveData">値の受信になったレスポンス情報</param>
                //-----------------------------------------------------------------------
                public ReceiveCmd(ResponseData receiveData)
                {
                    ResponseData = receiveData;
                    ResponseCode = eResponseCode.other;

                    // 0x0000 maps to success, 0x0001 to processing and 0x0902 to invalidparameter;
                    // anything else, including 0x0200, stays other.
                    if (receiveData.Response == 0x0000)
                    {
                        ResponseCode = eResponseCode.success;
                    }
                    else if (receiveData.Response == 0x0001)
                    {
                        ResponseCode = eResponseCode.processing;
                    }
                    else if (receiveData.Response == 0x0902)
                    {
                        ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                #region プロパティ定義
                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                #endregion

                /// <summary>
                /// 内容文字列取得
                /// </summary>
                /// <returns>文字列</returns>
                public override string ToString()
                {
                    StringBuilder buf = new StringBuilder();

                    buf.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        // Only the raw response is added, since this reply has no parsed fields.
                        buf.Append(",ResData=" + this.ResponseData);
                    }
                    return buf.ToString();
                }
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// IMP状態確認コマンド
        /// </summary>
        //-----------------------------------------------------------------------
        public partial class MentImpGetState : CmdBase, ISendCmd, IReceiveCmd<MentImpGetState.ReceiveCmd>
        {
            /// <summary>
            /// コマンド種別
            /// </summary>
            public override eCmdType CmdType
            {
                // Fixed command kind for the IMP state query.
                get { return eCmdType.MentImpGetState; }
            }

            //-----------------------------------------------------------------------
            /// <summary>
            /// 送信データ作成
            /// </summary>
            /// <returns>送信データ</returns>
            //-----------------------------------------------------------------------
            public byte[] sendDataBuild()
            {
                // Request with no parameter bytes, built the same way as the time query.
                byte[] sendData = createSendData(CmdType);
                DetailLog.WriteA("CmdType=[{0}], sendData=[{1}]", CmdType, LogUtil.outputByteStr(sendData));
                return sendData;
            }
        }
    }
}
