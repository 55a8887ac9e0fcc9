/*
 * Read-only lookups into an XML system preset, grouped into families of priorities, patterns,
 * events, sound settings and mail notice. Each family usually comes in three levels: a collection
 * of child elements, a single element chosen by an attribute with FirstOrDefault, and an attribute
 * value of that element. Each level calls the one above it. A missing parent is carried through as
 * null by the ?. operators, and collections fall back to XEmpty, so a lookup yields null or an
 * empty sequence instead of throwing. The private Vxd setter swaps the VXD instance, migrating
 * events before the old one is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Linq;

using DataClass;

using ClassLibrary;

namespace MelraRel
{
	public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
	{
		#region Normal Priority
		public XElement XAnalogPriority(string vxid, string id)
		{
			// Matches on the "No" attribute, not "ID". Comparison is ordinal string equality, so
			// "01" does not match "1". An element with no "No" attribute yields null, which equals
			// a null id, so passing null returns the first element that lacks the attribute.
			return XAnalogPriority(vxid).FirstOrDefault(x => x.Attribute("No")?.Value == id);
		}
		/// <summary>
		/// Returns null when the element or the attribute is absent. Callers must tell that case
		/// apart from a present but empty attribute themselves.
		/// </summary>
		public string XAnalogPriority(string vxid, string id, string attr)
		{
			return XAnalogPriority(vxid, id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XEVPriority()
		{
			// If XPriority() is null, the ?. short-circuits the Elements call to null and ??
			// substitutes XEmpty. Callers can therefore enumerate the result without a null check.
			return XPriority()?.Elements("EVPriority") ?? XEmpty;
		}
		public XElement XEVPriority(string id)
		{
			return XEVPriority().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XEVPriority(string id, string attr)
		{
			return XEVPriority(id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XRMPriority()
		{
			return XPriority()?.Elements("RMPriority") ?? XEmpty;
		}
		/// <summary>
		/// Filters on "VX-UnitID", so one VX unit may own several RMPriority elements. The next
		/// overload picks one of them by "RM-UnitID".
		/// </summary>
		public IEnumerable<XElement> XRMPriority(string vxid)
		{
			return XRMPriority().Where(x => x.Attribute("VX-UnitID")?.Value == vxid);
		}
		public XElement XRMPriority(string vxid, string id)
		{
			// Two-key lookup. For example, vxid "1" and id "2" returns the first RMPriority with
			// VX-UnitID="1" and RM-UnitID="2". If either key fails, the result is null.
			return XRMPriority(vxid).FirstOrDefault(x => x.Attribute("RM-UnitID")?.Value == id);
		}
		public string XRMPriority(string vxid, string id, string attr)
		{
			return XRMPriority(vxid, id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XChimePriority()
		{
			return XPriority()?.Elements("ChimePriority") ?? XEmpty;
		}
		public XElement XChimePriority(string id)
		{
			return XChimePriority().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XChimePriority(string id, string attr)
		{
			return XChimePriority(id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XPMAnalogPriority()
		{
			return XPriority()?.Elements("PMAnalogPriority") ?? XEmpty;
		}
		public IEnumerable<XElement> XPMAnalogPriority(string vxid)
		{
			// Unlike RMPriority, the VX unit is matched through the "ID" attribute. The entry
			// within it is then matched through "No".
			return XPMAnalogPriority().Where(x => x.Attribute("ID")?.Value == vxid);
		}
		public XElement XPMAnalogPriority(string vxid, string id)
		{
			return XPMAnalogPriority(vxid).FirstOrDefault(x => x.Attribute("No")?.Value == id);
		}
		public string XPMAnalogPriority(string vxid, string id, string attr)
		{
			return XPMAnalogPriority(vxid, id)?.Attribute(attr)?.Value;
		}
		#endregion
		#region GeneralPattern
		public XElement XPattern()
		{
			// Element returns only the first child named Pattern. Every pattern family below reads
			// from that single node.
			return XSystemPreset()?.Element("Pattern");
		}
		public IEnumerable<XElement> XZonePattern()
		{
			return XPattern()?.Elements("ZonePattern") ?? XEmpty;
		}
		public XElement XZonePattern(string id)
		{
			return XZonePattern().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XZonePattern(string id, string attr)
		{
			return XZonePattern(id)?.Attribute(attr)?.Value;
		}
		public IEnumerable<XElement> XZonePatternVX(string pattern)
		{
			// Finds the ZonePattern whose ID equals pattern and returns its VX children. An
			// unknown pattern ID makes the inner lookup null, so the result is XEmpty.
			return XZonePattern(pattern)?.Elements("VX") ?? XEmpty;
		}
		public XElement XZonePatternVX(string pattern, string id)
		{
			// VX entries are matched by their own "ID" within the chosen zone pattern only. The
			// same VX ID under another pattern is not reached.
			return XZonePatternVX(pattern).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XZonePatternVX(string pattern, string id, string attr)
		{
			return XZonePatternVX(pattern, id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XBasePattern()
		{
			return XPattern()?.Elements("BasePattern") ?? XEmpty;
		}
		public XElement XBasePattern(string id)
		{
			return XBasePattern().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XBasePattern(string id, string attr)
		{
			return XBasePattern(id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XGeneralBroadcastPattern()
		{
			return XPattern()?.Elements("GeneralBroadcastPattern") ?? XEmpty;
		}
		public XElement XGeneralBroadcastPattern(string id)
		{
			return XGeneralBroadcastPattern().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XGeneralBroadcastPattern(string id, string attr)
		{
			return XGeneralBroadcastPattern(id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XControlOutputPattern()
		{
			return XPattern()?.Elements("ControlOutputPattern") ?? XEmpty;
		}
		public XElement XControlOutputPattern(string id)
		{
			return XControlOutputPattern().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XControlOutputPattern(string id, string attr)
		{
			return XControlOutputPattern(id)?.Attribute(attr)?.Value;
		}
		public IEnumerable<XElement> XControlOutputPatternVX(string pattern)
		{
			// Same two-step path as the zone pattern VX lookup, but rooted at ControlOutputPattern
			// elements.
			return XControlOutputPattern(pattern)?.Elements("VX") ?? XEmpty;
		}
		public XElement XControlOutputPatternVX(string pattern, string id)
		{
			return XControlOutputPatternVX(pattern).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XControlOutputPatternVX(string pattern, string id, string attr)
		{
			return XControlOutputPatternVX(pattern, id)?.Attribute(attr)?.Value;
		}
		public XElement XInterlockingEmergencyMode()
		{
			// A single element rather than a collection. Only the first
			// InterlockingEmergencyModePattern child of Pattern is visible here.
			return XPattern()?.Element("InterlockingEmergencyModePattern");
		}
		public string XInterlockingEmergencyMode(string attr)
		{
			return XInterlockingEmergencyMode()?.Attribute(attr)?.Value;
		}
		#endregion
		#region Event
		public XElement XEvent()
		{
			// Root of every event lookup below. If the preset or its Event child is missing, each
			// event method returns null or XEmpty.
			return XSystemPreset()?.Element("Event");
		}
		public IEnumerable<XElement> XVXEvent(DataClass.UnitType kind = DataClass.UnitType.VX)
		{
			// Kind is stored as the decimal text of the unit type's sbyte value, so an enum member
			// with value 3 matches only Kind="3". Callers that omit kind get VX units only.
			return XEvent()?.Elements("VXEvent").Where(x => x.Attribute("Kind")?.Value == ((sbyte)kind).ToString()) ?? XEmpty;
		}
		public XElement XVXEvent(string id, DataClass.UnitType kind = DataClass.UnitType.VX)
		{
			// Selection happens in two stages. First the Kind filter of the sequence overload is
			// applied, then the first remaining element with a matching "ID" is returned.
			return XVXEvent(kind).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XVXEvent(string id, string attr, DataClass.UnitType kind = DataClass.UnitType.VX)
		{
			return XVXEvent(id, kind)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XControlInputEvent(string id)
		{
			// Control input, RM, CT and PM events are always looked up under VX units. The same
			// ID under another unit kind is never found here.
			return XVXEvent(id, DataClass.UnitType.VX)?.Elements("ControlInputEvent") ?? XEmpty;
		}
		public XElement XControlInputEvent(string vxid, string id)
		{
			return XControlInputEvent(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XControlInputEvent(string vxid, string id, string attr)
		{
			return XControlInputEvent(vxid, id)?.Attribute(attr)?.Value;
		}
		public XElement XCInContent(string vxid, string cinid)
		{
			// Content is a single child of the control input event. Its attributes are read
			// through the overload below.
			return XControlInputEvent(vxid, cinid)?.Element("Content");
		}
		public string XCInContent(string vxid, string cinid, string attr)
		{
			return XCInContent(vxid, cinid)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XRMEvent(string id)
		{
			// The chain runs VX event, then RMEvent children. Key events, control inputs and their
			// Content hang beneath each RMEvent.
			return XVXEvent(id, DataClass.UnitType.VX)?.Elements("RMEvent") ?? XEmpty;
		}
		public XElement XRMEvent(string vxid, string id)
		{
			return XRMEvent(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XRMEvent(string vxid, string id, string attr)
		{
			return XRMEvent(vxid, id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XKeyEvent(string vxid, string rmid)
		{
			// Key events are scoped to one RM event of one VX unit. All three IDs must match for
			// an element to be found.
			return XRMEvent(vxid, rmid)?.Elements("KeyEvent") ?? XEmpty;
		}
		public XElement XKeyEvent(string vxid, string rmid, string id)
		{
			return XKeyEvent(vxid, rmid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XKeyEvent(string vxid, string rmid, string id, string attr)
		{
			return XKeyEvent(vxid, rmid, id)?.Attribute(attr)?.Value;
		}
		public XElement XKeyContent(string vxid, string rmid, string keyid)
		{
			return XKeyEvent(vxid, rmid, keyid)?.Element("Content");
		}
		public string XKeyContent(string vxid, string rmid, string keyid, string attr)
		{
			return XKeyContent(vxid, rmid, keyid)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XRmControlInputEvent(string vxid)
		{
			// Collects the ControlInputEvent children of every RM event under the VX unit, not
			// just one RM. The RM events are ordered by DefaultElement.XeToInt on their "ID"
			// attribute, with int.MinValue passed as the fallback. Elements then flattens the
			// children, keeping document order within each RM event.
			return XRMEvent(vxid).OrderBy(x => DefaultElement.XeToInt(x, "ID", int.MinValue))?.Elements("ControlInputEvent") ?? XEmpty;
		}
		public IEnumerable<XElement> XRmControlInputEvent(string vxid, string rmid)
		{
			// This overload is scoped to a single RM event, and no ordering is applied.
			return XRMEvent(vxid, rmid)?.Elements("ControlInputEvent") ?? XEmpty;
		}
		public XElement XRmControlInputEvent(string vxid, string rmid, string id)
		{
			return XRmControlInputEvent(vxid, rmid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XRmControlInputEvent(string vxid, string rmid, string id, string attr)
		{
			return XRmControlInputEvent(vxid, rmid, id)?.Attribute(attr)?.Value;
		}
		public XElement XRmCInContent(string vxid, string rmid, string cinid)
		{
			return XRmControlInputEvent(vxid, rmid, cinid)?.Element("Content");
		}
		public string XRmCInContent(string vxid, string rmid, string cinid, string attr)
		{
			return XRmCInContent(vxid, rmid, cinid)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XCTEvent(string id)
		{
			return XVXEvent(id, DataClass.UnitType.VX)?.Elements("CTEvent") ?? XEmpty;
		}
		public XElement XCTEvent(string vxid, string id)
		{
			return XCTEvent(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XCTEvent(string vxid, string id, string attr)
		{
			return XCTEvent(vxid, id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XCTVolumeEvent(string vxid, string ctid)
		{
			// A CT event holds both VolumeEvent and KeyEvent children. The two are looked up
			// through separate method families.
			return XCTEvent(vxid, ctid)?.Elements("VolumeEvent") ?? XEmpty;
		}
		public XElement XCTVolumeEvent(string vxid, string ctid, string volid)
		{
			return XCTVolumeEvent(vxid, ctid).FirstOrDefault(x => x.Attribute("ID")?.Value == volid);
		}
		public string XCTVolumeEvent(string vxid, string ctid, string volid, string attr)
		{
			return XCTVolumeEvent(vxid, ctid, volid)?.Attribute(attr)?.Value;
		}
		public XElement XCtVolContent(string vxid, string ctid, string volid)
		{
			return XCTVolumeEvent(vxid, ctid, volid)?.Element("Content");
		}
		public string XCtVolContent(string vxid, string ctid, string volid, string attr)
		{
			return XCtVolContent(vxid, ctid, volid)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XCTKeyEvent(string vxid, string ctid)
		{
			return XCTEvent(vxid, ctid)?.Elements("KeyEvent") ?? XEmpty;
		}
		public XElement XCTKeyEvent(string vxid, string ctid, string volid)
		{
			// Matches the KeyEvent child by "ID". The value is supplied through the parameter
			// named volid.
			return XCTKeyEvent(vxid, ctid).FirstOrDefault(x => x.Attribute("ID")?.Value == volid);
		}
		public string XCTKeyEvent(string vxid, string ctid, string volid, string attr)
		{
			return XCTKeyEvent(vxid, ctid, volid)?.Attribute(attr)?.Value;
		}
		public XElement XCtKeyContent(string vxid, string ctid, string volid)
		{
			return XCTKeyEvent(vxid, ctid, volid)?.Element("Content");
		}
		public string XCtKeyContent(string vxid, string ctid, string volid, string attr)
		{
			return XCtKeyContent(vxid, ctid, volid)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XPMEvent(string id)
		{
			// PM events follow the same VX-scoped path as RM and CT events. Their
			// ControlInputEvent children are reached through XPMControlInputEvent.
			return XVXEvent(id, DataClass.UnitType.VX)?.Elements("PMEvent") ?? XEmpty;
		}
		public XElement XPMEvent(string vxid, string id)
		{
			return XPMEvent(vxid).FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XPMEvent(string vxid, string id, string attr)
		{
			return XPMEvent(vxid, id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XPMControlInputEvent(string vxid, string pmid)
		{
			return XPMEvent(vxid, pmid)?.Elements("ControlInputEvent") ?? XEmpty;
		}
		public XElement XPMControlInputEvent(string vxid, string pmid, string cinid)
		{
			return XPMControlInputEvent(vxid, pmid).FirstOrDefault(x => x.Attribute("ID")?.Value == cinid);
		}
		public string XPMControlInputEvent(string vxid, string pmid, string cinid, string attr)
		{
			return XPMControlInputEvent(vxid, pmid, cinid)?.Attribute(attr)?.Value;
		}
		public XElement XPMCInContent(string vxid, string pmid, string cinid)
		{
			return XPMControlInputEvent(vxid, pmid, cinid)?.Element("Content");
		}
		public string XPMCInContent(string vxid, string pmid, string cinid, string attr)
		{
			return XPMCInContent(vxid, pmid, cinid)?.Attribute(attr)?.Value;
		}
		#endregion

		#region SoundSetting
		public IEnumerable<XElement> XSoundSetting()
		{
			// Each SoundSetting is keyed by its "VX-UnitID" attribute, as the next overload shows.
			return XSystemPreset()?.Elements("SoundSetting") ?? XEmpty;
		}
		public XElement XSoundSetting(string id)
		{
			return XSoundSetting().FirstOrDefault(x => x.Attribute("VX-UnitID")?.Value == id);
		}
		public string XSoundSetting(string id, string attr)
		{
			return XSoundSetting(id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XInputSetting(string vxid)
		{
			return XSoundSetting(vxid)?.Elements("InputSetting") ?? XEmpty;
		}
		public XElement XInputSetting(string vxid, string id)
		{
			// Input settings are matched on "InputChannel", not "ID". The ch argument of XInputVox
			// is compared against this attribute.
			return XInputSetting(vxid).FirstOrDefault(x => x.Attribute("InputChannel")?.Value == id);
		}
		public string XInputSetting(string vxid, string id, string attr)
		{
			return XInputSetting(vxid, id)?.Attribute(attr)?.Value;
		}

		public XElement XInputVox(string vxid, string ch)
		{
			// VOX is a single child of one input setting. When the channel or VX unit is unknown,
			// the chain returns null.
			return XInputSetting(vxid, ch)?.Element("VOX");
		}
		public string XInputVox(string vxid, string ch, string attr)
		{
			return XInputVox(vxid, ch)?.Attribute(attr)?.Value;
		}
		#endregion

		#region MailNotice
		public XElement XMailNotice()
		{
			return XSystemPreset()?.Element("MailNotice");
		}
		public string XMailNotice(string attr)
		{
			return XMailNotice()?.Attribute(attr)?.Value;
		}

		public XElement XSMTP()
		{
			return XMailNotice()?.Element("SMTP");
		}
		public string XSMTP(string attr)
		{
			return XSMTP()?.Attribute(attr)?.Value;
		}
		public string XSMTP_ServerAddress()
		{
			// Reads the SMTPServerAddress attribute of the child element with the same name. Null
			// results if any of MailNotice, SMTP, that child or the attribute is absent.
			return XSMTP()?.Element("SMTPServerAddress")?.Attribute("SMTPServerAddress")?.Value;
		}
		public XElement XReSending()
		{
			return XMailNotice()?.Element("ReSending");
		}
		public string XReSending(string attr)
		{
			return XReSending()?.Attribute(attr)?.Value;
		}

		public XElement XMailAddress()
		{
			return XMailNotice()?.Element("MailAddress");
		}
		public string XMailAddress(string attr)
		{
			return XMailAddress()?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XRecipient()
		{
			// Recipients sit under the MailAddress child. Mailing lists, by contrast, are direct
			// children of MailNotice.
			return XMailAddress()?.Elements("Recipient") ?? XEmpty;
		}
		public XElement XRecipient(string id)
		{
			return XRecipient().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XRecipient(string id, string attr)
		{
			return XRecipient(id)?.Attribute(attr)?.Value;
		}

		public IEnumerable<XElement> XMailingList()
		{
			return XMailNotice()?.Elements("MailingList") ?? XEmpty;
		}
		public XElement XMailingList(string id)
		{
			return XMailingList().FirstOrDefault(x => x.Attribute("ID")?.Value == id);
		}
		public string XMailingList(string id, string attr)
		{
			return XMailingList(id)?.Attribute(attr)?.Value;
		}
		#endregion

		/// <summary>
		/// The setter is private, so only XDocMan itself can replace the VXD instance. Reads return
		/// the backing field unchanged.
		/// </summary>
		public VXD Vxd {
			get {
				return Vxd_;
			}
			private set {
				// Assigning null does not clear the property. It keeps the current instance and
				// calls Initialize on it instead.
				if (value == null) {
					Vxd_.Initialize();
				}
				else if (value != Vxd_) {
					Vxd_.EventMigration(value);
					Vxd_.Dispose();
					Vxd_ = value;
				}
			}
		}
	}
}
