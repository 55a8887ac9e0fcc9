/*
 * Flags emergency-pattern control-input events whose Data1 does not name a valid emergency
 * broadcast pattern. Matching Content elements come from the VXEvent and PMEvent paths and are
 * each checked against the EmergencyBroadcastPattern collection. Failures are returned through tar
 * in event order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using RSLib = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting
{
    internal class Invalid_EventCIn_InvalidEmgPattern : Invalid_EventCInSuper
    {

        public Invalid_EventCIn_InvalidEmgPattern(XDocMan vxd) : base(vxd, null) { }

        public override InvalidType Type
        {
            get { return InvalidType.VXD; }
        }

        public override string Description
        {
            get { return RSLib.UiInvalid_Content_Event_InvalidEmgPattern; }
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                var tarlist = new List<XElement>();

                // Only the start function excludes Data1 equal to NoItem, and by XPath rules also
                // a missing Data1; start/stop and stop events are checked whatever Data1 holds.
                string xCondition = "(@Function='" + AppConst.EvFuncEmgPatternStart + "' and @Data1!='" + AppConst.NoItem
                                    + "') or @Function='" + AppConst.EvFuncEmgPatternStartStop
                                    + "' or @Function='" + AppConst.EvFuncEmgPatternStop + "'";

                var cons = Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[" + xCondition + "]")
                        .Concat(Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[" + xCondition + "]"));
                foreach (var con in cons)
                {
                    var no = con.Attribute("Data1")?.Value;
                    // Matching is by the string form of each pattern's ID, and the pattern must
                    // also be valid; a null collection yields a null query, so the event is
                    // flagged.
                    var pattern = Vxd.Vxd.EmergencyBroadcastPattern?.Values.Where(x => x?.ID.ToString() == no && x?.IsValid == true);
                    if (pattern == null || !pattern.Any())
                    {
                        tarlist.Add(con);
                        // With any set, the scan ends at the first failure.
                        if (any && tarlist.Any()) break;
                    }
                }

                if (tarlist.Any())
                {
                    // Uses the same ordering as the other event checks: VXEvent by Kind, PMEvent
                    // by 1000 plus the parent VXEvent ID, then event ID, then ControlInputEvent
                    // ID.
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
