/*
 * Ensures that nodes of the XML preset document held in Xdoc exist, creating any that are missing,
 * and holds the manager's shared state plus a nested helper for a binary file format. Every Init
 * method follows one pattern: an XPath query looks for the node under //VX3000System/SystemPreset,
 * and when nothing is found the method first calls the Init method one level up to get or build
 * the parent, then appends a default element made by DefaultElement. A call on a deep node can
 * therefore build a whole missing branch in one go. The out flag reports only whether the
 * requested node itself was new, and the flags of any created ancestors are dropped. The nested
 * Binary class checks a fixed 128-byte header and caches data frames parsed through the manager's
 * Vxd.
 */
using ClassLibrary;
using DataClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.XPath;

namespace MelraRel
{
    public partial class XDocMan : DispatcherObject, System.ComponentModel.INotifyPropertyChanged {

        #region Event/VXEvent/CTEvent/

        /// <summary>
        /// Returns the KeyEvent with ID keyId under the CTEvent ctId of the VX unit unitId, adding
        /// it with defaults when absent. created is true only when this KeyEvent was appended here;
        /// whether the CTEvent or VXEvent above it had to be made is not reported.
        /// </summary>
        public XElement InitEvent_VXEvent_CTEvent_KeyEvent(string unitId, string ctId, string keyId, out bool created) {
            string kind = AppConst.UnitType_VX;
            // The VXEvent step matches both Kind and ID, and Kind is always the VX unit type here,
            // so a VXEvent with the same ID but another Kind is never returned. With duplicate
            // matches XPathSelectElement yields the first in document order, and if Xdoc is null
            // the query yields null and the creation path runs.
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/CTEvent[@ID='" + ctId + "']/KeyEvent[@ID='" + keyId + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                // The parent is fetched or built before the child is added, and ret is assigned
                // inside the Add call, so the element returned is the same instance now attached
                // to the tree; later edits to it change the document.
                InitEvent_VXEvent_CTEvent(unitId, ctId, out addlCreated).Add(ret = DefaultElement.Event_VXEvent_CTEvent_KeyEvent(keyId));
            }

            return ret;
        }
        /// <summary>
        /// Same get-or-create step one level deeper, for the Content child of a KeyEvent. A missing
        /// KeyEvent is built first through InitEvent_VXEvent_CTEvent_KeyEvent, which in turn asks
        /// for its own parent, yet created reports on the Content element alone.
        /// </summary>
        public XElement InitEvent_VXEvent_CTEvent_KeyEvent_Content(string unitId, string ctId, string keyId, out bool created) {
            string kind = AppConst.UnitType_VX;
            // Content has no ID predicate, so the first Content child of the matched KeyEvent is
            // taken.
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/CTEvent[@ID='" + ctId + "']/KeyEvent[@ID='" + keyId + "']/Content");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitEvent_VXEvent_CTEvent_KeyEvent(unitId, ctId, keyId, out addlCreated).Add(ret = DefaultElement.Event_VXEvent_CTEvent_KeyEvent_Content());
            }

            return ret;
        }
        #region Event/VXEvent/PMEvent/
        /// <summary>
        /// Gets or adds the PMEvent pmId directly under the VX unit's VXEvent, passing kind on to
        /// InitEvent_VXEvent because that method takes the unit type as an argument.
        /// </summary>
        public XElement InitEvent_VXEvent_PMEvent(string unitId, string pmId, out bool created) {
            string kind = AppConst.UnitType_VX;
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/PMEvent[@ID='" + pmId + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitEvent_VXEvent(kind, unitId, out addlCreated).Add(
                    ret = DefaultElement.Event_VXEvent_PMEvent(pmId));
            }

