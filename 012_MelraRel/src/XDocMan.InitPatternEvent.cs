/*
 * Finds or creates nodes in the XML settings document held in Xdoc, under SystemPreset/Pattern and
 * SystemPreset/Event. Each method runs an XPath query for one node and returns it if found. If it
 * is missing, the method builds a default node from DefaultElement, gets the parent through the
 * next Init method up the chain, and appends the new node. That parent call can create missing
 * ancestors in turn, so one call can build a whole branch, leaf first and root last. The created
 * flag reports only the node the method returns. The GeneralBroadcastPattern source and target
 * methods clear their container before adding, so only one kind is kept at a time.
 */
using System.ComponentModel;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Threading;
using ClassLibrary;

namespace MelraRel
{
    /// @ingroup Main 
    /// @class XDocMan
    /// @brief VXシステム定義
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {

        //------------------------------------------------
        #region <<<<< 初期化 <<<<<
        public XElement InitPattern_BasePattern_InputSource_Analog(string patternId, string unitId, string ch, out bool created)
        {

            // Matches only an Analog whose UnitID and Channel both equal the arguments, inside an
            // InputSource of the analog-input Kind under the base pattern with this ID.
            // XPathSelectElement returns the first match only. If Xdoc is null, the ?. leaves r
            // null and the method goes on into the creation branch.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/BasePattern[@ID='{patternId}']/InputSource[@Kind='{AppConst.InputSourceKind_AnalogIn}']/Analog[@UnitID='{unitId}' and @Channel='{ch}']"
                );
            // This flag covers only the Analog level. The flags of any ancestors built along the
            // way land in bo and are dropped.
            created = (r == null);

            if (r == null)
            {
                // A fresh InputSource wrapper is built each time the Analog is missing, even if
                // the base pattern already has an InputSource of the analog Kind. Later lookups
                // still find it, because the query accepts any InputSource with a matching Kind.
                r = DefaultElement.Pattern_BasePattern_InputSource_Analog(unitId, ch);
                XElement is1 = DefaultElement.Pattern_BasePattern_InputSource(AppConst.InputSourceKind_AnalogIn);
                is1.Add(r);
                bool bo;
                // The returned element is used without a null check, so this path needs
                // InitPattern_BasePattern to return an element. A null would throw
                // NullReferenceException on Add.
                XElement bp = InitPattern_BasePattern(patternId, out bo);
                bp.Add(is1);
            }

            return r;

        }
        //------------------------------------------------
        public XElement InitPattern_BasePattern_InputSource_RM(string patternId, string kind, string unitId, string rmId, out bool created)
        {

            // The key is the caller's kind plus the VX-UnitID and RM-UnitID pair. The same pair
            // under two different kinds gives two separate RM elements.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/BasePattern[@ID='{patternId}']/InputSource[@Kind='{kind}']/RM[@VX-UnitID='{unitId}' and @RM-UnitID='{rmId}']"
                );
            created = (r == null);

            if (r == null)
            {
                // Builds the wrapper the same way as the analog case, but the new InputSource
                // takes the Kind passed in.
                r = DefaultElement.Pattern_BasePattern_InputSource_RM(unitId, rmId);
                XElement is1 = DefaultElement.Pattern_BasePattern_InputSource(kind);
                is1.Add(r);
                bool bo;
                XElement bp = InitPattern_BasePattern(patternId, out bo);
                bp.Add(is1);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitPattern_BasePattern_InputSource_RM_Aux(string patternId, string unitId, string rmId, out bool created)
        {
            // Fixes the kind to RmAux. For example, ("P1", "1", "2") looks for BasePattern
            // P1/InputSource[Kind=RmAux]/RM with VX-UnitID 1 and RM-UnitID 2, and creates it if
            // absent.
            return InitPattern_BasePattern_InputSource_RM(patternId, AppConst.InputSourceKind_RmAux, unitId, rmId, out created);

        }

        //------------------------------------------------
        public XElement InitPattern_BasePattern_InputSource_ExtNW(string patternId, string unitId, string ch, out bool created)
        {

            // The ExtNW element is matched on its ID attribute, which holds unitId, together with
            // Channel, under the network-unit Kind.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/BasePattern[@ID='{patternId}']/InputSource[@Kind='{AppConst.InputSourceKind_NwUnit}']/ExtNW[@ID='{unitId}' and @Channel='{ch}']"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_BasePattern_InputSource_ExtNW(unitId, ch);
                XElement is1 = DefaultElement.Pattern_BasePattern_InputSource(AppConst.InputSourceKind_NwUnit);
                is1.Add(r);
                bool bo;
                XElement bp = InitPattern_BasePattern(patternId, out bo);
                bp.Add(is1);
            }

            return r;
        }


