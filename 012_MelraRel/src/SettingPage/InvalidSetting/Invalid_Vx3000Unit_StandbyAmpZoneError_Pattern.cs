/*
 * Reports pattern entries that use a particular zone of VX-3004 units whose UseStandbyAMP
 * attribute equals AppConst.Use, and lets the user jump to the offending pattern. createCheckList
 * scans four pattern kinds per unit: zone, base, general broadcast and emergency. It returns a
 * dictionary keyed by eKind whose lists hold the matching XElements, which is the shape
 * CastedTarget casts Targets back to. constructContent turns each element into a three-column
 * Detail row, reading the pattern number from an ancestor whose depth depends on the kind. It
 * stores [kind, raw pattern number] in CorrectInfo, and jumpPage uses that pair to pick a tab and
 * select the pattern.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Controls;
using MelraRel;
using ResourceServiceLib.Properties;
using DataClass;
using DataClass.vxd;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 待機アンプとしてのゾーン接点エラー　→　パターン設定
    ///  【チェック対象】
    ///     ・ゾーンパターン
    ///     ・ベースパターン
    ///     ・一般放送パターン（ゾーン）
    ///     ・緊急放送パターン
    ///  【エラー条件】
    ///     ・VX-3004でUseStandbyAMPが１
    ///     ・機器情報．ゾーン表示情報設定フラグが１（４文字目が１）
    ///     ・ゾーンパターン、ベースパターン、一般放送パターン、緊急放送パターンにVX-3004の共通接点ゾーン（１０ゾーン）が含まれている
    /// </summary>
    class Invalid_Vx3000Unit_StandbyAmpZoneError_Pattern : InvalidSetting
    {
        public Invalid_Vx3000Unit_StandbyAmpZoneError_Pattern(XDocMan vxd) : base(vxd)
        {
        }

        /// <summary>
        /// The kind keys the target dictionary and is stored as the first element of CorrectInfo,
        /// which lets jumpPage choose the tab and pattern control.
        /// </summary>
        protected enum eKind
        {
            eZonePattern
            ,eBasePattern
            ,ePagePattern
            ,eEmgPattern
        }

        /// <summary>
        /// This yields null when Targets holds anything other than a Dictionary&lt;eKind,
        /// List&lt;XElement&gt;&gt;, and in that case constructContent produces an empty list.
        /// </summary>
        protected Dictionary<eKind, List<XElement>> CastedTarget
        {
            get { return Targets as Dictionary<eKind, List<XElement>>; }
        }

        public override InvalidType Type
        {
            get { return InvalidType.VXD; }
        }
        public override WindowCommandParam PanelType
        {
            get { return WindowCommandParam.patternSetting; }
        }
        public override string Description
        {
            get { return Resources.UiInvalid_Content_StandbyAmpZoneError; }
        }

        protected override void constructHeader()
        {
            // There are three columns, matching the three-element Content arrays built in
            // constructContent: category label, one-based pattern number and unit name.
            header_ = new string[] {
                Resources.UiMismatch_Display
                ,Resources.UiInvalid_PatternNo
                ,Resources.UiInvalid_UnitID
            };
        }

        protected override void constructContent()
        {
            // The pattern number comes from a different ancestor depth per kind because the
            // matched element sits at a different nesting level: the parent for zone patterns, the
            // grandparent for base and general broadcast, and the great-grandparent for emergency.
            List<Detail> details = new List<Detail>();
            var casted = CastedTarget;
            if (casted != null)
            {
                int patternNo, unitId;
                if (casted.ContainsKey(eKind.eZonePattern))
                {
                    foreach (XElement e in casted[eKind.eZonePattern])
                    {
                        // int.MaxValue is passed as the fallback for a missing ID. The displayed
                        // number is patternNo + 1, so stored ID 4 shows as 5, while CorrectInfo
                        // keeps the raw 4 for jumpPage.
                        patternNo = XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue);
                        unitId = XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
                        details.Add(new Detail()
                        {
                            Content = new object[] { Resources.UiCommon_Zone, patternNo + 1, Vxd.GetVxUnitName(unitId) },
                            CorrectWay = Resources.UiMismatch_Jump,
                            CorrectInfo = new object[] { eKind.eZonePattern, patternNo }
                        });
                    }
                }
                if (casted.ContainsKey(eKind.eBasePattern))
                {
                    foreach (XElement e in casted[eKind.eBasePattern])
                    {
                        patternNo = XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue);
                        unitId = XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
                        details.Add(new Detail()
                        {
                            Content = new object[] { Resources.UiBusinessBroadcast_BasePattern, patternNo + 1, Vxd.GetVxUnitName(unitId) },
                            CorrectWay = Resources.UiMismatch_Jump,
                            CorrectInfo = new object[] { eKind.eBasePattern, patternNo }
                        });
                    }
                }
                if (casted.ContainsKey(eKind.ePagePattern))
                {
                    foreach (XElement e in casted[eKind.ePagePattern])
                    {
                        patternNo = XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue);
                        // General broadcast and emergency entries carry the unit in a UnitID
                        // attribute rather than ID.
                        unitId = XDocMan.StringToInt(e.Attribute("UnitID")?.Value, int.MaxValue);
                        details.Add(new Detail()
                        {
                            Content = new object[] { Resources.UiCommon_GeneralBroadcast, patternNo + 1, Vxd.GetVxUnitName(unitId) },
                            CorrectWay = Resources.UiMismatch_Jump,
                            CorrectInfo = new object[] { eKind.ePagePattern, patternNo }
                        });
                    }
                }
                if (casted.ContainsKey(eKind.eEmgPattern))
                {
                    // Unit IDs already reported are tracked per pattern, so several phases on the
                    // same unit produce one row. For example, two phases of pattern 0 both on unit
                    // 5 give a single row.
                    Dictionary<int, HashSet<int>> patternNoAndUnitIds = new Dictionary<int, HashSet<int>>();
                    foreach (XElement e in casted[eKind.eEmgPattern])
                    {
                        patternNo = XDocMan.StringToInt(e.Parent?.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue);
                        unitId = XDocMan.StringToInt(e.Attribute("UnitID")?.Value, int.MaxValue);
                        if (!patternNoAndUnitIds.ContainsKey(patternNo))
                        {
                            patternNoAndUnitIds[patternNo] = new HashSet<int>();
                        }
                        if (!patternNoAndUnitIds[patternNo].Contains(unitId))
                        {
                            details.Add(new Detail()
                            {
                                Content = new object[] { Resources.UiCommon_EmergencyBroadcast, patternNo + 1, Vxd.GetVxUnitName(unitId) },
                                CorrectWay = Resources.UiMismatch_Jump,
                                CorrectInfo = new object[] { eKind.eEmgPattern, patternNo }
                            });
                            patternNoAndUnitIds[patternNo].Add(unitId);
                        }
                    }
                }
            }
            content_ = details;
        }

        protected override void jumpPage(Detail detail)
        {
            // CorrectInfo is expected to be [eKind, patternNo] as built in constructContent; a
            // null or empty array leaves the page unchanged.
            object[] args = detail?.CorrectInfo as object[];
            if (args == null || !args.Any())
            {
                return;
            }
            // Tab positions are fixed per kind: 0 for zone, 2 for base, 3 for general broadcast
            // and 6 for emergency.
            var tabControl = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_ as TabControl;
            int tabIndex;
            System.Action<string> action;
            switch ((eKind)args[0])
            {
                case eKind.eZonePattern:
                    tabIndex = 0;
                    action = no => ApplicationContext.Instance.MainWindow.patternSetting.zonePattern_?.SetPatternNo(no);
                    break;
                case eKind.eBasePattern:
                    tabIndex = 2;
                    action = no => ApplicationContext.Instance.MainWindow.patternSetting.basePattern_?.SetPatternNo(no);
                    break;
                case eKind.ePagePattern:
                    tabIndex = 3;
                    action = no => ApplicationContext.Instance.MainWindow.patternSetting.pagePattern_?.SetPatternNo(no);
                    break;
                case eKind.eEmgPattern:
                    tabIndex = 6;
                    action = no => ApplicationContext.Instance.MainWindow.patternSetting.emgPattern_?.SetPatternNo(no);
                    break;
                // An unrecognised kind returns before any tab change or base navigation happens.
                default:
                    return;
            }
            if (tabControl != null)
            {
                tabControl.SelectedIndex = tabIndex;
            }
            // The tab is selected before base.jumpPage runs, and the pattern number is applied
            // afterwards as the string form of CorrectInfo[1].
            base.jumpPage(detail);
            if (action != null && args.Count() >= 2)
            {
                action(args[1].ToString());
            }
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            // tar stays null unless a match is found. Any exception is swallowed, and the method
            // then reports false.
            tar = default(object);
            try
            {
                var retObj = new Dictionary<eKind, List<XElement>>();
                // Every kind gets an empty list up front, so later indexing and the final sort
                // never meet a missing key.
                foreach (eKind eKind in System.Enum.GetValues(typeof(eKind)))
                {
                    retObj[eKind] = new List<XElement>();
                }
                bool found = false;
                // The XPath yields the ID attribute of each qualifying VX-3004 unit. Each ID is
                // then searched in the four pattern kinds in turn.
                foreach (var unitId in Vxd.GetAttrs($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@Model='{AppConst.VXModel_3004}' and @UseStandbyAMP='{AppConst.Use}']/@ID"))
                {
                    // ゾーンパターン
                    var list = retObj[eKind.eZonePattern];
                    foreach (var e in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/ZonePattern/VX[@ID='{unitId}']"))
                    {
                        var zone = e.Attribute("Zone")?.Value;
                        // The flag tested is the fourth character from the end of Zone, and
                        // strings of three or fewer characters are skipped. For example,
                        // "00001000" has length 8, so index 4 is checked; it is '1', so the entry
                        // is added.
                        if (zone?.Length > 3 && zone[zone.Length - 1 - 3] == '1')
                        {
                            list.Add(e);
                            // When any is true, the first hit ends the search, so the result only
                            // proves that a match exists. When any is false, every match for every
                            // unit is collected.
                            if (any)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    // Each found check after a kind also breaks the unit loop, so an early hit
                    // skips the remaining kinds and units.
                    if (found)
                    {
                        break;
                    }
                    // ベースパターン
                    list = retObj[eKind.eBasePattern];
                    foreach (var e in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/BasePattern/InputSource/VX[@ID='{unitId}']"))
                    {
                        var zone = e.Attribute("Zone")?.Value;
                        if (zone?.Length > 3 && zone[zone.Length - 1 - 3] == '1')
                        {
                            list.Add(e);
                            if (any)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                    // 一般放送パターン（ゾーン）
                    list = retObj[eKind.ePagePattern];
                    // Only zone-kind output targets on this unit whose Zone attribute is the text
                    // 3 match; the interpolated (3) inserts that literal.
                    foreach (var e in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/OutputTarget[@Kind='{AppConst.OutputTargetKind_Zone}']/Zone[@UnitID='{unitId}' and @Zone='{(3)}']"))
                    {
                        list.Add(e);
                        if (any)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                    // 緊急放送パターン
                    list = retObj[eKind.eEmgPattern];
                    // Emergency patterns come from the parsed object model instead of XPath, and
                    // null patterns or those whose IsValid is false are skipped.
                    var validsPats = from x in Vxd.Vxd.EmergencyBroadcastPattern.Values where x?.IsValid ?? false select x;
                    foreach (df0047_EmergencyBroadcastPattern pat in validsPats)
                    {
                        df0045_EmergencySequence seq = Vxd.Vxd.EmergencySequence[(ushort)pat.Sequence];
                        // Patterns whose sequence lookup yields null are skipped.
                        if (seq != null)
                        {
                            // Phases match when they output to a zone, name the same unit
                            // (compared as text) and use Zone 3. They are visited in ascending
                            // phase ID order.
                            var phases = from p in pat.Phases.Values where p != null && p.Output?.Output == SpeakerOutput.Zone && p.Output?.Zone?.UnitID.ToString() == unitId && p.Output?.Zone?.Zone == 3 orderby p.ID
                                         select p;
                            foreach (df0048_Phase phase in phases)
                            {
                                if (phase.Output.Zone != null)
                                {
                                    // The pattern and phase are serialised, and the phase is
                                    // attached under the pattern element. The reported Zone
                                    // element then sits three levels below the pattern, which is
                                    // where constructContent reads the pattern ID from.
                                    var xPaEP = pat.ToXml(false).FirstOrDefault();
                                    var xPhaseP = phase.ToXml(true).FirstOrDefault();
                                    xPaEP.Add(xPhaseP);
                                    list.Add(xPhaseP.Element("SoundOutput")?.Element("Zone"));
                                    if (any)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }
                // The final sort and the true result happen only when at least one kind has
                // entries; an all-empty search returns false.
                if (retObj.Any(l => l.Value.Any()))
                {
                    // ソート
                    retObj[eKind.eZonePattern] = retObj[eKind.eZonePattern].OrderBy(e => e.Parent?.Attribute("ID")?.Value).ThenBy(e => e.Attribute("ID")?.Value).ToList();
                    retObj[eKind.eBasePattern] = retObj[eKind.eBasePattern].OrderBy(e => e.Parent?.Parent?.Attribute("ID")?.Value).ThenBy(e => e.Attribute("ID")?.Value).ToList();
                    retObj[eKind.ePagePattern] = retObj[eKind.ePagePattern].OrderBy(e => e.Parent?.Parent?.Attribute("ID")?.Value).ThenBy(e => e.Attribute("UnitID")?.Value).ToList();
                    retObj[eKind.eEmgPattern] = retObj[eKind.eEmgPattern].OrderBy(e => e.Parent?.Parent?.Parent?.Attribute("ID")?.Value).ThenBy(e => e.Attribute("UnitID")?.Value).ToList();
                    tar = retObj;
                    return true;
                }
            }
            catch { }
            return false;
        }
    }
}
