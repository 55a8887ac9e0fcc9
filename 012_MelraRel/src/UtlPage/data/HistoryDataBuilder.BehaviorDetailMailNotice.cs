/*
 * Converts the raw integer fields of history log records into display text for two record
 * families: behavior history and failure-notification mail history. For behavior records,
 * Contents2.build decodes packed bit fields of the second content value according to the factor
 * and first-content kinds. Detail first classifies a raw detail code into its eKind through
 * getKind, then build turns that kind into localized text through a resource-key table filled by
 * its static constructor. For mail records, FailureMailNotice.build classifies the raw values,
 * returns null for records that fail check, and otherwise builds the four strings of a Contents
 * object.
 */
#region Namespace

using System;
using System.Collections.Generic;
using ResSR = ResourceServiceLib.Properties.Resources;
#endregion


namespace MelraRel.UtlPage.data
{
    /// <summary>
    /// @file HistoryDataBuilder.cs
    /// @brief 操作履歴(ログ)データビルダークラス	
    /// @date 2020.01.27	
    /// </summary>
    public partial class HistoryDataBuilder
    {
        public static partial class BehaviorSystem
        {
            /// <summary>行動履歴 要素1のビルダ</summary>
            public static partial class Contents1
            {
                /// <summary>行動履歴 要素1の種別</summary>
                public enum eKind
                {
                    /// <summary>起動</summary>
                    Boot = 0,
                    /// <summary>停止</summary>
                    Stop,
                    /// <summary>段遷移発生</summary>
                    PhaseTransition,
                    /// <summary>選局</summary>
                    SelectOne,
                    /// <summary>ゾーンパターン</summary>
                    ZonePattern,
                    /// <summary>全クリア</summary>
                    BulkClear,
                    /// <summary>マイク</summary>
                    MIC,
                    /// <summary>補助音源入力</summary>
                    AUXInput,
                    /// <summary>EV（業務）</summary>
                    BuisinessEv,
                    /// <summary>一般放送</summary>
                    GeneralBroadcast,
                    /// <summary>CTアクティベート（補助音源入力）</summary>
                    AUXInput2,
                    /// <summary>EV（非常）</summary>
                    EmgEvBroadcast,
                    /// <summary>フォルト検出</summary>
                    FaultDetect,
                    /// <summary>フォルトリセット</summary>
                    FaultReset,
                    /// <summary>外部フォルト入力</summary>
                    ExtFaultInput,
                    /// <summary>ランプ試験</summary>
                    LampTest,
                    /// <summary>時刻調整</summary>
                    TimeAdjust,
                    /// <summary>初期値取得</summary>
                    GetImpInitValue,
                    /// <summary>インピーダンス初期値変更</summary>
                    EditImpInitValue,
                    /// <summary>設定保存</summary>
                    SaveDspSetting,
                    /// <summary>システム設定更新</summary>
                    UpdateSystemSetting,
                    /// <summary>ANC調整レベル測定(旧)</summary>
                    ANCMeasure_old,
                    /// <summary>ANC調整レベル適用(旧)</summary>
                    ANCLevelApply_old,
                    /// <summary>ANC調整レベル測定</summary>
                    ANCMeasure,
                    /// <summary>ANC調整レベル適用</summary>
                    ANCLevelApply,
                    /// <summary>NTP時刻調整</summary>
                    NtpTimeAdjust,
                    /// <summary>ファームウェア(パッケージ)バージョン情報</summary>
                    FW_Sofeware,
                    /// <summary>未定義</summary>
                    None = -1
                }
            }

