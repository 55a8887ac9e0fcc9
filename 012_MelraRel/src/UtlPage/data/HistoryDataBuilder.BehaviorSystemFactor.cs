/*
 * Turns the numeric fields of a behavior-system history record into display text, and checks
 * whether those fields form an acceptable combination. Factor.getKind maps a raw factor value to
 * Factor.eKind. Contents1.getKind then reads the raw contents value in the context of that factor.
 * Each build method maps the resulting kind to a resource key through a private ResString table
 * and passes that key to HistoryDataBuilder.getString. Both tables are filled once in static
 * constructors and are only read afterwards. check decides, case by case per factor, whether the
 * content kind, the raw contents values and the detail kind are acceptable, mostly by splitting
 * packed 16-bit values into bytes and comparing them with limits from DataConst and AppConst.
 */
using DataClass;
using Log;
using System;
using System.Collections.Generic;

namespace MelraRel.UtlPage.data
{
    /// <summary>履歴/ログ画面データ作成</summary>
    public partial class HistoryDataBuilder
    {
        /// <summary>動作系</summary>
        public static partial class BehaviorSystem
        {
            /// <summary>因子</summary>
            public static class Factor
            {
                /// <summary>種類</summary>
                public enum eKind
                {
                    /// <summary>パターン情報(基本パターン起動による放送開始)(BasePatternInformation)</summary>
                    BasePatternBoot = 0,
                    /// <summary>パターン情報(業務用放送パターン)(BusinessBroadcasting pattern information)</summary>
                    BuisinessBroadcastingPattern = 1,
                    /// <summary>Voxスタート/ストップ(SpeachStart/Stop)</summary>
                    Vox = 2,
                    /// <summary>緊急放送(Emergency)</summary>
                    EmergencyBroadcasting = 3,
                    /// <summary>緊急放送シーケンサ(EmergencyBroadcastingSeq)</summary>
                    EmergencyBroadcastingSeq = 4,
                    /// <summary>パターン情報(緊急放送パターン)(EmergencyBroadcastingPattern)</summary>
                    EmergencyBroadcastingPattern = 5,
                    /// <summary>Ext緊急放送シーケンサ(ExtEmergencybroadcastingSeq)</summary>
                    ExtEmergencyBroadcastingSeq = 6,
                    /// <summary>パターン情報(Ext緊急放送パターン)(ExtemergencybroadcastingPattern)</summary>
                    ExtEmergencyBroadcastingPattern = 7,
                    /// <summary>一斉選択(Allselect)</summary>
                    PreliminarySelection = 10,
                    /// <summary>RM放送動作(Rmbroadcastingmoutopihou)</summary>
                    RmBroadcasting = 12,
                    /// <summary>ゾーン音量調整(パルス)(ZoneVolumeAdjust,pulse)</summary>
                    ZoneVolumeAdj_Pulse = 13,
                    /// <summary>ゾーン音量調整(レベル)(ZoneVolumeAdjust,level)</summary>
                    ZoneVolumeAdj_Level = 14,
                    /// <summary>音声入力コントロール(AnyInputcontrol)</summary>
                    AnyCin = 15,
                    /// <summary>音声出力コントロール(AnyOutputcontrol)</summary>
                    AnyCout = 16,
                    /// <summary>入力音量調整(パルス)(InputVolumeAdjust,pulse)</summary>
                    InputVolumeAdj_Pulse = 17,
                    /// <summary>入力音量調整(レベル)(InputVolumeAdjust,level)</summary>
                    InputVolumeAdj_Level = 18,
                    /// <summary>緊急警報信号(EmergencyWarningsignal)</summary>
                    EmergencyWarningSignal = 19,
                    /// <summary>緊急Evサイレンス(EmergencyEvsilence)</summary>
                    EmergencyEvSilence = 20,
                    /// <summary>緊急確認応答(EmergencyAcknowledgement)</summary>
                    EmergencyAcknowledge = 21,
                    /// <summary>緊急マニュアル制御(EmergencyManualcontrol)</summary>
                    EmergencyManualCntrol = 22,
                    /// <summary>アンプ電源操作(Amppowersupply)</summary>
                    AmpPowerSupply = 23,
                    /// <summary>Ct起動(Ctactivation)</summary>
                    CtActivation = 24,
                    /// <summary>障害(Failure)</summary>
                    Fail = 80,
                    /// <summary>メンテナンス(Maintenance)</summary>
                    Mentenance = 81,
                    /// <summary>NTP時刻補正(NTPtimecollection)</summary>
                    NtpTimeCorrect = 82,
                    /// <summary>システム(System)</summary>
                    System = 99,
                    /// <summary>バージョン情報(Versioninformation)</summary>
                    VersionInfo = 100,
                    /// <summary>その他</summary>
                    None = -1,
                }

