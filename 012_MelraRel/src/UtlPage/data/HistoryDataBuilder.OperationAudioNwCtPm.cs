/*
 * Converts raw history-log fields (a factor value, two contents values and a detail value) into
 * the display strings for the remote-control, audio-network, VX3000 control, VX3000PM and
 * system-behavior log categories. Most category classes follow one path: build maps the raw factor
 * to a Factor.eKind, derives any Detail kind from it, runs check and returns null when the record
 * is rejected, then fills a Contents object from the Factor, Contents1, Contents2 and Detail
 * builders. Kind-to-text lookups go through static ResString dictionaries of resource keys passed
 * to getString, while numeric parts are decoded from bit fields. Builders that catch an exception
 * write it to DetailLog under their own method path and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataClass;
using Log;

namespace MelraRel.UtlPage.data
{
    /// <summary>
    /// 操作・動作履歴データビルダークラス
    /// </summary>
    public partial class HistoryDataBuilder
    {
        /// <summary>
        /// [操作系(遠隔制御操作系)] 本体、詳細部のView上の表示用の文字列生成クラス
        /// </summary>
        public static partial class OperationRemoteProtocol
        {
            /// <summary>
            /// [操作系(遠隔制御操作系)]本体部の表示用文字列生成部
            /// </summary>
            public static partial class Detail
            {
                /// <summary>
                /// The implicit numbers 0 to 5 are not the raw detail values, because getKind maps
                /// a raw 0 or 1 to a different pair for each factor group. None (-1) marks a value
                /// that has no text.
                /// </summary>
                public enum eKind
                {
                    DisConnect, Connect, Break, Make, Stop, Boot, None = -1,
                }
                /// <summary>
                /// [操作系（遠隔制御操作系）] 本体部の部KINDを取得します。
                /// </summary>
                /// <param name="factorKind">要因のKIND値</param>
                /// <param name="detailValue">詳細部の値</param>
                /// <returns>詳細部のKIND値</returns>
                public static eKind getKind(Factor.eKind factorKind, Int32 detailValue)
                {
                    // Starting at None means that a factor missing from the switch, or a detail
                    // value the factor's case does not accept, returns None. build then leaves the
                    // text empty for None.
                    eKind kind = eKind.None;
                    try
                    {
                        // Each factor group maps raw 0 and 1 to its own off/on pair. For example,
                        // ConnectStatus with 1 gives Connect, while the pseudo Cin factors with 1
                        // give Make.
                        switch (factorKind)
                        {
                            // Exact comparisons apply here, so a detail of 2 or 0x0101 stays None.
                            case Factor.eKind.ConnectStatus:
                                if (detailValue == 0) kind = eKind.DisConnect;
                                else if (detailValue == 1) kind = eKind.Connect;
                                break;
                            // All three pseudo Cin variants share the Break/Make mapping, so a new
                            // variant needs only another case label.
                            case Factor.eKind.PseudoCin:
                            case Factor.eKind.PseudoPmCin:
                            case Factor.eKind.PseudoRmCin:
                                if (detailValue == 0) kind = eKind.Break;
                                else if (detailValue == 1) kind = eKind.Make;
                                break;
                            // Both request factors share the Stop/Boot mapping.
                            case Factor.eKind.BroadcastRequest:
                            case Factor.eKind.NetworkSoundSrcBrcRequest:
                                if (detailValue == 0) kind = eKind.Stop;
                                else if (detailValue == 1) kind = eKind.Boot;
                                break;
                            // Only the low byte decides the kind for CombineSystem, so higher bits
                            // are ignored. For example, 0x0301 & 0xFF = 1 gives Boot, whereas the
                            // exact comparisons above would give None for 0x0301.
                            case Factor.eKind.CombineSystem:
                                switch (detailValue & (0x00FF))
                                {
                                    case 0: kind = eKind.Stop; break;
                                    case 1: kind = eKind.Boot; break;
                                }
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is logged with this method's path and then rethrown, so
                        // build and its callers still receive it.
                        DetailLog.Write("HistoryDataBuilder.OperationRemoteProtocol.Detail.getKind() e=" + e);
                        throw e;
                    }
                    return kind;
                }
                /// <summary>
                /// [操作系（機器操作系）]遠隔制御の詳細部のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="factor">要因値</param>
                /// <param name="detailValue">詳細部の値</param>
                /// <param name="content2Value">端子カウント</param>
                /// <returns>遠隔制御詳細部のView上の表示用文字列</returns>
                public static string build(Factor.eKind factor, int content2Value, Int32 detailValue)
                {
                    // Parameter order is factor, content2Value, then detailValue, which differs
                    // from the order in the documentation comment. Callers must pass the terminal
                    // count second.
                    String text = "";

                    // State-style factors go through getKind and the ResString table. The three
                    // Cout factors render bit patterns, and any other factor returns the empty
                    // string.
                    switch (factor)
                    {
                        case Factor.eKind.ConnectStatus:
                        case Factor.eKind.PseudoCin:
                        case Factor.eKind.BroadcastRequest:
                        case Factor.eKind.NetworkSoundSrcBrcRequest:
                        case Factor.eKind.CombineSystem:
                        case Factor.eKind.PseudoPmCin:
                        case Factor.eKind.PseudoRmCin:
                            // The kind is derived inside the case so that only factors with a
                            // state mapping reach the ResString lookup.
                            eKind kind = getKind(factor, detailValue);
                            try
                            {
                                // None is skipped so the dictionary is indexed only for mapped
                                // kinds. A kind with no ResString entry makes the Dictionary
                                // indexer throw KeyNotFoundException, which is logged and
                                // rethrown.
                                if (kind != eKind.None) text = getString(ResString[kind]);
                            }
                            catch (Exception e)
                            {
                                DetailLog.Write("HistoryDataBuilder.OperationRemoteProtocol.Detail.build() e=" + e);
                                throw e;
                            }
                            break;
                        case Factor.eKind.PseudoCout:
                            // The output shows one character per bit: '*' for a set bit and '-'
                            // for a clear one, with the lowest bit leftmost. The value 28 is only
                            // the builder's initial capacity.
                            StringBuilder stringBuilder = new StringBuilder(28);

                            // num is declared outside the loops so the second loop carries on from
                            // bit 8 instead of restarting.
                            int num = 0;
                            for (; num < 8; num++)
                            {
                                // Shift binds tighter than the bitwise AND, so this tests
                                // detailValue & (1 << num). For example, detailValue 0x0105
                                // produces "*-*-----" for bits 0 to 7.
                                stringBuilder.Append((detailValue & 1 << num) != 0 ? '*' : '-');
                            }
                            // The '|' divides bits 0 to 7 from bits 8 to 15. For 0x0105 the full
                            // 17-character text is "*-*-----|*-------".
                            stringBuilder.Append('|');
                            for (; num < 16; num++)
                            {
                                stringBuilder.Append((detailValue & 1 << num) != 0 ? '*' : '-');
                            }

                            // A third group is appended only when both top bits of content2Value
                            // are set. For example, 0xC003 adds "|**------". Otherwise the text
                            // stops at 17 characters.
                            if ((content2Value & 0xC000) == 0xC000)
                            {
                                stringBuilder.Append('|');
                                // num is reset because the third group reads content2Value
                                // starting from its own bit 0.
                                for (num = 0; num < 8; num++)
                                {
                                    stringBuilder.Append((content2Value & 1 << num) != 0 ? '*' : '-');
                                }
                            }
                            text = stringBuilder.ToString();
                            break;
                        case Factor.eKind.PseudoPmCout:
                            // PseudoPmCout prints DataConst.MaxPmCout bit characters from
                            // detailValue, lowest bit first, with no separators.
                            StringBuilder stringBuilderPm = new StringBuilder(DataConst.MaxPmCout);
                            for (int num1 = 0; num1 < DataConst.MaxPmCout; num1++)
                            {
                                stringBuilderPm.Append((detailValue & 1 << num1) != 0 ? '*' : '-');
                            }
                            text = stringBuilderPm.ToString();
                            break;
                        case Factor.eKind.PseudoRmCout:
                            // PseudoRmCout prints DataConst.MaxRm bit characters in the same way.
                            StringBuilder stringBuilderRm = new StringBuilder(DataConst.MaxRm);
                            for (int num1 = 0; num1 < DataConst.MaxRm; num1++)
                            {
                                stringBuilderRm.Append((detailValue & 1 << num1) != 0 ? '*' : '-');
                            }
                            text = stringBuilderRm.ToString();
                            break;

                    }
                    return text;
                }
            }
        }
        /// <summary>
        /// [操作系(オーディオネットワーク操作系)] 本体、詳細部のView上の表示用の文字列生成クラス
        /// </summary>
        public static class OperationAudioNw
        {
            /// <summary>
            /// factorValue, the two contents values and detailValue drive the result. The type
            /// argument is passed through without being read here.
            /// </summary>
            public static Contents build(HistoryDataBuilder.Type.eLogType type, Int32 factorValue, Int32 contents1Value, Int32 contents2Value, Int32 detailValue)
            {
                Contents result = new Contents();

                // The factor is derived first because Detail.getKind needs it. An unknown factor
                // makes the detail kind None as well.
                Factor.eKind factor = Factor.getKind(factorValue);
                Detail.eKind detail = Detail.getKind(factor, detailValue);

                // A rejected record gives null instead of a Contents object, so callers must test
                // for null before using the result.
                if (!check(factor, contents1Value, contents2Value, detail)) return null;

                result.Factor = Factor.build(factor);
                result.Contents1 = Contents1.build(factor, contents1Value, contents2Value);
                // Contents2 receives the raw detailValue rather than the detail kind, because it
                // reads the zone number from the upper byte.
                result.Contents2 = Contents2.build(factor, contents1Value, contents2Value, detailValue);
                result.Detail = Detail.build(detail);

                return result;
            }
            /// <summary>
            /// Only the factor and detail kinds are tested, and both contents values are accepted
            /// as they are. The factor range 0..1 excludes None (-1).
            /// </summary>
            private static Boolean check(Factor.eKind factor, Int32 content1, Int32 contents2, Detail.eKind detail)
            {
                if ((Int32)factor < (Int32)Factor.eKind.ConnectionState || (Int32)factor > (Int32)Factor.eKind.BroadcastState) return false;
                if (detail == Detail.eKind.None) return false;

                return true;
            }
            /// <summary>
            /// [操作系（オーディオネットワーク操作系）]本体部の表示用文字列生成部
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// The numeric values match the raw factor values, because getKind compares
                /// numbers. ConnectionState is 0 and BroadcastState is 1.
                /// </summary>
                public enum eKind
                {
                    ConnectionState, BroadcastState, None = -1,
                }
                /// <summary>
                /// Maps each factor kind to a resource key name that build passes to getString. It
                /// is filled once, in the static constructor.
                /// </summary>
                private static Dictionary<eKind, string> ResString;
                static Factor()
                {
                    ResString = new Dictionary<eKind, string>();

                    ResString.Add(eKind.ConnectionState, "UiLog_Factor_ConnectionStatus");
                    ResString.Add(eKind.BroadcastState, "UiLog_Factor_BroadcastStatus");
                }
                /// <summary>
                /// [操作系（オーディオネットワーク操作系）]本体部の部KINDを取得します。
                /// </summary>
                /// <param name="value">要因の値</param>
                /// <returns>本体部のKIND値</returns>
                public static eKind getKind(Int32 value)
                {
                    eKind kind = eKind.None;

                    // getKind walks every defined enum value and returns the one whose number
                    // equals value. For example, 1 gives BroadcastState and 5 gives None. A raw -1
                    // matches None itself.
                    foreach (eKind vKind in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (Int32)vKind)
                        {
                            kind = vKind;
                            break;
                        }
                    }
                    return kind;
                }
                /// <summary>
                /// [操作系（オーディオネットワーク操作系）]要因の表示用文字列を生成します。
                /// </summary>
                /// <param name="kind">要因KIND</param>
                /// <returns>要因部のView上の表示用文字列</returns>
                public static String build(Factor.eKind kind)
                {
                    String text = "";
                    try
                    {
                        // None gives empty text without touching the dictionary.
                        if (kind != eKind.None) text = getString(ResString[kind]);
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationAudioNw.Factor.build() e=" + e);
                        throw e;
                    }

                    return text;
                }
            }
            /// <summary>
            /// [操作系（オーディオネットワーク操作系）]端末、通信相手の表示用文字列生成部
            /// </summary>
            public static class Contents1
            {
                /// <summary>
                /// [操作系（オーディオネットワーク操作系）] 端末、通信相手のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="factor">要因</param>
                /// <param name="contents1">通信相手ID(Node)</param>
                /// <param name="contents2">カテゴリ番号</param>
                /// <returns>端末、通信相手のView上の表示用文字列</returns>
                public static String build(Factor.eKind factor, Int32 contents1, Int32 contents2)
                {
                    String text = string.Empty;
                    try
                    {
                        // Both defined factors get an address. None and any out-of-range kind
                        // leave the text empty.
                        if ((Int32)factor >= (Int32)Factor.eKind.ConnectionState && (Int32)factor <= (Int32)Factor.eKind.BroadcastState)
                        {
                            // The low 16 bits of contents1 form the upper half of a 32-bit value,
                            // and the low 16 bits of contents2 form the lower half. Any higher
                            // bits in either input are dropped by the masks.
                            UInt32 ip = (UInt32)(((contents1 & 0xFFFF) << 16) | (contents2 & 0xFFFF));
                            text = string.Format("{0}.{1}.{2}.{3}", ((ip >> 24) & 0xFF), ((ip >> 16) & 0xFF), ((ip >> 8) & 0xFF), ((ip >> 0) & 0xFF));
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationAudioNw.Contents1.build() e=" + e);
                        throw e;
                    }
                    return text;
                }
            }
            /// <summary>
            /// [操作系（オーディオネットワーク操作系）]端末状態、要求状態の表示用文字列生成部
            /// </summary>
            public static class Contents2
            {
                /// <summary>
                /// [操作系（オーディオネットワーク操作系）] 端末状態、要求状態のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="factor">要因</param>
                /// <param name="contents1">通信相手ID(Node)</param>
                /// <param name="contents2">カテゴリ番号</param>
                /// <param name="detail">詳細部の値</param>
                /// <returns>端末状態、要求状態のView上の表示用文字列</returns>
                public static String build(Factor.eKind factor, Int32 contents1, Int32 contents2, Int32 detail)
                {
                    String text = string.Empty;
                    try
                    {
                        // Only BroadcastState carries a zone. ConnectionState and other kinds
                        // return the empty string.
                        if (factor == Factor.eKind.BroadcastState)
                        {
                            // The zone is bits 8 to 15 of detail, shown one-based. For example,
                            // detail 0x0201 shows zone 3, while its low byte 1 maps to Boot in
                            // Detail.getKind.
                            text = string.Format(ResourceServiceLib.Properties.Resources.UiCommon_Zone + "({0})", ((detail >> 8) & 0xFF) + 1);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationAudioNw.Contents2.build() e=" + e);
                        throw e;
                    }
                    return text;
                }
            }
            /// <summary>
            /// [操作系（オーディオネットワーク操作系）]本体部の表示用文字列生成部
            /// </summary>
            public static class Detail
            {
                /// <summary>
                /// These numbers differ from the remote-protocol Detail.eKind above, so the two
                /// enums must not be cast into each other.
                /// </summary>
                public enum eKind
                {
                    DisConnect, Connect, Stop, Boot, None = -1,
                }
                /// <summary>
                /// Holds resource key names for each detail kind. None has no entry.
                /// </summary>
                private static Dictionary<eKind, string> ResString;
                static Detail()
                {
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.DisConnect, "UiLog_Detail_DisConnect");
                    ResString.Add(eKind.Connect, "UiLog_Detail_Connect");
                    ResString.Add(eKind.Stop, "UiLog_Detail_Stop");
                    ResString.Add(eKind.Boot, "UiLog_Detail_Boot");
                }
                /// <summary>
                /// [操作系（オーディオネットワーク操作系）] 本体部の部KINDを取得します。
                /// </summary>
                /// <param name="value">詳細の値</param>
                /// <returns>詳細部のKIND値</returns>
                public static eKind getKind(Factor.eKind factor, Int32 value)
                {
                    eKind kind = eKind.None;

                    switch (factor)
                    {
                        case Factor.eKind.ConnectionState:
                            // Only the low byte is examined, because for BroadcastState the upper
                            // byte holds the zone number that Contents2 reads. For example, 0x0201
                            // gives Boot.
                            switch (value & (0x000000ff))
                            {
                                // Raw 0 and 1 map to DisConnect and Connect. Any other low byte
                                // leaves None, which makes check reject the record.
                                case 0: kind = eKind.DisConnect; break;
                                case 1: kind = eKind.Connect; break;
                            }
                            break;
                        case Factor.eKind.BroadcastState:
                            switch (value & (0x000000ff))
                            {
                                case 0: kind = eKind.Stop; break;
                                case 1: kind = eKind.Boot; break;
                            }
                            break;
                    }

                    return kind;
                }
                /// <summary>
                /// [操作系（オーディオネットワーク操作系）]本体部の表示用文字列を生成します。
                /// </summary>
                /// <param name="kind">要因KIND</param>
                /// <returns>本体部のView上の表示用文字列</returns>
                public static String build(eKind kind)
                {
                    String text = "";
                    try
                    {
                        // None is skipped, so the lookup runs only for kinds that have a ResString
                        // entry.
                        if (kind != eKind.None) text = getString(ResString[kind]);
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationAudioNw.Detail.build() e=" + e);
                        throw e;
                    }
                    return text;
                }
            }
        }
        /// <summary>
        /// [操作系(VX3000系用制御操作)] 本体、詳細部のView上の表示用の文字列生成クラス
        /// </summary>
        public static class OperationVX3000CT
        {
            /// <summary>
            /// [操作系(VX3000系用制御操作系)] 本体、詳細部のView上の表示用の文字列を生成します。
            /// </summary>
            /// <param name="type">データの種類</param>
            /// <param name="factorValue">要因</param>
            /// <param name="contents1Value">端末</param>
            /// <param name="contents2Value">端末状態</param>
            /// <param name="detailValue">詳細値</param>
            /// <returns>本体、詳細</returns>
            public static Contents build(HistoryDataBuilder.Type.eLogType type, Int32 factorValue, Int32 contents1Value, Int32 contents2Value, Int32 detailValue)
            {
                // Unlike the audio-network path, no detail kind is derived here. check and
                // Detail.build work on the raw contents2 and detail values.
                Contents result = new Contents();

                Factor.eKind factor = Factor.getKind(factorValue);

                // A rejected record gives null, so the caller receives no Contents.
                if (!check(factor, contents1Value, contents2Value, detailValue)) return null;

                result.Factor = Factor.build(factor);
                result.Contents1 = Contents1.build(factor, contents1Value, contents2Value);
                result.Contents2 = Contents2.build(factor, contents2Value);
                result.Detail = Detail.build(factor, detailValue);

                return result;
            }
            /// <summary>
            /// [操作系(VX3000系用制御操作系)]要因、端末、通信相手の値確認を行います。
            /// </summary>
            /// <param name="factor">要因値</param>
            /// <param name="content1">端末値</param>
            /// <param name="contents2">端末状態値</param>
            /// <param name="detail">detail値</param>
            /// <returns>true:正常,false:異常</returns>
            private static Boolean check(Factor.eKind factor, Int32 content1, Int32 contents2, Int32 detail)
            {
                // Validity depends on contents2 lying in an inclusive range for each factor:
                // 0..DataConst.MaxCtVol for VolumeController and 0..DataConst.MaxCtKey for Key.
                // None and any other kind are rejected. content1 and detail are not examined.
                switch (factor)
                {
                    case Factor.eKind.VolumeController:
                        if (contents2 >= 0 && contents2 <= DataConst.MaxCtVol) return true;
                        break;
                    case Factor.eKind.Key:
                        if (contents2 >= 0 && contents2 <= DataConst.MaxCtKey) return true;
                        break;
                }
                return false;
            }
            /// <summary>
            /// [操作系（VX3000系用制御操作系）]本体部の表示用文字列生成部
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// [操作系（VX3000系用制御操作系）]本体部の要因KIND
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// The numeric values match the raw factor values that getKind compares
                    /// against: VolumeController is 0 and Key is 1.
                    /// </summary>
                    VolumeController, Key, None = -1,
                }
                /// <summary>
                /// [操作系（VX3000系用制御操作系）] 要因KIND＊＊対応ResStirngコレクション
                /// </summary>
                private static Dictionary<eKind, String> ResString;
                /// <summary>
                /// 静的コンストラクタ
                /// </summary>
                static Factor()
                {
                    ResString = new Dictionary<eKind, String>();

                    ResString.Add(eKind.VolumeController, "UiLog_Factor_VolumeControl");
                    ResString.Add(eKind.Key, "UiLog_Factor_KeyControl");
                }
                /// <summary>
                /// [操作系(VX3000系用制御操作系)] 要因KIND値の取得を行います。
                /// </summary>
                /// <param name="value">要因値</param>
                /// <returns>値があれば要因KIND,値が存在しない場合はNone</returns>
                public static eKind getKind(Int32 value)
                {
                    eKind kind = eKind.None;

                    // A linear search over the defined values. For example, 1 gives Key and any
                    // undefined number gives None.
                    foreach (eKind vKind in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (Int32)vKind)
                        {
                            kind = vKind;
                            break;
                        }
                    }

                    return kind;
                }
                /// <summary>
                /// [操作系(VX3000系用制御操作系)] 要因部のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="kind">要因KIND値</param>
                /// <returns>要因部のView上の表示用文字列</returns>
                public static String build(Factor.eKind kind)
                {
                    String text = "";
                    try
                    {
                        if (kind != eKind.None) text = getString(ResString[kind]);
                    }
                    catch (Exception e)
                    {
                        // The logged tag reads "OperationCt" rather than this class's name, so log
                        // searches must use that text.
                        DetailLog.Write("HistoryDataBuilder.OperationCt.Factor.build() e=" + e);
                        throw e;
                    }

                    return text;
                }
            }
            /// <summary>
            /// [操作系（VX3000系用制御操作系）]端末、通信相手の表示用文字列生成部
            /// </summary>
            public static class Contents1
            {
                /// <summary>
                /// [操作系（VX3000系用制御操作系）]端末、通信相手のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="factor">要因</param>
                /// <param name="contents1">通信相手ID(Node)</param>
                /// <param name="contents2">カテゴリ番号</param>
                /// <returns>端末、通信相手のView上の表示用文字列</returns>
                public static String build(Factor.eKind factor, Int32 contents1, Int32 contents2)
                {
                    // Returns the empty string for every input, so records in this category show
                    // no terminal text.
                    return string.Empty;
                }
            }
            /// <summary>
            /// [操作系（VX3000系用制御操作系）]端末状態、要求状態の表示用文字列生成部
            /// </summary>
            public static class Contents2
            {
                /// <summary>
                /// [操作系（VX3000系用制御操作系）]端末状態、要求状態のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="factorKind">要因</param>
                /// <param name="value">端末状態値</param>
                /// <returns>端末状態、要求状態のView上の表示用文字列</returns>
                public static String build(Factor.eKind factorKind, Int32 value)
                {
                    String text = "";
                    try
                    {
                        // contents2 arrives as a zero-based index and is shown one-based. For
                        // example, 0 is shown as "(1)". Any factor other than the two cases gives
                        // empty text.
                        switch (factorKind)
                        {
                            case Factor.eKind.VolumeController:
                                // The resource text comes before the "({0})" suffix, so the number
                                // follows the label. check has already bounded value to
                                // 0..DataConst.MaxCtVol.
                                text = string.Format(ResourceServiceLib.Properties.Resources.UiLog_Contents2_Controller + "({0})", 1 + value);
                                break;
                            case Factor.eKind.Key:
                                text = string.Format(ResourceServiceLib.Properties.Resources.UiLog_Contents2_Key + "({0})", 1 + value);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000CT.Contents2.build() e=" + e);
                        throw e;
                    }
                    return text;
                }
            }
            /// <summary>
            /// [操作系（VX3000系用制御操作系）]詳細部の表示用文字列生成部
            /// </summary>
            public static class Detail
            {
                /// <summary>
                /// [操作系（VX3000系用制御操作系）] 詳細部の表示用文字列を生成します。
                /// </summary>
                /// <param name="factor">要因KIND</param>
                /// <param name="value">詳細値</param>
                /// <returns>詳細部のView上の表示用文字列</returns>
                public static String build(Factor.eKind factor, Int32 value)
                {
                    String text = "";

                    try
                    {
                        // Only VolumeController has detail text. Key and other factors return the
                        // empty string.
                        switch (factor)
                        {
                            case Factor.eKind.VolumeController:
                                // A value of -70 is shown as minus infinity. Any other value is
                                // printed as a signed integer with the decibel suffix, so -12
                                // gives "-12" followed by that suffix.
                                if (value == -70) text = "-" + ResourceServiceLib.Properties.Resources.UiCommon_Infinity;
                                else text = value.ToString("d") + ResourceServiceLib.Properties.Resources.UiCommon_Decibel;
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000CT.Detail.build() e=" + e);
                        throw e;
                    }
                    return text;
                }
            }
        }
        /// <summary>
        /// [操作系(VX3000PM系用制御操作系)] 本体、詳細部のView上の表示用の文字列生成クラス
        /// </summary>
        public static class OperationVX3000PM
        {
            /// <summary>
            /// [操作系（VX3000PM系用制御操作系）] 本体、詳細部のView上の表示用の文字列を生成します。
            /// </summary>
            /// <param name="type">データの種類</param>
            /// <param name="factorValue">要因</param>
            /// <param name="contents1Value">端末</param>
            /// <param name="contents2Value">端末状態</param>
            /// <param name="detailValue">詳細値</param>
            /// <returns>本体、詳細</returns>
            public static Contents build(HistoryDataBuilder.Type.eLogType type, Int32 factorValue, Int32 contents1Value, Int32 contents2Value, Int32 detailValue)
            {
                // Follows the audio-network pattern: the factor kind, then a detail kind derived
                // from it, then check, then the four builders.
                Contents result = new Contents();

                Factor.eKind factor = Factor.getKind(factorValue);
                Detail.eKind detail = Detail.getKind(factor, detailValue);

                // A rejected record gives null to the caller.
                if (!check(factor, contents1Value, contents2Value, detail)) return null;

                result.Factor = Factor.build(factor);
                result.Contents1 = Contents1.build(factor, contents1Value, contents2Value);
                result.Contents2 = Contents2.build(factor, contents1Value, contents2Value, detailValue);
                result.Detail = Detail.build(detail);

                return result;
            }
            /// <summary>
            /// [操作系(VX3000PM系用制御操作系)]要因、端末、通信相手の値確認を行います。
            /// </summary>
            /// <param name="factor">要因値</param>
            /// <param name="content1">端末値</param>
            /// <param name="contents2">端末状態値</param>
            /// <param name="detail">detail値</param>
            /// <returns>true:正常,false:異常</returns>
            private static Boolean check(Factor.eKind factor, Int32 content1, Int32 contents2, Detail.eKind detail)
            {
                // Both bounds are ControlInput, so only kind 0 passes. This rejects None, which is
                // 1 in this enum.
                if ((Int32)factor < (Int32)Factor.eKind.ControlInput || (Int32)factor > (Int32)Factor.eKind.ControlInput) return false;
                // A detail value other than exactly 0 or 1 gives None and is rejected here.
                if (detail == Detail.eKind.None) return false;

                return true;
            }
            /// <summary>
            /// [操作系（VX3000PM系用制御操作系）]本体部の表示用文字列生成部
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// [操作系（VX3000PM系用制御操作系）]本体部の要因KIND
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// None is 1 here rather than -1 as in the other enums. Code that compares
                    /// against eKind.None by name follows it, but code that assumes None is -1
                    /// would not.
                    /// </summary>
                    ControlInput, None = 1,
                }
                /// <summary>
                /// [操作系（VX3000PM系用制御操作系）] 要因KIND＊＊対応ResStirngコレクション
                /// </summary>
                private static Dictionary<eKind, String> ResString;
                /// <summary>
                /// 静的コンストラクタ
                /// </summary>
                static Factor()
                {
                    ResString = new Dictionary<eKind, String>();

                    ResString.Add(eKind.ControlInput, "UiLog_Factor_Control_input");
                }
                /// <summary>
                /// [操作系(VX3000PM系用制御操作系)] 要因KIND値の取得を行います。
                /// </summary>
                /// <param name="value">要因値</param>
                /// <returns>値があれば要因KIND,値が存在しない場合はNone</returns>
                public static eKind getKind(Int32 value)
                {
                    // Enum.IsDefined with an Int32 accepts 0 and 1. Raw 0 becomes ControlInput,
                    // raw 1 becomes None by its numeric value, and any other number such as 7
                    // returns None.
                    if (!(Enum.IsDefined(typeof(eKind), value))) return eKind.None;

                    return (eKind)value;
                }
                /// <summary>
                /// [操作系(VX3000PM系用制御操作系)] 要因部のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="kind">要因KIND値</param>
                /// <returns>要因部のView上の表示用文字列</returns>
                public static String build(Factor.eKind kind)
                {
                    String text = "";
                    try
                    {
                        // None is skipped, so only ControlInput reaches the dictionary.
                        if (kind != eKind.None) text = getString(ResString[kind]);
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000PM.Factor.build() e=" + e);
                        throw e;
                    }

                    return text;
                }
            }
            /// <summary>
            /// [操作系（VX3000PM系用制御操作系）]端末、通信相手の表示用文字列生成部
            /// </summary>
            public static class Contents1
            {
                /// <summary>
                /// [操作系（VX3000PM系用制御操作系）]端末、通信相手のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="factor">要因</param>
                /// <param name="contents1">通信相手ID(Node)</param>
                /// <param name="contents2">カテゴリ番号</param>
                /// <returns>端末、通信相手のView上の表示用文字列</returns>
                public static String build(Factor.eKind factor, Int32 contents1, Int32 contents2)
                {
                    // Returns the empty string for every input.
                    return string.Empty;
                }
            }
            /// <summary>
            /// [操作系（VX3000PM系用制御操作系）]端末状態、要求状態の表示用文字列生成部
            /// </summary>
            public static class Contents2
            {
                /// <summary>
                /// [操作系（VX3000PM系用制御操作系）]端末状態、要求状態のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="factor">要因</param>
                /// <param name="contents1">通信相手ID(Node)</param>
                /// <param name="contents2">カテゴリ番号</param>
                /// <param name="detail">詳細部の値</param>
                /// <returns>端末状態、要求状態のView上の表示用文字列</returns>
                public static String build(Factor.eKind factor, Int32 contents1, Int32 contents2, Int32 detail)
                {
                    String text = string.Empty;
                    try
                    {
                        // Only ControlInput produces text. The terminal number is the zero-based
                        // contents2 plus one, so 0 is shown as "(1)".
                        if (factor == Factor.eKind.ControlInput)
                        {
                            text = string.Format(ResourceServiceLib.Properties.Resources.UiLog_Contents2_Terminal + "({0})", 1 + contents2);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000PM.Contents2.build() e=" + e);
                        throw e;
                    }
                    return text;
                }
            }
            /// <summary>
            /// [操作系（VX3000PM系用制御操作系）]本体部の表示用文字列生成部
            /// </summary>
            public static class Detail
            {
                /// <summary>
                /// Break is 0 and Make is 1, which happen to equal the raw values getKind accepts.
                /// None is -1.
                /// </summary>
                public enum eKind
                {
                    Break, Make, None = -1
                }
                /// <summary>
                /// Holds resource key names for Break and Make. It is filled in the static
                /// constructor.
                /// </summary>
                private static Dictionary<eKind, string> ResString;
                static Detail()
                {
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.Break, "UiLog_Detail_Break");
                    ResString.Add(eKind.Make, "UiLog_Detail_Make");
                }
                /// <summary>
                /// [操作系（VX3000PM系用制御操作系）]本体部の部KINDを取得します。
                /// </summary>
                /// <param name="value">詳細の値</param>
                /// <returns>詳細部のKIND値</returns>
                public static eKind getKind(Factor.eKind factor, Int32 value)
                {
                    eKind kind = eKind.None;

                    switch (factor)
                    {
                        case Factor.eKind.ControlInput:
                            // Exact comparisons with no masking, unlike the audio-network detail.
                            // For example, 0x0101 gives None, and check then rejects the record.
                            if (value == 0) kind = eKind.Break;
                            else if (value == 1) kind = eKind.Make;
                            break;
                    }

                    return kind;
                }
                /// <summary>
                /// [操作系（VX3000PM系用制御操作系）」遠隔制御の本体部のView上の表示用文字列を生成します。
                /// </summary>
                /// <param name="kind">要因KIND</param>
                /// <returns>本体部のView上の表示用文字列</returns>
                public static string build(eKind kind)
                {
                    String text = "";
                    try
                    {
                        // None is skipped, so only Break and Make reach the dictionary.
                        if (kind != eKind.None) text = getString(ResString[kind]);
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000PM.Detail.build() e=" + e);
                        throw e;
                    }
                    return text;
                }
            }
        }
        /// <summary>
        /// [動作系(システム)] 本体、詳細部のView上の表示用の文字列生成クラス
        /// </summary>
        public static partial class BehaviorSystem
        {
            /// <summary>
            /// [動作系(システム)] 本体、詳細部のView上の表示用の文字列を生成します。
            /// </summary>
            /// <param name="type">データの種類</param>
            /// <param name="factorValue">要因</param>
            /// <param name="contents1Value">端末</param>
            /// <param name="contents2Value">端末状態</param>
            /// <param name="detailValue">詳細値</param>
            /// <returns>本体、詳細</returns>
            public static Contents build(HistoryDataBuilder.Type.eLogType type, Int32 factorValue, Int32 contents1Value, Int32 contents2Value, Int32 detailValue)
            {
                // Unlike the other categories, a Contents1 kind is also derived, and most
                // Contents1 text is decoded here directly from the raw contents1Value.
                Contents result = new Contents();

                // The order matters: the Contents1 kind depends on the factor, and the Detail kind
                // depends on both the factor and the Contents1 kind.
                BehaviorSystem.Factor.eKind factor = Factor.getKind(factorValue);
                BehaviorSystem.Contents1.eKind content1 = Contents1.getKind(factor, contents1Value);
                BehaviorSystem.Detail.eKind detail = Detail.getKind(factor, content1, detailValue);

                // check sees both derived kinds and the raw contents values. A rejection gives
                // null.
                if (!check(factor, content1, contents1Value, contents2Value, detail)) return null;

                result.Factor = Factor.build(factor);
                // The listed factors decode contents1Value bit fields directly. All other factors
                // use the text for the derived Contents1 kind.
                switch (factor)
                {
                    case Factor.eKind.Vox:
                        // Bit 15 adds the PM address label in front. Bits 0 to 14 are a zero-based
                        // input number shown one-based. For example, 0x8002 gives the PM label, a
                        // space, the input label and "(3)".
                        Boolean bOut = (contents1Value & 0x8000) != 0;
                        Int32 cnt = (contents1Value & 0x7FFF);
                        // When bit 15 is clear, {0} is empty, so the text begins with the space
                        // from the format string.
                        result.Contents1 = string.Format("{0} " + ResourceServiceLib.Properties.Resources.UiLog_Contents2_Input + "({1})",
                            bOut ? ResourceServiceLib.Properties.Resources.UiLog_Address_PM : string.Empty,
                            1 + cnt);
                        break;
                        //ゾーン音量調整操作 ゾーンのみ  AddressオクテットVに{1}を設定する。
                        //ゾーンボリューム調整操作（所在ゾーンのみ） VX-3000は親機共通で、出力ゾーンは同一出力ゾーン内の端末からオクテットセットする。。
                    case Factor.eKind.ZoneVolumeAdj_Pulse:
                    case Factor.eKind.ZoneVolumeAdj_Level:
                        // With bit 15 clear, the value describes a single zone: bits 8 to 15 are
                        // the node id, bit 7 adds the ZoneB suffix and bits 0 to 6 are a
                        // zero-based output number.
                        if ((contents1Value & 0x8000) == 0)
                        {
                            Int32 nodeId = ((contents1Value >> 8) & 0xFF);
                            Int32 outNo = (contents1Value & 0x7F) + 1;
                            // For example, 0x0583 gives node 5 and output (0x83 & 0x7F) + 1 = 4
                            // with the ZoneB suffix, because bit 7 is set.
                            String strZone = outNo + (((contents1Value & 0x80) != 0) ? ResourceServiceLib.Properties.Resources.UiCommon_ZoneB : string.Empty);
                            result.Contents1 = String.Format(ResourceServiceLib.Properties.Resources.UiLog_Contents_SingleZoneInfo, nodeId, strZone);
                        }
                        else
                        {
                            // With bit 15 set, the low 11 bits are a zero-based pattern number.
                            // For example, 0x8004 shows "(5)".
                            result.Contents1 = String.Format(ResourceServiceLib.Properties.Resources.UiLog_Contents2_Pattern_number + "({0})", 1 + (contents1Value & 0x7FF));
                        }
                        break;
                    // メッセージ再生操作 ID未・ID・VXRm接続ＩＤ
                    case Factor.eKind.AnyCin:
                        // The low 14 bits hold the id, and the top two bits of the 16-bit field
                        // choose the label form.
                        Int32 cinID = contents1Value & 0x3FFF;
                        // 0x8000 selects the PM id form. 0xC000 selects the VxRm form, which also
                        // shows contents2Value. 0x0000 and 0x4000 both fall to the VX id form. For
                        // example, 0xC00A passes id 10 together with contents2Value.
                        switch (contents1Value & 0xC000)
                        {
                            case 0x8000:
                                result.Contents1 = String.Format("{0}({1})", ResourceServiceLib.Properties.Resources.UiLog_PMID, cinID);
                                break;
                            case 0xC000:
                                result.Contents1 = string.Format(ResourceServiceLib.Properties.Resources.UiCommon_VxRm, cinID, contents2Value);
                                break;
                            default:
                                result.Contents1 = String.Format("{0}({1})", ResourceServiceLib.Properties.Resources.UiLog_VXID, cinID);
                                break;
                        }
                        break;
                    //AnyCin以外はそのまま
                    case Factor.eKind.AnyCout:
                        // The whole contents1Value is used without masking and is shown one-based.
                        // For example, 2 shows "(3)".
                        result.Contents1 = String.Format(ResourceServiceLib.Properties.Resources.UiLog_Contents2_Pattern_number + "({0})", 1 + contents1Value);
                        break;

                    //入力音量調整(ゾーンボリューム調整操作 端末監視)
                    case Factor.eKind.InputVolumeAdj_Pulse:
                    case Factor.eKind.InputVolumeAdj_Level:
                    case Factor.eKind.EmergencyWarningSignal:
                        // Bit 15 selects the PM input format over the general one.
                        bool bSigPM = (contents1Value & 0x8000) != 0;
                        // Clearing bit 15 before shifting means the first argument holds only bits
                        // 8 to 14. The second argument is the low byte plus one. For example,
                        // 0x8203 uses the PM format with 2 and 4.
                        int inputCout = (contents1Value & 0x7FFF);
                        result.Contents1 = String.Format(bSigPM ? 
                            ResourceServiceLib.Properties.Resources.UiLog_Contents2_O12_GeneralBroadcastPmInput : ResourceServiceLib.Properties.Resources.UiLog_Contents2_O12_GeneralBroadcastInput
                            , (inputCout >> 8) & 0xFF, (inputCout & 0xFF) + 1);
                        break;
                    //CinのIN1.2
                    case Factor.eKind.EmergencyAcknowledge:
                        // -1 stands for the whole system at once. Otherwise the high byte and the
                        // low byte are printed, with the low byte not incremented, unlike the
                        // input formats above.
                        result.Contents1 = (contents1Value == -1) ? ResourceServiceLib.Properties.Resources.UiLog_Contents1_SystemAllAtOnce : String.Format(ResourceServiceLib.Properties.Resources.UiLog_Contents2_O12_AuxInput, (contents1Value >> 8) & 0xFF, contents1Value & 0xFF);
                        break;
                    default:
                        // Factors without a bit-field layout here take the text for the Contents1
                        // kind derived above.
                        result.Contents1 = Contents1.build(content1);
                        break;
                }
                // Contents2 receives both derived kinds and all three raw values. Detail gets its
                // kind plus the raw detailValue.
                result.Contents2 = Contents2.build(factor, content1, contents1Value, contents2Value, detailValue);
                result.Detail = Detail.build(detail, detailValue);

                return result;
            }
        }
    }
}
