/*
 * Clears references to a VX zone, a network-unit zone, control output ports, a remote mic or its
 * aux input from the XML preset (Xdoc) and from the in-memory pattern model (Vxd). Zones and
 * control outputs are stored as bit strings read right to left, where the last character is bit 0.
 * The code clears one bit, or resets the whole string when a whole VX unit is meant. Each section
 * collects the IDs of the patterns it edited in a set, then passes each ID once to the matching
 * Reset*PatternTag method after all edits are done. The control-output pair works in two steps:
 * ResetVxControlOutputTagByZone turns a zone into port indices, and ResetVxControlOutputTag clears
 * them. The remote-mic and aux methods first read the RM unit's configured type and use it to
 * decide what to reset or disable.
 */
using DataClass;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel
{
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {
        #region -- VXT3000 - Zone -- #

        /// <summary>
        /// Removes a VX unit zone from patterns and events. A null zoneId means every zone of the
        /// unit; a missing unitId or an empty zoneId does nothing.
        /// </summary>
        public void ResetVxAudioOutputTag(string unitId, string zoneId)
        {
            // Only the empty string is rejected here. Null is let through on purpose, because it
            // selects the whole-unit path below.
            if(string.IsNullOrEmpty(unitId) || (zoneId == string.Empty))
                return;

            // vxId indexes the failure patterns and builds the packed VxZone values. A unitId that
            // is not a number falls back to ushort.MaxValue.
            ushort vxId;
            if(!ushort.TryParse(unitId, out vxId))
                vxId = ushort.MaxValue;

            // The zone's own config element is removed first. When zoneId is null, the element for
            // the whole unit is removed instead.
            if(zoneId == null)
                XUnitZone(unitId).Remove();
            else
                XUnitZone(unitId, zoneId)?.Remove();

            // Holds the IDs of patterns touched in the current section. The set keeps each pattern
            // to one reset call even when several of its children changed.
            HashSet<string> re = new HashSet<string>();

            // -1 marks the whole-unit case for checkBitSet and for the clearing code. Otherwise
            // bitPos is the zone number, used as a bit index counted from the right.
            var bitPos = (zoneId == null) ? -1 : StringToInt(zoneId, int.MaxValue);
            // For "0100" and bit 2, the checked character is at index 4-1-2 = 1, which is '1', so
            // the bit counts as set. With bit -1, any '1' counts. A bit not below the string
            // length never counts, so an int.MaxValue bitPos matches nothing.
            Func<string, int, bool> checkBitSet = (zone, bit) => (zone != null) && ((bit != -1) ? ((zone.Length > bit) && (zone[zone.Length - 1 - bit] == '1')) : (zone.Any(z => z == '1')));

            #region ZonePattern/VX

            // A ZonePattern entry that hits either has its whole Zone string reset to the default
            // (whole unit) or has the one zone bit cleared.
            foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Pattern/ZonePattern/VX[@ID='{unitId}']"))
            {
                var zone = ele.Attribute("Zone")?.Value;
                if(checkBitSet(zone, bitPos))
                {
                    // The ID sits on the direct parent ZonePattern. It is recorded now so the
                    // pattern can be reset after the edits.
                    re.Add(ele.Parent?.Attribute("ID")?.Value);
                    if(bitPos == -1)
                        ele.SetAttributeValue("Zone", AppConst.ZoneDefaultValue);
                    else
                    {
                        // Clearing bit 2 of "0100" writes '0' at index 1, which gives "0000".
                        StringBuilder sb = new StringBuilder(zone);
                        sb[sb.Length - 1 - bitPos] = '0';
                        ele.SetAttributeValue("Zone", sb);
                    }
                }
            }

            // The ?. chain yields null when an element has no parent or no ID. Null is dropped so
            // it is never passed to the reset call.
            re.Remove(null);
            foreach(var id in re)
                ResetZonePatternTag(id, true, false);
            re.Clear();

            #endregion

            #region BasePattern/InputSource/VX

            // BasePattern input sources naming this unit get the same bit test and the same
            // clearing.
            foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Pattern/BasePattern/InputSource/VX[@ID='{unitId}']"))
            {
                var zone = ele.Attribute("Zone")?.Value;
                if(checkBitSet(zone, bitPos))
                {
                    // Here the pattern ID is two levels up, on the BasePattern above the
                    // InputSource.
                    re.Add(ele.Parent?.Parent?.Attribute("ID")?.Value);
                    if(bitPos == -1)
                        ele.SetAttributeValue("Zone", AppConst.ZoneDefaultValue);
                    else
                    {
                        StringBuilder sb = new StringBuilder(zone);
                        sb[sb.Length - 1 - bitPos] = '0';
                        ele.SetAttributeValue("Zone", sb);
                    }
                }
            }

            re.Remove(null);
            foreach(var id in re)
                ResetBasePatternTag(id);
            re.Clear();

            #endregion

            #region GeneralBroadcastPattern/OutputTarget[@Kind='Zone']/Zone

            // The filter always matches the unit. A zone condition is appended only when zoneId is
            // given, so null matches every zone of the unit.
            foreach(var ele in Xdoc.XPathSelectElements(
            $@"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/OutputTarget[@Kind='{AppConst.OutputTargetKind_Zone}']/Zone[@UnitID='{unitId}'"
            + ((zoneId == null) ? string.Empty : $@" and @Zone='{zoneId}'")
            + "]"))
            {
                // Targets are blanked to NoItem rather than removed, and the owning
                // GeneralBroadcastPattern is marked UnUse.
                re.Add(ele.Parent?.Parent?.Attribute("ID")?.Value);
                ele.SetAttributeValue("UnitID", AppConst.NoItem);
                ele.SetAttributeValue("Zone", AppConst.NoItem);
                ele.Parent?.Parent?.SetAttributeValue("Enable", AppConst.UnUse);
            }

            re.Remove(null);
            foreach(var id in re)
                ResetGeneralBroadcastPatternTag(id, false, false);

            #endregion

            #region EmergencyBroadcastPattern/SoundOutput/Zone

            // Emergency broadcast patterns live in the Vxd model, not in the XML. Every phase
            // output whose zone matches the unit, and the zone if one is given, has its zone
            // initialized.
            foreach(var zone in Vxd.EmergencyBroadcastPattern.Values.SelectMany(row => row.Phases.Values.Select(y => y.Output).Where(y => y?.Zone != null && y.Zone.UnitID.ToString() == unitId && (zoneId == null || y.Zone.Zone.ToString() == zoneId))))
                zone.Zone.Initialize();

            #endregion

            #region FailurePattern/Zone

            // re still holds the general broadcast IDs at this point. It is cleared so those IDs
            // are not passed to ResetFailurePatternTag.
            re.Clear();

            // ZoneFailure is indexed by vxId, and rows with no entry for this unit are skipped.
            // Each entry found is either fully initialized or has one bit cleared, and its
            // PatternID is queued.
            foreach(var z in Vxd.FailurePattern.Values.Select(row => row.ZoneFailure[vxId]).Where(z => z != null))
            {
                re.Add(z.PatternID.ToString());
                if(bitPos == -1)
                    z.Initialize();
                else
                    z[(byte)bitPos] = false;
            }

            re.Remove(null);
            foreach(var id in re)
                ResetFailurePatternTag(id, false);

            #endregion

            #region 제어 이벤트/'제어 출력' tag

            // Each filter selects event contents that refer to this unit, and to the zone when one
            // is given. Where the unit and zone sit depends on the function: Data1/Data2 for
            // preliminary select, but Data3/Data4 for talk.
            foreach(var xpath in new string[]
            {
                $@"@Function='{AppConst.EvFuncRmPreliminarySelUnit}' and @Data1='{unitId}'" + ((zoneId == null) ? string.Empty : $@" and @Data2='{zoneId}'"),
                $@"@Function='{AppConst.EvFuncRmTalk}' and @Data1='{AppConst.NoItem}' and @Data3='{unitId}'" + ((zoneId == null) ? string.Empty : $@" and @Data4='{zoneId}'"),
                $@"@Function='{AppConst.EvFuncEmgWarningSignal}' and @Data2='{AppConst.EventPatternKind_Zone}' and @Data3='{unitId}'" + ((zoneId == null) ? string.Empty : $@" and @Data4='{zoneId}'"),
                $@"@Function='{AppConst.EvFuncRmVoiceMonitor}' and @Data1='{unitId}'" + ((zoneId == null) ? string.Empty : $@" and @Data2='{zoneId}'"),
                $@"@Function='{AppConst.EvFuncZoneVolumeReduce}' and @Data1='{unitId}' and @Data3='{AppConst.EventPatternKind_Zone}'" + ((zoneId == null) ? string.Empty : $@" and @Data4='{zoneId}'"),
                $@"@Function='{AppConst.EvFuncZoneVolumeAdjust}' and @Data1='{unitId}' and @Data3='{AppConst.EventPatternKind_Zone}'" + ((zoneId == null) ? string.Empty : $@" and @Data4='{zoneId}'"),
                $@"@Function='{AppConst.EvFuncVolumeOutput}' and @Data1='{AppConst.EventPatternKind_Zone}' and @Data2='{unitId}'" + ((zoneId == null) ? string.Empty : $@" and @Data3='{zoneId}'"),
                $@"@Function='{AppConst.EvFuncVolumeOutput}' and @Data1='{AppConst.EventPatternKind_Pattern}' and @Data3='{unitId}'" + ((zoneId == null) ? string.Empty : $@" and @Data4='{zoneId}'"),
            })
            {
                // The same filter runs under five event containers. Every match becomes an unused
                // key, with Function, Mode, ControlOutput and Data1 to Data4 all overwritten.
                foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[{xpath}]")
                        .Concat(Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{xpath}]"))
                        .Concat(Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[{xpath}]"))
                        .Concat(Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/VolumeEvent/Content[{xpath}]"))
                        .Concat(Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{xpath}]")))
                {
                    ele.SetAttributeValue("Function", AppConst.EvFuncUnused);
                    ele.SetAttributeValue("Mode", AppConst.DisableV);
                    ele.SetAttributeValue("ControlOutput", AppConst.NoItem);
                    ele.SetAttributeValue("Data1", AppConst.DisableV);
                    ele.SetAttributeValue("Data2", AppConst.DisableV);
                    ele.SetAttributeValue("Data3", AppConst.DisableV);
                    ele.SetAttributeValue("Data4", AppConst.DisableV);
                }
            }

            #endregion

            #region 제어 이벤트/VX.NPX/'ZoneInputEvent'의 '존 인버터' tag

            {
                // ZoneMonitorSetting packs unit and zone as vxId << 8 | zone. For example, vxId 2
                // with zone 5 gives 517, and the whole unit 2 matches the range 512 to 767.
                string zone = (zoneId == null)
                            ? string.Format("@VxZone>='{0}' and @VxZone<'{1}'", vxId << 8, (vxId + 1) << 8)
                            : string.Format("@VxZone='{0}'", (vxId << 8) | (StringToInt(zoneId, 255) & 0xFF));

                foreach(var content in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/NetrowrkUnitEvent/ZoneMonitorSetting[{zone}]"))
                    content.SetAttributeValue("VxZone", AppConst.NoItem);

                // VOX settings use the same packing. In the whole-unit case the low byte of each
                // entry is masked off, so an entry matches when compare equals vxId << 8.
                int compare = vxId << 8 | StringToInt(zoneId, 0);
                var child = XSoundSetting().Elements("InputSetting").Elements("VOX")
                    .Where(x => x.Attribute("PatternKind")?.Value == AppConst.EventPatternKind_Zone);
                if(zoneId == null)
                    child = child.Where(x => (AttrToInt(x, "Zone", int.MaxValue) & 0xFF00) == compare);
                else
                    child = child.Where(x => AttrToInt(x, "Zone", int.MaxValue) == compare);
                // Each matching VOX entry is released by setting PatternKind to none and Zone to
                // 0.
                foreach(var content in child)
                {
                    content.SetAttributeValue("PatternKind", AppConst.EventPatternKind_None);
                    content.SetAttributeValue("Zone", 0);
                }
            }

            #endregion
        }

        /// <summary>
        /// Removes one zone of an external network unit from patterns. Unlike the VX method, both
        /// IDs are required, so there is no whole-unit case.
        /// </summary>
        public void ResetNwAudioOutputTag(string unitId, string zoneId)
        {
            if(string.IsNullOrEmpty(unitId) || string.IsNullOrEmpty(zoneId))
                return;

            #region ZonePattern/ExtNW

            HashSet<string> re = new HashSet<string>();
            var bitPos = StringToInt(zoneId, int.MaxValue);
            // Same right-to-left bit test as the VX version, but without the any-bit case for -1.
            Func<string, int, bool> checkBitSet = (zone, bit) => ((zone != null) && (zone.Length > bit) && (zone[zone.Length - 1 - bit] == '1'));

            // A matching ExtNW zone pattern entry has only that zone's bit cleared.
            foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Pattern/ZonePattern/ExtNW[@ID='{unitId}']"))
            {
                var zone = ele.Attribute("Zone")?.Value;
                if(checkBitSet(zone, bitPos))
                {
                    re.Add(ele.Parent?.Attribute("ID")?.Value);
                    StringBuilder sb = new StringBuilder(zone);
                    sb[sb.Length - 1 - bitPos] = '0';
                    ele.SetAttributeValue("Zone", sb);
                }
            }

            re.Remove(null);
            foreach(var id in re)
                ResetZonePatternTag(id, true, false);
            re.Clear();

            #endregion

            #region BasePattern/InputSource/ExtNWUnit

            foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Pattern/BasePattern/InputSource/ExtNWUnit[@ID='{unitId}']"))
            {
                var zone = ele.Attribute("Zone")?.Value;
                if(checkBitSet(zone, bitPos))
                {
                    re.Add(ele.Parent?.Parent?.Attribute("ID")?.Value);
                    StringBuilder sb = new StringBuilder(zone);
                    sb[sb.Length - 1 - bitPos] = '0';
                    ele.SetAttributeValue("Zone", sb);
                }
            }

            re.Remove(null);
            foreach(var id in re)
                ResetBasePatternTag(id);
            re.Clear();

            #endregion

            #region GeneralBroadcastPattern/OutputTarget[@Kind='ExtNWUnit']/ExtNWUnit

            // ToArray takes a snapshot first, because each matched element is removed from the
            // tree inside the loop.
            foreach(var ele in Xdoc.XPathSelectElements(
                $@"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/OutputTarget[@Kind='{AppConst.OutputTargetKind_NwUnit}']/ExtNWUnit[@ID='{unitId}' and @Zone='{zoneId}']").ToArray())
            {
                var parent = ele.Parent;
                if(parent != null)
                {
                    re.Add(parent.Parent?.Attribute("ID")?.Value);
                    // The ExtNWUnit target is swapped for a default Zone target and the
                    // OutputTarget Kind is changed to match it. The owning pattern is then marked
                    // UnUse.
                    parent.SetAttributeValue("Kind", AppConst.OutputTargetKind_Zone);
                    ele.AddAfterSelf(DefaultElement.Pattern_GeneralBroadcastPattern_OutputTarget_Zone());
                    ele.Remove();
                    parent.Parent?.SetAttributeValue("Enable", AppConst.UnUse);
                }
            }

            re.Remove(null);
            foreach(var id in re)
                ResetGeneralBroadcastPatternTag(id, false, false);

            #endregion
        }

        /// <summary>
        /// Turns a zone into the control output bit indices tied to it and clears them. Att adds
        /// the zone's own index; LineInterlock adds that index plus COutGeneralPortRangeStart.
        /// </summary>
        public void ResetVxControlOutputTagByZone(string unitId, string zoneId, bool ABZone, bool Att, bool LineInterlock)
        {
            // With neither flag set there is nothing to clear.
            if(!Att && !LineInterlock)
                return;

            List<int> compare = new List<int>();
            var unit = XVX3000Unit(unitId);
            // On model 3004, the index depends on LineHowToUse. Individual use maps the zone
            // through ABZoneToIdx; otherwise each zone takes two ports.
            if(unit?.Attribute("Model")?.Value == AppConst.VXModel_3004)
            {
                if(unit.Attribute("LineHowToUse")?.Value == AppConst.UseAsIndividual)
                {
                    int index = AppConst.ABZoneToIdx(zoneId);
                    if(Att)
                        compare.Add(index);
                    if(LineInterlock)
                        compare.Add(AppConst.COutGeneralPortRangeStart + index);
                }
                else
                {
                    // For example, zone 3 gives index 6. With ABZone both 6 and 7 are added,
                    // otherwise only 6, and LineInterlock adds the same indices offset by
                    // COutGeneralPortRangeStart.
                    int index = StringToInt(zoneId, int.MaxValue) * 2;
                    if(ABZone)
                    {
                        if(Att)
                        {
                            compare.Add(index + 0);
                            compare.Add(index + 1);
                        }
                        if(LineInterlock)
                        {
                            compare.Add(AppConst.COutGeneralPortRangeStart + index + 0);
                            compare.Add(AppConst.COutGeneralPortRangeStart + index + 1);
                        }
                    }
                    else
                    {
                        if(Att)
                            compare.Add(index + 0);
                        if(LineInterlock)
                            compare.Add(AppConst.COutGeneralPortRangeStart + index + 0);
                    }
                }
            }
            else
            {
                // Other models use the zone number directly as the index.
                int index = StringToInt(zoneId, int.MaxValue);
                if(Att)
                    compare.Add(index);
                if(LineInterlock)
                    compare.Add(AppConst.COutGeneralPortRangeStart + index);
            }

            // If neither Att nor LineInterlock added anything, the list is empty and
            // ResetVxControlOutputTag returns at once.
            ResetVxControlOutputTag(unitId, compare.ToArray());
        }

        /// <summary>
        /// Clears the given bit indices in the No string of each ControlOutputPattern entry for the
        /// unit, then resets each changed pattern. A missing unitId or a null or empty array does
        /// nothing.
        /// </summary>
        public void ResetVxControlOutputTag(string unitId, int[] cout)
        {
            if(string.IsNullOrEmpty(unitId) || (cout is null) || !cout.Any())
                return;

            Func<string, int, bool> checkBitSet = (term, bit) => ((term != null) && (term.Length > bit) && (term[term.Length - 1 - bit] == '1'));

            #region ControlOutputPattern/VX

            HashSet<string> re = new HashSet<string>();

            foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Pattern/ControlOutputPattern/VX[@ID='{unitId}']"))
            {
                bool hit = false;
                // A missing No attribute gives an empty builder, which no bit test can pass.
                var sb = new StringBuilder(ele.Attribute("No")?.Value);
                foreach(var idx in cout)
                {
                    // The builder is re-read on every test so several indices can be cleared in
                    // one pass. Indices beyond the string length are skipped.
                    if(checkBitSet(sb.ToString(), idx))
                    {
                        sb[sb.Length - 1 - idx] = '0';
                        hit = true;
                    }
                }

                // Only changed entries are written back and queued, so patterns with no cleared
                // bit are not reset.
                if(hit)
                {
                    re.Add(ele.Parent?.Attribute("ID")?.Value);
                    ele.SetAttributeValue("No", sb.ToString());
                }
            }

            re.Remove(null);
            foreach(var id in re)
                ResetControlOutputPatternTag(id, false);

            #endregion
        }

        #endregion

        #region -- VXT3000 - RamoteMic & Aux -- #

        /// <summary>
        /// Resets what depends on one remote mic, choosing the actions by the RMType set for it in
        /// the unit config.
        /// </summary>
        public void ResetRmMicTag(string unitId, string rmId)
        {
            if(string.IsNullOrEmpty(unitId) || string.IsNullOrEmpty(rmId)) return;

            // With an empty fallback, a missing RM unit or RMType matches none of the types below
            // and takes the removal branch.
            var rmType = GetAttr($@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit[@ID='{rmId}']", "RMType", "");

            //UnitConfig -> RMUnit가 유효하면 RMPriority 상태 업데이트, 아니면 VX이벤트의 원격마이크 삭제
            if(rmType == AppConst.RmType_Emergency || rmType == AppConst.RmType_Normal || rmType == AppConst.RmType_Both)
            {
                // The node returned here, if any, gets the default emergency and page priorities.
                var node = InitPriority_RMPriority(unitId, rmId, out _);
                node?.SetAttributeValue("EmergencyMIC", AppConst.PriorityEmergencyDefault);
                node?.SetAttributeValue("GeneralMIC", AppConst.PriorityPageDefault);
            }
            else
                Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent[@Kind='{AppConst.UnitType_VX}' and @ID='{unitId}']/RMEvent[@ID='{rmId}']").Remove();

            //긴급방송 마이크/일반방송 마이크의 VX이벤트 원격마이크 건에 대한 키예비 삭제
            string[] keyarr = null;
            // Only a normal-type mic has its emergency key functions disabled. Other types leave
            // keyarr null, so the loop is skipped.
            if(rmType == AppConst.RmType_Normal)
            {
                keyarr = new string[] { $@"@Function='{AppConst.EvFuncEmgPatternStart}'", $@"@Function='{AppConst.EvFuncEmgPatternStartStop}'",
                                        $@"@Function='{AppConst.EvFuncEmgPatternStop}'", $@"@Function='{AppConst.EvFuncEmgSeqStop}'",
                                        $@"@Function='{AppConst.EvFuncEmgSeqPhaseStop}'", $@"@Function='{AppConst.EvFuncEmgRecover}'",
                                        $@"@Function='{AppConst.EvFuncEmgEvSilence}'", $@"@Function='{AppConst.EvFuncEmgEvBroadcast}'",
                                        $@"@Function='{AppConst.EvFuncEmgAcknowledge}'", $@"@Function='{AppConst.EvFuncEmgManualControl}'" };
            }

            if(keyarr != null)
            {
                foreach(var key in keyarr)
                    foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent[@Kind='{AppConst.UnitType_VX}' and @ID='{unitId}']/RMEvent[@ID='{rmId}']/KeyEvent/Content[{key}]"))
                    {
                        ele.SetAttributeValue("Function", AppConst.EvFuncUnused);     //1
                        ele.SetAttributeValue("Mode", AppConst.DisableV);     //2
                        ele.SetAttributeValue("ControlOutput", AppConst.NoItem);   //3
                        ele.SetAttributeValue("Data1", AppConst.DisableV);    //4
                        ele.SetAttributeValue("Data2", AppConst.DisableV);    //5
                        ele.SetAttributeValue("Data3", AppConst.DisableV);    //6
                        ele.SetAttributeValue("Data4", AppConst.DisableV);    //7
                    }
            }

            //긴급방송 마이크의 비상통화 키 매핑 삭제
            if(rmType == AppConst.RmType_Normal)
                XKeyEvent(unitId, rmId, AppConst.EventRmKey_EmgTalk)?.Remove();
        }

        /// <summary>
        /// Resets what depends on a remote mic's aux input: its priority, base and general
        /// broadcast input sources, and page/BGM start keys.
        /// </summary>
        public void ResetRmAuxTag(string unitId, string rmId)
        {
            if(string.IsNullOrEmpty(unitId) || string.IsNullOrEmpty(rmId))
                return;

            // An empty fallback matches no listed type, so the priority update below is skipped.
            var auxType = GetAttr($@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit[@ID='{rmId}']", "AUX", "");

            //UnitConfig -> RMUnit가 유효하면 RMPriority 상태 업데이트
            if(auxType == AppConst.EvSourceType_Emergency || auxType == AppConst.EvSourceType_Alert || auxType == AppConst.EvSourceType_Evacuate ||
               auxType == AppConst.EvSourceType_Restoration || auxType == AppConst.EvSourceType_EmgWarning ||
               auxType == AppConst.EvSourceType_Page || auxType == AppConst.EvSourceType_BGM)
            {
                var node = InitPriority_RMPriority(unitId, rmId, out _);
                // The GeneralAUX default is chosen per aux type by PriorityDefaultValue.
                node?.SetAttributeValue("GeneralAUX", AppConst.PriorityDefaultValue(auxType));
            }

            #region BasePattern/InputSource

            HashSet<string> re = new HashSet<string>();

            // Each RM entry is mapped up to its InputSource, and ToArray is needed because that
            // InputSource is removed inside the loop. Its parent BasePattern ID is queued.
            foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Pattern/BasePattern/InputSource[@Kind='{AppConst.InputSourceKind_RmAux}']/RM[@VX-UnitID ='{unitId}' and @RM-UnitID='{rmId}']").Select(e => e.Parent).ToArray())
            {
                re.Add(ele.Parent?.Attribute("ID")?.Value);
                ele.Remove();
            }

            re.Remove(null);
            foreach(var id in re)
                ResetBasePatternTag(id);
            re.Clear();

            #endregion

            #region GeneralBroadcastPattern/InputSource

            // General broadcast sources are blanked to NoItem rather than removed, and the owning
            // pattern is marked UnUse.
            foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/InputSource[@Kind='{AppConst.InputSourceKind_RmAux}']/RM[@VX-UnitID ='{unitId}' and @RM-UnitID='{rmId}']"))
            {
                re.Add(ele.Parent?.Parent?.Attribute("ID")?.Value);
                ele.SetAttributeValue("VX-UnitID", AppConst.NoItem);
                ele.SetAttributeValue("RM-UnitID", AppConst.NoItem);
                ele.Parent?.Parent?.SetAttributeValue("Enable", AppConst.UnUse);
            }

            re.Remove(null);
            foreach(var id in re)
                ResetGeneralBroadcastPatternTag(id, false, false);

            #endregion

            //페이징/BGM 보조입력의 VX/CT이벤트 보조입력 건에 대한 키예비 삭제
            string[] keyarr = null;
            // Keys that start an aux page/BGM broadcast from this RM are disabled only when the
            // aux type is neither Page nor BGM. For those two types the keys stay.
            if(auxType != AppConst.EvSourceType_Page && auxType != AppConst.EvSourceType_BGM)
                keyarr = new string[] { $@"@Function='{AppConst.EvFuncRmPageBgmStart}' and @Data1='{AppConst.RmpageType_AUX}' and @Data2='{unitId}' and @Data3='{rmId}'" };

            if(keyarr != null)
            {
                // Matches are taken from the RM and CT key events of all VX units, not only the
                // unit given.
                foreach(var key in keyarr)
                    foreach(var ele in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{key}]")
                            .Concat(Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{key}]")))
                    {
                        ele.SetAttributeValue("Function", AppConst.EvFuncUnused);     //1
                        ele.SetAttributeValue("Mode", AppConst.DisableV);     //2
                        ele.SetAttributeValue("ControlOutput", AppConst.NoItem);   //3
                        ele.SetAttributeValue("Data1", AppConst.DisableV);    //4
                        ele.SetAttributeValue("Data2", AppConst.DisableV);    //5
                        ele.SetAttributeValue("Data3", AppConst.DisableV);    //6
                        ele.SetAttributeValue("Data4", AppConst.DisableV);    //7
                    }
            }
        }

        #endregion
    }
}
