/*
 * Builds outgoing command frames and reads replies for maintenance-state updates and per-channel
 * sound settings, all as nested classes of CmdBuilder. Each command class reports a fixed
 * eCmdType, hands it to createSendData to form the frame, and turns a ResponseData into its own
 * ReceiveCmd whose ResponseCode is derived from the reply's Response value. The sound-setting
 * commands share VxCommandBaseClass: a caller fills a Param, sendDataBuild passes it to build, and
 * build gives createSendData the big-endian bytes from GetNetworkOrderedBytes. The parsers differ
 * in what they return. The maintenance parsers discard rejected replies as null, while the VX base
 * returns every parsed reply and only logs a non-success code.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;

using Log;

namespace MelraRel.Remote.Data {
    /// <summary>
    /// 送受信データ作成クラス
    /// </summary>
    public partial class CmdBuilder {

        #region システム更新状態通知 最新状態=Entity[SystemDataClass]の"システム状態"
        public partial class MentSystemUpdateState : CmdBase,
            ISendCmd<MentSystemUpdateState.SystemStatus>, IReceiveCmd<MentSystemUpdateState.ReceiveCmd> {

            #region 送信
            /// <summary>
            /// Values are 0 and 1 in declaration order. The class declares ISendCmd over this enum,
            /// so a status value is its send input.
            /// </summary>
            public enum SystemStatus {
                /// <summary>
                /// 通常
                /// </summary>
                normal = 0,
                /// <summary>
                /// 保守
                /// </summary>
                mentenance
            }
            #endregion

            #region 受信

            /// <summary>
            /// Turns a reply into a ReceiveCmd or null. A null response yields null without
            /// constructing anything, which matters because the ReceiveCmd constructor reads
            /// receiveData.Response without a null check. Unlike the other maintenance parsers,
            /// busy and nofSettingFile results reach the caller. Only a code that maps to other is
            /// logged as an error and discarded. For example, Response 0x0909 returns a busy
            /// ReceiveCmd, while 0x0123 returns null.
            /// </summary>
            public ReceiveCmd receiveDataParser( ResponseData response ) {
                ReceiveCmd receiveCmd = null;

                if( response != null ) {
                    receiveCmd = new ReceiveCmd( response );
                }

                // ReceiveCmd.ToString falls back to object.ToString, so this line logs the nested
                // type's full name, not the reply code.
                DetailLog.WriteA( "receiveCmd=[{0}]", receiveCmd );

                if( receiveCmd == null || receiveCmd.ResponseCode == ReceiveCmd.eResponseCode.other ) {
                    DetailLog.Write( "MentSystemUpdateState Parser error=[" + receiveCmd + "]" );
                    // A null result covers both a missing response and an unrecognized code, so
                    // callers cannot tell the two apart.
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            /// <summary>
            /// 受信データベースクラス
            /// </summary>
            public class ReceiveCmd {

                #region 戻り値コード判定
                /// <summary>
                /// Set by the constructor from the raw Response. The public setter lets callers
                /// overwrite it afterwards.
                /// </summary>
                public eResponseCode ResponseCode {
                    get; set;
                }

                /// <summary>
                /// Outcomes the constructor can tell apart. other is the starting value and remains
                /// for any code not matched below.
                /// </summary>
                public enum eResponseCode {
                    success,
                    nofSettingFile,
                    busy,
                    other,
                }
                #endregion

                #region コンストラクタ
                /// <summary>
                /// Starts from other and upgrades it by exact match on receiveData.Response: 0
                /// gives success, 0x0906 or 0x0909 gives busy, and 0x0200 gives nofSettingFile.
                /// receiveData must be non-null, which receiveDataParser ensures before calling.
                /// </summary>
                public ReceiveCmd( ResponseData receiveData ) {

                    this.ResponseData = receiveData;

                    ResponseCode = eResponseCode.other;
                    if( receiveData.Response == 0 ) {
                        ResponseCode = eResponseCode.success;
                    } else if( receiveData.Response == 0x0906 || receiveData.Response == 0x0909
                        ) {
                        ResponseCode = eResponseCode.busy;
                    } else if( receiveData.Response == 0x0200
                        ) {
                        ResponseCode = eResponseCode.nofSettingFile;
                    }
                }
                #endregion

                #region プロパティ
                /// <summary>
                /// Holds the reply object passed to the constructor, so fields beyond the mapped
                /// code stay reachable.
                /// </summary>
                public ResponseData ResponseData { get; set; }
                #endregion

                #region public
                /// <summary>
                /// 文字列変換
                /// </summary>
                /// <returns></returns>
                public override string ToString() {
                    // This resolves to object.ToString, so log lines contain only the type name
                    // and never ResponseCode.
                    return base.ToString();
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #region メイン部 保守設定更新

        /// <summary>
        /// 保守設定更新クラス
        /// </summary>
        public class MentSettingUpdate : CmdBase,
            ISendCmd<int>, IReceiveCmd<MentSettingUpdate.ReceiveCmd> {

            #region 作成用
            /// <summary>
            /// This value is the only per-command input createSendData receives from sendDataBuild.
            /// </summary>
            public override eCmdType CmdType {
                get {
                    return eCmdType.MentSettingUpdate;
                }
            }
            /// <summary>
            /// inputData does not reach the payload. The frame comes from createSendData with the
            /// command type alone, and inputData is only written to the log.
            /// </summary>
            public byte[] sendDataBuild( int inputData) {

                byte[] sendCmd = createSendData( CmdType );

                // LogUtil.outputByteStr renders the built frame for the detail log before it is
                // returned.
                DetailLog.WriteA( "CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, LogUtil.outputByteStr( sendCmd ), inputData );

                return sendCmd;
            }
            #endregion
            #region 受信データの中身をReceiveCmdに変換
            

            /// <summary>
            /// Stricter than MentSystemUpdateState's parser: anything but Response 0 comes back as
            /// null, so a non-null result always means success.
            /// </summary>
            public MentSettingUpdate.ReceiveCmd receiveDataParser( ResponseData response ) {
                MentSettingUpdate.ReceiveCmd receiveCmd = null;

                if( response != null ) {
                    receiveCmd = new MentSettingUpdate.ReceiveCmd( response );
                }

                DetailLog.WriteA( "receiveCmd=[{0}]", receiveCmd );

                if( receiveCmd == null || receiveCmd.ResponseCode != MentSettingUpdate.ReceiveCmd.eResponseCode.success ) {
                    DetailLog.Write( "MentSettingUpdate Parser error=[" + receiveCmd + "]" );
                    receiveCmd = null;
                }
                return receiveCmd;
            }
            #endregion

            #region class:ReceiveCmd
            /// <summary>
            /// A two-state view of the reply: 0 is success, and every other value is other.
            /// </summary>
            public class ReceiveCmd {
                #region 戻り値コード判定
                public eResponseCode ResponseCode {
                    get; set;
                }

                public enum eResponseCode {
                    success,
                    other,
                }
                #endregion

                #region コンストラクタ
                /// <summary>
                /// receiveData must be non-null. The parser in this class checks for null before
                /// constructing.
                /// </summary>
                public ReceiveCmd( ResponseData receiveData ) {

                    this.ResponseData = receiveData;

                    ResponseCode = eResponseCode.other;
                    if( receiveData.Response == 0 ) {
                        ResponseCode = eResponseCode.success;
                    }
                }
                #endregion

                #region プロパティ
                public ResponseData ResponseData { get; set; }
                #endregion

                #region public
                /// <summary>
                /// 文字列変換
                /// </summary>
                /// <returns></returns>
                public override string ToString() {
                    return base.ToString();
                }
                #endregion
            }
            #endregion
        }
        #endregion

        #region 監視タイマ設定更新
        /// <summary>
        /// 監視タイマ設定更新クラス
        /// </summary>
        public class MentTimerSettingUpdate : CmdBase,
            ISendCmd<int>, IReceiveCmd<MentTimerSettingUpdate.ReceiveCmd> {

            #region 作成用
            /// <summary>
            /// Has the same shape as MentSettingUpdate; only this command type differs.
            /// </summary>
            public override eCmdType CmdType {
                get {
                    return eCmdType.MentTimerSettingUpdate;
                }
            }
            /// <summary>
            /// As in MentSettingUpdate, inputData only appears in the log, and the frame carries no
            /// payload from it.
            /// </summary>
            public byte[] sendDataBuild( int inputData ) {

                byte[] sendCmd = createSendData( CmdType );

                DetailLog.WriteA( "CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, LogUtil.outputByteStr( sendCmd ), inputData );

                return sendCmd;
            }
            #endregion

            #region 受信データの中身をReceiveCmdに変換

            /// <summary>
            /// 受信データの中身をReceiveCmdに変換
            /// </summary>
            /// <param name="response"></param>
            /// <returns></returns>
            public MentTimerSettingUpdate.ReceiveCmd receiveDataParser( ResponseData response ) {
                // A null result here covers both a missing response and any nonzero Response code.
                MentTimerSettingUpdate.ReceiveCmd receiveCmd = null;

                if( response != null ) {
                    receiveCmd = new MentTimerSettingUpdate.ReceiveCmd( response );
                }

                DetailLog.WriteA( "receiveCmd=[{0}]", receiveCmd );

                if( receiveCmd == null || receiveCmd.ResponseCode != MentTimerSettingUpdate.ReceiveCmd.eResponseCode.success ) {
                    DetailLog.Write( "MentTimerSettingUpdate Parser error=[" + receiveCmd + "]" );
                    receiveCmd = null;
                }
                return receiveCmd;
            }
            #endregion

            #region class:ReceiveCmd
            public class ReceiveCmd {
                #region 戻り値コード判定
                public eResponseCode ResponseCode {
                    get; set;
                }

                public enum eResponseCode {
                    success,
                    other,
                }
                #endregion

                #region コンストラクタ
                /// <summary>
                /// Maps 0 to success and leaves every other value as other. A null receiveData
                /// would throw, which the parser avoids.
                /// </summary>
                public ReceiveCmd( ResponseData receiveData ) {

                    this.ResponseData = receiveData;

                    ResponseCode = eResponseCode.other;
                    if( receiveData.Response == 0 ) {
                        ResponseCode = eResponseCode.success;
                    }
                }
                #endregion

                #region プロパティ
                public ResponseData ResponseData { get; set; }
                #endregion

                #region public
                /// <summary>
                /// 文字列変換
                /// </summary>
                /// <returns></returns>
                public override string ToString() {
                    return base.ToString();
                }
                #endregion
            }
            #endregion
        }
        #endregion

        #region VxCommandBaseClass
        /// <summary>
        /// Shared base for the sound-setting commands. Derived classes supply CmdType and a Param
        /// type, reuse build for sending, and inherit receiveDataParser, whose ReceiveCmd keeps the
        /// device code as an enum value.
        /// </summary>
        public abstract class VxCommandBaseClass : CmdBase
            , IReceiveCmd<VxCommandBaseClass.ReceiveCmd> {

            #region 送信用

            #region BaseParam
            /// <summary>
            /// Payload base for the sound-setting commands. The Param classes in this file that
            /// produce bytes write enable_ as the third 16-bit field, after VxID and the channel.
            /// </summary>
            public abstract class BaseParam {
                /// <summary>
                /// Stored as a ushort so it serializes to two bytes. The Enable setter writes only
                /// 0 or 1.
                /// </summary>
                protected ushort enable_;
                public bool Enable {
                    get {
                        // Any nonzero value reads as true, so an enable_ of 2 set by a subclass
                        // still means enabled.
                        return enable_ != 0;
                    }
                    set {
                        enable_ = (ushort)(value ? 0x01 : 0x00);
                    }
                }

                /// <summary>
                /// Must return the payload in network (big-endian) byte order. build hands this
                /// array to createSendData.
                /// </summary>
                public abstract byte[] GetNetworkOrderedBytes();
            }
            #endregion BaseParam

            /// <summary>
            /// With a Param, its bytes go to createSendData as the payload and its ToString is
            /// logged. With null, the command goes out with no payload and only the type and frame
            /// are logged. For example, sendDataBuild(null) on SoundQualityUpdateInFBS builds a
            /// bare command.
            /// </summary>
            protected byte[] build( BaseParam inputData ) {
                byte[] sendCmd;
                if( inputData != null ) {
                    sendCmd = createSendData( CmdType, inputData.GetNetworkOrderedBytes() );
                    DetailLog.WriteA( "CmdType=[{0}], sendData=[{1}], inputData=[{2}]", CmdType, LogUtil.outputByteStr( sendCmd ), inputData.ToString() );
                } else {
                    sendCmd = createSendData( CmdType );
                    DetailLog.WriteA( "CmdType=[{0}], sendData=[{1}]", CmdType, LogUtil.outputByteStr( sendCmd ) );
                }
                return sendCmd;
            }

            #endregion

            #region 受信用
            /// <summary>
            /// A non-success reply is logged and still returned, so callers can branch on codes
            /// such as busy_emg or error_vxlink. Null comes back only when response is null.
            /// GetType().Name puts the concrete subclass name, not the base name, into the error
            /// log.
            /// </summary>
            public ReceiveCmd receiveDataParser( ResponseData response ) {
                ReceiveCmd receiveCmd = ( response != null ) ? this.getReceiveCmdInstance( response ) : null;

                DetailLog.WriteA( "receiveCmd=[{0}]", receiveCmd );

                if( receiveCmd == null || receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success ) {
                    DetailLog.Write( GetType().Name + " Parser error=[" + receiveCmd + "]" );
                }

                return receiveCmd;
            }

            /// <summary>
            /// Hook for a subclass that needs a derived ReceiveCmd, for example one overriding
            /// analyzeData. The default builds the plain class.
            /// </summary>
            protected virtual ReceiveCmd getReceiveCmdInstance( ResponseData response ) => new ReceiveCmd( response );

            #region class:ReceiveCmd
            public class ReceiveCmd {

                #region 戻り値コード判定

                /// <summary>
                /// Each value equals the raw reply code so analyzeData can cast it directly. A new
                /// device code must be added here with its exact value, or it maps to other. other
                /// and canceled are negative, so no ushort reply can produce them. They reach a
                /// ReceiveCmd only through Temp or the setter.
                /// </summary>
                public enum eResponseCode {
                    success = 0,
                    invalidparameter = 0x902,
                    busy_emg = 0x907,
                    busy_blackout = 0x908,
                    error_vxlink = 0x90A,    // VXリンクエラー
                    other = -1,
                    canceled = -2
                }

                /// <summary>
                /// Filled by analyzeData in the public constructor, or set directly by Temp.
                /// </summary>
                public eResponseCode ResponseCode {
                    get; set;
                }
                #endregion

                #region 接続状態（アイソレーター障害の Connect）
                /// <summary>
                /// Consecutive byte codes 0 to 4 for a connection state, exposed as public
                /// constants on this reply type.
                /// </summary>
                public const byte RM_CONNECT = 0;
                public const byte RM_NON = 1;
                public const byte RM_OVER = 2;
                public const byte RM_DUPLICATION = 3;
                public const byte RM_ERROR = 4;
                #endregion

                #region コンストラクタ
                /// <summary>
                /// ResponseData must be assigned before analyzeData runs, because analyzeData reads
                /// it. With the two lines swapped, the base analyzeData would always return other.
                /// analyzeData is virtual and called here, so an override runs before a derived
                /// class's constructor body.
                /// </summary>
                public ReceiveCmd( ResponseData receiveData ) {
                    this.ResponseData = receiveData;
                    this.ResponseCode = this.analyzeData();
                }

                /// <summary>
                /// Leaves ResponseData null and ResponseCode at its default value 0, which is
                /// success. A derived class using this constructor must set ResponseCode itself, or
                /// the reply reads as success.
                /// </summary>
                protected ReceiveCmd() : base() {
                }
                #endregion

                #region プロパティ
                public ResponseData ResponseData { get; set; }
                #endregion

                #region public
                /// <summary>
                /// Makes a reply with no device data. For example, Temp(eResponseCode.canceled)
                /// yields ResponseCode canceled and ResponseData null. Code reading such a reply
                /// must not dereference ResponseData.
                /// </summary>
                public static ReceiveCmd Temp( eResponseCode code )
                    => new ReceiveCmd() { ResponseCode = code, ResponseData = null };

                /// <summary>
                /// Maps a reply code onto the enum only when it is a ushort and one of the defined
                /// values. For example, 0x0907 gives busy_emg, while 0x0906 or a null ResponseData
                /// gives other. Enum.IsDefined needs a value of the enum's underlying type (int).
                /// </summary>
                protected virtual eResponseCode analyzeData()
                    => this.ResponseData?.Response is ushort 
                    && Enum.IsDefined( typeof( eResponseCode ), (int)this.ResponseData.Response )
                    ? (eResponseCode)this.ResponseData.Response
                    : eResponseCode.other;

                #endregion
            }
            #endregion
            #endregion

        }

        #endregion VxCommandBaseClass

        #region 音量調整設定通知（入力/音量）
        /// <summary>
        /// 音量調整設定通知（入力）クラス
        /// </summary>
        public class SoundQualityUpdateInVolume : VxCommandBaseClass

        {
            #region 送信用
            /// <summary>
            /// Each sound-setting class differs only in this command type and its Param layout.
            /// </summary>
            public override eCmdType CmdType {
                get {
                    return eCmdType.SoundQualityUpdateInVolume;
                }
            }
            /// <summary>
            /// A null Param is allowed; build then sends the command without a payload.
            /// </summary>
            public byte[] sendDataBuild( Param inputData) => this.build(inputData);

            /// <summary>
            /// Serializes to 8 bytes, as four big-endian 16-bit fields: VxID, InputCH, enable_,
            /// Volume.
            /// </summary>
            public class Param : BaseParam {
                public ushort VxID;
                public ushort InputCH;

                /// <summary>
                /// Signed, so negative levels are representable. ToString prints them in 16-bit
                /// two's complement; for example, -10 logs as 0xFFF6.
                /// </summary>
                public short Volume;

                /// <summary>
                /// X2 is only a minimum width, so values above 0xFF print with more hex digits.
                /// </summary>
                public override string ToString() => $"VxID=0x{VxID:X2}, InputCH=0x{InputCH:X2}, Enable=0x{enable_:X2}, " + 
                    $"Volume=0x{Volume:X2}";

                /// <summary>
                /// Worked example: VxID 1, InputCH 2, Enable true and Volume -10 give 00 01 00 02
                /// 00 01 FF F6. Each ushort is cast to short so the 16-bit HostToNetworkOrder
                /// overload produces two bytes. The order of the Concat calls is the byte order of
                /// the payload.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.InputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Volume ) ) ).ToArray();

            }
            #endregion

            #region 受信用
            // 受信なし。

            #endregion
        }
        #endregion
        #region 音量調整設定通知（入力/フィルタ）
        /// <summary>
        /// 音量調整設定通知（入力/フィルタ）クラス
        /// </summary>
        public class SoundQualityUpdateInFilter : VxCommandBaseClass

        {
            #region 送信用
            public override eCmdType CmdType {
                get {
                    return eCmdType.SoundQualityUpdateInFilter;
                }
            }
            /// <summary>
            /// A null Param is allowed and sends the bare command.
            /// </summary>
            public byte[] sendDataBuild( Param inputData) => this.build( inputData );

            #region Param
            public class Param : BaseParam {
                public ushort VxID;
                public ushort InputCH;

                public ushort BandNo;
                public ushort Effect;
                /// <summary>
                /// Freq is the only 32-bit field in this payload.
                /// </summary>
                public uint Freq;
                public short Gain;
                public ushort Q_Index;

                public override string ToString() => $"VxID=0x{VxID:X2}, InputCH=0x{InputCH:X2}, Enable=0x{enable_:X2}, " +
                    $"BandNo=0x{BandNo:X2}, Effect=0x{Effect:X2}, Freq=0x{Freq:X2}, Gain=0x{Gain:X2}, Q_Index=0x{Q_Index:X2}";

                /// <summary>
                /// Produces 18 bytes: VxID, InputCH, enable_, BandNo and Effect as 16-bit values,
                /// Freq as 32-bit, then Gain and Q_Index as 16-bit, all big-endian. For example,
                /// Freq 1000 contributes 00 00 03 E8. The cast to int keeps Freq at four bytes.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.InputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.BandNo ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Effect ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (int)this.Freq ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Gain ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Q_Index ) ) ).ToArray();
            }
            #endregion
            #endregion

            #region 受信用
            // 受信なし。
            #endregion
        }
        #endregion
        #region 音量調整設定通知（入力/ＦＢＳ）
        /// <summary>
        /// 音量調整設定通知（入力/ＦＢＳ）クラス
        /// </summary>
        public class SoundQualityUpdateInFBS : VxCommandBaseClass
        {
            #region 送信用
            public override eCmdType CmdType {
                get {
                    return eCmdType.SoundQualityUpdateInFBS;
                }
            }
            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            #region Param
            /// <summary>
            /// Carries only the target channel and the on/off flag.
            /// </summary>
            public class Param : BaseParam {
                public ushort VxID;
                public ushort InputCH;

                public override string ToString() => $"VxID=0x{VxID:X2}, InputCH=0x{InputCH:X2}, Enable=0x{enable_:X2}";

                /// <summary>
                /// Produces 6 bytes. For example, VxID 3, InputCH 0 and Enable false give 00 03 00
                /// 00 00 00.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.InputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) ).ToArray();
            }
            #endregion
            #endregion

            #region 受信用
            // 受信なし。
            #endregion
        }
        #endregion
        #region 音量調整設定通知（入力/ＶＯＸ）
        /// <summary>
        /// 音量調整設定通知（入力/ＶＯＸ）クラス
        /// </summary>
        public class SoundQualityUpdateInVOX : VxCommandBaseClass
        {
            #region 送信用
            public override eCmdType CmdType {
                get {
                    return eCmdType.SoundQualityUpdateInVOX;
                }
            }
            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            #region Param
            public class Param : BaseParam {
                public ushort VxID;
                public ushort InputCH;

                public short Threshold;
                public short Hysteresis;
                /// <summary>
                /// Holdtime is the only 32-bit field of this payload.
                /// </summary>
                public uint Holdtime;
                public short ControlOutput;
                public ushort PatternKind;
                public ushort Zone;

                public override string ToString() => $"VxID=0x{VxID:X2}, InputCH=0x{InputCH:X2}, Enable=0x{enable_:X2}, " +
                    $"Threshold=0x{Threshold:X2}, Hysteresis=0x{Hysteresis:X2}, Holdtime=0x{Holdtime:X2}, " +
                    $"ControlOutput=0x{ControlOutput:X2}, PatternKind=0x{PatternKind:X2}, Zone=0x{Zone:X2}";

                /// <summary>
                /// Produces 20 bytes. Threshold, Hysteresis and ControlOutput are already short and
                /// go straight to HostToNetworkOrder. Holdtime is cast to int to take four bytes.
                /// For example, a Threshold of -1 gives FF FF.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.InputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.Threshold ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.Hysteresis ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (int)this.Holdtime ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.ControlOutput ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.PatternKind ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Zone ) ) ).ToArray();
            }
            #endregion
            #endregion

            #region 受信用
            // 受信なし。
            #endregion
        }
        #endregion
        #region 音量調整設定通知（入力/コンプレッサー）
        /// <summary>
        /// 音量調整設定通知（入力/コンプレッサー）クラス
        /// </summary>
        public class SoundQualityUpdateInComp : VxCommandBaseClass
        {
            #region 送信用
            public override eCmdType CmdType {
                get {
                    return eCmdType.SoundQualityUpdateInComp;
                }
            }
            public byte[] sendDataBuild( Param inputData ) => this.build(inputData);

            #region Param
            public class Param : BaseParam {
                public ushort VxID;
                public ushort InputCH;

                public short Threshold;
                public ushort Ratio;
                /// <summary>
                /// KneeType is the only 32-bit field of this payload.
                /// </summary>
                public uint KneeType;
                public ushort Attacktime;
                public ushort Releasetime;
                public short Gain;

                public override string ToString() => $"VxID=0x{VxID:X2}, InputCH=0x{InputCH:X2}, Enable=0x{enable_:X2}, " +
                    $"Threshold=0x{Threshold:X2}, Ratio=0x{Ratio:X2}, KneeType=0x{KneeType:X2}, " +
                    $"Attacktime=0x{Attacktime:X2}, Releasetime=0x{Releasetime:X2}, Gain=0x{Gain:X2}";

                /// <summary>
                /// Produces 20 bytes. VxID, InputCH, enable_, Threshold and Ratio occupy offsets 0
                /// to 8, and KneeType takes offsets 10 to 13. This places Attacktime, Releasetime
                /// and Gain at offsets 14, 16 and 18.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.InputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.Threshold ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Ratio ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (int)this.KneeType ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Attacktime ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Releasetime ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Gain ) ) ).ToArray();
            }
            #endregion
            #endregion

            #region 受信用
            // 受信なし。
            #endregion
        }
        #endregion
        #region 音量調整設定通知（出力/フィルタ）
        /// <summary>
        /// 音量調整設定通知（出力/フィルタ）クラス
        /// </summary>
        public class SoundQualityUpdateOutFilter : VxCommandBaseClass
        {
            #region 送信用
            public override eCmdType CmdType {
                get {
                    return eCmdType.SoundQualityUpdateOutFilter;
                }
            }
            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            #region Param
            /// <summary>
            /// Same field set as the input filter Param, with OutputCH in the second position.
            /// </summary>
            public class Param : BaseParam {
                public ushort VxID;
                public ushort OutputCH;

                public ushort BandNo;
                public ushort Effect;
                public uint Freq;
                public short Gain;
                public ushort Q_Index;

                public override string ToString() => $"VxID=0x{VxID:X2}, OutputCH=0x{OutputCH:X2}, Enable=0x{enable_:X2}, " + 
                    $"BandNo=0x{BandNo:X2}, Effect=0x{Effect:X2}, Freq=0x{Freq:X2}, Gain=0x{Gain:X2}, Q_Index=0x{Q_Index:X2}";

                /// <summary>
                /// Produces 18 bytes in the same layout as the input filter. Gain is already a
                /// short, so it needs no cast and still yields the same two bytes.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.OutputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.BandNo ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Effect ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (int)this.Freq ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.Gain ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Q_Index ) ) ).ToArray();
            }
            #endregion
            #endregion

            #region 受信用
            // 受信なし。
            #endregion
        }
        #endregion
        #region 音量調整設定通知（出力/コンプレッサー）
        /// <summary>
        /// 音量調整設定通知（出力/コンプレッサー）クラス
        /// </summary>
        public class SoundQualityUpdateOutComp : VxCommandBaseClass
        {
            #region 送信用
            public override eCmdType CmdType {
                get {
                    return eCmdType.SoundQualityUpdateOutComp;
                }
            }
            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            #region Param
            /// <summary>
            /// Same field set as the input compressor Param, with OutputCH in the second position.
            /// </summary>
            public class Param : BaseParam {
                public ushort VxID;
                public ushort OutputCH;

                public short Threshold;
                public ushort Ratio;
                public uint KneeType;
                public ushort Attacktime;
                public ushort Releasetime;
                public short Gain;

                public override string ToString() => $"VxID=0x{VxID:X2}, OutputCH=0x{OutputCH:X2}, Enable=0x{enable_:X2}, " + 
                    $"Threshold=0x{Threshold:X2}, Ratio=0x{Ratio:X2}, KneeType=0x{KneeType:X2}, " +
                    $"Attacktime=0x{Attacktime:X2}, Releasetime=0x{Releasetime:X2}, Gain=0x{Gain:X2}";

                /// <summary>
                /// Produces 20 bytes in the same layout and offsets as the input compressor
                /// payload.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.OutputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.Threshold ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Ratio ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (int)this.KneeType ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Attacktime ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.Releasetime ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.Gain ) ) ).ToArray();
            }
            #endregion
            #endregion

            #region 受信用
            // 受信なし。
            #endregion
        }
        #endregion
        #region 音量調整設定通知（出力/音量）
        /// <summary>
        /// 音量調整設定通知（出力/音量）クラス
        /// </summary>
        public class SoundQualityUpdateOutVolume : VxCommandBaseClass
        {
            #region 送信用
            public override eCmdType CmdType {
                get {
                    return eCmdType.SoundQualityUpdateOutVolume;
                }
            }
            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            #region Param
            /// <summary>
            /// Same field set as the input volume Param, with OutputCH in place of InputCH.
            /// </summary>
            public class Param : BaseParam {
                public ushort VxID;
                public ushort OutputCH;

                public short Volume;

                public override string ToString() => $"VxID=0x{VxID:X2}, OutputCH=0x{OutputCH:X2}, Enable=0x{enable_:X2}, " +
                    $"Volume=0x{Volume:X2}";

                /// <summary>
                /// Produces 8 bytes. For example, VxID 2, OutputCH 1, Enable true and Volume 0 give
                /// 00 02 00 01 00 01 00 00.
                /// </summary>
                public override byte[] GetNetworkOrderedBytes()
                    => BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.VxID ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.OutputCH ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( (short)this.enable_ ) ) )
                        .Concat( BitConverter.GetBytes( IPAddress.HostToNetworkOrder( this.Volume ) ) ).ToArray();
            }
            #endregion
            #endregion

            #region 受信用
            // 受信なし。
            #endregion
        }
        #endregion
        #region 音量調整設定通知（出力専用/BGM用音量オフセット設定）
        /// <summary>
        /// 音量調整設定通知（出力専用/BGM用音量オフセット設定）クラス
        /// </summary>
        public partial class SoundQualityUpdateOutBGMOffset : VxCommandBaseClass
        {
            #region 送信用
            public override eCmdType CmdType {
                get {
                    return eCmdType.SoundQualityUpdateOutBGMOffset;
                }
            }
            /// <summary>
            /// build calls GetNetworkOrderedBytes on this Param, so the payload layout comes from
            /// that override.
            /// </summary>
            public byte[] sendDataBuild( Param inputData ) => this.build( inputData );

            #region Param
            public partial class Param : BaseParam {
                /// <summary>
                /// VxID and OutputCH identify the target output; Enable comes from BaseParam.
                /// </summary>
                public ushort VxID;
                public ushort OutputCH;

                /// <summary>
                /// Signed, so an offset below zero is representable.
                /// </summary>
                public short Volume;

                /// <summary>
                /// Logs Volume as 16-bit hex; for example, an offset of -3 prints as 0xFFFD.
                /// </summary>
                public override string ToString() => $"VxID=0x{VxID:X2}, OutputCH=0x{OutputCH:X2}, Enable=0x{enable_:X2}, " + 
                    $"Volume=0x{Volume:X2}";
            }
            #endregion
            #endregion

            #region 受信用
            // 受信なし。
            #endregion
        }
        #endregion
    }
}
