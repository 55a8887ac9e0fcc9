/*
 * Flags key-event contents of CT events whose control-output pattern reference does not name a
 * currently valid control-output pattern. createCheckList pairs each checked Function value with
 * the attribute that holds the pattern ID and collects the matching Content elements by XPath. It
 * then compares each reference against the ID set from PatternUtility.ValidControlOutputPattern.
 * Hits come back through tar as a lazily ordered sequence, and the bool result says whether any
 * were found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel.SettingPage.InvalidSetting
{
    internal class Invalid_EventCt_NoOutputCOutPattern : Invalid_EventCtSuper
    {
        public Invalid_EventCt_NoOutputCOutPattern(XDocMan vxd, DataClass.VXP vxp) : base(vxd, vxp)
        {
        }

        public override InvalidType Type => InvalidType.COMBINE;

        public override string Description => ResourceServiceLib.Properties.Resources.UiInvalid_Content_Event_InvalidCOutPattern;

        /// <summary>
        /// When any is true, the scan stops at the first hit, so only existence is answered;
        /// otherwise every offending Content is collected. Any exception during the scan is
        /// swallowed, and the method then returns false with tar null.
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                string couttpPath = "ControlOutput";
                string data1Path = "Data1";
                // Each entry is an XPath predicate on Content's Function plus the attribute
                // holding the pattern ID: ControlOutput for the pattern, BGM and warning
                // functions, and Data1 for the two control-output functions.
                Tuple<string, string>[] cond = new Tuple<string, string>[]
                {
				// Fire 発生
				new Tuple<string, string>($"@Function='{AppConst.EvFuncRmPreliminarySelPattern}'", couttpPath),
                    new Tuple<string, string>($"@Function='{AppConst.EvFuncRmPreliminarySelUnit}'", couttpPath),
                    new Tuple<string, string>($"@Function='{AppConst.EvFuncRmPagePatternStart}'", couttpPath),
                    new Tuple<string, string>($"@Function='{AppConst.EvFuncPagePatternStart_Level}'", couttpPath),
                    new Tuple<string, string>($"@Function='{AppConst.EvFuncPagePatternStart_Pulse}'", couttpPath),
                    new Tuple<string, string>($"@Function='{AppConst.EvFuncBgmStart}'", couttpPath),
                    new Tuple<string, string>($"@Function='{AppConst.EvFuncEmgWarningSignal}'", couttpPath),
                    new Tuple<string, string>($"@Function='{AppConst.EvFuncRmControlOutput_Pulse}'", data1Path),
                    new Tuple<string, string>($"@Function='{AppConst.EvFuncRmControlOutput_Level}'", data1Path),
                };
                List<XElement> invalid = new List<XElement>();
                HashSet<string> hash
                    = new HashSet<string>(PatternUtility.ValidControlOutputPattern(Vxd, Vxp)
                        .Select(x => x.Attribute("ID")?.Value));
                foreach (var c1 in cond)
                {
                    var tests = Vxd.Xdoc.XPathSelectElements(
                                    $"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{c1.Item1}]");
                    foreach (var e in tests)
                    {
                        var val = e.Attribute(c1.Item2)?.Value;
                        // References equal to AppConst.NoItem are skipped. A missing attribute
                        // gives null, which is flagged unless the valid set itself holds null.
                        if (val != AppConst.NoItem)
                        {
                            if (!hash.Contains(val))
                            {
                                invalid.Add(e);
                                if (any && invalid.Any()) goto abort;
                            }
                        }
                    }
                }

            abort:
                if (invalid.Any())
                {
                    // Content's parent is the KeyEvent and its grandparent the CTEvent, so results
                    // sort by CTEvent Kind, then CTEvent ID, then KeyEvent ID, with int.MaxValue
                    // passed to StringToInt as the fallback. The ordering is deferred until tar is
                    // enumerated.
                    tar
                        // ドキュメントエレメントから見た位置（イベント番号（VXイベント < CTイベント < キーイベント、ボリュームイベント))
                        = invalid
                            .OrderBy(e
                        => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("Kind")?.Value,
                        int.MaxValue))
                            .ThenBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue))
                            .ThenBy(e => XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue));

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
