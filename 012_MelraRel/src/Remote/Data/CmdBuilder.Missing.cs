/*
 * Turns remote-control commands into outgoing byte frames and incoming replies into typed results,
 * with one nested class per command. Classes deriving from CmdBase parse replies themselves and
 * return null when there is no reply, and for some commands on any failure. Classes deriving from
 * VxCommandBaseClass hand a Param to build, which serializes it through GetNetworkOrderedBytes,
 * and they name their reply class by overriding getReceiveCmdInstance. Reply constructors read
 * big-endian 16-bit words from PayloadData. When the payload is shorter than the layout needs,
 * they turn success into other and leave the fields at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

using Log;

namespace MelraRel.Remote.Data
{
    /// <summary>
    /// 送受信データ作成クラス（接続・認証・構成取得・音質/ANC・送信テスト）
    /// </summary>
    /// <remarks>
    /// Payload layouts here are this program's own (see CmdBuilder.Protocol.cs): words are
    /// big-endian, strings ASCII.
    /// </remarks>
    public partial class CmdBuilder
    {
        #region GetStateLeader
        public partial class GetStateLeader
        {
            public override eCmdType CmdType
            {
                get { return eCmdType.GetStateLeader; }
            }

            /// <summary>
            /// 送信データを生成します。
            /// </summary>
            public byte[] sendDataBuild()
            {
                // No payload argument is passed, so the frame carries only the command type; the
                // bytes are logged before being returned.
                byte[] buff = CmdBuilder.createSendData(this.CmdType);
                DetailLog.WriteA("CmdType=[{0}], sendData=[{1}]", this.CmdType, LogUtil.outputByteStr(buff));
                return buff;
            }

            /// <summary>
            /// コマンド応答を解析します。成功以外は null。
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = (response != null) ? new ReceiveCmd(response) : null;
                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                // No reply and every non-success code both end as null, so callers test only for
                // null. For a null reply the log text is empty after the bracket, because string
                // concatenation treats null as empty.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("GetStateLeader Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            public partial class ReceiveCmd
            {
                /// <summary>
                /// コマンド応答パース結果
                /// </summary>
                public eResponseCode ResponseCode { get; set; }
                /// <summary>
                /// IPv6 フラグ
                /// </summary>
                public bool IsIPv6 { get; set; }
            }
        }
        #endregion

        #region Greeting
        /// <summary>
        /// 挨拶（接続直後にユニットから送られる）
        /// </summary>
        public class Greeting : CmdBase, IReceiveCmd<Greeting.ReceiveCmd>
        {
            /// <summary>
            /// Greeting has no sendDataBuild, so it is used only to parse.
            /// </summary>
            public override eCmdType CmdType
            {
                get { return eCmdType.Greeting; }
            }

            /// <summary>
            /// 挨拶を解析します。応答なしは null。
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // Unlike NOOP, a non-success greeting is returned rather than dropped, so the
                // caller reads ResponseCode itself; only a missing reply gives null.
                ReceiveCmd receiveCmd = (response != null) ? new ReceiveCmd(response) : null;
                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                return receiveCmd;
            }

            public class ReceiveCmd
            {
                public enum eResponseCode
                {
                    success = 0,
                    other,
                }

                /// <summary>
                /// Payload: [major u16][minor u16]. A shorter payload is other.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData)
                {
                    this.ResponseData = receiveData;
                    // Starts as other and is promoted only when the response word is normal and
                    // four payload bytes exist, so on failure MajorVer and MinorVer stay 0.
                    this.ResponseCode = eResponseCode.other;
                    var data = receiveData.PayloadData;
                    if (receiveData.Response == (ushort)eResponseCmd.normal && data.Length >= 4)
                    {
                        // Big-endian: payload 00 02 00 0A gives MajorVer 2 and MinorVer 10.
                        this.MajorVer = (ushort)((data[0] << 8) | data[1]);
                        this.MinorVer = (ushort)((data[2] << 8) | data[3]);
                        this.ResponseCode = eResponseCode.success;
                    }
                }

                public eResponseCode ResponseCode { get; set; }
                public ushort MajorVer { get; set; }
                public ushort MinorVer { get; set; }
                public ResponseData ResponseData { get; set; }

                public override string ToString()
                {
                    // Prints for example Ret=success,Ver=2.10; on failure the version prints as
                    // 0.0.
                    return string.Format("Ret={0},Ver={1}.{2}", ResponseCode, MajorVer, MinorVer);
                }
            }
        }
        #endregion

        #region NOOP
        /// <summary>
        /// 接続維持
        /// </summary>
        public class NOOP : CmdBase, ISendCmd<int>, IReceiveCmd<NOOP.ReceiveCmd>
        {
            public override eCmdType CmdType
            {
                get { return eCmdType.NOOP; }
            }

            /// <summary>
            /// inputData is not sent; the frame has no payload.
            /// </summary>
            public byte[] sendDataBuild(int inputData)
            {
                return createSendData(CmdType);
            }

            /// <summary>
            /// 成功以外は null。
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = (response != null) ? new ReceiveCmd(response) : null;
                // Each failure is logged and turned into null, so a keep-alive caller needs only a
                // null check.
                if (receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success)
                {
                    DetailLog.Write("NOOP Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            public class ReceiveCmd
            {
                public enum eResponseCode
                {
                    success = 0,
                    other,
                }

                public ReceiveCmd(ResponseData receiveData)
                {
                    this.ResponseData = receiveData;
                    // Only the response word counts: any payload is ignored, and anything but
                    // normal reads as other.
                    this.ResponseCode = (receiveData.Response == (ushort)eResponseCmd.normal) ? eResponseCode.success : eResponseCode.other;
                }

                public eResponseCode ResponseCode { get; set; }
                public ResponseData ResponseData { get; set; }

                public override string ToString()
                {
                    return "Ret=" + ResponseCode;
                }
            }
        }
        #endregion

        #region AuthExecute
        /// <summary>
        /// 認証
        /// </summary>
        public class AuthExecute : CmdBase, ISendCmd<string>, IReceiveCmd<AuthExecute.ReceiveCmd>
        {
            public override eCmdType CmdType
            {
                get { return eCmdType.AuthExecute; }
            }

            /// <summary>
            /// Payload: the password in ASCII. It is not logged.
            /// </summary>
            public byte[] sendDataBuild(string inputData)
            {
                // A null password is sent as an empty payload. Encoding.ASCII replaces each
                // non-ASCII character with '?', so such a password arrives altered.
                return createSendData(CmdType, Encoding.ASCII.GetBytes(inputData ?? string.Empty));
            }

            /// <summary>
            /// 応答なしのみ null（認証失敗も返す）。
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // A fail reply is kept, unlike NOOP, so the caller can tell a wrong password from
                // other errors.
                ReceiveCmd receiveCmd = (response != null) ? new ReceiveCmd(response) : null;
                DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                return receiveCmd;
            }

            public class ReceiveCmd
            {
                public enum eResponseCode
                {
                    /// <summary>認証成功</summary>
                    success = 0,
                    /// <summary>認証失敗（パスワード不一致）</summary>
                    fail,
                    /// <summary>その他異常</summary>
                    other,
                }

                /// <summary>
                /// 0 is success; a wrong password is answered with invalidparameter (0x0902).
                /// </summary>
                public ReceiveCmd(ResponseData receiveData)
                {
                    this.ResponseData = receiveData;
                    // Exactly three outcomes: normal maps to success, invalidparameter maps to
                    // fail, and every other response word, including codes this program does not
                    // name, maps to other.
                    if (receiveData.Response == (ushort)eResponseCmd.normal)
                        this.ResponseCode = eResponseCode.success;
                    else if (receiveData.Response == (ushort)eResponseCmd.invalidparameter)
                        this.ResponseCode = eResponseCode.fail;
                    else
                        this.ResponseCode = eResponseCode.other;
                }

                public eResponseCode ResponseCode { get; set; }
                public ResponseData ResponseData { get; set; }

                public override string ToString()
                {
                    return "Ret=" + ResponseCode;
                }
            }
        }
        #endregion

        #region AuthUpdate
        /// <summary>
        /// パスワード更新
        /// </summary>
        public class AuthUpdate : VxCommandBaseClass, ISendCmd<string>
        {
            public override eCmdType CmdType
            {
                get { return eCmdType.AuthUpdate; }
            }

            /// <summary>
            /// Payload: the new password in ASCII. It is not logged.
            /// </summary>
            public byte[] sendDataBuild(string inputData)
            {
                return createSendData(CmdType, Encoding.ASCII.GetBytes(inputData ?? string.Empty));
            }

            /// <summary>
            /// new hides the base parser so that it returns the typed reply. The as-cast yields
            /// null both when the base returns null and when it returns some other reply type.
            /// </summary>
            public new ReceiveCmd receiveDataParser(ResponseData response)
            {
                return base.receiveDataParser(response) as ReceiveCmd;
            }

            /// <summary>
            /// Supplies AuthUpdate's own reply class in place of the base one, so the cast in
            /// receiveDataParser can succeed.
            /// </summary>
            protected override VxCommandBaseClass.ReceiveCmd getReceiveCmdInstance(ResponseData response) => new ReceiveCmd(response);

            /// <summary>
            /// Adds nothing to the base reply; it exists as a distinct type for the typed parser
            /// and the factory above.
            /// </summary>
            public new class ReceiveCmd : VxCommandBaseClass.ReceiveCmd
            {
                public ReceiveCmd(ResponseData receiveData) : base(receiveData)
                {
                }
            }
        }
        #endregion

        #region GetUnitConfig
        /// <summary>
        /// 装置基本設定取得
        /// </summary>
        public class GetUnitConfig : VxCommandBaseClass, ISendCmd<int>
        {
            public override eCmdType CmdType
            {
                get { return eCmdType.GetUnitConfig; }
            }

            /// <summary>
            /// inputData is not sent; the frame has no payload.
            /// </summary>
            public byte[] sendDataBuild(int inputData) => this.build(null);

            public new ReceiveCmd receiveDataParser(ResponseData response)
            {
                return base.receiveDataParser(response) as ReceiveCmd;
            }

            /// <summary>
            /// Same pattern as AuthUpdate: the factory picks this command's reply class, so the
            /// parsed fields exist on the object the cast returns.
            /// </summary>
            protected override VxCommandBaseClass.ReceiveCmd getReceiveCmdInstance(ResponseData response) => new ReceiveCmd(response);

            public new class ReceiveCmd : VxCommandBaseClass.ReceiveCmd
            {
                /// <summary>
                /// Payload: [ConfigCode u16 (1:VX-3004F 2:VX-3008F 3:VX-3016F)][Id u16].
                /// A shorter payload is other.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData) : base(receiveData)
                {
                    // Fields are read only when the base reply has already judged the response a
                    // success; otherwise ConfigCode and Id stay 0.
                    if (ResponseCode == eResponseCode.success)
                    {
                        var data = receiveData.PayloadData;
                        if (data.Length >= 4)
                        {
                            // Big-endian words: 00 02 00 05 gives ConfigCode 2 and Id 5. Bytes
                            // after the fourth are ignored.
                            this.ConfigCode = (data[0] << 8) | data[1];
                            this.Id = (data[2] << 8) | data[3];
                        }
                        else
                        {
                            // A success with fewer than four payload bytes is downgraded, so a
                            // success code never comes with a payload too short to fill these
                            // fields.
                            ResponseCode = eResponseCode.other;
                        }
                    }
                }

                /// <summary>装置種別</summary>
                public int ConfigCode { get; set; }
                /// <summary>装置ID</summary>
                public int Id { get; set; }

                public override string ToString()
                {
                    return string.Format("Ret={0},ConfigCode={1},Id={2}", ResponseCode, ConfigCode, Id);
                }
            }
        }
        #endregion

        #region GetAmpConfig
        /// <summary>
        /// アンプ設定取得
        /// </summary>
        public class GetAmpConfig : VxCommandBaseClass, ISendCmd<int>
        {
            public override eCmdType CmdType
            {
                get { return eCmdType.GetAmpConfig; }
            }

            /// <summary>
            /// inputData is not sent; the frame has no payload.
            /// </summary>
            public byte[] sendDataBuild(int inputData) => this.build(null);

            public new ReceiveCmd receiveDataParser(ResponseData response)
            {
                return base.receiveDataParser(response) as ReceiveCmd;
            }

            protected override VxCommandBaseClass.ReceiveCmd getReceiveCmdInstance(ResponseData response) => new ReceiveCmd(response);

            public new class ReceiveCmd : VxCommandBaseClass.ReceiveCmd
            {
                /// <summary>
                /// アンプ種別（スロットごとの値）
                /// </summary>
                public enum eAmpTypeCode : ushort
                {
                    /// <summary>アンプなし</summary>
                    NONE = 0,
                    VX_015DA = 1,
                    VX_030DA = 2,
                    VX_050DA = 3,
                    VX_012DA = 4,
                    VX_024DA = 5,
                    VX_036DA = 6,
                    VX_300LO = 7,
                    /// <summary>不明（未検出のスロット、または知らない型番）</summary>
                    unknown = 0xFFFF,
                }

                /// <summary>
                /// Payload: four u16 amplifier codes, slots 1 to 4. A shorter payload is other.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData) : base(receiveData)
                {
                    // Slots are decoded only after the base reply reports success; otherwise all
                    // four stay NONE, the enum's zero value.
                    if (ResponseCode == eResponseCode.success)
                    {
                        var data = receiveData.PayloadData;
                        if (data.Length >= 8)
                        {
                            // Slots are consecutive 2-byte words at offsets 0, 2, 4 and 6; any
                            // bytes after the eighth are ignored.
                            this.AmpType1 = toAmpType(data, 0);
                            this.AmpType2 = toAmpType(data, 2);
                            this.AmpType3 = toAmpType(data, 4);
                            this.AmpType4 = toAmpType(data, 6);
                        }
                        else
                        {
                            ResponseCode = eResponseCode.other;
                        }
                    }
                }

                /// <summary>
                /// A code this program does not know reads as unknown.
                /// </summary>
                private static eAmpTypeCode toAmpType(byte[] data, int pos)
                {
                    // The cast to ushort matters, because Enum.IsDefined throws unless the value
                    // has the enum's underlying type, which is ushort here.
                    var code = (ushort)((data[pos] << 8) | data[pos + 1]);
                    // Examples: 0 gives NONE and 7 gives the last listed type, while 0x0009 is not
                    // a member and gives unknown; 0xFFFF is itself a member and also reads as
                    // unknown.
                    return Enum.IsDefined(typeof(eAmpTypeCode), code) ? (eAmpTypeCode)code : eAmpTypeCode.unknown;
                }

                public eAmpTypeCode AmpType1 { get; set; }
                public eAmpTypeCode AmpType2 { get; set; }
                public eAmpTypeCode AmpType3 { get; set; }
                public eAmpTypeCode AmpType4 { get; set; }

                public override string ToString()
                {
                    return string.Format("Ret={0},Amp={1},{2},{3},{4}", ResponseCode, AmpType1, AmpType2, AmpType3, AmpType4);
                }
            }
        }
        #endregion

        #region GetRmConfig
        /// <summary>
        /// リモートマイク設定取得
        /// </summary>
        public class GetRmConfig : VxCommandBaseClass, ISendCmd<int>
        {
            public override eCmdType CmdType
            {
                get { return eCmdType.GetRmConfig; }
            }

            /// <summary>
            /// inputData is not sent; the frame has no payload.
            /// </summary>
            public byte[] sendDataBuild(int inputData) => this.build(null);

            public new ReceiveCmd receiveDataParser(ResponseData response)
            {
                return base.receiveDataParser(response) as ReceiveCmd;
            }

            protected override VxCommandBaseClass.ReceiveCmd getReceiveCmdInstance(ResponseData response) => new ReceiveCmd(response);

            public new class ReceiveCmd : VxCommandBaseClass.ReceiveCmd
            {
                /// <summary>
                /// リモートマイク種別
                /// </summary>
                public enum eRmTypeCode : ushort
                {
                    /// <summary>接続なし</summary>
                    None = 0,
                    RM_200SF = 1,
                    RM_300X = 2,
                    RM_500 = 3,
                    VX_3000IM = 4,
                    /// <summary>不明（知らない型番）</summary>
                    unknown = 0xFFFF,
                }

                /// <summary>
                /// リモートマイク1台分
                /// </summary>
                public class RmInfo
                {
                    public eRmTypeCode RmType { get; set; }
                    public ushort Id { get; set; }
                    public ushort ExternalUnitCount { get; set; }
                    /// <summary>接続リンク（0:リンク1 1:リンク2）</summary>
                    public int LinqNo { get; set; }

                    public override string ToString() => $"{RmType}/{Id}/{ExternalUnitCount}/{LinqNo}";
                }

                /// <summary>Entries per link; RmInfoList holds link 1 then link 2.</summary>
                public const int RmPerLink = 8;

                /// <summary>
                /// Payload: 16 records of [RmType u16][Id u16][ExternalUnitCount u16], the first 8
                /// on link 1 and the next 8 on link 2. A shorter payload is other.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData) : base(receiveData)
                {
                    if (ResponseCode == eResponseCode.success)
                    {
                        var data = receiveData.PayloadData;
                        // Needs 8 × 2 × 6 = 96 bytes, two links of eight 6-byte records. Bytes
                        // beyond 96 are ignored, and a shorter payload adds no entries at all.
                        if (data.Length >= RmPerLink * 2 * 6)
                        {
                            for (int i = 0; i < RmPerLink * 2; i++)
                            {
                                // Record i starts at byte i × 6 and belongs to link i / 8: record
                                // 9 starts at byte 54 with LinqNo 1, and record 3 starts at byte
                                // 18 with LinqNo 0.
                                int pos = i * 6;
                                var code = (ushort)((data[pos] << 8) | data[pos + 1]);
                                // Entries are appended in payload order, so RmInfoList index i
                                // matches record i. An undefined type code becomes unknown, while
                                // Id and ExternalUnitCount are taken as read.
                                RmInfoList.Add(new RmInfo()
                                {
                                    RmType = Enum.IsDefined(typeof(eRmTypeCode), code) ? (eRmTypeCode)code : eRmTypeCode.unknown,
                                    Id = (ushort)((data[pos + 2] << 8) | data[pos + 3]),
                                    ExternalUnitCount = (ushort)((data[pos + 4] << 8) | data[pos + 5]),
                                    LinqNo = i / RmPerLink,
                                });
                            }
                        }
                        else
                        {
                            ResponseCode = eResponseCode.other;
                        }
                    }
                }

                /// <summary>
                /// Created with the object, so on failure it is empty rather than null; on success
                /// it holds exactly 16 entries.
                /// </summary>
                public List<RmInfo> RmInfoList { get; } = new List<RmInfo>();

                public override string ToString()
                {
                    // Each entry prints as type/Id/count/link through RmInfo.ToString.
                    return "Ret=" + ResponseCode + ",Rm=" + string.Join(",", RmInfoList);
                }
            }
        }
        #endregion

        #region GetPmConfig
        /// <summary>
        /// PM基本設定情報取得
        /// </summary>
        public class GetPmConfig : VxCommandBaseClass
        {
            public override eCmdType CmdType => eCmdType.GetPmConfig;

            /// <summary>
            /// build(null) sends the command with no parameter bytes.
            /// </summary>
            public byte[] sendDataBuild() => this.build(null);

            /// <summary>
            /// PM基本設定 応答パラメータ: one byte per PM slot, 1 = present.
            /// </summary>
            public class ModelControl
            {
                /// <summary>
                /// Keeps the same array it is given, not a copy; a null payload becomes an empty
                /// array, so State.Length is 0 instead of the access throwing.
                /// </summary>
                public ModelControl(byte[] payload)
                {
                    State = payload ?? new byte[0];
                }

                public byte[] State { get; }
            }
        }
        #endregion

        #region GetCtConfig
        /// <summary>
        /// CT基本設定情報取得
        /// </summary>
        public class GetCtConfig : VxCommandBaseClass
        {
            public override eCmdType CmdType => eCmdType.GetCtConfig;

            public byte[] sendDataBuild() => this.build(null);

            /// <summary>
            /// CT基本設定 応答パラメータ: one byte per CT slot, 1 = present.
            /// </summary>
            public class ModelControl
            {
                /// <summary>
                /// Same shape as the PM class: one byte per slot, and a null payload becomes an
                /// empty array.
                /// </summary>
                public ModelControl(byte[] payload)
                {
                    State = payload ?? new byte[0];
                }

                public byte[] State { get; }
            }
        }
        #endregion

        #region SoundQualityUpdateOutBGMOffset.Param
        public partial class SoundQualityUpdateOutBGMOffset
        {
            public partial class Param
            {
                /// <summary>
                /// Same 8-byte layout as the output volume.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.OutputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.Volume ) ) ).ToArray();
            }
        }
        #endregion

        #region 音量調整設定通知（出力/ディレイ）
        /// <summary>
        /// 音量調整設定通知（出力/ディレイ）クラス
        /// </summary>
        public class SoundQualityUpdateOutDelay : VxCommandBaseClass
        {
            public override eCmdType CmdType => eCmdType.SoundQualityUpdateOutDelay;

            /// <summary>
            /// The Param is handed to build, which takes its bytes from GetNetworkOrderedBytes
            /// below.
            /// </summary>
            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            /// <summary>
            /// enable_ is not declared here; it comes from BaseParam and is serialized between
            /// OutputCH and Time.
            /// </summary>
            public class Param : BaseParam {
                public ushort VxID;
                public ushort OutputCH;

                /// <summary>ディレイ時間（インデックス）</summary>
                public ushort Time;

                /// <summary>
                /// X2 sets a minimum of two hex digits, so 0x1234 still prints in full as 0x1234.
                /// </summary>
                public override string ToString() => $"VxID=0x{VxID:X2}, OutputCH=0x{OutputCH:X2}, Enable=0x{enable_:X2}, " +
                    $"Time=0x{Time:X2}";

                /// <summary>
                /// 8 bytes: VxID, OutputCH, Enable, Time.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.OutputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Time ) ) ).ToArray();
            }
        }
        #endregion

        #region 音量調整設定通知（出力/ANC）
        /// <summary>
        /// 音量調整設定通知（出力/ANCファンクション）クラス
        /// </summary>
        public class SoundQualityUpdateOutANC : VxCommandBaseClass
        {
            public override eCmdType CmdType => eCmdType.SoundQualityUpdateOutANC;

            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            public class Param : BaseParam {
                public ushort VxID;
                public ushort InputCH;

                /// <summary>
                /// Sampletime and AncRatio are unsigned but go through a short cast that keeps
                /// their bit pattern, so 0xFFFF is sent as FF FF.
                /// </summary>
                public ushort Sampletime;
                /// <summary>
                /// MaxLevel, MinLevel and AdjustZero are signed: -1 is sent as FF FF, and ToString
                /// prints it as 0xFFFF because X2 formats a negative short as its 16-bit two's
                /// complement.
                /// </summary>
                public short MaxLevel;
                public short MinLevel;
                public ushort AncRatio;
                public short AdjustZero;
                /// <summary>
                /// The frequencies are cast to int for HostToNetworkOrder, which keeps all 32 bits,
                /// so 0x00001F40 is sent as 00 00 1F 40.
                /// </summary>
                public uint Freq1;
                public uint Freq2;
                public uint Freq3;

                public override string ToString() => $"VxID=0x{VxID:X2}, InputCH=0x{InputCH:X2}, Enable=0x{enable_:X2}, " +
                    $"Sampletime=0x{Sampletime:X2}, MaxLevel=0x{MaxLevel:X2}, MinLevel=0x{MinLevel:X2}, AncRatio=0x{AncRatio:X2}, " +
                    $"AdjustZero=0x{AdjustZero:X2}, Freq1=0x{Freq1:X2}, Freq2=0x{Freq2:X2}, Freq3=0x{Freq3:X2}";

                /// <summary>
                /// 28 bytes: eight 16-bit fields in declaration order (Enable after InputCH),
                /// then the three 32-bit frequencies.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.InputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Sampletime ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.MaxLevel ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.MinLevel ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.AncRatio ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.AdjustZero ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (int)this.Freq1 ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (int)this.Freq2 ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (int)this.Freq3 ) ) ).ToArray();
            }
        }
        #endregion

        #region 入力効果切替/出力効果切替反映指示
        /// <summary>
        /// 設定変更反映指示クラス
        /// </summary>
        public class SoundQualityReflectChange : VxCommandBaseClass
        {
            public override eCmdType CmdType => eCmdType.SoundQualityReflectChange;

            /// <summary>
            /// Fixed at construction, so one instance sends the same flag on every build.
            /// </summary>
            private readonly bool abort_;

            /// <summary>
            /// true: abort whatever is pending; false: reflect the updates sent so far.
            /// </summary>
            public SoundQualityReflectChange( bool abort ) {
                abort_ = abort;
            }

            /// <summary>
            /// A fresh Param is made on each call from abort_; the caller supplies no parameter.
            /// </summary>
            public byte[] sendDataBuild() => this.build( new Param() { Abort = abort_ } );

            public class Param : BaseParam {
                public bool Abort;

                public override string ToString() => $"Abort={Abort}";

                /// <summary>
                /// 2 bytes: 1 = abort, 0 = reflect.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)( this.Abort ? 1 : 0 ) ) );
            }
        }
        #endregion

        #region ANC音響測定指示
        /// <summary>
        /// ANC音響測定指示クラス
        /// </summary>
        public class AncMeasure : VxCommandBaseClass
        {
            public override eCmdType CmdType => eCmdType.AncMeasure;

            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            public class Param : BaseParam {
                /// <summary>
                /// Unset channels default to 0, so a Param with only VxID set requests nothing on
                /// any channel, which StopParam relies on.
                /// </summary>
                public ushort VxID;
                /// <summary>ANC1～4の測定指示（0:なし 1:計測 2,3:長時間の計測）</summary>
                public ushort Anc1;
                public ushort Anc2;
                public ushort Anc3;
                public ushort Anc4;

                /// <summary>
                /// The same unit with every channel at 0, which stops a running measurement.
                /// </summary>
                public Param StopParam() => new Param() { VxID = this.VxID };

                public override string ToString() => $"VxID=0x{VxID:X2}, Anc1={Anc1}, Anc2={Anc2}, Anc3={Anc3}, Anc4={Anc4}";

                /// <summary>
                /// 10 bytes: VxID, Anc1 to Anc4.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Anc1 ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Anc2 ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Anc3 ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Anc4 ) ) ).ToArray();
            }
        }
        #endregion

        #region ANC状態データ取得
        /// <summary>
        /// ANC状態データ取得クラス
        /// </summary>
        public class AncGetState : VxCommandBaseClass
        {
            public override eCmdType CmdType => eCmdType.AncGetState;

            /// <summary>
            /// No parameter is sent; the reply is decoded by ReceiveCmd_AncGetState through the
            /// factory below.
            /// </summary>
            public byte[] sendDataBuild() => this.build( null );

            /// <summary>
            /// AncGetState declares no typed receiveDataParser, so the inherited parser returns the
            /// base reply type, and it must be cast to ReceiveCmd_AncGetState to reach State.
            /// </summary>
            protected override ReceiveCmd getReceiveCmdInstance( ResponseData response ) => new ReceiveCmd_AncGetState( response );

            public class ReceiveCmd_AncGetState : ReceiveCmd {
                /// <summary>
                /// Payload: four u16, the measurement each of ANC1 to ANC4 is running now (0 when
                /// idle). A shorter payload is other.
                /// </summary>
                public ReceiveCmd_AncGetState( ResponseData receiveData ) : base( receiveData ) {
                    // Decoding happens only after a base success; on any other code State stays
                    // the empty array set at its declaration.
                    if( ResponseCode == eResponseCode.success ) {
                        var data = receiveData.PayloadData;
                        if( data.Length >= 8 ) {
                            // Word i comes from bytes 2i and 2i+1, so 00 01 00 00 00 02 00 00
                            // gives State [1, 0, 2, 0].
                            State = Enumerable.Range( 0, 4 ).Select( i => ( data[i * 2] << 8 ) | data[i * 2 + 1] ).ToArray();
                        } else {
                            ResponseCode = eResponseCode.other;
                        }
                    }
                }

                /// <summary>
                /// Stays empty on failure or on a short payload, and with State empty
                /// IsStateChanged returns true because Any finds nothing. With State [1, 0, 2, 0],
                /// mode {2} gives false and mode {3} gives true.
                /// </summary>
                public int[] State { get; } = new int[0];

                /// <summary>
                /// True when no channel is still running one of the given measurements.
                /// </summary>
                public bool IsStateChanged( HashSet<int> mode ) => !State.Any( x => mode.Contains( x ) );

                public override string ToString() => $"Ret={ResponseCode},State={string.Join( ",", State )}";
            }
        }
        #endregion

        #region ANC測定値リスト情報取得
        /// <summary>
        /// ANC測定値リスト情報取得クラス
        /// </summary>
        public class AncGetValue : VxCommandBaseClass
        {
            public override eCmdType CmdType => eCmdType.AncGetValue;

            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            public class Param : BaseParam {
                public ushort VxID;

                public override string ToString() => $"VxID=0x{VxID:X2}";

                /// <summary>
                /// Only the 2-byte unit id is sent.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) );
            }

            protected override ReceiveCmd getReceiveCmdInstance( ResponseData response ) => new ReceiveCmd_AncGetValue( response );

            public class ReceiveCmd_AncGetValue : ReceiveCmd {
                /// <summary>
                /// Fixed at four zeros, so a failed or short reply makes SensorLv and NoizeLv
                /// return 0.0; an index outside 0 to 3 throws IndexOutOfRangeException.
                /// </summary>
                private readonly short[] sensor_ = new short[4];
                private readonly short[] noize_ = new short[4];

                /// <summary>
                /// Payload: for ANC1 to ANC4, [sensor level s16][noise level s16] in 0.1 dB. A
                /// shorter payload is other.
                /// </summary>
                public ReceiveCmd_AncGetValue( ResponseData receiveData ) : base( receiveData ) {
                    if( ResponseCode == eResponseCode.success ) {
                        var data = receiveData.PayloadData;
                        if( data.Length >= 16 ) {
                            for( int i = 0; i < 4; i++ ) {
                                // Channel i uses bytes 4i to 4i+3, sensor first. The short cast
                                // keeps the sign, so FF 38 is -200 and reads as -20.0 dB, while 01
                                // F4 is 500 and reads as 50.0 dB.
                                sensor_[i] = (short)( ( data[i * 4] << 8 ) | data[i * 4 + 1] );
                                noize_[i] = (short)( ( data[i * 4 + 2] << 8 ) | data[i * 4 + 3] );
                            }
                        } else {
                            ResponseCode = eResponseCode.other;
                        }
                    }
                }

                /// <summary>センサーレベル(dB)</summary>
                public double SensorLv( int index ) => sensor_[index] / 10.0;

                /// <summary>騒音レベル(dB)</summary>
                public double NoizeLv( int index ) => noize_[index] / 10.0;

                /// <summary>
                /// Prints the raw tenths rather than dB, so a sensor of 50.0 dB shows as 500.
                /// </summary>
                public override string ToString() => $"Ret={ResponseCode},Sensor={string.Join( ",", sensor_ )},Noize={string.Join( ",", noize_ )}";
            }
        }
        #endregion

        #region SendTestClass
        /// <summary>
        /// 任意データ送信（送信テスト）
        /// </summary>
        public class SendTestClass : CmdBase, ISendCmd<byte[]>, IReceiveCmd<SendTestClass.ReceiveCmd>
        {
            /// <summary>
            /// Starts as SendTest and then keeps the type of the last frame built that had at least
            /// two bytes.
            /// </summary>
            private eCmdType cmdType_ = eCmdType.SendTest;

            /// <summary>
            /// The id in the first two bytes of the last frame built, which the reply carries too.
            /// </summary>
            public override eCmdType CmdType
            {
                get { return cmdType_; }
            }

            /// <summary>
            /// The bytes are sent as they are: they are the whole frame.
            /// </summary>
            public byte[] sendDataBuild(byte[] inputData)
            {
                // Null or one-byte input leaves CmdType unchanged and is returned unmodified, so
                // null returns null.
                if (inputData != null && inputData.Length >= 2)
                {
                    // The first two bytes, big-endian, become the type even when no eCmdType
                    // member has that value: 01 02 gives (eCmdType)0x0102.
                    cmdType_ = (eCmdType)((inputData[0] << 8) | inputData[1]);
                }
                return inputData;
            }

            /// <summary>
            /// 応答なしのみ null。
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                // No response code is examined; the raw reply is wrapped for the caller to
                // inspect.
                return (response != null) ? new ReceiveCmd() { ResponseData = response } : null;
            }

            public class ReceiveCmd
            {
                /// <summary>
                /// Holds the reply exactly as received; this class has no ResponseCode.
                /// </summary>
                public ResponseData ResponseData { get; set; }
            }
        }
        #endregion
    }
}