            /// <summary>行動履歴 要素2のビルダ</summary>
            public static class Contents2
            {
                /// <summary>
                /// 行動履歴 要素2を生成する。詳しくは行動履歴ログのヘッダを見る。
                /// </summary>
                /// <param name="factorKind"></param>
                /// <param name="contents1Kind"></param>
                /// <param name="value1"></param>
                /// <param name="value2"></param>
                /// <param name="detail"></param>
                /// <returns></returns>
                public static string build(Factor.eKind factorKind, Contents1.eKind contents1Kind, int value1, int value2,int detail)
                {
                    // Starts empty, so any factor kind or contents1 kind not handled by the switch
                    // below yields an empty string rather than null.
                    var contents2 = "";
                    // Every builder in this class logs an exception together with its own method
                    // name and then rethrows it, so the caller still sees the failure and never
                    // receives partial text.
                    try
                    {
                        // Dispatches on the factor kind first, and several cases then narrow by
                        // contents1Kind; value1 is read only by the AnyCin case, and detail is
                        // read only by the VersionInfo case.
                        switch (factorKind)
                        {
                            // パターン番号△
                            case Factor.eKind.BasePatternBoot:                              //基本パターン
                            case Factor.eKind.BuisinessBroadcastingPattern:                 //業務放送パターン
                            case Factor.eKind.EmergencyBroadcastingPattern:                 //非常放送パターン
                            case Factor.eKind.ExtEmergencyBroadcastingPattern:              //非常放送(外付け)パターン
                                // Stored pattern numbers are zero-based and shown one-based, so
                                // value2 = 4 gives the pattern-number text followed by "(5)".
                                contents2 = string.Format(ResSR.UiLog_Contents2_Pattern_number + "({0})", 1 + value2);
                                break;
                            // 予約選択
                            case Factor.eKind.PreliminarySelection:
                                // Only a zone-pattern selection carries a pattern number here;
                                // other selection kinds such as SelectOne leave the text empty.
                                if (contents1Kind == Contents1.eKind.ZonePattern)
                                {
                                    contents2 = string.Format(ResSR.UiLog_Contents2_Pattern_number + "({0})", 1 + value2);
                                }
                                break;

                            // チャイム放送・Vox△
                            case Factor.eKind.Vox:                                          //VOX放送
                            case Factor.eKind.EmergencyWarningSignal:                       //非常警報音
                                // Bit 15 of value2 chooses the layout: clear means a single-zone
                                // record, and set means a pattern number packed into the low bits.
                                if ((value2 & 0x8000) == 0)
                                {
                                    // The high byte holds the zone number, passed as is. Bits 0 to
                                    // 6 hold a zero-based group index shown one-based, and bit 7
                                    // appends the zone-B suffix. For value2 = 0x0385 this gives
                                    // zone 3 and group 5 + 1 = 6; bit 7 is set, so the group text
                                    // becomes "6" plus the zone-B text.
                                    var ZoneNumber = (value2 >> 8) & 0xFF;
                                    var ZoneGroup = ((value2 & 0x7F) + 1).ToString() + (((value2 & 0x80) != 0) ? ResSR.UiCommon_ZoneB : string.Empty);
                                    contents2 = string.Format(ResSR.UiLog_Contents_SingleZoneInfo, ZoneNumber, ZoneGroup);
                                }
                                else
                                {
                                    // The mask is 0x7FF, so only bits 0 to 10 count toward the
                                    // pattern number. For value2 = 0x8002 the result is "(3)".
                                    contents2 = string.Format(ResSR.UiLog_Contents2_Pattern_number + "({0})", 1 + (value2 & 0x7FF));
                                }
                                break;

                            // 非常放送シーケンス番号
                            case Factor.eKind.EmergencyBroadcastingSeq:                     //非常放送シーケンス番号
                            case Factor.eKind.ExtEmergencyBroadcastingSeq:                  //非常放送(外付け)シーケンス番号
                                // The sequence number is shown only for boot, stop and
                                // phase-transition records; any other contents1 kind leaves the
                                // text empty.
                                if (contents1Kind == Contents1.eKind.Boot
                                    || contents1Kind == Contents1.eKind.Stop
                                    || contents1Kind == Contents1.eKind.PhaseTransition)
                                {
                                    contents2 = string.Format(ResSR.UiLog_Contents2_Sequence_number + "({0})", 1 + value2);
                                }
                                break;

                            // RM放送
                            case Factor.eKind.RmBroadcasting:
                                // The same value2 is read in three different ways depending on
                                // contents1Kind. MIC and AUXInput records match no case here and
                                // leave the text empty.
                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.BuisinessEv:
                                    case Contents1.eKind.EmgEvBroadcast:
                                        // EV sound source numbers are zero-based and shown
                                        // one-based, so value2 = 0 gives "(1)".
                                        contents2 = string.Format(ResSR.UiLog_Contents2_EV_sound_source_number + "({0})", value2 + 1);
                                        break;
                                    case Contents1.eKind.GeneralBroadcast:
                                        {
                                            // Bit 15 selects between the PM-input and plain-input
                                            // format resources. The remaining 15 bits carry a
                                            // high-byte number that is passed as is and a low-byte
                                            // index that is passed one-based. For value2 = 0x8102
                                            // the PM-input format receives 1 and 3.
                                            var isO12Pm = ((value2 & 0x8000) != 0);
                                            var intdata = (value2 & 0x7FFF);
                                            contents2 = string.Format(isO12Pm ? ResSR.UiLog_Contents2_O12_GeneralBroadcastPmInput : ResSR.UiLog_Contents2_O12_GeneralBroadcastInput, (intdata >> 8) & 0xFF, (intdata & 0xFF) + 1);
                                        }
                                        break;
                                    case Contents1.eKind.AUXInput2:
                                        // Unlike the general-broadcast case, the low byte is
                                        // passed without adding one, so value2 = 0x0203 passes 2
                                        // and 3 to the format.
                                        contents2 = string.Format(ResSR.UiLog_Contents2_O12_AuxInput, (value2 >> 8) & 0xFF, (value2 & 0xFF));
                                        break;
                                }
                                break;

                            case Factor.eKind.ZoneVolumeAdj_Pulse:                          //ゾーン音量調整 パルス
                            case Factor.eKind.ZoneVolumeAdj_Level:                          //ゾーン音量調整 レベル
                            case Factor.eKind.InputVolumeAdj_Pulse:                         //入力音量調整 パルス
                            case Factor.eKind.InputVolumeAdj_Level:                         //入力音量調整 レベル
                                // A value of -70 is displayed as the infinity text instead of a
                                // number. Every other value is printed as a signed integer
                                // followed by the decibel unit, so -12 becomes "-12" plus that
                                // unit text.
                                if (value2 == -70)
                                {
                                    contents2 = ResSR.UiCommon_Infinity;
                                }
                                else
                                {
                                    contents2 = value2.ToString("d") + ResSR.UiCommon_Decibel;
                                }
                                break;

                            // AnyCin
                            case Factor.eKind.AnyCin:
                                // This test reads value1, not value2. When both of value1's top
                                // two bits are set, only the bare control-input text is shown.
                                // Otherwise the one-based input number from value2 is appended, so
                                // value1 = 0x4000 with value2 = 0 gives the control-input text
                                // followed by "(1)".
                                if ((value1 & 0xC000) == 0xC000)
                                {
                                    contents2 = ResSR.UiCommon_ControlInput;
                                }
                                else
                                {
                                    contents2 = string.Format(ResSR.UiCommon_ControlInput + "({0})", (1 + value2));
                                }
                                break;

                            // CT-アクティベート
                            case Factor.eKind.CtActivation:
                                // Decodes value2 the same way as the RmBroadcasting case for
                                // business EV, general broadcast and AUXInput2 records. There is
                                // no emergency EV case here, so an EmgEvBroadcast record yields an
                                // empty string.
                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.BuisinessEv:
                                        contents2 = string.Format(ResSR.UiLog_Contents2_EV_sound_source_number + "({0})", value2 + 1);
                                        break;
                                    case Contents1.eKind.GeneralBroadcast:
                                        {
                                            var isO12Pm = ((value2 & 0x8000) != 0);
                                            var intdata = (value2 & 0x7FFF);
                                            contents2 = string.Format(isO12Pm ? ResSR.UiLog_Contents2_O12_GeneralBroadcastPmInput : ResSR.UiLog_Contents2_O12_GeneralBroadcastInput, (intdata >> 8) & 0xFF, (intdata & 0xFF) + 1);
                                        }
                                        break;
                                    case Contents1.eKind.AUXInput2:
                                        contents2 = string.Format(ResSR.UiLog_Contents2_O12_AuxInput, (value2 >> 8) & 0xFF, (value2 & 0xFF));
                                        break;
                                }
                                break;

                            // ANC 調整
                            case Factor.eKind.Mentenance:
                                // The older measurement record stores a channel bitmask in value2:
                                // bits 0 to 3 stand for channels 1 to 4, listed in ascending order
                                // and separated by commas.
                                if (contents1Kind == Contents1.eKind.ANCMeasure_old)
                                {
                                    // Tracks whether a channel has already been written, so a
                                    // comma goes only between entries and never before the first
                                    // one. For value2 = 11 (binary 1011) the loop yields "1,2,4".
                                    // With none of the four bits set, the text stays empty.
                                    var anyWritten = false;
                                    for (int chNum = 0; chNum < 4; chNum++)
                                    {
                                        if ((value2 & (1 << chNum)) != 0)
                                        {
                                            if (!anyWritten)
                                            {
                                                anyWritten = true;
                                            }
                                            else
                                            {
                                                contents2 += ",";
                                            }
                                            contents2 += (chNum + 1).ToString("d");
                                        }
                                    }
                                }
                                else
                                if (contents1Kind == Contents1.eKind.ANCMeasure
                                    || contents1Kind == Contents1.eKind.ANCLevelApply)
                                {
                                    // The newer measurement and apply records hold a single
                                    // zero-based channel, shown one-based. The old apply kind
                                    // matches neither branch and gives empty text.
                                    contents2 = string.Format(ResSR.UiLog_Contents2_CH + "({0})", value2 + 1);
                                }
                                break;

                            case Factor.eKind.VersionInfo:
                                // Only firmware package version records carry version text; any
                                // other contents1 kind under VersionInfo stays empty.
                                if (contents1Kind == Contents1.eKind.FW_Sofeware)
                                {
                                    contents2 = string.Format("{0}{1}.{2:D2}.{3:D2}.{4:D2}",ResSR.UiLog_Contents2_Version, (value2 >> 8) & 0xFF, (value2 >> 0) & 0xFF, (detail >> 8) & 0xFF, (detail >> 0) & 0xFF);
                                }
                                break;

                            // These factor kinds produce no second content text and keep the empty
                            // string, the same result as any factor kind not listed in the switch.
                            case Factor.eKind.EmergencyBroadcasting:                        //非常放送
                            case Factor.eKind.AnyCout:                                      //AnyCout
                            case Factor.eKind.EmergencyEvSilence:                           //非常EV放送消音
                            case Factor.eKind.EmergencyAcknowledge:                         //非常放送アクノレッジ
                            case Factor.eKind.EmergencyManualCntrol:                        //非常放送手動制御
                            case Factor.eKind.AmpPowerSupply:                               //パワーアンプ給電       
                                break;
                        }

                    }
                    catch (Exception ex)
                    {
                        // Logs the method name with the exception, then rethrows it so that no
                        // partially formatted text reaches the caller.
                        Log.DetailLog.Write("HistoryDataBuilder.BehaviorSystem.Contents2.build() e=" + ex);
                        throw ex;
                    }
                    return contents2;
                }
            }

