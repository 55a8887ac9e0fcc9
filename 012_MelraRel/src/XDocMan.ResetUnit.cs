/*
 * Returns a VX unit to an unset state, both in the in-memory model `Vxd` (PM, CT, the VX entry,
 * emergency and failure patterns) and in the XML document `Xdoc` (placement, priority, patterns,
 * events, sound settings). `ResetUnitTag` goes through these sections in a fixed order. In each
 * one it clears or deletes entries that refer to the unit, collects the IDs of the patterns it
 * touched in one shared set, and then calls that section's pattern reset once per collected ID.
 * The `remove` flag chooses between deleting elements and setting them back to defaults, and
 * `ptnremove` is passed on to the pattern resets. `ResetNwUnitTag` deletes network unit events
 * that carry a given ID.
 */
using DataClass;
using DataClass.vxd;
using Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;  // XPathSelectElement, XPathSelectElements 是在 命名空间中定义的扩展方法。如果要使用这些方法，必须应用using关键字

#region XDocMan

namespace MelraRel
{
    public partial class XDocMan : DispatcherObject, System.ComponentModel.INotifyPropertyChanged
    {
        //----------------------------------------------
        // VXユニット設定を未設定状態に戻す
        //----------------------------------------------
        //   unitId : ユニットID
        //   parentId : 親ノードのID
        //   remove : 完全削除フラグ = true：設定データから削除

