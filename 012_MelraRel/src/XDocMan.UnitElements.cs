/*
 * Read-only navigation over an XML configuration document held in Xdoc, with the accessors built
 * in three layers per element kind: a collection of children, a lookup of one child by an
 * identifying attribute, and the string value of one attribute on that child. Each layer calls the
 * one above it, so every call walks down again from the document root through the SystemPreset
 * element and nothing is cached. A missing ancestor, child or attribute anywhere on the path
 * yields null for single elements and values. Collections fall back to XEmpty instead, so lookups
 * can be chained without null checks.
 */
using System;

using System.Collections.Generic;

using System.Linq;



using System.Xml.Linq;
//MelraRel.XDocMan
namespace MelraRel
{
    public partial class XDocMan : System.Windows.Threading.DispatcherObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The root of every other accessor here; when Xdoc is null or lacks either of these two
        /// elements, every method below returns null or falls back to XEmpty.
        /// </summary>
        public XElement XSystemPreset() => Xdoc?.Element("VX3000System")?.Element("SystemPreset");
        /// <summary>
        /// Attribute names are matched exactly and case-sensitively, so a request for "id" does not
        /// find an "ID" attribute.
        /// </summary>
        public string XSystemPreset(string attr) => XSystemPreset()?.Attribute(attr)?.Value;



        /// <summary>
        /// Element returns only the first child with the name, so any later siblings with the same
        /// name are unreachable through these single-element accessors.
        /// </summary>
        public XElement XFailure() => XSystemPreset()?.Element("Failure");
        public string XFailure(string attr) => XFailure()?.Attribute(attr)?.Value;

        public XElement XGeneralBroadcast() => XSystemPreset()?.Element("General_Broadcast");
        public string XGeneralBroadcast(string attr) => XGeneralBroadcast()?.Attribute(attr)?.Value;


        /// <summary>
        /// The element name is spelled exactly as in the document and must match it character for
        /// character.
        /// </summary>
        public XElement XEmergecyBroadcast() => XSystemPreset()?.Element("Emergecy_Broadcast");
        public string XEmergecyBroadcast(string attr) => XEmergecyBroadcast()?.Attribute(attr)?.Value;

        public XElement XNetworkAreaConfig() => XSystemPreset()?.Element("NetworkAreaConfig");
        /// <summary>
        /// Elements is evaluated lazily, so the sequence reflects the document as it is when
        /// enumerated, not when this method was called.
        /// </summary>
        public IEnumerable<XElement> XNetworkArea() => XNetworkAreaConfig()?.Elements("NetworkArea") ?? XEmpty;
        /// <summary>
        /// The comparison is exact and ordinal. With duplicate IDs the first in document order
        /// wins. A null id matches the first child that has no ID attribute at all, since its
        /// missing value also compares as null.
        /// </summary>
        public XElement XNetworkArea(string id) => XNetworkArea().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XNetworkArea(string id, string attr) => XNetworkArea(id)?.Attribute(attr)?.Value;