            /// <summary>行動履歴 詳細のビルダ</summary>
            public static class Detail
            {
                /// <summary>
                /// Maps each detail kind to the name of its localized resource string. The static
                /// constructor fills it before any member of Detail runs, and build passes the
                /// stored name to getString.
                /// </summary>
                private static Dictionary<eKind, string> ResString;

                /// <summary>行動履歴 詳細の種別</summary>
                public enum eKind
                {
                    /// <summary>停止</summary>
                    Stop = 0,
                    /// <summary>起動</summary>
                    Boot,
                    /// <summary>開始</summary>
                    Start,
                    /// <summary>復旧</summary>
                    restoration,
                    /// <summary>段遷移</summary>
                    Phase,
                    /// <summary>ON</summary>
                    ON,
                    /// <summary>OFF</summary>
                    OFF,
                    /// <summary>発生</summary>
                    Occurrence,
                    /// <summary>業務</summary>
                    business,
                    /// <summary>非常</summary>
                    Emergency,
                    /// <summary>完了</summary>
                    Done,
                    /// <summary>中止</summary>
                    Cancel,
                    /// <summary>標準</summary>
                    Normal,
                    /// <summary>最大</summary>
                    Maxlevel,
                    /// <summary>最小</summary>
                    Minlevel,
                    /// <summary>正常</summary>
                    Succeeded,
                    /// <summary>NTP接続失敗</summary>
                    Failed_Ntp_Connect,
                    /// <summary>NTP DNS Lookup失敗</summary>
                    Failed_Ntp_Dns_Connect,
                    /// <summary>NTP Url 変換失敗</summary>
                    Failed_Ntp_Dns_Lookup,
                    /// <summary>NTP Others</summary>
                    Failed_Ntp,
                    /// <summary>未定義</summary>
                    None = -1
                }

