/*
 * Checks timer schedule entries that start BGM and reports those whose base pattern has no usable
 * input source. createCheckList walks the contents of every day program in the timer data and
 * looks up the base pattern in the VXD document by the entry's Data1. An entry is flagged unless
 * one InputSource has both a main input matching its Kind and a zone output other than the
 * default. Nothing is checked when the timer data is not enabled, and rows and jumps come from
 * Invalid_TimerSuper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using DataClass;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 使用できないベースパターンを持つタイマー
    /// </summary>
    class Invalid_Timer_InvalidBasePattern : Invalid_TimerSuper
    {
        #region constructor
        public Invalid_Timer_InvalidBasePattern(XDocMan vxd, VXT vxt) : base(vxd, null, vxt) { }
        #endregion
        //--------------------
        #region public property
        public override InvalidType Type { get { return InvalidType.TIMER; } }
        public override string Description { get { return Resources.UiInvalid_Content_Event_InvalidBasePattern; } }
        #endregion
        //--------------------
        #region protected method

        /// <summary>
        /// チェックリストの生成
        /// 有効な入力元がないベースパターンを持つタイマーを作る
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                // Disabled timer data gives no finding. This return sits inside the try but comes
                // before any lookup.
                if (Vxt.IsEnable == false) return false;

                var caledar = new List<DataClass.vxt.df0003_DayProgramContent>();
                var timer = Vxt.DayProgramList.Values
                    .SelectMany(x => x.DayProgramContent.Values.Where(y => y.Function == EventFunc.BgmStart));

                foreach (var bp in timer)
                {
                    // For a BGM start, Data1 holds the base pattern ID. It is inserted
                    // straight into the XPath predicate below.
                    var id = bp.Data1.ToString();
                    // valid starts false, so an ID with no matching BasePattern, or a pattern with
                    // no InputSource, leaves the entry flagged.
                    var valid = false;

                    foreach (var src in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/BasePattern[@ID='{id}']/InputSource"))
                    {
                        if (src == null) continue;

                        var kind = src.Attribute("Kind")?.Value;
                        // The main input counts only when the child element that matches the
                        // source's Kind is present. A Kind outside the four listed never counts.
                        var mainInput =
                            (kind == AppConst.InputSourceKind_Ev && src.XPathSelectElement("./EV") != null) ||
                            (kind == AppConst.InputSourceKind_AnalogIn && src.XPathSelectElement("./  Analog") != null) ||
                            (kind == AppConst.InputSourceKind_RmAux && src.XPathSelectElement("./RM") != null) ||
                            (kind == AppConst.InputSourceKind_NwUnit && src.XPathSelectElement("./ExtNW") != null);

                        // The zone side counts when a VX or ExtNWUnit child has a Zone different
                        // from ZoneDefaultValue.
                        var subInput =
                            src.XPathSelectElement($"./VX[@Zone!='{AppConst.ZoneDefaultValue}']") != null ||
                            src.XPathSelectElement($"./ExtNWUnit[@Zone!='{AppConst.ZoneDefaultValue}']") != null;

                        // Both parts must be present in the same InputSource. The first source
                        // that has both ends the search.
                        valid = mainInput && subInput;
                        if (valid) break;
                    }

                    if (valid == false)
                    {
                        caledar.Add(bp);
                        // With any set, the scan stops at the first flagged entry.
                        if (any && caledar.Any()) break;
                    }
                }

                if (caledar.Any())
                {
                    // Flagged entries are sorted by their Key.
                    tar = caledar.OrderBy(x => x.Key).ToList();
                    return true;
                }
            }
            catch { }

            // Exceptions are swallowed and reported as no finding.
            return false;
        }
        #endregion
    }
}
