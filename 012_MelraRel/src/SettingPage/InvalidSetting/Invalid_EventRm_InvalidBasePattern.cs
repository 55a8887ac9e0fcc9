/*
 * Flags BGM-start key events on remote controls whose target base pattern reaches no zone. Each
 * matching Content element names a base pattern in Data1, and that pattern's InputSource elements
 * are scanned. The event passes only if some input source that has its matching source child also
 * has a VX or ExtNWUnit element whose Zone is not the default. Flagged elements are sorted and
 * returned through tar for the base class to list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using ResServ = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// イベント設定（リモコンキー）の無効エントリー箇所の表示・ジャンプ機能。
    /// （エントリーチェック：BGM起動/停止）
    /// </summary>
    internal class Invalid_EventRm_InvalidBasePattern : Invalid_EventRmSuper
    {
        /// <summary>
        /// 設定オブジェクトを指定して、判別処理などを開始します。
        /// </summary>
        /// <param name="vxd">設定内容を保持している、<see cref="XDocMan">VXドキュメント</see>オブジェクト。</param>
        public Invalid_EventRm_InvalidBasePattern(XDocMan vxd) : base(vxd, null)
        {
        }

        /// <summary>
        /// 無効の種類を示す値を取得します。
        /// </summary>
        public override InvalidType Type
        {
            get { return InvalidType.VXD; }
        }

        /// <summary>
        /// 無効内容を示す文字列を取得します。
        /// </summary>
        public override string Description
        {
            get
            {
                return ResServ.UiInvalid_Content_Event_InvalidBasePattern;
            }
        }

        /// <summary>
        /// チェック内容を実施し、無効エントリーのリストを作成します。
        /// </summary>
        /// <param name="any">true に設定すると、１件のみリストアップします。</param>
        /// <param name="tar">チェック対象。</param>
        /// <returns>true ならリストの作成に成功。false なら失敗。</returns>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                var invalid = new List<XElement>();
                var cond = "@Function='" + AppConst.EvFuncBgmStart + "'";
                var getCells = this.Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[" + cond + "]");
                foreach (var item in getCells)
                {
                    var idstr = item.Attribute("Data1")?.Value;
                    bool hasVxdKey = false;
                    // If Data1 names no base pattern, this query yields nothing, hasVxdKey stays
                    // false and the event is flagged.
                    var inputSource = this.Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern[@ID='" + idstr + "']/InputSource");
                    foreach (var item2 in inputSource)
                    {
                        if (item2 != null)
                        {
                            var kind = item2.Attribute("Kind")?.Value;
                            // && binds tighter than ||, so each line pairs a Kind value with its
                            // own child: InputSourceKind_Ev counts only with an EV child, and so
                            // on.
                            if (kind == AppConst.InputSourceKind_Ev && item2.XPathSelectElement("./EV") != null
                                || kind == AppConst.InputSourceKind_AnalogIn && item2.XPathSelectElement("./Analog") != null
                                || kind == AppConst.InputSourceKind_RmAux && item2.XPathSelectElement("./RM") != null
                                || kind == AppConst.InputSourceKind_NwUnit && item2.XPathSelectElement("./ExtNW") != null)
                            {   // 入力ソースのチェックはなくて良いと思うけど・・・。一応。
                                // One input source that reaches a non-default zone is enough, so
                                // the loop stops at the first.
                                hasVxdKey |= item2.XPathSelectElement("./VX[@Zone!='" + AppConst.ZoneDefaultValue + "']") != null || item2.XPathSelectElement("./ExtNWUnit[@Zone!='" + AppConst.ZoneDefaultValue + "']") != null;
                                if (hasVxdKey) break;
                            }
                        }
                    }
                    if (!hasVxdKey)
                    {
                        invalid.Add(item);
                        // invalid is never empty right after Add, so with any set the scan stops
                        // at the first flagged event.
                        if (any && invalid.Any()) break;
                    }
                }
                if (invalid.Any())
                {
                    // Sorted by the VX unit, RM unit and key IDs of the three ancestors, so an
                    // event under VX 1, RM 2, key 3 comes before one under VX 1, RM 3, key 1. The
                    // ordering runs only when tar is enumerated.
                    tar = invalid.OrderBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue)).ThenBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue)).ThenBy(e => XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue));
                    return true;
                }
            }
            catch { }
            // Reached when nothing was flagged or an exception was thrown; tar is then null.
            return false;
        }
    }
}