        //------------------------------------------------
        public XElement InitPattern_BasePattern_InputSourceFromKind(string patternId, string kind, string[] param, out bool created)
        {

            // Both start cleared, so a kind that matches none of the branches returns null with
            // created false instead of throwing.
            XElement r=null;
            created = false;

            // The kinds are compared as string values. The EV branch reads only param[0]. The
            // other three read param[0] as the unit and param[1] as the channel or RM id, so they
            // need at least two entries, or indexing throws IndexOutOfRangeException. Example:
            // kind AnalogIn with {"1","4"} ensures the Analog for unit 1, channel 4.
            if(kind== AppConst.InputSourceKind_Ev)
            {
                r = InitPattern_BasePattern_InputSource_EV(patternId, param[0], out created);
            }
            else if( kind== AppConst.InputSourceKind_AnalogIn)
            {
                r = InitPattern_BasePattern_InputSource_Analog(patternId, param[0], param[1], out created);
            }
            else if( kind== AppConst.InputSourceKind_RmAux)
            {
                r = InitPattern_BasePattern_InputSource_RM_Aux(patternId, param[0], param[1], out created);
            }
            else if( kind== AppConst.InputSourceKind_NwUnit)
            {
                r = InitPattern_BasePattern_InputSource_ExtNW(patternId, param[0], param[1], out created);
            }

            return r;
        }


        //------------------------------------------------
        public XElement InitPattern_BasePattern_InputSource_VX(
            string patternId, string kind, string unitId, string[] param, out bool created)
        {
            // First ensures the kind-specific source element exists. Its created flag c0 is
            // discarded, because created here reports only the VX element.
            XElement r = InitPattern_BasePattern_InputSourceFromKind(patternId, kind, param, out bool c0);
            created = false;

            // r is null when the kind was not recognised or the sub-call gave null. The method
            // then returns null with created false.
            if(r!=null)
            {
                // The VX node is kept as a sibling of the source element, inside the element that
                // holds it. That is why the lookup runs from the parent and not from the document
                // root. A parentless source gives null.
                XElement em= r.Parent;
                if (em == null)
                    return null;
                // The relative path "./VX" matches only a direct child of that parent, so a VX
                // with this ID elsewhere in the pattern is not reused.
                r = em.XPathSelectElement("./VX[@ID='" + unitId + "']");
                created = (r == null);
                if (r == null)
                {
                    r = DefaultElement.Pattern_BasePattern_InputSource_VX(unitId);
                    em.Add(r);
                }
            }

            return r;
        }


        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern(string id, out bool created)
        {

            // A new broadcast pattern is appended to the Pattern element returned by InitPattern.
            // Its ancestor created flag is ignored.
            XElement r = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{id}']");
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern(id);
                bool bo;
                XElement re = InitPattern(out bo);
                re.Add(r);
            }

