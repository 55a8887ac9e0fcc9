/*
 * Flags page-pattern control-input events whose Data1 does not name an enabled general broadcast
 * pattern. Unlike the other event checks here, it also searches the RMEvent path. Each Content is
 * tested with an XPath lookup, and the failures are returned through tar in sorted order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using RSLib = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting
{
    internal class Invalid_EventCIn_InvalidPagePattern : Invalid_EventCInSuper
    {

        public Invalid_EventCIn_InvalidPagePattern(XDocMan vxd) : base(vxd, null) { }

        public override InvalidType Type
        {
            get { return InvalidType.VXD; }
        }

        public override string Description
        {
            get { return RSLib.UiInvalid_Content_Event_InvalidPagePattern; }
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            // Any exception is swallowed, leaving tar null and returning false as if nothing were
            // found.
            try
            {
                var tarlist = new List<XElement>();

                string xCondition = "@Function='" + AppConst.EvFuncRmPagePatternStart
                                    + "' or @Function='" + AppConst.EvFuncPagePatternStart_Level
                                    + "' or @Function='" + AppConst.EvFuncPagePatternStart_Pulse + "'";

                var cons = Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[" + xCondition + "]")
                        .Concat(Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[" + xCondition + "]"))
                        .Concat(Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/ControlInputEvent/Content[" + xCondition + "]"));
                foreach (var con in cons)
                {
                    var pattern = con.Attribute("Data1")?.Value;
                    // A pattern counts only if its ID equals Data1 and its Enable attribute equals
                    // AppConst.Use; a pattern that exists but is not enabled still flags the
                    // event.
                    if (Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='" + pattern + "' and @Enable='" + AppConst.Use + "']") == null)
                    {
                        tarlist.Add(con);
                        // With any set, only the first failing event is kept.
                        if (any && tarlist.Any()) break;
                    }
                }

                if (tarlist.Any())
                {
                    // RMEvent entries fall to the default arm with int.MaxValue as primary key, so
                    // they sort after VXEvent and PMEvent entries with smaller keys, then by
                    // RMEvent ID and ControlInputEvent ID.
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
