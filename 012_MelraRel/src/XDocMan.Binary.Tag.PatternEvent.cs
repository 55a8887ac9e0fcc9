/*
 * Turns XML configuration elements into tagged binary records on a shared BinaryWriter, with one
 * method per tag kind. Each method logs the element and checks its parent's name through checkTag,
 * returning without writing when that check fails. It then writes a header through tagHeader with
 * the tagId, a payload byte count and four key slots, followed by payload fields parsed from
 * attributes. Key slots generally follow the element's ancestry, outermost first, and unused
 * trailing slots are filled with 65535. Records are appended in call order, so the caller's
 * traversal order sets the stream layout, and the tagParse_ methods pick a writer by the parent's
 * name.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using System.IO;

using DataClass;
using System.IO.Ports;
using ClassLibrary;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelraRel
{
    public partial class XDocMan : System.Windows.Threading.DispatcherObject, INotifyPropertyChanged
    {
        protected partial class Binary
        {
            /// <summary>
            /// Writes a Zone record under a Unit, keyed by the Unit's ID and then the zone's own
            /// ID.
            /// </summary>
            protected void tag0027_Zone(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0027, {0}", e.Name));

                // When the parent is not a Unit, nothing at all is written, so no partial record
                // reaches the stream.
                if (!checkTag(e.Parent, "Unit")) { return; }

                // The third argument, 2, equals the bytes written below (two single bytes). The
                // same holds in every method here, with a writeUtf32 name field counted as 128
                // bytes.
                tagHeader(bw, tagId.e0027_Zone, 2, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
                bw.Write(byte.Parse(e.Attribute("Enable")?.Value ?? AppConst.UnUse));
                // Detail is read as a base-2 string, so "00000101" becomes the byte 5. A string
                // longer than eight digits makes Convert.ToByte throw.
                bw.Write(Convert.ToByte(e.Attribute("Detail")?.Value ?? "0", 2));
            }

            /// <summary>
            /// Only logs and checks the parent. The checkTag result is not used and no bytes are
            /// written, whatever the parent is.
            /// </summary>
            protected void tag0028_ExtNWAudioUnit(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0028, {0}", e.Name));

                checkTag(e.Parent, "Surveillance");
            }

            /// <summary>
            /// EVSetting is a container: its record is a bare header with payload count 0 and all
            /// four key slots set to 65535. Its SyllableData and EVSource children write their own
            /// records.
            /// </summary>
            protected void tag0029_EVSetting(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0029, {0}", e.Name));

                if (!checkTag(e.Parent, "SystemPreset")) { return; }

                tagHeader(bw, tagId.e0029_EVSetting, 0, 65535, 65535, 65535, 65535);
            }

            /// <summary>
            /// The payload is the 128-byte name field plus one signed Volume byte, 129 bytes in
            /// all.
            /// </summary>
            protected void tag002B_SyllableData(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("002B, {0}", e.Name));

                if (!checkTag(e.Parent, "EVSetting")) { return; }

                tagHeader(bw, tagId.e002B_SyllableData, 129, ID(e, "ID"), 65535, 65535, 65535);
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
                // sbyte holds -128..127, so a Volume outside that range makes sbyte.Parse throw
                // OverflowException after the header and name are already written.
                bw.Write(sbyte.Parse(e.Attribute("Volume")?.Value ?? "0"));
            }

            /// <summary>
            /// The payload is the 128-byte name followed by six single bytes, 134 in all, in the
            /// order shown. A missing attribute takes the default given after ??.
            /// </summary>
            protected void tag002C_EVSource(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("002C, {0}", e.Name));

                if (!checkTag(e.Parent, "EVSetting")) { return; }

                tagHeader(bw, tagId.e002C_EVSource, 134, ID(e, "ID"), 65535, 65535, 65535);
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
                bw.Write(byte.Parse(e.Attribute("Type")?.Value ?? AppConst.EvSourceType_Unused));
                bw.Write(byte.Parse(e.Attribute("Repeart")?.Value ?? "1"));
                bw.Write(byte.Parse(e.Attribute("Mixing")?.Value ?? AppConst.Mixing_Mixing));
                bw.Write(byte.Parse(e.Attribute("FadeoutTime")?.Value ?? "0"));
                bw.Write(byte.Parse(e.Attribute("FadeinTime")?.Value ?? "3"));
                // ReductionValue is signed. The default -40 is written as the single
                // two's-complement byte 0xD8.
                bw.Write(sbyte.Parse(e.Attribute("ReductionValue")?.Value ?? "-40")); // Reduction Value
            }

            protected void tag002D_Syllable(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("002D, {0}", e.Name));

                if (!checkTag(e.Parent, "EVSource")) { return; }

                // Keys are the parent EVSource's ID, then this syllable's ID. The 4-byte payload
                // is Type (1), No as short (2) and BlankTime (1).
                tagHeader(bw, tagId.e002D_Syllable, 4, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
                bw.Write(byte.Parse(e.Attribute("Type")?.Value ?? AppConst.BindEvKind_Silent));
                // No has no fallback. When it is absent, Attribute returns null and reading .Value
                // throws NullReferenceException.
                bw.Write(short.Parse(e.Attribute("No").Value));
                // The numeric default is turned into text so that it goes through the same
                // byte.Parse as a value that is present.
                bw.Write(byte.Parse(e.Attribute("BlankTime")?.Value ?? AppConst.EVBlankTimeDefault.ToString()));
            }

            /// <summary>
            /// Priority is a bare container header with no payload. Its child records carry the
            /// values.
            /// </summary>
            protected void tag002E_Priority(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("002E, {0}", e.Name));

                if (!checkTag(e.Parent, "SystemPreset")) { return; }

                tagHeader(bw, tagId.e002E_Priority, 0, 65535, 65535, 65535, 65535);
            }

            protected void tag002F_PriorityControl(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("002F, {0}", e.Name));

                if (!checkTag(e.Parent, "Priority")) { return; }

                // The first key slot takes this element's Value attribute rather than an ID. The
                // payload is a 2-byte Control value.
                tagHeader(bw, tagId.e002F_PriorityControl, 2, ID(e, "Value"), 65535, 65535, 65535);
                bw.Write(ushort.Parse(e.Attribute("Control")?.Value ?? AppConst.PriorityControlEarlierWin)); //v5.31
            }

            protected void tag0030_AnalogPriority(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0030, {0}", e.Name));

                if (!checkTag(e.Parent, "Priority")) { return; }

                // Keys are the ID and No of the same element. Value is required and throws when
                // absent.
                tagHeader(bw, tagId.e0030_AnalogPriority, 2, ID(e, "ID"), ID(e, "No"), 65535, 65535);
                bw.Write(ushort.Parse(e.Attribute("Value").Value));

            }

            protected void tag0031_EVPriority(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0031, {0}", e.Name));

                if (!checkTag(e.Parent, "Priority")) { return; }

                tagHeader(bw, tagId.e0031_EVPriority, 2, ID(e, "ID"), 65535, 65535, 65535);
                bw.Write(ushort.Parse(e.Attribute("Value").Value));
            }

            protected void tag0032_RMPriority(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0032, {0}", e.Name));

                if (!checkTag(e.Parent, "Priority")) { return; }

                // Keys come from VX-UnitID and RM-UnitID. The payload is three required ushorts (6
                // bytes), each written little-endian by BinaryWriter.
                tagHeader(bw, tagId.e0032_RMPriority, 6, ID(e, "VX-UnitID"), ID(e, "RM-UnitID"), 65535, 65535);
                bw.Write(ushort.Parse(e.Attribute("EmergencyMIC").Value));
                bw.Write(ushort.Parse(e.Attribute("GeneralMIC").Value));
                bw.Write(ushort.Parse(e.Attribute("GeneralAUX").Value));
            }

            /// <summary>
            /// Like tag0028_ExtNWAudioUnit, this logs and checks the parent but writes no bytes.
            /// </summary>
            protected void tag0033_ExtNWAudioPriority(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0033, {0}", e.Name));

                checkTag(e.Parent, "Priority");
            }

            /// <summary>
            /// Pattern is a bare container header. Each pattern kind below writes its own records.
            /// </summary>
            protected void tag0034_Pattern(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0034, {0}", e.Name));

                if (!checkTag(e.Parent, "SystemPreset")) { return; }
                tagHeader(bw, tagId.e0034_Pattern, 0, 65535, 65535, 65535, 65535);
            }

            protected void tag0035_ZonePattern(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0035, {0}", e.Name));

                if (!checkTag(e.Parent, "Pattern")) { return; }

                // ZonePattern's payload is only the 128-byte name, so the count is exactly 128.
                tagHeader(bw, tagId.e0035_ZonePattern, 128, ID(e, "ID"), 65535, 65535, 65535);
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
            }

            protected void tag0036_VX(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0036, {0}", e.Name));

                if (!checkTag(e.Parent, "ZonePattern")) { return; }
                // Keys are the parent ZonePattern's ID, then this VX's ID.
                tagHeader(bw, tagId.e0036_VX, 2, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
                // Zone is a base-2 string of up to 16 digits: "101" gives 5. A 16-digit string
                // with the top bit set gives a negative short, so "1000000000000000" gives -32768,
                // which is still written as the same two bytes.
                bw.Write(Convert.ToInt16(e.Attribute("Zone")?.Value ?? "0", 2));
            }

            protected void tag0037_ExtNW(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0037, {0}", e.Name));

                // Writes nothing. Only the log line and the parent check run.
                checkTag(e.Parent, "ZonePattern");
            }

            protected void tag0038_ControlOutputPattern(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0038, {0}", e.Name));

                if (!checkTag(e.Parent, "Pattern")) { return; }

                tagHeader(bw, tagId.e0038_ControlOutputPattern, 128, ID(e, "ID"), 65535, 65535, 65535);
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
            }

            protected void tag0039_VX(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0039, {0}", e.Name));

                if (!checkTag(e.Parent, "ControlOutputPattern")) { return; }
                // The 7-byte payload is No as a base-2 Int32 (4), PMNo as a base-2 Int16 (2) and
                // RMNo as a base-2 byte (1), each defaulting to "0".
                tagHeader(bw, tagId.e0039_VX, 7, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
                // For example, No="11" parses to 3 and is written little-endian as 03 00 00 00.
                bw.Write(Convert.ToInt32(e.Attribute("No")?.Value ?? "0", 2));
                bw.Write(Convert.ToInt16(e.Attribute("PMNo")?.Value ?? "0", 2));
                bw.Write(Convert.ToByte(e.Attribute("RMNo")?.Value ?? "0", 2));
            }

            protected void tag003A_ExtNW(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("003A, {0}", e.Name));

                // Writes nothing. Only the log line and the parent check run.
                checkTag(e.Parent, "ControlOutputPattern");
            }

            protected void tag003B_BasePattern(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("003B, {0}", e.Name));

                if (!checkTag(e.Parent, "Pattern")) { return; }

                // BasePattern's payload is only its 128-byte name.
                tagHeader(bw, tagId.e003B_BasePattern, 128, ID(e, "ID"), 65535, 65535, 65535);
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
            }

            protected void tag003C_InputSource(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("003C, {0}", e.Name));

                if (!checkTag(e.Parent, "BasePattern")) { return; }

                // The source number comes from this element's own attributes through
                // SoundNo.ToNoFromInputSouece.
                var src = SoundNo.ToNoFromInputSouece(e);
                // A result of 65535 skips the whole record, header included.
                if (src == 65535) { return; }

                tagHeader(bw, tagId.e003C_InputSource, 0, ID(e.Parent, "ID"), src, 65535, 65535);
            }

            protected void tag003D_VX(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("003D, {0}", e.Name));

                if (!checkTag(e.Parent, "InputSource")) { return; }
                // The number is computed from the same InputSource element as tag003C_InputSource,
                // so a VX child is skipped exactly when its InputSource record was.
                var src = SoundNo.ToNoFromInputSouece(e.Parent);
                if (src == 65535) { return; }

                // Keys are the BasePattern's ID (grandparent), the source number and this VX's ID.
                // The source number stands in for the InputSource's ID.
                tagHeader(bw, tagId.e003D_VX, 2, ID(e.Parent.Parent, "ID"), src, ID(e, "ID"), 65535);
                bw.Write(Convert.ToInt16(e.Attribute("Zone")?.Value ?? "0", 2));
            }

            protected void tag003E_ExtNWUnit(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("003E, {0}", e.Name));

                // Writes nothing. Only the log line and the parent check run.
                checkTag(e.Parent, "InputSource");
            }

            protected void tag003F_GeneralBroadcastPattern(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("003F, {0}", e.Name));

                if (!checkTag(e.Parent, "Pattern")) { return; }

                // The 129-byte payload is the 128-byte name plus one Enable byte.
                tagHeader(bw, tagId.e003F_GeneralBroadcastPattern, 129, ID(e, "ID"), 65535, 65535, 65535);
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
                bw.Write(byte.Parse(e.Attribute("Enable")?.Value ?? AppConst.UnUse));
            }

            protected void tag0040_InputSource(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0040, {0}", e.Name));

                if (!checkTag(e.Parent, "GeneralBroadcastPattern")) { return; }

                // There is no 65535 check here, so whatever ToNoFromInputSouece returns goes into
                // the second key slot.
                var src = SoundNo.ToNoFromInputSouece(e);

                tagHeader(bw, tagId.e0040_InputSource, 0, ID(e.Parent, "ID"), src, 65535, 65535);
            }

            protected void tag0041_OutputTarget(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0041, {0}", e.Name));

                if (!checkTag(e.Parent, "GeneralBroadcastPattern")) { return; }
                // Element("InputSource") takes the first InputSource child of the pattern, so this
                // key matches the one tag0040_InputSource computed for that sibling. With several
                // InputSource children, only the first is used.
                var src = SoundNo.ToNoFromInputSouece(e.Parent.Element("InputSource"));

                // Keys are the pattern ID, the source number and this target's Kind. There is no
                // payload.
                tagHeader(bw, tagId.e0041_OutputTarget, 0, ID(e.Parent, "ID"), src, ID(e, "Kind"), 65535);
            }

            protected void tag0042_ZonePattern(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0042, {0}", e.Name));

                if (!checkTag(e.Parent, "OutputTarget")) { return; }
                // Goes up two levels to the GeneralBroadcastPattern and reads its first
                // InputSource child, the same source key that tag0041_OutputTarget used.
                var src = SoundNo.ToNoFromInputSouece(e.Parent.Parent.Element("InputSource"));

                tagHeader(bw, tagId.e0042_ZonePattern, 0, ID(e.Parent.Parent, "ID"), src, ID(e, "No"), 65535);
            }

            protected void tag0043_Zone(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0043, {0}", e.Name));

                if (!checkTag(e.Parent, "OutputTarget")) { return; }
                var src = SoundNo.ToNoFromInputSouece(e.Parent.Parent.Element("InputSource"));

                // Keys are the pattern ID, the source number and this zone's UnitID. The 1-byte
                // payload is a signed Zone value.
                tagHeader(bw, tagId.e0043_Zone, 1, ID(e.Parent.Parent, "ID"), src, ID(e, "UnitID"), 65535);
                bw.Write(sbyte.Parse(e.Attribute("Zone")?.Value ?? AppConst.NoItem));
            }

            protected void tag0044_ExtNWUnit(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0044, {0}", e.Name));

                // Writes nothing. Only the log line and the parent check run.
                checkTag(e.Parent, "OutputTarget");
            }

            protected void tag0045_EmergencySequence(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0045, {0}", e.Name));
                if (!checkTag(e.Parent, "Pattern")) { return; }

                // The 130-byte payload is the 128-byte name plus UseAlternate and AdvancedSetting
                // bytes.
                tagHeader(bw, tagId.e0045_EmergencySequence, 130, ID(e, "ID"), 65535, 65535, 65535);
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
                bw.Write(byte.Parse(e.Attribute("UseAlternate")?.Value ?? AppConst.UnUse));
                bw.Write(byte.Parse(e.Attribute("AdvancedSetting")?.Value ?? AppConst.UnUse));
            }

            protected void tag0046_Phase(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0046, {0}", e.Name));

                if (!checkTag(e.Parent, "EmergencySequence")) { return; }

                // Keys are the parent EmergencySequence's ID and this phase's ID. The 5-byte
                // payload is Enable (1), MessageID as short (2), TransitionTime (1) and
                // TransitionTime_s (1).
                tagHeader(bw, tagId.e0046_Phase, 5, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
                bw.Write(byte.Parse(e.Attribute("Enable")?.Value ?? AppConst.UnUse));
                bw.Write(short.Parse(e.Attribute("MessageID")?.Value ?? AppConst.EmgMessageID_Non));
                bw.Write(byte.Parse(e.Attribute("TransitionTime")?.Value ?? "0"));
                bw.Write(byte.Parse(e.Attribute("TransitionTime_s")?.Value ?? "0"));
            }

            protected void tag0047_EmergencyBroadcastPattern(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0047, {0}", e.Name));

                if (!checkTag(e.Parent, "Pattern")) { return; }

                // The 131-byte payload is the 128-byte name, an Enable byte and a Sequence short.
                tagHeader(bw, tagId.e0047_EmergencyBroadcastPattern, 131, ID(e, "ID"), 65535, 65535, 65535);
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
                bw.Write(byte.Parse(e.Attribute("Enable")?.Value ?? AppConst.UnUse));
                bw.Write(short.Parse(e.Attribute("Sequence")?.Value ?? AppConst.NoItem));
            }

            protected void tag0048_Phase(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0048, {0}", e.Name));

                if (!checkTag(e.Parent, "EmergencyBroadcastPattern")) { return; }

                // This Phase sits under EmergencyBroadcastPattern, not EmergencySequence, so it
                // has its own tag. Its payload is one ControlOutput short.
                tagHeader(bw, tagId.e0048_Phase, 2, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
                bw.Write(short.Parse(e.Attribute("ControlOutput")?.Value ?? AppConst.NoItem));
            }

            protected void tag0049_SoundOutput(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0049, {0}", e.Name));

                if (!checkTag(e.Parent, "Phase")) { return; }

                // Keys are the pattern (grandparent) ID, the phase ID and this SoundOutput's Kind.
                // There is no payload.
                tagHeader(bw, tagId.e0049_SoundOutput, 0, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ID(e, "Kind"), 65535);
            }

            protected void tag004A_ZonePattern(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("004A, {0}", e.Name));

                if (!checkTag(e.Parent, "SoundOutput")) { return; }
                // Keys walk three levels up to the pattern ID, then the phase ID and this
                // element's No. Only the immediate SoundOutput parent is checked; the higher
                // ancestors are not.
                tagHeader(bw, tagId.e004A_ZonePattern, 0, ID(e.Parent.Parent.Parent, "ID"), ID(e.Parent.Parent, "ID"), ID(e, "No"), 65535);
            }

            protected void tag004B_Zone(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("004B, {0}", e.Name));

                if (!checkTag(e.Parent, "SoundOutput")) { return; }

                // Keys match tag004A_ZonePattern except that the third slot takes UnitID. The
                // 1-byte payload is a signed Zone value.
                tagHeader(bw, tagId.e004B_Zone, 1, ID(e.Parent.Parent.Parent, "ID"), ID(e.Parent.Parent, "ID"), ID(e, "UnitID"), 65535);
                bw.Write(sbyte.Parse(e.Attribute("Zone")?.Value ?? AppConst.NoItem));
            }

            protected void tag004C_ExtNWUnit(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("004C, {0}", e.Name));

                // Writes nothing. Only the log line and the parent check run.
                checkTag(e.Parent, "SoundOutput");
            }

            protected void tag0056_Event(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0056, {0}", e.Name));

                if (!checkTag(e.Parent, "SystemPreset")) { return; }

                // Event is a bare container header under SystemPreset.
                tagHeader(bw, tagId.e0056_Event, 0, 65535, 65535, 65535, 65535);
            }

            protected void tag0057_VXEvent(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0057, {0}", e.Name));

                if (!checkTag(e.Parent, "Event")) { return; }

                // Kind comes before ID here, so events are keyed by kind first.
                tagHeader(bw, tagId.e0057_VXEvent, 0, ID(e, "Kind"), ID(e, "ID"), 65535, 65535);
            }

            protected void tag0058_ControlInputEvent(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0058, {0}", e.Name));

                if (!checkTag(e.Parent, "VXEvent")) { return; }

                // Keys repeat the parent VXEvent's Kind and ID, then add this control input's ID.
                tagHeader(bw, tagId.e0058_ControlInputEvent, 0, ID(e.Parent, "Kind"), ID(e.Parent, "ID"), ID(e, "ID"), 65535);
            }

            protected void tag0059_Content(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0059, {0}", e.Name));

                // Both the parent and grandparent names are checked. Because of ||, the
                // grandparent check runs only when the parent check passes.
                if (!checkTag(e.Parent, "ControlInputEvent") || !checkTag(e.Parent.Parent, "VXEvent")) { return; }

                // The 13-byte payload is Function short (2), Mode sbyte (1), ControlOutput short
                // (2) and Data1 to Data4 shorts (8).
                tagHeader(bw, tagId.e0059_Content, 13, ID(e.Parent.Parent, "Kind"), ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), 65535);
                bw.Write(short.Parse(e.Attribute("Function")?.Value ?? AppConst.EvFuncUnused));
                bw.Write(sbyte.Parse(e.Attribute("Mode")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("ControlOutput")?.Value ?? AppConst.NoItem));
                bw.Write(short.Parse(e.Attribute("Data1")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data2")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data3")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data4")?.Value ?? AppConst.DisableV));
            }

            protected void tag005A_RMEvent(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("005A, {0}", e.Name));

                if (!checkTag(e.Parent, "VXEvent")) { return; }

                // The key holds the parent VXEvent's ID but not its Kind, unlike
                // tag0058_ControlInputEvent.
                tagHeader(bw, tagId.e005A_RMEvent, 0, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
            }

            protected void tag005B_KeyEvent(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("005B, {0}", e.Name));

                if (!checkTag(e.Parent, "RMEvent")) { return; }

                // Keys are the VXEvent ID (grandparent), the RMEvent ID and this key's ID.
                tagHeader(bw, tagId.e005B_KeyEvent, 0, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ID(e, "ID"), 65535);
            }

            protected void tag005C_Content(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("005C, {0}", e.Name));

                if (!checkTag(e.Parent, "KeyEvent")) { return; }
                // Uses the same 13-byte layout as tag0059_Content. Keys walk up to the VXEvent's
                // ID, but only the KeyEvent parent is checked.
                tagHeader(bw, tagId.e005C_Content, 13, ID(e.Parent.Parent.Parent, "ID"), ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), 65535);
                bw.Write(short.Parse(e.Attribute("Function")?.Value ?? AppConst.EvFuncUnused));
                bw.Write(sbyte.Parse(e.Attribute("Mode")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("ControlOutput")?.Value ?? AppConst.NoItem));
                bw.Write(short.Parse(e.Attribute("Data1")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data2")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data3")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data4")?.Value ?? AppConst.DisableV));
            }

            protected void tag005D_FailureLed(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("005D, {0}", e.Name));

                if (!checkTag(e.Parent, "VXEvent")) { return; }
                // The 2-byte payload is a Pattern short.
                tagHeader(bw, tagId.e005D_FailureLed, 2, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
                bw.Write(short.Parse(e.Attribute("Pattern")?.Value ?? AppConst.SilkName));
            }

            protected void tag005E_SoundSetting(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("005E, {0}", e.Name));

                if (!checkTag(e.Parent, "SystemPreset")) { return; }

                // Keyed by this element's VX-UnitID. There is no payload; InputSetting children
                // follow.
                tagHeader(bw, tagId.e005E_SoundSetting, 0, ID(e, "VX-UnitID"), 65535, 65535, 65535);
            }

            protected void tag005F_InputSetting(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("005F, {0}", e.Name));

                if (!checkTag(e.Parent, "SoundSetting")) { return; }

                // Keys are the SoundSetting's VX-UnitID and this element's InputChannel.
                tagHeader(bw, tagId.e005F_InputSetting, 0, ID(e.Parent, "VX-UnitID"), ID(e, "InputChannel"), 65535, 65535);
            }

            protected void tagParse_Volume(XElement e, BinaryWriter bw)
            {
                // The string literals below convert implicitly to XName, so only names with no
                // namespace match.
                var type = e.Parent.Name;

                // Volume elements are written by tag0060 under InputSetting or by tag0066 under
                // OutputSetting. Any other parent only logs a "no action" line and writes nothing.
                if (type == "InputSetting") { tag0060_Volume(e, bw); return; }
                if (type == "OutputSetting") { tag0066_Volume(e, bw); return; }

                saveLog(string.Format("no action : {0} [{1}]", e.Name, type));
            }

            protected void tag0060_Volume(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0060, {0}", e.Name));

                if (!checkTag(e.Parent, "InputSetting")) { return; }
                // Keys are the grandparent SoundSetting's VX-UnitID and the parent's InputChannel.
                // The 3-byte payload is Enable (1) and Volume (2).
                tagHeader(bw, tagId.e0060_Volume, 3, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "InputChannel"), 65535, 65535);
                // Enable and Volume have no fallback. A missing one passes null to Parse, which
                // throws ArgumentNullException after the header is already written.
                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
                bw.Write(short.Parse(e.Attribute("Volume")?.Value));
            }

            protected void tagParse_Filter(XElement e, BinaryWriter bw)
            {
                var type = e.Parent.Name;

                // Routes Filter the same way as tagParse_Volume: tag0061 under InputSetting,
                // tag0069 under OutputSetting, and only a log line otherwise.
                if (type == "InputSetting") { tag0061_Filter(e, bw); return; }
                if (type == "OutputSetting") { tag0069_Filter(e, bw); return; }

                saveLog(string.Format("no action : {0} [{1}]", e.Name, type));
            }

            protected void tag0061_Filter(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0061, {0}", e.Name));

                if (!checkTag(e.Parent, "InputSetting")) { return; }
                // BandNo in the third key slot separates the filter bands of one channel. The
                // 9-byte payload is Enable (1), Type (1), Freq as uint (4), Gain (2) and Q_Index
                // (1).
                tagHeader(bw, tagId.e0061_Filter, 9, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "InputChannel"), ID(e, "BandNo"), 65535);
                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
                bw.Write(byte.Parse(e.Attribute("Type")?.Value));
                bw.Write(uint.Parse(e.Attribute("Freq")?.Value));
                bw.Write(short.Parse(e.Attribute("Gain")?.Value));
                bw.Write(byte.Parse(e.Attribute("Q_Index")?.Value));
            }

            protected void tag0062_FBS(XElement e, BinaryWriter bw)
            {
                saveLog(string.Format("0062, {0}", e.Name));

                if (!checkTag(e.Parent, "InputSetting")) { return; }

                // The 1-byte payload is Enable, which is required here as in the other
                // InputSetting children.
                tagHeader(bw, tagId.e0062_FBS, 1, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "InputChannel"), 65535, 65535);
                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
            }
        }
    }
}