            return ret;
        }
        /// <summary>
        /// Gets or adds a ControlInputEvent under a PMEvent; the three ids together with the fixed
        /// VX kind pick one path, and a missing PMEvent is supplied by InitEvent_VXEvent_PMEvent
        /// before the child is appended.
        /// </summary>
        public XElement InitEvent_VXEvent_PMEvent_ControlInputEvent(string unitId, string pmId, string cinId, out bool created) {
            string kind = AppConst.UnitType_VX;
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/PMEvent[@ID='" + pmId + "']/ControlInputEvent[@ID='" + cinId + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitEvent_VXEvent_PMEvent(unitId, pmId, out addlCreated).Add(
                    ret = DefaultElement.Event_VXEvent_PMEvent_ControlInputEvent(cinId));
            }

            return ret;
        }
        /// <summary>
        /// Content of a ControlInputEvent; like the KeyEvent Content it is matched without an ID,
        /// and a new one is appended to the control-input element returned by the level above.
        /// </summary>
        public XElement InitEvent_VXEvent_PMEvent_ControlInputEvent_Content(string unitId, string pmId, string cinId, out bool created) {
            string kind = AppConst.UnitType_VX;
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/PMEvent[@ID='" + pmId + "']/ControlInputEvent[@ID='" + cinId + "']/Content");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitEvent_VXEvent_PMEvent_ControlInputEvent(unitId, pmId, cinId, out addlCreated).Add(
                    ret = DefaultElement.Event_VXEvent_PMEvent_ControlInputEvent_Content());
            }

            return ret;
        }
        #endregion
        #region Event/VXEvent/FailureLed/
        /// <summary>
        /// Gets or adds a FailureLed entry keyed by silkId on the VX unit's VXEvent. It is a direct
        /// child of VXEvent like PMEvent, so it goes straight to InitEvent_VXEvent with no
        /// intermediate level.
        /// </summary>
        public XElement InitEvent_VXEvent_FailureLed(string unitId, string silkId, out bool created) {
			string kind = AppConst.UnitType_VX;
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + kind + "' and @ID='" + unitId + "']/FailureLed[@ID='" + silkId + "']");
            created = ret == null;
			if (ret == null) {
				bool addlCreated;
				InitEvent_VXEvent(kind, unitId, out addlCreated).Add(
                    ret = DefaultElement.Event_VXEvent_FailureLed(silkId));
			}

			return ret;
		}
		#endregion
        #endregion

        #region Event/NetrowrkUnitEvent/

        /// <summary>
        /// The element name in this XPath must match the name that
        /// DefaultElement.Event_NetrowrkUnitEvent gives the new node; if they differed, the lookup
        /// would never find what it creates and every call would append another entry. Unlike
        /// VXEvent there is no Kind predicate, only ID, and the parent comes from InitEvent.
        /// </summary>
        public XElement InitEvent_NetrowrkUnitEvent(string id, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event/NetrowrkUnitEvent[@ID='" + id + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitEvent(out addlCreated).Add(ret = DefaultElement.Event_NetrowrkUnitEvent(id));
            }

            return ret;
        }
        /// <summary>
        /// ZoneMonitorSetting is keyed by its NxZone attribute, not by ID, so zoneId is compared
        /// with NxZone; the parent network-unit entry is supplied by InitEvent_NetrowrkUnitEvent
        /// first.
        /// </summary>
        public XElement InitEvent_NetrowrkUnitEvent_ZoneMonitorSetting(string id, string zoneId, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Event/NetrowrkUnitEvent[@ID='" + id + "']/ZoneMonitorSetting[@NxZone='" + zoneId + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitEvent_NetrowrkUnitEvent(id, out addlCreated).Add(
                    ret = DefaultElement.Event_NetrowrkUnitEvent_ZoneMonitorSetting(zoneId));
            }

            return ret;
        }
        #endregion

        #region SoundSetting/

        /// <summary>
        /// One SoundSetting per unit, keyed by the VX-UnitID attribute and placed directly under
        /// SystemPreset; every sound lookup below climbs to this method when the unit has no
        /// settings yet.
        /// </summary>
        public XElement InitSoundSetting(string unitId, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSystemPreset(out addlCreated).Add(ret = DefaultElement.SoundSetting(unitId));
            }

            return ret;
        }

        /// <summary>
        /// Input channels are matched on the InputChannel attribute as a string, so "1" and "01"
        /// count as different channels for this lookup and asking for "01" beside an existing "1"
        /// appends a second InputSetting.
        /// </summary>
        public XElement InitSoundSetting_InputSetting(string unitId, string input_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/InputSetting[@InputChannel='" + input_channel + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting(unitId, out addlCreated).Add(ret = DefaultElement.SoundSetting_InputSetting(input_channel));
            }

            return ret;
        }

        /// <summary>
        /// Volume is a single unkeyed child of an input channel, found as the first such child and,
        /// when absent, appended to the channel element obtained from
        /// InitSoundSetting_InputSetting.
        /// </summary>
        public XElement InitSoundSetting_InputSetting_Volume(string unitId, string input_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/InputSetting[@InputChannel='" + input_channel + "']/Volume");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_InputSetting(unitId, input_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_InputSetting_Volume());
            }

            return ret;
        }

        /// <summary>
        /// Filters are per band: bandNo selects the Filter through its BandNo attribute, so one
        /// input channel can carry several Filter children, one per band number.
        /// </summary>
        public XElement InitSoundSetting_InputSetting_Filter(string unitId, string input_channel, string bandNo, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/InputSetting[@InputChannel='" + input_channel + "']/Filter[@BandNo='" + bandNo + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_InputSetting(unitId, input_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_InputSetting_Filter(bandNo));
            }

            return ret;
        }

        /// <summary>
        /// Gets or adds the FBS block of an input channel; created false means an existing block
        /// was returned unchanged, with none of the defaults reapplied.
        /// </summary>
        public XElement InitSoundSetting_InputSetting_FBS(string unitId, string input_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/InputSetting[@InputChannel='" + input_channel + "']/FBS");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_InputSetting(unitId, input_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_InputSetting_FBS());
            }

            return ret;
        }

        /// <summary>
        /// VOX block of an input channel; a new element goes after any children the channel already
        /// has, since XElement.Add appends at the end.
        /// </summary>
        public XElement InitSoundSetting_InputSetting_VOX(string unitId, string input_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/InputSetting[@InputChannel='" + input_channel + "']/VOX");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_InputSetting(unitId, input_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_InputSetting_VOX());
            }

            return ret;
        }

        /// <summary>
        /// Input-side Comp block; it shares its element name with the output-side Comp, and only
        /// the InputSetting step of the path keeps the two apart.
        /// </summary>
        public XElement InitSoundSetting_InputSetting_Comp(string unitId, string input_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/InputSetting[@InputChannel='" + input_channel + "']/Comp");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_InputSetting(unitId, input_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_InputSetting_Comp());
            }

            return ret;
        }

        /// <summary>
        /// ANC block of an input channel; when the channel itself is missing, the channel is
        /// appended to SoundSetting first and the ANC is then appended inside it.
        /// </summary>
        public XElement InitSoundSetting_InputSetting_ANC(string unitId, string input_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/InputSetting[@InputChannel='" + input_channel + "']/ANC");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_InputSetting(unitId, input_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_InputSetting_ANC());
            }

            return ret;
        }

        /// <summary>
        /// Output channels mirror the input side, keyed by the OutputChannel attribute under the
        /// same unit SoundSetting; an input and an output channel with the same number are separate
        /// elements.
        /// </summary>
        public XElement InitSoundSetting_OutputSetting(string unitId, string output_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/OutputSetting[@OutputChannel='" + output_channel + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting(unitId, out addlCreated).Add(ret = DefaultElement.SoundSetting_OutputSetting(output_channel));
            }

            return ret;
        }

        /// <summary>
        /// Output Volume has its own factory, SoundSetting_OutputSetting_Volume, separate from the
        /// input one, so the defaults for the two sides are set independently.
        /// </summary>
        public XElement InitSoundSetting_OutputSetting_Volume(string unitId, string output_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/OutputSetting[@OutputChannel='" + output_channel + "']/Volume");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_OutputSetting(unitId, output_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_OutputSetting_Volume());
            }

            return ret;
        }

        /// <summary>
        /// BGMOffset exists only on the output side; like Volume it is a single unkeyed child of
        /// the output channel.
        /// </summary>
        public XElement InitSoundSetting_OutputSetting_BGMOffset(string unitId, string output_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/OutputSetting[@OutputChannel='" + output_channel + "']/BGMOffset");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_OutputSetting(unitId, output_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_OutputSetting_BGMOffset());
            }

            return ret;
        }

        /// <summary>
        /// Output filters are keyed by BandNo just like input filters; the parameter here is named
        /// BandNo but plays the same role as bandNo on the input side.
        /// </summary>
        public XElement InitSoundSetting_OutputSetting_Filter(string unitId, string output_channel, string BandNo, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/OutputSetting[@OutputChannel='" + output_channel + "']/Filter[@BandNo='" + BandNo + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_OutputSetting(unitId, output_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_OutputSetting_Filter(BandNo));
            }

            return ret;
        }

        /// <summary>
        /// Output Comp block, got or created under the output channel returned by
        /// InitSoundSetting_OutputSetting.
        /// </summary>
        public XElement InitSoundSetting_OutputSetting_Comp(string unitId, string output_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/OutputSetting[@OutputChannel='" + output_channel + "']/Comp");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_OutputSetting(unitId, output_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_OutputSetting_Comp());
            }

            return ret;
        }

        /// <summary>
        /// Delay is output-only and unkeyed; the first Delay child of the channel is returned.
        /// </summary>
        public XElement InitSoundSetting_OutputSetting_Delay(string unitId, string output_channel, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/OutputSetting[@OutputChannel='" + output_channel + "']/Delay");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSoundSetting_OutputSetting(unitId, output_channel, out addlCreated).Add(ret = DefaultElement.SoundSetting_OutputSetting_Delay());
            }

            return ret;
        }

        #endregion

        #region MailNotice/

        /// <summary>
        /// MailNotice is a single block directly under SystemPreset, so this lookup takes no id,
        /// and every mail method below climbs to it.
        /// </summary>
        public XElement InitMailNotice(out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSystemPreset(out addlCreated).Add(ret = DefaultElement.MailNotice());
            }

            return ret;
        }

        /// <summary>
        /// SMTP holds the server settings; its three children each resolve through this method, so
        /// a missing SMTP block is made once and then reused.
        /// </summary>
        public XElement InitMailNotice_SMTP(out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice/SMTP");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitMailNotice(out addlCreated).Add(ret = DefaultElement.MailNotice_SMTP());
            }

            return ret;
        }

        /// <summary>
        /// Returns the SMTPServerAddress element itself, not its text; callers read or set the
        /// value on the element.
        /// </summary>
        public XElement InitMailNotice_SMTP_SMTPServerAddress(out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice/SMTP/SMTPServerAddress");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitMailNotice_SMTP(out addlCreated).Add(ret = DefaultElement.MailNotice_SMTP_SMTPServerAddress());
            }

            return ret;
        }

        /// <summary>
        /// SMTPUserID element under SMTP, created with the factory's defaults when absent.
        /// </summary>
        public XElement InitMailNotice_SMTP_SMTPUserID(out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice/SMTP/SMTPUserID");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitMailNotice_SMTP(out addlCreated).Add(ret = DefaultElement.MailNotice_SMTP_SMTPUserID());
            }

            return ret;
        }

        /// <summary>
        /// SMTPPassword element under SMTP, kept like the other fields as an element in the preset
        /// document.
        /// </summary>
        public XElement InitMailNotice_SMTP_SMTPPassword(out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice/SMTP/SMTPPassword");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitMailNotice_SMTP(out addlCreated).Add(ret = DefaultElement.MailNotice_SMTP_SMTPPassword());
            }

            return ret;
        }

        /// <summary>
        /// ReSending sits directly under MailNotice beside SMTP, so its parent comes from
        /// InitMailNotice.
        /// </summary>
        public XElement InitMailNotice_ReSending(out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice/ReSending");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitMailNotice(out addlCreated).Add(ret = DefaultElement.MailNotice_ReSending());
            }

            return ret;
        }

        /// <summary>
        /// MailAddress is the container for Recipient entries and is created on demand the first
        /// time any recipient is asked for.
        /// </summary>
        public XElement InitMailNotice_MailAddress(out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice/MailAddress");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitMailNotice(out addlCreated).Add(ret = DefaultElement.MailNotice_MailAddress());
            }
            return ret;
        }

        /// <summary>
        /// Recipients are keyed by ID inside MailAddress; asking for an unused id appends a new
        /// default Recipient with that id rather than failing.
        /// </summary>
        public XElement InitMailNotice_MailAddress_Recipient(string id, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice/MailAddress/Recipient[@ID='" + id + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitMailNotice_MailAddress(out addlCreated).Add(ret = DefaultElement.MailNotice_MailAddress_Recipient(id));
            }

            return ret;
        }

        /// <summary>
        /// RecipientAddress of one recipient; for a new id this builds the Recipient and then its
        /// address, and created tells only about the address element.
        /// </summary>
        public XElement InitMailNotice_MailAddress_Recipient_RecipientAddress(string id, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice/MailAddress/Recipient[@ID='" + id + "']/RecipientAddress");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitMailNotice_MailAddress_Recipient(id, out addlCreated).Add(ret = DefaultElement.MailNotice_MailAddress_Recipient_RecipientAddress());
            }

            return ret;
        }

        /// <summary>
        /// Mailing lists hang directly under MailNotice, keyed by ID, beside the MailAddress
        /// container rather than inside it.
        /// </summary>
        public XElement InitMailNotice_MailingList(string id, out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/MailNotice/MailingList[@ID='" + id + "']");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitMailNotice(out addlCreated).Add(ret = DefaultElement.MailNotice_MailingList(id));
            }

            return ret;
        }

        #endregion

        #region DebugOption/

        /// <summary>
        /// DebugOption is a single block under SystemPreset, got or made the same way as
        /// MailNotice.
        /// </summary>
        public XElement InitDebugOption(out bool created) {
            XElement ret = this.Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/DebugOption");
            created = ret == null;
            if (ret == null) {
                bool addlCreated;
                InitSystemPreset(out addlCreated).Add(ret = DefaultElement.DebugOption());
            }

            return ret;
        }
        #endregion
        /// <summary>
        /// The field initializer gives every manager its own VXD instance.
        /// </summary>
        private DataClass.VXD Vxd_ = new DataClass.VXD();
        /// <summary>
        /// Each XDocMan gets its own SoundFileMan at construction.
        /// </summary>
        public SoundFileMan Sound = new SoundFileMan();
        /// <summary>
        /// Groups int values under an int key; the inner HashSet ignores a value added twice for
        /// the same key, and the dictionary starts empty rather than null.
        /// </summary>
        public Dictionary<int, HashSet<int>> UnmeasuredAncCh { get; set; } = new Dictionary<int, HashSet<int>>();

        /// <summary>
        /// Field initializers run before this empty body, so Vxd_, Sound and UnmeasuredAncCh are
        /// all set once construction finishes.
        /// </summary>
        public XDocMan() {
        }

        #region Attribute
        /// <summary>
        /// Shared empty element sequence, usable where a query result is needed but nothing
        /// matches, without allocating a new one each time.
        /// </summary>
        public static IEnumerable<XElement> XEmpty = Enumerable.Empty<XElement>();

        /// <summary>
        /// XPath of the document root.
        /// </summary>
        public static readonly string XPathVX3000System = "//VX3000System";

        #endregion




        /// <summary>
        /// Static, so one value is shared by every XDocMan in the process.
        /// </summary>
        private static XDocMan inst = null;
        /// <summary>
        /// ユーザーのログオフによるファイルロードのキャンセル文字列
        /// </summary>
        public static readonly string LoadCancelSig = "XDocMan user cancell";

        private static XDocMan clone_ = null;
        protected partial class Binary {

            #region static

            /// <summary>
            /// 単発ログ保存用
            /// </summary>
            protected static void log(string log) {
                // With detail logging on, each message is written with a "vxd : " prefix; with it
                // off, nothing is written and only the latest message is kept, each call
                // overwriting the previous one.
                if (PcDataSetting.Instance.DetailLogOutput)
                    Log.DetailLog.Write("vxd : " + log);
                else
                    lastLog_ = log;
            }

            /// <summary>
            /// Only records a failed check in the detail log; it never throws, so execution
            /// continues past a false result.
            /// </summary>
            protected static void assert(bool result, string message) {
                if (result == false)
                    Log.DetailLog.Write("vxd : assert, " + message);
            }

            #endregion

            #region Field


            /// <summary>
            /// Owning manager, set by the constructor; CacheDataFrame reaches the Vxd parser
            /// through it.
            /// </summary>
            protected XDocMan man_;

            /// <summary>
            /// Header size in bytes; loadHeader reads exactly this many and rejects shorter files.
            /// </summary>
            const int headerLen_ = 128;
            /// <summary>
            /// Expected marker inside the header; at 13 characters it spans header bytes 32 through
            /// 44.
            /// </summary>
            const string binSignature = "VX-3000SYSTEM";
            const int utf32FixLen_ = 128;

            /// <summary>
            /// Prepared exception carrying the localized invalid-data message, created once per
            /// Binary.
            /// </summary>
            protected Exception error_ = new Exception(ResourceServiceLib.Properties.Resources.MsgInvalidData);
            private AdditionalInfo p_;
            protected uint version_ = 0x00010000;
            /// <summary>
            /// Four ushort ids passed with each frame to AnalyzeFrame.
            /// </summary>
            protected ushort[] ids_ = new ushort[4];
            /// <summary>
            /// Attribute bytes of the current frame; 280 is only the starting capacity, and the
            /// list grows past it.
            /// </summary>
            protected List<byte> attr_ = new List<byte>(280);
            protected uint tagId_;
            private int logIndent_;
            private string logIndentStr_ = string.Empty;
            /// <summary>
            /// Maps a name to an action that writes an XElement through a BinaryWriter.
            /// </summary>
            private Dictionary<string, Action<XElement, BinaryWriter>> tagMap_;

            /// <summary>
            /// Parsed frames cached by FrameId, then by Key within each frame id.
            /// </summary>
            DataClass.Map<ushort, Map<uint, DataFrame>> dfCache_ = new Map<ushort, Map<uint, DataFrame>>();

            #endregion

            #region Methods

            public Binary(XDocMan man) {
                this.man_ = man;
            }
            /// <summary>
            /// Returns true only when the file opens and its first 128 bytes carry the signature;
            /// any exception, such as a missing or locked file, is caught and reported as false.
            /// The reader and file are closed when the using block exits, also on the early
            /// returns.
            /// </summary>
            public static bool IsBinaryFile(string path) {
                try {
                    using (BinaryReader br = new BinaryReader(File.OpenRead(path))) {
                        byte[] header;
                        if (loadHeader(br, out header)) {
                            return true;
                        }
                        else {
                            return false;
                        }
                    }
                }
                catch {
                    return false;
                }
            }

            /// <summary>
            /// Reads the fixed-size header and checks the signature at offset 32. A 100-byte file
            /// yields a 100-byte array, fails the length test and returns false, with header still
            /// set to what was read. On success the reader is left just past the header.
            /// </summary>
            protected static bool loadHeader(BinaryReader br, out byte[] header) {
                header = br.ReadBytes(headerLen_);
                if (header.Length != headerLen_)
                    return false;

                // The signature bytes are decoded with the platform default encoding and compared
                // ordinally and case-sensitively with the constant.
                if (Encoding.Default.GetString(header, 32, binSignature.Length) != binSignature)
                    return false;

                return true;
            }

            /// <summary>
            /// Turns the current tag id, ids and attribute bytes into a DataFrame and caches it; a
            /// null result from AnalyzeFrame is skipped without logging.
            /// </summary>
            private void CacheDataFrame() {
                // tagId_ is a uint cast to ushort, so in the default unchecked context only the
                // low 16 bits remain: 0x00010002 is passed as 0x0002. attr_.ToArray hands over a
                // copy of the bytes, so later changes to attr_ do not reach this call.
                DataFrame df = this.man_.Vxd.AnalyzeFrame((ushort)this.tagId_, this.ids_, this.attr_.ToArray(), this.p_);
                if (df != null) {
                    Map<uint, DataFrame> dfmap;
                    // The inner map for a frame id is created the first time that id is seen.
                    if (!this.dfCache_.TryGetValue(df.FrameId, out dfmap))
                        this.dfCache_.Add(df.FrameId, dfmap = new Map<uint, DataFrame>());

                    dfmap[df.Key] = df;
                }
            }
            #endregion
        }
    }
}