        public void ResetUnitTag(string unitId, string parentId, bool remove = false, bool ptnremove = false)
        {
            // Both IDs are required; if either is null or empty, nothing in the model or document
            // is changed.
            if (string.IsNullOrEmpty(unitId) || string.IsNullOrEmpty(parentId))
                return;

            // A non-numeric `unitId` falls back to key `ushort.MaxValue` for every `Vxd` lookup,
            // while the XPath queries below still use the raw string; "12" gives `vxId` 12.
            if (!ushort.TryParse(unitId, out var vxId))
                vxId = ushort.MaxValue;

            // CT, PM
            if (Vxd.Vx[vxId]?.Pm != null) // Vx[vxId]があることが前提
            {
                // The PM is taken out of the model before `ResetPmTag` runs, so the tag reset
                // follows the model change.
                Vxd.Vx[vxId].RemovePm();
                ResetPmTag(vxId, default, remove, ptnremove);    // VX3011の親はVX3000固定
            }
            // The IDs are copied to an array so the `Ct` collection is not being enumerated while
            // `RemoveCt` changes it; the result is null when the unit has no `Vx` entry.
            var ctIds = Vxd.Vx[vxId]?.Ct.Values.Select(x => x.ID).ToArray();
            if (ctIds != null)
            {
                foreach (var ctId in ctIds)
                    Vxd.Vx[vxId].RemoveCt(ctId);
                // This is called once after all CTs are removed, even when the array was empty.
                ResetCtTag(vxId, default, remove, ptnremove);    // VX3000固定
            }

            // VX
            Vxd.Vx.Remove(vxId);
            // The VX entry is already gone from `Vxd.Vx` when these two resets run.
            ResetVX3008FTag(unitId, parentId, false);
            ResetVxStandbyAmp(unitId, true, true);

            // 機器配置
            Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Surveillance/Unit[@ID='" + unitId + "']").Remove();   //（機器配置）Unit

            // プライオリティ
            if (remove)
            {
                //（プライオリティ設定、省略可能）VX-AnalogPriority
                //（プライオリティ設定、省略可能）VX-RMPriority
                //（プライオリティ設定、Ver1.40以降）VX-PMAnalogPriority
                Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Priority/AnalogPriority[@ID='" + unitId + "']").Remove();
                // RM priority rows are matched on `VX-UnitID` rather than `ID`.
                Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Priority/RMPriority[@VX-UnitID='" + unitId + "']").Remove();
                Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Priority/PMAnalogPriority[@ID='" + unitId + "']").Remove();
            }
            else
                // ゾーンなしの場合デフォルトにしておく。
                SetVxDefaultPriorityTag(unitId, false, "", "", "");

            //----------------------------------------------
            // ゾーンパターン
            //----------------------------------------------
            var elements = Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/ZonePattern/VX[@ID='" + unitId + "']").ToArray();
            // The set keeps each parent pattern ID once, so a pattern with several matching
            // children is reset only once. The same set is cleared and reused by the later
            // sections.
            var ptnIds = new HashSet<string>();
            foreach (var element in elements)
            {
                // A parent without an `ID` attribute adds null, which is dropped after the loop.
                ptnIds.Add(element.Parent?.Attribute("ID")?.Value);

                // With `remove`, the unit's VX row leaves the zone pattern; otherwise it stays and
                // only its `Zone` goes back to the default.
                if (remove)
                    element.Remove();
                else
                    element.SetAttributeValue("Zone", AppConst.ZoneDefaultValue);
            }
            // A `HashSet` holds at most one null, so this single call makes sure no reset receives
            // a null ID.
            ptnIds.Remove(null);
            foreach (var ptnId in ptnIds)
            {
                ResetZonePatternTag(ptnId, ptnremove, false);
            }

            //----------------------------------------------
            // 制御出力パターン
            //----------------------------------------------
            elements = Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/ControlOutputPattern/VX[@ID='" + unitId + "']").ToArray();
            // Cleared so that zone pattern IDs are not passed to the control output reset.
            ptnIds.Clear();
            foreach (var element in elements)
            {
                ptnIds.Add(element.Parent?.Attribute("ID")?.Value);

                // Same choice as for zone patterns: delete the row, or keep it with `No` set back
                // to the default.
                if (remove)
                    element.Remove();
                else
                    element.SetAttributeValue("No", AppConst.COutDefaultValue);
            }
            ptnIds.Remove(null);
            foreach (var ptnId in ptnIds)
            {
                ResetControlOutputPatternTag(ptnId, ptnremove);
            }

            // 基本パターン
            elements = Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern/InputSource[@Kind='" + AppConst.InputSourceKind_AnalogIn + "']/Analog[@UnitID='" + unitId + "']").Select(e => e.Parent).ToArray();
            // `elements` here holds the `InputSource` parents of the matched `Analog` nodes. The
            // whole input source is deleted whatever `remove` says, and its parent is the base
            // pattern whose ID is collected.
            ptnIds.Clear();
            foreach (var element in elements)
            {
                ptnIds.Add(element.Parent?.Attribute("ID")?.Value);
                element.Remove();  // ★IDは詰めない
            }
            elements = Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern/InputSource[@Kind='" + AppConst.InputSourceKind_RmAux + "']/RM[@VX-UnitID='" + unitId + "']").Select(e => e.Parent).ToArray();
            foreach (var element in elements)
            {
                // RM AUX sources are matched on `VX-UnitID` and removed in the same way as analog
                // ones.
                ptnIds.Add(element.Parent?.Attribute("ID")?.Value);
                element.Remove();
            }
            elements = Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern/InputSource/VX[@ID='" + unitId + "']").ToArray();
            foreach (var element in elements)
            {
                // Here the match is the `VX` node itself, so the pattern sits two levels up, and
                // only that node is removed while its `InputSource` stays.
                ptnIds.Add(element.Parent?.Parent?.Attribute("ID")?.Value);
                element.Remove();
            }
            ptnIds.Remove(null);
            foreach (var ptnId in ptnIds)
            {
                // Unlike the other pattern resets, the base pattern reset takes no `ptnremove`.
                ResetBasePatternTag(ptnId);
            }

            // 一般放送パターン
            elements = Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/InputSource[@Kind='" + AppConst.InputSourceKind_AnalogIn + "']/Analog[@UnitID='" + unitId + "']").ToArray();
            // General broadcast entries are never deleted, even with `remove`. Their unit
            // references become `NoItem`, and the owning pattern (two levels up) is marked
            // `UnUse`.
            ptnIds.Clear();
            foreach (var element in elements)
            {
                ptnIds.Add(element.Parent?.Parent?.Attribute("ID")?.Value);
                element.SetAttributeValue("UnitID", AppConst.NoItem);
                element.SetAttributeValue("Channel", AppConst.NoItem);  // NoItemが正しい（初期状態）
                element.Parent?.Parent?.SetAttributeValue("Enable", AppConst.UnUse);
            }
            elements = Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/InputSource[@Kind='" + AppConst.InputSourceKind_RmAux + "']/RM[@VX-UnitID='" + unitId + "']").ToArray();
            foreach (var element in elements)
            {
                ptnIds.Add(element.Parent?.Parent?.Attribute("ID")?.Value);
                // RM inputs lose both their VX and RM unit IDs.
                element.SetAttributeValue("VX-UnitID", AppConst.NoItem);
                element.SetAttributeValue("RM-UnitID", AppConst.NoItem);
                element.Parent?.Parent?.SetAttributeValue("Enable", AppConst.UnUse);
            }
            elements = Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/OutputTarget[@Kind='" + AppConst.OutputTargetKind_Zone + "']/Zone[@UnitID='" + unitId + "']").ToArray();
            foreach (var element in elements)
            {
                // Zone outputs of this unit are cleared in the same way, which disables the
                // pattern.
                ptnIds.Add(element.Parent?.Parent?.Attribute("ID")?.Value);
                element.SetAttributeValue("UnitID", AppConst.NoItem);  // NoItemが正しい（初期状態）
                element.SetAttributeValue("Zone", AppConst.NoItem);
                element.Parent?.Parent?.SetAttributeValue("Enable", AppConst.UnUse);
            }
            ptnIds.Remove(null);
            foreach (var ptnId in ptnIds)
            {
                // Each affected general broadcast pattern is reset once, with `ptnremove` passed
                // through.
                ResetGeneralBroadcastPatternTag(ptnId, ptnremove, false);
            }

            // 緊急放送パターン
            foreach (var so in Vxd.EmergencyBroadcastPattern.Values.SelectMany(x => x.Phases.Values.Select(y => y.Output).Where(y => y?.Zone != null && y.Zone.UnitID.ToString() == unitId)))
                so.Zone.Initialize();

            //----------------------------------------------------
            // 故障パターン
            //----------------------------------------------------
            ptnIds.Clear();

            // Only VX unit failure entries that hold this unit are cleared. Entries for
            // other units are left as they are.
            foreach (var x in Vxd.FailurePattern.Values.Select(x => x.VXUnitFailure).Where(x => x?[(byte)vxId] == true))
            {
                // The pattern is recorded for its tag reset, and then this unit's VX failure flag
                // is cleared.
                ptnIds.Add(x.ID.ToString());
                x[(byte)vxId] = false;  // VXユニット故障
            }
            // This unit's valid RM unit failure entry is reinitialized; so are its amp, zone,
            // control input and isolate failures below.
            foreach (var x in Vxd.FailurePattern.Values.Select(x => x.RMUnitFailure[vxId]).Where(x => x?.IsValid == true))
            {
                // Only entries with `IsValid` true are touched; a null entry fails the `?.` check
                // and is skipped.
                ptnIds.Add(x.PatternID.ToString());
                x.Initialize();  // RMユニット故障
            }
            foreach (var x in Vxd.FailurePattern.Values.Select(x => x.AmpFailure[vxId]).Where(x => x?.IsValid == true))
            {
                ptnIds.Add(x.PatternID.ToString());
                x.Initialize();  // アンプ故障
            }
            foreach (var x in Vxd.FailurePattern.Values.Select(x => x.ZoneFailure[vxId]).Where(x => x?.IsValid == true))
            {
                ptnIds.Add(x.PatternID.ToString());
                x.Initialize();  // ゾーン故障
            }
            foreach (var x in Vxd.FailurePattern.Values.Select(x => x.ControlInputFailure[vxId]).Where(x => x?.IsValid == true))
            {
                ptnIds.Add(x.PatternID.ToString());
                x.Initialize();  // 制御入力監視故障
            }
            foreach (var x in Vxd.FailurePattern.Values.Select(x => x.IsolateFailure[vxId]).Where(x => x?.IsValid == true))
            {
                ptnIds.Add(x.PatternID.ToString());
                x.Initialize();   // 増設機器分断故障
            }
            // Extension failures of this unit are reinitialized in every failure pattern.
            foreach (var x in Vxd.FailurePattern.Values.SelectMany(x => x.ExtFauilures).Where(x => x?.UnitID == vxId))
            {
                // Extension failures are matched on their own `UnitID` across every entry of every
                // pattern, not through the index used above.
                ptnIds.Add(x.PatternID.ToString());
                x.Initialize();  // 拡張ユニット故障
            }
            // The IDs here come from `ToString`, so no null is expected; the call only matches the
            // other sections.
            ptnIds.Remove(null);
            foreach (var ptnId in ptnIds)
            {
                // Each failure pattern that had any of the entries above is reset once.
                ResetFailurePatternTag(ptnId, false);
            }

            // イベント
            Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + AppConst.UnitType_VX + "' and @ID='" + unitId + "']").Remove();