        public XElement XUnitConfig() => XSystemPreset()?.Element("UnitConfig");
        /// <summary>
        /// The unit list lives under UnitConfig, separate from the Surveillance list that XUnit
        /// reads; both are keyed by the same kind of ID string.
        /// </summary>
        public IEnumerable<XElement> XVX3000Unit() => XUnitConfig()?.Elements("VX-3000Unit") ?? XEmpty;
        public XElement XVX3000Unit(string id) => XVX3000Unit().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XVX3000Unit(string id, string attr) => XVX3000Unit(id)?.Attribute(attr)?.Value;
        /// <summary>
        /// A child list of one unit: vxid first selects the unit by ID, and an unknown vxid gives
        /// XEmpty rather than null.
        /// </summary>
        public IEnumerable<XElement> XDAUnit(string vxid) => XVX3000Unit(vxid)?.Elements("DAUnit") ?? XEmpty;
        public XElement XDAUnit(string vxid, string id) => XDAUnit(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XDAUnit(string vxid, string id, string attr) => XDAUnit(vxid, id)?.Attribute(attr)?.Value;


        public IEnumerable<XElement> XRMUnit(string vxid) => XVX3000Unit(vxid)?.Elements("RMUnit") ?? XEmpty;
        public XElement XRMUnit(string vxid,string id) => XRMUnit(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XRMUnit(string vxid, string id, string attr) => XRMUnit(vxid, id)?.Attribute(attr)?.Value;

        /// <summary>
        /// Two-level path: the unit by vxid, then its child by rmid. A miss at either level
        /// produces null.
        /// </summary>
        public XElement XChime(string vxid, string rmid) => XRMUnit(vxid,rmid)?.Element("Chime");
        public string XChime(string vxid, string rmid, string attr) => XChime(vxid, rmid)?.Attribute(attr)?.Value;

        /// <summary>
        /// The same vxid/rmid scoping is shared by the Key, ControlInput and ControlOutput
        /// accessors below, so a Key ID is only unique within its parent element, not across the
        /// document.
        /// </summary>
        public IEnumerable<XElement> XKey(string vxid, string rmid) => XRMUnit(vxid, rmid)?.Elements("Key") ?? XEmpty;
        public XElement XKey(string vxid, string rmid, string id) => XKey(vxid,rmid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XKey(string vxid, string rmid, string id, string attr) => XKey(vxid, rmid, id)?.Attribute(attr)?.Value;

        /// <summary>
        /// These ControlInput elements sit under a single RMUnit child and are distinct from the
        /// unit-level ControlInput elements read by XControlInput.
        /// </summary>
        public IEnumerable<XElement> XRmControlInput(string vxid, string rmid) => XRMUnit(vxid, rmid)?.Elements("ControlInput") ?? XEmpty;
        public XElement XRmControlInput(string vxid, string rmid,string id) => XRmControlInput(vxid, rmid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XRmControlInput(string vxid, string rmid, string id, string attr) => XRmControlInput(vxid, rmid,id)?.Attribute(attr)?.Value;


        public IEnumerable<XElement> XRmControlOutput(string vxid,string rmid) => XRMUnit(vxid, rmid)?.Elements("ControlOutput") ?? XEmpty;
        public XElement XRmControlOutput(string vxid, string rmid, string id) => XRmControlOutput(vxid, rmid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XRmControlOutput(string vxid, string rmid, string id, string attr) => XRmControlOutput(vxid, rmid,id)?.Attribute(attr)?.Value;

        public XElement XRM500(string vxid, string rmid) => XRMUnit(vxid, rmid)?.Element("RM-500");
        public string XRM500(string vxid, string rmid, string attr) => XRM500(vxid, rmid)?.Attribute(attr)?.Value;


        /// <summary>
        /// Like the other unit-level lists, the result is empty both when the unit is missing and
        /// when it has no such children.
        /// </summary>
        public IEnumerable<XElement> XIsolateUnit(string vxid) => XVX3000Unit(vxid)?.Elements("IsolateUnit") ?? XEmpty;
        public XElement XIsolateUnit(string vxid,string id) => XIsolateUnit(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XIsolateUnit(string vxid,string id,string attr) => XIsolateUnit(vxid, id)?.Attribute(attr)?.Value;


        public IEnumerable<XElement> XAudioInput(string vxid) => XVX3000Unit(vxid)?.Elements("AudioInput") ?? XEmpty;
        public XElement XAudioInput(string vxid, string id) => XAudioInput(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XAudioInput(string vxid, string id, string attr) => XAudioInput(vxid, id)?.Attribute(attr)?.Value;

        /// <summary>
        /// The AnalogInput child is looked up inside the AudioInput element selected by id; the PM
        /// variant further down follows the same shape one level deeper.
        /// </summary>
        public XElement XAnalogInput(string vxid, string id) => XAudioInput(vxid, id)?.Element("AnalogInput");
        public string XAnalogInput(string vxid, string id,string attr) => XAnalogInput(vxid, id)?.Attribute(attr)?.Value;
        

        public IEnumerable<XElement> XAudioOutput(string vxid) => XVX3000Unit(vxid)?.Elements("AudioOutput") ?? XEmpty;
        public XElement XAudioOutput(string vxid, string id) => XAudioOutput(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XAudioOutput(string vxid, string id, string attr) => XAudioOutput(vxid, id)?.Attribute(attr)?.Value;

       


        /// <summary>
        /// Reads ControlInput elements that are direct children of the unit, not those nested under
        /// an RMUnit or a PM element.
        /// </summary>
        public IEnumerable<XElement> XControlInput(string vxid) => XVX3000Unit(vxid)?.Elements("ControlInput") ?? XEmpty;
        public XElement XControlInput(string vxid, string id) =>  XControlInput(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XControlInput(string vxid, string id, string attr) => XControlInput(vxid, id)?.Attribute(attr)?.Value;

        public IEnumerable<XElement> XControlOutput(string vxid) => XVX3000Unit(vxid)?.Elements("ControlOutput") ?? XEmpty;
        public XElement XControlOutput(string vxid, string id) => XControlOutput(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XControlOutput(string vxid, string id, string attr) => XControlOutput(vxid, id)?.Attribute(attr)?.Value;

        /// <summary>
        /// Returns every matching child of the unit, not just one, so the AmpScope accessors below
        /// see the children of all of them.
        /// </summary>
        public IEnumerable<XElement> XVX_3008F(string vxid) => XVX3000Unit(vxid)?.Elements("VX-3008F") ?? XEmpty;
        /// <summary>
        /// The Elements extension on a sequence flattens the AmpScope children of every element
        /// from XVX_3008F in document order. For example, two such elements with 4 and 3 AmpScope
        /// children give a 7-item sequence indexed 0 to 6.
        /// </summary>
        public IEnumerable<XElement> XAmpScope(string vxid) => XVX_3008F(vxid)?.Elements("AmpScope") ?? XEmpty;
        /// <summary>
        /// Positional lookup into the flattened sequence above, used where the caller knows an
        /// ordinal position rather than an ID.
        /// </summary>
        public XElement XAmpScope(string vxid, int index)
        {
            try
            {
                // ElementAt throws for a negative index or one past the end. With 7 items, index 7
                // or -1 throws.
                return XAmpScope(vxid).ElementAt(index);
            }
            catch
            {
                // Any exception, including the out-of-range case, becomes null, so callers cannot
                // tell a bad index from a missing unit.
                return null;
            }

        }
        /// <summary>
        /// Combines the positional lookup with the usual attribute read, so an out-of-range index
        /// gives a null value.
        /// </summary>
        public string XAmpScope(string vxid, int index, string attr) => XAmpScope(vxid, index)?.Attribute(attr)?.Value;
        /// <summary>
        /// The same attribute read but keyed by ID over the flattened sequence. The first match
        /// across all parents wins if two share an ID.
        /// </summary>
        public string XAmpScope(string vxid, string id, string attr) => XAmpScope(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id)?.Attribute(attr)?.Value;

        /// <summary>
        /// Sits directly under UnitConfig rather than under a unit, so it takes no vxid.
        /// </summary>
        public IEnumerable<XElement> XNetworkUnit() => XUnitConfig()?.Elements("NetworkUnit") ?? XEmpty;
        public XElement XNetworkUnit(string id) => XNetworkUnit().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XNetworkUnit(string id, string attr) => XNetworkUnit(id)?.Attribute(attr)?.Value;

        public IEnumerable<XElement> XStandbyAMPSharing() => XUnitConfig()?.Elements("StandbyAMPSharing") ?? XEmpty;
        /// <summary>
        /// Keyed on the From attribute instead of ID; the parameter named id is compared against
        /// From.
        /// </summary>
        public XElement XStandbyAMPSharing(string id) => XStandbyAMPSharing().FirstOrDefault(x => x.Attribute("From")?.Value == id);
        public string XStandbyAMPSharing(string id, string attr) => XStandbyAMPSharing(id)?.Attribute(attr)?.Value;


        /// <summary>
        /// Looked up by the CT element's own ID within the unit chosen by vxid.
        /// </summary>
        public IEnumerable<XElement> XVX3000CT(string vxid) => XVX3000Unit(vxid)?.Elements("VX-3000CT") ?? XEmpty;
        public XElement XVX3000CT(string vxid,string id) => XVX3000CT(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XVX3000CT(string vxid, string id, string attr) => XVX3000CT(vxid, id)?.Attribute(attr)?.Value;

        /// <summary>
        /// The volume list is empty when either the unit or the CT element is missing, and a single
        /// volume is then null.
        /// </summary>
        public IEnumerable<XElement> XCTVolume(string vxid,string ctid) => XVX3000CT(vxid, ctid)?.Elements("Volume") ?? XEmpty;
        public XElement XCTVolume(string vxid,string ctid,string id) => XCTVolume(vxid, ctid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XCTVolume(string vxid, string ctid, string id, string attr) => XCTVolume(vxid, ctid,id)?.Attribute(attr)?.Value;


        public IEnumerable<XElement> XVX3000PM(string vxid) => XVX3000Unit(vxid)?.Elements("VX-3000PM") ?? XEmpty;
        public XElement XVX3000PM(string vxid,string id) => XVX3000PM(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XVX3000PM(string vxid, string id, string attr) => XVX3000PM(vxid, id)?.Attribute(attr)?.Value;

        /// <summary>
        /// Input children of one PM element. PM IDs are scoped to their unit, so the same pmid
        /// under another vxid names a different element.
        /// </summary>
        public IEnumerable<XElement> XPmAudioInputForPM(string vxid, string pmid) => XVX3000PM(vxid, pmid)?.Elements("AudioInputForPM") ?? XEmpty;
        public XElement XPmAudioInputForPM(string vxid, string pmid,string id) => XPmAudioInputForPM(vxid, pmid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XPmAudioInputForPM(string vxid, string pmid, string id, string attr) =>XPmAudioInputForPM(vxid, pmid,id) ?.Attribute(attr)?.Value;
        /// <summary>
        /// Three-level path, unit then PM then input, ending at the first AnalogInput child of that
        /// input.
        /// </summary>
        public XElement XPmAnalogInput(string vxid, string pmid,string id) => XPmAudioInputForPM(vxid, pmid, id)?.Element("AnalogInput");
        public string XPmAnalogInput(string vxid, string pmid, string id, string attr) => XPmAnalogInput(vxid, pmid,id)?.Attribute(attr)?.Value;

        public IEnumerable<XElement> XPmControlInput(string vxid, string pmid) => XVX3000PM(vxid, pmid)?.Elements("ControlInput") ?? XEmpty;
        public XElement XPmControlInput(string vxid, string pmid,string id) => XPmControlInput(vxid, pmid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XPmControlInput(string vxid, string pmid, string id, string attr) => XPmControlInput(vxid, pmid,id)?.Attribute(attr)?.Value;

        public IEnumerable<XElement> XPmControlOutput(string vxid, string pmid) => XVX3000PM(vxid, pmid)?.Elements("ControlOutput") ?? XEmpty;
        public XElement XPmControlOutput(string vxid, string pmid,string id) => XPmControlOutput(vxid, pmid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XPmControlOutput(string vxid, string pmid, string id, string attr) => XPmControlOutput(vxid, pmid,id)?.Attribute(attr)?.Value;
        #region Surveillance && Unit
        /// <summary>
        /// Surveillance is a sibling of UnitConfig under SystemPreset, and the accessors in this
        /// region read only from it.
        /// </summary>
        public XElement XSurveillance() => XSystemPreset()?.Element("Surveillance");
        public IEnumerable<XElement> XInterval() => XSurveillance()?.Elements("Interval") ?? XEmpty;
        public XElement XInterval(string id) => XInterval().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XInterval(string id, string attr) => XInterval(id)?.Attribute(attr)?.Value;

        /// <summary>
        /// These Unit elements are the Surveillance records, matched by ID, not the configuration
        /// units from XVX3000Unit.
        /// </summary>
        public IEnumerable<XElement> XUnit() => XSurveillance()?.Elements("Unit") ?? XEmpty;
        public XElement XUnit(string id) => XUnit().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XUnit(string id, string attr) => XUnit(id)?.Attribute(attr)?.Value;

        /// <summary>
        /// The parameter named vxid is passed to XUnit as a Surveillance Unit ID, so it only finds
        /// something when that list uses the same ID values.
        /// </summary>
        public IEnumerable<XElement> XUnitAMP(string vxid) => XUnit(vxid)?.Elements("AMP") ?? XEmpty;
        public XElement XUnitAMP(string vxid,string id) => XUnitAMP(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XUnitAMP(string vxid, string id, string attr) => XUnitAMP(vxid, id)?.Attribute(attr)?.Value;

        public IEnumerable<XElement> XUnitRM(string vxid) => XUnit(vxid)?.Elements("RM") ?? XEmpty;
        public XElement XUnitRM(string vxid, string id) => XUnitRM(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XUnitRM(string vxid, string id, string attr) => XUnitRM(vxid, id)?.Attribute(attr)?.Value;


        public IEnumerable<XElement> XUnitIsolator(string vxid) => XUnit(vxid)?.Elements("Isolator") ?? XEmpty;
        public XElement XUnitIsolator(string vxid, string id) => XUnitIsolator(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XUnitIsolator(string vxid, string id, string attr) => XUnitIsolator(vxid, id)?.Attribute(attr)?.Value;

        public IEnumerable<XElement> XUnitControlInput(string vxid) => XUnit(vxid)?.Elements("ControlInput") ?? XEmpty;
        public XElement XUnitControlInput(string vxid, string id) => XUnitControlInput(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XUnitControlInput(string vxid, string id, string attr) => XUnitControlInput(vxid, id)?.Attribute(attr)?.Value;

        /// <summary>
        /// Same pattern as the AMP, RM, Isolator and ControlInput lists: children of one
        /// Surveillance Unit, and XEmpty when the unit is absent.
        /// </summary>
        public IEnumerable<XElement> XUnitZone(string vxid) => XUnit(vxid)?.Elements("Zone") ?? XEmpty;
        public XElement XUnitZone(string vxid, string id) => XUnitZone(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XUnitZone(string vxid, string id, string attr) => XUnitZone(vxid, id)?.Attribute(attr)?.Value;

        #endregion
        #region EVSetting 
        /// <summary>
        /// EVSetting groups three independent lists: SyllableData, EVSource and ChimeSource.
        /// </summary>
        public XElement XEVSetting() => XSystemPreset()?.Element("EVSetting");
        public IEnumerable<XElement> XSyllableData() => XEVSetting()?.Elements("SyllableData") ?? XEmpty;
        public XElement XSyllableData(string id) => XSyllableData().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XSyllableData(string id, string attr) => XSyllableData(id)?.Attribute(attr)?.Value;
        public IEnumerable<XElement> XEVSource() => XEVSetting()?.Elements("EVSource") ?? XEmpty;
        public XElement XEVSource(string id) => XEVSource().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XEVSource(string id, string attr) => XEVSource(id)?.Attribute(attr)?.Value;

        /// <summary>
        /// Syllable elements are nested inside one EVSource, so a Syllable ID only resolves within
        /// the source chosen by evid.
        /// </summary>
        public IEnumerable<XElement> XSyllable(string evid) => XEVSource(evid)?.Elements("Syllable")?? XEmpty;
        public XElement XSyllable(string evid, string id) => XSyllable(evid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XSyllable(string evid, string id, string attr) => XSyllable(evid, id)?.Attribute(attr)?.Value;

        /// <summary>
        /// ChimeSource elements are direct children of EVSetting and unrelated to the Chime child
        /// reached through XChime.
        /// </summary>
        public IEnumerable<XElement> XChimeSource() => XEVSetting()?.Elements("ChimeSource") ?? XEmpty;
        public XElement XChimeSource(string id) => XChimeSource().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
        public string XChimeSource(string id, string attr) => XChimeSource(id)?.Attribute(attr)?.Value;

        #endregion

        #region Priority
        /// <summary>
        /// Priority entries are read from SystemPreset, alongside the unit and surveillance
        /// sections.
        /// </summary>
        public XElement XPriority() => XSystemPreset()?.Element("Priority");
        public IEnumerable<XElement> XPriorityControl() => XPriority()?.Elements("PriorityControl") ?? XEmpty;
        /// <summary>
        /// Matched on the Value attribute, not ID, so the id argument must equal that attribute's
        /// text exactly.
        /// </summary>
        public XElement XPriorityControl(string id) => XPriorityControl().FirstOrDefault(x => x.Attribute("Value")?.Value == id);
        public string XPriorityControl(string id, string attr) => XPriorityControl(id)?.Attribute(attr)?.Value;

        /// <summary>
        /// Returns the AnalogPriority children of the Priority element, or XEmpty when Priority or
        /// the preset is missing.
        /// </summary>
        public IEnumerable<XElement> XAnalogPriority() => XPriority()?.Elements("AnalogPriority") ?? XEmpty;
        /// <summary>
        /// Uses Where instead of FirstOrDefault, so every entry whose ID equals vxid is returned in
        /// document order, for example three entries sharing one ID all come back. The filter is
        /// lazy and yields an empty sequence when none match.
        /// </summary>
        public IEnumerable<XElement> XAnalogPriority(string vxid) => XAnalogPriority().Where(x => x.Attribute("ID")?.Value == vxid);
        #endregion
    }

   
}
