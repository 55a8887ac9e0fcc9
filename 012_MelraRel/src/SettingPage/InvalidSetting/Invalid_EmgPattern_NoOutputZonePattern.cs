/*
 * Flags emergency broadcast phases that output to a zone pattern missing from the valid zone
 * patterns built from both Vxd and Vxp. createCheckList collects the offending zone-pattern
 * references, sorted by pattern and then by phase, and returns them through tar. Any exception
 * makes it report nothing. constructContent turns each entry found in Targets into one row, and
 * jumpPage uses a row's stored pattern number to open the pattern settings page.
 */
using DataClass;
using DataClass.vxd;
using System;
using System.Collections.Generic;
using System.Linq;
using RSLib = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting
{
    class Invalid_EmgPattern_NoOutputZonePattern : InvalidSetting
    {
        public Invalid_EmgPattern_NoOutputZonePattern(XDocMan vxd, VXP vxp) : base(vxd, vxp, null)
        {
        }

        /// <summary>
        /// Yields null when Targets is not a sequence of zone patterns, in which case
        /// constructContent produces an empty list.
        /// </summary>
        protected IEnumerable<df004A_ZonePattern> CastedTarget => Targets as IEnumerable<df004A_ZonePattern>;


        public override InvalidType Type
        {
            get
            {
                return InvalidType.COMBINE;
            }
        }

        public override WindowCommandParam PanelType => WindowCommandParam.patternSetting;

        public override string PanelName
        {
            get
            {
                return base.PanelName + '(' + RSLib.UiCommon_EmergencyBroadcast + ')';
            }
        }

        public override string Description
        {
            get
            {
                return RSLib.UiInvalid_Content_NoDataZonePattern;
            }
        }

        protected override void constructHeader()
        {
            header_ = new[] { RSLib.UiMismatch_Display, RSLib.UiInvalid_PatternNo };
        }

        protected override void constructContent()
        {
            List<Detail> result = new List<Detail>();
            var targets = CastedTarget;
            if (targets != null)
            {
                foreach (var pt in targets)
                {
                    // The row shows no + 1 while CorrectInfo keeps the raw value for jumpPage, so
                    // PatternID 0 displays as 1 and jumps with 0.
                    int no = pt.PatternID;

                    result.Add(new Detail
                    {
                        Content = new object[] { RSLib.UiCommon_EmergencyBroadcast, no + 1 },
                        CorrectWay = RSLib.UiMismatch_Jump,
                        CorrectInfo = new object[] { no }
                    });
                }
            }
            content_ = result;
        }

        protected override void jumpPage(Detail detail)
        {
            // Nothing happens unless CorrectInfo holds a non-empty object array, so the tab switch
            // and base jump need a pattern number.
            if (!(detail?.CorrectInfo is object[] noArr) || !noArr.Any()) return;
            var tab = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_;
            // The tab index is fixed and is set before base.jumpPage runs, and the pattern number
            // is applied only after it.
            if (tab != null) tab.SelectedIndex = 6;
            base.jumpPage(detail);
            if (noArr.Count() >= 1) ApplicationContext.Instance.MainWindow.patternSetting.emgPattern_?.SetPatternNo(noArr[0].ToString());
        }

        /// <summary>
        /// (Vxd)出力ゾーンパターン不正の緊急放送パターンチェック
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                var tarlist = new List<df004A_ZonePattern>();
                // IDs are compared as strings, so a phase's zone pattern number must match the ID
                // attribute text exactly; an element without an ID adds null to the set.
                var existIds = new HashSet<string>((from x in MelraRel.CommonCtrl.Pattern.PatternUtility.ValidZonePattern(Vxd, Vxp)
                                                    select x.Attribute("ID")?.Value));
                var atps = from ep in Vxd.Vxd.EmergencyBroadcastPattern.Values
                           from phs in ep?.Phases.Values
                           where phs?.Output?.Output == SpeakerOutput.Zone
                              && phs?.Output?.ZonePattern?.IsValid == true
                           select phs;
                foreach (var atp in atps)
                {
                    // Only phases already filtered to zone output with a valid zone pattern reach
                    // here; those whose number is absent from the set are collected, and with any
                    // set the loop stops at the first.
                    if (!existIds.Contains(atp.Output.ZonePattern.ZonePattern.ToString()))
                    {
                        tarlist.Add(atp.Output.ZonePattern);
                        if (any && tarlist.Any()) break;
                    }
                }

                if (tarlist.Any())
                {
                    // Sorting by PatternID then PhaseID keeps the phases of one emergency pattern
                    // together in the listing.
                    tar = tarlist.OrderBy(x => x.PatternID).ThenBy(e => e.PhaseID);
                    return true;
                }
            }
            catch
            {
                // nop
            }
            return false;
        }
    }
}
