/*
 * Get-or-create helpers for the in-memory configuration XML held in Xdoc, covering the unit
 * configuration, surveillance, EV setting, priority and pattern sections under
 * VX3000System/SystemPreset. Each method looks up one element by its key attributes, using an
 * XPath query, a LINQ query or a lookup helper. When nothing matches, it takes a default element
 * from DefaultElement and appends it to a parent obtained from another Init method. Because each
 * parent is itself fetched through a get-or-create call, one call on a deep element builds every
 * missing ancestor above it, top first. The out flag reports only whether the requested element
 * itself was new, and the flags from the parent calls are dropped.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using Helper;
using Log;
using ResourceServiceLib;
using MelraRel.Properties;
namespace MelraRel
{
    public partial class XDocMan : System.Windows.Threading.DispatcherObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Looks up the AudioInput with the given ID under the VX-3000Unit whose ID is unitId.
        /// XPathSelectElement returns the first match in document order, so if an ID appears twice
        /// only the earlier element is ever returned. When Xdoc is null the null-conditional leaves
        /// the result null, so created is true and the default element is still built.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_AudioInput(string unitId, string ainId, out bool created)
        {
            // Both IDs are placed inside single quotes, so the attributes are compared as strings:
            // an ainId of "1" does not match ID="01".
            XElement XVX30_AudioInput = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput[@ID='{1}']", unitId, ainId));
            created = XVX30_AudioInput == null;
            if (XVX30_AudioInput == null)
            {
                // The new element is built before its parent is fetched. InitUnitConfig_VX3000Unit
                // is called only on a miss, so a hit leaves the document untouched, and the
                // parent's own created flag is ignored.
                XVX30_AudioInput = DefaultElement.UnitConfig_VX3000Unit_AudioInput(unitId, ainId);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit = InitUnitConfig_VX3000Unit(unitId, out savedChanges);
                // Add appends the element after the unit's existing children, so a newly created
                // input is not sorted by ID among its siblings.
                UnitConfig_VX3000Unit.Add(XVX30_AudioInput);
            }
            return XVX30_AudioInput;
        }
        /// <summary>
        /// Same get-or-create step one level deeper: AnalogInput has no key of its own and is
        /// identified only by its parent AudioInput.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_AudioInput_AnalogInput(string unitId, string ainId, out bool created)
        {
            XElement XVX30_AudioInput_AnalogInput = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput[@ID='{1}']/AnalogInput", unitId, ainId));
            created = XVX30_AudioInput_AnalogInput == null;
            if (XVX30_AudioInput_AnalogInput == null)
            {
                // The default is built from ainId alone, and unitId is used only to find or create
                // the parent. The discard drops the parent's flag, so a call on a unit with no
                // inputs creates both AudioInput and AnalogInput but reports created only for the
                // AnalogInput.
                XVX30_AudioInput_AnalogInput = DefaultElement.UnitConfig_VX3000Unit_AudioInput_AnalogInput(ainId);
                InitUnitConfig_VX3000Unit_AudioInput(unitId, ainId, out _).Add(XVX30_AudioInput_AnalogInput);
            }
            return XVX30_AudioInput_AnalogInput;
        }
        /// <summary>
        /// Same pattern as InitUnitConfig_VX3000Unit_AudioInput, applied to an AudioOutput keyed by
        /// aoutId under the VX-3000Unit.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_AudioOutput(string unitId, string aoutId, out bool created)
        {
            XElement XVX30_AudioOutput = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioOutput[@ID='{1}']", unitId, aoutId));
            created = XVX30_AudioOutput == null;
            if (XVX30_AudioOutput == null)
            {
                XVX30_AudioOutput = DefaultElement.UnitConfig_VX3000Unit_AudioOutput(unitId, aoutId, true);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit = InitUnitConfig_VX3000Unit(unitId, out savedChanges);
                UnitConfig_VX3000Unit.Add(XVX30_AudioOutput);
            }
            return XVX30_AudioOutput;
        }
        /// <summary>
        /// ControlInput is matched on unitId and cinId only. nameId is not part of the lookup and
        /// reaches only the default element, so an existing ControlInput is returned unchanged
        /// whatever nameId is passed.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_ControlInput(string unitId, string cinId, string nameId, out bool created)
        {
            XElement XVX30_ControlInput = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/ControlInput[@ID='{1}']", unitId, cinId));
            created = XVX30_ControlInput == null;
            if (XVX30_ControlInput == null)
            {
                XVX30_ControlInput = DefaultElement.UnitConfig_VX3000Unit_ControlInput(unitId, cinId, nameId);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit = InitUnitConfig_VX3000Unit(unitId, out savedChanges);
                UnitConfig_VX3000Unit.Add(XVX30_ControlInput);
            }
            return XVX30_ControlInput;
        }
        /// <summary>
        /// Mirrors the ControlInput method for ControlOutput: nameId feeds only a newly created
        /// default and never the search.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_ControlOutput(string unitId, string coutId, string nameId, out bool created)
        {
            XElement XVX30_ControlOutput = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/ControlOutput[@ID='{1}']", unitId, coutId));
            created = XVX30_ControlOutput == null;
            if (XVX30_ControlOutput == null)
            {
                XVX30_ControlOutput = DefaultElement.UnitConfig_VX3000Unit_ControlOutput(unitId, coutId, nameId);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit = InitUnitConfig_VX3000Unit(unitId, out savedChanges);
                UnitConfig_VX3000Unit.Add(XVX30_ControlOutput);
            }
            return XVX30_ControlOutput;
        }
        /// <summary>
        /// VX-3016F carries no key attribute, so the first such child of the unit is returned, and
        /// the default factory takes no arguments.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_VX3016F(string unitId, out bool created)
        {
            XElement VX3016F = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/VX-3016F", unitId));
            created = VX3016F == null;
            if (VX3016F == null)
            {
                VX3016F = DefaultElement.UnitConfig_VX3000Unit_VX3016F();
                bool savedChanges;
                XElement UnitConfig_VX3000Unit = InitUnitConfig_VX3000Unit(unitId, out savedChanges);
                UnitConfig_VX3000Unit.Add(VX3016F);
            }
            return VX3016F;
        }
        /// <summary>
        /// Same as the VX-3016F method but for a VX-3008F child.
        /// InitUnitConfig_VX3000Unit_VX3008F_AmpScope uses this method to get its parent.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_VX3008F(string unitId, out bool created)
        {
            XElement VX3008F = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/VX-3008F", unitId));
            created = VX3008F == null;
            if (VX3008F == null)
            {
                VX3008F = DefaultElement.UnitConfig_VX3000Unit_VX3008F();
                bool savedChanges;
                XElement UnitConfig_VX3000Unit = InitUnitConfig_VX3000Unit(unitId, out savedChanges);
                UnitConfig_VX3000Unit.Add(VX3008F);
            }
            return VX3008F;
        }
        /// <summary>
        /// AmpScope is matched by ID under the unit's VX-3008F. On a miss, the VX-3008F is fetched
        /// or created through InitUnitConfig_VX3000Unit_VX3008F, which in turn asks
        /// InitUnitConfig_VX3000Unit for the unit, so a single call can add elements at several
        /// levels.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_VX3008F_AmpScope(string unitId, string ampScopeId, out bool created)
        {
            XElement XVX30_VX3008F_AmpScope = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/VX-3008F/AmpScope[@ID='{1}']", unitId, ampScopeId));
            created = XVX30_VX3008F_AmpScope == null;
            if (XVX30_VX3008F_AmpScope == null)
            {
                XVX30_VX3008F_AmpScope = DefaultElement.UnitConfig_VX3000Unit_VX3008F_AmpScope(ampScopeId);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit_VX3008F = InitUnitConfig_VX3000Unit_VX3008F(unitId, out savedChanges);
                UnitConfig_VX3000Unit_VX3008F.Add(XVX30_VX3008F_AmpScope);
            }
            return XVX30_VX3008F_AmpScope;
        }
        /// <summary>
        /// The CT lookup is delegated to the XVX3000CT helper instead of an inline XPath query.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_VX3000CT(string unitId, string ctId, out bool created)
        {
            XElement XVX30_CT = XVX3000CT(unitId, ctId);
            created = XVX30_CT == null;
            if (XVX30_CT == null)
            {
                // A new CT element is appended straight to the element returned by InitUnitConfig,
                // not to a VX-3000Unit element. unitId reaches only the lookup helper and the
                // default factory.
                XVX30_CT = DefaultElement.UnitConfig_VX3000Unit_VX3000CT(unitId, ctId);
                bool savedChanges;
                InitUnitConfig(out savedChanges).Add(XVX30_CT);
            }
            return XVX30_CT;
        }
        /// <summary>
        /// This method lacks the Init prefix of its neighbours but still creates the Volume when
        /// XCTVolume finds none. It first creates the CT parent, if needed, through
        /// InitUnitConfig_VX3000Unit_VX3000CT.
        /// </summary>
        public XElement UnitConfig_VX3000Unit_VX3000CT_Volume(string unitId, string ctId, string volId, out bool created)
        {
            XElement XVX30_CT_Volume = XCTVolume(unitId, ctId, volId);
            created = XVX30_CT_Volume == null;
            if (XVX30_CT_Volume == null)
            {
                XVX30_CT_Volume = DefaultElement.UnitConfig_VX3000Unit_VX3000CT_Volume(unitId, ctId, volId);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit_VX3000CT = InitUnitConfig_VX3000Unit_VX3000CT(unitId, ctId, out savedChanges);
                UnitConfig_VX3000Unit_VX3000CT.Add(XVX30_CT_Volume);
            }
            return XVX30_CT_Volume;
        }

        public XElement UnitConfig_VX3000Unit_VX3000CT_Key(string unitId, string ctId, string keyId, out bool created)
        {
            // The Key is found with LINQ over the CT's direct Key children rather than with XPath.
            // If the CT is missing, the ?. short-circuits to null. A Key without an ID attribute
            // yields null and so matches only when keyId is also null. With two Keys of the same
            // ID, FirstOrDefault returns the first.
            XElement XVX30_CT_Key = XVX3000CT(unitId, ctId)?.Elements("Key").FirstOrDefault(x => x.Attribute("ID")?.Value == keyId);
            created = XVX30_CT_Key == null;
            if (XVX30_CT_Key == null)
            {
                XVX30_CT_Key = DefaultElement.UnitConfig_VX3000Unit_VX3000CT_Key(unitId, ctId, keyId);
                bool savedChanges;
                // If the CT was absent, this call creates and appends it first, so the new Key
                // ends up inside a fresh CT element.
                XElement UnitConfig_VX3000Unit_VX3000CT = InitUnitConfig_VX3000Unit_VX3000CT(unitId, ctId, out savedChanges);
                UnitConfig_VX3000Unit_VX3000CT.Add(XVX30_CT_Key);
            }
            return XVX30_CT_Key;
        }

        /// <summary>
        /// VX3000PM elements, like VX3000CT ones, are found through a helper, and new ones are
        /// appended directly under the element returned by InitUnitConfig.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_VX3000PM(string unitId, string pmId, out bool created)
        {
            XElement XVX30_PM = XVX3000PM(unitId, pmId);
            created = XVX30_PM == null;
            if (XVX30_PM == null)
            {
                XVX30_PM = DefaultElement.UnitConfig_VX3000Unit_VX3000PM(unitId, pmId);
                bool savedChanges;
                InitUnitConfig(out savedChanges).Add(XVX30_PM);
            }
            return XVX30_PM;
        }
        /// <summary>
        /// AudioInputForPM is looked up by unit, PM and input IDs through XPmAudioInputForPM. When
        /// it is missing, the PM is fetched or created first and the new element is appended to it.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_VX3000PM_AudioInputForPM(string unitId, string pmId, string ainId, out bool created)
        {
            XElement XVX30_PM_AudioInputForPM = XPmAudioInputForPM(unitId, pmId, ainId);
            created = XVX30_PM_AudioInputForPM == null;
            if (XVX30_PM_AudioInputForPM == null)
            {
                XVX30_PM_AudioInputForPM = DefaultElement.UnitConfig_VX3000Unit_VX3000PM_AudioInputForPM(unitId, pmId, ainId);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit_VX3000PM = InitUnitConfig_VX3000Unit_VX3000PM(unitId, pmId, out savedChanges);
                UnitConfig_VX3000Unit_VX3000PM.Add(XVX30_PM_AudioInputForPM);
            }
            return XVX30_PM_AudioInputForPM;
        }
        /// <summary>
        /// The parent here is the AudioInputForPM element, not the PM itself, so a single miss can
        /// build the PM, the AudioInputForPM and the AnalogInput in turn.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_VX3000PM_AudioInputForPM_AnalogInput(string unitId, string pmId, string ainId, out bool created)
        {
            XElement XVX30_PM_AnalogInput = XPmAnalogInput(unitId, pmId, ainId);
            created = XVX30_PM_AnalogInput == null;
            if (XVX30_PM_AnalogInput == null)
            {
                // As with the unit-level AnalogInput, the default depends only on ainId, and
                // unitId and pmId serve only to locate or create the parent.
                XVX30_PM_AnalogInput = DefaultElement.UnitConfig_VX3000Unit_VX3000PM_AudioInputForPM_AnalogInput(ainId);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit_VX3000PM = InitUnitConfig_VX3000Unit_VX3000PM_AudioInputForPM(unitId, pmId, ainId, out savedChanges);
                UnitConfig_VX3000Unit_VX3000PM.Add(XVX30_PM_AnalogInput);
            }
            return XVX30_PM_AnalogInput;
        }
        /// <summary>
        /// The PM ControlInput is keyed by unit, PM and control-input IDs and is appended to the PM
        /// element returned by InitUnitConfig_VX3000Unit_VX3000PM.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_VX3000PM_ControlInput(string unitId, string pmId, string cinId, out bool created)
        {
            XElement XVX30_PM_ControlInput = XPmControlInput(unitId, pmId, cinId);
            created = XVX30_PM_ControlInput == null;
            if (XVX30_PM_ControlInput == null)
            {
                XVX30_PM_ControlInput = DefaultElement.UnitConfig_VX3000Unit_VX3000PM_ControlInput(unitId, pmId, cinId);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit_VX3000PM = InitUnitConfig_VX3000Unit_VX3000PM(unitId, pmId, out savedChanges);
                UnitConfig_VX3000Unit_VX3000PM.Add(XVX30_PM_ControlInput);
            }
            return XVX30_PM_ControlInput;
        }
        /// <summary>
        /// Same as the PM ControlInput method, for a ControlOutput keyed by coutId under the same
        /// PM parent.
        /// </summary>
        public XElement InitUnitConfig_VX3000Unit_VX3000PM_ControlOutput(string unitId, string pmId, string coutId, out bool created)
        {
            XElement XVX30_PM_ControlOutput = XPmControlOutput(unitId, pmId, coutId);
            created = XVX30_PM_ControlOutput == null;
            if (XVX30_PM_ControlOutput == null)
            {
                XVX30_PM_ControlOutput = DefaultElement.UnitConfig_VX3000Unit_VX3000PM_ControlOutput(unitId, pmId, coutId);
                bool savedChanges;
                XElement UnitConfig_VX3000Unit_VX3000PM = InitUnitConfig_VX3000Unit_VX3000PM(unitId, pmId, out savedChanges);
                UnitConfig_VX3000Unit_VX3000PM.Add(XVX30_PM_ControlOutput);
            }
            return XVX30_PM_ControlOutput;
        }
        /// <summary>
        /// NetworkUnit sits directly under UnitConfig, beside the other unit-level elements, and is
        /// keyed by its ID attribute.
        /// </summary>
        public XElement InitUnitConfig_NetworkUnit(string unitId, out bool created)
        {
            XElement XNW_Unit = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/NetworkUnit[@ID='{0}']", unitId));
            created = XNW_Unit == null;
            if (XNW_Unit == null)
            {
                XNW_Unit = DefaultElement.UnitConfig_NetworkUnit(unitId);
                bool savedChanges;
                InitUnitConfig(out savedChanges).Add(XNW_Unit);
            }
            return XNW_Unit;
        }
        /// <summary>
        /// StandbyAMPSharing elements are keyed by their From attribute rather than by ID. Each
        /// source value gets one element, which holds the To children created by the next method.
        /// </summary>
        public XElement InitUnitConfig_StandbyAMPSharing(string fromId, out bool created)
        {
            XElement XNW_Unit = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing[@From='{0}']", fromId));
            created = XNW_Unit == null;
            if (XNW_Unit == null)
            {
                XNW_Unit = DefaultElement.UnitConfig_StandbyAMPSharing(fromId);
                bool savedChanges;
                InitUnitConfig(out savedChanges).Add(XNW_Unit);
            }
            return XNW_Unit;
        }

        /// <summary>
        /// The To child is matched on its own To attribute under the StandbyAMPSharing whose From
        /// is fromId. The default is built from toId only, and fromId just selects or creates the
        /// parent.
        /// </summary>
        public XElement InitUnitConfig_StandbyAMPSharing_To(string fromId, string toId, out bool created)
        {
            XElement StandbyAMPSharing_To = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing[@From='{0}']/To[@To='{1}']", fromId, toId));
            created = StandbyAMPSharing_To == null;
            if (StandbyAMPSharing_To == null)
            {
                StandbyAMPSharing_To = DefaultElement.UnitConfig_StandbyAMPSharing_To(toId);
                bool savedChanges;
                XElement UnitConfig_StandbyAMPSharing = InitUnitConfig_StandbyAMPSharing(fromId, out savedChanges);
                UnitConfig_StandbyAMPSharing.Add(StandbyAMPSharing_To);
            }
            return StandbyAMPSharing_To;
        }

        /// <summary>
        /// Surveillance is found by the XSurveillance helper and, when absent, appended to the
        /// element from InitSystemPreset. Every other Surveillance method below attaches its
        /// elements to the element this method returns.
        /// </summary>
        public XElement InitSurveillance(out bool created)
        {
            XElement XSur = XSurveillance();
            created = XSur == null;
            if (XSur == null)
            {
                XSur = DefaultElement.Surveillance();
                bool savedChanges;
                InitSystemPreset(out savedChanges).Add(XSur);
            }
            return XSur;
        }

        /// <summary>
        /// Interval is keyed by ID and sits directly under Surveillance.
        /// </summary>
        public XElement InitSurveillance_Interval(string id, out bool created)
        {
            XElement XSur_Interval = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Surveillance/Interval[@ID='{0}']", id));
            created = XSur_Interval == null;
            if (XSur_Interval == null)
            {
                XSur_Interval = DefaultElement.Surveillance_Interval(id);
                bool savedChanges;
                InitSurveillance(out savedChanges).Add(XSur_Interval);
            }
            return XSur_Interval;
        }

        /// <summary>
        /// The surveillance Unit is located through the XUnit helper. The AMP, RM, Isolator,
        /// ControlInput and Zone methods all call this method to get their parent.
        /// </summary>
        public XElement InitSurveillance_Unit(string unitId, out bool created)
        {
            XElement XSurUnit = XUnit(unitId);
            created = XSurUnit == null;
            if (XSurUnit == null)
            {
                XSurUnit = DefaultElement.Surveillance_Unit(unitId);
                bool savedChanges;
                InitSurveillance(out savedChanges).Add(XSurUnit);
            }
            return XSurUnit;
        }

        public XElement InitSurveillance_Unit_AMP(string unitId, string ch, out bool created)
        {
            XElement XAmp = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Surveillance/Unit[@ID='{0}']/AMP[@ID='{1}']", unitId, ch));
            created = XAmp == null;
            if (XAmp == null)
            {
                XAmp = DefaultElement.Surveillance_Unit_Amp(ch);
                bool savedChanges;
                InitSurveillance_Unit(unitId, out savedChanges).Add(XAmp);
            }
            return XAmp;
        }

        /// <summary>
        /// RM entries follow the AMP pattern and are keyed by rmId under the surveillance Unit.
        /// </summary>
        public XElement InitSurveillance_Unit_RM(string unitId, string rmId, out bool created)
        {
            XElement XRm = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Surveillance/Unit[@ID='{0}']/RM[@ID='{1}']", unitId, rmId));
            created = XRm == null;
            if (XRm == null)
            {
                XRm = DefaultElement.Surveillance_Unit_Rm(rmId);
                bool savedChanges;
                InitSurveillance_Unit(unitId, out savedChanges).Add(XRm);
            }
            return XRm;
        }

        /// <summary>
        /// The isolator lookup uses the XUnitIsolator helper. The new default is built from imId
        /// and appended to the surveillance Unit.
        /// </summary>
        public XElement InitSurveillance_Unit_Isolator(string unitId, string imId, out bool created)
        {
            XElement XIm = XUnitIsolator(unitId, imId);
            created = XIm == null;
            if (XIm == null)
            {
                XIm = DefaultElement.Surveillance_Unit_Isolator(imId);
                bool savedChanges;
                InitSurveillance_Unit(unitId, out savedChanges).Add(XIm);
            }
            return XIm;
        }

        /// <summary>
        /// This ControlInput is a child of the surveillance Unit and is separate from the
        /// ControlInput under UnitConfig handled by InitUnitConfig_VX3000Unit_ControlInput.
        /// </summary>
        public XElement InitSurveillance_Unit_ControlInput(string unitId, string cinId, out bool created)
        {
            XElement XCi = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Surveillance/Unit[@ID='{0}']/ControlInput[@ID='{1}']", unitId, cinId));
            created = XCi == null;
            if (XCi == null)
            {
                XCi = DefaultElement.Surveillance_Unit_ControlInput(cinId);
                bool savedChanges;
                InitSurveillance_Unit(unitId, out savedChanges).Add(XCi);
            }
            return XCi;
        }

        /// <summary>
        /// The Zone lookup goes through XUnitZone. On a miss, a default Zone built from zoneId is
        /// appended to the surveillance Unit.
        /// </summary>
        public XElement InitSurveillance_Unit_Zone(string unitId, string zoneId, out bool created)
        {
            XElement XSurUnitZone = XUnitZone(unitId, zoneId);
            created = XSurUnitZone == null;
            if (XSurUnitZone == null)
            {
                XSurUnitZone = DefaultElement.Surveillance_Unit_Zone(zoneId);
                bool savedChanges;
                InitSurveillance_Unit(unitId, out savedChanges).Add(XSurUnitZone);
            }
            return XSurUnitZone;
        }

        /// <summary>
        /// ExtNWAudioUnit sits directly under Surveillance, beside the Unit elements, and is keyed
        /// by ID.
        /// </summary>
        public XElement InitSurveillance_ExtNWAudioUnit(string unitId, out bool created)
        {
            XElement XENU = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Surveillance/ExtNWAudioUnit[@ID='{0}']", unitId));
            created = XENU == null;
            if (XENU == null)
            {
                XENU = DefaultElement.Surveillance_ExtNWAudioUnit(unitId);
                bool savedChanges;
                InitSurveillance(out savedChanges).Add(XENU);
            }
            return XENU;
        }

        /// <summary>
        /// EVSetting has no key, so the first EVSetting under SystemPreset is returned. On a miss,
        /// its parent comes from InitSystemPreset.
        /// </summary>
        public XElement InitEVSetting(out bool created)
        {
            XElement XEV = Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/EVSetting");
            created = XEV == null;
            if (XEV == null)
            {
                XEV = DefaultElement.EVSetting();
                bool savedChanges;
                InitSystemPreset(out savedChanges).Add(XEV);
            }
            return XEV;
        }

        /// <summary>
        /// SystemPreset/EvSetting/SyllableData 要素を初期化する。
        /// </summary>
        /// <param name="id">SyllableDataのID属性</param>
        /// <param name="created">作成成否</param>
        /// <returns>SyllableData要素</returns>
        public XElement InitEVSetting_SyllableData(string id, out bool created)
        {
            // Unlike the other queries, the id is inserted without quotes, so XPath reads it as an
            // expression, and a numeric id is compared as a number: "3" matches both ID="3" and
            // ID="03". The EVSource, ChimeSource and Syllable lookups below behave the same way.
            XElement SyllableData = Xdoc?.XPathSelectElement(string.Format("//VX3000System/SystemPreset/EVSetting/SyllableData[@ID={0}]", id));
            created = SyllableData == null;
            if (SyllableData == null)
            {
                SyllableData = DefaultElement.EVSetting_SyllableData(id);
                bool savedChanges;
                // The EVSetting parent is fetched or created only on a miss, so a hit leaves the
                // document unchanged.
                InitEVSetting(out savedChanges).Add(SyllableData);
            }
            return SyllableData;
        }

        /// <summary>
        /// SystemPreset/EvSetting/EVSource 要素を初期化する。
        /// </summary>
        /// <param name="id">EVSourceのID属性</param>
        /// <returns>EVSource要素</returns>
        public XElement InitEVSetting_EVSource(string id, out bool created)
        {
            // EVSource uses the same unquoted ID comparison as SyllableData, and
            // InitEVSetting_EVSource_Syllable uses it as its parent.
            XElement EVSource = Xdoc?.XPathSelectElement(string.Format("//VX3000System/SystemPreset/EVSetting/EVSource[@ID={0}]", id));
            created = EVSource == null;
            if (EVSource == null)
            {
                EVSource = DefaultElement.EVSetting_EVSource(id);
                bool savedChanges;
                InitEVSetting(out savedChanges).Add(EVSource);
            }
            return EVSource;
        }

        /// <summary>
        /// SystemPreset/EvSetting/ChimeSource 要素を初期化する。
        /// </summary>
        /// <param name="id">chSourceのID属性</param>
        /// <param name="created">作成成否</param>
        /// <returns>ChimeSource要素</returns>
        public XElement InitEVSetting_ChimeSource(string id, out bool created)
        {
            // ChimeSource follows the SyllableData pattern, with its own default factory and the
            // same numeric matching of an unquoted id.
            XElement ChimeSource = Xdoc?.XPathSelectElement(string.Format("//VX3000System/SystemPreset/EVSetting/ChimeSource[@ID={0}]", id));
            created = ChimeSource == null;
            if (ChimeSource == null)
            {
                ChimeSource = DefaultElement.EVSetting_ChimeSource(id);
                bool savedChanges;
                InitEVSetting(out savedChanges).Add(ChimeSource);
            }

            return ChimeSource;
        }

        /// <summary>
        /// SystemPreset/EvSetting/EVSource/Syllable 要素を初期化する。
        /// </summary>
        /// <param name="id">EVSourceのID属性</param>
        /// <param name="no">SyllableのNo属性</param>
        /// <param name="created">作成成否</param>
        /// <returns>Syllable要素</returns>
        public XElement InitEVSetting_EVSource_Syllable(string id, string no, out bool created)
        {
            // The Syllable is matched by comparing its ID attribute with no, under the EVSource
            // matched by id. Both values are unquoted, so numeric values are compared as numbers.
            XElement Syllable = Xdoc?.XPathSelectElement(string.Format("//VX3000System/SystemPreset/EVSetting/EVSource[@ID={0}]/Syllable[@ID={1}]", id, no));
            created = Syllable == null;
            if (Syllable == null)
            {
                // Only no is passed to the default, and id is used to fetch or create the EVSource
                // that receives the new Syllable.
                Syllable = DefaultElement.EVSetting_EVSource_Syllable(no);
                bool savedChanges;
                InitEVSetting_EVSource(id, out savedChanges).Add(Syllable);
            }
            return Syllable;
        }

        /// <summary>
        /// Priority is the keyless container for all the priority entries below and is created
        /// under SystemPreset when absent.
        /// </summary>
        public XElement InitPriority(out bool created)
        {
            XElement XP = Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Priority");
            created = XP == null;
            if (XP == null)
            {
                XP = DefaultElement.Priority();
                bool savedChanges;
                InitSystemPreset(out savedChanges).Add(XP);
            }
            return XP;
        }

        /// <summary>
        /// PriorityControl is keyed by its Value attribute rather than by an ID, so each distinct
        /// value string gets its own element.
        /// </summary>
        public XElement InitPriority_PriorityControl(string value, out bool created)
        {
            XElement XPC = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Priority/PriorityControl[@Value='{0}']", value));
            created = XPC == null;
            if (XPC == null)
            {
                XPC = DefaultElement.Priority_PriorityControl(value);
                bool savedChanges;
                InitPriority(out savedChanges).Add(XPC);
            }
            return XPC;
        }

        /// <summary>
        /// AnalogPriority needs both attributes to match. ID="1" with No="2" and ID="1" with No="3"
        /// are separate entries, so a miss adds a new element even when another entry already has
        /// the same ID.
        /// </summary>
        public XElement InitPriority_AnalogPriority(string unitID, string no, out bool created)
        {
            XElement XVX30_APRI = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Priority/AnalogPriority[@ID='{0}' and @No='{1}']", unitID, no));
            created = XVX30_APRI == null;
            if (XVX30_APRI == null)
            {
                XVX30_APRI = DefaultElement.Priority_AnalogPriority(unitID, no);
                bool savedChanges;
                InitPriority(out savedChanges).Add(XVX30_APRI);
            }
            return XVX30_APRI;
        }

        /// <summary>
        /// Keyed by ID and No like AnalogPriority.
        /// </summary>
        public XElement InitPriority_ExtNWAudioPriority(string unitID, string no, out bool created)
        {
            XElement XVX30_NPRI = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Priority/ExtNWAudioPriority[@ID='{0}' and @No='{1}']", unitID, no));
            created = XVX30_NPRI == null;
            if (XVX30_NPRI == null)
            {
                XVX30_NPRI = DefaultElement.Priority_ExtNWAudioPriority(unitID, no);
                bool savedChanges;
                InitPriority(out savedChanges).Add(XVX30_NPRI);
            }
            return XVX30_NPRI;
        }

        /// <summary>
        /// EVPriority is keyed by a single quoted ID directly under Priority.
        /// </summary>
        public XElement InitPriority_EVPriority(string id, out bool created)
        {
            XElement XVX30_EV = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Priority/EVPriority[@ID='{0}']", id));
            created = XVX30_EV == null;
            if (XVX30_EV == null)
            {
                XVX30_EV = DefaultElement.Priority_EVPriority(id);
                bool savedChanges;
                InitPriority(out savedChanges).Add(XVX30_EV);
            }
            return XVX30_EV;
        }

        /// <summary>
        /// RMPriority is keyed by the pair of VX-UnitID and RM-UnitID attributes, and both must
        /// match for an existing element to be returned.
        /// </summary>
        public XElement InitPriority_RMPriority(string unitId, string rmId, out bool created)
        {
            XElement XRM = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Priority/RMPriority[@VX-UnitID='{0}' and @RM-UnitID='{1}']", unitId, rmId));
            created = XRM == null;
            if (XRM == null)
            {
                XRM = DefaultElement.Priority_RMPriority(unitId, rmId);
                bool savedChanges;
                InitPriority(out savedChanges).Add(XRM);
            }
            return XRM;
        }

        /// <summary>
        /// ChimePriority has a single ID key, like EVPriority.
        /// </summary>
        public XElement InitPriority_ChimePriority(string id, out bool created)
        {
            XElement XVX30_CPRI = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Priority/ChimePriority[@ID='{0}']", id));
            created = XVX30_CPRI == null;
            if (XVX30_CPRI == null)
            {
                XVX30_CPRI = DefaultElement.Priority_ChimePriority(id);
                bool savedChanges;
                InitPriority(out savedChanges).Add(XVX30_CPRI);
            }
            return XVX30_CPRI;
        }

        /// <summary>
        /// PMAnalogPriority is keyed by the same ID and No pair as AnalogPriority but is a separate
        /// element type under Priority, so the two never match each other.
        /// </summary>
        public XElement InitPriority_PMAnalogPriority(string unitID, string no, out bool created)
        {
            XElement XPM_APRI = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Priority/PMAnalogPriority[@ID='{0}' and @No='{1}']", unitID, no));
            created = XPM_APRI == null;
            if (XPM_APRI == null)
            {
                XPM_APRI = DefaultElement.Priority_PMAnalogPriority(unitID, no);
                bool savedChanges;
                InitPriority(out savedChanges).Add(XPM_APRI);
            }
            return XPM_APRI;
        }

        /// <summary>
        /// Pattern is found by the XPattern helper. The ZonePattern and BasePattern methods append
        /// their entries to the element it returns.
        /// </summary>
        public XElement InitPattern(out bool created)
        {
            XElement XP = XPattern();
            created = XP == null;
            if (XP == null)
            {
                XP = DefaultElement.Pattern();
                bool savedChanges;
                InitSystemPreset(out savedChanges).Add(XP);
            }
            return XP;
        }

        /// <summary>
        /// The ZonePattern lookup is delegated to XZonePattern. On a miss, a default built from id
        /// is appended to the Pattern element.
        /// </summary>
        public XElement InitPattern_ZonePattern(string id, out bool created)
        {
            XElement XZP = XZonePattern(id);
            created = XZP == null;
            if (XZP == null)
            {
                XZP = DefaultElement.Pattern_ZonePattern(id);
                bool savedChanges;
                InitPattern(out savedChanges).Add(XZP);
            }
            return XZP;
        }

        /// <summary>
        /// This method and the ExtNW method below both discard the parent's created flag. Each
        /// builds its new child from unitId alone, while patternId only selects or creates the
        /// ZonePattern.
        /// </summary>
        public XElement InitPattern_ZonePattern_VX(string patternId, string unitId, out bool created)
        {
            XElement XVX30 = XZonePatternVX(patternId, unitId);
            created = XVX30 == null;
            if (XVX30 == null)
            {
                XVX30 = DefaultElement.Pattern_ZonePattern_VX(unitId);
                InitPattern_ZonePattern(patternId, out _).Add(XVX30);
            }
            return XVX30;
        }

        /// <summary>
        /// ExtNW is matched by ID inside the ZonePattern with the given ID, using an inline XPath
        /// query instead of a helper.
        /// </summary>
        public XElement InitPattern_ZonePattern_ExtNW(string patternId, string unitId, out bool created)
        {
            XElement XNW = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Pattern/ZonePattern[@ID='{0}']/ExtNW[@ID='{1}']", patternId, unitId));
            created = XNW == null;
            if (XNW == null)
            {
                XNW = DefaultElement.Pattern_ZonePattern_ExtNW(unitId);
                InitPattern_ZonePattern(patternId, out _).Add(XNW);
            }
            return XNW;
        }

        /// <summary>
        /// SystemPreset/Pattern/BasePattern 要素を初期化する。
        /// </summary>
        /// <param name="id">BasePatternのID属性</param>
        /// <param name="created">Patternが作成されたか</param>
        /// <returns>BasePattern要素</returns>
        public XElement InitPattern_BasePattern(string id, out bool created)
        {
            XElement XBP = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Pattern/BasePattern[@ID='{0}']", id));
            // created is true exactly when no BasePattern with this ID was found, whether or not
            // Pattern itself had to be created.
            created = XBP == null;
            if (XBP == null)
            {
                XBP = DefaultElement.Pattern_BasePattern(id);
                bool savedChanges;
                InitPattern(out savedChanges).Add(XBP);
            }
            return XBP;
        }

        /// <summary>
        /// SystemPreset/Pattern/BasePattern/InputSource 要素を初期化する。
        /// </summary>
        /// <param name="patternId">Pattern/BasePattern要素のID属性</param>
        /// <param name="kind">InputSourceのKind属性</param>
        /// <param name="created">InputSourceが作成されたか</param>
        /// <returns>InputSource要素</returns>
        public XElement InitPattern_BasePattern_InputSource(string patternId, string kind, out bool created)
        {
            // InputSource is keyed by its Kind attribute, so for each kind this method can only
            // reach the first matching InputSource of a BasePattern. A miss appends a new one
            // after creating the BasePattern if needed.
            XElement XLUIS = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Pattern/BasePattern[@ID='{0}']/InputSource[@Kind='{1}']", patternId, kind));
            created = XLUIS == null;
            if (XLUIS == null)
            {
                XLUIS = DefaultElement.Pattern_BasePattern_InputSource(kind);
                bool savedChanges;
                InitPattern_BasePattern(patternId, out savedChanges).Add(XLUIS);
            }
            return XLUIS;
        }

        /// <summary>
        /// SystemPreset/Pattern/BasePattern/InputSource/EV 要素を初期化する。
        /// </summary>
        /// <param name="patternId">Pattern/BasePattern要素のID属性</param>
        /// <param name="no">InputSource/EV要素のNo属性</param>
        /// <param name="created">EVが作成されたか</param>
        /// <returns>EV要素</returns>
        public XElement InitPattern_BasePattern_InputSource_EV(string patternId, string no, out bool created)
        {
            // The kind is fixed to AppConst.InputSourceKind_Ev. The query finds nothing when
            // either the EV-kind InputSource or the EV with this No is missing.
            XElement XLUEV = Xdoc?.XPathSelectElement(string.Format(
                "//VX3000System/SystemPreset/Pattern/BasePattern[@ID='{0}']/InputSource[@Kind='{1}']/EV[@No='{2}']",
                patternId, AppConst.InputSourceKind_Ev, no));
            created = XLUEV == null;
            if (XLUEV == null)
            {
                // On a miss, the EV is wrapped in a newly built InputSource of the EV kind, and
                // that wrapper is added to the BasePattern. No existing InputSource is looked up,
                // so each created EV arrives inside its own new InputSource element.
                XLUEV = DefaultElement.Pattern_BasePattern_InputSource_EV(no);
                XElement XLUIS = DefaultElement.Pattern_BasePattern_InputSource(AppConst.InputSourceKind_Ev);
                XLUIS.Add(XLUEV);
                bool savedChanges;
                // The EV is added to its wrapper before the wrapper is attached, so both enter the
                // document in a single Add on the BasePattern.
                InitPattern_BasePattern(patternId, out savedChanges).Add(XLUIS);
            }
            return XLUEV;
        }
    }   // XDocMan
}   // namespace MelraRel
