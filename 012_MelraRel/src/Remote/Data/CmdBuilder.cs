/*
 * Builds request frames for a family of status-query commands and turns their replies into typed
 * objects. Most command classes pair a send side with a receive side: sendDataBuild turns
 * arguments into big-endian bytes and passes them with the command type to
 * CmdBuilder.createSendData. The caller then hands the reply, as ResponseData, to
 * receiveDataParser, which wraps it in that command's ReceiveCmd. Each ReceiveCmd constructor
 * checks the Response value and the payload length, reads 16-bit big-endian fields, and raises
 * ResponseCode to success only when its length checks pass. The parsers log the result and return
 * null for anything but success, so the reason for a failure is kept only in the detail log.
 */
using Log;
using System;
using System.Linq;
using System.Text;

namespace MelraRel.Remote.Data
{
    /// <summary>
    /// コマンド生成クラス
    /// </summary>
    public partial class CmdBuilder
    {
        /// <summary>
        /// [OBE向け無線モジュール設定]代表装置情報および状態情報取得
        /// </summary>
        public partial class  GetStateLeader : CmdBase, ISendCmd, IReceiveCmd<GetStateLeader.ReceiveCmd>
        {
            /// <summary>
            /// OBE向け無線モジュール設定より応答される状態情報
            /// </summary>
            public partial class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果。
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>0:正常</summary>
                    success = 0,
                    /// <summary>1:データなし</summary>
                    nodata,
                    /// <summary>2:その他異常</summary>
                    other,
                }

