/*
 * Finds output combination links that point at an output pattern that is not valid, either in the
 * current system or in another combined system. createCheckList walks the related-system entries
 * of every system and keeps those whose target pattern fails its check, sorted by key.
 * constructContent shows each one as owner system, pattern, linked system and linked pattern, with
 * pattern numbers shifted to start at one. jumpPage either opens the pattern tab and selects the
 * pattern, or only switches to the system combination window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using MelraRel.CommonCtrl.Pattern;

using ResourceServiceLib.Properties;

using DataClass;
using DataClass.vxp;

namespace MelraRel.SettingPage.InvalidSetting
{
    class Invalid_SystemCombine_NoOutputCoutPattern : InvalidSetting
    {
        public Invalid_SystemCombine_NoOutputCoutPattern(XDocMan vxd, VXP vxp)
            : base(vxd, vxp)
        {
        }

        protected List<df0006_RelatedSystem> CastedTarget { get => Targets as List<df0006_RelatedSystem>; }

        public override InvalidType Type => InvalidType.COMBINE;

        public override WindowCommandParam PanelType => WindowCommandParam.patternSetting;

        public override string Description => Resources.UiInvalid_Content_SystemCombine_CoutPattern;

        protected override void constructHeader()
        {
            header_ = new string[] {
                Resources.UiMismatch_Display,
                Resources.UiCombine_SystemNo,
                Resources.UiCombine_CoutPattern,
                Resources.UiCombine_CombineSystemNo,
                Resources.UiCombine_ExtendedSystemCoutPattern,
            };
        }

        protected override void constructContent()
        {
            var co = new List<Detail>();

            var so = CastedTarget;
            if (so != null)
            {
                var current = Vxp.RecentID;

                foreach (var item in so)
                {
                    // A row owned by the current system is labelled with this class's pattern
                    // panel, and rows owned by other systems with the system combination panel;
                    // the same flag is stored last in CorrectInfo for jumpPage.
                    var iscurrent = current == item.SystemID;

                    // Pattern IDs are stored from zero and shown from one, so a PatternID of 0
                    // appears as 1; CorrectInfo keeps the stored zero-based values.
                    co.Add(new Detail()
                    {
                        Content = new object[] { 
                            iscurrent ? PanelName : getPanelName(WindowCommandParam.systemCombination),
                            item.SystemID,
                            item.PatternID + 1,
                            item.RlSystemID,
                            item.RlPatternID + 1,
                        },
                        CorrectWay = Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] {
                            item.SystemID,
                            item.PatternID,
                            item.RlSystemID,
                            item.RlPatternID,
                            iscurrent,
                        }
                    });
                }
            }

            content_ = co;
        }

        protected override void jumpPage(Detail detail)
        {
            var info = detail?.CorrectInfo as object[];
            if (info == null || !info.Any()) return;

            // CorrectInfo holds SystemID, PatternID, RlSystemID, RlPatternID and the owner flag,
            // so index 4 chooses the branch and index 1 is the pattern to select.
            if (info.Count() >= 5 && (bool)info[4])
            {
                // 出力組み合わせ中検出
                // 移動および選択
                var tabCtrl = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_;
                if (tabCtrl != null)
                {
                    tabCtrl.SelectedIndex = 4;
                }
                base.jumpPage(detail);
                // SetPatternNo receives the stored zero-based PatternID as text, not the one-based
                // number shown in the row.
                ApplicationContext.Instance.MainWindow.patternSetting.coutPattern_?.SetPatternNo(info[1].ToString());
            }
            else
            {
                // 他装置出力組み合わせ中検出
                // 画面移動のみ
                ApplicationContext.Instance.MainWindow?.ChangeMainWindow(WindowCommandParam.systemCombination);
            }
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;

            try
            {
                if (Vxp.IsEnable)
                {
                    var list = new List<df0006_RelatedSystem>();

                    var current = Vxp.RecentID;
                    // The set of valid pattern IDs for the current system is built only once, on
                    // the first entry that links to the current system, and is reused for later
                    // entries; a pattern element without an ID contributes int.MaxValue.
                    var ctx = default(System.Collections.Generic.HashSet<int>);

                    foreach (var item in Vxp.Systems.Values
                        .SelectMany(x => x.RsCout.Values)
                        .SelectMany(x => x.Values)
                        .Where(y => y.RlPatternID != DataConst.NoItem))
                    {
                        // 自装置出力組み合わせのチェック
                        if (item.RlSystemID == current)
                        {
                            if (ctx == null)
                                ctx = new System.Collections.Generic.HashSet<int>(
                                    CommonCtrl.Pattern.PatternUtility.ValidControlOutputPattern(Vxd, Vxp).Select(x => XDocMan.AttrToInt(x, "ID", int.MaxValue)));
                            if (!ctx.Contains((int)item.RlPatternID))
                                list.Add(item);
                        }
                        else
                        {
                            // 他装置出力組み合わせのチェック
                            var vxdsc = Vxp.Systems[item.RlSystemID]?.Vxd;
                            // An entry counts as invalid if the related system has no data loaded,
                            // if the pattern lookup returns null, or if IsValid is false. An
                            // unknown RlSystemID is treated as a system with no data loaded.
                            if (vxdsc == null ||
                                vxdsc.CoutPattern[(ushort)item.RlPatternID]?.IsValid != true)
                                list.Add(item);
                        }
                        
                        // When any is true, the loop stops at the first invalid entry, so the
                        // target list then holds exactly one entry.
                        if (any && list.Any()) break;
                    }

                    if (list.Any())
                    {
                        tar = list.OrderBy(x => x.Key).ToList();
                        return true;
                    }
                }
            }
            catch { }

            // An exception during the walk makes the check return false, the same as finding no
            // invalid link.
            return false;
        }
    }
}
