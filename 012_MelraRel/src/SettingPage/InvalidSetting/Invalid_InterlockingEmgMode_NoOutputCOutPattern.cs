/*
 * Checks the interlocking emergency mode pattern: when its FunctionEnable equals AppConst.Use, its
 * COutPattern must be one of the IDs from PatternUtility.ValidControlOutputPattern. A failing
 * check yields the pattern element as the only target. constructContent turns each target into one
 * row labelled with the interlocking emergency broadcast text, and jumpPage switches the
 * pattern-setting tab before the base navigation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;
using ResourceServiceLib.Properties;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel.SettingPage.InvalidSetting
{
    internal class Invalid_InterlockingEmgMode_NoOutputCOutPattern : InvalidSetting
    {
        public Invalid_InterlockingEmgMode_NoOutputCOutPattern(XDocMan vxd, DataClass.VXP vxp) : base(vxd, vxp, null)
        {
        }

        /// <summary>
        /// This is null when Targets is not a sequence of XElement, and constructContent then falls
        /// back to an empty array.
        /// </summary>
        protected IEnumerable<XElement> CastedTarget => Targets as IEnumerable<XElement>;
        public override InvalidType Type => InvalidType.COMBINE;
        public override WindowCommandParam PanelType => WindowCommandParam.patternSetting;
        /// <summary>
        /// Appends the interlocking emergency broadcast label, in parentheses, to the base panel
        /// name.
        /// </summary>
        public override string PanelName => base.PanelName + "(" + Resources.UiEmgBroadcast_Interlocking + ")";
        public override string Description => Resources.UiInvalid_Content_SettingWithInvalidControlOutputPattern;
        protected override void constructHeader()
        {
            header_ = new[] { Resources.UiMismatch_Display };
        }

        protected override void constructContent()
        {
            List<Detail> dts = new List<Detail>();
            foreach (var e in CastedTarget ?? new XElement[0])
            {
                dts.Add(new Detail()
                {
                    Content = new object[] { Resources.UiEmgBroadcast_Interlocking },
                    CorrectWay = Resources.UiMismatch_Jump,
                    CorrectInfo = new object[0],
                });
            }

            content_ = dts;
        }
        protected override void jumpPage(Detail detail)
        {
            // Each step is null-conditional, so if the main window or its pattern-setting page is
            // unavailable, the tab is left alone and only base.jumpPage runs. Otherwise index 7 is
            // selected before the base call.
            TabControl tab = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_;
            if (tab != null)
            {
                tab.SelectedIndex = 7;
            }

            base.jumpPage(detail);
        }

        /// <summary>
        /// At most one element is examined, so any has no effect, and a missing or disabled pattern
        /// element gives false. Any exception is swallowed and gives false with tar null.
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                List<XElement> invalid = new List<XElement>();

                // 有効なCOutPatternID
                HashSet<string> validCOutPtnIds
                    = new HashSet<string>(PatternUtility.ValidControlOutputPattern(Vxd, Vxp)
                        .Select(x => x.Attribute("ID")?.Value));

                // 連動緊急放送モード
                var inter = Vxd.Xdoc.XPathSelectElement(
                    "//VX3000System/SystemPreset/Pattern/InterlockingEmergencyModePattern");
                if (inter != null && inter.Attribute("FunctionEnable").Value == AppConst.Use)
                {
                    string test = inter.Attribute("COutPattern")?.Value;
                    if (!validCOutPtnIds.Contains(test))
                    {
                        invalid.Add(inter);
                    }
                }

                if (invalid.Any())
                {
                    // tar is the unsorted list itself, not a deferred sequence.
                    tar = invalid;
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
