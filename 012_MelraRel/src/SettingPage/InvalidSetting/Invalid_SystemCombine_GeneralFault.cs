/*
 * Checks that the general fault setting agrees with failure detection across combined systems.
 * When failure detection is enabled in the current system or any other one, exactly one system
 * must have general fault set, and when detection is enabled nowhere, no system may have it. A
 * violation stores a fixed message string as Targets, which constructContent shows as a single row
 * next to the panel name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MelraRel.CommonCtrl.Pattern;
using ResourceServiceLib.Properties;

using DataClass;
using DataClass.vxd;
using DataClass.vxp;

namespace MelraRel.SettingPage.InvalidSetting
{
    class Invalid_SystemCombine_GeneralFault : InvalidSetting
    {
        public Invalid_SystemCombine_GeneralFault(XDocMan vxd, VXP vxp)
            : base(vxd, vxp)
        {
        }

        protected String CastedTarget { get => Targets as String; }

        public override InvalidType Type => InvalidType.COMBINE;

        public override WindowCommandParam PanelType => WindowCommandParam.systemCombination;

        public override string Description => Resources.UiInvalid_Content_GeneralFaultError;

        protected override void constructHeader()
        {
            header_ = new String[]
            {
                Resources.UiMismatch_Display,
                Resources.UiCommon_Content
            };
        }

        protected override void constructContent()
        {
            var rst = new List<Detail>();

            var so = CastedTarget;
            if (so != null)
            {
                rst.Add(new Detail
                {
                    Content = new object[]
                    {
                            PanelName,
                            so
                    },
                    CorrectWay = Resources.UiMismatch_Jump,
                    CorrectInfo = new object[0],
                });
            }

            content_ = rst;
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;

            try
            {
                if (Vxp.IsEnable)
                {
                    var current = Vxp.RecentID;
                    // The current system is read from its XML failure element and other systems
                    // from their loaded preset; a system without loaded data counts as not
                    // detecting, because the null-conditional chain compares null with Use.Use.
                    var isCurGene = Vxd.XFailure()?.Attribute("DetectEnable")?.Value == AppConst.Use ||
                                    Vxp.Systems.Any(x => x.Key != current && x.Value.Vxd?.SystemPreset?.Failure?.DetectEnable == Use.Use);
                    var query = Vxp.Systems.Values.Where(x => x.GeneralFault == Use.Use);

                    // Detection on with zero or two general fault systems is reported, detection
                    // on with exactly one is accepted, and detection off with one is reported.
                    if ((isCurGene && query.Count() != 1) ||
                        (!isCurGene && query.Any()))
                    {
                        tar = Resources.UiCombine_GeneralFault;
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }
    }
}
