/*
 * Flags control-input events that refer to a control-output pattern missing from the valid set
 * built from both Vxd and Vxp. A table pairs each function filter with the attribute that holds
 * its pattern ID. createCheckList runs every row over the VXEvent and PMEvent paths and collects
 * Content elements whose reference is neither NoItem nor in the valid set. It returns them through
 * tar, sorted by event position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using RSLib = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting
{
    class Invalid_EventCIn_NoOutputCOutPattern : Invalid_EventCInSuper
    {

        public Invalid_EventCIn_NoOutputCOutPattern(XDocMan vxd, DataClass.VXP vxp) : base(vxd, vxp) { }

        public override InvalidType Type
        {
            get { return InvalidType.COMBINE; }
        }

        public override string Description
        {
            get { return RSLib.UiInvalid_Content_Event_InvalidCOutPattern; }
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                // Each pair is an XPath predicate on Function plus the attribute to read: Data2
                // for the talk function, Data1 for the two control-output functions, and
                // ControlOutput for every other row.
                var check = new Tuple<string, string>[]
                {
                new Tuple<string, string>("@Function='" + AppConst.EvFuncRmTalk+ "'", "Data2"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncRmPreliminarySelPattern + "'", "ControlOutput"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncRmPreliminarySelUnit + "'", "ControlOutput"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncRmPagePatternStart+ "'", "ControlOutput"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncPagePatternStart_Level + "'", "ControlOutput"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncPagePatternStart_Pulse + "'", "ControlOutput"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncBgmStart+ "'", "ControlOutput"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncEmgRecover + "'", "ControlOutput"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncEmgWarningSignal + "'", "ControlOutput"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncRmControlOutput_Pulse + "'", "Data1"),
                new Tuple<string, string>("@Function='" + AppConst.EvFuncRmControlOutput_Level + "'", "Data1"),
                };
                var tarlist = new List<XElement>();
                // IDs are held as attribute strings; a valid pattern without an ID puts null in
                // the set.
                var existIds = new HashSet<string>((from x in MelraRel.CommonCtrl.Pattern.PatternUtility.ValidControlOutputPattern(Vxd, Vxp) select x.Attribute("ID")?.Value));
                foreach (var c in check)

                {
                    var cons = Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[" + c.Item1 + "]")
                        .Concat(Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[" + c.Item1 + "]"));
                    foreach (var con in cons)
                    {
                        var pattern = con.Attribute(c.Item2)?.Value;
                        // Values equal to NoItem are skipped, while a missing attribute gives
                        // null, which passes this test only when the set itself holds null.
                        if (pattern != AppConst.NoItem && !existIds.Contains(pattern))
                        {
                            tarlist.Add(con);
                            // This break ends only the current table row; the matching break after
                            // the loop stops the remaining rows, so with any set exactly one
                            // element is returned.
                            if (any && tarlist.Any()) break;
                        }
                    }
                    if (any && tarlist.Any()) break;
                }

                if (tarlist.Any())
                {
                    // Sorting by VXEvent Kind, or 1000 plus the parent VXEvent ID for PMEvent
                    // entries, then by event ID and ControlInputEvent ID, interleaves hits from
                    // different table rows by their position.
                    tar = tarlist.OrderBy(e => e.Parent?.Parent?.Name.ToString() switch
                    {
                        "VXEvent" => XDocMan.AttrToInt(e.Parent?.Parent, "Kind", int.MaxValue),
                        "PMEvent" => 1000 + XDocMan.AttrToInt(e.Parent?.Parent?.Parent, "ID", int.MaxValue),
                        _ => int.MaxValue
                    })
                    .ThenBy(e => XDocMan.AttrToInt(e.Parent?.Parent, "ID", int.MaxValue))
                    .ThenBy(e => XDocMan.AttrToInt(e.Parent, "ID", int.MaxValue));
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
