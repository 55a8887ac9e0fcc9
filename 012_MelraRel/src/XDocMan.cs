/*
 * Exports the settings as a CSV file. SaveSetting_CsvFormat asks the user for a target path, has
 * GetCsvFormat build the rows and writes every cell in double quotes. GetCsvFormat walks the
 * settings pages in a fixed order and writes a one-cell title row for each page, followed by rows
 * for its items. It reads these items from XML accessor methods such as XSystemPreset and
 * XVX3000Unit, and from the object collections on Vxd and VXT.Ins. Many small private converters
 * turn the stored code strings into localized labels from Resources; depending on the converter,
 * an unknown code becomes an empty cell or is written through unchanged. The event and timer
 * helpers collect a function label, the data values and out strings, then pass them all to
 * getContent123_SubRoutine, which fills in the content cells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml.Linq;
using DataClass;
using ResourceServiceLib;
using ResourceServiceLib.Properties;
using ClassLibrary;
using System.Text;
using Microsoft.Win32;

namespace MelraRel
{
    /// <summary>
    /// xml file manage
    /// </summary>
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {
        protected XDocument doc;
        protected bool isModified;

        /// <summary>
        /// xml Change count
        /// </summary>
        private ulong XmlModifiedCounter_ = 0;

        private bool _isAmpEnable = true;

        private ulong set_count;

        /// <summary>
        /// csv形式でのかきだし
        /// </summary>
        public bool SaveSetting_CsvFormat()
        {
            //　コモンダイアログのインスタンスを生成
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            //　デフォルトのファイル名を設定
            saveFileDialog.FileName = "Vx3kCnf.csv";
            // Only the CSV filter is offered, so the dialog proposes a .csv name, starting from
            // the default file name set just above.
            saveFileDialog.Filter = "CSV|*.csv";
            // ShowDialog blocks until the user closes the dialog; only an OK result goes on to
            // build and write the file.
            DialogResult retDlg = saveFileDialog.ShowDialog();
            // Cancelling is reported as true, the same as a successful save, so a caller that
            // checks for false reacts only to an exception while building or writing.
            if(retDlg != DialogResult.OK)
            {
                return true;
            }

            // The try covers both building the rows and writing them, so an exception in any
            // converter or accessor also ends in the false return below.
            try
            {
                // The rows come from GetCsvFormat called on Instance, not on this object, so the
                // exported values are whatever that object currently holds.
                List<List<string>> lstList = Instance.GetCsvFormat();


                // Passing false for append overwrites any existing file at the chosen path; with
                // Encoding.UTF8 the StreamWriter writes a byte order mark before the first row.
                StreamWriter sw = new StreamWriter(saveFileDialog.FileName, false, System.Text.Encoding.UTF8);
                // Each inner list becomes one text line, and rows may have different lengths: a
                // title row has one cell, while an item row can have eight or more.
                foreach (List<string> item in lstList)
                {
                    // A row with no cells would write nothing, not even a line break; every row
                    // that GetCsvFormat adds has at least one cell.
                    for (int ii = 0; ii < item.Count; ++ii)
                    {
                        // Each cell is wrapped in double quotes, so a comma inside a name or label
                        // stays inside one cell instead of splitting it.
                        sw.Write("\"" + item[ii] + "\"");

                        // The last cell ends the line and every earlier cell is followed by a
                        // comma. For example, the row Name, Hall is written as "Name","Hall" and
                        // then a newline.
                        if (ii.Equals(item.Count - 1))
                        {
                            sw.WriteLine();
                        }
                        else
                        {
                            sw.Write(",");
                        }
                    }
                }
                // The dialog is disposed once its FileName has been used; closing the writer
                // afterwards flushes the buffered text to the file.
                saveFileDialog.Dispose();
                sw.Close();
            }
            catch (Exception)
            {
                // On any exception the dialog is still disposed, and false tells the caller that
                // the export did not complete.
                saveFileDialog.Dispose();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 設定内容のCSV形式の行を作る (SaveSetting_CsvFormat)。
        /// One title row per settings page, then one row per item with the labels the settings
        /// pages show.
        /// </summary>
        private List<List<string>> GetCsvFormat()
        {
            // Rows build up in page order. The caller writes them in exactly this order, so where
            // a row is added here decides where it appears in the file.
            var rows = new List<List<string>>();
            // row copies the given cell array into a new list, which keeps every call below down
            // to one short array literal.
            Action<string[]> row = cells => rows.Add(new List<string>(cells));
            // A missing attribute is written as an empty cell.
            Func<XElement, string, string> a = (e, name) => e?.Attribute(name)?.Value ?? "";

            #region 基本設定
            // Every page starts with a one-cell title row that holds the page's localized menu
            // name; the item rows of that page follow until the next title row.
            row(new[] { Resources.UiViewMenu_BasicSetting });
            // The SystemPreset element is read once and shared by the nine attribute rows below;
            // if it is null, every value cell is empty.
            var preset = XSystemPreset();
            // Each of these nine attribute names produces a two-cell row of the name and its raw
            // value, with no conversion.
            foreach (var name in new[] { "Name", "AudioStreamPort", "UnitControlPort", "PcToolPort", "MulticastIP", "PcRemoteControlPort", "AudioPacketSize", "ModbusPort", "UnicastAudiotStreamPort" })
            {
                // The attribute name itself is written as the first cell, so this part of the file
                // shows XML attribute names rather than localized labels.
                row(new[] { name, a(preset, name) });
            }
            // From here on, each flag is passed through a converter that only knows its listed
            // codes. Any other value, including a missing attribute, becomes an empty second cell.
            row(new[] { "DetectEnable", getUse(a(XFailure(), "DetectEnable")) });
            row(new[] { "AutoRestoration", getOnOff(a(XFailure(), "AutoRestoration")) });
            row(new[] { "ContinueOnBlackout", getOnOff(a(XGeneralBroadcast(), "ContinueOnBlackout")) });
            row(new[] { "EvRestartOnZoneAdded", getOnOff(a(XGeneralBroadcast(), "EvRestartOnZoneAdded")) });
            row(new[] { "SleepMode", getSleepModeTransitionTime(a(XGeneralBroadcast(), "SleepMode")) });
            row(new[] { "BroadcastEnable", getEnableDisable(a(XEmergecyBroadcast(), "BroadcastEnable")) });
            row(new[] { "EmergecyEvAfterEmergecyRM", getOnOff(a(XEmergecyBroadcast(), "EmergecyEvAfterEmergecyRM")) });
            row(new[] { "EmergencyWarningIsEmg", getOnOff(a(XEmergecyBroadcast(), "EmergencyWarningIsEmg")) });
            // Writes one row per interval element with its ID, its enable label, the start hour
            // and the interval label. For example, StartHour 7 becomes 7:00.
            foreach (var e in XInterval())
            {
                row(new[] { "Interval", a(e, "ID"), getEnableDisable(a(e, "Enable")), getIntervalDate(a(e, "StartHour")), getSVInterval(a(e, "Interval")) });
            }
            #endregion

            #region 機器構成
            row(new[] { Resources.UiViewMenu_ConfigSetting });
            // For each VX unit this writes one summary row and then a row for each of its
            // amplifiers, inputs, outputs, control terminals, RMs and isolators. The first cell of
            // every one of these rows is the unit name.
            foreach (var vx in XVX3000Unit())
            {
                // The unit ID is read once and used both to look up the unit name and to fetch the
                // child elements of that unit.
                var vxId = a(vx, "ID");
                var unitName = getVXUnitName_ID(vxId);
                // is3004 decides below how the output IDs and their SpeakerLineUse values are
                // shown, because that model uses its own line names and a three-state use flag.
                var is3004 = a(vx, "Model") == AppConst.VXModel_3004;
                row(new[] { unitName, a(vx, "SystemName"), a(vx, "ControlIp"), a(vx, "Subnet"), a(vx, "DefaultGateWay"), getLineHowToUse(a(vx, "LineHowToUse")), getUse(a(vx, "UseStandbyAMP")) });
                // The Model attribute is passed to both getAMPModel and getAMPWattage. These two
                // converters use the same code table, so Model 1 gives the Vx_030DA model label
                // together with the 300W label.
                foreach (var e in XDAUnit(vxId))
                {
                    row(new[] { unitName, getAMPChannel(a(e, "ID")), getAMPModel(a(e, "Model")), getAMPWattage(a(e, "Model")) });
                }
                foreach (var e in XAudioInput(vxId))
                {
                    var id = a(e, "ID");
                    // AnalogInput can be missing. Its cells are then built from empty strings: the
                    // type and mixing cells stay blank, while the volume and fade cells show only
                    // their unit suffix.
                    var ain = e.Element("AnalogInput");
                    row(new[] { unitName, a(e, "Name"), getAudioInputPurpose(vxId, id), getEnablePhamtomPowerSource(vxId, id), getEVSourceType(a(ain, "Type")),
                        getVolume(a(ain, "Volume")), getMixing(a(ain, "Mixing")), getFadetime(a(ain, "FadeoutTime")), getFadetime(a(ain, "FadeinTime")) });
                }
                foreach (var e in XAudioOutput(vxId))
                {
                    var id = a(e, "ID");
                    // For a VX-3004F the numeric output ID is replaced by its line name, so ID 4
                    // appears as 1-B; for other models the raw ID is written.
                    row(new[] { unitName, is3004 ? getVX3004F_SpeakerLineName(id) : id, a(e, "Name"),
                        is3004 ? getUse_VX3004F_AudioOut(a(e, "SpeakerLineUse")) : getUse(a(e, "SpeakerLineUse")),
                        getUse(a(e, "AttenuatorUse")), getUse(a(e, "LineInterlock")) });
                }
                foreach (var e in XControlInput(vxId))
                {
                    // The CIN prefix label is joined directly to the ID, so input 3 appears as the
                    // label immediately followed by 3.
                    row(new[] { unitName, Resources.UiName_CIN + a(e, "ID"), a(e, "Name") });
                }
                foreach (var e in XControlOutput(vxId))
                {
                    var id = a(e, "ID");
                    // The last two cells stay empty when the EnableControlOutput checks return
                    // true. Otherwise they show the ATT or ZONE label, marking a control output
                    // that is taken by that function.
                    row(new[] { unitName, Resources.UiName_COUT + id, a(e, "Name"), getTerminalControl(a(e, "ControlType")), getPulseWidth(a(e, "PulseWidth")),
                        EnableControlOutput_ATTsetting(vxId, id) ? string.Empty : Resources.UiName_ATT,
                        EnableControlOutput_InterlockingControlOutput(vxId, id) ? string.Empty : Resources.UiName_ZONE });
                }
                foreach (var e in XRMUnit(vxId))
                {
                    // Chime may be absent. a then passes an empty string to getChimeWait, which
                    // still appends the seconds suffix.
                    var chime = e.Element("Chime");
                    row(new[] { unitName, Resources.UiName_RM + a(e, "ID"), a(e, "Name"), getRMModel(a(e, "Model")), getRMType(a(e, "RMType")),
                        getTalkControl(a(e.Element("TalkControl"), "TalkType")), getChimeWait(a(chime, "WaitTime")) });
                }
                foreach (var e in XIsolateUnit(vxId))
                {
                    // The attribute name ConnecotTo is read exactly as it is spelled; it has to
                    // match the name stored in the XML.
                    row(new[] { unitName, getIsolatorID(a(e, "ID")), a(e, "ConnecotTo") });
                }
            }
            #endregion

            #region 監視設定
            row(new[] { Resources.UiViewMenu_SvSetting });
            // For each monitored unit this writes one row of link and power flags, then one row
            // for every child element of that unit, whatever its name.
            foreach (var unit in XUnit())
            {
                var unitName = getVXUnitName_ID(a(unit, "ID"));
                row(new[] { unitName, getUse(a(unit, "DS-LINK")), getUse(a(unit, "ANALOG-LINK")), getUse(a(unit, "LAN1")), getUse(a(unit, "LAN2")),
                    getUse(a(unit, "DC-POWER")), getUse(a(unit, "StandbyInput")), getUse(a(unit, "ExtentionInput1")), getUse(a(unit, "ExtentionInput2")) });
                // Child rows name their element type by its local name, so a new element kind
                // under a unit appears in the export without any code change.
                foreach (var e in unit.Elements())
                {
                    // Only Zone elements get a detail cell. Detail is left-padded with zeros to
                    // eight characters because getZoneFailureDetail reads Substring(5, 3). For
                    // example, 11 becomes 00000011, its slice 011 selects the open and short
                    // label, and an empty Detail gives 000, which is written as is.
                    row(new[] { unitName, e.Name.LocalName, a(e, "ID"), getUse(a(e, "Enable")), e.Name == "Zone" ? getZoneFailureDetail(a(e, "Detail").PadLeft(8, '0')) : string.Empty });
                }
            }
            #endregion

            #region EV登録
            row(new[] { Resources.UiViewMenu_EvRegist });
            // Syllable data rows hold the ID, the name and the volume, and a volume of -70 is
            // shown as minus infinity.
            foreach (var e in XSyllableData())
            {
                row(new[] { a(e, "ID"), a(e, "Name"), getVolume(a(e, "Volume")) });
            }
            // The attribute Repeart is read under that exact spelling. A repeat value of 0 is
            // shown as the infinite repeat label.
            foreach (var e in XEVSource())
            {
                row(new[] { a(e, "ID"), a(e, "Name"), getEVSourceType(a(e, "Type")), getEVRepeat(a(e, "Repeart")), getMixing(a(e, "Mixing")),
                    getFadetime(a(e, "FadeoutTime")), getFadetime(a(e, "FadeinTime")) });
                // Each syllable row starts with the name of its EV source instead of the unit
                // name, tying the row back to the source row written just before it.
                foreach (var s in e.Elements("Syllable"))
                {
                    row(new[] { a(e, "Name"), a(s, "ID"), getSyllableType(a(s, "Type")), a(s, "No"), getEVBlankTime(a(s, "BlankTime")) });
                }
            }
            // Chime sources are written after all EV sources, each row labelled with the chime
            // resource text.
            foreach (var e in XChimeSource())
            {
                row(new[] { Resources.UiName_Chime, a(e, "ID"), a(e, "Name") });
            }
            #endregion

            #region 優先設定
            row(new[] { Resources.UiViewMenu_PrioritySetting });
            // Each priority entry writes its raw Value followed by the first or last label for its
            // Control code; an unknown code is written unchanged.
            foreach (var e in XPriorityControl())
            {
                row(new[] { a(e, "Value"), getPrioritize_FirstLast(a(e, "Control")) });
            }
            #endregion

            #region パターン設定
            row(new[] { Resources.UiViewMenu_PatternSetting });
            // The same pattern ID is passed to two helpers, one for the number cell and one for
            // the pattern description cell.
            foreach (var e in XControlOutputPattern())
            {
                row(new[] { Resources.UiName_Controloutputpattern, getNumber_ControlOutputPattern(a(e, "ID")), getControlOutputPattern(a(e, "ID")) });
            }
            // The three nested loops write one row for each base pattern, unit and audio output.
            // For example, two base patterns and one unit with eight outputs give sixteen rows.
            foreach (var bp in XBasePattern())
            {
                var bpId = a(bp, "ID");
                foreach (var vx in XVX3000Unit())
                {
                    var vxId = a(vx, "ID");
                    foreach (var ao in XAudioOutput(vxId))
                    {
                        row(new[] { a(bp, "Name"), getVXUnitName_ID(vxId), a(ao, "Name"), getBasePattern_Zone_AudioName(bpId, vxId, a(ao, "ID")) });
                    }
                }
            }
            foreach (var e in XGeneralBroadcastPattern())
            {
                // The explicit null checks leave all three chime cells truly empty. Going through
                // a alone would still let getChimeWait write a bare seconds suffix.
                var chime = e.Element("Chime");
                row(new[] { Resources.UiName_Generalpattern, a(e, "ID"), a(e, "Name"), getEnableDisable(a(e, "Enable")),
                    chime == null ? string.Empty : getChimeID(a(chime, "PreChime")), chime == null ? string.Empty : getChimeID(a(chime, "PostChime")),
                    chime == null ? string.Empty : getChimeWait(a(chime, "WaitTime")) });
            }
            // Emergency sequences come from the Vxd object model instead of the XML. Sorting by
            // Key makes the export order follow the keys rather than the order of insertion.
            foreach (var seq in Vxd.EmergencySequence.Values.OrderBy(x => x.Key))
            {
                // Only phases whose Enable equals Use.Use are exported, so disabled phases leave
                // no row behind.
                foreach (var phase in seq.Phases.Values.Where(x => x.Enable == Use.Use).OrderBy(x => x.Key))
                {
                    // For example, a phase with TransitionMinute 1 and TransitionSecond 30 gets
                    // the text 1, the minute label, a space, 30 and the second label; 0 and 0 show
                    // the no-transition label.
                    row(new[] { Resources.UiName_Emergencysequence, seq.Name, phase.ID.ToString(), getEVMessageID(phase.MessageID.ToString()),
                        getEmergencyPhaseTransitionTime(phase.TransitionMinute.ToString(), phase.TransitionSecond.ToString()) });
                }
            }
            foreach (var ebp in Vxd.EmergencyBroadcastPattern.Values.OrderBy(x => x.Key))
            {
                row(new[] { Resources.UiName_Emergencypattern, ebp.ID.ToString(), getEmergencyBroadcastPattern(ebp.ID.ToString()) });
            }
            // Falls back to XEmpty when SystemPreset or its Pattern child is missing, so the loop
            // never runs over a null sequence.
            foreach (var e in XSystemPreset()?.Element("Pattern")?.Elements("InterlockingEmergencyModePattern") ?? XEmpty)
            {
                row(new[] { Resources.UiName_InterlockingEmgMode, a(e, "Name"), getInterlockingEmergencyMode(a(e, "FunctionEnable")), getControlOutputPattern(a(e, "COutPattern")) });
            }
            foreach (var fp in Vxd.FailurePattern.Values.OrderBy(x => x.Key))
            {
                // FailureMailNotice may be null. In that case the send-kind cell and the address
                // cell are both written as empty strings.
                var notice = fp.FailureMailNotice;
                // sendTo is computed once so that both address lookups below share it; a missing
                // notice gives AppConst.NoItem.
                var sendTo = notice == null ? AppConst.NoItem : notice.SendTo.ToString();
                // The enum values are cast to int and then to strings because getControlKind and
                // getMailSendToKind switch on code strings such as 0, 1 and 2.
                row(new[] { Resources.UiName_Failureoutputpattern, fp.Name, getControlKind(((int)fp.ControlKind).ToString()),
                    notice == null ? string.Empty : getMailSendToKind(((int)notice.SendKind).ToString()),
                    notice?.SendKind == MailSendKind.MailingList ? getFailureMailNotice_MailingList(sendTo)
                        : notice?.SendKind == MailSendKind.Personal ? getFailureMailNotice_IndividualAddress(sendTo) : string.Empty });
                // x?.IsValid == true skips null entries as well as invalid ones, because a null
                // entry makes the comparison false.
                foreach (var ext in fp.ExtFauilures.Where(x => x?.IsValid == true))
                {
                    row(new[] { fp.Name, ext.Type.ToString(), ext.UnitID.ToString(), ext.CinID.ToString() });
                }
            }
            #endregion

            #region イベント設定
            row(new[] { Resources.UiViewMenu_EventSetting });
            // Event rows are grouped by unit. Each group covers control input events, then the RM
            // key events, then the failure LED settings.
            foreach (var vxEvent in XVXEvent())
            {
                var vxId = a(vxEvent, "ID");
                var unitName = getVXUnitName_ID(vxId);
                // Only events that have a Content child are exported, because
                // getContent123_EventSetting reads that child without checking it for null.
                foreach (var e in vxEvent.Elements("ControlInputEvent").Where(x => x.Element("Content") != null))
                {
                    getContent123_EventSetting(e, out var polarity, out var interlockCO, out var content1, out var content2, out var content3);
                    row(new[] { unitName, Resources.UiName_CIN + a(e, "ID"), polarity, interlockCO, content1, content2, content3 });
                }
                foreach (var rm in vxEvent.Elements("RMEvent"))
                {
                    foreach (var e in rm.Elements("KeyEvent").Where(x => x.Element("Content") != null))
                    {
                        getContent123_EventSetting(e, out var polarity, out var interlockCO, out var content1, out var content2, out var content3);
                        // For RM keys the KEY label takes the place of the polarity column, so the
                        // polarity computed by the helper is not written.
                        row(new[] { unitName, Resources.UiName_RM + a(rm, "ID"), Resources.UiName_KEY + a(e, "ID"), interlockCO, content1, content2, content3 });
                    }
                }
                foreach (var e in vxEvent.Elements("FailureLed"))
                {
                    // The LED type label is computed once and passed to getFailureLedContent
                    // together with the Pattern, so the same pattern value can be read differently
                    // for each type.
                    var type = getFailureLedType(a(e, "ID"));
                    row(new[] { unitName, type, getFailureLedContent(type, a(e, "Pattern")) });
                }
            }
            // The element name NetrowrkUnitEvent is matched exactly as written. Falling back to
            // XEmpty covers a missing Event element.
            foreach (var nw in XEvent()?.Elements("NetrowrkUnitEvent") ?? XEmpty)
            {
                foreach (var e in nw.Elements("ZoneMonitorSetting"))
                {
                    var vxZone = a(e, "VxZone");
                    // VxZone holds both a unit and a zone. Two helpers split it, so the row shows
                    // the unit name and the zone number in separate cells.
                    row(new[] { a(nw, "ID"), getNxZone(a(e, "NxZone")), getVXUnitName_ID(getVXID_fromVxZone(vxZone)), getZoneNo_fromVxZone(vxZone) });
                }
            }
            #endregion

            #region タイマー設定
            row(new[] { Resources.UiViewMenu_TimerSetting });
            // Timer rows come from VXT.Ins day programs. Both the programs and their contents are
            // sorted by key, and only contents with IsValid set are exported.
            foreach (var day in VXT.Ins.DayProgramList.Values.OrderBy(x => x.Key))
            {
                foreach (var content in day.DayProgramContent.Values.Where(x => x.IsValid).OrderBy(x => x.Key))
                {
                    getContent123_TimerSetting(content, out var interlockCO, out var content1, out var content2, out var content3);
                    // The D2 format pads each part to two digits, so 7, 5 and 0 become 07:05:00.
                    row(new[] { day.DayProgramName, string.Format("{0:D2}:{1:D2}:{2:D2}", content.StartTimeHour, content.StartTimeMinute, content.StartTimeSecond),
                        interlockCO, content1, content2, content3 });
                }
            }
            #endregion

            #region 音質調整
            row(new[] { Resources.UiViewMenu_SoundAdjSetting });
            foreach (var ss in XSoundSetting())
            {
                // VX-UnitID ties each sound setting to a unit; the same ID is used both for the
                // unit name and for looking up the channel names.
                var vxId = a(ss, "VX-UnitID");
                foreach (var input in ss.Elements("InputSetting"))
                {
                    // The channel name is resolved once per input and then reused for every
                    // Volume, Filter, VOX, Comp and ANC row of that input.
                    var name = getAudioInName_SoundAdj(vxId, a(input, "InputChannel"));
                    var volume = input.Element("Volume");
                    // A Volume row is always written, even when the Volume element is missing. In
                    // that case its flag cell is empty and the gain cell comes from an empty
                    // string.
                    row(new[] { getVXUnitName_ID(vxId), name, "Volume", getOnOff_SoundAdj(a(volume, "Enable")), getGain_SoundAdj(a(volume, "Volume")) });
                    foreach (var f in input.Elements("Filter"))
                    {
                        // The filter type label is computed first because getQvalue needs that
                        // label to interpret Q_Index.
                        var type = getEffectType_SoundAdj(a(f, "Type"));
                        row(new[] { getVXUnitName_ID(vxId), name, "Filter", getOnOff_SoundAdj(a(f, "Enable")), type, getFreq_SoundAdj(a(f, "Freq")), getGain_SoundAdj(a(f, "Gain")), getQvalue(type, a(f, "Q_Index")) });
                    }
                    // VOX, Comp and ANC rows are only written when their element exists, so the
                    // number of rows per input varies.
                    var vox = input.Element("VOX");
                    if (vox != null)
                    {
                        row(new[] { getVXUnitName_ID(vxId), name, "VOX", getOnOff_SoundAdj(a(vox, "Enable")), getHoldtime_SoundAdj(a(vox, "Holdtime")), getPatternKind_SoundAdj(a(vox, "PatternKind")) });
                    }
                    var comp = input.Element("Comp");
                    if (comp != null)
                    {
                        row(new[] { getVXUnitName_ID(vxId), name, "Comp", getOnOff_SoundAdj(a(comp, "Enable")), getRatio_SoundAdj(a(comp, "Ratio")), getKneeType_SoundAdj(a(comp, "KneeType")),
                            getAttackTime_SoundAdj(a(comp, "Attacktime")), getReleaseTime_SoundAdj(a(comp, "Releasetime")) });
                    }
                    var anc = input.Element("ANC");
                    if (anc != null)
                    {
                        row(new[] { getVXUnitName_ID(vxId), name, "ANC", getOnOff_SoundAdj(a(anc, "Enable")), getSampleTime_SoundAdj(a(anc, "Sampletime")), getAncRatio_SoundAdj(a(anc, "GainRatio")) });
                    }
                }
                // Outputs always get a Volume row and get a Delay row only when a Delay element
                // exists.
                foreach (var output in ss.Elements("OutputSetting"))
                {
                    var name = getAudioOutName_SoundAdj(vxId, a(output, "OutputChannel"));
                    var volume = output.Element("Volume");
                    row(new[] { getVXUnitName_ID(vxId), name, "Volume", getOnOff_SoundAdj(a(volume, "Enable")), getGain_SoundAdj(a(volume, "Volume")) });
                    var delay = output.Element("Delay");
                    if (delay != null)
                    {
                        row(new[] { getVXUnitName_ID(vxId), name, "Delay", getOnOff_SoundAdj(a(delay, "Enable")), getDelaytime_SoundAdj(a(delay, "Time")) });
                    }
                }
            }
            #endregion

            #region メール設定
            row(new[] { Resources.UiViewMenu_MailSetting });
            // A null from XMailNotice or XReSending becomes an empty string. getMailResendingCount
            // then still produces a leading space followed by the count label.
            row(new[] { "MailNoticeEnable", getEnableDisable(XMailNotice("MailNoticeEnable") ?? "") });
            row(new[] { "ReSending", getMailResendingCount(XReSending("Count") ?? ""), getMailResendingInterval(XReSending("Interval") ?? "") });
            foreach (var e in XRecipient())
            {
                // The recipient ID is written once as raw text and once more through the
                // individual-address lookup.
                row(new[] { a(e, "ID"), getFailureMailNotice_IndividualAddress(a(e, "ID")) });
            }
            foreach (var e in XMailingList())
            {
                row(new[] { Resources.UiName_MailingList, a(e, "ID"), getFailureMailNotice_MailingList(a(e, "ID")) });
            }
            #endregion

            // The list is returned to the writer in SaveSetting_CsvFormat with all pages in the
            // order they were added.
            return rows;
        }

        /// <summary>
        /// useあるいはnotusedのStringを得る
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getUse(string attr)
        {
            // Code 0 gives the not-used label and 1 the used label. Any other value, including an
            // empty string, returns an empty string, so an unexpected code leaves a blank cell.
            string txt = "";

            switch (attr)
            {
                case "0":
                    txt = Resources.UiCommon_NotUsed;
                    break;
                case "1":
                    txt = Resources.UiCommon_Used;
                    break;
                default:
                    break;
            }

            return txt;
        }

        /// <summary>
        /// offまたはonのStringを得る
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getOnOff(string attr)
        {
            // Same scheme as getUse with the off and on labels; an unknown or empty code gives an
            // empty cell.
            string txt = "";

            switch (attr)
            {
                case "0":
                    txt = Resources.UiCommon_Off;
                    break;
                case "1":
                    txt = Resources.UiCommon_On;
                    break;
                default:
                    break;
            }

            return txt;
        }

        private string getUse_VX3004F_AudioOut(string attr)
        {
            // The three-state use flag for VX-3004F outputs: 0 means not used, 1 means used for
            // both A and B zones, and 2 means A zone only. Any other value is blank.
            string txt = "";

            switch (attr)
            {
                case "0":
                    txt = Resources.UiCommon_NotUsed;
                    break;
                case "1":
                    txt = Resources.UiAudioOutput_UseABZone;
                    break;
                case "2":
                    txt = Resources.UiAudioOutput_UseAZone;
                    break;
                default:
                    break;
            }

            return txt;
        }

        private string getEnableDisable(string attr)
        {
            // Codes 1 and 2 both map to the enable label, so the export cannot tell them apart; 0
            // maps to disable and anything else to an empty string.
            string txt = "";

            switch (attr)
            {
                case "0":
                    txt = Resources.UiCommon_Disable;
                    break;
                case "1":
                    txt = Resources.UiCommon_Enable;
                    break;
                case "2":
                    txt = Resources.UiCommon_Enable;
                    break;
                default:
                    break;
            }

            return txt;
        }

        /// <summary>
        /// 音量設定取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getVolume(string attr)
        {
            // A stored -70 is shown as a space followed by minus infinity; any other value is
            // written as it is. The decibel label is always added in brackets, so -12 becomes
            // -12[dB label]. The argument must not be null, because Equals is called on it.
            return (attr.Equals("-70") ? " -∞" : attr) + "[" + Resources.UiCommon_Decibel + "]";
        }

        /// <summary>
        /// fadetime取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getFadetime(string attr)
        {
            // Codes 0 to 9 map to 1 to 10 seconds, 10 maps to 0, and 11 to 13 map to 0.1, 0.2 and
            // 0.5 seconds. Any other text passes through. The seconds label is always appended, so
            // code 3 becomes 4[second label].
            string strData = "";
            if (attr.Equals("0"))
            {
                strData = "1";
            }
            else if (attr.Equals("1"))
            {
                strData = "2";
            }
            else if (attr.Equals("2"))
            {
                strData = "3";
            }
            else if (attr.Equals("3"))
            {
                strData = "4";
            }
            else if (attr.Equals("4"))
            {
                strData = "5";
            }
            else if (attr.Equals("5"))
            {
                strData = "6";
            }
            else if (attr.Equals("6"))
            {
                strData = "7";
            }
            else if (attr.Equals("7"))
            {
                strData = "8";
            }
            else if (attr.Equals("8"))
            {
                strData = "9";
            }
            else if (attr.Equals("9"))
            {
                strData = "10";
            }
            else if (attr.Equals("10"))
            {
                strData = "0";
            }
            else if (attr.Equals("11"))
            {
                strData = "0.1";
            }
            else if (attr.Equals("12"))
            {
                strData = "0.2";
            }
            else if (attr.Equals("13"))
            {
                strData = "0.5";
            }
            else
            {
                strData = attr;
            }

            return strData + "[" + Resources.UiCommon_Second + "]";
        }

        private string getChimeWait(string value)
        {
            // Zero and the negative codes -1 to -6 map to fixed waits from 0.0 to 4.0 seconds, so
            // -2 becomes 1.0. Any other value passes through unchanged, and the seconds suffix is
            // always added.
            string strData = "";
            if (value.Equals("0"))
            {
                strData = "0.0";
            }
            else if (value.Equals("-1"))
            {
                strData = "0.5";
            }
            else if (value.Equals("-2"))
            {
                strData = "1.0";
            }
            else if (value.Equals("-3"))
            {
                strData = "1.5";
            }
            else if (value.Equals("-4"))
            {
                strData = "2.0";
            }
            else if (value.Equals("-5"))
            {
                strData = "3.0";
            }
            else if (value.Equals("-6"))
            {
                strData = "4.0";
            }
            else
            {
                strData = value;
            }

            return strData + "[" + Resources.UiCommon_Second + "]";
        }

        /// <summary>
        /// chime取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getChimeID(string attr)
        {
            // Codes 0 to 3 become the chime label followed by 1 to 4, and -1 becomes the no-chime
            // label. Any other value, including an empty string, is returned unchanged.
            string strData = "";
            if (attr.Equals("0"))
            {
                strData = Resources.UiCommon_Chime + " 1";
            }
            else if (attr.Equals("1"))
            {
                strData = Resources.UiCommon_Chime + " 2";
            }
            else if (attr.Equals("2"))
            {
                strData = Resources.UiCommon_Chime + " 3";
            }
            else if (attr.Equals("3"))
            {
                strData = Resources.UiCommon_Chime + " 4";
            }
            else if (attr.Equals("-1"))
            {
                strData = Resources.UiRMCfg_NoChime;
            }
            else
            {
                strData = attr;
            }

            return strData;
        }

        /// <summary>
        /// Eventの音源タイプ取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getEVSourceType(string attr)
        {
            // Codes 0 to 7 map to source-type labels and anything else gives an empty string. Both
            // the audio input rows and the EV source rows use this converter.
            string strData = "";

            switch (attr)
            {
                case "0":
                    strData = Resources.UiCommon_Unused;
                    break;
                case "1":
                    strData = Resources.UiCommon_Emergency;
                    break;
                case "2":
                    strData = Resources.UiCommon_Alert;
                    break;
                case "3":
                    strData = Resources.UiCommon_Evacuate;
                    break;
                case "4":
                    strData = Resources.UiCommon_Restoration;
                    break;
                case "5":
                    strData = Resources.UiCommon_EmergencyWarning;
                    break;
                case "6":
                    strData = Resources.UiCommon_Business;
                    break;
                case "7":
                    strData = Resources.UiCommon_BGM;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// Event取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getEVRepeat(string attr)
        {
            // Only 0 is translated, into the infinite-repeat label; any other value is written as
            // the raw repeat count.
            string strData = attr;
            if (attr == "0")
            {
                strData = Resources.UiCommon_InfiniteRepeat;
            }

            return strData;
        }

        /// <summary>
        /// ミキシング方式取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getMixing(string attr)
        {
            // Codes 0, 1 and 2 map to the mixing, BGM cut and reduction labels. An unknown code
            // gives an empty string.
            string strData = "";

            switch (attr)
            {
                case "0":
                    strData = Resources.UiCommon_MIXING;
                    break;
                case "1":
                    strData = Resources.UiCommon_BGM_CUT;
                    break;
                case "2":
                    strData = Resources.UiCommon_REDUCTION;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// パルス幅取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getPulseWidth(string attr)
        {
            // The stored value is one less than the width shown, so 4 becomes 5 seconds. If
            // TryParse fails, value stays 0 and the cell shows 1 second.
            int value = 0;
            int.TryParse(attr, out value);
            return ((int)(value + 1)).ToString() + "[" + Resources.UiCommon_Second + "]";
        }

        /// <summary>
        /// VX3000Fシリーズの型番取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        public string GetVXModel(string attr)
        {
            // Codes 0, 1 and 2 are the three VX-3000F models and 10 is the NX-300 extension unit.
            // Codes 3 to 9 and any other value give an empty string.
            string strData = "";

            switch (attr)
            {
                case "0":
                    strData = Resources.UiAddUnit_VX_3004F;
                    break;
                case "1":
                    strData = Resources.UiAddUnit_VX_3008F;
                    break;
                case "2":
                    strData = Resources.UiAddUnit_VX_3016F;
                    break;
                case "10":
                    strData = Resources.UiAddExtUnit_NX_300;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// AMP型式取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getAMPModel(string attr)
        {
            // Uses the same code table as getAMPWattage. If a model code is added here, the
            // wattage converter has to be extended in step, or the wattage cell for that code
            // stays empty.
            string strData = "";

            switch (attr)
            {
                case "0":
                    strData = Resources.UiCommon_Vx_015DA;
                    break;
                case "1":
                    strData = Resources.UiCommon_Vx_030DA;
                    break;
                case "2":
                    strData = Resources.UiCommon_Vx_050DA;
                    break;
                case "3":
                    strData = Resources.UiCommon_Vx_012DA;
                    break;
                case "4":
                    strData = Resources.UiCommon_Vx_024DA;
                    break;
                case "5":
                    strData = Resources.UiCommon_Vx_036DA;
                    break;
                case "6":
                    strData = Resources.UiCommon_Vx_300LO;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// AMPチャンネル情報取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getAMPChannel(string attr)
        {
            // Channel 0 is the standby amplifier and 1 to 4 are the numbered channels; other IDs
            // give an empty cell.
            string strData = "";

            switch (attr)
            {
                case "0":
                    strData = Resources.UiCommon_Standby;
                    break;
                case "1":
                    strData = Resources.UiCommon_Ch01;
                    break;
                case "2":
                    strData = Resources.UiCommon_Ch02;
                    break;
                case "3":
                    strData = Resources.UiCommon_Ch03;
                    break;
                case "4":
                    strData = Resources.UiCommon_Ch04;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// AMPワット数情報取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getAMPWattage(string attr)
        {
            // Each code matches the model of the same code in getAMPModel; for example, code 5 is
            // the 360W label here and the Vx_036DA label there.
            string strData = "";

            switch (attr)
            {
                case "0":
                    strData = Resources.UiAmp_150W;
                    break;
                case "1":
                    strData = Resources.UiAmp_300W;
                    break;
                case "2":
                    strData = Resources.UiAmp_500W;
                    break;
                case "3":
                    strData = Resources.UiAmp_120W;
                    break;
                case "4":
                    strData = Resources.UiAmp_240W;
                    break;
                case "5":
                    strData = Resources.UiAmp_360W;
                    break;
                case "6":
                    strData = Resources.UiAmp_300LO;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// TerminalControlModeを取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getTerminalControl(string attr)
        {
            // Code 0 means level output and 1 means pulse output; other codes give an empty
            // string.
            string strData = "";

            switch (attr)
            {
                case "0":
                    strData = Resources.UiCtrlOutput_Level;
                    break;
                case "1":
                    strData = Resources.UiCtrlOutput_Pulse;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// RM送話制御情報取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getTalkControl(string attr)
        {
            // Code 0 gives the push-to-talk label and 1 the lock label. A missing TalkControl
            // element reaches this method as an empty string and gives an empty cell.
            string txt = "";

            switch (attr)
            {
                case "0":
                    txt = Resources.UiRMCfg_PTT;
                    break;
                case "1":
                    txt = Resources.UiRMCfg_Lock;
                    break;
                default:
                    break;
            }

            return txt;
        }

        /// <summary>
        /// RM型式取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getRMModel(string attr)
        {
            // Codes 0 to 2 map to the three RM model labels; an unknown code is blank.
            string txt = "";

            switch (attr)
            {
                case "0":
                    txt = Resources.UiEqu_RM_200SF;
                    break;
                case "1":
                    txt = Resources.UiEqu_RM_300X;
                    break;
                case "2":
                    txt = Resources.UiEqu_RM_500;
                    break;
                default:
                    break;
            }

            return txt;
        }

        /// <summary>
        /// RMタイプ取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getRMType(string attr)
        {
            // Code 0 is business, 1 emergency and 2 both; an unknown code gives an empty string.
            string strData = "";

            switch (attr)
            {
                case "0":
                    strData = Resources.UiRMCfg_Business;
                    break;
                case "1":
                    strData = Resources.UiRMCfg_Emergency;
                    break;
                case "2":
                    strData = Resources.UiRMCfg_Both;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// 秒の補足情報取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getSecond(string attr)
        {
            // Appends the seconds label in brackets without changing the value; getEVBlankTime
            // uses it for its scaled result.
            return attr + "[" + Resources.UiCommon_Second + "]";
        }

        /// <summary>
        /// 分の補足情報取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getMinute(string attr)
        {
            // Appends the minute label in brackets without changing the value.
            return attr + "[" + Resources.uiCommon_Minute + "]";
        }

        /// <summary>
        /// 監視間隔取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getSVInterval(string attr)
        {
            // Code 8 is the two-hour interval and comes after the 24-hour code 7, so the codes do
            // not sort by duration. Unknown codes give an empty string.
            string strData = "";

            switch (attr)
            {
                case "0":
                    strData = Resources.SurveillanceInterval_100sec;
                    break;
                case "1":
                    strData = Resources.SurveillanceInterval_10Min;
                    break;
                case "2":
                    strData = Resources.SurveillanceInterval_30Min;
                    break;
                case "3":
                    strData = Resources.SurveillanceInterval_1Hour;
                    break;
                case "4":
                    strData = Resources.SurveillanceInterval_4Hour;
                    break;
                case "5":
                    strData = Resources.SurveillanceInterval_6Hour;
                    break;
                case "6":
                    strData = Resources.SurveillanceInterval_12Hour;
                    break;
                case "7":
                    strData = Resources.SurveillanceInterval_24Hour;
                    break;
                case "8":
                    strData = Resources.SurveillanceInterval_2Hour;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// intervalDate取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getIntervalDate(string attr)
        {
            // The hour is written as given, with :00 added and no zero padding, so 9 becomes 9:00.
            return attr + ":00";
        }

        /// <summary>
        /// 音声データ指定の取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getSyllableType(string attr)
        {
            // Unlike getEVSourceType, an unknown code is written through unchanged here instead of
            // becoming empty.
            string strData = attr;

            switch (attr)
            {
                case "0":
                    strData = Resources.UiCommon_Unused;
                    break;
                case "1":
                    strData = Resources.UiEV_SoundSourceType01;
                    break;
                case "2":
                    strData = Resources.UiEV_SoundSourceType02;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// BlankTimeの取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getEVBlankTime(string attr)
        {
            // BlankTime is stored in tenths of a second, so 25 becomes 2.5 seconds. Text that
            // cannot be parsed leaves value at 0 and gives 0.0. The format uses the current
            // culture's decimal separator.
            double value = 0;
            double.TryParse(attr, out value);

            return getSecond((value * 0.1).ToString("0.0"));
        }

        /// <summary>
        /// 優先順位の取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getPrioritize_FirstLast(string attr)
        {
            // Code 0 gives the last label and 1 the first label; any other value is written
            // unchanged.
            string strData = attr;

            switch (attr)
            {
                case "0":
                    strData = Resources.UiPriority_Last;
                    break;
                case "1":
                    strData = Resources.UiPriority_First;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// VX-3004Fラインの使い方を文字列取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getLineHowToUse(string attr)
        {
            // Code 0 means lines A and B are used as one and 1 means they are used separately; any
            // other value passes through.
            string strData = attr;

            switch (attr)
            {
                case "0":
                    strData = Resources.UiAddUnit_UseABAsSame;
                    break;
                case "1":
                    strData = Resources.UiAddUnit_UseABAsIndividual;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// VX-3004Fの出力ラインる取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getVX3004F_SpeakerLineName(string attr)
        {
            string strData = attr;

            switch (attr)
            {
                case "0":
                    strData = "1-A";
                    break;
                case "1":
                    strData = "2-A";
                    break;
                case "2":
                    strData = "3-A";
                    break;
                case "3":
                    strData = "4-A";
                    break;
                case "4":
                    strData = "1-B";
                    break;
                case "5":
                    strData = "2-B";
                    break;
                case "6":
                    strData = "3-B";
                    break;
                case "7":
                    strData = "4-B";
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// 非常放送
        /// </summary>
        /// <param name="min"></param>
        /// <param name="sec"></param>
        /// <returns></returns>
        private string getEmergencyPhaseTransitionTime(string min, string sec)
        {
            // Only the exact pair 0 and 0 gives the no-transition label. Any other pair is written
            // as minutes and seconds with their labels and no brackets.
            if (min.Equals("0") && sec.Equals("0"))
            {
                return Resources.uiCommon_NoTransition;
            }

            return min + Resources.uiCommon_Minute + " " + sec + Resources.UiCommon_Second;
        }

        /// <summary>
        /// 接点出力異常判定を取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getControlKind(string attr)
        {
            // Code 0 gives the normal label and 1 the inverted label. The caller passes the
            // integer value of fp.ControlKind as text.
            string strData = attr;

            switch (attr)
            {
                case "0":
                    strData = Resources.UiPattern_Failure_Normal;
                    break;
                case "1":
                    strData = Resources.UiPattern_Failure_Invert;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// 負荷異常判定を取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getZoneFailureDetail(string attr)
        {
            // The three characters are flags. Read against the labels, the right one marks open,
            // the middle one short and the left one earth, so 101 means open and earth. The input
            // must be at least eight characters long, which the caller ensures by padding. A slice
            // that matches no case, such as 000, is returned as it is.
            string strData = attr.Substring(5, 3);

            switch (strData)
            {
                case "001":
                    strData = Resources.UiPattern_Fault_Line_TypeList_OpenOnly;
                    break;
                case "010":
                    strData = Resources.UiPattern_Fault_Line_TypeList_ShortOnly;
                    break;
                case "011":
                    strData = Resources.UiPattern_Fault_Line_TypeList_OpenShort;
                    break;
                case "100":
                    strData = Resources.UiPattern_Fault_Line_TypeList_EarthOnly;
                    break;
                case "101":
                    strData = Resources.UiPattern_Fault_Line_TypeList_OpenEarth;
                    break;
                case "110":
                    strData = Resources.UiPattern_Fault_Line_TypeList_ShortEarth;
                    break;
                case "111":
                    strData = Resources.UiPattern_Fault_Line_TypeList_OpenShortEarth;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// 再送回数を取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getMailResendingCount(string attr)
        {
            // 0 gives the not-resending label. Any other value, including an empty string, is
            // followed by a space and the count label, so 3 becomes 3 and then the count label.
            string strData = attr;

            if (attr == "0")
            {
                strData = Resources.UiMail_ReSending_NotReSending;
            }
            else
            {
                strData = attr + " " + Resources.UiCommon_Count;
            }

            return strData;
        }

        /// <summary>
        /// 送信相手区分を取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getMailSendToKind(string attr)
        {
            // Code 1 gives the individual label and 2 the mailing list label; the caller passes
            // the integer value of notice.SendKind, and other values pass through.
            string strData = attr;

            switch (attr)
            {
                case "1":
                    strData = Resources.UiPattern_Fault_MailSendKind_Individual;
                    break;
                case "2":
                    strData = Resources.UiMail_MailingList;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// 異常入力パターンを取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getFailureInputKind(string attr)
        {
            // Code 0 gives the make label and 1 the break label; any other value is returned
            // unchanged.
            string strData = attr;

            switch (attr)
            {
                case "0":
                    strData = Resources.UiCtrlInput_FailMake;
                    break;
                case "1":
                    strData = Resources.UiCtrlInput_FailBreak;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// 再送周期を取得
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getMailResendingInterval(string attr)
        {
            // Codes 0 to 5 map to 10, 30, 60, 120, 240 and 480 minutes, written with a space and
            // no brackets. Unknown codes pass through.
            string strData = attr;

            switch (attr)
            {
                case "0":
                    strData = "10 " + Resources.uiCommon_Minute;
                    break;
                case "1":
                    strData = "30 " + Resources.uiCommon_Minute;
                    break;
                case "2":
                    strData = "60 " + Resources.uiCommon_Minute;
                    break;
                case "3":
                    strData = "120 " + Resources.uiCommon_Minute;
                    break;
                case "4":
                    strData = "240 " + Resources.uiCommon_Minute;
                    break;
                case "5":
                    strData = "480 " + Resources.uiCommon_Minute;
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// Form 007 EventSetting Function
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        private string getEventFunction(string attr)
        {
            // Codes 0 to 34, 40 to 44 and 101 map to function labels. Code 102 and any unknown
            // code come back unchanged, and a null argument comes back as null.
            string strData = attr;

            switch (attr)
            {
                case "0":
                    strData = Resources.UiCommon_Unused;
                    break;
                case "1":
                    strData = Resources.UiEvent_PreliminarySel_Pattern;
                    break;
                case "2":
                    strData = Resources.UiEvent_PreliminarySel_Unit;
                    break;
                case "3":
                    strData = Resources.UiEvent_PreliminarySel_Clear;
                    break;
                case "4":
                    strData = Resources.UiEvent_General_Start;
                    break;
                case "5":
                    strData = Resources.UiEvent_General_RemoCon;
                    break;
                case "6":
                    strData = Resources.UiEvent_General_Level;
                    break;
                case "7":
                    strData = Resources.UiEvent_General_Plus;
                    break;
                case "8":
                    strData = Resources.UiEvent_Base;
                    break;
                case "9":
                    strData = Resources.UiEvent_Base_Stop;
                    break;
                case "10":
                    strData = Resources.UiEvent_EmgPtn;
                    break;
                case "11":
                    strData = Resources.UiEvent_EmgPtn_Stop;
                    break;
                case "12":
                    strData = Resources.UiEvent_EmgSeq_Stop;
                    break;
                case "13":
                    strData = Resources.UiEvent_EmgSeqPhase_Change;
                    break;
                case "14":
                    strData = Resources.UiEvent_EmgReset;
                    break;
                case "15":
                    strData = Resources.UiEvent_Monitor_State;
                    break;
                case "16":
                    strData = Resources.UiEvent_Monitor_Voice;
                    break;
                case "17":
                    strData = Resources.UiEvent_FailOut_Receipt;
                    break;
                case "18":
                    strData = Resources.UiEvent_FailOut_Reset;
                    break;
                case "19":
                    strData = Resources.UiCtrlInput_External;
                    break;
                case "20":
                    strData = Resources.UiEvent_Control_Input;
                    break;
                case "21":
                    strData = Resources.UiEvent_Control_Output;
                    break;
                case "22":
                    strData = Resources.UiEvent_TimeAdjustment;
                    break;
                case "23":
                    strData = Resources.UiEvent_ZoneVolume_Level;
                    break;
                case "24":
                    strData = Resources.UiEvent_ZoneVolume_Plus;
                    break;
                case "25":
                    strData = Resources.UiLog_Function_Lamp_test;
                    break;
                case "26":
                    strData = Resources.UiEvent_EmgSeq_StartStop;
                    break;
                case "27":
                    strData = Resources.UiEvent_Control_Output_Level;
                    break;
                case "28":
                    strData = Resources.UiEvent_InputVolume_Level;
                    break;
                case "29":
                    strData = Resources.UiEvent_InputVolume_Plus;
                    break;
                case "30":
                    strData = Resources.UiEvent_EmgWarningSignal;
                    break;
                case "31":
                    strData = Resources.UiEvent_EmgEvSilence;
                    break;
                case "32":
                    strData = Resources.UiEvent_EmgEvBroadcast;
                    break;
                case "33":
                    strData = Resources.UiEvent_EmgAcknowledge;
                    break;
                case "34":
                    strData = Resources.UiEvent_EmgManualControl;
                    break;
                case "40":
                    strData = Resources.UiEvent_PowerOn;
                    break;
                case "41":
                    strData = Resources.UiEvent_PowerOn_Pulse;
                    break;
                case "42":
                    strData = Resources.UiEvent_PowerOn_Level;
                    break;
                case "43":
                    strData = Resources.UiEvent_VolumeSetting_Input;
                    break;
                case "44":
                    strData = Resources.UiEvent_VolumeSetting_Output;
                    break;
                case "101":
                    strData = Resources.UiCommon_Talk;
                    break;
                case "102":
                    break;
                default:
                    break;
            }

            return strData;
        }

        /// <summary>
        /// イベント画面Polarity,InterlockCO,contentを取得する
        /// </summary>
        /// <param name="ciEvent"></param>
        /// <param name="polarity"></param>
        /// <param name="interlockCO"></param>
        /// <param name="content1"></param>
        /// <param name="content2"></param>
        /// <param name="content3"></param>
        private void getContent123_EventSetting(XElement ciEvent, out String polarity, out String interlockCO, out String content1, out String content2, out String content3)
        {
            // The function code is turned into its label before it reaches
            // getContent123_SubRoutine, so that routine gets the label text, not the raw code. The
            // Content child must exist, which the callers make sure of by filtering.
            String strfunc = getEventFunction(ciEvent.Element("Content").Attribute("Function")?.Value);
            // A missing Mode, ControlOutput or DataN attribute becomes null through the ?.
            // operator and is passed on as null.
            polarity = getTerminalInputMode(ciEvent.Element("Content").Attribute("Mode")?.Value);
            interlockCO = getControlOutputPattern(ciEvent.Element("Content").Attribute("ControlOutput")?.Value);
            // The three content strings start empty because they are passed by ref below, and C#
            // requires a definite value before a ref argument.
            content1 = "";
            content2 = "";
            content3 = "";
            String strdata1 = ciEvent.Element("Content").Attribute("Data1")?.Value;
            String strdata2 = ciEvent.Element("Content").Attribute("Data2")?.Value;
            String strdata3 = ciEvent.Element("Content").Attribute("Data3")?.Value;
            String strdata4 = ciEvent.Element("Content").Attribute("Data4")?.Value;
            // getContent123_SubRoutine can overwrite polarity and interlockCO as well as the three
            // contents, so the values set above are only defaults.
            getContent123_SubRoutine(strfunc, strdata1, strdata2, strdata3, strdata4, ref polarity, ref interlockCO, ref content1, ref content2, ref content3);
        }

        /// <summary>
        /// タイマー画面InterlockCO,contentを取得する
        /// </summary>
        /// <param name="dayProgramContent"></param>
        /// <param name="interlockCO"></param>
        /// <param name="content1"></param>
        /// <param name="content2"></param>
        /// <param name="content3"></param>
        private void getContent123_TimerSetting(DataClass.vxt.df0003_DayProgramContent dayProgramContent, out String interlockCO, out String content1, out String content2, out String content3)
        {
            // The Function enum is cast to its integer and then turned into a string, so it goes
            // through the same getEventFunction table as the XML events.
            String strfunc = getEventFunction(((int)dayProgramContent.Function).ToString());
            // Timer contents have no polarity. A local empty string stands in so the shared
            // routine can be called, and whatever it writes there is discarded.
            string polarity = "";
            interlockCO = getControlOutputPattern(dayProgramContent.COutPattern.ToString());
            content1 = "";
            content2 = "";
            content3 = "";
            // The four data values are turned into strings so that timer events and XML events
            // reach getContent123_SubRoutine in the same form.
            String strdata1 = dayProgramContent.Data1.ToString();
            String strdata2 = dayProgramContent.Data2.ToString();
            String strdata3 = dayProgramContent.Data3.ToString();
            String strdata4 = dayProgramContent.Data4.ToString();
            getContent123_SubRoutine(strfunc, strdata1, strdata2, strdata3, strdata4, ref polarity, ref interlockCO, ref content1, ref content2, ref content3);
        }



    }
}
