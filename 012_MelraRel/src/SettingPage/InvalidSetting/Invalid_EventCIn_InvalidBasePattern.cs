/*
 * Flags BGM-start control-input events whose base pattern, named in Data1, has no qualifying input
 * source. createCheckList gathers matching Content elements from the VXEvent and PMEvent paths and
 * tests each against the BasePattern with that ID. It returns the failures through tar, sorted by
 * event position, and any exception makes it report nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using RSLib = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting
{
    internal class Invalid_EventCIn_InvalidBasePattern : Invalid_EventCInSuper
    {

        public Invalid_EventCIn_InvalidBasePattern(XDocMan vxd) : base(vxd, null) { }

        public override InvalidType Type
        {
            get { return InvalidType.VXD; }
        }

        public override string Description
        {
            get { return RSLib.UiInvalid_Content_Event_InvalidBasePattern; }
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                var tarlist = new List<XElement>();

                string xCondition = "@Function='" + AppConst.EvFuncBgmStart + "'";

                var cons = Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[" + xCondition + "]")
                        .Concat(Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[" + xCondition + "]"));
                foreach (var con in cons)
                {
                    var basePatternID = con.Attribute("Data1")?.Value;
                    bool isIn = false;
                    // isIn is overwritten on each pass, but the loop breaks on the first true, so
                    // its final value means some source qualified; a base pattern with no
                    // InputSource leaves it false and flags the event.
                    foreach (var bp in Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern[@ID='" + basePatternID + "']/InputSource"))
                    {
                        if (bp != null)
                        {
                            string kind = bp.Attribute("Kind")?.Value;
                            // A source qualifies only if its Kind matches one of three kinds and
                            // it also has the child element for that kind, for example Kind equal
                            // to InputSourceKind_Ev together with an EV child.
                            bool isRcp = (kind == AppConst.InputSourceKind_Ev && bp.XPathSelectElement("./EV") != null)
                                        || (kind == AppConst.InputSourceKind_AnalogIn && bp.XPathSelectElement("./Analog") != null)
                                        || (kind == AppConst.InputSourceKind_RmAux && bp.XPathSelectElement("./RM") != null);
                            // In XPath, != is false when the Zone attribute is missing, so a VX
                            // child counts only if it carries a Zone other than the default.
                            bool isZone = bp.XPathSelectElement("./VX[@Zone!='" + AppConst.ZoneDefaultValue + "']") != null;
                            isIn = isRcp && isZone;
                            if (isIn)
                            {
                                break;
                            }
                        }
                    }

                    if (!isIn)
                    {
                        tarlist.Add(con);
                        if (any && tarlist.Any()) break;
                    }
                }

                if (tarlist.Any())
                {
                    // Primary key is the VXEvent's Kind, or for a PMEvent 1000 plus its enclosing
                    // VXEvent's ID, so Kind 2 sorts as 2 and a PMEvent under VXEvent ID 3 as 1003;
                    // ties go by event ID, then ControlInputEvent ID.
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
