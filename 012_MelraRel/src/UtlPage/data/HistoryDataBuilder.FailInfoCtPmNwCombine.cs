/*
 * Converts the raw integer fields of a failure-history record (factor, contents 1, contents 2 and
 * detail) into display text for several record groups nested in HistoryDataBuilder. In the
 * VX3000/CT, VX3000/PM, audio-network and system-combine groups, build works in a fixed order. It
 * resolves the factor code first, then uses that factor to resolve the contents-1 code, then
 * resolves the detail code, and then runs a private combination check. Only a record that passes
 * the check gets a filled Contents object; any other record yields null. Each nested kind class
 * pairs an enum, whose None member is pinned to DataConst.UnDefine, with a getKind that maps raw
 * codes to kinds and a build that turns a kind into text, mostly by passing a resource key to
 * HistoryDataBuilder.getString.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using ResourceServiceLib.Properties;
using DataClass;

namespace MelraRel.UtlPage.data
{
    public partial class HistoryDataBuilder
    {
        #region IM-データ

        /// <summary>
        /// IM-データ
        /// </summary>
        public static partial class FailInfoIm
        {
            #region 内容１

            /// <summary>
            /// 内容１
            /// </summary>
            public static partial class Contents1
            {
                /// <summary>
                /// 内容１
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// Members take implicit values 0 to 4 in declaration order, so inserting or
                    /// reordering entries shifts every raw code that follows. The build method
                    /// below turns a kind into text through the ResString key table.
                    /// </summary>
                    FaultInternalCommunication,     //  0: 内部通信異常
                    FaultInternalPowerError,        //  1: 内部電源異常
                    FaultSPLineError,               //  2: SPライン異常
                    FaultConnection,                //  3: 異常な接続
                    FaultModel,                     //  4: 機種異常

                    /// <summary>
                    /// None is pinned to DataConst.UnDefine and marks a code that was not
                    /// recognised. build treats it as "no text" rather than looking it up.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 内容１の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty string is the result for None, so a caller gets "" rather than
                    // null when the kind was not recognised.
                    string resStr = "";

                    try
                    {
                        // Skipping None means the key table never needs an entry for it. Any other
                        // kind that has no entry makes the dictionary indexer throw
                        // KeyNotFoundException, which the catch below logs and rethrows.
                        if (kind != eKind.None)
                        {
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // The message carries the full nested class path so the log shows which of
                        // the many near-identical build methods failed. The exception then goes
                        // back to the caller, and build does not return a fallback string.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoIm.Contents1.build() e=" + e);
                        throw e;
                    }

                    // Holds either the text for a known kind or the empty default.
                    return resStr;
                }
            }

            #endregion

            #region 状態

            /// <summary>
            /// 状態
            /// </summary>
            public static class Detail
            {
                /// <summary>
                /// 状態
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// restoration is 0 and Occurrence is 1. getKind matches raw codes against
                    /// these numeric values, so the declared order is the wire mapping.
                    /// </summary>
                    restoration,    //  0: 復旧
                    Occurrence,     //  1: 発生

                    /// <summary>
                    /// The not-recognised marker, shared in value with every other None in this
                    /// class through DataConst.UnDefine.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 状態コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //状態
                    { eKind.restoration,    "UiLog_Detail_restoration" },
                    { eKind.Occurrence,     "UiLog_Detail_Occurrence" },
                };

                /// <summary>
                /// 状態の種類を取得
                /// </summary>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(int value)
                {
                    // Stays None when the loop finds no member with the same numeric value.
                    eKind kind = eKind.None;

                    // Enum.GetValues also yields None, so a raw value equal to DataConst.UnDefine
                    // resolves to None just as an unmatched code does. For example, value 1
                    // matches Occurrence on the second pass and the loop stops.
                    foreach (eKind item in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)item)
                        {
                            // The first member whose underlying int equals the raw value wins.
                            // With distinct enum values there is at most one match.
                            kind = item;
                            break;
                        }
                    }

                    // The caller must treat None as "unknown". build and the combination checks
                    // rely on this sentinel rather than on an exception.
                    return kind;
                }

                /// <summary>
                /// 状態の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // An empty default, so a None kind yields "" without a table lookup.
                    string resStr = "";

                    try
                    {
                        // Only kinds other than None are looked up. Both restoration and
                        // Occurrence have entries in ResString, so either one resolves to a key.
                        if (kind != eKind.None)
                        {
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with this class's path and rethrows, so a failed lookup still
                        // reaches the caller.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoIm.Detail.build() e=" + e);
                        throw e;
                    }

                    // The resolved text, or "" for None.
                    return resStr;
                }
            }

            #endregion
        }

        #endregion

        #region VX3000/CT-データ

        /// <summary>
        /// VX3000/CT-データ
        /// </summary>
        public static class FailInfoVX3000CT
        {
            /// <summary>
            /// 種類
            /// </summary>
            /// <param name="type"></param>
            /// <param name="factorValue"></param>
            /// <param name="contents1Value"></param>
            /// <param name="contents2Value"></param>
            /// <param name="detailValue"></param>
            /// <returns></returns>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue)
            {
                // The result object is created up front but filled only after the combination
                // check passes. On failure it is dropped and null is returned, so every caller
                // must handle null.
                Contents ct = new Contents();

                // Factor is resolved first because Contents1.getKind interprets the contents-1
                // code relative to the factor. Detail resolves on its own.
                Factor.eKind factorKind = Factor.getKind(factorValue);
                Contents1.eKind content1Kind = Contents1.getKind(factorKind, contents1Value);
                Detail.eKind detailKind = Detail.getKind(detailValue);

                // Raw codes that map to a valid kind can still form a combination this group does
                // not accept. Such a record is rejected as a whole.
                if (!check(factorKind, content1Kind, contents2Value, detailKind))
                {
                    // A null result means the record does not belong to this group's known
                    // combinations, not that a lookup failed.
                    return null;
                }

                // Only the factor, contents-1 and detail texts are set here; the Contents2
                // property of ct is not assigned. Each build can throw KeyNotFoundException, which
                // propagates after being logged.
                ct.Factor = Factor.build(factorKind);
                ct.Contents1 = Contents1.build(content1Kind);
                ct.Detail = Detail.build(detailKind);

                return ct;
            }

            /// <summary>
            /// 組合せチェック
            /// </summary>
            /// <param name="factor"></param>
            /// <param name="content1"></param>
            /// <param name="contents2"></param>
            /// <param name="detail"></param>
            /// <returns></returns>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents2, Detail.eKind detail)
            {
                // The only accepted record has factor code 0 (VX_LINK), contents-1 code 0
                // (FaultConnection) and a detail code of 0 or 1. For example, (0, 0, x, 1) passes,
                // while (0, 1, x, 1) fails because contents 1 resolves to None.
                if ((factor == Factor.eKind.VX_LINK) &&
                    (content1 == Contents1.eKind.FaultConnection) &&
                    (detail != Detail.eKind.None))
                {
                    // All three conditions hold, so build goes on to fill the texts.
                    return true;
                }

                // Any other combination, including any field left as None, is rejected.
                return false;
            }

            #region 要因

            /// <summary>
            /// 要因
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// 要因
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// VX_LINK is the only factor, at raw code 0.
                    /// </summary>
                    VX_LINK,                //  0: VXリンク

                    /// <summary>
                    /// Returned by getKind for every factor code other than 0.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 要因コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //要因
                    { eKind.VX_LINK,        "UiLog_Factor_VX_LINK" },
                };

                /// <summary>
                /// 要因の種類を取得
                /// </summary>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(int value)
                {
                    // Default result when no member's value equals the raw code.
                    eKind kind = eKind.None;

                    // Walks every declared member, None included, and compares numeric values. Raw
                    // 0 gives VX_LINK, and everything else gives None.
                    foreach (eKind item in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)item)
                        {
                            // The first match is taken and the loop exits.
                            kind = item;
                            break;
                        }
                    }

                    // None signals an unknown factor. check then rejects the record.
                    return kind;
                }

                /// <summary>
                /// 要因の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default used when kind is None.
                    string resStr = "";

                    try
                    {
                        // None is skipped so that ResString needs entries only for real factors.
                        if (kind != eKind.None)
                        {
                            // The resource key for the kind goes to HistoryDataBuilder.getString,
                            // and its result becomes the display text.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with this class path before rethrowing to the caller.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoVX3000CT.Factor.build() e=" + e);
                        throw e;
                    }

                    // The factor text, or "" for None.
                    return resStr;
                }
            }

            #endregion

            #region 内容１

            /// <summary>
            /// 内容１
            /// </summary>
            public static class Contents1
            {
                /// <summary>
                /// 内容１
                /// </summary>
                public enum eKind
                {
                    //要因[VXリンク]
                    FaultConnection,        //  0: 異常な接続

                    /// <summary>
                    /// The not-recognised marker for contents 1 in this group.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 内容１コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //要因[VXリンク]
                    { eKind.FaultConnection,    "UiLog_Contents1_AbnormalConnection" },
                };

                /// <summary>
                /// 内容１の種類を取得
                /// </summary>
                /// <param name="factorKind"></param>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    // Stays None unless the factor/value pair below matches.
                    eKind kind = eKind.None;

                    try
                    {
                        // The switch has no default, so any factor other than VX_LINK (including
                        // None) leaves the kind at None.
                        switch (factorKind)
                        {
                            case Factor.eKind.VX_LINK:  //VXリンク
                                // Under VX_LINK only raw code 0 is meaningful. For example, value
                                // 1 leaves kind as None, and check then rejects the record.
                                if (value == 0)
                                {
                                    kind = eKind.FaultConnection; //異常な接続
                                }
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoVX3000CT.Contents1.getKind() e=" + e);
                        throw e;
                    }

                    // The resolved contents-1 kind, which depends on both the factor and the raw
                    // code.
                    return kind;
                }

                /// <summary>
                /// 内容１の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default for None.
                    string resStr = "";

                    try
                    {
                        // A lookup happens only for a recognised kind, so ResString needs no None
                        // entry.
                        if (kind != eKind.None)
                        {
                            // FaultConnection's resource key is passed to getString, and the
                            // result becomes the text.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path, then rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoVX3000CT.Contents1.build() e=" + e);
                        throw e;
                    }

                    // The contents-1 text, or "".
                    return resStr;
                }
            }

            #endregion

            #region 状態

            /// <summary>
            /// 状態
            /// </summary>
            public static class Detail
            {
                /// <summary>
                /// 状態
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// Raw code 0 maps to restoration and 1 to Occurrence, because getKind compares
                    /// the raw value with these numeric values.
                    /// </summary>
                    restoration,    //  0: 復旧
                    Occurrence,     //  1: 発生

                    /// <summary>
                    /// Returned for any detail code other than 0 or 1. check treats it as invalid.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 状態コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //状態
                    { eKind.restoration,    "UiLog_Detail_restoration" }, 
                    { eKind.Occurrence,     "UiLog_Detail_Occurrence" }, 
                };

                /// <summary>
                /// 状態の種類を取得
                /// </summary>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(int value)
                {
                    // Default when nothing matches.
                    eKind kind = eKind.None;

                    // Every member is compared by numeric value, None included. For example, raw 0
                    // resolves to restoration.
                    foreach (eKind item in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)item)
                        {
                            // Takes the matching member and stops searching.
                            kind = item;
                            break;
                        }
                    }

                    // Returns the kind, or None for an unrecognised code.
                    return kind;
                }

                /// <summary>
                /// 状態の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default for None.
                    string resStr = "";

                    try
                    {
                        // Looks up only recognised kinds. Both entries exist in ResString.
                        if (kind != eKind.None)
                        {
                            // Resolves the resource key through getString.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with this nested class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoVX3000Ct.Detail.build() e=" + e);
                        throw e;
                    }

                    // The detail text, or "".
                    return resStr;
                }
            }

            #endregion
        }

        #endregion

        #region VX3000/PM-データ

        /// <summary>
        /// VX3000/PM-データ
        /// </summary>
        public static partial class FailInfoVX3000PM
        {
            /// <summary>
            /// 種類
            /// </summary>
            /// <param name="type"></param>
            /// <param name="factorValue"></param>
            /// <param name="contents1Value"></param>
            /// <param name="contents2Value"></param>
            /// <param name="detailValue"></param>
            /// <returns></returns>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue)
            {
                // Same flow as the CT group: ct is filled only if check passes, and null is
                // returned otherwise.
                Contents ct = new Contents();

                // Factor must resolve before Contents1.getKind, which needs it to read the
                // contents-1 code.
                Factor.eKind factorKind = Factor.getKind(factorValue);
                Contents1.eKind content1Kind = Contents1.getKind(factorKind, contents1Value);
                // The detail code is resolved on its own, from the raw value alone.
                Detail.eKind detailKind = Detail.getKind(detailValue);

                // The raw contents2Value goes to check as well, because the PM unicast error case
                // is validated on the VX and PM numbers packed into it.
                if (!check(factorKind, content1Kind, contents2Value, detailKind))
                {
                    // Null means an unaccepted combination, for example a PM number out of range.
                    return null;
                }

                ct.Factor = Factor.build(factorKind);
                ct.Contents1 = Contents1.build(content1Kind);
                // This is the only build in this group that also fills Contents2. It receives both
                // kinds plus the raw packed value.
                ct.Contents2 = Contents2.build(factorKind, content1Kind, contents2Value);
                ct.Detail = Detail.build(detailKind);

                // A fully filled Contents for an accepted record.
                return ct;
            }

            /// <summary>
            /// 組合せチェック
            /// </summary>
            /// <param name="factor"></param>
            /// <param name="content1"></param>
            /// <param name="contents2"></param>
            /// <param name="detail"></param>
            /// <returns></returns>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents2, Detail.eKind detail)
            {
                // Every accepted combination requires factor code 0. Any other factor falls
                // through to false.
                if( factor == Factor.eKind.VX_LINK )
                {
                    switch( content1 )
                    {
                        // A connection fault is accepted whenever the detail code resolved.
                        // contents2 is not examined in this case.
                        case Contents1.eKind.FaultConnection:       // 0: 異常な接続
                            if( detail != Detail.eKind.None )
                            {
                                return true;
                            }
                            break;

                        // A PM unicast error is validated only on the two numbers packed in
                        // contents2. The detail kind is not checked in this case.
                        case Contents1.eKind.PmUnicastError:        // 1: PM個別エラー
                            //---------------
                            // コンテンツ2
                            //---------------
                            int vxNoValue = ( contents2 >> 8  ) & 0xff;   // VX#情報
                            // The low byte holds the PM number and the second byte the VX unit
                            // number; higher bits are dropped by the masks. For example, contents2
                            // = 0x0203 gives VX 2 and PM 3, and 0x10203 decodes the same way.
                            int pmValue   = ( contents2 >> 0  ) & 0xff;   //   PM局補情報

                            // Both numbers are non-negative after masking, so only the upper
                            // bounds need checking, and each is exclusive. A VX number equal to
                            // DataConst.MaxVxUnit fails.
                            if( vxNoValue < DataConst.MaxVxUnit && pmValue < DataConst.MaxPm )
                            {
                                // Both packed numbers are in range, so the record is accepted.
                                return true;
                            }
                            break;
                    }
                }

                // Reached for any other factor, for a contents-1 of None, or for out-of-range
                // packed numbers.
                return false;
            }

            #region 要因

            /// <summary>
            /// 要因
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// 要因
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// VX_LINK is the only factor here, at raw code 0.
                    /// </summary>
                    VX_LINK,                //  0: VXリンク

                    /// <summary>
                    /// Returned for any other factor code.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 要因コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //要因
                    { eKind.VX_LINK,        "UiLog_Factor_VX_LINK" },
                };

                /// <summary>
                /// 要因の種類を取得
                /// </summary>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(int value)
                {
                    // Default when no member matches.
                    eKind kind = eKind.None;

                    // Compares the raw code with each member's numeric value, None included.
                    foreach (eKind item in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)item)
                        {
                            // The first match wins and the loop stops.
                            kind = item;
                            break;
                        }
                    }

                    // None means an unknown factor, which check rejects.
                    return kind;
                }

                /// <summary>
                /// 要因の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default for None.
                    string resStr = "";

                    try
                    {
                        // None is excluded from the ResString lookup.
                        if (kind != eKind.None)
                        {
                            // Resolves the key through getString.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoVX3000PM.Factor.build() e=" + e);
                        throw e;
                    }

                    // The factor text, or "".
                    return resStr;
                }
            }

            #endregion

            #region 内容１

            /// <summary>
            /// 内容１
            /// </summary>
            public static class Contents1
            {
                /// <summary>
                /// 内容１
                /// </summary>
                public enum eKind
                {
                    //要因[VXリンク]
                    FaultConnection,        //  0: 異常な接続
                    /// <summary>
                    /// PmUnicastError is raw code 1 under VX_LINK, and it is the case whose
                    /// contents 2 carries packed VX and PM numbers.
                    /// </summary>
                    PmUnicastError,         //  1: PM個別エラー

                    /// <summary>
                    /// The marker for a factor/value pair that does not map.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 内容１コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //要因[VXリンク]
                    { eKind.FaultConnection,    "UiLog_Contents1_AbnormalConnection" }, 
                    { eKind.PmUnicastError,     "UiLog_Contents1_PMUnicastError" }, 
                };

                /// <summary>
                /// 内容１の種類を取得
                /// </summary>
                /// <param name="factorKind"></param>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    // Stays None unless the factor and value match below.
                    eKind kind = eKind.None;

                    try
                    {
                        // The switch has no default, so a factor of None leaves the kind at None
                        // whatever the raw value.
                        switch (factorKind)
                        {
                            case Factor.eKind.VX_LINK:  //VXリンク
                                // Raw 0 maps to FaultConnection and raw 1 to PmUnicastError. Any
                                // other value, such as 2, leaves None.
                                switch (value)
                                {
                                    case 0: kind = eKind.FaultConnection;   break; //異常な接続
                                    case 1: kind = eKind.PmUnicastError;    break; //PM個別エラー
                                }
                                break;
                        }
                       
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoVX3000PM.Contents1.getKind() e=" + e);
                        throw e;
                    }

                    // The kind, read relative to the factor.
                    return kind;
                }

                /// <summary>
                /// 内容１の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default for None.
                    string resStr = "";

                    try
                    {
                        // Only recognised kinds are looked up, and both have entries in ResString.
                        if (kind != eKind.None)
                        {
                            // Resolves the key through getString.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoVX3000PM.Contents1.build() e=" + e);
                        throw e;
                    }

                    // The contents-1 text, or "".
                    return resStr;
                }
            }

            #endregion
        }

        #endregion


        #region ALM情報/情報漏洩予兆

        /// <summary>
        /// ALM情報/情報漏洩予兆-データ
        /// </summary>
        public static class FailInfoAudioNw
        {
            /// <summary>
            /// 種類
            /// </summary>
            /// <param name="type"></param>
            /// <param name="factorValue"></param>
            /// <param name="contents1Value"></param>
            /// <param name="contents2Value"></param>
            /// <param name="detailValue"></param>
            /// <returns></returns>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue)
            {
                // Same flow as the other groups: a null result for an unaccepted combination, and
                // a filled Contents otherwise.
                Contents ct = new Contents();

                // Factor is resolved first because Contents1.getKind depends on it.
                Factor.eKind factorKind = Factor.getKind(factorValue);
                Contents1.eKind content1Kind = Contents1.getKind(factorKind, contents1Value);
                Detail.eKind detailKind = Detail.getKind(detailValue);

                // Validates the resolved kinds before any text is built.
                if (!check(factorKind, content1Kind, contents2Value, detailKind))
                {
                    return null;
                }

                // Only the factor, contents-1 and detail texts are set; Contents2 is not assigned
                // here.
                ct.Factor = Factor.build(factorKind);
                ct.Contents1 = Contents1.build(content1Kind);
                ct.Detail = Detail.build(detailKind);

                // A filled Contents for an accepted record.
                return ct;
            }

            /// <summary>
            /// 組合せチェック
            /// </summary>
            /// <param name="factor"></param>
            /// <param name="content1"></param>
            /// <param name="contents2"></param>
            /// <param name="detail"></param>
            /// <returns></returns>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents2, Detail.eKind detail)
            {
                // Contents 1 resolves to something other than None only for factor Communication
                // with raw code 0, so this accepts exactly (0, 0, any, 0 or 1).
                if ((factor == Factor.eKind.Communication) &&
                    (content1 != Contents1.eKind.None) &&
                    (detail != Detail.eKind.None))
                {
                    // All conditions hold, so build fills the texts.
                    return true;
                }

                // Any other combination is rejected.
                return false;
            }

            #region 要因

            /// <summary>
            /// 要因
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// 要因
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// Communication is the only factor, at raw code 0.
                    /// </summary>
                    Communication,      //  0: 通信
                    /// <summary>
                    /// Returned for any other factor code.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 要因コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //要因
                    { eKind.Communication,      "UiLog_Factor_Communication" }, 
                };

                /// <summary>
                /// 要因の種類を取得
                /// </summary>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(int value)
                {
                    // Default when no member matches.
                    eKind kind = eKind.None;

                    // Compares the raw code with each member's numeric value, None included.
                    foreach (eKind item in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)item)
                        {
                            // The first match wins and the loop stops.
                            kind = item;
                            break;
                        }
                    }

                    // None means the factor was not recognised.
                    return kind;
                }

                /// <summary>
                /// 要因の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default for None.
                    string resStr = "";

                    try
                    {
                        // None is skipped so no key is needed for it.
                        if (kind != eKind.None)
                        {
                            // Resolves the resource key through getString.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoAudioNw.Factor.build() e=" + e);
                        throw e;
                    }

                    // The factor text, or "".
                    return resStr;
                }
            }

            #endregion

            #region 内容１

            /// <summary>
            /// 内容１
            /// </summary>
            public static class Contents1
            {
                /// <summary>
                /// 内容１
                /// </summary>
                public enum eKind
                {
                    //要因[通信]
                    AbnormalConnection,         //  0: 異常な接続

                    /// <summary>
                    /// The marker for an unmapped factor/value pair.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 内容１コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //要因[通信]
                    { eKind.AbnormalConnection, "UiLog_Contents1_AbnormalConnection" }, 
                };

                /// <summary>
                /// 内容１の種類を取得
                /// </summary>
                /// <param name="factorKind"></param>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    // Stays None unless the pair matches.
                    eKind kind = eKind.None;

                    try
                    {
                        // There is no default branch, so a factor other than Communication leaves
                        // None.
                        switch (factorKind)
                        {
                            case Factor.eKind.Communication:    //通信
                                // Under Communication only raw code 0 maps. For example, raw 1
                                // leaves None, and check rejects the record.
                                if (value == 0)
                                {
                                    kind = eKind.AbnormalConnection; //異常な接続
                                }
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoAudioNw.Contents1.getKind() e=" + e);
                        throw e;
                    }

                    // The kind, or None.
                    return kind;
                }

                /// <summary>
                /// 内容１の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default for None.
                    string resStr = "";

                    try
                    {
                        // Looks up only recognised kinds.
                        if (kind != eKind.None)
                        {
                            // Resolves the key through getString.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoAudioNw.Contents1.build() e=" + e);
                        throw e;
                    }

                    // The contents-1 text, or "".
                    return resStr;
                }
            }

            #endregion

            #region 状態

            /// <summary>
            /// 状態
            /// </summary>
            public static class Detail
            {
                /// <summary>
                /// 状態
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// Raw 0 is restoration and raw 1 is Occurrence, matched by numeric value in
                    /// getKind.
                    /// </summary>
                    restoration,    //  0: 復旧
                    Occurrence,     //  1: 発生

                    /// <summary>
                    /// Returned for any other detail code.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 状態コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //状態
                    { eKind.restoration,    "UiLog_Detail_restoration" },
                    { eKind.Occurrence,     "UiLog_Detail_Occurrence" },
                };

                /// <summary>
                /// 状態の種類を取得
                /// </summary>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(int value)
                {
                    // Default when no member matches.
                    eKind kind = eKind.None;

                    // Compares the raw code with each member's numeric value, None included.
                    foreach (eKind item in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)item)
                        {
                            // The first match wins and the loop stops.
                            kind = item;
                            break;
                        }
                    }

                    // None marks an unknown detail code, which check rejects.
                    return kind;
                }

                /// <summary>
                /// 状態の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default for None.
                    string resStr = "";

                    try
                    {
                        // Looks up only recognised kinds.
                        if (kind != eKind.None)
                        {
                            // Resolves the key through getString.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoAudioNw.Detail.build() e=" + e);
                        throw e;
                    }

                    // The detail text, or "".
                    return resStr;
                }
            }

            #endregion

        }

        #endregion


        #region システム完成品/情報漏洩予兆

        /// <summary>
        /// システム完成品-データ
        /// </summary>
        public static class FailInfoSystemCombine
        {
            /// <summary>
            /// 種類
            /// </summary>
            /// <param name="type"></param>
            /// <param name="factorValue"></param>
            /// <param name="contents1Value"></param>
            /// <param name="contents2Value"></param>
            /// <param name="detailValue"></param>
            /// <returns></returns>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue)
            {
                // Filled only if check passes; null is returned otherwise, as in the other groups.
                Contents ct = new Contents();

                // Factor decides how both the contents-1 and the detail codes are read, so it is
                // resolved first.
                Factor.eKind factorKind = Factor.getKind(factorValue);
                // Under FailurePattern this always yields Pattern, so the raw value's range is
                // enforced by check rather than here.
                Contents1.eKind content1Kind = Contents1.getKind(factorKind, contents1Value);
                // Unlike the other groups, Detail.getKind takes the factor, because the same raw
                // codes 0 and 1 mean restoration/occurrence for Communication but OFF/ON for a
                // failure pattern.
                Detail.eKind detailKind = Detail.getKind(factorKind, detailValue);

                // The raw contents1Value is passed as well, because the Pattern kind says nothing
                // about whether the pattern number is in range.
                if (!check(factorKind, content1Kind, contents1Value, contents2Value, detailKind))
                {
                    // Null means an unaccepted combination, for example a pattern number above
                    // AppConst.FailurePatternMax.
                    return null;
                }

                ct.Factor = Factor.build(factorKind);
                // The raw contents1Value is passed along so that a failure pattern can show its
                // number in the text.
                ct.Contents1 = Contents1.build(content1Kind, contents1Value);
                // The detail text, which for a failure pattern is OFF or ON.
                ct.Detail = Detail.build(detailKind);

                // A filled Contents for an accepted record.
                return ct;
            }

            /// <summary>
            /// 組合せチェック
            /// </summary>
            /// <param name="factor"></param>
            /// <param name="content1"></param>
            /// <param name="contents2"></param>
            /// <param name="detail"></param>
            /// <returns></returns>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents1Value, int contents2, Detail.eKind detail)
            {
                // Each factor has its own rule. A factor of None falls through to false.
                switch (factor)
                {
                    // Contents 1 is not None only when the raw code is 0, so this accepts
                    // contents-1 code 0 with a detail code of 0 or 1.
                    case Factor.eKind.Communication:       //  0: 通信
                        if ((content1 != Contents1.eKind.None) &&
                            (detail != Detail.eKind.None))
                        {
                            // The communication record is accepted.
                            return true;
                        }
                        // Leaves the switch, so the method returns false.
                        break;

                    // The kind is always Pattern here, so the raw pattern number is checked
                    // directly.
                    case Factor.eKind.FailurePattern:      //  1: 障害パターン
                        // Both bounds are inclusive. For example, with AppConst.FailurePatternMax
                        // at N, values 0 to N pass and N+1 or -1 fail. The detail code must still
                        // be 0 or 1 (OFF/ON).
                        if ((contents1Value >= 0) && (contents1Value <= AppConst.FailurePatternMax)&&   //障害パターン数は「0」～「AppConst.FailurePatternMax」
                            (detail != Detail.eKind.None))
                        {
                            // The failure-pattern record is accepted.
                            return true;
                        }
                        // Leaves the switch, so the method returns false.
                        break;
                }

                // Reached for an unknown factor or for a failed per-factor rule.
                return false;
            }

            #region 要因

            /// <summary>
            /// 要因
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// 要因
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// Communication is raw code 0 and FailurePattern raw code 1, matched by
                    /// numeric value in getKind.
                    /// </summary>
                    Communication,        //  0: 通信
                    FailurePattern,       //  1: 障害パターン

                    /// <summary>
                    /// Returned for any factor code other than 0 or 1.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 要因コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    //要因
                    { eKind.Communication,       "UiLog_Factor_Communication" }, 
                    { eKind.FailurePattern,      "UiCombine_FailurePattern" }, 
                };

                /// <summary>
                /// 要因の種類を取得
                /// </summary>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(int value)
                {
                    // Default when no member matches.
                    eKind kind = eKind.None;

                    // Compares the raw code with each member's numeric value, None included. For
                    // example, raw 1 gives FailurePattern.
                    foreach (eKind item in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)item)
                        {
                            // The first match wins and the loop stops.
                            kind = item;
                            break;
                        }
                    }

                    // None means the factor was not recognised, and check rejects it.
                    return kind;
                }

                /// <summary>
                /// 要因の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default for None.
                    string resStr = "";

                    try
                    {
                        // None is skipped so that ResString needs entries only for the two real
                        // factors.
                        if (kind != eKind.None)
                        {
                            // Resolves the factor's resource key through getString.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoSystemCombine.Factor.build() e=" + e);
                        throw e;
                    }

                    // The factor text, or "".
                    return resStr;
                }
            }

            #endregion

            #region 内容１

            /// <summary>
            /// 内容１
            /// </summary>
            public static class Contents1
            {
                /// <summary>
                /// 内容１
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// This group keeps no key table for contents 1. build picks the text with a
                    /// switch instead, because Pattern also needs the raw number.
                    /// </summary>
                    AbnormalConnection,   //0: 通信:異常な接続,
                    Pattern,              //1: 障害パターン数（障害パターンの数値をそのまま出力する）

                    /// <summary>
                    /// Returned for a communication record whose raw code is not 0, or for an
                    /// unknown factor.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 内容１の種類を取得
                /// </summary>
                /// <param name="factorKind"></param>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    // Stays None unless a case below assigns a kind.
                    eKind kind = eKind.None;

                    try
                    {
                        // There is no default branch, so a factor of None leaves the kind at None.
                        switch (factorKind)
                        {
                            case Factor.eKind.Communication:    //通信
                                // Only raw code 0 is meaningful under Communication.
                                if (value == 0)
                                {
                                    kind = eKind.AbnormalConnection; //異常な接続
                                }
                                break;

                            // Every raw value maps to Pattern, including negative or oversized
                            // ones. check enforces the 0 to AppConst.FailurePatternMax range
                            // afterwards.
                            case Factor.eKind.FailurePattern:   //障害パターン
                                kind = eKind.Pattern;               //障害パターン
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoSystemCombine.Contents1.getKind() e=" + e);
                        throw e;
                    }

                    // The kind; for a failure pattern the actual number stays in the raw value.
                    return kind;
                }

                /// <summary>
                /// 内容１の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind, int value)
                {
                    // The empty default, returned for None.
                    string resStr = "";

                    try
                    {
                        // The switch has no default, so None leaves the empty string.
                        switch (kind)
                        {
                            case eKind.AbnormalConnection:
                                // The text comes straight from the Resources property, not through
                                // getString.
                                resStr = Resources.UiLog_Contents1_AbnormalConnection;
                                break;
                            case eKind.Pattern:
                                // The stored pattern number is 0-based but shown 1-based. For
                                // example, value 0 produces the pattern text followed by "(1)",
                                // and value 4 produces "(5)".
                                resStr = Resources.UiLog_Contents2_Pattern_number + string.Format("({0})", (1 + value));
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoSystemCombine.Contents1.build() e=" + e);
                        throw e;
                    }

                    // The contents-1 text, or "" for None.
                    return resStr;
                }
            }

            #endregion

            #region 状態

            /// <summary>
            /// 状態
            /// </summary>
            public static class Detail
            {
                /// <summary>
                /// 状態
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// The enum values 2 and 3 for Off and On are not the raw codes. getKind maps
                    /// raw 0 and 1 to Off and On by an explicit switch, so these numbers never have
                    /// to match the stored data.
                    /// </summary>
                    restoration,    //  0: 復旧
                    Occurrence,     //  1: 発生
                    Off,            //  2: OFF
                    On,             //  3: ON

                    /// <summary>
                    /// Returned for any raw code other than 0 or 1.
                    /// </summary>
                    None = DataConst.UnDefine,
                }

                /// <summary>
                /// 状態コードと表示文言の対応テーブル
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    { eKind.restoration, "UiLog_Detail_restoration" }, 
                    { eKind.Occurrence,  "UiLog_Detail_Occurrence" }, 
                    { eKind.Off,         "UiLog_Detail_OFF" }, 
                    { eKind.On,          "UiLog_Detail_ON" }, 
                };

                /// <summary>
                /// 状態の種類を取得
                /// </summary>
                /// <param name="factorKind"></param>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    //要因とパラメータから、「状態」を取得する。
                    if (factorKind == Factor.eKind.FailurePattern)
                    {
                        // For a failure pattern, raw 0 means OFF and raw 1 means ON.
                        switch (value)
                        {
                            case 0:
                                return eKind.Off;//OFF
                            case 1:
                                return eKind.On;//ON
                        }
                    }
                    else
                    {
                        // For every other factor, including None, raw 0 means restoration and raw
                        // 1 means occurrence.
                        switch (value)
                        {
                            case 0:
                                return eKind.restoration;//復旧
                            case 1:
                                return eKind.Occurrence;//発生
                        }
                    }
                    // Reached for any raw code other than 0 or 1, under either branch.
                    return eKind.None;

                }

                /// <summary>
                /// 状態の文字列を作る
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    // The empty default for None.
                    string resStr = "";

                    try
                    {
                        // None is skipped. All four real kinds have entries in ResString.
                        if (kind != eKind.None)
                        {
                            // Resolves the key through getString. For example, Off uses the OFF
                            // resource key.
                            resStr = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs with the class path and rethrows.
                        Log.DetailLog.Write("HistoryDataBuilder.FailInfoSystemCombine.Detail.build() e=" + e);
                        throw e;
                    }

                    // The detail text, or "".
                    return resStr;
                }
            }

            #endregion

        }

        #endregion

    }
}