                /// <summary>リソース文字列対応表</summary>
                private static Dictionary<eKind, string> ResString;

                /// <summary>
                /// static constructor
                /// </summary>
                static Factor() {
                    // ResString is private and is filled only here, with 27 entries: one for every
                    // Factor.eKind member except None. Dictionary.Add throws on a repeated key, so
                    // adding a second entry for the same kind makes the static constructor fail
                    // and the whole class unusable. A new enum member that gets no entry here
                    // makes build throw when it looks that kind up.
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.BasePatternBoot,        "UiLog_Factor_BasePattern");
                    ResString.Add(eKind.BuisinessBroadcastingPattern, "UiLog_Factor_BusinessBroadcast_Pattern");
                    ResString.Add(eKind.Vox,                    "UiLog_Factor_Vox");
                    ResString.Add(eKind.EmergencyBroadcasting,  "UiLog_Factor_Emergency");
                    ResString.Add(eKind.EmergencyBroadcastingSeq,"UiLog_Factor_EmergencySeq");
                    ResString.Add(eKind.EmergencyBroadcastingPattern, "UiLog_Factor_Emergency_Pattern");
                    ResString.Add(eKind.ExtEmergencyBroadcastingSeq, "UiLog_Factor_ExtEmergencySeq");
                    ResString.Add(eKind.ExtEmergencyBroadcastingPattern, "UiLog_Factor_ExtEmergency_Pattern");
                    ResString.Add(eKind.PreliminarySelection,   "UiLog_Factor_PreliminarySelection");
                    ResString.Add(eKind.RmBroadcasting,         "UiLog_Factor_RmBroadcasting");
                    ResString.Add(eKind.ZoneVolumeAdj_Pulse,    "UiLog_Factor_System_ZoneVolumeAdj_Pulse");
                    ResString.Add(eKind.ZoneVolumeAdj_Level,    "UiLog_Factor_System_ZoneVolumeAdj_Level");
                    ResString.Add(eKind.AnyCin,                 "UiLog_Factor_System_AnyCin");
                    ResString.Add(eKind.AnyCout,                "UiLog_Factor_System_AnyCout");
                    ResString.Add(eKind.InputVolumeAdj_Pulse,   "UiLog_Factor_System_InputVolumeAdj_Pulse");
                    ResString.Add(eKind.InputVolumeAdj_Level,   "UiLog_Factor_System_InputVolumeAdj_Level");
                    ResString.Add(eKind.EmergencyWarningSignal, "UiLog_Factor_EmgWarningSignal");
                    ResString.Add(eKind.EmergencyEvSilence,     "UiLog_Factor_EmgEvSilence");
                    ResString.Add(eKind.EmergencyAcknowledge,   "UiLog_Factor_EmgAcknowledge");
                    ResString.Add(eKind.EmergencyManualCntrol,  "UiLog_Factor_EmgManualControl");
                    ResString.Add(eKind.AmpPowerSupply,         "UiLog_Factor_AmpPowerSupply");
                    ResString.Add(eKind.CtActivation,           "UiLog_Factor_CtActivation");
                    ResString.Add(eKind.Fail,                   "UiLog_Factor_Fail");
                    ResString.Add(eKind.Mentenance,             "UiLog_Factor_Mentenance");
                    ResString.Add(eKind.NtpTimeCorrect,         "UiLog_Factor_NtpTimeCorrect");
                    ResString.Add(eKind.System,                 "UiLog_Factor_System");
                    // Each key string is passed verbatim to getString, so spellings such as
                    // VersionInfomation and Mentenance are exactly what is looked up.
                    ResString.Add(eKind.VersionInfo,            "UiLog_Factor_VersionInfomation");
                }

                /// <summary>
                /// 種類取得
                /// </summary>
                /// <param name="value">因子値</param>
                /// <returns>因子種類</returns>
                public static eKind getKind(int value)
                {
                    // None is the default, so any value that matches no declared member gives
                    // None. For example, 11 and 25 fall into gaps in the numbering and return
                    // None, while 12 returns RmBroadcasting.
                    eKind ret = eKind.None;

                    // A linear scan over the declared values is used instead of a plain cast, so
                    // an undeclared integer never becomes an out-of-range enum value that would
                    // later miss the ResString lookup in build. Declared values are distinct, so
                    // at most one can match. An input of -1 matches None itself and gives the same
                    // result as an unknown value.
                    foreach (eKind k in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)k)
                        {
                            ret = k;
                            break;
                        }
                    }

