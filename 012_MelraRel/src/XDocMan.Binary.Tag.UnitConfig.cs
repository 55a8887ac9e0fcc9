/*
 * Turns elements of a parsed XML settings tree into tagged binary records on a BinaryWriter. Each
 * method handles one element type and follows the same steps. It logs the element, then checks
 * that the element sits under the expected parent and returns without writing if it does not. It
 * then writes a header through tagHeader and finally writes body fields in a fixed order, each
 * taken from an attribute or from a default. The header carries a tag id, a body byte count and
 * four ushort keys, with ushort.MaxValue marking a key that is not used. The keys come from the
 * IDs of the element and its ancestors, so the parent check also decides which ancestor IDs are
 * read.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Windows.Threading;
using System.ComponentModel;

namespace MelraRel
{
  // Parse the XML document and create binary style configuration file.
  public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
  {
    protected partial class Binary
    {
      /// <summary>
      /// Writes a header with a zero body count and all four keys set to ushort.MaxValue, so only
      /// the tag id distinguishes this record. No parent check is made here, unlike every other
      /// method in this class.
      /// </summary>
      protected void tag0000_VX3000System(XElement e, BinaryWriter bw)
      {
        saveLog($"0000, {e.Name}");
        // The root: a container record with an empty body.
        tagHeader(bw, tagId.e0000_VX3000System, 0, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
      }

      protected void tag0001_MetaData(XElement e, BinaryWriter bw)
      {
        saveLog($"0001, {e.Name}");
        // Any placement other than directly under VX3000System makes this method write nothing at
        // all, not even a header.
        if (!checkTag(e.Parent, "VX3000System")) { return; }
        tagHeader(bw, tagId.e0001_MetaData, 0, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
      }

      protected void tag0002_SettingDataVersion(XElement e, BinaryWriter bw)
      {
        saveLog($"0002, {e.Name}");
        if (!checkTag(e.Parent, "MetaData")) { return; }
        // The body count 3 matches the three single-byte version parts written below.
        tagHeader(bw, tagId.e0002_SettingDataVersion, 3, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
        // Each part goes through byte.Parse, so an attribute above 255 or with non-digits throws.
        // A missing attribute falls back to the built-in version constant turned into text and
        // parsed back.
        bw.Write(byte.Parse(e.Attribute("Major")?.Value ?? AppConst.SettingDataXmlVersion_Major.ToString()));
        bw.Write(byte.Parse(e.Attribute("Minor")?.Value ?? AppConst.SettingDataXmlVersion_Minor.ToString()));
        bw.Write(byte.Parse(e.Attribute("Revision")?.Value ?? AppConst.SettingDataXmlVersion_Revision.ToString()));
      }

      protected void tag0003_CreatedSoftVersion(XElement e, BinaryWriter bw)
      {
        saveLog($"0003, {e.Name}");
        if (!checkTag(e.Parent, "MetaData")) { return; }
        tagHeader(bw, tagId.e0003_CreatedSoftVersion, 3, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
        // Same three-byte layout as the settings data version record, but the fallback is the
        // software's own version numbers.
        bw.Write(byte.Parse(e.Attribute("Major")?.Value ?? AppConst.SoftwareVersion_Major.ToString()));
        bw.Write(byte.Parse(e.Attribute("Minor")?.Value ?? AppConst.SoftwareVersion_Minor.ToString()));
        bw.Write(byte.Parse(e.Attribute("Revision")?.Value ?? AppConst.SoftwareVersion_Revision.ToString()));
      }

      protected void tag0004_SystemPreset(XElement e, BinaryWriter bw)
      {
        saveLog($"0004, {e.Name}");
        if (!checkTag(e.Parent, "VX3000System")) { return; }
        // The body count 90 is 64 for the name, plus 2+2+2 for three ports, plus 4 for the
        // multicast address if writeIPv4 emits four bytes. It continues with 2+2+2 for three more
        // ushorts, 1+4+1+1 for the voltage, delay, control and mode fields, 2 for the unicast port
        // and 1 for the network area flag.
        tagHeader(bw, tagId.e0004_SystemPreset, 90, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
        // Encoding.ASCII replaces any non-ASCII character in the name with '?' before the bytes
        // are passed to writeArray with the 64-byte field width.
        writeArray(bw, Encoding.ASCII.GetBytes(e.Attribute("Name")?.Value ?? AppConst.SystemNameDefault), 64, 0);
        bw.Write(ushort.Parse(e.Attribute("AudioStreamPort")?.Value ?? AppConst.AudioStreamPortDefault.ToString()));
        bw.Write(ushort.Parse(e.Attribute("UnitControlPort")?.Value ?? AppConst.UnitControlPortDefault.ToString()));
        bw.Write(ushort.Parse(e.Attribute("PcToolPort")?.Value ?? AppConst.PcToolPortDefault.ToString()));
        writeIPv4(bw, e.Attribute("MulticastIP")?.Value ?? AppConst.MulticastIPDefault);
        bw.Write(ushort.Parse(e.Attribute("PcRemoteControlPort")?.Value ?? AppConst.PcRemoteControlPortDefault.ToString()));
        bw.Write(ushort.Parse(e.Attribute("AudioPacketSize")?.Value ?? AppConst.AudioPacketSizeDefault.ToString()));
        bw.Write(ushort.Parse(e.Attribute("ModbusPort")?.Value ?? AppConst.ModbusPortDefault.ToString()));
        bw.Write(byte.Parse(e.Attribute("PowerSupplyVoltage")?.Value ?? AppConst.PowerSupply230V));
        // This is the only 4-byte field in the record; uint.Parse accepts values up to 4294967295.
        bw.Write(uint.Parse(e.Attribute("AudioPacketDelayTime")?.Value ?? AppConst.AudioPacketDelayTimeDefault.ToString()));
        bw.Write(byte.Parse(e.Attribute("OtherSystemControl")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("SimpleSettingMode")?.Value ?? 0.ToString()));
        // Unlike the other fields, this default comes from the data class defaults rather than
        // from AppConst.
        bw.Write(ushort.Parse(e.Attribute("UnicastAudiotStreamPort")?.Value ?? DataClass.vxd.df0004_SystemPreset.DefUnicastAudiotStreamPort.ToString()));
        bw.Write(byte.Parse(e.Attribute("NetworkAreaUsed")?.Value ?? AppConst.UnUse));
      }

      protected void tag0005_Failure(XElement e, BinaryWriter bw)
      {
        saveLog($"0005, {e.Name}");
        if (!checkTag(e.Parent, "SystemPreset")) { return; }
        // Two single-byte flags follow, so the body count is 2.
        tagHeader(bw, tagId.e0005_Failure, 2, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
        bw.Write(byte.Parse(e.Attribute("DetectEnable")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("AutoRestoration")?.Value ?? AppConst.AutoRestoration_Auto));
      }

      protected void tag0006_General_Broadcast(XElement e, BinaryWriter bw)
      {
        saveLog($"0006, {e.Name}");
        if (!checkTag(e.Parent, "SystemPreset")) { return; }
        tagHeader(bw, tagId.e0006_General_Broadcast, 4, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
        // These defaults are literal strings rather than constants, so the fallback for each flag
        // is fixed here.
        bw.Write(byte.Parse(e.Attribute("ContinueOnBlackout")?.Value ?? "1"));
        bw.Write(byte.Parse(e.Attribute("EvRestartOnZoneAdded")?.Value ?? "1"));
        bw.Write(byte.Parse(e.Attribute("CoutControlTimingForZoneSelect")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("SleepMode")?.Value ?? AppConst.UnUse));
      }

      protected void tag0007_Emergecy_Broadcast(XElement e, BinaryWriter bw)
      {
        saveLog($"0007, {e.Name}");
        if (!checkTag(e.Parent, "SystemPreset")) { return; }
        // Four single-byte flags; the zone-added restart flag here defaults to "0", while the
        // general broadcast record uses "1".
        tagHeader(bw, tagId.e0007_Emergecy_Broadcast, 4, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
        bw.Write(byte.Parse(e.Attribute("BroadcastEnable")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("EmergecyEvAfterEmergecyRM")?.Value ?? "1"));
        bw.Write(byte.Parse(e.Attribute("EvRestartOnZoneAdded")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("EmergencyWarningIsEmg")?.Value ?? "0"));
      }

      protected void tag0008_UnitConfig(XElement e, BinaryWriter bw)
      {
        saveLog($"0008, {e.Name}");
        if (!checkTag(e.Parent, "SystemPreset")) { return; }
        // Writes only a header with an empty body; the unit, external audio unit and amp sharing
        // records are checked against this element as their parent.
        tagHeader(bw, tagId.e0008_UnitConfig, 0, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
      }

      protected void tag0009_VX3000Unit(XElement e, BinaryWriter bw)
      {
        saveLog($"0009, {e.Name}");
        if (!checkTag(e.Parent, "UnitConfig")) { return; }
        // The unit's ID becomes the first header key, and every child record of this unit repeats
        // it as its own first key.
        ushort id = ID(e, "ID");
        // The body count 151 is four addresses at 4 bytes (16), plus the 128-byte name field and
        // seven single-byte fields.
        tagHeader(bw, tagId.e0009_VX3000Unit, 151, id, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
        // Reading Value directly means a unit without an ID attribute throws here, whereas ID(e,
        // "ID") above handles the key itself.
        string cid = e.Attribute("ID").Value;
        // The default control address is built from the ID; for example, ID 3 gives 192.168.14.4.
        writeIPv4(bw, e.Attribute("ControlIp")?.Value ?? $"192.168.14.{1 + id}");
        writeIPv4(bw, e.Attribute("MulticastIP")?.Value ?? AppConst.MulticastIPDefault);
        writeIPv4(bw, e.Attribute("Subnet")?.Value ?? "255.255.255.0");
        writeIPv4(bw, e.Attribute("DefaultGateWay")?.Value ?? "0.0.0.0");
        writeUtf32(bw, e.Attribute("SystemName")?.Value ?? string.Empty, 128, 0);
        bw.Write(byte.Parse(e.Attribute("Model")?.Value ?? AppConst.VXModel_3004));
        // With no ExtendedParentID attribute, the unit's own ID text is used, so byte.Parse throws
        // for an ID above 255.
        bw.Write(byte.Parse(e.Attribute("ExtendedParentID")?.Value ?? cid));
        bw.Write(byte.Parse(e.Attribute("PowerArea")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("DS")?.Value ?? AppConst.Use));
        bw.Write(byte.Parse(e.Attribute("UseStandbyAMP")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("LineHowToUse")?.Value ?? AppConst.UseAsSame));
        bw.Write(byte.Parse(e.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea));
      }

      protected void tag000A_DAUnit(XElement e, BinaryWriter bw)
      {
        saveLog($"000A, {e.Name}");

        if (!checkTag(e.Parent, "VX-3000Unit")) { return; }

        // The keys are the parent unit ID and this amplifier's own ID, which places the record
        // under its unit.
        tagHeader(bw, tagId.e000A_DAUnit, 2, ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("Model")?.Value ?? AppConst.AMPModel_050DA));
        bw.Write(byte.Parse(e.Attribute("SpeakerLineVoltage")?.Value ?? AppConst.AMPVolt_100));
      }

      protected void tag000B_RMUnit(XElement e, BinaryWriter bw)
      {
        saveLog($"000B, {e.Name}");
        if (!checkTag(e.Parent, "VX-3000Unit")) { return; }
        // The body count 134 is three bytes (link, model, key count), the 128-byte name and three
        // more single-byte flags.
        tagHeader(bw, tagId.e000B_RMUnit, 134, ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("ConnecotTo")?.Value ?? AppConst.RmLink1));
        bw.Write(byte.Parse(e.Attribute("Model")?.Value ?? AppConst.RmModel_300X));
        bw.Write(byte.Parse(e.Attribute("RKeyCount")?.Value ?? "0"));
        writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
        bw.Write(byte.Parse(e.Attribute("RMType")?.Value ?? AppConst.RmType_Normal));
        // The AUX flag falls back to the same constant as RMType.
        bw.Write(byte.Parse(e.Attribute("AUX")?.Value ?? AppConst.RmType_Normal));
        bw.Write(byte.Parse(e.Attribute("UnselectOnBrcStart")?.Value ?? AppConst.UnUse));
      }

      protected void tag000C_MixingSetting(XElement e, BinaryWriter bw)
      {
        saveLog($"000C, {e.Name}");
        if (!checkTag(e.Parent, "RMUnit")) { return; }
        // The keys are the unit ID from the grandparent, the RM ID from the parent and this
        // element's Kind attribute read as a key. The grandparent's name is not checked, only the
        // parent's.
        tagHeader(bw, tagId.e000C_MixingSetting, 5, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ID(e, "Kind"), ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("Mixing")?.Value ?? AppConst.Mixing_Mixing));
        bw.Write(byte.Parse(e.Attribute("FadeoutTime")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("FadeinTime")?.Value ?? "3"));
        // These fields use sbyte.Parse, so negative text such as the "-40" default is accepted,
        // within the range -128 to 127.
        bw.Write(sbyte.Parse(e.Attribute("ReductionValue")?.Value ?? "-40"));
        bw.Write(sbyte.Parse(e.Attribute("Volume")?.Value ?? "0"));
      }

      protected void tag000D_TalkControl(XElement e, BinaryWriter bw)
      {
        saveLog($"000D, {e.Name}");
        if (!checkTag(e.Parent, "RMUnit")) { return; }
        // Uses two keys, unit then RM; no key of its own is written, so one such record exists per
        // RM.
        tagHeader(bw, tagId.e000D_TalkControl, 2, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("TalkType")?.Value ?? AppConst.RmTalkControl_PTT));
        bw.Write(byte.Parse(e.Attribute("TalkTimeout")?.Value ?? "0"));
      }

      protected void tag000E_Chime(XElement e, BinaryWriter bw)
      {
        saveLog($"000E, {e.Name}");
        if (!checkTag(e.Parent, "RMUnit")) { return; }
        tagHeader(bw, tagId.e000E_Chime, 2, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ushort.MaxValue, ushort.MaxValue);

        // Both values are signed bytes, so the default constants must fall within -128 to 127 to
        // parse.
        bw.Write(sbyte.Parse(e.Attribute("Volume")?.Value ?? AppConst.ChimeVolDefault.ToString()));
        bw.Write(sbyte.Parse(e.Attribute("WaitTime")?.Value ?? AppConst.ChimeWaitDefault.ToString()));
      }

      protected void tag000F_General(XElement e, BinaryWriter bw)
      {
        saveLog($"000F, {e.Name}");
        if (!checkTag(e.Parent, "Chime")) { return; }
        // The parent is a Chime element, which carries no key. The unit ID comes from three levels
        // up and the RM ID from two levels up.
        tagHeader(bw, tagId.e000F_General, 8, ID(e.Parent.Parent.Parent, "ID"), ID(e.Parent.Parent, "ID"), ushort.MaxValue, ushort.MaxValue);

        // The body count 8 is four single-byte fields plus two shorts for the user chime numbers.
        bw.Write(byte.Parse(e.Attribute("StatChimeEnable")?.Value ?? AppConst.RmChimeUse_Unused));
        bw.Write(sbyte.Parse(e.Attribute("Start")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("StopChimeEnable")?.Value ?? AppConst.RmChimeUse_Unused));
        bw.Write(sbyte.Parse(e.Attribute("Stop")?.Value ?? "1"));
        // short.Parse is used, so the NoItem constant must parse as a signed 16-bit value.
        bw.Write(short.Parse(e.Attribute("StartUserChimeNo")?.Value ?? AppConst.NoItem));
        bw.Write(short.Parse(e.Attribute("StopUserChimeNo")?.Value ?? AppConst.NoItem));
      }

      protected void tag0010_Emergency(XElement e, BinaryWriter bw)
      {
        saveLog($"0010, {e.Name}");
        if (!checkTag(e.Parent, "Chime")) { return; }
        // Same 8-byte layout and keys as the general chime record; only the tag id separates the
        // two.
        tagHeader(bw, tagId.e0010_Emergency, 8, ID(e.Parent.Parent.Parent, "ID"), ID(e.Parent.Parent, "ID"), ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("StatChimeEnable")?.Value ?? AppConst.RmChimeUse_Unused));
        bw.Write(sbyte.Parse(e.Attribute("Start")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("StopChimeEnable")?.Value ?? AppConst.RmChimeUse_Unused));
        bw.Write(sbyte.Parse(e.Attribute("Stop")?.Value ?? "1"));
        bw.Write(short.Parse(e.Attribute("StartUserChimeNo")?.Value ?? AppConst.NoItem));
        bw.Write(short.Parse(e.Attribute("StopUserChimeNo")?.Value ?? AppConst.NoItem));
      }

      protected void tag0011_Key(XElement e, BinaryWriter bw)
      {
        saveLog($"0011, {e.Name}");
        if (!checkTag(e.Parent, "RMUnit")) { return; }
        // Three keys identify the key: unit, RM, then the key's own ID. The body is just the
        // 128-byte name field.
        tagHeader(bw, tagId.e0011_Key, 128, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue);

        writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
      }

      protected void tag0012_AudioInput(XElement e, BinaryWriter bw)
      {
        saveLog($"0012, {e.Name}");
        if (!checkTag(e.Parent, "VX-3000Unit")) { return; }
        // The keys are the unit ID and the input's ID, followed by a 128-byte name field as the
        // whole body.
        tagHeader(bw, tagId.e0012_AudioInput, 128, ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
      }

      protected void tag0013_AnalogInput(XElement e, BinaryWriter bw)
      {
        saveLog($"0013, {e.Name}");
        // The check looks at the grandparent, so this element is expected one level below an audio
        // input. The parent's ID is used as the second key, and no ID of this element is used.
        if (!checkTag(e.Parent?.Parent, "VX-3000Unit")) { return; }
        // The body count 8 covers the eight single-byte fields below, two of them signed.
        tagHeader(bw, tagId.e0013_AnalogInput, 8, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("InputUse")?.Value ?? AppConst.AnalogInputUse_LINE));
        bw.Write(sbyte.Parse(e.Attribute("Volume")?.Value ?? "0"));
        // Bind has no fallback, so an element without it throws NullReferenceException here.
        bw.Write(byte.Parse(e.Attribute("Bind").Value));
        bw.Write(byte.Parse(e.Attribute("Type")?.Value ?? AppConst.EvSourceType_Page));
        bw.Write(byte.Parse(e.Attribute("Mixing")?.Value ?? AppConst.Mixing_Mixing));
        bw.Write(byte.Parse(e.Attribute("FadeoutTime")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("FadeinTime")?.Value ?? "3"));
        bw.Write(sbyte.Parse(e.Attribute("ReductionValue")?.Value ?? "-40"));
      }

      protected void tag0014_AudioOutput(XElement e, BinaryWriter bw)
      {
        saveLog($"0014, {e.Name}");

        if (!checkTag(e.Parent, "VX-3000Unit")) { return; }

        // The body count 134 is the 128-byte name plus six single-byte fields.
        tagHeader(bw, tagId.e0014_AudioOutput, 134, ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
        bw.Write(byte.Parse(e.Attribute("SpeakerLineUse")?.Value ?? AppConst.Use));
        bw.Write(byte.Parse(e.Attribute("AttenuatorUse")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("EndofLineUnitUse")?.Value ?? AppConst.UnUse));
        // The sensor field is written as a signed byte, unlike the unsigned flags around it.
        bw.Write(sbyte.Parse(e.Attribute("ANCSensor")?.Value ?? AppConst.NoItem));
        bw.Write(byte.Parse(e.Attribute("IsolatorLink")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("LineInterlock")?.Value ?? AppConst.UnUse));
      }

      protected void tag0015_ControlInput(XElement e, BinaryWriter bw)
      {
        saveLog($"0015, {e.Name}");

        if (!checkTag(e.Parent, "VX-3000Unit")) { return; }

        tagHeader(bw, tagId.e0015_ControlInput, 128, ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
      }

      protected void tag0016_ControlOutput(XElement e, BinaryWriter bw)
      {
        saveLog($"0016, {e.Name}");

        if (!checkTag(e.Parent, "VX-3000Unit")) { return; }

        // The body count 130 is the 128-byte name plus the control type and pulse width bytes.
        tagHeader(bw, tagId.e0016_ControlOutput, 130, ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
        bw.Write(byte.Parse(e.Attribute("ControlType")?.Value ?? AppConst.TerminalControl_Level));
        bw.Write(byte.Parse(e.Attribute("PulseWidth")?.Value ?? "0"));
      }

      protected void tag0017_VX3016F(XElement e, BinaryWriter bw)
      {
        saveLog($"0017, {e.Name}");
        if (!checkTag(e.Parent, "VX-3000Unit")) { return; }
        // Only the parent unit ID is used as a key, so one record of this kind is expected per
        // unit.
        tagHeader(bw, tagId.e0017_VX3016F, 1, ID(e.Parent, "ID"), ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("Use2BusMode")?.Value ?? AppConst.UnUse));
      }

      protected void tag0018_VX3008F(XElement e, BinaryWriter bw)
      {
        saveLog($"0018, {e.Name}");
        if (!checkTag(e.Parent, "VX-3000Unit")) { return; }
        // The two channel counts are single bytes, so each must be 0 to 255.
        tagHeader(bw, tagId.e0018_VX3008F, 2, ID(e.Parent, "ID"), ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("Ch1SpeakerCount")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("Ch2SpeakerCount")?.Value ?? "0"));
      }

      protected void tag0019_AmpScope(XElement e, BinaryWriter bw)
      {
        saveLog($"0019, {e.Name}");
        if (!checkTag(e.Parent, "VX-3008F")) { return; }
        // The keys skip the VX-3008F level: the unit ID is taken from the grandparent and the
        // scope's own ID is the second key.
        tagHeader(bw, tagId.e0019_AmpScope, 2, ID(e.Parent.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        // Convert.ToByte with base 2 reads the attribute as a string of binary digits; for
        // example, "101" gives 5. More than eight digits, or a value over 255, throws
        // OverflowException.
        bw.Write(Convert.ToByte(e.Attribute("Amp1Zone")?.Value ?? "0", 2));
        bw.Write(Convert.ToByte(e.Attribute("Amp2Zone")?.Value ?? "0", 2));
      }

      protected void tag001A_ExtNWAudioUnit(XElement e, BinaryWriter bw)
      {
        saveLog($"001A, {e.Name}");
        // This method and the five after it only log and check the parent; they write no header or
        // body bytes.
        if (!checkTag(e.Parent, "UnitConfig")) { return; }
      }

      protected void tag001B_AudioInput(XElement e, BinaryWriter bw)
      {
        saveLog($"001B, {e.Name}");
        if (!checkTag(e.Parent, "ExtNWAudioUnit")) { return; }
      }

      protected void tag001C_AnalogInput(XElement e, BinaryWriter bw)
      {
        saveLog($"001C, {e.Name}");
        // As with the analog input of a VX-3000 unit, the check is made against the grandparent.
        if (!checkTag(e.Parent?.Parent, "ExtNWAudioUnit")) { return; }
      }

      protected void tag001D_AudioOutput(XElement e, BinaryWriter bw)
      {
        saveLog($"001D, {e.Name}");
        if (!checkTag(e.Parent, "ExtNWAudioUnit")) { return; }
      }

      protected void tag001E_ControlInput(XElement e, BinaryWriter bw)
      {
        saveLog($"001E, {e.Name}");
        if (!checkTag(e.Parent, "ExtNWAudioUnit")) { return; }
      }

      protected void tag001F_ControlOutput(XElement e, BinaryWriter bw)
      {
        saveLog($"001F, {e.Name}");
        if (!checkTag(e.Parent, "ExtNWAudioUnit")) { return; }
      }

      protected void tag0020_StandbyAMPSharing(XElement e, BinaryWriter bw)
      {
        saveLog($"0020, {e.Name}");
        if (!checkTag(e.Parent, "UnitConfig")) { return; }
        // The From attribute is the only key. The body is eight ushort slots, 16 bytes.
        tagHeader(bw, tagId.e0020_StandbyAMPSharing, 16, ID(e, "From"), ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);

        // This query is lazy: each To child's ID is parsed when ids is enumerated, and a To
        // without an ID attribute throws at that point.
        var ids = e.Elements("To").Select(t => ushort.Parse(t.Attribute("ID").Value));
        // Sorts the IDs in ascending order and writes at most eight of them, keeping any
        // duplicates.
        foreach (var id in ids.OrderBy(id => id).Take(8))
        {
          bw.Write(id);
        }

        // Fills the remaining slots with 0xFFFF. For example, To IDs 5, 2 and 9 are written as 2,
        // 5, 9 followed by five fill values, 16 bytes in all. With eight or more IDs, Count() is
        // at least 8 and no fill is written. Count() enumerates the query again, parsing each ID a
        // second time.
        for (int i = ids.Count(); i < 8; i++)
        {
          bw.Write(ushort.MaxValue);
        }
      }

      protected void tag0021_Surveillance(XElement e, BinaryWriter bw)
      {
        saveLog($"0021, {e.Name}");
        if (!checkTag(e.Parent, "SystemPreset")) { return; }
        // A header-only container; the interval and unit surveillance records are checked against
        // it as their parent.
        tagHeader(bw, tagId.e0021_Surveillance, 0, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);
      }

      protected void tag0022_Interval(XElement e, BinaryWriter bw)
      {
        saveLog($"0022, {e.Name}");
        if (!checkTag(e.Parent, "Surveillance")) { return; }
        // Keyed by this interval's own ID, with three single-byte fields: the enable flag, start
        // hour and interval.
        tagHeader(bw, tagId.e0022_Interval, 3, ID(e, "ID"), ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("Enable")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("StartHour")?.Value ?? "0"));
        bw.Write(byte.Parse(e.Attribute("Interval")?.Value ?? "0"));
      }

      protected void tag0023_Unit(XElement e, BinaryWriter bw)
      {
        saveLog($"0023, {e.Name}");
        if (!checkTag(e.Parent, "Surveillance")) { return; }
        // Keyed by the unit ID, with eight single-byte monitoring flags; each defaults to UnUse
        // when the attribute is absent.
        tagHeader(bw, tagId.e0023_Unit, 8, ID(e, "ID"), ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("DS-LINK")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("ANALOG-LINK")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("LAN1")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("LAN2")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("DC-POWER")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("StandbyInput")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("ExtentionInput1")?.Value ?? AppConst.UnUse));
        bw.Write(byte.Parse(e.Attribute("ExtentionInput2")?.Value ?? AppConst.UnUse));
      }

      protected void tag0024_AMP(XElement e, BinaryWriter bw)
      {
        saveLog($"0024, {e.Name}");
        if (!checkTag(e.Parent, "Unit")) { return; }
        // The parent here is a Unit under Surveillance, not a VX-3000Unit. Its ID is the first key
        // and this item's ID is the second.
        tagHeader(bw, tagId.e0024_AMP, 1, ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("Enable")?.Value ?? AppConst.UnUse));
      }

      protected void tag0025_RM(XElement e, BinaryWriter bw)
      {
        saveLog($"0025, {e.Name}");
        if (!checkTag(e.Parent, "Unit")) { return; }
        // Same layout as the amplifier monitoring record: two keys and a single enable byte.
        tagHeader(bw, tagId.e0025_RM, 1, ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("Enable")?.Value ?? AppConst.UnUse));
      }

      protected void tag0026_ControlInput(XElement e, BinaryWriter bw)
      {
        saveLog($"0026, {e.Name}");
        if (!checkTag(e.Parent, "Unit")) { return; }
        // Same layout again; only the tag id tells this record apart from the amplifier and RM
        // records.
        tagHeader(bw, tagId.e0026_ControlInput, 1, ID(e.Parent, "ID"), ID(e, "ID"), ushort.MaxValue, ushort.MaxValue);

        bw.Write(byte.Parse(e.Attribute("Enable")?.Value ?? AppConst.UnUse));
      }

    }
  }
}