            {
                // Each string is an XPath predicate that matches event `Content` whose `Function`
                // and Data fields point at this unit. Which Data field holds the unit differs by
                // function.
                var fmts = new List<string>();
                fmts.Add("@Function='" + AppConst.EvFuncRmPreliminarySelUnit + "' and @Data1='" + unitId + "'");
                fmts.Add("@Function='" + AppConst.EvFuncRmPageBgmStart + "' and (@Data1='" + AppConst.RmpageType_AnalogIn + "' or @Data1='" + AppConst.RmpageType_AUX + "') and @Data2='" + unitId + "'");
                // Emergency warning signals refer to the unit through `Data3`, and only when
                // `Data2` is the zone kind.
                fmts.Add("@Function='" + AppConst.EvFuncEmgWarningSignal + "' and @Data2='" + AppConst.EventPatternKind_Zone + "' and @Data3='" + unitId + "'");
                fmts.Add("@Function='" + AppConst.EvFuncRmStateMonitor + "' and @Data1='" + unitId + "'");
                fmts.Add("@Function='" + AppConst.EvFuncRmVoiceMonitor + "' and @Data1='" + unitId + "'");
                fmts.Add("@Function='" + AppConst.EvFuncRmControlInput + "' and @Data1='" + unitId + "'");
                fmts.Add("@Function='" + AppConst.EvFuncZoneVolumeReduce + "' and @Data1='" + unitId + "' and @Data3='" + AppConst.EventPatternKind_Zone + "'");
                fmts.Add("@Function='" + AppConst.EvFuncZoneVolumeAdjust + "' and @Data1='" + unitId + "' and @Data3='" + AppConst.EventPatternKind_Zone + "'");
                fmts.Add("@Function='" + AppConst.EvFuncInputVolumeReduce + "' and @Data3='" + unitId + "'");
                fmts.Add("@Function='" + AppConst.EvFuncInputVolumeAdjust + "' and @Data3='" + unitId + "'");
                fmts.Add("@Function='" + AppConst.EvFuncVolumeInput + "' and @Data1='" + unitId + "'");
                fmts.Add("@Function='" + AppConst.EvFuncVolumeOutput + "' and @Data1='" + AppConst.EventPatternKind_Zone + "' and @Data2='" + unitId + "'");
                // Volume output appears twice: in zone form the unit is in `Data2`, and in pattern
                // form it is in `Data3`.
                fmts.Add("@Function='" + AppConst.EvFuncVolumeOutput + "' and @Data1='" + AppConst.EventPatternKind_Pattern + "' and @Data3='" + unitId + "'");
                // Zone numbers carry the unit in their high byte, so the range is [`vxId`<<8,
                // (`vxId`+1)<<8). For unit 3 that is 768 to 1023. XPath 1.0 `>=` and `<` compare
                // these values as numbers.
                foreach (var disableEvTgt in Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/Event/NetrowrkUnitEvent/ZoneMonitorSetting[@VxZone>='{0}' and @VxZone<'{1}']", vxId << 8, (vxId + 1) << 8)))
                {
                    // Matching zone monitor settings are kept, and only `VxZone` is set to
                    // `NoItem`.
                    disableEvTgt.SetAttributeValue("VxZone", AppConst.NoItem);
                }
                {
                    // These are the sound numbers of the unit's analog inputs from
                    // `AudioInputRangeStart` to `AudioInputRangeEnd`. An emergency warning whose
                    // `Data1` falls in that range also refers to this unit.
                    var soundNo = SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, vxId, (ushort)AppConst.AudioInputRangeStart);
                    var soundNoEnd = SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, vxId, (ushort)AppConst.AudioInputRangeEnd);
                    fmts.Add(string.Format("@Function='{0}' and @Data1>='{1}' and @Data1<='{2}'", AppConst.EvFuncEmgWarningSignal, soundNo, soundNoEnd));
                    foreach (var fmt in fmts)
                    {
                        // Each predicate is applied to five `Content` locations. Matches are not
                        // deleted but overwritten, so the `Content` elements stay in place.
                        foreach (var disableEvTgt in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[" + fmt + "]")
                                                         .Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[" + fmt + "]"))
                                                         .Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[" + fmt + "]"))
                                                         .Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/CTEvent/VolumeEvent/Content[" + fmt + "]"))
                                                         .Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[" + fmt + "]")))
                        {
                            // Every function attribute is overwritten, so nothing from the old
                            // event is left active.
                            disableEvTgt.SetAttributeValue("Function", AppConst.EvFuncUnused);
                            disableEvTgt.SetAttributeValue("Mode", AppConst.DisableV);
                            disableEvTgt.SetAttributeValue("ControlOutput", AppConst.NoItem);
                            disableEvTgt.SetAttributeValue("Data1", AppConst.DisableV);
                            disableEvTgt.SetAttributeValue("Data2", AppConst.DisableV);
                            disableEvTgt.SetAttributeValue("Data3", AppConst.DisableV);
                            disableEvTgt.SetAttributeValue("Data4", AppConst.DisableV);
                        }
                    }

                    // ユニット毎の音声入力設定
                    Xdoc.XPathSelectElements("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']").Remove();
                    // Zone-kind VOX settings keep the unit in the high byte of `Zone`: 773 >> 8 =
                    // 3. With the fallback `int.MaxValue`, 2147483647 >> 8 = 8388607, which is
                    // above any `ushort` `vxId`, so the fallback never matches.
                    foreach (var voxEvTgt in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/SoundSetting/InputSetting/VOX[@PatternKind='" + AppConst.EventPatternKind_Zone + "']"))
                    {
                        if (AttrToInt(voxEvTgt, "Zone", int.MaxValue) >> 8 == vxId)
                        {
                            // The VOX setting is kept but detached: the kind becomes none and
                            // `Zone` becomes 0.
                            voxEvTgt.SetAttributeValue("PatternKind", AppConst.EventPatternKind_None);
                            voxEvTgt.SetAttributeValue("Zone", 0);
                        }
                    }

                    // The unit's `UnmeasuredAncCh` entry is dropped as the last step.
                    UnmeasuredAncCh.Remove(vxId);
                }
            }
        }

        // 引数のユニットを持った、ネットワークユニットイベントを削除する
        public void ResetNwUnitTag(string unitId)
        {
            // An empty ID leaves the document unchanged.
            if (string.IsNullOrEmpty(unitId)) return;

            // Every network unit event whose `ID` equals `unitId` is removed; none are only
            // disabled.
            Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/NetrowrkUnitEvent[@ID='" + unitId + "']").Remove();
        }
    }
}
#endregion
