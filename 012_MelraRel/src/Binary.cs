/*
 * Turns elements of a settings XML tree into tagged binary records written to a BinaryWriter.
 * tagMap maps an element name to a handler. Names that occur under more than one parent map to a
 * tagParse_ method, which checks the parent or grandparent name and forwards to one tagXXXX
 * writer, or only logs "no action". Each writer logs the element, confirms the expected parent
 * with checkTag, and writes a header through tagHeader: a tag id, the payload size, and IDs taken
 * from the element and its ancestors. It then writes the payload fields in a fixed order, using
 * defaults for missing attributes so every field is still written.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using System.IO;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DataClass;

namespace MelraRel {
    public partial class XDocMan {
        protected partial class Binary {
            /// <summary>
            /// 制御出力端子(RM)
            /// RMユニット UNIT_ID のRM
            /// </summary>
            protected void tag009A_ControlOutput(XElement e, System.IO.BinaryWriter bw) {
                // The log line is written first, so a log entry is left even when the parent check
                // below rejects the element and no bytes are written.
                saveLog($"009A, {e.Name}");
                // Returns with nothing written unless the parent is an RMUnit, so a misplaced
                // element adds no header.
                if (!checkTag(e.Parent, "RMUnit")) return;
                // The size 130 is the 128 passed to writeUtf32 plus the two single bytes written
                // below. The IDs go in the order grandparent, RMUnit parent, then the element
                // itself.
                tagHeader(bw, tagId.e009A_ControlOutput, 130, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ID(e, "ID"));
                writeUtf32(bw,e.Attribute("Name")?.Value, 128);
                // The "0" default is used only when the attribute is absent. A present value that
                // is not numeric or falls outside 0..255 makes Byte.Parse throw, and the header
                // already written stays in the stream.
                bw.Write(Byte.Parse(e.Attribute("ControlType")?.Value??"0"));
                // The default is built by interpolating DataConst.Rm500_PulseWidth.Default to text
                // and parsing it back, so that constant's text form must be a valid byte.
                bw.Write(Byte.Parse(e.Attribute("PulseWidth")?.Value??$"{DataConst.Rm500_PulseWidth.Default}"));
            }

            /// <summary>
            /// RM-500設定
            /// ユニットID65535のRM
            /// </summary>
            protected void tag009B_RM500(XElement e, System.IO.BinaryWriter bw) {
                saveLog($"009B, {e.Name}");
                if (!checkTag(e.Parent, "RMUnit")) return;
                // The size 5 matches the five single bytes below. Only two IDs go in the header,
                // the grandparent's and the RMUnit parent's, so the element's own ID attribute is
                // not used.
                tagHeader(bw, tagId.e009B_RM500, 5, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"));
                bw.Write(Byte.Parse(e.Attribute("BackLightOffTime")?.Value??$"{DataConst.BackLightOffTime.Default}"));
                // When absent, key click sound and mic LED default to 1, and key lock and language
                // select default to 0.
                bw.Write(Byte.Parse(e.Attribute("KeyClickSound")?.Value??"1"));
                bw.Write(Byte.Parse(e.Attribute("MicDisplayLed")?.Value??"1"));
                bw.Write(Byte.Parse(e.Attribute("KeyLockStatus")?.Value??"0"));
                bw.Write(Byte.Parse(e.Attribute("LanguageSelect")?.Value??"0"));
            }

            /// <summary>
            /// 入力端子(RM)
            /// RMユニット UNIT_ID のRM
            /// </summary>
            protected void tag009C_ControlInputEvent(XElement e, System.IO.BinaryWriter bw) {
                saveLog($"009C, {e.Name}");
                // Accepted only directly under an RMEvent, the same parent
                // tagParse_ControlInputEvent routes on.
                if (!checkTag(e.Parent, "RMEvent")) return;
                // A size of 0 means the record is a header only, carrying the three IDs with no
                // payload.
                tagHeader(bw, tagId.e009C_ControlInputEvent, 0, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ID(e, "ID"));
            }

            /// <summary>
            /// コンテンツ(RM)
            /// RMユニット UNIT_ID のRM
            /// </summary>
            protected void tag009D_Content(XElement e, System.IO.BinaryWriter bw) {
                saveLog($"009D, {e.Name}");
                // Both levels are checked: the parent must be ControlInputEvent and the
                // grandparent RMEvent, which is the path tagParse_Content takes to reach this
                // method.
                if (!checkTag(e.Parent, "ControlInputEvent") || !checkTag(e.Parent.Parent, "RMEvent")) return;
                // Payload size 13 = Function Int16 (2) + Mode SByte (1) + five Int16 fields (10).
                // The IDs start one level higher than in the other writers: great-grandparent,
                // RMEvent, ControlInputEvent. The Content element's own ID is not written.
                tagHeader(bw, tagId.e009D_Content, 13, ID(e.Parent.Parent.Parent, "ID"), ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"));
                // BinaryWriter writes each Int16 as two little-endian bytes. Field order here
                // fixes the byte offsets inside the 13-byte payload.
                bw.Write(Int16.Parse(e.Attribute("Function")?.Value??AppConst.EvFuncUnused));
                // Mode is one signed byte. AppConst.DisableV is also the default for the Int16
                // fields below, so its text must parse within -128..127 for this line.
                bw.Write(SByte.Parse(e.Attribute("Mode")?.Value??AppConst.DisableV));
                // When ControlOutput is absent, the default AppConst.NoItem is written.
                bw.Write(Int16.Parse(e.Attribute("ControlOutput")?.Value??AppConst.NoItem));
                bw.Write(Int16.Parse(e.Attribute("Data1")?.Value??AppConst.DisableV));
                bw.Write(Int16.Parse(e.Attribute("Data2")?.Value??AppConst.DisableV));
                bw.Write(Int16.Parse(e.Attribute("Data3")?.Value??AppConst.DisableV));
                bw.Write(Int16.Parse(e.Attribute("Data4")?.Value??AppConst.DisableV));
            }

            /// <summary>
            /// デバッグオプション
            /// </summary>
            protected void tagF000_DebugOption(XElement e, System.IO.BinaryWriter bw) {
                saveLog($"F000, {e.Name}");
                // Written only when the parent is SystemPreset.
                if (!checkTag(e.Parent, "SystemPreset")) return;
                // The header carries no IDs, and the size 1 is the single byte written next.
                tagHeader(bw, tagId.eF000_DebugOption, 1);
                bw.Write(Byte.Parse(e.Attribute("AmpTypeFault")?.Value??AppConst.Use));
            }

            /// <summary>
            /// Chime 親ノードで振り分け
            /// </summary>
            protected void tagParse_Chime(XElement e, System.IO.BinaryWriter bw) {
                // The element must have a parent, because the root's Parent is null and reading
                // Name then throws. XName is compared with a string through its implicit
                // conversion, so only an un-namespaced name equal to the literal matches.
                var parentName = e.Parent.Name;
                if (parentName == "RMUnit") { tag000E_Chime(e, bw); return; }
                if (parentName == "GeneralBroadcastPattern") { tag006F_Chime(e, bw); return; }
                // An unmatched parent only leaves a log line, so the element contributes no bytes
                // to the output.
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// AudioInput 親ノードで振り分け
            /// </summary>
            protected void tagParse_AudioInput(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // VX-3000Unit is the only parent accepted, and it leads to tag id 0012.
                if (parentName == "VX-3000Unit") { tag0012_AudioInput(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// AnalogInput 祖父ノードで振り分け
            /// </summary>
            protected void tagParse_AnalogInput(XElement e, System.IO.BinaryWriter bw) {
                // The check uses the grandparent, so AnalogInput sits one level below a child of
                // VX-3000Unit. This needs at least two ancestors.
                var grandParentName = e.Parent.Parent.Name;
                if (grandParentName == "VX-3000Unit") { tag0013_AnalogInput(e, bw); return; }
                saveLog($"no action : {e.Name} [{grandParentName}]");
            }

            /// <summary>
            /// AudioOutput 親ノードで振り分け
            /// </summary>
            protected void tagParse_AudioOutput(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                if (parentName == "VX-3000Unit") { tag0014_AudioOutput(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// ControlInput 親ノードで振り分け
            /// </summary>
            protected void tagParse_ControlInput(XElement e, System.IO.BinaryWriter bw) {
                // The same element name becomes a different tag id for each of the three parents:
                // 0015, 0026 or 0099.
                var parentName = e.Parent.Name;
                if (parentName == "VX-3000Unit") { tag0015_ControlInput(e, bw); return; }
                if (parentName == "Unit") { tag0026_ControlInput(e, bw); return; }
                if (parentName == "RMUnit") { tag0099_ControlInput(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// ControlOutput 親ノードで振り分け
            /// </summary>
            protected void tagParse_ControlOutput(XElement e, System.IO.BinaryWriter bw) {
                // Under an RMUnit this goes to tag009A_ControlOutput, which checks the RMUnit
                // parent again before writing.
                var parentName = e.Parent.Name;
                if (parentName == "VX-3000Unit") { tag0016_ControlOutput(e, bw); return; }
                if (parentName == "RMUnit") { tag009A_ControlOutput(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// ExtNWAudioUnit 親ノードで振り分け
            /// </summary>
            protected void tagParse_ExtNWAudioUnit(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // The tag id depends on whether the unit is listed under UnitConfig (001A) or
                // Surveillance (0028).
                if (parentName == "UnitConfig") { tag001A_ExtNWAudioUnit(e, bw); return; }
                if (parentName == "Surveillance") { tag0028_ExtNWAudioUnit(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// Zone 親ノードで振り分け
            /// </summary>
            protected void tagParse_Zone(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // A Zone under Unit becomes tag 0027, and one under OutputTarget becomes 0043.
                if (parentName == "Unit") { tag0027_Zone(e, bw); return; }
                if (parentName == "OutputTarget") { tag0043_Zone(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// ZonePattern 親ノードで振り分け
            /// </summary>
            protected void tagParse_ZonePattern(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // A ZonePattern under Pattern becomes tag 0035, and one under OutputTarget becomes
                // 0042.
                if (parentName == "Pattern") { tag0035_ZonePattern(e, bw); return; }
                if (parentName == "OutputTarget") { tag0042_ZonePattern(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// VX 親ノードで振り分け
            /// </summary>
            protected void tagParse_VX(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // The VX element has three parent contexts, each with its own tag id: 0036, 0039
                // and 003D.
                if (parentName == "ZonePattern") { tag0036_VX(e, bw); return; }
                if (parentName == "ControlOutputPattern") { tag0039_VX(e, bw); return; }
                if (parentName == "InputSource") { tag003D_VX(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// ExtNW 親ノードで振り分け
            /// </summary>
            protected void tagParse_ExtNW(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // ExtNW under ZonePattern becomes 0037, and under ControlOutputPattern it becomes
                // 003A.
                if (parentName == "ZonePattern") { tag0037_ExtNW(e, bw); return; }
                if (parentName == "ControlOutputPattern") { tag003A_ExtNW(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// InputSource 親ノードで振り分け
            /// </summary>
            protected void tagParse_InputSource(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // InputSource under BasePattern becomes 003C, and under GeneralBroadcastPattern it
                // becomes 0040.
                if (parentName == "BasePattern") { tag003C_InputSource(e, bw); return; }
                if (parentName == "GeneralBroadcastPattern") { tag0040_InputSource(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// ExtNWUnit 親ノードで振り分け
            /// </summary>
            protected void tagParse_ExtNWUnit(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // The three parents map to tag ids 003E, 0044 and 004C.
                if (parentName == "InputSource") { tag003E_ExtNWUnit(e, bw); return; }
                if (parentName == "OutputTarget") { tag0044_ExtNWUnit(e, bw); return; }
                if (parentName == "SoundOutput") { tag004C_ExtNWUnit(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// Phase 何もしない
            /// </summary>
            protected void tagParse_Phase(XElement e, System.IO.BinaryWriter bw) {
                // Phase has an entry in tagMap, but every Phase element, whatever its parent, only
                // produces a log line.
                var parentName = e.Parent.Name;
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// ControlInputEvent 親ノードで振り分け
            /// </summary>
            protected void tagParse_ControlInputEvent(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // The switch compares parentName.ToString(). For a namespaced name that string
                // includes the namespace in braces, so only plain names hit these cases.
                switch (parentName.ToString()) {
                    case "VXEvent": tag0058_ControlInputEvent(e, bw); return;
                    case "PMEvent": tag0095_ControlInputEvent(e, bw); return;
                    case "RMEvent": tag009C_ControlInputEvent(e, bw); return;
                    default: saveLog($"no action : {e.Name} [{parentName}]"); return;
                }
            }

            /// <summary>
            /// Content 親ノード、祖父ノードで振り分け
            /// </summary>
            protected void tagParse_Content(XElement e, System.IO.BinaryWriter bw) {
                var parentName = e.Parent.Name;
                // A Content element under ControlInputEvent is routed by its grandparent. For
                // example, Content → ControlInputEvent → RMEvent reaches tag009D_Content, which
                // checks both levels again.
                if (parentName == "ControlInputEvent") {
                    switch (e.Parent.Parent.Name.ToString()) {
                        case "VXEvent": tag0059_Content(e, bw); return;
                        case "PMEvent": tag0096_Content(e, bw); return;
                        case "RMEvent": tag009D_Content(e, bw); return;
                        // The log shows the parent name, not the grandparent that actually failed
                        // to match.
                        default: saveLog($"no action : {e.Name} [{parentName}]"); return;
                    }
                }
                // Under KeyEvent the grandparent decides: RMEvent leads to tag 005C and CTEvent to
                // 0093.
                if (parentName == "KeyEvent") {
                    switch (e.Parent.Parent.Name.ToString()) {
                        case "RMEvent": tag005C_Content(e, bw); return;
                        case "CTEvent": tag0093_Content(e, bw); return;
                        default: saveLog($"no action : {e.Name} [{parentName}]"); return;
                    }
                }
                // VolumeEvent is accepted without looking at the grandparent.
                if (parentName == "VolumeEvent") { tag0091_Content(e, bw); return; }
                saveLog($"no action : {e.Name} [{parentName}]");
            }

            /// <summary>
            /// The lookup from element name to handler is built on the first get and stored in
            /// tagMap_. Later gets return that same instance.
            /// </summary>
            protected Dictionary<string, Action<XElement, System.IO.BinaryWriter>> tagMap{
                get {
                    if (tagMap_ == null) {
                        // Keys must equal the element names character for character, including
                        // spellings such as "Emergecy_Broadcast" and "NetrowrkUnitEvent". Adding a
                        // key twice makes the initializer throw ArgumentException on the first
                        // get.
                        tagMap_ = new Dictionary<string, Action<XElement, BinaryWriter>> {
                            {"VX3000System",tag0000_VX3000System},
                            {"MetaData",tag0001_MetaData},
                            {"SettingDataVersion",tag0002_SettingDataVersion},
                            {"CreatedSoftVersion",tag0003_CreatedSoftVersion},
                            {"SystemPreset",tag0004_SystemPreset},
                            {"Failure",tag0005_Failure},
                            {"General_Broadcast",tag0006_General_Broadcast},
                            {"Emergecy_Broadcast",tag0007_Emergecy_Broadcast},
                            {"UnitConfig",tag0008_UnitConfig},
                            {"VX-3000Unit",tag0009_VX3000Unit},
                            {"DAUnit",tag000A_DAUnit},
                            {"RMUnit",tag000B_RMUnit},
                            {"MixingSetting",tag000C_MixingSetting},
                            {"TalkControl",tag000D_TalkControl},
                            {"Chime",tagParse_Chime},
                            {"General",tag000F_General},
                            {"Emergency",tag0010_Emergency},
                            {"Key",tag0011_Key},
                            {"AudioInput",tagParse_AudioInput},
                            {"AnalogInput",tagParse_AnalogInput},
                            {"AudioOutput",tagParse_AudioOutput},
                            {"ControlInput",tagParse_ControlInput},
                            {"ControlOutput",tagParse_ControlOutput},
                            {"VX-3016F",tag0017_VX3016F},
                            {"VX-3008F",tag0018_VX3008F},
                            {"AmpScope",tag0019_AmpScope},
                            {"StandbyAMPSharing",tag0020_StandbyAMPSharing},
                            {"Surveillance",tag0021_Surveillance},
                            {"Interval",tag0022_Interval},
                            {"Unit",tag0023_Unit},
                            {"AMP",tag0024_AMP},
                            {"RM",tag0025_RM},
                            {"Zone",tagParse_Zone},
                            {"EVSetting",tag0029_EVSetting},
                            {"SyllableData",tag002B_SyllableData},
                            {"EVSource",tag002C_EVSource},
                            {"Syllable",tag002D_Syllable},
                            {"Priority",tag002E_Priority},
                            {"PriorityControl",tag002F_PriorityControl},
                            {"AnalogPriority",tag0030_AnalogPriority},
                            {"EVPriority",tag0031_EVPriority},
                            {"RMPriority",tag0032_RMPriority},
                            {"Pattern",tag0034_Pattern},
                            {"ZonePattern",tagParse_ZonePattern},
                            {"VX",tagParse_VX},
                            {"ControlOutputPattern",tag0038_ControlOutputPattern},
                            {"BasePattern",tag003B_BasePattern},
                            {"InputSource",tagParse_InputSource},
                            {"GeneralBroadcastPattern",tag003F_GeneralBroadcastPattern},
                            {"OutputTarget",tag0041_OutputTarget},
                            {"Phase",tagParse_Phase},
                            {"Event",tag0056_Event},
                            {"VXEvent",tag0057_VXEvent},
                            {"ControlInputEvent",tagParse_ControlInputEvent},
                            {"Content",tagParse_Content},
                            {"RMEvent",tag005A_RMEvent},
                            {"KeyEvent",tag005B_KeyEvent},
                            {"FailureLed",tag005D_FailureLed},
                            {"SoundSetting",tag005E_SoundSetting},
                            {"InputSetting",tag005F_InputSetting},
                            {"Volume",tagParse_Volume},
                            {"Filter",tagParse_Filter},
                            {"FBS",tag0062_FBS},
                            {"VOX",tag0063_VOX},
                            {"Comp",tagParse_Comp},
                            {"OutputSetting",tag0065_OutputSetting},
                            {"BGMOffset",tag0067_BGMOffset},
                            {"ANC",tag0068_ANC},
                            {"Delay",tag006B_Delay},
                            {"ChimeSource",tag0070_ChimeSource},
                            {"NetworkUnit",tag0071_NetworkUnit},
                            {"NetrowrkUnitEvent",tag0072_NetrowrkUnitEvent},
                            {"ZoneMonitorSetting",tag0073_ZoneMonitorSetting},
                            {"MailNotice",tag0076_MailNotice},
                            {"SMTP",tag0077_SMTP},
                            {"DNS",tag0078_DNS},
                            {"NTP",tag0079_NTP},
                            {"ReSending",tag007A_ReSending},
                            {"MailAddress",tag007B_MailAddress},
                            {"Recipient",tag007C_Recipient},
                            {"SMTPServerAddress",tag007D_SMTPServerAddress},
                            {"SMTPUserID",tag007E_SMTPUserID},
                            {"SMTPPassword",tag007F_SMTPPassword},
                            {"RecipientAddress",tag0080_RecipientAddress},
                            {"MailingList",tag0081_MailingList},
                            {"IsolateUnit",tag0082_IsolateUnit},
                            {"Isolator",tag0083_Isolator},
                            {"InterlockingEmergencyModePattern",tag0085_InterlockingEmergencyModePattern},
                            {"ChimePriority",tag008E_ChimePriority},
                            {"PMAnalogPriority",tag0098_PMAnalogPriority},
                            {"RM-500",tag009B_RM500},
                            {"DebugOption",tagF000_DebugOption},
                        };
                    }
                    // Because the same dictionary is returned each time, any change a caller makes
                    // to it stays for all later lookups.
                    return tagMap_;
                }
            }

            /// <summary>
            /// Being static, this one value is shared by every Binary instance, across all XDocMan
            /// objects.
            /// </summary>
            protected static string lastLog_ = string.Empty;
        }
    }
}
