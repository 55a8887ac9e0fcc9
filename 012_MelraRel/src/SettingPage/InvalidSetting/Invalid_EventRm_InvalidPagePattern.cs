/*
 * Flags remote-control page-pattern-start key events whose Data1 is not the ID of a valid page
 * pattern for that key. For the AUX key, only valid page patterns whose input source is that same
 * remote control's AUX input count; for any other key, every valid page pattern counts. Valid
 * patterns are fetched once, on first need, and the flagged elements are sorted by VX unit, RM
 * unit and key ID before being returned through tar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using MelraRel.CommonCtrl.Pattern;
using ResServ = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// イベント設定（リモコンキー）の無効エントリー箇所の表示・ジャンプ機能。
    /// （エントリーチェック：キーリリース用のページパターン設定）
    /// </summary>
    internal class Invalid_EventRm_InvalidPagePattern : Invalid_EventRmSuper
    {
        /// <summary>
        /// 設定オブジェクトを指定して、判別処理などを開始します。
        /// </summary>
        /// <param name="vxd">設定内容を保持している、<see cref="XDocMan">VXドキュメント</see>オブジェクト。</param>
        public Invalid_EventRm_InvalidPagePattern(XDocMan vxd) : base(vxd, null)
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
                return ResServ.UiInvalid_Content_Event_InvalidPagePattern;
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
                XElement[] all = null;
                // getschAll loads the valid page patterns on its first call and reuses the array
                // after that, so no lookup happens when there are no page-pattern-start events.
                Func<XElement[]> getschAll = () => all ?? (all = PatternUtility.ValidPagePattern().ToArray());
                var invalid = new List<XElement>();
                // The ID set for non-AUX keys is the same for every event, so it is built once;
                // the AUX set depends on each event's units and is rebuilt for each event.
                HashSet<string> indentGetschAll = null;
                var GetPatternStart = this.Vxd.XVXEvent().Elements("RMEvent").Elements("KeyEvent").Elements("Content").Where(x => x.Attribute("Function")?.Value == AppConst.EvFuncRmPagePatternStart);
                foreach (var item in GetPatternStart)
                {
                    HashSet<string> getsch;
                    if (item.Parent?.Attribute("ID")?.Value == AppConst.EventRmKey_Aux)
                    {
                        // The event's VX and RM unit IDs are compared as strings with the
                        // pattern's VX-UnitID and RM-UnitID attributes.
                        var vxid = item.Parent?.Parent?.Parent?.Attribute("ID")?.Value;
                        var rmid = item.Parent?.Parent?.Attribute("ID")?.Value;
                        getsch = new HashSet<string>(getschAll().Where(x =>
                        {
                            // Only the first InputSource element of a pattern is looked at, and
                            // its Kind must be the RM AUX kind.
                            var _intputsource = x.Element("InputSource")?.Element("RM");
                            return _intputsource != null
                            && _intputsource.Parent?.Attribute("Kind")?.Value == AppConst.InputSourceKind_RmAux
                            && _intputsource.Attribute("VX-UnitID")?.Value == vxid
                            && _intputsource.Attribute("RM-UnitID")?.Value == rmid;
                        }).Select(x => x.Attribute("ID")?.Value));
                    }
                    else
                    {
                        getsch = indentGetschAll ?? (indentGetschAll = new HashSet<string>(getschAll().Select(x => x.Attribute("ID")?.Value)));
                    }
                    // For the AUX key, an event that points to a valid pattern fed from another
                    // remote control's AUX input is flagged, because only its own unit's patterns
                    // are in getsch.
                    if (!getsch.Contains(item.Attribute("Data1")?.Value))
                    {
                        invalid.Add(item);
                        if (any && invalid.Any()) break;
                    }
                }
                if (invalid.Any())
                {
                    tar = invalid.OrderBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue)).ThenBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue)).ThenBy(e => XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue));
                    return true;
                }
            }
            catch { }
            // False when no event was flagged or an exception was thrown.
            return false;
        }
    }
}
