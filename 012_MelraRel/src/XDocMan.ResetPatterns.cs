/*
 * Clears stale references whenever a control-output, base, general-broadcast or emergency-sequence
 * pattern ends up empty or disabled. Each method first trims the pattern itself, in the XML preset
 * (Xdoc) or in the in-memory model (Vxd). It then clears the palette events, VOX inputs and other
 * patterns that point at the pattern's ID. Cascades go through ResetFailurePatternTag and
 * ResetEmergencyBroadcastPatternTag, so one call can reset dependants in turn. Matching compares
 * the pattern ID as a string against event attributes, so the string forms in Xdoc and in Vxd must
 * agree.
 */
using ClassLibrary;
using DataClass;
using Log;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel
{
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {
        #region public
        /// <summary>
        /// Resets every control-output pattern whose VX entries all hold default numbers, or only
        /// the one whose ID is patternId. It then removes every reference to that pattern number
        /// from other patterns, events, VOX inputs and all systems. With remove set, the pattern
        /// element itself is also deleted.
        /// </summary>
        public void ResetControlOutputPatternTag(string patternId, bool remove = false)
        {
            // For patternId "5" the path gains [@ID='5']. The Where keeps a pattern only if it has
            // no VX child with a non-default output, PM or RM number, so a pattern with no VX
            // children at all also qualifies. ToArray fixes the set before the loop body starts
            // removing VX children and, with remove set, whole pattern elements.
            foreach (var pattern in Xdoc.XPathSelectElements(
                $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Pattern}/{XDef.ControlOutputPattern}" +
                    (patternId == null ? string.Empty : $"[@{XDef.Pattern_ID}='{patternId}']")
                ).Where(e => e.XPathSelectElement($"./{XDef.VX}[@{XDef.ControlOutput_No}!='{AppConst.COutDefaultValue}' or @{XDef.ControlOutput_PMNo}!='{AppConst.COutPmDefaultValue}' or @{XDef.ControlOutput_RMNo}!='{AppConst.COutRmDefaultValue}']") == null).ToArray()
                )
            {
                var no = pattern.Attribute(XDef.Pattern_ID)?.Value;
                // An ID that is missing, not numeric, or beyond the ushort range skips the pattern
                // completely, so it is neither cleaned nor removed.
                if (!string.IsNullOrEmpty(no) && ushort.TryParse(no, out var noInt))
                {
                    var system = VXP.Ins.RecentSystem;
                    if (system != null)
                    {
                        // The RsCout entry for this pattern number is checked. If it is null, the
                        // result is null rather than true, and the reset goes ahead. If any entry
                        // still carries a related pattern ID, the whole pattern is left as it is,
                        // even when remove is set.
                        var rsRlPatternId = system.RsCout[noInt]?.Any(x => x.Value.RlPatternID != DataConst.NoItem);
                        if (rsRlPatternId == true)
                        {
                            // 関連事項のタブに設定中のため何もしない
                            continue;
                        }
                    }

                    // OutputPatternを使用している場合
                    pattern.XPathSelectElements($"./{XDef.VX}").Remove();

                    // Vxd: 階段啓示パターン 出力パターン
                    foreach (var phase in Vxd.EmergencyBroadcastPattern.Values.SelectMany(ebp => ebp.Phases.Values).Where(ph => ph.ControlOutput == noInt))
                    {
                        // This resets the control output only of the phases in the emergency
                        // broadcast patterns that refer to this pattern number.
                        phase.ControlOutput = (short)DataConst.NoItem;
                    }

                    // Vxd: 相互啓示パターン
                    var xips = Xdoc.XPathSelectElement(
                           $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Pattern}/{XDef.InterlockingEmergencyModePattern}[@{XDef.InterlockingEmergencyModePattern_COutPattern}='{no}']");
                    // XPathSelectElement returns only the first interlocking pattern whose
                    // output-pattern attribute equals this ID. That element's function is switched
                    // off and its link set to NoItem.
                    if (xips != null)
                    {
                        xips.SetAttributeValue(XDef.InterlockingEmergencyModePattern_FunctionEnable, AppConst.UnUse);
                        xips.SetAttributeValue(XDef.InterlockingEmergencyModePattern_COutPattern, AppConst.NoItem);
                    }

                    // Vxd: 異常パターン
                    var pIdList = new HashSet<string>();
                    // Failure-pattern IDs are collected in a set and reset after this walk has
                    // finished. A pattern listed more than once is therefore passed to
                    // ResetFailurePatternTag only once, and none of those calls run while
                    // FailurePattern.Values is being enumerated.
                    foreach (var fp in Vxd.FailurePattern.Values.Where(f => f.StatusOutputTarget == noInt && f.StatusOutputEnable))
                    {
                        pIdList.Add(fp.ID.ToString());  //Addで追加される
                        fp.StatusOutputTarget = (short)DataConst.NoItem;
                    }
                    pIdList.Remove(null);  //ある可能性はあるので、消しておく
                    foreach (var ip in pIdList)
                    {
                        ResetFailurePatternTag(ip);
                    }

                    // パレットイベント
                    foreach (var kind in new string[]
                    {
                    $"@{XDef.VXEvent_Function}='{AppConst.EvFuncRmControlOutput_Pulse}' and @{XDef.VXEvent_Data1}='{no}'" ,
                    $"@{XDef.VXEvent_Function}='{AppConst.EvFuncRmControlOutput_Level}' and @{XDef.VXEvent_Data1}='{no}'",
                    })
                    {
                        //  送り先が現在設定中のコントロール出力パターンの時は変更する
                        foreach (var c in Xdoc.XPathSelectElements(
                           $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kind}]").Concat(
                           Xdoc.XPathSelectElements(
                           $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.RMEvent}/{XDef.KeyEvent}/{XDef.VXEvent_Content}[{kind}]")).Concat(
                           Xdoc.XPathSelectElements(
                           $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.PMEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kind}]")).Concat(
                           Xdoc.XPathSelectElements(
                           $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.CTEvent}/{XDef.KeyEvent}/{XDef.VXEvent_Content}[{kind}]")))
                        {
                            // These events exist only to drive this output pattern, pulse or
                            // level, with the pattern number in Data1. Every field is therefore
                            // returned to the unused state rather than just the reference.
                            c.SetAttributeValue(XDef.VXEvent_Function, AppConst.EvFuncUnused);
                            c.SetAttributeValue(XDef.VXEvent_Mode, AppConst.DisableV);
                            c.SetAttributeValue(XDef.VXEvent_ControlOutput, AppConst.NoItem);
                            c.SetAttributeValue(XDef.VXEvent_Data1, AppConst.DisableV);
                            c.SetAttributeValue(XDef.VXEvent_Data2, AppConst.DisableV);
                            c.SetAttributeValue(XDef.VXEvent_Data3, AppConst.DisableV);
                            c.SetAttributeValue(XDef.VXEvent_Data4, AppConst.DisableV);
                        }
                    }

                    //  送り先が現在設定中のコントロール出力パターンの時は変更する
                    foreach (var kindAndColumn in new Tuple<string, string>[] {
                        new Tuple<string, string>($"@{XDef.VXEvent_Function}='{AppConst.EvFuncRmPreliminarySelPattern}' and @{XDef.VXEvent_ControlOutput}='{no}'" , XDef.VXEvent_ControlOutput),
                        new Tuple<string, string>($"@{XDef.VXEvent_Function}='{AppConst.EvFuncRmPreliminarySelUnit}' and @{XDef.VXEvent_ControlOutput}='{no}'" , XDef.VXEvent_ControlOutput),
                        new Tuple<string, string>($"@{XDef.VXEvent_Function}='{AppConst.EvFuncRmTalk}' and @{XDef.VXEvent_Data2}='{no}'" , XDef.VXEvent_Data2),
                        new Tuple<string, string>($"@{XDef.VXEvent_Function}='{AppConst.EvFuncRmPagePatternStart}' and @{XDef.VXEvent_ControlOutput}='{no}'" , XDef.VXEvent_ControlOutput),
                        new Tuple<string, string>($"@{XDef.VXEvent_Function}='{AppConst.EvFuncPagePatternStart_Level}' and @{XDef.VXEvent_ControlOutput}='{no}'" , XDef.VXEvent_ControlOutput),
                        new Tuple<string, string>($"@{XDef.VXEvent_Function}='{AppConst.EvFuncPagePatternStart_Pulse}' and @{XDef.VXEvent_ControlOutput}='{no}'" , XDef.VXEvent_ControlOutput),
                        new Tuple<string, string>($"@{XDef.VXEvent_Function}='{AppConst.EvFuncBgmStart}' and @{XDef.VXEvent_ControlOutput}='{no}'" , XDef.VXEvent_ControlOutput),
                        new Tuple<string, string>($"@{XDef.VXEvent_Function}='{AppConst.EvFuncEmgRecover}' and @{XDef.VXEvent_ControlOutput}='{no}'" , XDef.VXEvent_ControlOutput),
                        new Tuple<string, string>($"@{XDef.VXEvent_Function}='{AppConst.EvFuncEmgWarningSignal}' and @{XDef.VXEvent_ControlOutput}='{no}'" , XDef.VXEvent_ControlOutput),
                        }) 
                    {
                        // These functions stay valid without the output pattern, so only the
                        // column that holds the pattern number is set to NoItem. That column is
                        // ControlOutput, or Data2 for talk events. The function and its other data
                        // are kept.
                        foreach (var c in Xdoc.XPathSelectElements(
                           $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kindAndColumn.Item1}]").Concat(
                           Xdoc.XPathSelectElements(
                            $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.RMEvent}/{XDef.KeyEvent}/{XDef.VXEvent_Content}[{kindAndColumn.Item1}]")).Concat(
                           Xdoc.XPathSelectElements(
                            $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.PMEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kindAndColumn.Item1}]")).Concat(
                           Xdoc.XPathSelectElements(
                           $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.CTEvent}/{XDef.KeyEvent}/{XDef.VXEvent_Content}[{kindAndColumn.Item1}]")))
                        {
                            c.SetAttributeValue(kindAndColumn.Item2, AppConst.NoItem);
                        }
                    }

                    // settingVox
                    foreach (var input in Xdoc.XPathSelectElements(
                        $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.SoundSetting}/{XDef.InputSetting}/{XDef.VOX}[@{XDef.VOX_ControlOutput}='{no}']"
                        ))
                    {
                        // Any VOX input setting that switched this output pattern loses only that
                        // link.
                        input.SetAttributeValue(XDef.VOX_ControlOutput, AppConst.NoItem);
                    }

                    // 全システム: 他システムと連動アドレス設定を使用しているコントロール出力パターン
                    if( system != null )
                    {
                        // Every system, the current one included, is asked to drop links that
                        // point at this pattern number of the current system. When RecentSystem is
                        // null, this step is skipped.
                        foreach ( var e in VXP.Ins.Systems.Values )
                        {
                            e.UnlinkCoutPattern( (int)DataConst.NoItem, (int)system.ID, (short)noInt );
                        }
                    }

                    if (remove)
                    {
                        // Deletion comes last, after all references are cleared. Without remove,
                        // the element stays in place with its VX children stripped.
                        pattern.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Prunes the input sources of every base pattern, or of the one with patternId. When a
        /// pattern has no usable source left, its BGM-start palette events are cleared. The pattern
        /// element itself is never removed here.
        /// </summary>
        public void ResetBasePatternTag(string patternId = null)
        {
            foreach (var pattern in Xdoc.XPathSelectElements(
                $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Pattern}/{XDef.BasePattern}" +
                    (patternId == null ? string.Empty : $"[@{XDef.Pattern_ID}='{patternId}']")
                    ))
            {
                var hasVal = false;
                foreach (var inpSrc in pattern.XPathSelectElements($"./{XDef.InputSource}").ToArray())
                {
                    var kind = inpSrc.Attribute(XDef.InputSource_Kind)?.Value;
                    // The source kind must match the child element it carries. An Ev kind needs an
                    // Ev child, an analog kind an Analog child, and so on. An unknown kind, or a
                    // kind with the wrong child, gives false.
                    var hasContent =
                        (kind == AppConst.InputSourceKind_Ev && inpSrc.XPathSelectElement($"./{XDef.Ev}") != null) ||
                        (kind == AppConst.InputSourceKind_AnalogIn && inpSrc.XPathSelectElement($"./{XDef.Analog}") != null) ||
                        (kind == AppConst.InputSourceKind_RmAux && inpSrc.XPathSelectElement($"./{XDef.RM}") != null) ||
                        (kind == AppConst.InputSourceKind_NwUnit && inpSrc.XPathSelectElement($"./{XDef.ExtNW}") != null);
                    // XPath's != is false when the Zone attribute is missing, so at least one VX
                    // or ExtNWUnit child must name a zone other than the default. Example: an Ev
                    // source whose VX children all carry the default zone is removed.
                    var hasZone = inpSrc.XPathSelectElement($"./{XDef.VX}[@Zone!='{AppConst.ZoneDefaultValue}']") != null ||
                        inpSrc.XPathSelectElement($"./{XDef.ExtNWUnit}[@Zone!='{AppConst.ZoneDefaultValue}']") != null;
                    if (!hasContent || !hasZone)
                    {
                        // The sources are walked over a snapshot, so removing the current node
                        // here does not cut the walk short and no later sibling is missed.
                        inpSrc.Remove();
                    }
                    else
                    {
                        hasVal = true;
                    }
                }

                // hasVal becomes true as soon as one source survives. Clearing the events happens
                // only when every source of the pattern was removed or there were none.
                if (!hasVal)
                {   //ゾーンを使用しているソースが残っていない
                    var no = pattern.Attribute(XDef.Pattern_ID)?.Value;
                    if (!string.IsNullOrEmpty(no))
                    {
                        // パレットイベント
                        foreach (var kind in new string[]
                        {
                            $"@{XDef.VXEvent_Function}='{AppConst.EvFuncBgmStart}' and @{XDef.VXEvent_Data1}='{no}'"
                        })
                        {
                            // Here BGM-start events refer to the base pattern through Data1, and a
                            // matching event is cleared completely.
                            foreach (var c in Xdoc.XPathSelectElements(
                               $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kind}]").Concat(
                               Xdoc.XPathSelectElements(
                               $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.RMEvent}/{XDef.KeyEvent}/{XDef.VXEvent_Content}[{kind}]")).Concat(
                               Xdoc.XPathSelectElements(
                               $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.PMEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kind}]")).Concat(
                               Xdoc.XPathSelectElements(
                               $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.CTEvent}/{XDef.KeyEvent}/{XDef.VXEvent_Content}[{kind}]")))
                            {
                                c.SetAttributeValue(XDef.VXEvent_Function, AppConst.EvFuncUnused);
                                c.SetAttributeValue(XDef.VXEvent_Mode, AppConst.DisableV);
                                c.SetAttributeValue(XDef.VXEvent_ControlOutput, AppConst.NoItem);
                                c.SetAttributeValue(XDef.VXEvent_Data1, AppConst.DisableV);
                                c.SetAttributeValue(XDef.VXEvent_Data2, AppConst.DisableV);
                                c.SetAttributeValue(XDef.VXEvent_Data3, AppConst.DisableV);
                                c.SetAttributeValue(XDef.VXEvent_Data4, AppConst.DisableV);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disables general-broadcast patterns, trims the chime of any whose input source is
        /// incomplete, and clears the page-start events that point at them. Without force, a
        /// pattern whose Enable is Use is skipped entirely. With force, the named pattern is
        /// disabled first, so it is always handled. The remove flag also deletes each handled
        /// pattern element.
        /// </summary>
        public void ResetGeneralBroadcastPatternTag(string patternId, bool remove = false, bool force=false)
        {
            HashSet<string> idSet = new HashSet<string>();
            // Forcing sets Enable to UnUse before the query below runs. The forced pattern then
            // passes the Enable filter and is processed like any other disabled pattern. Its ID is
            // also queued here, so its events are cleared even if the query does not find it.
            if(force && (patternId != null))
            {
                this.XGeneralBroadcastPattern(patternId)?.SetAttributeValue(XDef.GeneralBroadcastPattern_Enable, AppConst.UnUse);
                idSet.Add(patternId);
            }

            Dictionary<string, KeyValuePair<string, string[]>> tgtsList = null;
            // Patterns with Enable equal to Use, or with no Enable attribute, do not match. Any
            // other value is normalised to UnUse on the next line.
            foreach (var pattern in Xdoc.XPathSelectElements(
                $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Pattern}/{XDef.GeneralBroadcastPattern}[" +
                    (patternId == null ? string.Empty : $"@{XDef.Pattern_ID}='{patternId}' and ") +
                    $"@{XDef.GeneralBroadcastPattern_Enable}!='{AppConst.Use}']"
                    ))
            {
                pattern.SetAttributeValue(XDef.GeneralBroadcastPattern_Enable, AppConst.UnUse);
                if (tgtsList == null)
                {
                    // The table is built once, on the first match. It maps each input-source kind
                    // to the child element that describes the source and to the attributes that
                    // must all be set.
                    tgtsList = new Dictionary<string, KeyValuePair<string, string[]>>
                    {
                        { AppConst.InputSourceKind_Ev, new KeyValuePair<string, string[]>(XDef.Ev, new string[] { XDef.Ev_No }) },
                        { AppConst.InputSourceKind_AnalogIn, new KeyValuePair<string, string[]>(XDef.Analog, new string[] { XDef.Analog_UnitID, XDef.Analog_Channel }) },
                        { AppConst.InputSourceKind_RmAux, new KeyValuePair<string, string[]>(XDef.RM, new string[] { XDef.RM_VX_UnitID, XDef.RM_RM_UnitID }) },
                        { AppConst.InputSourceKind_NwUnit, new KeyValuePair<string, string[]>(XDef.ExtNW, new string[] { XDef.ExtNW_ID, XDef.ExtNW_Channel }) },
                    };
                }

                var srcValOk = false;
                var src = pattern.Element(XDef.InputSource);
                if (null != src && tgtsList.TryGetValue( src.Attribute(XDef.InputSource_Kind)?.Value, out var tgts ))
                {
                    var eSrc = src.Element(tgts.Key);
                    // Example: an AnalogIn source whose Analog element has a UnitID but a Channel
                    // of NoItem, or no Channel, fails. A missing Analog element also fails,
                    // because eSrc is null and every attribute falls back to NoItem.
                    srcValOk = tgts.Value.All( x =>  (eSrc?.Attribute(x)?.Value ?? AppConst.NoItem) != AppConst.NoItem );
                }

                if (!srcValOk)
                {
                    // Only the chime is dropped when the source is incomplete. The pattern stays,
                    // and it is still disabled.
                    pattern.Element(XDef.Chime)?.Remove();
                }

                var gbpId = pattern.Attribute(XDef.Pattern_ID)?.Value;
                if(!string.IsNullOrEmpty(gbpId) )
                {
                    idSet.Add(gbpId);
                }
            }

            // Every collected ID has its page-pattern-start events cleared, whether or not its
            // source was complete. Duplicate IDs from force and from the query are merged by the
            // set.
            foreach (var GbpId in idSet)
            {
                foreach (var kind in new string[]
                {
                    $"@{XDef.VXEvent_Function}='{AppConst.EvFuncRmPagePatternStart}' and @{XDef.VXEvent_Data1}='{GbpId}'",
                    $"@{XDef.VXEvent_Function}='{AppConst.EvFuncPagePatternStart_Level}' and @{XDef.VXEvent_Data1}='{GbpId}'",
                    $"@{XDef.VXEvent_Function}='{AppConst.EvFuncPagePatternStart_Pulse}' and @{XDef.VXEvent_Data1}='{GbpId}'",
                })
                {
                    foreach (var c in Xdoc.XPathSelectElements(
                       $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kind}]").Concat(
                       Xdoc.XPathSelectElements(
                       $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.RMEvent}/{XDef.KeyEvent}/{XDef.VXEvent_Content}[{kind}]")).Concat(
                       Xdoc.XPathSelectElements(
                       $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.PMEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kind}]")).Concat(
                       Xdoc.XPathSelectElements(
                       $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.CTEvent}/{XDef.KeyEvent}/{XDef.VXEvent_Content}[{kind}]")))
                    {
                        c.SetAttributeValue(XDef.VXEvent_Function, AppConst.EvFuncUnused);
                        c.SetAttributeValue(XDef.VXEvent_Mode, AppConst.DisableV);
                        c.SetAttributeValue(XDef.VXEvent_ControlOutput, AppConst.NoItem);
                        c.SetAttributeValue(XDef.VXEvent_Data1, AppConst.DisableV);
                        c.SetAttributeValue(XDef.VXEvent_Data2, AppConst.DisableV);
                        c.SetAttributeValue(XDef.VXEvent_Data3, AppConst.DisableV);
                        c.SetAttributeValue(XDef.VXEvent_Data4, AppConst.DisableV);
                    }
                }

                if (remove)
                {
                    // Removal happens after that ID's events are cleared.
                    this.XGeneralBroadcastPattern(GbpId).Remove();
                }
            }
        }

        /// <summary>
        /// Checks the phases of every emergency sequence, or of the one with patternId. Phases
        /// after the first gap are initialised. A sequence with no phases is emptied and unlinked
        /// from its broadcast patterns and stop events. With nestCheck false, the calls into
        /// ResetEmergencyBroadcastPatternTag are skipped.
        /// </summary>
        public void ResetEmergencySequenceTag(string patternId = null, bool nestCheck = true)
        {
            // The filter compares the ID's string form with patternId, so patternId must be
            // written exactly as ID.ToString() renders it.
            var ss = Vxd.EmergencySequence.Values.Where(x => (patternId == null) || (x?.ID.ToString() == patternId));
            foreach (var eSeq in ss)
            {
                var No = eSeq.ID.ToString();
                if (!string.IsNullOrEmpty(No))
                {
                    // Phases are walked in ID order so the run check below can expect IDs 0, 1, 2
                    // and so on.
                    var phases = eSeq.Phases.Values.OrderBy(x => x?.ID).ToArray();
                    var noCheck = 0;
                    foreach (var phase in phases)
                    {
                        // A phase is kept only while the run is unbroken: its ID equals the next
                        // expected number and it is enabled. Example: with IDs 0, 1 and 3 all
                        // enabled, 0 and 1 are kept and 3 is initialised. If phase 1 is disabled,
                        // phases 1 and 3 are both initialised. After the first break, noCheck
                        // stays at -1 and every later phase is initialised.
                        if ((noCheck != -1) && ((phase.ID == noCheck) && (phase.Enable == Use.Use)))
                        {
                            noCheck += 1;
                        }
                        else
                        {
                            phase.Initialize();
                            noCheck = -1;
                        }
                    }

                    // This query is lazy, so it is evaluated each time it is enumerated below,
                    // against the current Sequence values.
                    var ebPatterns = Vxd.EmergencyBroadcastPattern.Values.Where(x => x?.Sequence.ToString() == No);
                    if (phases.Count() > 0)
                    {
                        if (noCheck == -1)
                        {
                            // After a break, the last phase in ID order is always one of those
                            // just initialised, and its transition time is set to zero.
                            var lastPhase = phases.Last();
                            lastPhase.TransitionMinute = 0;
                            lastPhase.TransitionSecond = 0;
                        }

                        // When the sequence still has phases, each broadcast pattern that uses it
                        // is reset but stays linked to it.
                        if (nestCheck)
                        {
                            foreach (var ebPattern in ebPatterns)
                            {
                                ResetEmergencyBroadcastPatternTag(ebPattern?.ID.ToString());
                            }
                        }
                    }
                    else
                    {
                        // 存在しないフェーズ情報を参照していないか検索
                        eSeq.UseAlternate = Use.Unuse;
                        // A sequence without phases has its alternate and advanced options turned
                        // off.
                        eSeq.AdvancedSetting = Use.Unuse;
                        eSeq.Phases.Clear();
                        foreach (var ebPattern in ebPatterns)
                        {
                            // Each broadcast pattern that used the empty sequence loses both the
                            // link and its phases before it is reset.
                            ebPattern.Sequence = (short)DataConst.NoItem;
                            ebPattern.Phases.Clear();
                            if (nestCheck)
                            {
                                ResetEmergencyBroadcastPatternTag(ebPattern.ID.ToString());
                            }
                        }

                        // パレットイベント
                        foreach (var kind in new string[]
                        {
                                $"@{XDef.VXEvent_Function}='{AppConst.EvFuncEmgSeqStop}' and @{XDef.VXEvent_Data1}='{No}'",
                                $"@{XDef.VXEvent_Function}='{AppConst.EvFuncEmgSeqPhaseStop}' and @{XDef.VXEvent_Data1}='{No}'"
                        })
                        {
                            // Stop and phase-stop events whose Data1 holds this sequence ID are
                            // fully cleared. Only three event groups are searched here, not the CT
                            // key events that the other methods include.
                            foreach (var c in Xdoc.XPathSelectElements(
                               $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kind}]").Concat(
                               Xdoc.XPathSelectElements(
                                   $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.RMEvent}/{XDef.KeyEvent}/{XDef.VXEvent_Content}[{kind}]")).Concat(
                               Xdoc.XPathSelectElements(
                                   $"//{XDef.VX3000System}/{XDef.SystemPreset}/{XDef.Event}/{XDef.VXEvent}/{XDef.PMEvent}/{XDef.ControlInputEvent}/{XDef.VXEvent_Content}[{kind}]")))
                            {
                                c.SetAttributeValue(XDef.VXEvent_Function, AppConst.EvFuncUnused);
                                c.SetAttributeValue(XDef.VXEvent_Mode, AppConst.DisableV);
                                c.SetAttributeValue(XDef.VXEvent_ControlOutput, AppConst.NoItem);
                                c.SetAttributeValue(XDef.VXEvent_Data1, AppConst.DisableV);
                                c.SetAttributeValue(XDef.VXEvent_Data2, AppConst.DisableV);
                                c.SetAttributeValue(XDef.VXEvent_Data3, AppConst.DisableV);
                                c.SetAttributeValue(XDef.VXEvent_Data4, AppConst.DisableV);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
