/*
 * Converts between input-source and zone-destination enums and their XML attribute strings, and
 * answers which units, zones, inputs and patterns count as valid or in use in the configuration
 * held by an XDocMan (an XML tree plus its Vxd object model) and in VXP recent-system data. The
 * check-string helpers share one convention: the rightmost character is index 0, so item i sits at
 * Length - 1 - i, and each string starts from an AppConst default before single characters are
 * flipped. The pattern filters use the same convention to clear the bits of unused or attenuator
 * zones before comparing a mask with its default. Each method with an optional XDocMan or VXP
 * falls back to the shared singleton, so the same queries can run against another document. Sets
 * and dictionaries that a Valid* method depends on are built when it is called, while its Where
 * predicates and orderings run only when the returned sequence is enumerated.
 */
using DataClass;
using DataClass.vxd;
using DataClass.vxp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// Stateless helpers: every method is static and reads only the documents it is given or the
    /// singletons, so nothing is cached between calls.
    /// </summary>
    public static class PatternUtility
    {
        /********************************
         * xml value 和 程式常數互轉
         **********************************/
        public static String eInputSourceKindToXmlValue(eInputSourceKind kind, SettingMode mode, String defValue = "")
        {
            // Each kind maps to exactly one string, and any kind not listed here, including
            // eUnknown, returns defValue unchanged.
            switch (kind)
            {
                case eInputSourceKind.eSource_Ev:
                    // Ev is written only in Normal mode. In any other mode the caller's default is
                    // returned.
                    return mode == SettingMode.Normal ? AppConst.InputSourceKind_Ev : defValue;

                case eInputSourceKind.eSource_AnalogIn:
                    return AppConst.InputSourceKind_AnalogIn;

                case eInputSourceKind.eSource_RmAux:
                    return AppConst.InputSourceKind_RmAux;

                case eInputSourceKind.eSource_NwUnit:
                    return AppConst.InputSourceKind_NwUnit;

                // The Chime string is the same literal that XmlValueToeInputSourceKind tests for,
                // so the two directions agree for this kind.
                case eInputSourceKind.eSource_Chime:
                    return ((Byte)2).ToString();

                default:
                    { return defValue; }
            }
        }
        /// <summary>
        /// Inverse of eInputSourceKindToXmlValue and tried in the same order; a null or
        /// unrecognised string returns defValue.
        /// </summary>
        public static eInputSourceKind XmlValueToeInputSourceKind(String kind, SettingMode mode, eInputSourceKind defValue = eInputSourceKind.eUnknown)
        {
            // Ev is recognised only in Normal mode. Otherwise the value falls through to the later
            // checks and usually ends at defValue.
            if(mode == SettingMode.Normal && kind == AppConst.InputSourceKind_Ev)
            {
                return eInputSourceKind.eSource_Ev;
            }
            else if (kind == AppConst.InputSourceKind_AnalogIn)
            {
                return eInputSourceKind.eSource_AnalogIn;
            }
            else if (kind == AppConst.InputSourceKind_RmAux)
            {
                return eInputSourceKind.eSource_RmAux;
            }
            else if(kind == AppConst.InputSourceKind_NwUnit)
            {
                return eInputSourceKind.eSource_NwUnit;
            }
            else if(kind == ((Byte)2).ToString())
            {
                return eInputSourceKind.eSource_Chime;
            }
            else
            {
                return defValue;
            }
        }
        /// <summary>
        /// Unlisted kinds, including eUnknown, yield defValue, which is an empty string unless the
        /// caller gives one.
        /// </summary>
        public static String eZoneDestinationKindToXmlValue(eZoneDestinationKind kind, String defValue = "")
        {
            switch (kind)
            {
                case eZoneDestinationKind.ePattern:
                    return AppConst.OutputTargetKind_ZonePattern;

                case eZoneDestinationKind.eZone:
                    return AppConst.OutputTargetKind_Zone;

                case eZoneDestinationKind.eNwUnit:
                    return AppConst.OutputTargetKind_NwUnit;

                default:
                    { return defValue; }
            }
        }
        /// <summary>
        /// Exact, case-sensitive string comparison; null or any other text returns defValue.
        /// </summary>
        public static eZoneDestinationKind XmlValueToeZoneDestinationKind(String kind, eZoneDestinationKind defValue = eZoneDestinationKind.eUnknown)
        {
            if(kind == AppConst.OutputTargetKind_ZonePattern)
            {
                return eZoneDestinationKind.ePattern;
            }
            else if(kind == AppConst.OutputTargetKind_Zone)
            {
                return eZoneDestinationKind.eZone;
            }
            else if(kind == AppConst.OutputTargetKind_NwUnit)
            {
                return eZoneDestinationKind.eNwUnit;
            }
            else
            {
                return defValue;
            }
        }
        /********************************
         * 數字檢核
         **********************************/
        public static Boolean IsInt(String s)
        {
            Int32 v;
            return Int32.TryParse(s, out v);
        }
        /********************************
         * 依dataset 取得checkbox 查核陣列
         **********************************/
        public static String GetAllCheckZone(Boolean vx, String unitId, XDocMan xdoc = null)
        {
            // Same fallback as everywhere else in this class: an omitted document means the shared
            // singleton.
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            // vx picks which unit element name is queried under UnitConfig, so one helper serves
            // both unit types.
            String model = vx ? AppConst.VXUnitVXModel : AppConst.VXUnitNWModel;
            StringBuilder allCheck = new StringBuilder(AppConst.ZoneDefaultValue);
            // The XPath keeps only AudioOutput elements whose SpeakerLineUse is not UnUse; IDs
            // that cannot be placed in the string, such as negative ones or a result of
            // Int32.MaxValue, are dropped by the range filter.
            foreach (Int32 i in xdoc.GetAttrs($"{XDocMan.XPathVX3000System}/SystemPreset/UnitConfig/{model}[@ID='{unitId}']/AudioOutput[@{AppConst.AudioOutputAttrSpeakerLineUse}!='{AppConst.UnUse}']/@ID")
                .Select(e => XDocMan.StringToInt(e, Int32.MaxValue)).Where(e => e >= 0 && e < allCheck.Length))
            {
                // Example: with a 16-character default and ID 3, the character at 16 - 1 - 3 = 12
                // is set, i.e. the fourth from the right.
                allCheck[allCheck.Length - 1 - i] = '1';
            }
            return allCheck.ToString();
        }
        /// <summary>
        /// Marks every ControlInput ID of the given VX unit in a copy of the default control-input
        /// string; only the VX unit element name is searched.
        /// </summary>
        public static String GetAllCheckCIn(String unitId, XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            StringBuilder allCheck = new StringBuilder(AppConst.CInDefaultValue);
            foreach (Int32 i in xdoc.GetAttrs($"{XDocMan.XPathVX3000System}/SystemPreset/UnitConfig/{AppConst.VXUnitVXModel}[@ID='{unitId}']/ControlInput/@ID")
                .Select(e => XDocMan.StringToInt(e, Int32.MaxValue)).Where(e => e >= 0 && e < allCheck.Length))
            {
                // Same right-to-left placement as GetAllCheckZone: ID 0 lands in the last
                // character.
                allCheck[allCheck.Length - 1 - i] = '1';
            }
            return allCheck.ToString();
        }
        /// <summary>
        /// Returns a pair: Item1 is the control-output check string, Item2 the RM check string. If
        /// the unit is not found, both come back as their unmodified defaults.
        /// </summary>
        public static Tuple<String, String> GetAllCheckControlOutput(String unitId, XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            StringBuilder allCheck = new StringBuilder(AppConst.COutDefaultValue);
            StringBuilder rmAllCheck = new StringBuilder(AppConst.COutRmDefaultValue);
            // All later steps read from this one unit element; a null result skips them.
            XElement xeVx = xdoc.XVX3000Unit(unitId);

            if (xeVx != null)
            {
                // "Use" 及其他
                foreach (Int32 i in xeVx.XPathSelectElements($"./{AppConst.ControlOutputTag}")
                    .Select(e => XDocMan.StringToInt(e.Attribute(Cst.ID)?.Value, Int32.MaxValue))
                    .Where(e => e >= 0 && e < allCheck.Length))
                {
                    // First pass marks every configured control output; the model-specific passes
                    // below can only clear bits again, so order matters.
                    allCheck[allCheck.Length - 1 - i] = '1';
                }
                // A 3004 unit gets A/B-zone handling; every other model uses one bit per audio
                // output.
                if (xeVx.Attribute(Cst.Model)?.Value == AppConst.VXModel_3004)
                {
                    // Individual use means each output's A and B lines are mapped separately, with
                    // the interleaved positions computed below.
                    if (xeVx.Attribute(AppConst.VXUnitLineHowToUseAttr)?.Value == AppConst.UseAsIndividual)
                    {
                        // Audio Output 的 SpeakerLineUse ==1, AttenuatorUse "Use" 者
                        foreach (Int32 i in xeVx.XPathSelectElements($"./{AppConst.AudioOutputTag}" +
                            $"[@{AppConst.AudioOutputAttrSpeakerLineUse}='1' and @{AppConst.AudioOutputAttrSpeakerAttenuatorUse}='{AppConst.Use}']")
                            .Select(e => XDocMan.StringToInt(e.Attribute(Cst.ID)?.Value, Int32.MaxValue))
                            .Where(e => e >= 0 && (2 * e + 1) < allCheck.Length))
                        {
                            // Interleaved position: 2 * (i % 4) + i / 4, so IDs 0, 4, 1, 5 map to
                            // 0, 1, 2, 3 and ID 5 clears the character at Length - 1 - 3.
                            Int32 idx = allCheck.Length - 1 - (2 * (i % 4) + i / 4); // 前後相反
                            allCheck[idx] = '0';
                        }
                        // Audio Output 的 SpeakerLineUse Use 及 LineInterlock Use
                        foreach (Int32 i in xeVx.XPathSelectElements($"./{AppConst.AudioOutputTag}" +
                            $"[@{AppConst.AudioOutputAttrSpeakerLineUse}='{AppConst.Use}' and @{AppConst.AudioOutputAttrLineInterlock}='{AppConst.Use}']")
                            .Select(e => XDocMan.StringToInt(e.Attribute(Cst.ID)?.Value, Int32.MaxValue))
                            .Where(e => e >= 0 && (2 * e + 1) < allCheck.Length))
                        {
                            // Same interleaving as above, shifted by COutGeneralPortRangeStart so
                            // the cleared bit falls in the general-port part of the string.
                            Int32 idx = allCheck.Length - 1 - (AppConst.COutGeneralPortRangeStart + (2 * (i % 4) + i / 4)); // 前後相反
                            allCheck[idx] = '0';
                        }
                    }
                    else
                    {
                        // Audio Output 的 SpeakerLineUse ==1, AttenuatorUse "Use" 者
                        foreach (Int32 i in xeVx.XPathSelectElements($"./{AppConst.AudioOutputTag}" +
                            $"[@{AppConst.AudioOutputAttrSpeakerLineUse}='1' and @{AppConst.AudioOutputAttrSpeakerAttenuatorUse}='{AppConst.Use}']")
                            .Select(e => XDocMan.StringToInt(e.Attribute(Cst.ID)?.Value, Int32.MaxValue))
                            .Where(e => e >= 0 && (2 * e + 1) < allCheck.Length))
                        {
                            // Non-individual 3004: output i owns bits 2i and 2i + 1; e.g. i = 3
                            // clears positions 6 and 7, idx and the character left of it.
                            Int32 idx = allCheck.Length - 1 - (2 * i);   //前後相反
                            allCheck[idx] = '0';
                            allCheck[idx - 1] = '0';
                        }
                        // Audio Output 的 SpeakerLineUse ==2, AttenuatorUse "Use" 者
                        foreach (Int32 i in xeVx.XPathSelectElements($"./{AppConst.AudioOutputTag}" +
                            $"[@{AppConst.AudioOutputAttrSpeakerLineUse}='2' and @{AppConst.AudioOutputAttrSpeakerAttenuatorUse}='{AppConst.Use}']")
                            .Select(e => XDocMan.StringToInt(e.Attribute(Cst.ID)?.Value, Int32.MaxValue))
                            .Where(e => e >= 0 && (2 * e + 1) < allCheck.Length))
                        {
                            // SpeakerLineUse '2' clears only bit 2i, leaving 2i + 1 set; i = 3
                            // clears position 6 only.
                            Int32 idx = allCheck.Length - 1 - (2 * i);   //前後相反
                            allCheck[idx] = '0';
                        }
                        // Audio Output 的 SpeakerLineUse "使用" 及 LineInterlock Use
                        foreach (Int32 i in xeVx.XPathSelectElements($"./{AppConst.AudioOutputTag}" +
                            $"[@{AppConst.AudioOutputAttrSpeakerLineUse}='{AppConst.Use}' and @{AppConst.AudioOutputAttrLineInterlock}='{AppConst.Use}']")
                            .Select(e => XDocMan.StringToInt(e.Attribute(Cst.ID)?.Value, Int32.MaxValue))
                            .Where(e => e >= 0 && (2 * e + 1) < allCheck.Length))
                        {
                            // Interlocked outputs clear the pair 2i and 2i + 1 in the general-port
                            // range, offset by COutGeneralPortRangeStart.
                            Int32 idx = allCheck.Length - 1 - (AppConst.COutGeneralPortRangeStart + (2 * i));   //前後相反
                            allCheck[idx] = '0';
                            allCheck[idx - 1] = '0';
                        }
                        // Audio Output 的 SpeakerLineUse "A Zone" 及 LineInterlock Use
                        foreach (Int32 i in xeVx.XPathSelectElements($"./{AppConst.AudioOutputTag}" +
                            $"[@{AppConst.AudioOutputAttrSpeakerLineUse}='{AppConst.UseAZone}' and @{AppConst.AudioOutputAttrLineInterlock}='{AppConst.Use}']")
                            .Select(e => XDocMan.StringToInt(e.Attribute(Cst.ID)?.Value, Int32.MaxValue))
                            .Where(e => e >= 0 && (2 * e + 1) < allCheck.Length))
                        {
                            // For the A-zone setting only the first bit of the pair is cleared,
                            // matching getVxZoneOption, which adds only 2i for UseAZone.
                            Int32 idx = allCheck.Length - 1 - (AppConst.COutGeneralPortRangeStart + (2 * i));   // 前後相反
                            allCheck[idx] = '0';
                        }
                    }
                }
                else
                {
                    // Other models: output i owns a single bit, cleared when the output is in use
                    // and its attenuator is enabled.
                    foreach (Int32 i in xeVx.XPathSelectElements($"./{AppConst.AudioOutputTag}" +
                        $"[@{AppConst.AudioOutputAttrSpeakerLineUse}!='{AppConst.UnUse}' and @{AppConst.AudioOutputAttrSpeakerAttenuatorUse}='{AppConst.Use}']")
                        .Select(e => XDocMan.StringToInt(e.Attribute(Cst.ID)?.Value, Int32.MaxValue))
                        .Where(e => e >= 0 && e < allCheck.Length))
                    {
                        allCheck[allCheck.Length - 1 - i] = '0';
                    }

                    // Only the 3008 also clears interlocked outputs, one bit per output, offset
                    // into the general-port range.
                    if (xeVx.Attribute(Cst.Model)?.Value == AppConst.VXModel_3008)
                    {
                        foreach (Int32 i in xeVx.XPathSelectElements($"./{AppConst.AudioOutputTag}" +
                            $"[@{AppConst.AudioOutputAttrSpeakerLineUse}!='{AppConst.UnUse}' and @{AppConst.AudioOutputAttrLineInterlock}='{AppConst.Use}']")
                            .Select(e => XDocMan.StringToInt(e.Attribute(Cst.ID)?.Value, Int32.MaxValue))
                            .Where(e => e >= 0 && e < allCheck.Length))
                        {
                            Int32 idx = allCheck.Length - 1 - (AppConst.COutGeneralPortRangeStart + i);
                            allCheck[idx] = '0';
                        }
                    }
                }

                // RM bits are independent of the control-output string: each RM child of the model
                // RM500 with an in-range ID is marked; a missing ID gives Int32.MinValue and is
                // dropped.
                foreach (Int32 i in xeVx.Elements(AppConst.RMUnitTag)
                    .Where(x => x.Attribute(Cst.Model)?.Value == AppConst.RmModel_500)
                    .Select(x => DefaultElement.XeToInt(x, AppConst.IDAttr, Int32.MinValue))
                    .Where(x => x >= 0 && x < rmAllCheck.Length))
                {
                    rmAllCheck[rmAllCheck.Length - 1 - i] = '1';
                }
            }

            return Tuple.Create(allCheck.ToString(), rmAllCheck.ToString());
        }
        /// <summary>
        /// Builds, per VX unit ID, the set of AudioOutput indices matching the XPath predicate in
        /// condition. With abZone set, a 3004's IDs are doubled into A/B positions. Units with no
        /// matches get no entry, so callers test with ContainsKey.
        /// </summary>
        private static Dictionary<String, HashSet<Int32>> getVxZoneOption(String condition, Boolean abZone, XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            Dictionary<String, HashSet<Int32>> dic = new Dictionary<String, HashSet<Int32>>();
            // 搜尋vx
            foreach (XElement vx in xdoc.Xdoc.XPathSelectElements($"{XDocMan.XPathVX3000System}/SystemPreset/UnitConfig/{AppConst.VXUnitVXModel}"))
            {
                // 3004
                Boolean is3004 = vx.Attribute(Cst.Model)?.Value == AppConst.VXModel_3004;
                // 搜尋zone
                HashSet<Int32> values = new HashSet<Int32>();
                // condition is spliced into the XPath predicate as given, so it must be a complete
                // boolean XPath expression.
                foreach (XElement zone in vx.XPathSelectElements($"./{AppConst.AudioOutputTag}[{condition}]"))
                {
                    Int32 i;
                    // AudioOutput elements whose ID is missing or not an integer are skipped.
                    if (Int32.TryParse(zone.Attribute(Cst.ID)?.Value, out i))
                    {
                        if (abZone && is3004)
                        {
                            // zone 值需x2(1~8轉1~16)
                            i = 2 * i;
                            values.Add(i);
                            // Example: ID 3 adds 6 and, unless the line use is UseAZone, also 7.
                            if(zone.Attribute(AppConst.AudioOutputAttrSpeakerLineUse)?.Value != AppConst.UseAZone)
                            {
                                values.Add(i + 1);
                            }
                        }
                        else
                        {
                            values.Add(i);
                        }
                    }
                }
                if (values.Any())
                {
                    // Keyed by the unit's ID attribute text, which callers later match against the
                    // ID attribute of a pattern's VX child.
                    dic[vx.Attribute(Cst.ID)?.Value] = values;
                }
            }
            return dic;
        }
        /// <summary>
        /// Zones whose SpeakerLineUse is UnUse, at plain indices with no A/B doubling;
        /// ValidZonePattern clears these bits before testing a pattern.
        /// </summary>
        public static Dictionary<String, HashSet<Int32>> GetUnusedZone(XDocMan xdoc = null)
        {
            return getVxZoneOption($"@{AppConst.AudioOutputAttrSpeakerLineUse}='{AppConst.UnUse}'", false, xdoc);
        }
        /// <summary>
        /// In-use outputs with the attenuator enabled, doubled to A/B positions for 3004 units;
        /// ValidControlOutputPattern clears these bits.
        /// </summary>
        public static Dictionary<String, HashSet<Int32>> GetAttZone(XDocMan xdoc = null)
        {
            return getVxZoneOption($"@{AppConst.AudioOutputAttrSpeakerLineUse}!='{AppConst.UnUse}' and @{AppConst.AudioOutputAttrSpeakerAttenuatorUse}='{AppConst.Use}'", true, xdoc);
        }
        /// <summary>
        /// XPath 1.0 compares attribute strings numerically in relational tests, so only IDs from 0
        /// up to but excluding VXUnitMax pass, and non-numeric IDs fail both tests.
        /// </summary>
        public static IEnumerable<XElement> ValidVxUnit(XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            return xdoc.Xdoc.XPathSelectElements($"{XDocMan.XPathVX3000System}/SystemPreset/UnitConfig/{AppConst.VXUnitVXModel}" +
                    $"[@{AppConst.IDAttr}>='0' and @{AppConst.IDAttr}<'{AppConst.VXUnitMax}']")
                    .OrderBy(p => XDocMan.StringToInt(p.Attribute(AppConst.IDAttr)?.Value, Int32.MaxValue));
        }
        /// <summary>
        /// Keeps only audio inputs that are enabled and whose AnalogInput Bind attribute equals
        /// their own ID; inputs come out grouped by unit in unit-ID order, each group ordered by
        /// input ID.
        /// </summary>
        public static IEnumerable<XElement> ValidVxAudioInput(XDocMan xdoc = null)
        {
            return PatternUtility.ValidVxUnit(xdoc)
                .SelectMany(x => x.XPathSelectElements($"./{AppConst.AudioInputTag}")
                .Where(y =>
                {
                    // A missing ID rejects the input outright instead of matching a missing Bind
                    // value.
                    String audioInputId = y.Attribute(AppConst.IDAttr)?.Value;
                    return audioInputId != null && AppConst.IsAnalogInputUseEnable(y) && audioInputId == y.Element(Cst.AnalogInput)?.Attribute(AppConst.BindAttr)?.Value;
                })
                .OrderBy(y => XDocMan.AttrToInt(y, AppConst.IDAttr, Int32.MaxValue)));
        }
        /// <summary>
        /// Same filter as ValidVxAudioInput, limited to units in the same network area as vxid.
        /// </summary>
        public static IEnumerable<XElement> ValidVxAudioInputNWAreaOnly(String vxid, XDocMan xdoc = null)
        {
            // 分辨出傳出自己network域
            String myArea = (xdoc ?? XDocMan.Instance).XVX3000Unit(vxid, AppConst.VXUnitNetworkAreaIDAttr) ?? AppConst.DefNetworkArea;
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            return xdoc.Xdoc.XPathSelectElements($"{XDocMan.XPathVX3000System}/SystemPreset/UnitConfig/{AppConst.VXUnitVXModel}" +
                    $"[@{AppConst.IDAttr}>='0' and @{AppConst.IDAttr}<'{AppConst.VXUnitMax}']")
                    .Where(x => (x.Attribute(AppConst.VXUnitNetworkAreaIDAttr)?.Value ?? AppConst.DefNetworkArea) == myArea)
                    .OrderBy(p => XDocMan.StringToInt(p.Attribute(AppConst.IDAttr)?.Value, Int32.MaxValue))
                    .SelectMany(x => x.XPathSelectElements($"./{AppConst.AudioInputTag}")
                    .Where(y =>
                    {
                        String audioInputId = y.Attribute(AppConst.IDAttr)?.Value;
                        return audioInputId != null && AppConst.IsAnalogInputUseEnable(y) && audioInputId == y.Element(Cst.AnalogInput)?.Attribute(AppConst.BindAttr)?.Value;
                    })
                    .OrderBy(y => XDocMan.AttrToInt(y, AppConst.IDAttr, Int32.MaxValue)));
        }
        public static IEnumerable<DataClass.vxd.df008A_AudioInputForPM> ValidPmAudioInput(XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            // Flattens the audio inputs of every PM and keeps those not bound, ordered by Key
            // across all PMs.
            return xdoc.Vxd.Pm.SelectMany(x => x.AudioInput.Values)
            .Where(x => !x.IsBinded)
            .OrderBy(x => x.Key);
        }
        public static IEnumerable<XElement> ValidVxZone(XDocMan xdoc = null)
        {
            // Unit order comes from ValidVxUnit; SelectMany keeps it, so zones are grouped per
            // unit.
            return PatternUtility.ValidVxUnit(xdoc)
               .SelectMany(vx =>
               {
                   // Only outputs whose SpeakerLineUse is not UnUse count as zones.
                   IEnumerable<XElement> zone = vx.Elements(AppConst.AudioOutputTag)
                        .Where(x => x.Attribute(AppConst.AudioOutputAttrSpeakerLineUse)?.Value != AppConst.UnUse);
                   if (vx.Attribute(Cst.Model)?.Value == AppConst.VXModel_3004)
                   {
                       if (vx.Attribute(AppConst.VXUnitLineHowToUseAttr)?.Value == AppConst.UseAsIndividual)
                       {
                           // Individual A/B use on a 3004 sorts by ABZoneToIdx instead of the
                           // numeric ID.
                           zone = zone.OrderBy(x => AppConst.ABZoneToIdx(x.Attribute(Cst.ID)?.Value));
                       }
                       else
                       {
                           zone = zone.OrderBy(x => XDocMan.AttrToInt(x, AppConst.IDAttr, Int32.MaxValue));
                       }
                   }
                   else
                   {
                       zone = zone.OrderBy(x => XDocMan.AttrToInt(x, AppConst.IDAttr, Int32.MaxValue));
                   }
                   return zone;
               });
        }
        /// <summary>
        /// Returns zone patterns referenced by the recent system, followed by other patterns that
        /// still target a used zone, all sorted by ID.
        /// </summary>
        public static IEnumerable<XElement> ValidZonePattern(XDocMan xdoc = null, VXP vxp = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            if (vxp == null)
            {
                vxp = VXP.Ins;
            }
            // 取得vxp中相關連的pattern
            HashSet<XElement> rl = new HashSet<XElement>(vxp.RecentSystem?
                .RsZone?.Where(x => x.Value.Any(y => y.Value.RlPatternID != (UInt16)DataConst.NoItem))
                .Select(x =>
                {
                    Boolean b;
                    // The out flag from InitPattern_ZonePattern is discarded; only the returned
                    // element is kept.
                    return xdoc.InitPattern_ZonePattern(x.Key.ToString(), out b);
                }) ?? Enumerable.Empty<XElement>());
            // 取得非指定及未使用zone
            var unused = GetUnusedZone(xdoc);
            return rl.Concat(xdoc.XZonePattern()
                .Where(p =>
                {
                    // Skipping patterns already in rl keeps them from appearing twice in the
                    // concatenation.
                    if (rl.Contains(p))
                    {
                        return false;
                    }
                    Int32 idx = XDocMan.AttrToInt(p, AppConst.IDAttr, Int32.MaxValue);
                    // IDs outside 0 to ZonePatternMax - 1, including missing ones mapped to
                    // Int32.MaxValue, are never listed.
                    if (idx < 0 || idx >= AppConst.ZonePatternMax)
                    {
                        return false;
                    }
                    if (p.Elements(AppConst.VXTag).Any(vx =>
                    {
                        // Padding to ZoneMax lets a short or missing Zone attribute compare
                        // against the full-length default.
                        String zone = (vx.Attribute(AppConst.VXAttrZone)?.Value ?? String.Empty).PadLeft(AppConst.ZoneMax, '0');
                        String id = vx.Attribute(Cst.ID)?.Value;
                        if (unused.ContainsKey(id))
                        {
                            StringBuilder sb = new StringBuilder(zone);
                            Int32 last = zone.Length - 1;
                            foreach (var item in unused[id])
                            {
                                // Clears the bit of each unused zone of that unit; e.g. unused
                                // index 2 clears the character at last - 2.
                                sb[last - item] = '0';
                            }
                            zone = sb.ToString();
                        }
                        // A pattern is kept when any VX child still differs from the default after
                        // unused zones are removed.
                        return zone != AppConst.ZoneDefaultValue;
                    }))
                    {
                        return true;
                    }
                    return false;
                }))
                .OrderBy(p => XDocMan.AttrToInt(p, AppConst.IDAttr, Int32.MaxValue));
        }
        /// <summary>
        /// Like ValidZonePattern but for control-output patterns: a pattern counts if any VX child
        /// sets a PM bit, a bit of an RM500 room on that unit, or a control output not taken by an
        /// attenuator zone.
        /// </summary>
        public static IEnumerable<XElement> ValidControlOutputPattern(XDocMan xdoc = null, VXP vxp = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            if (vxp == null)
            {
                vxp = VXP.Ins;
            }
            // 取得vxp中相關連的pattern
            HashSet<XElement> rl = new HashSet<XElement>(vxp.RecentSystem?
                .RsCout?.Where(x => x.Value.Any(y => y.Value.RlPatternID != (UInt16)DataConst.NoItem))
                .Select(x =>
                {
                    Boolean b;
                    return xdoc.InitPattern_ControlOutputPattern(x.Key.ToString(), out b);
                }) ?? Enumerable.Empty<XElement>());
            // 取得非指定及未使用zone
            var atts = GetAttZone(xdoc);
            // rm500
            Dictionary<String, HashSet<Int32>> rm500 = new Dictionary<String, HashSet<Int32>>();

            return rl.Concat(xdoc.XControlOutputPattern()
                .Where(p =>
                {
                    if (rl.Contains(p))
                    {
                        return false;
                    }
                    Int32 idx = XDocMan.AttrToInt(p, AppConst.IDAttr, Int32.MaxValue);
                    if (idx < 0 || idx >= AppConst.ControlOutputPatternMax)
                    {
                        return false;
                    }
                    if (p.Elements(AppConst.VXTag).Any(vx =>
                    {
                        // 3008 PM & Atts 只關心本身的設定
                        String id = vx.Attribute(Cst.ID)?.Value;
                        // The PM check applies only when the unit has a PM; any PM bit differing
                        // from the default keeps the pattern at once.
                        if (xdoc.Vxd.Vx[(UInt16)XDocMan.StringToInt(id, Int32.MaxValue)]?.Pm != null)
                        {
                            String pm = (vx.Attribute(AppConst.VXAttrPMNo)?.Value ?? String.Empty).PadLeft((Int32)DataConst.MaxPmCout, '0');
                            if (pm != AppConst.COutPmDefaultValue)
                            {
                                return true;
                            }
                        }
                        // rm500
                        // 為避免依vx一個一個計算，查出來的持久主義
                        if(!rm500.TryGetValue(id, out var roomIdxs))
                        {
                            // Looked up once per VX ID, then reused for every later pattern naming
                            // the same unit.
                            roomIdxs = new HashSet<Int32>(xdoc.XRMUnit(id)
                                        .Where(x => x.Attribute(Cst.Model)?.Value == AppConst.RmModel_500)
                                        .Select(x => DefaultElement.XeToInt(x, AppConst.IDAttr, Int32.MinValue)));
                            rm500[id] = roomIdxs;
                        }
                        // Padded to MaxRm so index max - i always exists for room i.
                        var roomSts = (vx.Attribute(AppConst.VXAttrRMNo)?.Value ?? String.Empty).PadLeft((Int32)DataConst.MaxRm, '0').ToCharArray();
                        for(Int32 i = 0; i < roomSts.Length; i++)
                        {
                            Int32 max = roomSts.Length - 1;
                            if(roomSts[max - i] != '0')
                            {
                                // Room bits for rooms that are not RM500 units of this VX are
                                // cleared before the comparison.
                                if(!roomIdxs.Contains(i))
                                {
                                    roomSts[max - i] = '0';
                                }
                            }
                        }
                        // Any remaining RM500 room bit keeps the pattern.
                        if(new String(roomSts) != AppConst.COutRmDefaultValue)
                        {
                            return true;
                        }
                        // one bit
                        String zone = (vx.Attribute(AppConst.VXAttrControlOutputNo)?.Value ?? String.Empty).PadLeft(AppConst.COutMax, '0');
                        if (atts.ContainsKey(id))
                        {
                            StringBuilder sb = new StringBuilder(zone);
                            Int32 last = zone.Length - 1;
                            foreach (var item in atts[id])
                            {
                                sb[last - item] = '0';
                            }
                            zone = sb.ToString();
                        }
                        // Otherwise this VX child counts only if control outputs remain set after
                        // the attenuator bits are cleared.
                        return zone != AppConst.COutDefaultValue;
                    }))
                    {
                        return true;
                    }
                    return false;
                }))
                .OrderBy(p => XDocMan.AttrToInt(p, AppConst.IDAttr, Int32.MaxValue));
        }
        /// <summary>
        /// A base pattern counts when its ID is an integer and at least one InputSource/VX child
        /// has a padded Zone mask that differs from ZoneDefaultValue.
        /// </summary>
        public static IEnumerable<XElement> ValidBasePattern(XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            return xdoc.Xdoc.XPathSelectElements($"{XDocMan.XPathVX3000System}/SystemPreset/Pattern/{AppConst.BasePatternTag}")
                .Where(p => PatternUtility.IsInt(p.Attribute(AppConst.IDAttr)?.Value) &&
                p.XPathSelectElements($"./{AppConst.InputSourceTag}/{AppConst.VXTag}")
                .FirstOrDefault(vx => (vx.Attribute(AppConst.VXAttrZone)?.Value ?? String.Empty).PadLeft(AppConst.ZoneMax, '0') != AppConst.ZoneDefaultValue) != null)
                .OrderBy(p => XDocMan.StringToInt(p.Attribute(AppConst.IDAttr)?.Value, Int32.MaxValue));
        }
        public static IEnumerable<XElement> ValidPagePattern(XDocMan xdoc = null, AudioSource? source = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            // Page patterns need an integer ID and GBEnable set to Use.
            var src = xdoc.XGeneralBroadcastPattern()
                .Where(p => PatternUtility.IsInt(p.Attribute(AppConst.IDAttr)?.Value) &&
                p.Attribute(AppConst.GBEnable)?.Value == AppConst.Use);
            if(source != null)
            {
                // The optional source is compared as the decimal text of its Byte value against
                // the Kind attribute of the pattern's input source.
                String Src = ((Byte)source.Value).ToString();
                src = src.Where(x => x.Element(AppConst.GBInputSourceTag)?.Attribute(AppConst.InputSourceAttrKind)?.Value == Src);
            }
            return src.OrderBy(p => XDocMan.StringToInt(p.Attribute(AppConst.IDAttr)?.Value, Int32.MaxValue));
        }
        public static IEnumerable<DataClass.vxd.df0045_EmergencySequence> ValidEmergencySequence(XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            // Only sequences flagged IsValid, ordered by ID.
            return xdoc.Vxd.EmergencySequence.Values
                .Where(p => p.IsValid)
                .OrderBy(p => p.ID);
        }

        public static IEnumerable<DataClass.vxd.df0047_EmergencyBroadcastPattern> ValidEmergencyBroadcastPattern(XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            // Same rule as ValidEmergencySequence, applied to emergency broadcast patterns.
            return xdoc.Vxd.EmergencyBroadcastPattern.Values
                .Where(p => p.IsValid)
                .OrderBy(p => p.ID);
        }
        public static IEnumerable<DataClass.vxd.df004D_FailurePattern> ValidFailurePattern(XDocMan xdoc = null, VXP vxp = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            if (vxp == null)
            {
                vxp = VXP.Ins;
            }
            // 取得vxp中相關連的pattern
            HashSet<DataClass.vxd.df004D_FailurePattern> rl = new HashSet<DataClass.vxd.df004D_FailurePattern>(vxp.RecentSystem?
                .RsFailure?.Where(x => x.Value.Any(y => y.Value.RlPatternID != (UInt16)DataConst.NoItem &&
                    vxp.Systems[y.Value.RlSystemID]?.Vxd?.SystemPreset?.Failure?.DetectEnable == Use.Use))
                .Select(x => xdoc.Vxd.aFailurePattern(x.Key))
                .Where(x => x != null) ?? Enumerable.Empty<DataClass.vxd.df004D_FailurePattern>());
            // Recent-system patterns are concatenated with every IsValid pattern and the whole
            // result is sorted by ID.
            return rl.Concat(xdoc.Vxd.FailurePattern.Values
                .Where(x => x.IsValid))
                .OrderBy(p => p.ID);
        }
        public static IEnumerable<XElement> ValidMailRecipient(XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            // Inclusive ID range from MailRecipientIDRangeStart to MailRecipientIDRangeEnd, using
            // XPath numeric comparison.
            return xdoc.Xdoc.XPathSelectElements($"{AppConst.RecipientXPath}[@{AppConst.IDAttr}>='{AppConst.MailRecipientIDRangeStart}' and @{AppConst.IDAttr}<='{AppConst.MailRecipientIDRangeEnd}']")
                .Where(x => 
                {
                    var address = x.Element(AppConst.RecipientAddressTag)?.Attribute(AppConst.MailAddressAddressAttr)?.Value;
                    // A recipient without an address, or whose address equals Cryptgraphy.Empty,
                    // is left out.
                    if(String.IsNullOrEmpty(address) || address == MelraRel.Utility.Cryptgraphy.Empty)
                    {
                        return false;
                    }
                    return true;
                })
                .OrderBy(x => XDocMan.AttrToInt(x, AppConst.IDAttr, Int32.MaxValue));
        }
        public static IEnumerable<XElement> ValidMailingList(XDocMan xdoc = null)
        {
            if (xdoc == null)
            {
                xdoc = XDocMan.Instance;
            }
            // IDs from 0 up to but excluding MailRecipientIDCount; the recipient attribute must
            // exist, be non-empty and differ from MLRecipientDefault.
            return xdoc.Xdoc.XPathSelectElements($"{AppConst.MailingListXPath}[@{AppConst.IDAttr}>='0' and @{AppConst.IDAttr}<'{AppConst.MailRecipientIDCount}' and @{AppConst.MLRecipientAttr} and @{AppConst.MLRecipientAttr}!='' and @{AppConst.MLRecipientAttr}!='{AppConst.MLRecipientDefault}']")
                .OrderBy(x => XDocMan.AttrToInt(x, AppConst.IDAttr, Int32.MaxValue));
        }
    }
}
