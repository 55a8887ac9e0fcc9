/*
 * Shared enumerations for the data classes: settings choices, event functions, key and model
 * identifiers, failure kinds, and the numbers for three tag families. Each enum states its
 * underlying type. Most members get implicit values that count up from zero in declaration order,
 * so inserting or reordering a member shifts the value of every later member. Several enums hold
 * aliases that share a value with another member, so ToString or Enum.GetName on that value can
 * return either name, and a switch cannot list both.
 */
namespace DataClass
{
    public enum ABLineHowTo : byte
    {
        Same,
        Individual
    }

    /// <summary>
    /// Unuse is 0, so a zero-initialized field of this type reads as Unuse.
    /// </summary>
    public enum Use : byte
    {
        Unuse,
        Use
    }

    /// <summary>
    /// Values are 0 to 7 in declaration order, and the ANC members take 4 to 7; a byte outside 0 to
    /// 7 still casts to this type without error but matches no member.
    /// </summary>
    public enum AudioInUse : byte
    {
        Unuse,          // 未使用
        Line,           // Line入力
        Mic,            // マイク(ダイナミックマイク)
        Mic_Phantom,    // マイク(ダイナミックマイク+ファンタム電源)
        ANC_Line,       // ANC + Line入力
        ANC_Mic,        // ANC + マイク(ダイナミックマイク)
        ANC_Line_Phantom,  // ANC + Line入力 + ファンタム電源
        ANC_Mic_Phantom    // ANC + マイク(ダイナミックマイク+ファンタム電源)
    }

    public enum AutoRestorationType : byte
    {
        Auto,
        Manual
    }

    public enum ChimeKind : ushort
    {
        Chime1, 
        Chime2,
        Chime3,
        Chime4
    }

    public enum ChimeUse : byte
    {
        None,
        Internal,
        External
    }

    /// <summary>
    /// Values fall from 0 to -6 as the delay in the name grows: first by 500 ms up to Wait_2000ms
    /// (-4), then by 1000 ms. A duration cannot be scaled from the number; for example, Wait_3000ms
    /// is -5.
    /// </summary>
    public enum ChimeWait : short
    {
        Wait_0000ms = 0,
        Wait_0500ms = -1,
        Wait_1000ms = -2,
        Wait_1500ms = -3,
        Wait_2000ms = -4,
        Wait_3000ms = -5,
        Wait_4000ms = -6
    }

    /// <summary>
    /// Succeeded is 0. df0035_ZonePattern.Deserialize throws DataClassException with PayloadLength
    /// when a payload is shorter than MinPayloadSize.
    /// </summary>
    public enum DMECode : int
    {
        Succeeded,      // 成功
        Failed,         // 失敗
        UnSupported,    // 未サポート
        UnSupportedVersion,   // バージョンが未対応
        PayloadLength,        // ペイロードサイズ異常
        InvalidParam    // 不正な引数
    }