            return r;
        }

        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_InputSource(string patternId, out bool created)
        {

            // The query takes the first InputSource child, whatever its Kind. A new one is made
            // only when the pattern has none, so the kind-specific methods below share this single
            // container.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/InputSource"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern(patternId, out bo);
                bp.Add(r);
            }

            return r;

        }


        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_InputSource_XX(string patternId, string kind, out bool created)
        {
            // Routes by kind. The literal "2" selects the chime source. RmAux passes the kind
            // through to the RM method. Any other kind returns null with created false.
            created = false;
            XElement r=null;
            if (kind== AppConst.InputSourceKind_Ev )
            {
                r = InitPattern_GeneralBroadcastPattern_InputSource_EV
                (
                    patternId,
                    out created
                    );
            }
            else if( kind== AppConst.InputSourceKind_AnalogIn)
            {
                r = InitPattern_GeneralBroadcastPattern_InputSource_Analog
                (
                    patternId,
                    out created
                    );
            }
            else if (kind==AppConst.InputSourceKind_RmAux)
            {
                r = InitPattern_GeneralBroadcastPattern_InputSource_RM(
                    patternId,
                    kind,
                    out created
                    );
            }
            else if (kind==AppConst.InputSourceKind_NwUnit)
            {
                r = InitPattern_GeneralBroadcastPattern_InputSource_ExtNW
                (
                    patternId,
                    out created
                    );
            }
            else if (kind=="2")
            {
                r = InitPattern_GeneralBroadcastPattern_InputSource_Chime(patternId, out created);
            }

            return r;
        }


        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_InputSource_EV(string patternId, out bool created)
        {

            // A match needs both Kind=Ev on the InputSource and an EV child. If the InputSource
            // holds another kind, the lookup fails and the creation branch reuses and rewrites
            // that same container.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/InputSource[@Kind='{AppConst.InputSourceKind_Ev}']/EV"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource_EV();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern_InputSource(patternId, out bo);
                if (bp == null)
                    return null;
                // RemoveNodes drops every child node but keeps the attributes, and Kind is then
                // overwritten. For example, an InputSource with Kind=AnalogIn and an Analog child
                // loses the Analog, becomes Kind=Ev and gets the new EV. RemoveNodes must run
                // before Add, or the new child would be removed too.
                bp.RemoveNodes();
                bp.SetAttributeValue("Kind", AppConst.InputSourceKind_Ev);
                bp.Add(r);
            }

            return r;

        }


        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_InputSource_Analog(string patternId, out bool created)
        {

            // Unlike the base-pattern version, no unit or channel is part of the key. Any Analog
            // under an analog-kind source matches.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/InputSource[@Kind='{AppConst.InputSourceKind_AnalogIn}']/Analog"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource_Analog();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern_InputSource(patternId, out bo);
                if (bp == null)
                    return null;
                // Clears the shared InputSource in the same way, so a previous source of another
                // kind is replaced by this Analog.
                bp.RemoveNodes();
                bp.SetAttributeValue("Kind", AppConst.InputSourceKind_AnalogIn);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_InputSource_RM(string patternId, string kind, out bool created)
        {

            // The Kind filter comes from the caller, so the RM found must sit under an InputSource
            // tagged with exactly that kind.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/InputSource[@Kind='{kind}']/RM"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource_RM();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern_InputSource(patternId, out bo);
                if (bp == null)
                    return null;
                bp.RemoveNodes();
                // Writes the caller's kind, so the next lookup with the same kind finds this RM.
                bp.SetAttributeValue("Kind", kind);
                bp.Add(r);
            }

            return r;
        }

        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_InputSource_RM_Aux(string patternId, out bool created)
        {
            // Fixes the kind to RmAux, the same value the dispatcher above passes for that case.
            return InitPattern_GeneralBroadcastPattern_InputSource_RM(patternId, AppConst.InputSourceKind_RmAux, out created);
        }
        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_InputSource_ExtNW(string patternId, out bool created)
        {

            // The ExtNW match has no ID or channel filter. Any ExtNW under a network-unit source
            // matches.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/InputSource[@Kind='{AppConst.InputSourceKind_NwUnit}']/ExtNW"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource_ExtNW();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern_InputSource(patternId, out bo);
                if (bp == null)
                    return null;
                bp.RemoveNodes();
                bp.SetAttributeValue("Kind", AppConst.InputSourceKind_NwUnit);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_InputSource_Chime(string patternId, out bool created)
        {

            // The interpolation {2} turns the integer 2 into the text '2'. This matches the string
            // "2" the dispatcher checks and the attribute written below.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/InputSource[@Kind='{2}']/Chime"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource_Chime();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern_InputSource(patternId, out bo);
                if (bp == null)
                    return null;
                bp.RemoveNodes();
                // SetAttributeValue stores the string form of the integer, "2", so the query above
                // matches the node written here.
                bp.SetAttributeValue("Kind", 2);
                bp.Add(r);
            }

            return r;
        }

        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_OutputTarget(string patternId, out bool created)
        {

            // Like InputSource, this takes the first OutputTarget child whatever its Kind, and
            // creates one only when none exists.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/OutputTarget"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_OutputTarget();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern(patternId, out bo);
                bp.Add(r);
            }

            return r;

        }
        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_OutputTarget_ZonePattern(string patternId, out bool created)
        {

            // ZonePattern, Zone and ExtNWUnit share one OutputTarget container. A match needs both
            // the Kind attribute and the child element.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/OutputTarget[@Kind='{AppConst.OutputTargetKind_ZonePattern}']/ZonePattern"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_OutputTarget_ZonePattern();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern_OutputTarget(patternId, out bo);
                if (bp == null)
                    return null;
                // Clears the container and retags Kind. For example, a target holding a Zone with
                // Kind=Zone becomes Kind=ZonePattern with only the new ZonePattern child.
                bp.RemoveNodes();
                bp.SetAttributeValue("Kind", AppConst.OutputTargetKind_ZonePattern);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_OutputTarget_Zone(string patternId, out bool created)
        {

            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/OutputTarget[@Kind='{AppConst.OutputTargetKind_Zone}']/Zone"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_OutputTarget_Zone();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern_OutputTarget(patternId, out bo);
                if (bp == null)
                    return null;
                // Any ZonePattern or ExtNWUnit left in the shared target is dropped here before
                // the Zone is added.
                bp.RemoveNodes();
                bp.SetAttributeValue("Kind", AppConst.OutputTargetKind_Zone);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_OutputTarget_ExtNWUnit(string patternId, out bool created)
        {

            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/OutputTarget[@Kind='{AppConst.OutputTargetKind_NwUnit}']/ExtNWUnit"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_OutputTarget_ExtNWUnit();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern_OutputTarget(patternId, out bo);
                if (bp == null)
                    return null;
                // Any earlier zone or zone-pattern target is cleared, so the network-unit target
                // becomes the only child.
                bp.RemoveNodes();
                bp.SetAttributeValue("Kind", AppConst.OutputTargetKind_NwUnit);
                bp.Add(r);
            }

            return r;
        }

        //------------------------------------------------
        public XElement InitPattern_GeneralBroadcastPattern_Chime(string patternId, out bool created)
        {

            // This Chime is a direct child of the broadcast pattern. It is separate from the Chime
            // source kept inside InputSource, and is appended without clearing anything.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternId}']/Chime"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_GeneralBroadcastPattern_Chime();
                bool bo;
                XElement bp = InitPattern_GeneralBroadcastPattern(patternId, out bo);
                bp.Add(r);
            }

            return r;
        }

        //------------------------------------------------
        public XElement InitPattern_ControlOutputPattern(string id, out bool created)
        {

            // The lookup goes through XControlOutputPattern, not an inline query. A null from it
            // is what triggers creating a default pattern under the element from InitPattern.
            XElement r = XControlOutputPattern(id);
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_ControlOutputPattern(id);
                bool bo;
                XElement re = InitPattern(out bo);
                re.Add(r);
            }

            return r;
        }

        //------------------------------------------------
        public XElement InitPattern_ControlOutputPattern_VX(string patternId, string unitId, out bool created)
        {

            // The VX element is keyed by its ID under the pattern with patternId. If missing, the
            // pattern is found or created first and the VX is appended to it.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/ControlOutputPattern[@ID='{patternId}']/VX[@ID='{unitId}']"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_ControlOutputPattern_VX(unitId);
                bool bo;
                XElement re = InitPattern_ControlOutputPattern(patternId, out bo);
                re.Add(r);
            }

            return r;
        }

        //------------------------------------------------
        public XElement InitPattern_InterlockingEmergencyModePattern(out bool created)
        {

            // There is no ID filter, so the first such pattern under Pattern is returned, and one
            // is created only when none exists.
            XElement r = Xdoc?.XPathSelectElement(
                $"//VX3000System/SystemPreset/Pattern/InterlockingEmergencyModePattern"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Pattern_InterlockingEmergencyModePattern();
                bool bo;
                XElement re = InitPattern(out bo);
                re.Add(r);
            }

            return r;
        }





        //------------------------------------------------
        public XElement InitEvent(out bool created)
        {

            // Event is the root of the event chain. When it is missing, it is appended under the
            // element from InitSystemPreset.
            XElement r = Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event");
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event();
                bool bo;
                XElement bp = InitSystemPreset(out bo);
                bp.Add(r);
            }

            return r;

        }
        //------------------------------------------------
        public XElement InitEvent_VXEvent(string kind, string id, out bool created)
        {

            // VXEvent is keyed by both Kind and ID, so the same ID under two kinds gives two
            // separate elements.
            XElement r = Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + id + "']");
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent(kind, id);
                bool bo;
                XElement bp = InitEvent(out bo);
                bp.Add(r);
            }

            return r;

        }

        //------------------------------------------------
        public XElement InitEvent_VXEvent_ControlInputEvent(string kind, string unitId, string cin, out bool created)
        {

            // This chain uses the caller's kind. The RM and CT methods below fix the kind to
            // UnitType_VX instead.
            XElement r = Xdoc?.XPathSelectElement(
                "//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/ControlInputEvent[@ID='" + cin + "']"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_ControlInputEvent(cin);
                bool bo;
                XElement bp = InitEvent_VXEvent(kind, unitId, out bo);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitEvent_VXEvent_ControlInputEvent_Content(string kind, string unitId, string cin, out bool created)
        {

            // A missing Content first ensures its ControlInputEvent, which in turn ensures the
            // VXEvent and then Event. Each level is created only if absent.
            XElement r = Xdoc?.XPathSelectElement(
                "//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/ControlInputEvent[@ID='" + cin + "']/Content"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_ControlInputEvent_Content();
                bool bo;
                XElement bp = InitEvent_VXEvent_ControlInputEvent(kind, unitId, cin, out bo);
                bp.Add(r);
            }

            return r;
        }





        //------------------------------------------------
        public XElement InitEvent_VXEvent_RMEvent(string unitId, string rmId, out bool created)
        {

            // The kind is fixed, so RM events always sit under a VXEvent whose Kind is
            // UnitType_VX.
            string kind = AppConst.UnitType_VX;
            XElement r = Xdoc?.XPathSelectElement(
                "//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/RMEvent[@ID='" + rmId + "']"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_RMEvent(rmId);
                bool bo;
                XElement bp = InitEvent_VXEvent(kind, unitId, out bo);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitEvent_VXEvent_RMEvent_KeyEvent(string unitId, string rmId, string keyId, out bool created)
        {

            // Keyed by unit, RM and key ids. If missing, the RMEvent is ensured first and the
            // KeyEvent is appended to it.
            string kind = AppConst.UnitType_VX;
            XElement r = Xdoc?.XPathSelectElement(
                "//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/RMEvent[@ID='" + rmId + "']/KeyEvent[@ID='" + keyId + "']"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_RMEvent_KeyEvent(keyId);
                bool bo;
                XElement bp = InitEvent_VXEvent_RMEvent(unitId, rmId, out bo);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitEvent_VXEvent_RMEvent_KeyEvent_Content(string unitId, string rmId, string keyId, out bool created)
        {

            // Trace with ids 1, 2, 3 when only Event exists: Content is missing, so KeyEvent is
            // ensured. That calls RMEvent, then VXEvent, which creates VXEvent ID 1, then RMEvent
            // ID 2, then KeyEvent ID 3, and finally Content. Only the Content flag reaches the
            // caller.
            string kind = AppConst.UnitType_VX;
            XElement r = Xdoc?.XPathSelectElement(
                "//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/RMEvent[@ID='" + rmId + "']/KeyEvent[@ID='" + keyId + "']/Content"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_RMEvent_KeyEvent_Content();
                bool bo;
                XElement bp = InitEvent_VXEvent_RMEvent_KeyEvent(unitId, rmId, keyId, out bo);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitEvent_VXEvent_RMEvent_ControlInputEvent(string unitId, string rmid, string cin, out bool created)
        {

            // The lookup is delegated to XRmControlInputEvent. On a miss, the parent comes from
            // InitEvent_VXEvent_RMEvent, which fixes the VXEvent kind.
            XElement r = XRmControlInputEvent(unitId, rmid, cin);
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_RMEvent_ControlInputEvent(cin);
                bool bo;
                XElement bp = InitEvent_VXEvent_RMEvent(unitId, rmid, out bo);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitEvent_VXEvent_RMEvent_ControlInputEvent_Content(string unitId, string rmid, string cin, out bool created)
        {

            // The lookup is delegated to XRmCInContent. A null result makes the method build the
            // ControlInputEvent chain and then append a default Content.
            XElement r = XRmCInContent(unitId, rmid, cin);
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_RMEvent_ControlInputEvent_Content();
                bool bo;
                XElement bp = InitEvent_VXEvent_RMEvent_ControlInputEvent(unitId, rmid, cin, out bo);
                bp.Add(r);
            }

            return r;
        }

        //------------------------------------------------
        public XElement InitEvent_VXEvent_CTEvent(string unitId, string ctId, out bool created)
        {

            // The CT branch mirrors the RM branch: kind fixed to UnitType_VX, and the CTEvent is
            // keyed by ctId under the unit's VXEvent.
            string kind = AppConst.UnitType_VX;
            XElement r = Xdoc?.XPathSelectElement(
                "//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/CTEvent[@ID='" + ctId + "']"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_CTEvent(ctId);
                bool bo;
                XElement bp = InitEvent_VXEvent(kind, unitId, out bo);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitEvent_VXEvent_CTEvent_VolumeEvent(string unitId, string ctId, string volId, out bool created)
        {

            // Keyed by unit, CT and volume ids. If missing, the CTEvent is ensured first, which
            // can create the VXEvent and Event above it.
            string kind = AppConst.UnitType_VX;
            XElement r = Xdoc?.XPathSelectElement(
                "//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/CTEvent[@ID='" + ctId + "']/VolumeEvent[@ID='" + volId + "']"
                );
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_CTEvent_VolumeEvent(volId);
                bool bo;
                XElement bp = InitEvent_VXEvent_CTEvent(unitId, ctId, out bo);
                bp.Add(r);
            }

            return r;
        }
        //------------------------------------------------
        public XElement InitEvent_VXEvent_CTEvent_VolumeEvent_Content(string unitId, string ctId, string volId, out bool created)
        {

            string kind = AppConst.UnitType_VX;
            XElement r = Xdoc?.XPathSelectElement(
                "//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/CTEvent[@ID='" + ctId + "']/VolumeEvent[@ID='" + volId + "']/Content"
                );

            // Only the Content level is reported. Flags from the VolumeEvent, CTEvent and VXEvent
            // calls are discarded in bo.
            created = (r == null);

            if (r == null)
            {
                r = DefaultElement.Event_VXEvent_CTEvent_VolumeEvent_Content();
                bool bo;
                XElement bp = InitEvent_VXEvent_CTEvent_VolumeEvent(unitId, ctId, volId, out bo);
                bp.Add(r);
            }

            return r;
        }
        #endregion

    }

}
