/*
 * Flags remote-control key events that start, stop or start/stop an emergency broadcast pattern
 * that is not among the valid patterns. Each event's Data1 is compared with the ID of every
 * pattern in EmergencyBroadcastPattern whose IsValid is true. An event with no match is collected,
 * and the collected elements are sorted by VX unit, RM unit and key ID and handed back through
 * tar.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// イベント設定（リモコンキー）の無効エントリー箇所の表示・ジャンプ機能。
    /// （エントリーチェック：緊急放送パターン起動/停止）
    /// </summary>
    internal class Invalid_EventRm_InvalidEmgPattern : Invalid_EventRmSuper
    {
        /// <summary>
        /// 設定オブジェクトを指定して、判別処理などを開始します。
        /// </summary>
        /// <param name="vxd">設定内容を保持している、<see cref="XDocMan">VXドキュメント</see>オブジェクト。</param>
        public Invalid_EventRm_InvalidEmgPattern(XDocMan vxd) : base(vxd, null)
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
                return ResourceServiceLib.Properties.Resources.UiInvalid_Content_Event_InvalidEmgPattern;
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
                // The NoItem exclusion applies only to plain start events; start/stop and stop
                // events are checked whatever their Data1 holds.
                var cond = "(@Function='" + AppConst.EvFuncEmgPatternStart + "' and @Data1!='" + AppConst.NoItem + "') or @Function='" + AppConst.EvFuncEmgPatternStartStop + "' or @Function='" + AppConst.EvFuncEmgPatternStop + "'";
                var getCells = this.Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[" + cond + "]");

                foreach (var item in getCells)
                {
                    string no = item.Attribute("Data1")?.Value;
                    // IDs are compared as strings, so a pattern with ID 5 matches only a Data1 of
                    // exactly "5", not "05"; null entries in Values never match.
                    if (this.Vxd.Vxd.EmergencyBroadcastPattern.Values.Where(x => (x?.ID.ToString() == no && x?.IsValid == true)).FirstOrDefault() == null)
                    {
                        invalid.Add(item);
                        // With any set, the loop ends at the first flagged event.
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