                    return ret;
                }

                /// <summary>
                /// 作成
                /// </summary>
                /// <param name="kind">因子種類</param>
                /// <returns>出力文字列</returns>
                public static String build(eKind kind)
                {
                    // The empty string is what a caller gets for None, instead of an exception.
                    String ret = "";

                    // None is skipped before the lookup because ResString has no entry for it. Any
                    // other kind without an entry makes the Dictionary indexer throw
                    // KeyNotFoundException, and the catch below logs and rethrows it.
                    try
                    {
                        // リソース文字列テーブルより取得
                        if (kind != eKind.None) ret = HistoryDataBuilder.getString(ResString[kind]);
                    }
                    catch (Exception ex)
                    {
                        // The message names this method, so a lookup failure can be found in the
                        // detail log. The exception is then rethrown, so the caller still sees the
                        // failure.
                        Log.DetailLog.Write("HistoryDataBuilder.BehaviorSystem.Factor.build() e=" + ex);
                        throw ex;
                    }

                    return ret;
                }

            }

            /// <summary>内容１</summary>
            public static partial class Contents1
            {
                /// <summary>リソース文字列対応表</summary>
                private static Dictionary<eKind, string> ResString;

                /// <summary>
                /// static constructor
                /// </summary>
                static Contents1()
                {
                    // Several kinds share one resource key and therefore show the same text:
                    // AUXInput and AUXInput2, ANCMeasure_old and ANCMeasure, ANCLevelApply_old and
                    // ANCLevelApply, and TimeAdjust and NtpTimeAdjust. check still treats the
                    // members of each pair separately. As with Factor, each kind may be added only
                    // once, or the static constructor throws.
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.Boot,               "UiLog_Contents1_Boot");
                    ResString.Add(eKind.Stop,               "UiLog_Contents1_Stop");
                    ResString.Add(eKind.PhaseTransition,    "UiLog_Contents1_PhaseTransition");
                    ResString.Add(eKind.SelectOne,          "UiLog_Contents1_SelectOne");
                    ResString.Add(eKind.ZonePattern,        "UiLog_Contents1_ZonePattern");
                    ResString.Add(eKind.BulkClear,          "UiLog_Contents1_BulkClear");
                    ResString.Add(eKind.MIC,                "UiLog_Contents1_MIC");
                    ResString.Add(eKind.AUXInput,           "UiLog_Contents1_AUXInput");
                    ResString.Add(eKind.BuisinessEv,        "UiLog_Contents1_BuisinessEv");
                    ResString.Add(eKind.GeneralBroadcast,   "UiLog_Contents1_GeneralBroadcast");
                    // AUXInput2 has its own kind, for decoding and checking, but reuses the
                    // AUXInput key.
                    ResString.Add(eKind.AUXInput2,          "UiLog_Contents1_AUXInput");
                    ResString.Add(eKind.EmgEvBroadcast,     "UiLog_Contents1_EmgEvBroadcast");
                    ResString.Add(eKind.FaultDetect,        "UiLog_Contents1_FaultDetect");
                    ResString.Add(eKind.FaultReset,         "UiLog_Contents1_FaultReset");
                    ResString.Add(eKind.ExtFaultInput,      "UiLog_Contents1_ExtFaultInput");
                    ResString.Add(eKind.LampTest,           "UiLog_Contents1_LampTest");
                    ResString.Add(eKind.TimeAdjust,         "UiLog_Contents1_TimeAdjust");
                    ResString.Add(eKind.GetImpInitValue,    "UiLog_Contents1_GetImpInitValue");
                    ResString.Add(eKind.EditImpInitValue,   "UiLog_Contents1_EditImpInitValue");
                    ResString.Add(eKind.SaveDspSetting,     "UiLog_Contents1_SaveDspSetting");
                    ResString.Add(eKind.UpdateSystemSetting,"UiLog_Contents1_UpdateSystemSetting");
                    // Both _old kinds reuse the keys that ANCMeasure and ANCLevelApply use below.
                    ResString.Add(eKind.ANCMeasure_old,     "UiLog_Contents1_ANC_Measure");
                    ResString.Add(eKind.ANCLevelApply_old,  "UiLog_Contents1_ANC_LevelApply");
                    ResString.Add(eKind.ANCMeasure,         "UiLog_Contents1_ANC_Measure");
                    ResString.Add(eKind.ANCLevelApply,      "UiLog_Contents1_ANC_LevelApply");
                    // NtpTimeAdjust reuses the TimeAdjust key.
                    ResString.Add(eKind.NtpTimeAdjust,      "UiLog_Contents1_TimeAdjust");
                    ResString.Add(eKind.FW_Sofeware,        "UiLog_Contents1_FW_Software");
                }

                /// <summary>
                /// 種類取得
                /// </summary>
                /// <param name="factorKind">因子種類</param>
                /// <param name="value">内容</param>
                /// <returns>内容種類</returns>
                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    // A raw value has meaning only together with its factor. For example, 0 gives
                    // Boot for the sequencer and System factors, SelectOne for
                    // PreliminarySelection, MIC for RmBroadcasting and LampTest for Mentenance.
                    // Factors that have no case below, such as Vox or AnyCin, and values outside
                    // each case's range leave None.
                    eKind ret = eKind.None;

                    try
                    {
                        switch (factorKind)
                        {
                            // Both sequencer factors decode the same way: 0 is Boot, 1 is Stop, 2
                            // is PhaseTransition.
                            case Factor.eKind.EmergencyBroadcastingSeq:
                            case Factor.eKind.ExtEmergencyBroadcastingSeq:
                                if (value == 0) ret = eKind.Boot;
                                else if (value == 1) ret = eKind.Stop;
                                else if (value == 2) ret = eKind.PhaseTransition;
                                break;

                            case Factor.eKind.PreliminarySelection:
                                if (value == 0) ret = eKind.SelectOne;
                                else if (value == 1) ret = eKind.ZonePattern;
                                else if (value == 2) ret = eKind.BulkClear;
                                break;

                            // RM values 0 to 5 each map to their own kind. Value 4 gives
                            // AUXInput2, which is a different kind from AUXInput at value 1 but
                            // shows the same text.
                            case Factor.eKind.RmBroadcasting:
                                if (value == 0) ret = eKind.MIC;
                                else if (value == 1) ret = eKind.AUXInput;
                                else if (value == 2) ret = eKind.BuisinessEv;
                                else if (value == 3) ret = eKind.GeneralBroadcast;
                                else if (value == 4) ret = eKind.AUXInput2;
                                else if (value == 5) ret = eKind.EmgEvBroadcast;
                                break;

                            // CtActivation reuses the RM kinds only for values 2 to 4. Values 0
                            // and 1 give None here, so CtActivation with value 0 is not MIC.
                            case Factor.eKind.CtActivation:
                                if (value == 2) ret = eKind.BuisinessEv;
                                else if (value == 3) ret = eKind.GeneralBroadcast;
                                else if (value == 4) ret = eKind.AUXInput2;
                                break;

                            case Factor.eKind.Fail:
                                if (value == 0) ret = eKind.FaultDetect;
                                else if (value == 1) ret = eKind.FaultReset;
                                else if (value == 2) ret = eKind.ExtFaultInput;
                                break;

                            // Values 6 and 7 give the _old ANC kinds and values 8 and 9 give the
                            // other two. check treats them differently: the _old kinds need only a
                            // detail, while the others also need contents2 between 0 and 3.
                            case Factor.eKind.Mentenance:
                                if (value == 0) ret = eKind.LampTest;
                                else if (value == 1) ret = eKind.TimeAdjust;
                                else if (value == 2) ret = eKind.GetImpInitValue;
                                else if (value == 3) ret = eKind.EditImpInitValue;
                                else if (value == 4) ret = eKind.SaveDspSetting;
                                else if (value == 5) ret = eKind.UpdateSystemSetting;
                                else if (value == 6) ret = eKind.ANCMeasure_old;
                                else if (value == 7) ret = eKind.ANCLevelApply_old;
                                else if (value == 8) ret = eKind.ANCMeasure;
                                else if (value == 9) ret = eKind.ANCLevelApply;
                                break;

                            // NtpTimeCorrect, System and VersionInfo each accept only the value 0.
                            // Any other value gives None.
                            case Factor.eKind.NtpTimeCorrect:
                                if (value == 0) ret = eKind.NtpTimeAdjust;
                                break;

                            case Factor.eKind.System:
                                // System value 0 reuses Boot, the same kind the sequencers use.
                                if (value == 0) ret = eKind.Boot;
                                break;

                            case Factor.eKind.VersionInfo:
                                if (value == 0) ret = eKind.FW_Sofeware;
                                break;

                        }
                    }
                    catch(Exception ex)
                    {
                        // Logs with the method name and rethrows, the same way build does.
                        Log.DetailLog.Write("HistoryDataBuilder.BehaviorSystem.Contents1.getKind() e=" + ex);
                        throw ex;
                    }

                    return ret;
                }

                /// <summary>
                /// 作成
                /// </summary>
                /// <param name="kind">内容種類</param>
                /// <returns>出力文字列</returns>
                public static String build(eKind kind)
                {
                    // Same flow as Factor.build. None gives the empty string. Any other kind is
                    // looked up in ResString, and a kind missing from the table throws
                    // KeyNotFoundException, which is logged and rethrown.
                    String ret = "";

                    try
                    {
                        // リソース文字列テーブルより取得
                        if (kind != eKind.None) ret = HistoryDataBuilder.getString(ResString[kind]);
                    }
                    catch (Exception ex)
                    {
                        Log.DetailLog.Write("HistoryDataBuilder.BehaviorSystem.Contents1.build() e=" + ex);
                        throw ex;
                    }

                    return ret;
                }

            }

            /// <summary>
            /// 条件をチェック
            /// </summary>
            /// <param name="factor">因子</param>
            /// <param name="content1">内容１</param>
            /// <param name="contents1Value">内容１値</param>
            /// <param name="contents2">内容２値</param>
            /// <param name="detail">詳細種類</param>
            /// <returns>チェック結果</returns>
            private static Boolean check(Factor.eKind factor, Contents1.eKind content1,
                int contents1Value, int contents2, Detail.eKind detail)
            {
                // Each case returns true only when its own conditions hold. Leaving the switch
                // through break reaches the final return false, so any combination not explicitly
                // accepted is rejected. Every Factor.eKind member except None has a case here, so
                // a factor of None is always rejected. Many cases require detail to be other than
                // Detail.eKind.None.
                switch (factor)
                {
                    //-----
                    // 詳細指定
                    //-----
                    case Factor.eKind.BasePatternBoot:
                    // For these pattern, emergency and power factors, content1, contents1Value and
                    // contents2 are ignored. The record is accepted whenever a detail kind is
                    // present.
                    case Factor.eKind.BuisinessBroadcastingPattern:
                    case Factor.eKind.EmergencyBroadcasting:
                    case Factor.eKind.EmergencyBroadcastingPattern:
                    case Factor.eKind.ExtEmergencyBroadcastingPattern:
                    case Factor.eKind.EmergencyEvSilence:
                    case Factor.eKind.EmergencyManualCntrol:
                    case Factor.eKind.AmpPowerSupply:
                        if (detail != Detail.eKind.None) return true;
                        break;

                    // vox
                    case Factor.eKind.Vox:
                        // content1 is not consulted here. Instead, contents1Value holds a packed
                        // 16-bit source and contents2 holds a packed zone, and both must pass.
                        if (detail != Detail.eKind.None)
                        {
                            Boolean chk1 = false;
                            // Bit 0x8000 selects which pair of limits applies, and the low 15 bits
                            // carry a high byte and a low byte that are compared separately.
                            // Example: 0x8203 has the flag set and io is 0x0203, so 2 is compared
                            // with DataConst.MaxAllPm and 3 with DataConst.MaxPmAin. 0x0203
                            // instead compares 2 with AppConst.VXUnitMax and 3 with
                            // DataConst.MaxAIn. All these limits are exclusive.
                            int io = contents1Value & 0x7fff;
                            if ((contents1Value & 0x8000) != 0)
                            {
                                chk1 = ((byte)(io >> 8) < DataConst.MaxAllPm) && (((byte)(io & 0xff)) < DataConst.MaxPmAin);
                            }
                            else
                            {
                                chk1 = ((byte)(io >> 8) < AppConst.VXUnitMax) && (((byte)(io & 0xff)) < DataConst.MaxAIn);
                            }
                            if (chk1)
                            {
                                // The ushort cast keeps the low 16 bits. With 0x8000 set, the
                                // other 15 bits must be at most 0x3ff: 0x83ff passes and 0x8400
                                // (1024) fails. Otherwise bits 8 to 14 must be below VXUnitMax and
                                // the low 7 bits must be at most ZoneMax. Bit 7 is ignored. For
                                // example, 0x0105 gives 1 and 5.
                                ushort zone = (ushort)contents2;
                                Boolean chk2 = ((zone & 0x8000) != 0) ? ((zone & 0x7fff) <= 0x3ff) :
                                    ((((zone & 0x7f00) >> 8) < AppConst.VXUnitMax) && ((zone & 0x7f) <= AppConst.ZoneMax));
                                if (chk2) return true;
                            }
                        }
                        break;

                    // 緊急放送シーケンサ
                    case Factor.eKind.EmergencyBroadcastingSeq:
                    case Factor.eKind.ExtEmergencyBroadcastingSeq:
                        // Boot and Stop are accepted without a detail, while PhaseTransition needs
                        // one. Any other content kind, including None, is rejected.
                        if (content1 == Contents1.eKind.Boot
                            || content1 == Contents1.eKind.Stop)
                        {
                            return true;
                        }
                        else if (content1 == Contents1.eKind.PhaseTransition)
                        {
                            if (detail != Detail.eKind.None) return true;
                        }
                        break;

                    // 先着選択
                    case Factor.eKind.PreliminarySelection:
                        // SelectOne and ZonePattern need a detail. BulkClear is accepted outright.
                        if (content1 == Contents1.eKind.SelectOne || content1 == Contents1.eKind.ZonePattern)
                        {
                            if (detail != Detail.eKind.None) return true;
                        }
                        else if (content1 == Contents1.eKind.BulkClear)
                        {
                            return true;
                        }
                        break;

                    // RM放送動作
                    case Factor.eKind.RmBroadcasting:
                        // A break inside this inner switch only leaves the inner switch. The outer
                        // break after it then leads to return false, so content kinds not listed
                        // here, such as None, are rejected.
                        switch (content1)
                        {
                            case Contents1.eKind.MIC:
                            case Contents1.eKind.AUXInput:
                            case Contents1.eKind.BuisinessEv:
                            case Contents1.eKind.EmgEvBroadcast:
                                if (detail != Detail.eKind.None) return true;
                                break;
                            case Contents1.eKind.AUXInput2:
                                // The (byte) cast keeps only bits 8 to 15 of contents2, and that
                                // value must be below VXUnitMax. The low byte must be 0 to 7
                                // inclusive. For example, 0x0203 gives 2 and 3, while 0x0208 fails
                                // on the 8. A detail is also required.
                                if (((byte)(contents2 >> 8) < AppConst.VXUnitMax) && ((byte)(contents2 & 0xff) <= 7)
                                    && (detail != Detail.eKind.None)) return true;
                                break;
                            case Contents1.eKind.GeneralBroadcast:
                                if (detail != Detail.eKind.None)
                                {
                                    // contents2 uses the same flagged two-byte layout as the Vox
                                    // source, and the same limits. No zone is checked in this
                                    // case.
                                    int io = contents2 & 0x7fff;
                                    if ((contents2 & 0x8000) != 0)
                                    {
                                        if (((byte)(io >> 8) < DataConst.MaxAllPm) && (((byte)(io & 0xff)) < DataConst.MaxPmAin)) return true;
                                    }
                                    else
                                    {
                                        if (((byte)(io >> 8) < AppConst.VXUnitMax) && (((byte)(io & 0xff)) < DataConst.MaxAIn)) return true;
                                    }
                                }
                                break;
                        }
                        break;
                    
                    // ゾーン音量調整(パルス)
                    case Factor.eKind.ZoneVolumeAdj_Pulse:
                        {
                            // The zone is taken from contents1Value with the same decoding as the
                            // Vox zone. contents2 is a signed level. No detail is required.
                            ushort zone = (ushort)contents1Value;
                            Boolean chk1 = ((zone & 0x8000) != 0) ? ((zone & 0x7fff) <= 0x3ff) : 
                                ((((zone & 0x7f00) >> 8) < AppConst.VXUnitMax) && ((zone & 0x7f) <= AppConst.ZoneMax));
                            if (chk1)
                            {
                                // The short cast reads the low 16 bits of contents2 as a signed
                                // value. 0xFFBA gives -70 and passes, while 0xFFB9 (-71) and
                                // 0x000B (11) fail. The accepted range is -70 to 10 inclusive.
                                short db = (short)contents2;
                                if (db <= 10 && db >= -70)  // 0.5ｄBステップ
                                {
                                    return true;
                                }
                            }
                        }
                        break;

                    // ゾーン音量調整(レベル)
                    case Factor.eKind.ZoneVolumeAdj_Level:
                        {
                            ushort zone = (ushort)contents1Value;
                            Boolean chk1 = ((zone & 0x8000) != 0) ? ((zone & 0x7fff) <= 0x3ff) :
                                ((((zone & 0x7f00) >> 8) < AppConst.VXUnitMax) && ((zone & 0x7f) <= AppConst.ZoneMax));
                            if (chk1)
                            {
                                // The zone check is the same as for pulse adjustment, but the
                                // range is wider: -70 to 70 inclusive. For example, 0x0046 (70)
                                // passes and 0x0047 (71) fails.
                                short db = (short)contents2;
                                if (db <= 70 && db >= -70) // 1ｄBステップ
                                {
                                    return true;
                                }
                            }
                        }
                        break;

                    // 音声入力コントロール
                    case Factor.eKind.AnyCin:
                        {
                            // The low 14 bits are the index, so kind is never negative. The top
                            // two bits choose the exclusive upper limit: only 0x8000 uses
                            // MaxAllPm, and 0x0000, 0x4000 and 0xC000 all use VXUnitMax. For
                            // example, 0x8005 compares 5 with MaxAllPm and 0xC005 compares 5 with
                            // VXUnitMax. A detail is also required.
                            int kind = contents1Value & 0x3fff;
                            int maxVal;
                            switch (contents1Value & 0xc000)
                            {
                                case 0x8000: maxVal = DataConst.MaxAllPm; break;
                                case 0xC000: maxVal = AppConst.VXUnitMax; break;
                                default: maxVal = AppConst.VXUnitMax; break;
                            }

                            if (kind >= 0 && kind < maxVal && detail != Detail.eKind.None)
                            {
                                return true;
                            }
                        }
                        break;

                    // 音声出力コントロール
                    case Factor.eKind.AnyCout:
                        // contents1Value is used undecoded and must be 0 to 1023 inclusive. A
                        // detail is also required.
                        if (contents1Value >= 0 && contents1Value <= 1023 && detail != Detail.eKind.None)
                        {
                            return true;
                        }
                        break;

                    // 入力音量調整(パルス)
                    case Factor.eKind.InputVolumeAdj_Pulse:
                        {
                            // The source is decoded from contents1Value exactly as the Vox source
                            // is. Then contents2 must be a signed level from -70 to 10, as for
                            // pulse zone adjustment. No detail is required.
                            Boolean chk1 = false;
                            int kind = contents1Value & 0x7fff;
                            if ((contents1Value & 0x8000) != 0)
                            {
                                chk1 = ((byte)(kind >> 8) < DataConst.MaxAllPm) && ((byte)(kind & 0xff) < DataConst.MaxPmAin);
                            }
                            else
                            {
                                chk1 = ((byte)(kind >> 8) < AppConst.VXUnitMax) && ((byte)(kind & 0xff) < DataConst.MaxAIn);
                            }
                            if (chk1)
                            {
                                short db = (short)contents2;
                                if (db <= 10 && db >= -70) // 0.5ｄBステップ
                                {
                                    return true;
                                }
                            }
                        }
                        break;

                    // 入力音量調整(レベル)
                    case Factor.eKind.InputVolumeAdj_Level:
                        {
                            // Same source check as pulse input adjustment, but the level range is
                            // -70 to 70 inclusive.
                            Boolean chk1 = false;
                            int kind = contents1Value & 0x7fff;
                            if ((contents1Value & 0x8000) != 0)
                            {
                                chk1 = ((byte)(kind >> 8) < DataConst.MaxAllPm) && ((byte)(kind & 0xff) < DataConst.MaxPmAin);
                            }
                            else
                            {
                                chk1 = ((byte)(kind >> 8) < AppConst.VXUnitMax) && ((byte)(kind & 0xff) < DataConst.MaxAIn);
                            }
                            if (chk1)
                            {
                                short db = (short)contents2;
                                if (db <= 70 && db >= -70) // 1ｄBステップ
                                {
                                    return true;
                                }
                            }
                        }
                        break;

                    // 緊急警報信号
                    case Factor.eKind.EmergencyWarningSignal:
                        // Uses the same two checks as Vox: the source in contents1Value and the
                        // zone in contents2, and a detail is required.
                        if (detail != Detail.eKind.None)
                        {
                            Boolean chk1 = false;
                            int kind = contents1Value & 0x7fff;
                            if ((contents1Value & 0x8000) != 0)
                            {
                                chk1 = ((byte)(kind >> 8) < DataConst.MaxAllPm) && ((byte)(kind & 0xff) < DataConst.MaxPmAin);
                            }
                            else
                            {
                                chk1 = ((byte)(kind >> 8) < AppConst.VXUnitMax) && ((byte)(kind & 0xff) < DataConst.MaxAIn);
                            }
                            if (chk1)
                            {
                                ushort zone = (ushort)contents2;
                                Boolean chk2 = ((zone & 0x8000) != 0) ? ((zone & 0x7fff) <= 0x3ff) :
                                    ((((zone & 0x7f00) >> 8) < AppConst.VXUnitMax) && ((zone & 0x7f) <= AppConst.ZoneMax));
                                if (chk2) return true;
                            }
                        }
                        break;

                    // 緊急確認応答
                    case Factor.eKind.EmergencyAcknowledge:
                        {
                            // Returns directly, so neither detail nor content1 affects the result.
                            // Because && binds tighter than ||, 0xffff passes on its own.
                            // Otherwise the high byte must be below VXUnitMax and the low byte
                            // below RmMax. This limit is exclusive, unlike ZoneMax. For example,
                            // 0x0102 gives 1 and 2.
                            ushort zone = (ushort)contents1Value;
                            Boolean chk1 = ((zone & 0xffff) == 0xffff) || (((zone & 0xff00) >> 8) < AppConst.VXUnitMax) && ((zone & 0xff) < AppConst.RmMax);
                            return chk1;
                        }

                    // Ct起動
                    case Factor.eKind.CtActivation:
                        // Only the three content kinds that Contents1.getKind can give for
                        // CtActivation are handled here, using the same rules as their RM
                        // counterparts. Any other kind, including None, is rejected.
                        switch (content1)
                        {
                            case Contents1.eKind.BuisinessEv:
                                if (detail != Detail.eKind.None) return true;
                                break;
                            case Contents1.eKind.AUXInput2:
                                if (((byte)(contents2 >> 8) < AppConst.VXUnitMax) && ((byte)(contents2 & 0xff) <= 7)
                                    && (detail != Detail.eKind.None)) return true;
                                break;
                            case Contents1.eKind.GeneralBroadcast:
                                if (detail != Detail.eKind.None)
                                {
                                    int io = contents2 & 0x7fff;
                                    if ((contents2 & 0x8000) != 0)
                                    {
                                        if (((byte)(io >> 8) < DataConst.MaxAllPm) && (((byte)(io & 0xff)) < DataConst.MaxPmAin)) return true;
                                    }
                                    else
                                    {
                                        if (((byte)(io >> 8) < AppConst.VXUnitMax) && (((byte)(io & 0xff)) < DataConst.MaxAIn)) return true;
                                    }
                                }
                                break;
                        }
                        break;

                    // 故障
                    case Factor.eKind.Fail:
                        // FaultDetect and FaultReset are accepted outright. ExtFaultInput needs a
                        // detail, and other kinds are rejected.
                        if (content1 == Contents1.eKind.FaultDetect || content1 == Contents1.eKind.FaultReset)
                        {
                            return true;
                        }
                        else if (content1 == Contents1.eKind.ExtFaultInput)
                        {
                            if (detail != Detail.eKind.None) return true;
                        }
                        break;

                    // メンテナンス
                    case Factor.eKind.Mentenance:
                        // There are three groups here: kinds that need only a detail, the current
                        // ANC kinds that also limit contents2, and kinds accepted with no further
                        // check. A content kind of None matches no case and is rejected.
                        switch(content1)
                        {
                            case Contents1.eKind.LampTest:
                            case Contents1.eKind.SaveDspSetting:
                            case Contents1.eKind.ANCMeasure_old:
                            case Contents1.eKind.ANCLevelApply_old:
                                if (detail != Detail.eKind.None) return true;
                                break;
                            case Contents1.eKind.ANCMeasure:
                            case Contents1.eKind.ANCLevelApply:
                                // contents2 must be 0 to 3 inclusive. For example, 4 or -1 is
                                // rejected even when a detail is present.
                                if (detail != Detail.eKind.None && contents2 >= 0 && contents2 <= 3)
                                    return true;
                                break;
                            // These four return true whatever detail and the raw values are.
                            case Contents1.eKind.TimeAdjust:
                            case Contents1.eKind.GetImpInitValue:
                            case Contents1.eKind.EditImpInitValue:
                            case Contents1.eKind.UpdateSystemSetting:
                                return true;
                        }
                        break;

                    // NTP時刻補正
                    case Factor.eKind.NtpTimeCorrect:
                        // Both a content kind and a detail are needed. Since getKind gives only
                        // NtpTimeAdjust or None for this factor, this in effect requires value 0.
                        if (content1 != Contents1.eKind.None && detail != Detail.eKind.None)
                            return true;
                        break;

                    // システム
                    case Factor.eKind.System:
                        // Any content kind other than None is accepted. The detail is ignored.
                        if (content1 != Contents1.eKind.None)
                            return true;
                        break;

                    // バージョン情報
                    case Factor.eKind.VersionInfo:
                        // Only FW_Sofeware is accepted, which getKind gives for VersionInfo value
                        // 0.
                        if (content1 == Contents1.eKind.FW_Sofeware)
                            return true;
                        break;
                }

                // Reached by every case that breaks without returning true, and by any factor that
                // has no case.
                return false;
            }
        }
    }
}