    /// <summary>
    /// Every member has an explicit value, so declarations out of order, such as EmgRecover = 14
    /// after RmVoiceMonitor = 16, do not change any number. No member holds 35 to 39 or 45 to 100,
    /// and a byte in those ranges casts to an unnamed value.
    /// </summary>
    public enum EventFunc : byte
    {
        Unused = 0,                     // 未使用（空き）
        RmPreliminarySelPattern = 1,    // フロントパネルのゾーンパターン選択 ※マルチキャストタグのみ
        RmPreliminarySelUnit = 2,       // フロントパネルの 軒先選択 ※マルチキャストタグのみ
        RmPreliminarySelClear = 3,      // フロントパネルの 選択解除 ※マルチキャストタグのみ
        RmPageBgmStart = 4,
        RmPagePatternStart = 5,
        PagePatternStart_Level = 6,
        PagePatternStart_Pulse = 7,
        BgmStart = 8,                   // ゾーンパターン BGMの開始
        BgmStop = 9,                    // ゾーンパターン BGMの停止
        EmgPatternStart = 10,           // 緊急ブロードキャストパターンの開始
        EmgPatternStop = 11,            // 緊急ブロードキャストパターンの停止
        EmgSeqStop = 12,                // 緊急ブロードキャストシーケンス停止
        EmgSeqPhaseStop = 13,           // 緊急ブロードキャストシーケンス内停止 ※uStrまとめ変換 フェーズ:停止
        RmStateMonitor = 15,            // フロントパネルの状態監視 ※マルチキャストタグのみ
        RmVoiceMonitor = 16,            // ボイスモニター ※マルチキャストタグのみ
        EmgRecover = 14,                // 緊急放送の解除「放送を終了」 または PCソフト上の「回復」
        FailureAccept = 17,             // 障害の受付「障害を受付」または PCソフトの「障害受付」
        FailureReset = 18,              // 障害の解除「障害を解除」 または PCソフトの「障害リセット」
        ExternalFailureInput = 19,      // 外部障害の入力 ※ライブラリ内部処理用
        TimeAdjust = 22,                // 時刻調整
        RmControlInput = 20,            // フロントパネルの制御入力 ※マルチキャストタグのみ
        RmControlOutput_Pulse = 21,     // フロントパネルの制御出力 ※マルチキャストタグのみ（Pulse）
        ZoneVolumeReduce = 23,          // ゾーン音量を調整する(減圧)
        ZoneVolumeAdjust = 24,          // ゾーン音量を調整する
        RmLampTest = 25,                // フロントパネルのランプテスト ※マルチキャストタグのみ
        InputVolumeReduce = 28,         // 入力音量を調整する(減圧)
        EmgPatternStartStop = 26,       // 緊急ブロードキャストパターンの開始/終了
        RmControlOutput_Level = 27,     // フロントパネルの制御出力 ※マルチキャストタグのみ（Level）
        InputVolumeAdjust = 29,         // 入力音量を調整する
        EmgWarningSignal = 30,          // 緊急放送警報音制御
        EmgEvSilence = 31,              // EVマイクの音量調整を無音にする
        EmgEvBroadcast = 32,            // 緊急放送（EVマイク放送のみ）
        EmgAcknowledge = 33,            // 確認音放送
        EmgManualControl = 34,          // 音量制御オーバーライド操作
        PowerOn = 40,                   // 通常(パワーオン)
        PowerOn_Pulse = 41,
        PowerOn_Level = 42,
        VolumeSetting_Input = 43,
        VolumeSetting_Output = 44,
        Emg_Sequence_Start_Pulse = 102, // 緊急ブロードキャストシーケンスの開始（Pulse）
        Emg_Sequence_Start_Level = 103, // 緊急ブロードキャストシーケンスの開始（Level）
        RmTalk = 101                    // 通常(トークキーによる外線アサイン)
    }

    public enum EventPageType : byte
    {
        Ev,
        AudioIn,
        Aux
    }

    public enum EvOnAddLine : byte
    {
        Continue,
        Cue
    }

    public enum EvType : byte
    {
        Unuse,
        Emergency,
        Alert,
        Evacuate,
        Restoration,
        Warning,
        General,
        BGM,
    }

    public enum FailureControlKind : byte
    {
        Normal,
        Invert
    }

    /// <summary>
    /// Values follow declaration order, not duration: ms_1000 is 0 and ms_10000 is 9, then ms_0000
    /// is 10 and ms_0500 is 13. So a zero-initialized field means ms_1000, and comparing two values
    /// does not compare their times.
    /// </summary>
    public enum FadeTime : short
    {
        ms_1000,
        ms_2000,
        ms_3000,
        ms_4000,
        ms_5000,
        ms_6000,
        ms_7000,
        ms_8000,
        ms_9000,
        ms_10000,
        ms_0000,
        ms_0100,
        ms_0200,
        ms_0500
    }

    public enum Language: byte
    {
        English,
        Japanese,

