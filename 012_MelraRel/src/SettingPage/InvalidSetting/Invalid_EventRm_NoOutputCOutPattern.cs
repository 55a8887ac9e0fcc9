/*
 * Flags remote-control key events that refer to a control-output pattern not found among the valid
 * ones for the current settings and position config. A table pairs each key function with the
 * attribute that holds its control-output pattern ID. Every Content element with one of those
 * functions is checked against a single set of valid IDs, and entries set to NoItem are skipped.
 * The flagged elements are sorted and returned through tar; this check is typed COMBINE and passes
 * its VXP on to the base class.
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
    /// </summary>
    internal class Invalid_EventRm_NoOutputCOutPattern : Invalid_EventRmSuper
    {
        /// <summary>
        /// 設定オブジェクトを指定して、判別処理などを開始します。
        /// </summary>
        /// <param name="vxd">設定内容を保持している、<see cref="XDocMan">VXドキュメント</see>オブジェクト。</param>
        /// <param name="vxp">VXポジションコンフィグ。</param>
        public Invalid_EventRm_NoOutputCOutPattern(XDocMan vxd, DataClass.VXP vxp) : base(vxd, vxp)
        {
        }

        /// <summary>
        /// 無効の種類を示す値を取得します。
        /// </summary>
        public override InvalidType Type
        {
            get { return InvalidType.COMBINE; }
        }

        /// <summary>
        /// 無効内容を示す文字列を取得します。
        /// </summary>
        public override string Description
        {
            get
            {
                return ResServ.UiInvalid_Content_Event_InvalidCOutPattern;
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
                // Item1 is the XPath filter on Function and Item2 the attribute to read: Data2 for
                // talk, Data1 for the two control-output functions, and ControlOutput for the
                // rest.
                var indte = new[] {
                     new Tuple<string, string>("@Function='" + AppConst.EvFuncRmTalk + "'", "Data2")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncRmPreliminarySelPattern + "'", "ControlOutput")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncRmPreliminarySelUnit + "'", "ControlOutput")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncRmPagePatternStart + "'", "ControlOutput")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncPagePatternStart_Level + "'", "ControlOutput")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncPagePatternStart_Pulse + "'", "ControlOutput")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncBgmStart + "'", "ControlOutput")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncEmgRecover + "'", "ControlOutput")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncEmgWarningSignal + "'", "ControlOutput")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncRmControlOutput_Pulse + "'", "Data1")
                    ,new Tuple<string, string>("@Function='" + AppConst.EvFuncRmControlOutput_Level + "'", "Data1")
                };
                var invalid = new List<XElement>();
                // The valid control-output pattern IDs are computed once from Vxd and Vxp and
                // shared by every function in the table.
                var cache = new HashSet<string>(MelraRel.CommonCtrl.Pattern.PatternUtility.ValidControlOutputPattern(this.Vxd, this.Vxp).Select(x => x.Attribute("ID")?.Value));
                foreach (var item in indte)
                {
                    var getCells = this.Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[" + item.Item1 + "]");
                    foreach (var item2 in getCells)
                    {
                        var idstr = item2.Attribute(item.Item2)?.Value;
                        // An attribute holding NoItem is not checked at all.
                        if (idstr != AppConst.NoItem)
                        {
                            if (!cache.Contains(idstr))
                            {
                                invalid.Add(item2);
                                // This break only leaves the inner loop; the check after it also
                                // stops the outer loop over the table.
                                if (any && invalid.Any()) break;
                            }
                        }
                    }
                    if (any && invalid.Any()) break;
                }
                if (invalid.Any())
                {
                    // The sort keys are the grandparent's Kind attribute, then the grandparent's
                    // ID, then the parent's ID; for example, Kind 0, ID 2, key 4 comes before Kind
                    // 0, ID 3, key 1.
                    tar = invalid.OrderBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("Kind")?.Value, int.MaxValue)).ThenBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue)).ThenBy(e => XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue));
                    return true;
                }
            }
            catch { }
            // False when no event was flagged or an exception was thrown; tar stays null.
            return false;
        }
    }
}