                /// <summary>
                /// Registers a key name for each of the 20 named detail kinds. None gets no entry,
                /// which is why build checks for None before any lookup. A new enum member needs a
                /// matching entry here; otherwise build throws KeyNotFoundException for it, which
                /// is logged and rethrown.
                /// </summary>
                static Detail()
                {
                    // 行動履歴 detail
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.Stop, "UiLog_Detail_Stop");
                    ResString.Add(eKind.Boot, "UiLog_Detail_Boot");
                    ResString.Add(eKind.Start, "UiLog_Detail_Start");
                    ResString.Add(eKind.restoration, "UiLog_Detail_restoration");
                    ResString.Add(eKind.Phase, "UiLog_Detail_Phase");
                    ResString.Add(eKind.ON, "UiLog_Detail_ON");
                    ResString.Add(eKind.OFF, "UiLog_Detail_OFF");
                    ResString.Add(eKind.Occurrence, "UiLog_Detail_Occurrence");
                    ResString.Add(eKind.business, "UiLog_Detail_business");
                    ResString.Add(eKind.Emergency, "UiLog_Detail_Emergency");
                    ResString.Add(eKind.Done, "UiLog_Detail_Done");
                    ResString.Add(eKind.Cancel, "UiLog_Detail_Cancel");
                    ResString.Add(eKind.Normal, "UiLog_Detail_Normal");
                    ResString.Add(eKind.Maxlevel, "UiLog_Detail_MaxLevel");
                    ResString.Add(eKind.Minlevel, "UiLog_Detail_MinLevel");
                    ResString.Add(eKind.Succeeded, "UiLog_Detail_Succeeded");
                    ResString.Add(eKind.Failed_Ntp_Connect, "UiLog_Detail_Failed_NTP_Connect");
                    ResString.Add(eKind.Failed_Ntp_Dns_Connect, "UiLog_Detail_Failed_NTP_DNS_Connect");
                    ResString.Add(eKind.Failed_Ntp_Dns_Lookup, "UiLog_Detail_Failed_NTP_DNS_Lookup");
                    ResString.Add(eKind.Failed_Ntp, "UiLog_Detail_Failed_NTP_Others");
                }