        /// <summary>
        /// Default is 0xff, away from the counted languages at 0 and 1, so a language added after
        /// Japanese takes 2 without a clash.
        /// </summary>
        Default = 0xff,
    }

    public enum LedType : byte
    {
        General,
        Unit,
        EmgMic,
        Network,
        Cpu,
        DsPower,
        Fuse,
        AlertTone,
        FailureDetected,
    }

    public enum Mixing : byte
    {
        Mixing,    // ミクシング
        BGMcut,    // BGMカット
        Reduction  // 減圧
    }

    /// <summary>
    /// EV, AIn and Chime take 0 to 2; Mic is pinned at 10, and Aux follows it at 11.
    /// </summary>
    public enum AudioSource : byte
    {
        EV,       // EV群
        AIn,      // 音声入力群
        Chime,    // チャイム
        Mic = 10, // マイク系
        Aux       // AUX入力（予約
    }

    public enum OutputTarget : byte
    {
        Pattern,    // ゾーンパターン
        VxZone      // フロアゾーン
    }

    /// <summary>
    /// Counted values: Emg is 0, Sys1 to Sys3 are 1 to 3, Talk is 4, Key_Begin is 5 and Key_End is
    /// 84, so Key_Begin through Key_End spans 80 values. EmgTalk is 85, and Aux through Clear take
    /// 86 to 90.
    /// </summary>
    public enum RMKey : byte
    {
        Emg,

        Sys1,
        Sys2,
        Sys3,

        Talk,
        Key_Begin,
        Key_End = Key_Begin + 79,
        EmgTalk = Key_Begin + 80,
        Aux,
        All,
        Chime1,
        Chime2,
        Clear,

        /// <summary>
        /// Rm200sfLast equals Talk (4) and Rm300xLast equals Key_Begin + 9 (14), so Key_Begin
        /// through Rm300xLast covers 10 values; neither adds a new value.
        /// </summary>
        Rm200sfLast = Talk,
        Rm300xLast = Key_Begin + 9,

        /// <summary>
        /// Rm500MainKeyCount is 6, the same value as Key_Begin + 1, so a raw 6 matches both
        /// members.
        /// </summary>
        Rm500MainKeyCount = 6,
    }

    public enum RMType : byte
    {
        General,
        Emergency,
        Both
    }

    public enum RMModel : byte
    {
        RM200SF,
        RM300X,
        RM500,

        Unknown,
    }

    public enum AmpModel : byte
    {
        DA_015,
        DA_030,
        DA_050,
        DA_012,
        DA_024,
        DA_036,
        DA_300LO,

        Unknown,
    }

    /// <summary>
    /// Standby is 0 and Ch1 to Ch4 take 1 to 4, so a channel number equals its value.
    /// </summary>
    public enum AmpCh : short
    {
        Standby,
        Ch1,
        Ch2,
        Ch3,
        Ch4
    }

    public enum AmpSpVol : byte
    {
        v100,
        v70,
        v50,
    }

    public enum RSLink : byte
    {
        A,
        B
    }

    public enum TalkControl : byte
    {
        PTT, Lock
    }

    public enum TerminalControl : byte
    {
        Level,
        Pulse
    }

    public enum SettingMode : byte
    {
        Normal,
        Simple
    }

    public enum UnselectOnBrcStart : byte
    {
        Preservation,
        Release
    }

    public enum PowerSupply : byte
    {
        v100,
        v230
    }

    /// <summary>
    /// Stop is declared first and is 0, so a zero-initialized field means Stop.
    /// </summary>
    public enum PageOnBlackout : byte
    {
        Stop,       // 解除
        Continue,   // 通常
        BgmStop,    // BGMカット
    }

    public enum SpeakerOutput : byte
    {
        ZonePattern,    // ゾーンパターン
        Zone            // ゾーン
    }

