/*
 * Reports timer schedule entries whose control-output pattern is not among the valid patterns.
 * createCheckList gathers contents of four functions from every day program in the timer data. It
 * builds a set of the ID attributes returned by PatternUtility.ValidControlOutputPattern for the
 * VXD and VXP data. Each entry whose pattern ID, taken from the field its function uses, is not in
 * that set is flagged, and the flagged entries are sorted by Key. Its Type is ALL, while the
 * base-pattern timer check uses TIMER.
 */
using System.Collections.Generic;
using System.Linq;
using DataClass;
using ResourceServiceLib.Properties;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 制御出力パターンが未定義のタイマー
    /// </summary>
    class Invalid_Timer_NoOutputCOutPattern : Invalid_TimerSuper
    {
        #region constructor
        public Invalid_Timer_NoOutputCOutPattern(XDocMan vxd, VXP vxp, VXT vxt) : base(vxd, vxp, vxt) { }
        #endregion
        //--------------------
        #region public property
        public override InvalidType Type { get { return InvalidType.ALL; } }
        public override string Description { get { return Resources.UiInvalid_Content_Event_InvalidCOutPattern; } }
        #endregion
        //--------------------
        #region protected method

        /// <summary>
        /// チェックリストの生成
        /// 有効な制御出力パターンを持たない「カレンダー」にかかるタイマーを作る
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                // Disabled timer data gives no finding.
                if (Vxt.IsEnable == false) return false;

                var caledar = new List<DataClass.vxt.df0003_DayProgramContent>();

                //カレンダーに使用されている制御出力種別を取得する
                var useCoutPtn = Vxt.DayProgramList.Values
                    .SelectMany(x => x.DayProgramContent.Values.Where(y =>
                       y.Function == EventFunc.RmPagePatternStart ||
                       y.Function == EventFunc.BgmStart ||
                       y.Function == EventFunc.RmControlOutput_Level ||
                       y.Function == EventFunc.RmControlOutput_Pulse));

                //カレンダーに設定した制御出力種別が有効なパターン設定の値と一致するかどうか
                var validPtn = new System.Collections.Generic.HashSet<string>(
                    PatternUtility.ValidControlOutputPattern(Vxd, Vxp).Select(x => x.Attribute("ID")?.Value));

                // IDs are compared as strings: the entry's field is turned into text with ToString
                // and looked up among the ID attribute values. For example, COutPattern 3 matches
                // a valid pattern with ID="3". The lazy query above is run by this loop.
                foreach (var ptn in useCoutPtn)
                {
                    string id;
                    // The pattern ID sits in a different field for each function. Page-pattern
                    // and BGM starts use COutPattern. Control-output level and pulse store it
                    // in Data1.
                    switch (ptn.Function)
                    {
                        case EventFunc.RmPagePatternStart:
                        case EventFunc.BgmStart:
                            id = ptn.COutPattern.ToString();
                            break;
                        case EventFunc.RmControlOutput_Level:
                        case EventFunc.RmControlOutput_Pulse:
                            id = ptn.Data1.ToString();
                            break;
                        default:
                            id = AppConst.NoItem;
                            break;
                    }
                    // An ID equal to AppConst.NoItem is skipped and never reported.
                    if (id == AppConst.NoItem) continue;

                    if (validPtn.Contains(id) == false)
                    {
                        caledar.Add(ptn);
                        // With any set, the loop ends at the first flagged entry.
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