                public static eKind getKind(Factor.eKind factorKind, Contents1.eKind contents1Kind, int value)
                {
                    // Starts as None. That is the result for every unlisted factor, every
                    // unmatched contents1 kind, and every code outside the values tested below.
                    // Detail.build later turns None into an empty string.
                    eKind detail = eKind.None;
                    try
                    {
                        switch (factorKind)
                        {
                            case Factor.eKind.BasePatternBoot:                              //基本パターン起動
                            case Factor.eKind.BuisinessBroadcastingPattern:                 //業務放送パターン起動
                            case Factor.eKind.Vox:                                          //VOX放送
                            case Factor.eKind.EmergencyBroadcastingPattern:                 //非常放送パターン起動
                            case Factor.eKind.ExtEmergencyBroadcastingPattern:              //非常放送(外付け)パターン起動
                            case Factor.eKind.EmergencyWarningSignal:                       //非常警報音
                                // For pattern, VOX and warning-signal records, code 0 means
                                // stopped and code 1 means started; any other code stays None.
                                if (value == 0)
                                {
                                    detail = eKind.Stop;
                                }
                                else if (value == 1)
                                {
                                    detail = eKind.Boot;
                                }
                                break;

                            case Factor.eKind.EmergencyBroadcasting:                        //非常放送
                                // Emergency broadcasting reads the same codes differently: 0 is a
                                // start and 1 is a restoration.
                                if (value == 0)
                                {
                                    detail = eKind.Start;
                                }
                                else if (value == 1)
                                {
                                    detail = eKind.restoration;
                                }
                                break;

                            case Factor.eKind.EmergencyBroadcastingSeq:                     //非常放送シーケンス
                            case Factor.eKind.ExtEmergencyBroadcastingSeq:                  //非常放送(外付け)シーケンス
                                // A phase transition ignores the value here; the phase number
                                // itself is added later by build, from the value passed to it.
                                if (contents1Kind == Contents1.eKind.PhaseTransition)
                                {
                                    detail = eKind.Phase;
                                }
                                break;
                            case Factor.eKind.PreliminarySelection:                         //予約選択
                                // Only select-one and zone-pattern selections read the code,
                                // giving ON for 0 and OFF for 1.
                                if (contents1Kind == Contents1.eKind.SelectOne || contents1Kind == Contents1.eKind.ZonePattern)
                                {
                                    if (value == 0)
                                    {
                                        detail = eKind.ON;
                                    }
                                    else if (value == 1)
                                    {
                                        detail = eKind.OFF;
                                    }
                                }
                                break;

                            case Factor.eKind.RmBroadcasting:
                                // Microphone and auxiliary inputs use the ON/OFF pair, while EV,
                                // general broadcast and AUXInput2 records use the stop/boot pair.
                                // So code 0 reads as ON or as stopped depending on contents1Kind.
                                if (contents1Kind == Contents1.eKind.MIC || contents1Kind == Contents1.eKind.AUXInput)
                                {
                                    if (value == 0)
                                    {
                                        detail = eKind.ON;
                                    }
                                    else if (value == 1)
                                    {
                                        detail = eKind.OFF;
                                    }
                                }
                                else if (contents1Kind == Contents1.eKind.BuisinessEv || contents1Kind == Contents1.eKind.GeneralBroadcast || contents1Kind == Contents1.eKind.AUXInput2 || contents1Kind == Contents1.eKind.EmgEvBroadcast)
                                {
                                    if (value == 0)
                                    {
                                        detail = eKind.Stop;
                                    }
                                    else if (value == 1)
                                    {
                                        detail = eKind.Boot;
                                    }
                                }
                                break;

                            case Factor.eKind.AnyCin:                                       //AnyCin
                            case Factor.eKind.AnyCout:                                      //AnyCout
                            case Factor.eKind.EmergencyEvSilence:                           //非常EV放送消音
                            case Factor.eKind.EmergencyManualCntrol:                        //非常放送手動制御
                            case Factor.eKind.AmpPowerSupply:                               //パワーアンプ給電
                                // Control inputs and outputs, EV silencing, manual control and
                                // amplifier power all read 0 as ON and 1 as OFF.
                                if (value == 0)
                                {
                                    detail = eKind.ON;
                                }
                                else if (value == 1)
                                {
                                    detail = eKind.OFF;
                                }
                                break;

                            case Factor.eKind.CtActivation:                                 //CTｺﾝﾄﾛｰﾙ
                                // Uses the same stop/boot pairing as RmBroadcasting, but
                                // EmgEvBroadcast is not accepted here and stays None.
                                if (contents1Kind == Contents1.eKind.BuisinessEv || contents1Kind == Contents1.eKind.GeneralBroadcast || contents1Kind == Contents1.eKind.AUXInput2)
                                {
                                    if (value == 0)
                                    {
                                        detail = eKind.Stop;
                                    }
                                    else if (value == 1)
                                    {
                                        detail = eKind.Boot;
                                    }
                                }
                                break;

                            case Factor.eKind.Fail:                                         //フォルト
                                // Only external fault inputs get a detail, and the order is
                                // reversed compared with the stop/boot cases: 0 is a restoration
                                // and 1 an occurrence.
                                if (contents1Kind == Contents1.eKind.ExtFaultInput)
                                {
                                    if (value == 0)
                                    {
                                        detail = eKind.restoration;
                                    }
                                    else if (value == 1)
                                    {
                                        detail = eKind.Occurrence;
                                    }
                                }
                                break;

                            case Factor.eKind.Mentenance:                                   //メンテナンス
                                // Maintenance records map codes per contents1 kind. The
                                // measurement and apply kinds also accept code 2, and the old and
                                // new variants of each share one mapping.
                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.LampTest:
                                        if (value == 0) { detail = eKind.Stop; }
                                        else if (value == 1) { detail = eKind.Boot; }
                                        break;
                                    case Contents1.eKind.SaveDspSetting:
                                        if (value == 0) { detail = eKind.business; }
                                        else if (value == 1) { detail = eKind.Emergency; }
                                        break;
                                    case Contents1.eKind.ANCMeasure_old:
                                    case Contents1.eKind.ANCMeasure:
                                        if (value == 0) { detail = eKind.Start; }
                                        else if (value == 1) { detail = eKind.Done; }
                                        else if (value == 2) { detail = eKind.Cancel; }
                                        break;
                                    case Contents1.eKind.ANCLevelApply_old:
                                    case Contents1.eKind.ANCLevelApply:
                                        if (value == 0) { detail = eKind.Normal; }
                                        else if (value == 1) { detail = eKind.Maxlevel; }
                                        else if (value == 2) { detail = eKind.Minlevel; }
                                        break;
                                }
                                break;

                            case Factor.eKind.NtpTimeCorrect:                               //NTP時刻校正
                                if (contents1Kind == Contents1.eKind.NtpTimeAdjust)
                                {
                                    // NTP result code 0 is success, and codes 1 to 4 each select a
                                    // failure reason; any negative code or code above 4 stays
                                    // None.
                                    switch (value)
                                    {
                                        case 0: detail = eKind.Succeeded; break;
                                        case 1: detail = eKind.Failed_Ntp_Connect; break;
                                        case 2: detail = eKind.Failed_Ntp_Dns_Connect; break;
                                        case 3: detail = eKind.Failed_Ntp_Dns_Lookup; break;
                                        case 4: detail = eKind.Failed_Ntp; break;
                                    }
                                }
                                break;

                            case Factor.eKind.System:
                                // System records decode SaveDspSetting the same way as maintenance
                                // records: 0 is business and 1 is emergency.
                                if (contents1Kind == Contents1.eKind.SaveDspSetting)
                                {
                                    if (value == 0)
                                    {
                                        detail = eKind.business;
                                    }
                                    else if (value == 1)
                                    {
                                        detail = eKind.Emergency;
                                    }
                                }
                                break;

                            case Factor.eKind.ZoneVolumeAdj_Pulse:                           //ゾーン音量調整 パルス
                            case Factor.eKind.ZoneVolumeAdj_Level:                           //ゾーン音量調整 レベル
                            case Factor.eKind.InputVolumeAdj_Pulse:                          //入力音量調整 パルス
                            case Factor.eKind.InputVolumeAdj_Level:                          //入力音量調整 レベル
                            case Factor.eKind.EmergencyAcknowledge:                          //非常放送アクノレッジ
                            // Volume adjustments, the acknowledge record and any other factor
                            // produce no detail, so None is returned.
                            default:                                                         //変更なしの場合
                                // 空値とする
                                break;
                        }

                    }
                    catch (Exception ex)
                    {
                        // Same log-and-rethrow handling as Contents2.build, so a failure here
                        // reaches the caller.
                        Log.DetailLog.Write("HistoryDataBuilder.BehaviorSystem.Detail.getKind() e=" + ex);
                        throw ex;
                    }
                    return detail;
                }

                /// <summary>
                /// 行動履歴 詳細を生成する
                /// （検索ボタンで処理するときに、このメソッドを使用する）
                /// </summary>
                /// <param name="kind">detailのkind</param>
                /// <param name="Value">要素の実態データ</param>
                /// <returns></returns>
                public static string build(Detail.eKind kind, int Value)
                {
                    // Remains empty when kind is None.
                    var detail = "";
                    try
                    {
                        // Phase is the only kind that shows the value: its text is followed by the
                        // one-based phase number, so Value = 2 gives "(3)". For every other kind,
                        // Value is ignored.
                        if (kind == Detail.eKind.Phase)
                        {
                            detail = string.Format("{0}({1})", getString(ResString[kind]), Value + 1);
                        }
                        else if (kind != Detail.eKind.None)
                        {
                            // None skips the lookup. Any other kind is looked up in ResString, and
                            // its key name is resolved through getString.
                            detail = getString(ResString[kind]);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.DetailLog.Write("HistoryDataBuilder.BehaviorSystem.Detail.build() e=" + ex);
                        throw ex;
                    }
                    return detail;
                }
            }
        }

        public static partial class FailureMailNotice
        {
            /// <summary>
            /// 故障履歴 Contentsを生成する
            /// （書き込み処理で、故障履歴を記録するときに使用してください。）
            /// </summary>
            /// <param name="type">履歴のタイプ</param>
            /// <param name="factorValue">Factorの実体地</param>
            /// <param name="contents1Value">Contents1の実態値</param>
            /// <param name="contents2Value">Contents2の実態値</param>
            /// <param name="detailValue">Detailの実態値</param>
            /// <returns>
            ///     nullを返した時は、ログに記載しない様に判断できる。
            /// </returns>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value,int detailValue)
            {
                // Created up front, but it is filled and returned only when the record passes
                // check.
                Contents contentsInfo = new Contents();
                // Classification runs in dependency order: the factor kind feeds the contents1
                // kind, and both feed the detail kind, so these three calls must stay in this
                // sequence.
                var factorKind = Factor.getKind(factorValue);
                var content1Kind = Contents1.getKind(factorKind, contents1Value);
                var detailKind = Detail.getKind(factorKind, content1Kind, detailValue);
                // Returns null for any record that is not a mail send, has a recipient ID out of
                // range, or has an unrecognized detail code; the caller can use the null to skip
                // the log entry. No strings are built for such a record.
                if (check(factorKind, content1Kind, contents1Value, contents2Value, detailKind) == false)
                {
                    return null;
                }
                // Each element string is built from the kinds classified above together with its
                // raw value. Contents2 here resolves to the mail-notice builder, which takes only
                // the three arguments passed.
                contentsInfo.Factor = Factor.build(factorKind);             contentsInfo.Contents1 = Contents1.build(content1Kind, contents1Value);
                contentsInfo.Contents2 = Contents2.build(factorKind, content1Kind, contents2Value); 
                // Detail.build receives the raw detail value along with its kind.
                contentsInfo.Detail = Detail.build(detailKind, detailValue);

                return contentsInfo;
            }

            /// <summary>
            /// 故障通知メール履歴条件
            /// 現状、かつ送信の結果のみを記録に残す。
            /// </summary>
            /// <param name="factor"></param>
            /// <param name="content1"></param>
            /// <param name="contents1Value"></param>
            /// <param name="contents2"></param>
            /// <param name="detail"></param>
            /// <returns></returns>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents1Value, int contents2, Detail.eKind detail)
            {
                // Accepts a record only when three conditions hold: the factor is a mail send, the
                // raw recipient ID lies within AppConst.MailRecipientIDRangeStart to
                // AppConst.MailRecipientIDRangeEnd inclusive, and the detail code was classified
                // to a kind other than None.
                return factor == Factor.eKind.SendMail
                    && contents1Value >= AppConst.MailRecipientIDRangeStart
                    && contents1Value <= AppConst.MailRecipientIDRangeEnd
                    && detail != Detail.eKind.None;
            }

            public static class Factor
            {
                /// <summary>
                /// Maps the one named factor kind to its resource key name; the static constructor
                /// below fills it.
                /// </summary>
                private static Dictionary<eKind, string> ResString;

                /// <summary>故障通知メール履歴 要素1の種別</summary>
                public enum eKind
                {
                    /// <summary>メール送信</summary>
                    SendMail = 0,
                    /// <summary>未定義</summary>
                    None = -1
                }
                static Factor()
                {
                    // 要素1
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.SendMail, "UiLog_Factor_SendMail");
                }

                /// <summary>
                /// eKindを返す
                /// </summary>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(int value)
                {
                    // Enum.IsDefined checks the raw integer against the declared members, so only
                    // 0 becomes SendMail. The value -1 casts to None, and every undefined value,
                    // such as 5, also returns None.
                    if (!Enum.IsDefined(typeof(eKind), value))
                    {
                        return eKind.None;
                    }

                    return (eKind)value;
                }

                /// <summary>
                /// 故障通知メール履歴 Factor用文字列を生成する
                /// </summary>
                /// <param name="kind">要素の分類</param>
                /// <returns></returns>
                public static string build(Factor.eKind kind)
                {
                    string factor = "";
                    try
                    {
                        // None produces an empty string without touching the dictionary, which has
                        // no entry for it.
                        if (kind != Factor.eKind.None)
                        {
                            factor = getString(ResString[kind]);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.DetailLog.Write("HistoryDataBuilder.FailureMailNotice.Factor.build() e=" + ex);
                        throw ex;
                    }
                    return factor;
                }
            }

            public static class Contents1
            {
                private static Dictionary<eKind, string> ResString;

                /// <summary>
                /// 故障通知メール 要素1の種別
                /// </summary>
                public enum eKind
                {
                    /// <summary>メール送信先</summary>
                    SendMail = 0,
                    /// <summary>値なし</summary>
                    None = -1
                }

                static Contents1()
                {
                    ResString = new Dictionary<eKind, string>();
                }

                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    // The raw value is not examined: a SendMail factor always yields SendMail, and
                    // any other factor yields None.
                    eKind contents1 = eKind.None;
                    try
                    {
                        if (factorKind == Factor.eKind.SendMail)
                        {
                            contents1 = eKind.SendMail;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.DetailLog.Write("HistoryDataBuilder.FailureMailNotice.Contents1.getKind() e=" + ex);
                        throw ex;
                    }
                    return contents1;
                }

                /// <summary>
                /// 故障通知メール履歴 Contents1用文字列を生成する
                /// </summary>
                /// <param name="kind">要素の分類</param>
                /// <param name="contents1Value">送信先ID</param>
                /// <returns></returns>
                public static string build(eKind kind, int contents1Value)
                {
                    string factor = "";
                    try
                    {
                        if (kind == eKind.SendMail)
                        {
                            // Recipient IDs are zero-based and shown one-based, so contents1Value
                            // = 0 gives the send-mail text followed by "(1)".
                            factor = ResSR.UiLog_Contents1_SendMail + string.Format("({0})", contents1Value + 1);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.DetailLog.Write("HistoryDataBuilder.FailureMailNotice.Contents1.build() e=" + ex);
                        throw ex;
                    }
                    return factor;
                }
            }

            public static class Contents2
            {
                public static string build(Factor.eKind factorKind, Contents1.eKind contents1Kind, int value)
                {
                    string contents2 = "";
                    try
                    {
                        // Only a mail-send factor gets text, with the pattern number shown
                        // one-based, so value 2 gives "(3)". Any other factor gives an empty
                        // string.
                        if (factorKind == Factor.eKind.SendMail)
                        {
                            contents2 = string.Format(ResSR.UiLog_Contents2_Pattern_number + "({0})", 1 + value);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.DetailLog.Write("HistoryDataBuilder.FailureMailNotice.Contents2.build() e=" + ex);
                        throw ex;
                    }
                    return contents2;
                }
            }

            public static partial class Detail
            {
                /// <summary>
                /// Maps each mail-send result kind to the resource key name used to look up its
                /// display text.
                /// </summary>
                private static Dictionary<eKind, string> ResString;

                static Detail()
                {
                    // Registers nine outcomes: success and eight failure reasons, including SMTP
                    // connection, sending, DNS, SMTP authentication, resource shortage and mail
                    // file errors. A kind left out of this table has no key name to look up.
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.Succeeded, "UiLog_Detail_Succeeded");
                    ResString.Add(eKind.Failed_Smtp_Connect, "UiLog_Detail_SendFailed_SMTP_Connect");
                    ResString.Add(eKind.Failed_Send, "UiLog_Detail_SendFailed_Send");
                    ResString.Add(eKind.Failed_Dns_Connect, "UiLog_Detail_SendFailed_DNS_Connect");
                    ResString.Add(eKind.Failed_Dns_Lookup, "UiLog_Detail_SendFailed_DNS_Lookup");
                    ResString.Add(eKind.Failed_Smtp_Auth, "UiLog_Detail_SendFailed_SMTP_Auth");
                    ResString.Add(eKind.Failed, "UiLog_Detail_SendFailed_Others");
                    ResString.Add(eKind.Failed_ResourceShortage, "UiLog_Detail_SendFailed_ResourceShortage");
                    ResString.Add(eKind.Failed_MailFileError, "UiLog_Detail_SendFailed_MailFileError");
                }
            }
        }
    }
}