    /// <summary>
    /// The sbyte backing lets None be -1. VX is 0 by position and PM is pinned at 4, which leaves 1
    /// to 3 unnamed.
    /// </summary>
    public enum UnitType : sbyte
    {
        None = -1,
        VX,         // VXユニット
        PM = 4      // パワーアンプモニター
    }

    /// <summary>
    /// Open, Short and Earth are the single bits 1, 2 and 4, and each combined member is their OR:
    /// OpenShort = 1 | 2 = 3, and All = 1 | 2 | 4 = 7. Masking a value with Earth tests the earth
    /// bit, which AudioAbnormity shares.
    /// </summary>
    public enum ZoneFailureKind : byte
    {
        Open = 1,
        Short = 2,
        Earth = 4,
        AudioAbnormity = Earth,    // 音声異常(ゾーン監視のDetailで地絡と同じビット)
        OpenShort = 3,
        OpenEarth = 5,
        ShortEarth = 6,
        All = 7
    }

    /// <summary>
    /// df0035_ZonePattern reports t0035_ZonePattern as its FrameId by casting to ushort; this keeps
    /// the number unchanged because the enum is ushort-backed. Hex digits in either case give the
    /// same value.
    /// </summary>
    public enum VxdTag : ushort
    {
        // MainSystem.vxs
        t0004_SystemPreset = 0x0004,
        t0005_Failure = 0x0005,
        t0009_VX3000Unit = 0x0009,
        t0035_ZonePattern = 0x35,
        t0036_VX = 0x36,
        t0038_ControlOutputPattern = 0x38,
        t0039_VX = 0x39,
        t0045_EmergencySequence = 0x45,
        t0046_Phase = 0x46,
        t0047_EmergencyBroadcastPattern = 0x47,
        t0048_Phase = 0x48,
        t0049_SoundOutput = 0x49,
        t004A_ZonePattern = 0x4A,
        t004B_Zone = 0x4B,
        t004D_FailurePattern = 0x4d,
        t004F_SystemFailure = 0x4f,
        t0050_VXUnitFailure = 0x50,
        t0051_RMUnitFailure = 0x51,
        t0052_AmpFailure = 0x52,
        t0053_ZoneFailure = 0x53,
        t0054_ExtFauilure = 0x54,
        t006C_ExtFauilure2 = 0x6c,
        t006D_ExtFauilure3 = 0x6d,
        t006E_ExtFauilure4 = 0x6e,
        t0074_ControlInputFailure = 0x74,
        t0075_FailureMailNotice = 0x75,
        t0084_IsolateFailure = 0x84,
        t0086_VX3000CT = 0x86,
        t0087_Volume = 0x87,
        t0088_Key = 0x88,
        t0089_VX3000PM = 0x89,
        t008A_AudioInputForPM = 0x8A,
        t008B_AnalogInput = 0x8B,
        t008C_ControlInput = 0x8C,
        t008D_ControlOutput = 0x8D,
        t0097_NetworkArea = 0x97,

        // Initialize用
        Unknown = 0xFFFF
    }

    public enum VxpTag : ushort
    {
        t0001_SystemPreset = 0x0001,
        t0002_System = 0x0002,
        t0004_RelatedSystem = 0x0004,
        t0006_RelatedSystem = 0x0006,
        t0008_RelatedSystem = 0x0008,

        // Initialize用
        Unknown = 0xFFFF
    }

    public enum VxtTag : ushort
    {
        t0001_Vx3000SystemConfig = 0x0001,
        t0002_DayProgramList = 0x0002,
        t0003_DayProgramContent = 0x0003,
        t0004_WeekProgramList = 0x0004,
        t0005_HolidayProgramList = 0x0005,

        // Initialize用
        Unknown = 0XFFFF
    }

    /// <summary>
    /// Values start at 1, so a zero-initialized field holds no named member.
    /// </summary>
    public enum MailSendKind : byte
    {
        Personal = 1,
        MailingList = 2
    }

    public enum VXModel : byte
    {
        VX3004F,
        VX3008F,
        VX3016F
    }
}