                /// <summary>
                /// コマンドに対して受信した応答を整理したもの
                /// </summary>
                /// <param name="receiveData">応答データ</param>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // The raw reply is stored before any decoding, so ToString can print it even
                    // when the payload turns out to be too short.
                    this.ResponseData = receiveData;
                    // The pessimistic default means three outcomes: a short payload ends as other,
                    // any Response value that is neither zero nor 0x0200 ends as other, and only
                    // the branches below can change it.
                    this.ResponseCode = eResponseCode.other;
                    // Only a zero Response carries fields to read. Each field below is read with
                    // BitConverter.ToInt16, which uses host byte order, and is then passed through
                    // NetworkToHostOrder, so the two bytes are decoded big-endian on any host.
                    if (receiveData.Response == 0x00)
                    {
                        //「レスポンス詳細」に「0:正常」が入っている場合は、OBE向け無線モジュール設定より応答される状態情報に示す情報を本データにセットする。
                        byte[] data = this.ResponseData.PayloadData;
                        // The three 2-byte header fields (IPv6 flag, unit ID, address byte count)
                        // must all be present before any read, or ToInt16 at offset 4 would throw.
                        // The flag counts as true only when it decodes to exactly 1, so 00 01
                        // gives true and 00 00 or 00 02 gives false.
                        if (data.Length >= 2 + 2 + 2)
                        {
                            //IPv6 フラグ
                            this.IsIPv6 = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0)) == 1;
                            //ユニットID
                            this.UnitID = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 2));
                            //IP アドレスバイト数
                            int ipAddressByte = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 4));
                            // The declared address length comes from the third header field, so it
                            // is at most 65535 and 6 + length cannot overflow an int. Example
                            // payload 00 01 00 2A 00 04 C0 A8 01 0A: flag 1, UnitID 42, length 4,
                            // and 6 + 4 = 10 <= 10, so IpAddress becomes C0 A8 01 0A. Bytes past
                            // the declared length are ignored, and a length of 0 gives an empty
                            // array that still counts as success.
                            if (6 + ipAddressByte <= data.Length)
                            {
                                //IP アドレス
                                this.IpAddress = data.Skip(6).Take(ipAddressByte).ToArray();
                                // Success is set only after IpAddress is filled. When the length
                                // check above fails, IsIPv6 and UnitID have already been set, but
                                // ResponseCode stays other.
                                this.ResponseCode = eResponseCode.success;
                            }
                        }
                    }
                    else if (receiveData.Response == 0x0200)
                    {
                        // A nodata reply leaves every decoded field at its default, so IpAddress
                        // stays null and UnitID stays 0.
                        this.ResponseCode = eResponseCode.nodata;
                    }
                }

                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                /// <summary>
                /// ユニットID
                /// </summary>
                public int UnitID { get; set; }
                /// <summary>
                /// IP アドレス
                /// </summary>
                public byte[] IpAddress { get; set; }

                /// <summary>
                /// The log text always starts with the result code. The raw reply and the decoded
                /// fields are added only when the DetailLogOutput setting is on.
                /// </summary>
                public override string ToString()
                {
                    StringBuilder dataStr = new StringBuilder();
                    dataStr.Append("Ret=" + this.ResponseCode);
                    // The setting is read on every call, so changing it affects the next log line
                    // without rebuilding this object.
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        dataStr.Append(",ResData=" + this.ResponseData);
                        dataStr.Append(",IsIPv6=" + this.IsIPv6.ToString());
                        dataStr.Append(",UnitID=" + this.UnitID);
                        dataStr.Append(",IpAddress=" + (this.IpAddress == null ? "null" : string.Join(".", this.IpAddress)));
                    }
                    // Nothing here throws on a failed decode, because every field it prints is
                    // either a value type or checked for null.
                    return dataStr.ToString();
                }
            }
        }
        /// <summary>
        /// [OBE向け無線モジュール設定]基準プロトコルパターン番号および状態情報取得
        /// </summary>
        public class GetStateBasePattern : CmdBase, ISendCmd, IReceiveCmd<GetStateBasePattern.ReceiveCmd>
        {
            /// <summary>
            /// [OBE向け無線モジュール設定]基準プロトコルパターン番号および状態情報取得データ送信クラス
            /// </summary>
            public override eCmdType CmdType
            {
                // This fixed value selects the frame that createSendData builds, and it is also
                // the command name written to the log.
                get { return eCmdType.GetStateBasePattern; }
            }

            #region 送信

            /// <summary>
            /// 送信データを生成します。
            /// </summary>
            /// <returns>送信データ(コマンド)</returns>
            public byte[] sendDataBuild()
            {
                // This command has no arguments, so the frame is built from the command type alone
                // with no payload bytes.
                byte[] buff = CmdBuilder.createSendData(this.CmdType);
                // LogUtil.outputByteStr formats the finished frame, so the log shows exactly the
                // bytes returned to the caller.
                var message = string.Format("CmdType=[{0}], sendData=[{1}]", this.CmdType, LogUtil.outputByteStr(buff));
                // The frame is logged before it is returned, so the record exists even if the
                // caller never manages to send it.
                DetailLog.WriteA(message);
                return buff;
            }

            #endregion

            #region 受信

            /// <summary>
            /// コマンド応答を解析し、管理者クラス内で使用しやすい形に変換して返します。
            /// </summary>
            /// <param name="response">送受信完了データ</param>
            /// <returns>コマンド応答パースデータ / null(パース失敗時)</returns>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Starting from null covers a null response, which skips construction and falls
                // straight into the error branch below.
                ReceiveCmd receiveCmd = null;

                // The guard is needed because the ReceiveCmd constructor reads
                // receiveData.Response at once and would throw a NullReferenceException on null.
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                // string.Format prints a null argument as empty text, so a missing reply logs as
                // receiveCmd=[]. Otherwise the object's own ToString is used.
                var message = string.Format("receiveCmd=[{0}]", receiveCmd);
                DetailLog.WriteA(message);

                // Every ResponseCode other than success is treated as a failure here, including
                // the reply arriving with a short payload.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    // Concatenating a null reference adds nothing, so a missing reply logs as
                    // error=[] and a failed decode logs its ToString text.
                    DetailLog.Write("GetStateBasePattern Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");
                    // Callers get only null back and cannot tell a missing reply from a bad one.
                    // The difference survives only in the line just written to the log.
                    receiveCmd = null;
                }

                // A non-null result always has ResponseCode success and a decoded BasePatternNo.
                return receiveCmd;
            }

            /// <summary>
            /// OBE向け無線モジュール設定より応答される状態情報
            /// </summary>
            public class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果。
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>0:正常</summary>
                    success = 0,
                    /// <summary>1:その他異常</summary>
                    other,
                }
                /// <summary>
                /// コマンドに対して受信した応答を整理したもの
                /// </summary>
                /// <param name="receiveData">応答データ</param>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // Only the reply reference is kept. BasePatternNo stays 0 until a successful
                    // decode.
                    this.ResponseData = receiveData;
                    // Other is the only failure value this enum has, so every rejected reply,
                    // whatever its Response value, ends up here.
                    this.ResponseCode = eResponseCode.other;
                    // Because of the && short-circuit, PayloadData is touched only for a zero
                    // Response. Two bytes are enough: payload 00 07 gives BasePatternNo 7, and any
                    // bytes after the first two are ignored.
                    if (receiveData.Response == 0x00 &&
                        this.ResponseData.PayloadData.Length >= 2)
                    {
                        //「レスポンス詳細」に「0:正常」が入っている場合は、OBE向け無線モジュール設定より応答される状態情報に示す情報を本データにセットする。
                        byte[] data = this.ResponseData.PayloadData;
                        //基準プロトコルパターン番号
                        this.BasePatternNo = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));

                        // Success is set in the same branch as the read, so a zero Response with
                        // fewer than 2 payload bytes leaves the result as other.
                        this.ResponseCode = eResponseCode.success;
                    }
                }

                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                /// <summary>
                /// データパースした応答コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }
                /// <summary>
                /// 基準プロトコルパターン番号
                /// </summary>
                public int BasePatternNo { get; set; }

                /// <summary>
                /// Log出力に使用される文字列出力
                /// </summary>
                /// <returns>Logフォーマット文字列</returns>
                public override string ToString()
                {
                    // Built the same way as the other ReceiveCmd log strings: the code always, the
                    // details only with detail logging on.
                    StringBuilder dataStr = new StringBuilder();
                    dataStr.Append("Ret=" + this.ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        dataStr.Append(",ResData=" + this.ResponseData);
                        // BasePatternNo prints as 0 whenever decoding did not succeed, which
                        // matches a real pattern 0. Only Ret tells the two apart.
                        dataStr.Append(",BasePatternNo=" + this.BasePatternNo);
                    }
                    return dataStr.ToString();
                }
            }

            #endregion

        }

        /// <summary>
        /// [OBE向け無線モジュール設定]報知制御パターン番号および制御内容情報取得
        /// </summary>
        public class GetStateBroadcastingPattern : CmdBase, ISendCmd<UInt16, UInt16>, IReceiveCmd<GetStateBroadcastingPattern.ReceiveCmd>
        {
            /// <summary>
            /// [OBE向け無線モジュール設定]報知制御パターン番号および制御内容情報取得送信データ生成クラス
            /// </summary>
            public override eCmdType CmdType
            {
                // This command type is combined with a 4-byte argument payload by sendDataBuild
                // below.
                get { return eCmdType.GetStateBroadcastingPattern; }
            }

            #region 送信
            /// <summary>
            /// 送信データを生成します。
            /// </summary>
            /// <param name="inputData1">開始パターン番号</param>
            /// <param name="inputData2">取得件数</param>
            /// <returns>送信データ(コマンド)</returns>
            public byte[] sendDataBuild(UInt16 inputData1, UInt16 inputData2)
            {
                // The payload is the start pattern number followed by the count, each written as 2
                // big-endian bytes. Example: start 1 and count 10 give 00 01 00 0A.
                var list = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((short)inputData1))
                    .Concat(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((short)inputData2)));

                // Concat is lazy, so ToArray materializes the 4 bytes before they are handed to
                // createSendData.
                byte[] buff = CmdBuilder.createSendData(this.CmdType, list.ToArray());
                // Both arguments are logged next to the frame, so the raw bytes can be checked
                // against the requested values.
                var message = string.Format("CmdType=[{0}], sendData=[{1}], inputData1=[{2}], inputData1=[{3}]", this.CmdType, LogUtil.outputByteStr(buff), inputData1, inputData2);
                DetailLog.WriteA(message);
                // The returned frame is the same array that was just logged.
                return buff;
            }
            #endregion

            #region 受信
            /// <summary>
            /// コマンド応答を解析し、管理者クラス内で使用しやすい形に変換して返します。
            /// </summary>
            /// <param name="response">送受信完了データ</param>
            /// <returns>コマンド応答パースデータ / null(パース失敗時)</returns>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Null is also the failure result, so it is kept until a successful decode
                // replaces it.
                ReceiveCmd receiveCmd = null;

                // A null reply never reaches the constructor, which would throw when it reads
                // Response.
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                // This line is written for every call, success or not. The error line below is
                // written only on failure.
                var message = string.Format("receiveCmd=[{0}]", receiveCmd);
                DetailLog.WriteA(message);

                // invalidparameter is also rejected here, so a reply flagged 0x902 comes back to
                // the caller as null, the same as a malformed one.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    // The class name is part of the message, so an error line can be traced to
                    // this command even when several parsers log together.
                    DetailLog.Write("GetStateBroadcastingPattern Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");
                    // Discarding the object means the caller never sees a partially decoded State.
                    receiveCmd = null;
                }

                // A non-null result always has State set and sized to the declared byte count.
                return receiveCmd;
            }

            /// <summary>
            /// OBE向け無線モジュール設定より応答される状態情報
            /// </summary>
            public class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果。
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>0:正常</summary>
                    success = 0,
                    /// <summary>1:パラメータ範囲外</summary>
                    invalidparameter,
                    /// <summary>2:その他異常</summary>
                    other,
                }

                /// <summary>
                /// コマンドに対して受信した応答を整理したもの
                /// </summary>
                /// <param name="receiveData">応答データ</param>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // The reply is kept for logging whether or not the payload decodes.
                    this.ResponseData = receiveData;
                    // The starting value other holds for any Response value besides zero and
                    // 0x902, and for a zero Response whose payload fails a length check.
                    this.ResponseCode = eResponseCode.other;
                    // Only the zero Response path reads the payload. The 0x902 branch below sets a
                    // code and reads nothing.
                    if (receiveData.Response == 0x00)
                    {
                        //「レスポンス詳細」に「0:正常」が入っている場合は、OBE向け無線モジュール設定より応答される状態情報に示す情報を本データにセットする。
                        if (this.ResponseData.PayloadData.Length >= 4)
                        {
                            // The first 4 bytes are two big-endian fields, the start pattern
                            // number and the byte length of the list that follows. A payload
                            // shorter than 4 bytes never reaches these reads.
                            byte[] data = this.ResponseData.PayloadData;
                            //開始パターン番号
                            this.StartPatternNo = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
                            //制御内容一覧データ長(バイト単位)
                            var stateByte = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 2));
                            // The length counts bytes, not entries, and is at most 65535, so 4 +
                            // length cannot overflow. Example 00 05 00 03 AA BB CC: start 5,
                            // length 3, and 4 + 3 = 7 <= 7, so State is AA BB CC, left as raw
                            // bytes without decoding.
                            if (4 + stateByte <= data.Length)
                            {
                                //制御内容一覧
                                this.State = data.Skip(4).Take(stateByte).ToArray();

                                // When the declared length is too long, StartPatternNo is already
                                // set but State stays null and the result stays other.
                                this.ResponseCode = eResponseCode.success;
                            }
                        }
                    }
                    else if (receiveData.Response == 0x00000902)
                    {
                        // Only 0x902 maps to invalidparameter. The payload is not read, so
                        // StartPatternNo stays 0 and State stays null.
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                /// <summary>
                /// データパースした応答コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }
                /// <summary>
                /// 開始パターン番号
                /// </summary>
                public int StartPatternNo { get; set; }
                /// <summary>
                /// 制御内容一覧
                /// </summary>
                public byte[] State { get; set; }

                /// <summary>
                /// Log出力に使用される文字列出力
                /// </summary>
                /// <returns>Logフォーマット文字列</returns>
                public override string ToString()
                {
                    // Same log layout as the other ReceiveCmd classes, with the start number and
                    // the raw list added in detail mode.
                    StringBuilder dataStr = new StringBuilder();
                    dataStr.Append("Ret=" + this.ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        dataStr.Append(",ResData=" + this.ResponseData);
                        dataStr.Append(",StartPatternNo=" + this.StartPatternNo);
                        // State is null on every non-success path, so LogUtil.outputObjectStr
                        // receives null whenever the decode failed.
                        dataStr.Append(",State=" + LogUtil.outputObjectStr(this.State));
                    }
                    return dataStr.ToString();
                }
            }
            #endregion

        }

        /// <summary>
        /// [OBE向け無線モジュール設定]緊急制御パターン番号および制御内容情報取得
        /// </summary>
        public class GetStateEmergencyPattern : CmdBase, ISendCmd<UInt16, UInt16>, IReceiveCmd<GetStateEmergencyPattern.ReceiveCmd>
        {
            /// <summary>
            /// [OBE向け無線モジュール設定]緊急制御パターン番号および制御内容情報取得送信データ生成クラス
            /// </summary>
            public override eCmdType CmdType
            {
                // Like the broadcasting query, this command takes a start number and a count as
                // its payload.
                get { return eCmdType.GetStateEmergencyPattern; }
            }

            #region 送信
            /// <summary>
            /// 送信データを生成します。
            /// </summary>
            /// <param name="inputData1">開始パターン番号</param>
            /// <param name="inputData2">取得件数</param>
            /// <returns>送信データ(コマンド)</returns>
            public byte[] sendDataBuild(UInt16 inputData1, UInt16 inputData2)
            {
                // The layout matches the broadcasting request: 2 big-endian bytes for the start
                // pattern number, then 2 for the count. For example start 3 and count 2 give 00 03
                // 00 02.
                var list = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((short)inputData1))
                    .Concat(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((short)inputData2)));

                // ToArray fixes the lazily concatenated sequence into the 4-byte payload passed
                // with the command type.
                byte[] buff = CmdBuilder.createSendData(this.CmdType, list.ToArray());
                var message = string.Format("CmdType=[{0}], sendData=[{1}], inputData1=[{2}], inputData1=[{3}]", this.CmdType, LogUtil.outputByteStr(buff), inputData1, inputData2);
                // The frame and both arguments go to the detail log before the caller sends
                // anything.
                DetailLog.WriteA(message);

                // The caller owns the returned array. Nothing here keeps a reference to it.
                return buff;
            }
            #endregion

            #region 受信
            /// <summary>
            /// コマンド応答を解析し、管理者クラス内で使用しやすい形に変換して返します。
            /// </summary>
            /// <param name="response">送受信完了データ</param>
            /// <returns>コマンド応答パースデータ / null(パース失敗時)</returns>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Null stays the result for a missing reply as well as for every rejected one.
                ReceiveCmd receiveCmd = null;

                // Guards the constructor, which dereferences the reply at once.
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                // A null object formats as empty text inside the brackets, and an existing one
                // prints its own ToString.
                var message = string.Format("receiveCmd=[{0}]", receiveCmd);
                DetailLog.WriteA(message);

                // Any code except success leads to discarding the object, so invalidparameter and
                // other look the same to the caller.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateEmergencyPattern Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");
                    // The object is dropped only after its text has been logged, so the decoded
                    // fields can still be seen in the log.
                    receiveCmd = null;
                }

                // On success, StartPatternNo and State are both set from the payload.
                return receiveCmd;
            }

            /// <summary>
            /// OBE向け無線モジュール設定より応答される状態情報
            /// </summary>
            public class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果。
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>0:正常</summary>
                    success = 0,
                    /// <summary>1:パラメータ範囲外</summary>
                    invalidparameter,
                    /// <summary>2:その他</summary>
                    other,
                }

                /// <summary>
                /// コマンドに対して受信した応答を整理したもの
                /// </summary>
                /// <param name="receiveData">応答データ</param>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // Stored first so logging works on every path, including the failure paths.
                    this.ResponseData = receiveData;
                    // Stays other unless one of the two branches below changes it.
                    this.ResponseCode = eResponseCode.other;
                    // Only a zero Response leads to reading the payload. The decode follows the
                    // same layout as the broadcasting pattern reply.
                    if (receiveData.Response == 0x00)
                    {
                        //「レスポンス詳細」に「0:正常」が入っている場合は、OBE向け無線モジュール設定より応答される状態情報に示す情報を本データにセットする。
                        if (this.ResponseData.PayloadData.Length >= 4)
                        {
                            // At least 4 bytes are guaranteed here, so both header reads at
                            // offsets 0 and 2 are in range.
                            byte[] data = this.ResponseData.PayloadData;
                            //開始パターン番号
                            this.StartPatternNo = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
                            //制御内容一覧データ長(バイト単位)
                            var stateByte = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 2));

                            // The list length is a byte count. Example payload 00 01 00 02 10 20
                            // FF: start 1, length 2, and 4 + 2 = 6 <= 7, so State is 10 20 and the
                            // trailing FF is ignored.
                            if (4 + stateByte <= data.Length)
                            {
                                //制御内容一覧
                                this.State = data.Skip(4).Take(stateByte).ToArray();
                                
                                // Reached only when the declared list fits in the payload. A
                                // length of 0 gives an empty State and still counts as success.
                                this.ResponseCode = eResponseCode.success;                                
                            }
                        }
                    }
                    else if (receiveData.Response == 0x00000902)
                    {
                        // The payload of a 0x902 reply is not read. The parser above still turns
                        // this outcome into null.
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                /// <summary>
                /// データパースした応答コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }
                /// <summary>
                /// 開始パターン番号
                /// </summary>
                public int StartPatternNo { get; set; }
                /// <summary>
                /// 制御内容一覧
                /// </summary>
                public byte[] State { get; set; }

                /// <summary>
                /// Log出力に使用される文字列出力
                /// </summary>
                /// <returns>Logフォーマット文字列</returns>
                public override string ToString()
                {
                    // The log text always has the code. Details follow only with detail logging
                    // on.
                    StringBuilder dataStr = new StringBuilder();
                    dataStr.Append("Ret=" + this.ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        dataStr.Append(",ResData=" + this.ResponseData);
                        dataStr.Append(",StartPatternNo=" + this.StartPatternNo);
                        // State prints through LogUtil.outputObjectStr and is null unless the
                        // decode succeeded.
                        dataStr.Append(",State=" + LogUtil.outputObjectStr(this.State));
                    }
                    return dataStr.ToString();
                }
            }
            #endregion
        }

        /// <summary>
        /// [OBE向け無線モジュール設定]緊急指定現示
        /// </summary>
        public class GetStateEmergencySeq : CmdBase, ISendCmd, IReceiveCmd<GetStateEmergencySeq.ReceiveCmd>
        {
            /// <summary>
            /// [OBE向け無線モジュール設定]緊急指定現示送信データ生成クラス
            /// </summary>
            public override eCmdType CmdType
            {
                // This query sends no arguments. Its reply is a counted list of 16-bit values.
                get { return eCmdType.GetStateEmergencySeq; }
            }

            #region 送信
            /// <summary>
            /// 送信データを生成します。
            /// </summary>
            /// <returns>送信データ(コマンド)</returns>
            public byte[] sendDataBuild()
            {
                // The frame is built from the command type only, as in the other argument-less
                // query.
                byte[] buff = CmdBuilder.createSendData(this.CmdType);
                var message = string.Format("CmdType=[{0}], sendData=[{1}]", this.CmdType, LogUtil.outputByteStr(buff));
                // The bytes are logged so the exact request can be matched against the reply that
                // comes back.
                DetailLog.WriteA(message);

                // The returned array is what the caller sends.
                return buff;
            }
            #endregion

            #region 受信
            /// <summary>
            /// コマンド応答を解析し、管理者クラス内で使用しやすい形に変換して返します。
            /// </summary>
            /// <param name="response">送受信完了データ</param>
            /// <returns>コマンド応答パースデータ / null(パース失敗時)</returns>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Null covers both a missing reply and a rejected one.
                ReceiveCmd receiveCmd = null;

                // The constructor is reached only with a real reply, since it reads Response
                // straight away.
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                // This line is logged on every call, and an empty bracket means no reply object
                // existed.
                var message = string.Format("receiveCmd=[{0}]", receiveCmd);
                DetailLog.WriteA(message);

                // This enum has only success and other, so any non-zero Response or short payload
                // is rejected here.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateEmergencySeq Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");
                    // The caller never receives a Phase array from a failed decode.
                    receiveCmd = null;
                }

                // A non-null result has Phase sized exactly to the count declared in the reply.
                return receiveCmd;
            }

            /// <summary>
            /// OBE向け無線モジュール設定より応答される状態情報
            /// </summary>
            public class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果。
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>0:正常</summary>
                    success = 0,
                    /// <summary>1:その他</summary>
                    other,
                }

                /// <summary>
                /// コマンドに対して受信した応答を整理したもの
                /// </summary>
                /// <param name="receiveData">応答データ</param>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // The reply is kept so its raw form can be logged alongside the decoded
                    // phases.
                    this.ResponseData = receiveData;
                    // Starts as other, which is also the value for every non-zero Response, since
                    // this class has no other failure code.
                    this.ResponseCode = eResponseCode.other;
                    // The short-circuit && means PayloadData is read only for a zero Response. The
                    // first 2 bytes give the number of 16-bit entries that follow.
                    if (receiveData.Response == 0x00 &&
                        this.ResponseData.PayloadData.Length >= 2)
                    {
                        //「レスポンス詳細」に「0:正常」が入っている場合は、OBE向け無線モジュール設定より応答される状態情報に示す情報を本データにセットする。
                        byte[] data = this.ResponseData.PayloadData;
                        //現示データ数
                        var itemCnt = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
                        // Each entry takes 2 bytes after the 2-byte count. The count is promoted
                        // to int, so 2 + 2 * 65535 = 131072 cannot overflow. Example 00 02 00 0A
                        // 00 14: count 2, and 2 + 4 = 6 <= 6, so Phase becomes {10, 20}.
                        if (2 + (2 * itemCnt) <= data.Length)
                        {
                            //現示情報
                            this.Phase = Enumerable.Repeat((UInt16)0xFFFF, itemCnt).ToArray();
                            // idx counts entries while index walks the payload from byte 2 in
                            // steps of 2. The length check above keeps every read at index and
                            // index + 1 inside the array.
                            for (int idx = 0, index = 2; idx < itemCnt; idx++, index += 2)
                            {
                                // Each entry is decoded big-endian and stored as unsigned, just
                                // like the count.
                                this.Phase[idx] = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index));
                            }
                            // A count of 0 gives an empty Phase and still succeeds. A count that
                            // overruns the payload leaves Phase null and the result other.
                            this.ResponseCode = eResponseCode.success;
                        }
                    }
                }
                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                /// <summary>
                /// データパースした応答コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }
                /// <summary>
                /// 現示データ
                /// </summary>
                public UInt16[] Phase { get; set; }

                /// <summary>
                /// Log出力に使用される文字列出力
                /// </summary>
                /// <returns>Logフォーマット文字列</returns>
                public override string ToString()
                {
                    // Same log layout as the sibling classes, with Phase shown only in detail
                    // mode.
                    StringBuilder dataStr = new StringBuilder();
                    dataStr.Append("Ret=" + this.ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        dataStr.Append(",ResData=" + this.ResponseData);
                        // Phase is null on every failure path, so only a successful decode prints
                        // real values.
                        dataStr.Append(",Phase=" + LogUtil.outputObjectStr(this.Phase));
                    }
                    return dataStr.ToString();
                }
            }
            #endregion

        }

        /// <summary>
        /// [OBE向け無線モジュール設定]制御入力情報(全方路向け)パターン番号および制御内容情報取得
        /// </summary>
        public class GetStateControlInputVx : CmdBase, ISendCmd<UInt16>, IReceiveCmd<GetStateControlInputVx.ReceiveCmd>
        {
            /// <summary>
            /// [OBE向け無線モジュール設定]制御入力情報(全方路向け)パターン番号および制御内容情報取得送信データ生成クラス
            /// </summary>
            public override eCmdType CmdType
            {
                // This query sends one 16-bit argument and gets back a counted list of 16-bit
                // values.
                get { return eCmdType.GetStateControlInputVx; }
            }

            #region 送信
            /// <summary>
            /// 送信データを生成します。
            /// </summary>
            /// <param name="inputData">制御内容番号</param>
            /// <returns>送信データ(コマンド)</returns>
            public byte[] sendDataBuild(UInt16 inputData)
            {
                // The single argument becomes a 2-byte big-endian payload, so 3 is sent as 00 03.
                byte[] data = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((Int16)inputData));

                // createSendData receives the command type and these 2 payload bytes.
                byte[] buff = CmdBuilder.createSendData(this.CmdType, data);
                // The argument is logged next to the frame so the encoded bytes can be checked
                // against it.
                var message = string.Format("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", this.CmdType, LogUtil.outputByteStr(buff), inputData);
                DetailLog.WriteA(message);

                // The caller sends the returned array.
                return buff;
            }
            #endregion

            #region 受信
            /// <summary>
            /// コマンド応答を解析し、管理者クラス内で使用しやすい形に変換して返します。
            /// </summary>
            /// <param name="response">送受信完了データ</param>
            /// <returns>コマンド応答パースデータ / null(パース失敗時)</returns>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Kept as null unless a reply exists and decodes to success.
                ReceiveCmd receiveCmd = null;

                // Skipping construction on null avoids the constructor's immediate read of
                // Response.
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                // Every call logs the decoded object, or empty brackets when there is no reply.
                var message = string.Format("receiveCmd=[{0}]", receiveCmd);
                DetailLog.WriteA(message);

                // Both invalidparameter and other are rejected, so the caller sees only null.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateControlInputVx Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");
                    // Only the log keeps the failed object's code and raw reply.
                    receiveCmd = null;
                }

                // On success, State holds one value per entry declared in the reply.
                return receiveCmd;
            }

            /// <summary>
            /// OBE向け無線モジュール設定より応答される状態情報
            /// </summary>
            public class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果。
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>0:正常</summary>
                    success = 0,
                    /// <summary>1:パラメータ範囲外</summary>
                    invalidparameter,
                    /// <summary>2:その他</summary>
                    other,
                }

                /// <summary>
                /// コマンドに対して受信した応答を整理したもの
                /// </summary>
                /// <param name="receiveData">応答データ</param>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // Stored first so that ToString can print the reply on every outcome.
                    this.ResponseData = receiveData;
                    // Remains other for any non-zero Response except 0x902, and for a zero
                    // Response whose payload fails a length check.
                    this.ResponseCode = eResponseCode.other;
                    // Only the zero Response path reads the payload. The layout matches the
                    // emergency phase reply: a 2-byte count, then 2 bytes per entry.
                    if (receiveData.Response == 0x00)
                    {
                        //「レスポンス詳細」に「0:正常」が入っている場合は、OBE向け無線モジュール設定より応答される状態情報に示す情報を本データにセットする。
                        if (this.ResponseData.PayloadData.Length >= 2)
                        {
                            // At least 2 bytes are present here, so reading the count at offset 0
                            // is in range.
                            byte[] data = this.ResponseData.PayloadData;
                            // The count is read as unsigned, so it is at most 65535 entries.
                            var itemCnt = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
                            // The count is promoted to int, so the sum cannot overflow. Example 00
                            // 03 00 01 00 02 00 03: count 3, and 2 + 6 = 8 <= 8, so State becomes
                            // {1, 2, 3}.
                            if (2 + (itemCnt * 2) <= data.Length)
                            {
                                // The array is sized to the declared count, and the loop below
                                // writes each slot.
                                this.State = Enumerable.Repeat((UInt16)0xFFFF, itemCnt).ToArray();
                                // index starts after the count and advances 2 bytes per entry in
                                // step with idx.
                                for (int idx = 0, index = 2; idx < itemCnt; idx++, index += 2)
                                {
                                    // Each entry is decoded big-endian, so 00 02 gives 2.
                                    this.State[idx] = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index));
                                }
                                // A count of 0 gives an empty State and still succeeds.
                                this.ResponseCode = eResponseCode.success;
                            }
                        }
                    }
                    else if (receiveData.Response == 0x00000902)
                    {
                        // A 0x902 reply skips the payload, leaves State null, and is still turned
                        // into null by the parser.
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                /// <summary>
                /// データパースした応答コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }
                /// <summary>
                /// 制御内容
                /// </summary>
                public UInt16[] State { get; set; }

                /// <summary>
                /// Log出力に使用される文字列出力
                /// </summary>
                /// <returns>Logフォーマット文字列</returns>
                public override string ToString()
                {
                    // The code is always included. The reply and State are added only with detail
                    // logging on.
                    StringBuilder dataStr = new StringBuilder();
                    dataStr.Append("Ret=" + this.ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        dataStr.Append(",ResData=" + this.ResponseData);
                        // State is null whenever decoding did not succeed, and that null is what
                        // outputObjectStr receives.
                        dataStr.Append(",State=" + LogUtil.outputObjectStr(this.State));
                    }
                    return dataStr.ToString();
                }
            }
            #endregion

        }

        /// <summary>
        /// [OBE向け無線モジュール設定]制御入力情報(方路ごと)パターン番号および制御内容情報取得
        /// </summary>
        public class GetStateControlInputNw : CmdBase, ISendCmd<UInt16>, IReceiveCmd<GetStateControlInputNw.ReceiveCmd>
        {
            /// <summary>
            /// [OBE向け無線モジュール設定]制御入力情報(方路ごと)パターン番号および制御内容情報取得送信データ生成クラス
            /// </summary>
            public override eCmdType CmdType
            {
                // This command takes the same single 16-bit argument as the other control queries
                // and returns the same counted-list reply.
                get { return eCmdType.GetStateControlInputNw; }
            }

            #region 送信
            /// <summary>
            /// 送信データを生成します。
            /// </summary>
            /// <param name="inputData">制御内容番号</param>
            /// <returns>送信データ(コマンド)</returns>
            public byte[] sendDataBuild(UInt16 inputData)
            {
                // The argument is encoded as 2 big-endian bytes. For example 258 (0x0102) is sent
                // as 01 02.
                byte[] data = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((Int16)inputData));

                // The 2-byte payload and the command type go to createSendData together.
                byte[] buff = CmdBuilder.createSendData(this.CmdType, data);
                // Logging the argument with the frame lets a wrong encoding be spotted from the
                // log alone.
                var message = string.Format("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", this.CmdType, LogUtil.outputByteStr(buff), inputData);
                DetailLog.WriteA(message);

                // The returned frame is the exact array that was logged.
                return buff;
            }
            #endregion

            #region 受信

            /// <summary>
            /// コマンド応答を解析し、管理者クラス内で使用しやすい形に変換して返します。
            /// </summary>
            /// <param name="response">送受信完了データ</param>
            /// <returns>コマンド応答パースデータ / null(パース失敗時)</returns>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Null is returned unless a reply exists and decodes to success.
                ReceiveCmd receiveCmd = null;

                // The null check keeps the constructor from dereferencing a missing reply.
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                // A missing reply shows as receiveCmd=[] in this line.
                var message = string.Format("receiveCmd=[{0}]", receiveCmd);
                DetailLog.WriteA(message);

                // Any outcome except success, including invalidparameter, is rejected.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateControlInputNw Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");
                    // The object is dropped after logging, so no half-filled State reaches the
                    // caller.
                    receiveCmd = null;
                }

                // A non-null result carries a fully decoded State.
                return receiveCmd;
            }

            /// <summary>
            /// OBE向け無線モジュール設定より応答される状態情報
            /// </summary>
            public class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果。
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>0:正常</summary>
                    success = 0,
                    /// <summary>1:パラメータ範囲外</summary>
                    invalidparameter,
                    /// <summary>2:その他</summary>
                    other,
                }

                /// <summary>
                /// コマンドに対して受信した応答を整理したもの
                /// </summary>
                /// <param name="receiveData">応答データ</param>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // The reply is kept so that even a failed decode can be logged with its raw
                    // data.
                    this.ResponseData = receiveData;
                    // The default covers unknown Response values and payloads that are too short.
                    this.ResponseCode = eResponseCode.other;
                    // A zero Response is the only path that reads payload bytes.
                    if (receiveData.Response == 0x00)
                    {
                        //「レスポンス詳細」に「0:正常」が入っている場合は、OBE向け無線モジュール設定より応答される状態情報に示す情報を本データにセットする。
                        if (this.ResponseData.PayloadData.Length >= 2)
                        {
                            // This point needs at least 2 bytes, for the count.
                            byte[] data = this.ResponseData.PayloadData;
                            // The count is read unsigned, so the largest is 65535.
                            var itemCnt = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
                            // Example 00 01 00 09: count 1, and 2 + 2 = 4 <= 4, so State becomes
                            // {9}. A payload of 00 02 00 09 fails because 6 > 4.
                            if (2 + (itemCnt * 2) <= data.Length)
                            {
                                // The array length matches the declared count. The loop fills each
                                // entry in order.
                                this.State = Enumerable.Repeat((UInt16)0xFFFF, itemCnt).ToArray();
                                // Payload byte offsets run 2, 4, 6 and so on while idx runs 0, 1,
                                // 2 and so on.
                                for (int idx = 0, index = 2; idx < itemCnt; idx++, index += 2)
                                {
                                    // Each value is decoded from 2 big-endian bytes and stored
                                    // unsigned.
                                    this.State[idx] = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index));
                                }
                                // Success is set only after all entries have been read.
                                this.ResponseCode = eResponseCode.success;
                            }
                        }
                    }
                    else if (receiveData.Response == 0x00000902)
                    {
                        // 0x902 gives invalidparameter without reading the payload, and the parser
                        // still returns null for it.
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                /// <summary>
                /// データパースした応答コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }
                /// <summary>
                /// 制御内容
                /// </summary>
                public UInt16[] State { get; set; }

                /// <summary>
                /// Log出力に使用される文字列出力
                /// </summary>
                /// <returns>Logフォーマット文字列</returns>
                public override string ToString()
                {
                    // Only Ret is printed unless detail logging is on.
                    StringBuilder dataStr = new StringBuilder();
                    dataStr.Append("Ret=" + this.ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        dataStr.Append(",ResData=" + this.ResponseData);
                        // State is null on failure and holds the decoded values on success.
                        dataStr.Append(",State=" + LogUtil.outputObjectStr(this.State));
                    }
                    return dataStr.ToString();
                }
            }
            #endregion

        }

        /// <summary>
        /// [OBE向け無線モジュール設定]制御出力情報(全方路向け)パターン番号および制御内容情報取得
        /// </summary>
        public class GetStateControlOutputVx : CmdBase, ISendCmd<UInt16>, IReceiveCmd<GetStateControlOutputVx.ReceiveCmd>
        {
            /// <summary>
            /// [OBE向け無線モジュール設定]制御出力情報(全方路向け)パターン番号および制御内容情報取得送信データ生成クラス
            /// </summary>
            public override eCmdType CmdType
            {
                // This is another single-argument control query whose reply is decoded the same
                // way as the control input replies.
                get { return eCmdType.GetStateControlOutputVx; }
            }

            #region 送信
            /// <summary>
            /// 送信データを生成します。
            /// </summary>
            /// <param name="inputData">制御内容番号</param>
            /// <returns>送信データ(コマンド)</returns>
            public byte[] sendDataBuild(UInt16 inputData)
            {
                // The argument becomes 2 big-endian bytes, for example 0x0010 becomes 00 10.
                byte[] data = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((Int16)inputData));

                // The command type and the 2-byte payload make up the frame.
                byte[] buff = CmdBuilder.createSendData(this.CmdType, data);
                var message = string.Format("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", this.CmdType, LogUtil.outputByteStr(buff), inputData);
                // The frame and the argument are both written to the detail log.
                DetailLog.WriteA(message);

                // The caller receives the logged array.
                return buff;
            }
            #endregion

            #region 受信
            /// <summary>
            /// コマンド応答を解析し、管理者クラス内で使用しやすい形に変換して返します。
            /// </summary>
            /// <param name="response">送受信完了データ</param>
            /// <returns>コマンド応答パースデータ / null(パース失敗時)</returns>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Null marks both a missing reply and a rejected one.
                ReceiveCmd receiveCmd = null;

                // The constructor runs only for a real reply.
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                // The decoded object, or empty brackets, is logged on every call.
                var message = string.Format("receiveCmd=[{0}]", receiveCmd);
                DetailLog.WriteA(message);

                // Every code except success, including invalidparameter, leads to discarding the
                // object.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateControlOutputVx Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");
                    // After this line the caller sees only null. The failure detail is in the
                    // error log line above.
                    receiveCmd = null;
                }

                // On success, State holds every entry from the reply.
                return receiveCmd;
            }

            /// <summary>
            /// OBE向け無線モジュール設定より応答される状態情報
            /// </summary>
            public class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果。
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>0:正常</summary>
                    success = 0,
                    /// <summary>1:パラメータ範囲外</summary>
                    invalidparameter,
                    /// <summary>2:その他</summary>
                    other,
                }

                /// <summary>
                /// コマンドに対して受信した応答を整理したもの
                /// </summary>
                /// <param name="receiveData">応答データ</param>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // The raw reply is kept for logging on every path.
                    this.ResponseData = receiveData;
                    // Stays other unless a zero Response decodes fully or the Response is 0x902.
                    this.ResponseCode = eResponseCode.other;
                    // The payload is read only for a zero Response. The layout is a 2-byte count,
                    // then 2 bytes per entry.
                    if (receiveData.Response == 0x00)
                    {
                        //「レスポンス詳細」に「0:正常」が入っている場合は、OBE向け無線モジュール設定より応答される状態情報に示す情報を本データにセットする。
                        if (this.ResponseData.PayloadData.Length >= 2)
                        {
                            // Two bytes are guaranteed here, which is enough to read the count.
                            byte[] data = this.ResponseData.PayloadData;
                            // The count is unsigned, from 0 to 65535.
                            var itemCnt = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
                            // Example 00 02 00 04 00 08 FF FF: count 2, and 2 + 4 = 6 <= 8, so
                            // State becomes {4, 8} and the last two bytes are ignored.
                            if (2 + (itemCnt * 2) <= data.Length)
                            {
                                // Sized to the count. Every slot is written by the loop below.
                                this.State = Enumerable.Repeat((UInt16)0xFFFF, itemCnt).ToArray();
                                // idx and index move together, one entry and 2 bytes per pass.
                                for (int idx = 0, index = 2; idx < itemCnt; idx++, index += 2)
                                {
                                    // The big-endian decode gives 00 08 as 8.
                                    this.State[idx] = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index));
                                }
                                // Success requires the full list to fit in the payload. An empty
                                // list is accepted.
                                this.ResponseCode = eResponseCode.success;
                            }
                        }
                    }
                    else if (receiveData.Response == 0x00000902)
                    {
                        // For a 0x902 reply State stays null, and the parser returns null.
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                /// <summary>
                /// データパースした応答コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }
                /// <summary>
                /// 制御内容
                /// </summary>
                public UInt16[] State { get; set; }

                /// <summary>
                /// Log出力に使用される文字列出力
                /// </summary>
                /// <returns>Logフォーマット文字列</returns>
                public override string ToString()
                {
                    // The same two-level log format as the sibling replies.
                    StringBuilder dataStr = new StringBuilder();
                    dataStr.Append("Ret=" + this.ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        dataStr.Append(",ResData=" + this.ResponseData);
                        // The values print only in detail mode. State is null unless decoding
                        // succeeded.
                        dataStr.Append(",State=" + LogUtil.outputObjectStr(this.State));
                    }
                    return dataStr.ToString();
                }
            }
            #endregion

        }

        /// <summary>
        /// [OBE向け無線モジュール設定]制御出力情報(方路ごと)パターン番号および制御内容情報取得
        /// </summary>
        public class GetStateControlOutputNw : CmdBase, ISendCmd<UInt16>, IReceiveCmd<GetStateControlOutputNw.ReceiveCmd>
        {
            /// <summary>
            /// [OBE向け無線モジュール設定]制御出力情報(方路ごと)パターン番号および制御内容情報取得送信データ生成クラス
            /// </summary>
            public override eCmdType CmdType
            {
                // The last of the single-argument control queries. Its request and reply layouts
                // match the three before it.
                get { return eCmdType.GetStateControlOutputNw; }
            }

            #region 送信
            /// <summary>
            /// 送信データを生成します。
            /// </summary>
            /// <param name="inputData">制御内容番号</param>
            /// <returns>送信データ(コマンド)</returns>
            public byte[] sendDataBuild(UInt16 inputData)
            {
                // The argument becomes a 2-byte big-endian payload, so 1 is sent as 00 01.
                byte[] data = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((Int16)inputData));

                // The frame is built from the command type plus these 2 bytes.
                byte[] buff = CmdBuilder.createSendData(this.CmdType, data);
                var message = string.Format("CmdType=[{0}], sendData=[{1}], inputData=[{2}]", this.CmdType, LogUtil.outputByteStr(buff), inputData);
                // The frame and the argument are logged before being returned.
                DetailLog.WriteA(message);

                // The caller is responsible for sending this array.
                return buff;
            }
            #endregion

            #region 受信
            /// <summary>
            /// コマンド応答を解析し、管理者クラス内で使用しやすい形に変換して返します。
            /// </summary>
            /// <param name="response">送受信完了データ</param>
            /// <returns>コマンド応答パースデータ / null(パース失敗時)</returns>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Stays null for a missing reply or any rejected decode.
                ReceiveCmd receiveCmd = null;

                // Skipping construction on null avoids the constructor's immediate read of
                // Response.
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }

                // A missing reply logs as empty brackets.
                var message = string.Format("receiveCmd=[{0}]", receiveCmd);
                DetailLog.WriteA(message);

                // Both failure codes, invalidparameter and other, are rejected the same way.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateControlOutputNw Parser error=[" + (receiveCmd != null ? receiveCmd.ToString() : null) + "]");
                    // Failure detail lives only in the error log line written just above.
                    receiveCmd = null;
                }

                // A non-null return always has ResponseCode success and a filled State.
                return receiveCmd;
            }

            /// <summary>
            /// OBE向け無線モジュール設定より応答される状態情報
            /// </summary>
            public class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果。
                /// </summary>
                public enum eResponseCode
                {
                    /// <summary>0:正常</summary>
                    success = 0,
                    /// <summary>1:パラメータ範囲外</summary>
                    invalidparameter,
                    /// <summary>2:その他</summary>
                    other,
                }

                /// <summary>
                /// コマンドに対して受信した応答を整理したもの
                /// </summary>
                /// <param name="receiveData">応答データ</param>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // Kept so that ToString can log the raw reply whatever the outcome.
                    this.ResponseData = receiveData;
                    // Remains other for unknown Response values and for payloads that fail a
                    // length check.
                    this.ResponseCode = eResponseCode.other;
                    // Only the zero Response path decodes the counted list.
                    if (receiveData.Response == 0x00)
                    {
                        //「レスポンス詳細」に「0:正常」が入っている場合は、OBE向け無線モジュール設定より応答される状態情報に示す情報を本データにセットする。
                        if (this.ResponseData.PayloadData.Length >= 2)
                        {
                            // Two payload bytes are present here, so reading the count is in
                            // range.
                            byte[] data = this.ResponseData.PayloadData;
                            // The count is read unsigned, so at most 65535 entries are expected.
                            var itemCnt = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
                            // Example 00 00: count 0, and 2 + 0 <= 2, so State becomes empty and
                            // the reply still succeeds.
                            if (2 + (itemCnt * 2) <= data.Length)
                            {
                                // The array is sized to the count, and every slot is overwritten
                                // below.
                                this.State = Enumerable.Repeat((UInt16)0xFFFF, itemCnt).ToArray();
                                // index begins just past the count and steps 2 bytes per entry.
                                for (int idx = 0, index = 2; idx < itemCnt; idx++, index += 2)
                                {
                                    // Each entry is decoded from 2 big-endian bytes.
                                    this.State[idx] = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index));
                                }
                                // Reached only after the whole list has been read.
                                this.ResponseCode = eResponseCode.success;
                            }
                        }
                    }
                    else if (receiveData.Response == 0x00000902)
                    {
                        // 0x902 maps to invalidparameter without reading the payload, so State
                        // stays null.
                        this.ResponseCode = eResponseCode.invalidparameter;
                    }
                }

                /// <summary>
                /// 受信データ
                /// </summary>
                public ResponseData ResponseData { get; set; }
                /// <summary>
                /// データパースした応答コード
                /// </summary>
                public eResponseCode ResponseCode { get; set; }
                /// <summary>
                /// 制御内容
                /// </summary>
                public UInt16[] State { get; set; }

                /// <summary>
                /// Log出力に使用される文字列出力
                /// </summary>
                /// <returns>Logフォーマット文字列</returns>
                public override string ToString()
                {
                    // The log text starts with Ret, and details follow only with detail logging
                    // on.
                    StringBuilder dataStr = new StringBuilder();
                    dataStr.Append("Ret=" + this.ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        dataStr.Append(",ResData=" + this.ResponseData);
                        // State prints as null whenever decoding did not succeed.
                        dataStr.Append(",State=" + LogUtil.outputObjectStr(this.State));
                    }
                    // The finished string is returned for the callers' log lines.
                    return dataStr.ToString();
                }
            }
            #endregion
        }
    }
}
