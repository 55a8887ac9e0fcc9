/*
 * Turns raw integer fields of VX3000 PM history records into display text. Contents2.build
 * produces a second detail string only when the factor is VX_LINK and the first content kind is
 * PmUnicastError, labelling the PM ID taken from bits 8 to 15 of the value. Detail first maps an
 * integer code to an eKind with getKind, and its build then looks up that kind's resource key and
 * passes it to getString. Both builders write any exception to DetailLog before rethrowing it.
 */
using System;
using System.Collections.Generic;
using ResourceServiceLib;

using Log;

namespace MelraRel.UtlPage.data
{
    /// <summary>
    /// 履歴データを生成する
    /// </summary>
    public partial class HistoryDataBuilder
    {
        #region VX3000 PM履歴データ関連

        public static partial class FailInfoVX3000PM
        {
            #region 詳細情報2ビルダー

            public static class Contents2
            {
                #region public メソッド

                /// <summary>
                /// build
                /// </summary>
                /// <param name="factorKind"></param>
                /// <param name="contents1Kind"></param>
                /// <param name="value"></param>
                /// <returns></returns>
                public static string build(Factor.eKind factorKind, Contents1.eKind contents1Kind, int value)
                {
                    // Any other factor and content combination leaves this empty string as the
                    // result.
                    string detail_contents2 = "";
                    try
                    {
                        if (factorKind == Factor.eKind.VX_LINK && contents1Kind == Contents1.eKind.PmUnicastError)
                        {
                            // The shift binds tighter than the mask, so a value of 0x1234 becomes
                            // 0x12, which is 18, and the text is the PMID label followed by
                            // "(18)".
                            detail_contents2 =
                                string.Format("{0}({1})",
                                    ResourceServiceLib.Properties.Resources.UiLog_PMID,
                                    (value >> 8 & 0xFF)
                                    );
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.FailInfoVX3000PM.Contents2.build() e=" + e);
                        throw e;
                    }
                    return detail_contents2;
                }
                #endregion public メソッド
            }
            #endregion 詳細情報2ビルダー

            #region 詳細ビルダー

            public static class Detail
            {
                #region コンテンツ情報テーブル

                /// <summary>
                /// By declaration order restoration is 0 and Occurrence is 1, while None is -1 and
                /// marks an unrecognised code.
                /// </summary>
                public enum eKind
                {
                    restoration,
                    Occurrence,
                    None = -1,
                }

                static Dictionary<eKind, string> ResString;

                #endregion コンテンツ情報テーブル

                #region public メソッド

                /// <summary>
                /// ctor.
                /// </summary>
                static Detail()
                {
                    // The static constructor fills this table once, so it already holds both keys
                    // when build first reads it.
                    ResString = new Dictionary<eKind, string>();

                    ResString.Add(eKind.restoration, "UiLog_Detail_restoration");
                    ResString.Add(eKind.Occurrence, "UiLog_Detail_Occurrence");
                }

                /// <summary>
                /// getKind
                /// </summary>
                /// <param name="value"></param>
                /// <returns></returns>
                public static eKind getKind(int value)
                {
                    eKind result = eKind.None;

                    // GetValues also yields None, so -1 and any unlisted value such as 2 both end
                    // up as None.
                    foreach (eKind idx in Enum.GetValues(typeof(eKind)))
                    {
                        // 一致する値であれば、その種別とする
                        if (value == (int)idx)
                        {
                            result = idx;
                            break;
                        }
                    }

                    return result;
                }

                /// <summary>
                /// build
                /// </summary>
                /// <param name="kind"></param>
                /// <returns></returns>
                public static string build(eKind kind)
                {
                    string detail = "";
                    try
                    {
                        // None has no table entry, so it yields an empty string; a kind cast from
                        // an unlisted number makes the lookup throw KeyNotFoundException, which is
                        // logged and rethrown.
                        if (kind != eKind.None)
                        {
                            detail = getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.FailInfoVX3000PM.Detail.build() e=" + e);
                        throw e;
                    }
                    return detail;
                }
                #endregion public メソッド
            }
            #endregion 詳細ビルダー
        }
        #endregion VX3000 PM履歴データ関連
    }
}
