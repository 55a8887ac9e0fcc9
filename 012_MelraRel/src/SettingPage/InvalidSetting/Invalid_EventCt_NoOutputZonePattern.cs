/*
 * Flags CT event contents whose zone-pattern reference does not fit the system, using one of two
 * rules chosen by Vxd.IsNetworkAreaEnable. With network areas enabled, a preliminary pattern
 * selection must only use zones on units in the event unit's area. An analog-input emergency
 * warning signal must reach at least one of its zones, either in the source's own area or through
 * the input's unicast areas. Otherwise the reference must simply be one of the IDs from
 * PatternUtility.ValidZonePattern. Both paths feed one invalid list, which is sorted by event
 * position and handed back through tar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using ResourceServiceLib.Properties;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel.SettingPage.InvalidSetting
{
    internal class Invalid_EventCt_NoOutputZonePattern : Invalid_EventCtSuper
    {
        public Invalid_EventCt_NoOutputZonePattern(XDocMan vxd, VXP vxp) : base(vxd, vxp)
        {
        }

        public override InvalidType Type => InvalidType.COMBINE;

        public override string Description => Resources.UiInvalid_Content_Event_InvalidZonePattern;

        /// <summary>
        /// With any true, the method stops at the first hit. Exceptions are swallowed and yield
        /// false with tar null.
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                List<XElement> invalid = new List<XElement>();

                if (Vxd.IsNetworkAreaEnable)
                {
                    // 拡張ver.

                    var events = Vxd.XVXEvent(UnitType.VX).ToArray();

                    // キーイベント、ボリュームイベントの各出力コンテンツ
                    var contPath = Vxd.XVXEvent(UnitType.VX).Elements("CTEvent").Elements("KeyEvent").Elements("Content");
                    // ユニットIDからエリア
                    var areaMap = Vxd.XVX3000Unit().ToMap(x => x.Attribute("ID")?.Value,
                        x => x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea);
                    // areaMap maps each unit ID to its NetworkAreaID, or to
                    // AppConst.DefNetworkArea when the unit has none. Only key-event contents are
                    // checked in this branch.
                    foreach (XElement test in contPath.Where(x => x.Attribute("Function")?.Value == AppConst.EvFuncRmPreliminarySelPattern))
                    {
                        // The chain runs Content, KeyEvent, CTEvent, VXEvent, so vxid is the ID of
                        // the unit that owns the event, and sameArea lists every unit ID sharing
                        // that unit's area.
                        var vxid = test.Parent?.Parent?.Parent?.Attribute("ID")?.Value;
                        var sameArea = areaMap.Where(x => x.Value == areaMap[vxid]).Select(x => x.Key);

                        // Only VX entries whose Zone differs from the default count as used, and
                        // every used unit must be in sameArea. Example: the event is on unit 1,
                        // units 1 and 2 are in area A and unit 3 is in B; a pattern using units 2
                        // and 3 is flagged because 3 lies outside A. A pattern with no used
                        // entries passes, since All is true on an empty sequence.
                        if (!Vxd.XZonePatternVX(test.Attribute("Data1")?.Value).Where(x => (x.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue).All(x => sameArea.Contains(x.Attribute("ID")?.Value)))
                        {
                            invalid.Add(test);
                            if (any && invalid.Any()) goto abort;
                        }
                    }
                    // The warning-signal pass is skipped once the first pass has recorded a hit in
                    // any mode.
                    if (!any || !invalid.Any())
                    {
                        foreach (XElement test in contPath.Where(x => x.Attribute("Function")?.Value == AppConst.EvFuncEmgWarningSignal && x.Attribute("Data2")?.Value == AppConst.EventPatternKind_Pattern))
                        {
                            // Data1 is decoded as a sound number. Only analog-input sources are
                            // checked, with param[0] used as the source unit ID and param[1] as
                            // its audio input ID.
                            SoundNo.FromNo((test.Attribute("Data1")?.Value).ToValue<ushort>(ushort.MaxValue), out var kind, out var param);
                            if (kind == AppConst.InputSourceKind_AnalogIn)
                            {
                                var target = Vxd.XZonePatternVX(test.Attribute("Data3")?.Value).Where(x => (x.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue).Select(y => y.Attribute("ID")?.Value).ToArray(); ;
                                // The warning passes when at least one target zone lies in the
                                // source unit's area. Areas are compared as whole strings.
                                if (!target.Any(x => string.Equals(areaMap[param[0]], areaMap[x])))
                                {
                                    // This is the fallback when no target zone is in the source's
                                    // own area. If the mapped input exists and is set for unicast,
                                    // the warning passes when its per-area flag, indexed by a
                                    // target zone's area number, is set for any target. An empty
                                    // target list falls through to here and is flagged.
                                    ushort ainId = DataClass.vxd.df008A_AudioInputForPM.FromAinID(param[1].ToValue<ushort>(ushort.MaxValue));
                                    if (ainId != ushort.MaxValue)
                                    {
                                        var ana = Vxd.Vxd.Vx[param[0].ToValue<ushort>(ushort.MaxValue)]?.Pm?.AudioInput[ainId]?.AnalogInput;
                                        if (ana?.ForUnicast == Use.Use)
                                        {
                                            if (target.Any(x => ana[(byte)areaMap[x].ToValue<ushort>(ushort.MaxValue)]))
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                    invalid.Add(test);
                                    // break only leaves this loop, which then reaches abort
                                    // directly.
                                    if (any && invalid.Any()) break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // V2互換（標準ver.）

                    var cPath = "Data1";
                    // Each entry pairs a Content predicate with the attribute holding the
                    // zone-pattern ID: Data3 for the emergency signal, Data2 for the volume
                    // output, and Data1 otherwise.
                    Tuple<string, string>[] cond = new Tuple<string, string>[]
                    {
                        // Fire 発生
                        new Tuple<string, string>($"@Function='{AppConst.EvFuncRmPreliminarySelPattern}'", cPath),

                        // 緊急放送
                        new Tuple<string, string>($"@Function='{AppConst.EvFuncEmgWarningSignal}' and @Data2='{AppConst.EventPatternKind_Pattern}'", "Data3"),

                        // ゾーンボリューム設定（増・減）
                        new Tuple<string, string>($"@Function='{AppConst.EvFuncZoneVolumeReduce}' and @Data3='{AppConst.EventPatternKind_Pattern}'", cPath),
                        new Tuple<string, string>($"@Function='{AppConst.EvFuncZoneVolumeAdjust}' and @Data3='{AppConst.EventPatternKind_Pattern}'", cPath),

                        // ボリュームスライダ出力
                        new Tuple<string, string>($"@Function='{AppConst.EvFuncVolumeOutput}' and @Data1='{AppConst.EventPatternKind_Pattern}'", "Data2"),
                    };
                    HashSet<string> hash
                        = new HashSet<string>(PatternUtility.ValidZonePattern(Vxd, Vxp)
                            .Select(x => x.Attribute("ID")?.Value));
                    foreach (var c in cond)
                    {
                        // Both key-event and volume-event contents are searched. Unlike the
                        // control-output check, no NoItem value is skipped, so any reference
                        // outside the valid set is flagged.
                        var tests = Vxd.Xdoc.XPathSelectElements(
                                        $"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{c.Item1}]")
                                    .Concat(Vxd.Xdoc.XPathSelectElements(
                                        $"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/VolumeEvent/Content[{c.Item1}]"));
                        foreach (var e in tests)
                        {
                            var val = e.Attribute(c.Item2)?.Value;

                            if (!hash.Contains(val))
                            {
                                invalid.Add(e);
                                if (any && invalid.Any()) goto abort;
                            }
                        }
                    }

                }

            abort:
                if (invalid.Any())
                {
                    // This sort uses the VXEvent ID three levels up, then the CTEvent ID, then the
                    // KeyEvent or VolumeEvent ID, so results are grouped by owning unit first.
                    tar
                        // ドキュメントエレメントから見た位置（イベント番号（VXイベント < CTイベント < キーイベント、ボリュームイベント))
                        = invalid
                            .OrderBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue))
                            .ThenBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue))
                            .ThenBy(e => XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue));

                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
