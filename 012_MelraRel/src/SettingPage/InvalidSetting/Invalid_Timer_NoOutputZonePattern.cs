/*
 * Reports timer schedule entries that reduce or adjust zone volume through a zone pattern that is
 * not valid. createCheckList keeps contents of those two functions whose Data3 marks the pattern
 * kind. It compares each entry's Data1, as text, against the ID attributes returned by
 * PatternUtility.ValidZonePattern. The misses, sorted by Key, become the target list.
 */
using System.Collections.Generic;
using System.Linq;
using DataClass;
using ResourceServiceLib.Properties;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 放送ゾーンパターンが未定義のタイマー
    /// </summary>
    class Invalid_Timer_NoOutputZonePattern : Invalid_TimerSuper
    {
        #region constructor
        public Invalid_Timer_NoOutputZonePattern(XDocMan vxd, VXP vxp, VXT vxt) : base(vxd, vxp, vxt) { }
        #endregion
        //--------------------
        #region public property
        public override InvalidType Type { get { return InvalidType.ALL; } }
        public override string Description { get { return Resources.UiInvalid_Content_Event_InvalidZonePattern; } }
        #endregion
        //--------------------
        #region protected method

        /// <summary>
        /// チェックリストの生成
        /// 有効なゾーンパターンを持たないカレンダーにかかるタイマーを作る
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                // Disabled timer data gives no finding.
                if (Vxt.IsEnable == false) return false;

                var caledar = new List<DataClass.vxt.df0003_DayProgramContent>();

                //カレンダーに用いられている放送ゾーンを取得する　※放送パターンのカレンダーに限る
                var useZone = Vxt.DayProgramList.Values
                    .SelectMany(x => x.DayProgramContent.Values.Where(y =>
                       (y.Function == EventFunc.ZoneVolumeReduce || y.Function == EventFunc.ZoneVolumeAdjust) &&
                        y.Data3.ToString() == AppConst.EventPatternKind_Pattern));

                //カレンダーに設定した放送ゾーンが有効なパターン設定の値と一致するかどうか
                var validPtn = new System.Collections.Generic.HashSet<string>(
                    PatternUtility.ValidZonePattern(Vxd, Vxp).Select(x => x.Attribute("ID")?.Value));

                foreach (var zone in useZone)
                {
                    // Data1 holds the zone pattern ID here, so a Data1 of 7 is looked up as "7".
                    // Entries whose Data3 names another kind were filtered out above and are never
                    // checked.
                    var id = zone.Data1.ToString();

                    if (validPtn.Contains(id) == false)
                    {
                        caledar.Add(zone);
                        // With any set, the first miss ends the loop.
                        if (any && caledar.Any()) break;
                    }
                }

                if (caledar.Any())
                {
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
