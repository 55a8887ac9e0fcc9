/*
 * Reads, repairs and reshapes the unit configuration held in the XML document Xdoc, together with
 * the binary-backed Vxd data, for VX-3000 series units. GetZoneType classifies an audio output by
 * looking up the unit, its parent unit and the parent's amplifier models, while getZoneName and
 * getVxUnitType map numbers and model codes to labels and UnitType values. DoNormalization runs
 * over a loaded document: it ensures system preset and priority tags exist, trims standby links,
 * rewrites legacy event attributes, fills missing attributes and optionally runs
 * XDocValidityCheck, raising IsModified or Vxd.IsModified when anything changed. ChangeVxModel
 * swaps a unit element for a fresh default one of another model.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;

using Log;

using DataClass;
using DataClass.vxp;
using DataClass.vxd;

using File = System.IO.File;
using ResourceServiceLib.Properties;
using XDocXPathHelp = System.Xml.XPath.Extensions;
using System.Windows.Controls;

#endregion Using Directives

namespace MelraRel
{
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the zone label for a unit's zone number. Only the 3004 model gets a paired label;
        /// every other model, and a 3004 zone outside 1 to 8, returns the bare number as text.
        /// </summary>
        public static string getZoneName(string modelName, int zoneNo)
        {
            string name = zoneNo.ToString();
            //3004モデル時ゾーンの番号追加　
            if (modelName == AppConst.VXModel_3004)
            {
                // Zones pair up: odd numbers take the A suffix and even ones the B suffix, and the
                // leading digit is (zoneNo + 1) / 2; for example zone 6 gives "3" followed by
                // Resources.UiLog_Contents2_B.
                switch (zoneNo)
                {
                    case 1:
                        name = "1" + Resources.UiLog_Contents2_A;
                        break;
                    case 2:
                        name = "1" + Resources.UiLog_Contents2_B;
                        break;
                    case 3:
                        name = "2" + Resources.UiLog_Contents2_A;
                        break;
                    case 4:
                        name = "2" + Resources.UiLog_Contents2_B;
                        break;
                    case 5:
                        name = "3" + Resources.UiLog_Contents2_A;
                        break;
                    case 6:
                        name = "3" + Resources.UiLog_Contents2_B;
                        break;
                    case 7:
                        name = "4" + Resources.UiLog_Contents2_A;
                        break;
                    case 8:
                        name = "4" + Resources.UiLog_Contents2_B;
                        break;
                }
            }

            return name;
        }

        /// <summary>
        /// マスタユニットの品名（数値の文字列表現）から <see cref="UnitType"/> 形式の値に変換して返す
        /// </summary>
        /// <param name="model">マスタユニットの品名</param>
        /// <returns>変換結果</returns>
        public static UnitType getVxUnitType(string model) => model switch
        {
            "0" => UnitType.eVX3004F,
            "1" => UnitType.eVX3008F,
            "2" => UnitType.eVX3016F,
            _ => XDocMan.UnitType.None,
        };

        /// <summary>
        /// Classifies one audio output of a unit as Disable, Normal, LO or LO_Others. The answer
        /// depends on the unit's Model, on the amplifier models under its parent unit, and for some
        /// models on the LO zone list from GetLoZonesSS.
        /// </summary>
        public ZoneTypeKind GetZoneType(string vxid, string aout)
        {
            var eVx = XVX3000Unit(vxid);
            // A non-numeric aout, or a unit ID with no VX-3000Unit element, ends here as Disable.
            if (!int.TryParse(aout, out var aoutNo) || eVx == null)
            {
                return ZoneTypeKind.Disable;
            }

            // A unit without ExtendedParentID is its own parent.
            var parentId = eVx.Attribute("ExtendedParentID")?.Value ?? vxid;
            var eParent = XVX3000Unit(parentId);
            // Maps amplifier ID to Model for each DAUnit of the parent, leaving out the standby
            // amplifier and any DAUnit lacking an ID or a Model; if the parent element is missing,
            // the map stays null.
            var ampModels = eParent == null ? null : DataClass.Utility.ToMap(eParent.Elements("DAUnit")
                    .Where(x => x.Attribute("ID")?.Value != AppConst.StandbyAmpID)
                    .Select(x => new { id = x.Attribute("ID")?.Value, model = x.Attribute("Model")?.Value })
                    .Where(x => x.id != null && x.model != null),
                x => x.id, x => x.model);
            // With no parent or no usable amplifier, every output is Disable whatever the model.
            if (ampModels == null || ampModels.Count == 0)
            {
                return ZoneTypeKind.Disable;
            }

            var model = eVx.Attribute("Model")?.Value;
            if (model == AppConst.VXModel_3004)
            {
                // Outputs at or above the B range start fold back onto the same amplifier numbers
                // as the low range, and amplifier IDs are one-based: if the B range starts at S,
                // output 0 and output S both give amp ID "1", and output S + 1 gives "2".
                var ampId = (1 + (aoutNo >= AppConst.AudioOutputRangeStart_Vx3004B ? aoutNo - AppConst.AudioOutputRangeStart_Vx3004B : aoutNo)).ToString();
                var ampModel = ampModels[ampId];
                if (ampModel == null)
                {
                    return ZoneTypeKind.Disable;
                }
                // An LO amplifier makes the low-range output LO and the matching B-range output
                // LO_Others; any other amplifier model gives Normal.
                if (ampModel == AppConst.AMPModel_300LO)
                {
                    return aoutNo >= AppConst.AudioOutputRangeStart_Vx3004B ? ZoneTypeKind.LO_Others : ZoneTypeKind.LO;
                }
                return ZoneTypeKind.Normal;
            }

            if (model == AppConst.VXModel_3016)
            {
                // Two-bus mode applies only to a unit that is its own parent and whose VX-3016F
                // child has Use2BusMode equal to Use; outputs then map by range to amplifier "1"
                // or "2", and anything outside both ranges is Disable.
                if (parentId == vxid && eVx.Element("VX-3016F")?.Attribute("Use2BusMode")?.Value == AppConst.Use)
                {
                    string ampId;
                    int loZoneCh;
                    if (aoutNo >= AppConst.AudioOutputRangeStart_Vx30162Bus_Amp1 && aoutNo <= AppConst.AudioOutputRangeEnd_Vx30162Bus_Amp1)
                    {
                        ampId = 1.ToString();
                        loZoneCh = AppConst.Vx3016_LoZone_Ch1;
                    }
                    else if (aoutNo >= AppConst.AudioOutputRangeStart_Vx30162Bus_Amp2 && aoutNo <= AppConst.AudioOutputRangeEnd_Vx30162Bus_Amp2)
                    {
                        ampId = 2.ToString();
                        loZoneCh = AppConst.Vx3016_LoZone_Ch2;
                    }
                    else
                    {
                        return ZoneTypeKind.Disable;
                    }

                    var ampModel = ampModels[ampId];
                    if (ampModel == null)
                    {
                        return ZoneTypeKind.Disable;
                    }
                    // On an LO amplifier only the single LO zone channel of that range is usable;
                    // every other output in the range becomes Disable rather than Normal.
                    if (ampModel == AppConst.AMPModel_300LO)
                    {
                        return aoutNo != loZoneCh ? ZoneTypeKind.Disable : ZoneTypeKind.LO;
                    }
                    return ZoneTypeKind.Normal;
                }

                // Outside two-bus mode the 3016 is strict: once any amplifier of the parent is LO,
                // an output counts only if GetLoZonesSS, asked for the parent with an empty AmpCh
                // array, lists it under this unit's ID; otherwise it is Disable.
                if (ampModels.Values.Contains(AppConst.AMPModel_300LO))
                {
                    if (!GetLoZonesSS(parentId, new AmpCh[0]).TryGetValue(vxid, out var loZones) || !loZones.Contains(aoutNo))
                    {
                        return ZoneTypeKind.Disable;
                    }
                    return ZoneTypeKind.LO;
                }
                return ZoneTypeKind.Normal;
            }

            // Every other model is lenient: an output listed in the LO zones is LO, an unlisted
            // one is LO_Others when every amplifier is LO, and Normal when at least one amplifier
            // has another model.
            if (ampModels.Values.Contains(AppConst.AMPModel_300LO))
            {
                if (GetLoZonesSS(parentId, new AmpCh[0]).TryGetValue(vxid, out var loZonesSS) && loZonesSS.Contains(aoutNo))
                {
                    return ZoneTypeKind.LO;
                }
                if (!ampModels.Values.Any(x => x != AppConst.AMPModel_300LO))
                {
                    return ZoneTypeKind.LO_Others;
                }
                return ZoneTypeKind.Normal;
            }

            // With no LO amplifier at all, any numeric output of a found unit is Normal.
            return ZoneTypeKind.Normal;
        }

        public static bool IsBinaryFile(string path) => Binary.IsBinaryFile(path);

        /// <summary>
        /// Loads the binary file into a scratch XDocMan first, so a failed load returns false and
        /// leaves this instance's document untouched; on success the scratch document is
        /// version-checked and handed to SetDoc together with its Vxd.
        /// </summary>
        public bool BinLoad(string path, bool modeCheck)
        {
            var wk = new XDocMan();
            if (!new Binary(wk).BinLoad(path))
            {
                return false;
            }
            wk.checkVersion(wk.Xdoc);

            // The modified flag is read before SetDoc and written back to the scratch Vxd
            // afterwards only when it was true, so a set flag survives whatever SetDoc does to it;
            // a false flag is not forced back.
            var tmpIsModified = wk.Vxd.IsModified;
            SetDoc(wk.Xdoc, modeCheck, wk.Vxd);
            if (tmpIsModified)
            {
                wk.Vxd.IsModified = tmpIsModified;
            }
            return true;
        }

        public void BinSave(string path)
        {
            new Binary(this).BinSave(path);
        }

        /// <summary>
        /// Brings a loaded document into its expected shape. Returns false only when
        /// InitSystemPreset gives null, before any other step; otherwise it returns true, and
        /// callers learn of changes through IsModified and Vxd.IsModified, which this method only
        /// ever raises.
        /// </summary>
        public bool DoNormalization(bool validate = true)
        {
            bool fChange;
            if (InitSystemPreset(out _) == null)
            {
                return false;
            }

            // Ensures a priority control entry for every priority number in the inclusive range
            // from PriorityValueRangeStart to PriorityValueRangeEnd.
            for (int no = AppConst.PriorityValueRangeStart; no <= AppConst.PriorityValueRangeEnd; no++)
                InitPriority_PriorityControl(no.ToString(), out _);

            // Empty strings select every audio input, PM channel and RM unit of each unit, and
            // reset is false, so only priority tags that had to be created receive default values;
            // existing values are kept, though stale entries are still removed.
            foreach (var attr in GetAttrs("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit/@ID"))
            {
                SetVxDefaultPriorityTag(attr, false, "", "", "");
            }

            // Detect Enable init
            if (XFailure("DetectEnable") != AppConst.Use)
            {
                if (VXP.Ins.IsEnable) VXP.Ins.RecentSystem.RsFailure.Clear();

                // Each pattern's tag is reset while the pattern IDs are read from the collection
                // itself, which is why Clear has to come after the loop.
                foreach (var patternId in Vxd.FailurePattern.Values.Select(x => x.ID.ToString()))
                {
                    ResetFailurePatternTag(patternId, false);
                }
                Vxd.FailurePattern.Clear();
            }

            // RmTalkイベント設定
            SetRmTalkEvent();

            // スタンバイユーザーは配下が後発3つを超えないように調整
            foreach (var eStandby in XDocXPathHelp.XPathSelectElements(Xdoc, "//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing"))
            {
                var childs = XDocXPathHelp.XPathSelectElements(eStandby, "./To");
                // When a standby element has more To children than MaxStandbyAmpChild, the
                // children are sorted numerically by ID, with missing or non-numeric IDs sorted
                // last, and each one past the limit is reset, so the lowest IDs are kept;
                // IsModified is set directly here rather than through fChange.
                if (childs.Count() > AppConst.MaxStandbyAmpChild)
                {
                    // ※何かしらに使用している場合使用が変わる処理は入ってなくて、この処理で上限調整されたスタンバイユーザーは、
                    //　使用している端側から見てれば正常なのに、スタンバイユーザーからみると接続されてないという設定になる。
                    foreach (var vxId in childs.OrderBy(x => StringToInt(x.Attribute("ID")?.Value, int.MaxValue)).Skip(AppConst.MaxStandbyAmpChild).Select(x => x.Attribute("ID")?.Value))
                    {
                        ResetVxStandbyAmp(vxId, false, true);
                    }

                    IsModified = true;
                }
            }

            // Vx2000互換コード
            fChange = false;
            // Zone volume reduce and adjust contents whose Data3 is DisableV get the pattern kind
            // in Data3; this pass and the next search the control input, RM key, PM control input
            // and CT key event contents.
            foreach (var att in new[] { $"@Function='{AppConst.EvFuncZoneVolumeReduce}' and @Data3='{AppConst.DisableV}'", $"@Function='{AppConst.EvFuncZoneVolumeAdjust}' and @Data3='{AppConst.DisableV}'" })
            {
                foreach (var content in XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[{att}]")
                    .Concat(XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{att}]"))
                    .Concat(XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[{att}]"))
                    .Concat(XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{att}]")))
                {
                    content.SetAttributeValue("Data3", AppConst.EventPatternKind_Pattern);
                    fChange = true;
                }
            }

            // Runs after the Data3 pass, so a volume adjust content with Data2 '0' is cleared to
            // an unused event with every data field DisableV and no control output, even if the
            // previous pass had just rewritten its Data3.
            foreach (var att in new[] { $"@Function='{AppConst.EvFuncZoneVolumeAdjust}' and @Data2='0'" })
            {
                foreach (var content in XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[{att}]")
                    .Concat(XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{att}]"))
                    .Concat(XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[{att}]"))
                    .Concat(XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{att}]")))
                {
                    content.SetAttributeValue("Function", AppConst.EvFuncUnused);
                    content.SetAttributeValue("Mode", AppConst.DisableV);
                    content.SetAttributeValue("ControlOutput", AppConst.NoItem);
                    content.SetAttributeValue("Data1", AppConst.DisableV);
                    content.SetAttributeValue("Data2", AppConst.DisableV);
                    content.SetAttributeValue("Data3", AppConst.DisableV);
                    content.SetAttributeValue("Data4", AppConst.DisableV);
                    fChange = true;
                }
            }

            // Only RM key contents are checked; an RM talk content with a control output set loses
            // it. SetRmTalkEvent runs earlier in this method, so talk contents it has just created
            // are covered by this pass as well.
            foreach (var att in new[] { $"@Function='{AppConst.EvFuncRmTalk}' and @ControlOutput!='{AppConst.NoItem}'" })
            {
                foreach (var content in XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{att}]"))
                {
                    content.SetAttributeValue("ControlOutput", AppConst.NoItem);
                    fChange = true;
                }
            }

            /*Surveillanceタグ検知　動作設定変更追加*/
            foreach (var att in XDocXPathHelp.XPathSelectElements(Xdoc, "//VX3000System/SystemPreset/Surveillance/Unit/Zone")
                .Where(x => x.Attribute("Detail")?.Value == null))
            {
                // Zones that already carry a Detail attribute are left alone; the default chosen
                // depends only on whether the zone's Enable attribute equals Use.
                att.SetAttributeValue("Detail", att.Attribute("Enable")?.Value == AppConst.Use ? "00000111" : "00000000");//タグなし、にゾーンの使用/未使用判定により、閾値以下検知以上使用する初期値へ
                fChange = true;
            }

            /*General_Broadcast/エンド付き選択 バーション追加対応*/
            {
                var general = XDocXPathHelp.XPathSelectElement(Xdoc, "//VX3000System/SystemPreset/General_Broadcast");
                // A missing attribute is added with "0" only when its element exists and lacks it,
                // so running the normalization again changes nothing here.
                if (general != null && general.Attribute("CoutControlTimingForZoneSelect") == null)
                {
                    general.SetAttributeValue("CoutControlTimingForZoneSelect", "0");
                    fChange = true;
                }
            }

            /*Emerecy_Broadcast/緊急呼戻し（VCギャング） バーション追加対応*/
            {
                var emerecy = XDocXPathHelp.XPathSelectElement(Xdoc, "//VX3000System/SystemPreset/Emergecy_Broadcast");
                // Same rule for the emergency element: an existing EmergencyWarningIsEmg value is
                // never overwritten.
                if (emerecy != null && emerecy.Attribute("EmergencyWarningIsEmg") == null)
                {
                    emerecy.SetAttributeValue("EmergencyWarningIsEmg", "0");
                    fChange = true;
                }
            }

            // VC緊急手動操作の制御状態通知　リモートマイクへの余計な設定を除去
            foreach (var att in new[] { $"@Function='{AppConst.EvFuncEmgManualControl}' and @Data1='{AppConst.DisableV}'" })
            {
                // Applies to RM key contents of the emergency manual control function whose Data1
                // is DisableV; Data1 is replaced by the off value of the status notification.
                foreach (var content in XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{att}]"))
                {
                    content.SetAttributeValue("Data1", AppConst.DisabledStatusNotification_OFF);
                    fChange = true;
                }
            }

            // The checker is created even when validate is false, and its IsXmlModified and
            // IsVxdModified flags are read below in both cases.
            var vc = new XDocValidityCheck();
            if (validate) vc.ValidityCheck(this);

            // XML edits from this method or the checker raise IsModified, while a Vxd change from
            // the checker raises Vxd.IsModified; neither flag is lowered here.
            if (fChange || vc.IsXmlModified)
            {
                IsModified = true;
            }
            if (vc.IsVxdModified)
            {
                Vxd.IsModified = true;
            }

            return true;
        }

        /// <summary>
        /// 指定したユニットのデフォルト優先度設定を適用する
        /// </summary>
        public bool SetVxDefaultPriorityTag(string unitId, bool reset, string? ainId = "", string? rmId = "", string? pmAinCh = "")
        {
            // Returns true when any priority tag received a default value. Each of ainId, rmId and
            // pmAinCh is a filter: null skips that section entirely, an empty string covers every
            // item, and an ID limits it to that item; removal of stale entries in a section covers
            // the whole unit whatever the filter.
            var chg = false;
            if (ainId != null)
            {
                // Inputs are visited in numeric ID order; an input without an ID or without an
                // AnalogInput Type is skipped.
                foreach (var e in XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/AudioInput" + (ainId == string.Empty ? string.Empty : $"[@ID='{ainId}']"))
                    .OrderBy(e => StringToInt(e.Attribute("ID")!.Value, int.MaxValue)).ToArray())
                {
                    var id = e.Attribute("ID")?.Value;
                    var type = e.Element("AnalogInput")?.Attribute("Type")?.Value;
                    if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(type))
                    {
                        // The default comes from PriorityDefaultValue of the input type and is
                        // written only when the tag was just created or reset is true, so an
                        // existing value survives normalization.
                        var priorityTag = InitPriority_AnalogPriority(unitId, id, out var fChangeInit);
                        if (fChangeInit || reset)
                        {
                            priorityTag.SetAttributeValue("Value", AppConst.PriorityDefaultValue(type));
                            chg = true;
                        }
                    }
                }

                // An AnalogPriority entry for this unit is kept when its No matches a current
                // AudioInput ID or lies in the PM input range, which starts at BeginPmAin and
                // holds MaxPmAin numbers; every other entry is removed.
                var ainSetterList = new HashSet<string>(GetAttrs($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/AudioInput/@ID")
                    .Concat(Enumerable.Range((int)DataConst.BeginPmAin, (int)DataConst.MaxPmAin).Select(x => x.ToString())));
                XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Priority/AnalogPriority[@ID='{unitId}']")!
                        .Where(e => !ainSetterList.Contains(e.Attribute("No")?.Value!)).Remove();
            }

            if (pmAinCh != null)
            {
                var iUnitId = (ushort)StringToInt(unitId, int.MaxValue);
                // The PM channel filter is parsed from pmAinCh; an empty or
                // non-numeric value gives -1, which selects every channel.
                var pmAinCh2 = StringToInt(pmAinCh, -1);

                // When the Vxd lookup yields no PM audio inputs, the list is empty, so no tag is
                // created and only entries whose No lies from 0 to MaxAIn - 1 survive the removal
                // below.
                var wkAinCh = Vxd.Vx[iUnitId]?.Pm?.AudioInput?.Values.ToArray();
                var wkAinChList = wkAinCh ?? Enumerable.Empty<df008A_AudioInputForPM>();
                foreach (var ch in wkAinChList.Where(x => pmAinCh2 == -1 || x.AinID == pmAinCh2))
                {
                    var priorityTag = InitPriority_PMAnalogPriority(unitId, ch.AinID.ToString(), out var fChangeInit);
                    if (fChangeInit || reset)
                    {
                        // A channel without an AnalogInput uses df008B_AnalogInput.DefType as its
                        // type, converted through its byte value to the text that
                        // PriorityDefaultValue takes.
                        priorityTag.SetAttributeValue("Value", AppConst.PriorityDefaultValue(((byte)(ch.AnalogInput?.Type ?? df008B_AnalogInput.DefType)).ToString()));
                        chg = true;
                    }
                }

                // PMAnalogPriority entries are kept when No matches a PM channel of the unit or
                // any number from 0 to MaxAIn - 1.
                var ainSetterList = new HashSet<string>(wkAinChList.Select(x => x.AinID.ToString())
                    .Concat(Enumerable.Range(0, (int)DataConst.MaxAIn).Select(x => x.ToString())));
                XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Priority/PMAnalogPriority[@ID='{unitId}']")!
                        .Where(e => !ainSetterList.Contains(e.Attribute("No")?.Value!)).Remove();
            }

            // RM units need both an ID and an AUX attribute; a new or reset RMPriority gets the
            // fixed emergency and page defaults for the microphone fields and the AUX-based
            // default for GeneralAUX.
            if (rmId != null)
            {
                foreach (var e in XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit" + (rmId == string.Empty ? string.Empty : $"[@ID='{rmId}']"))
                    .OrderBy(e => StringToInt(e.Attribute("ID")!.Value, int.MaxValue)).ToArray())
                {
                    var id = e.Attribute("ID")?.Value;
                    var aux = e.Attribute("AUX")?.Value;
                    if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(aux))
                    {
                        var priorityTag = InitPriority_RMPriority(unitId, id, out var fChangeInit);
                        if (fChangeInit || reset)
                        {
                            priorityTag.SetAttributeValue("EmergencyMIC", AppConst.PriorityEmergencyDefault);
                            priorityTag.SetAttributeValue("GeneralMIC", AppConst.PriorityPageDefault);
                            priorityTag.SetAttributeValue("GeneralAUX", AppConst.PriorityDefaultValue(aux));
                            chg = true;
                        }
                    }
                }

                // RMPriority entries of this unit whose RM-UnitID no longer names an RMUnit are
                // removed.
                var rmSetterList = new HashSet<string>(GetAttrs($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit/@ID"));
                XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/Priority/RMPriority[@VX-UnitID='{unitId}']")!
                        .Where(e => !rmSetterList.Contains(e.Attribute("RM-UnitID")?.Value!)).Remove();
            }

            return chg;
        }

        /// <summary>
        /// Ensures RM talk key events for every RM unit of every unit, or only the given unit and
        /// RM unit when their IDs are passed. Function and Data1 are written only for a content
        /// just created, so existing key settings are not overwritten.
        /// </summary>
        protected void SetRmTalkEvent (string? unitId = null, string? rmId = null)
        {
            foreach (var eVx in XDocXPathHelp.XPathSelectElements(Xdoc, $"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit" + (unitId == null ? string.Empty :$"[@ID='{unitId}']")))
            {
                var vxId = eVx.Attribute("ID")?.Value;
                if (!string.IsNullOrEmpty(vxId))
                {
                    foreach (var rmId2 in XDocXPathHelp.XPathSelectElements(eVx, $"./RMUnit" + (rmId == null ? string.Empty : $"[@ID='{rmId}']")).Select(e => e.Attribute("ID")?.Value))
                    {
                        if (!string.IsNullOrEmpty(rmId2))
                        {
                            bool fChange;
                            var e = InitEvent_VXEvent_RMEvent_KeyEvent_Content(vxId, rmId2, AppConst.EventRmKey_Talk, out fChange);
                            if (fChange)
                            {
                                e.SetAttributeValue("Function", AppConst.EvFuncRmTalk);
                                e.SetAttributeValue("Data1", AppConst.NoItem);
                            }

                            // An emergency talk key is added only for RM units whose RMType
                            // differs from normal while emergency broadcast is enabled; this
                            // method never removes an existing emergency talk content.
                            var rmType = GetAttr($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{vxId}']/RMUnit[@ID='{rmId2}']", "RMType", "");
                            var emergecyBroadcastEnable = GetAttr("//VX3000System/SystemPreset/Emergecy_Broadcast", "BroadcastEnable", "") == AppConst.Use;
                            if (rmType != AppConst.RmType_Normal && emergecyBroadcastEnable)
                            {
                                e = InitEvent_VXEvent_RMEvent_KeyEvent_Content(vxId, rmId2, AppConst.EventRmKey_EmgTalk, out fChange);
                                if (fChange)
                                {
                                    e.SetAttributeValue("Function", AppConst.EvFuncRmTalk);
                                    e.SetAttributeValue("Data1", AppConst.NoItem);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a unit's element with a default element of the requested model, returning false
        /// for a non-numeric unit ID or an unsupported model before the document is touched.
        /// </summary>
        public bool ChangeVxModel(string unitId, string model, bool reset)
        {
            if (!uint.TryParse(unitId, out uint _)) return false;

            bool pseEnableSignal = (XSystemPreset("PowerSupplyVoltage") != AppConst.PowerSupply100V); // シグナル電源制御はスイッチ型電源のみ設定できる
            XElement vx_new;
            //data0031 minimum=0 maximum=1 apply="VX-3004F" name="PowerSupplyVoltage" default=1
            //ModelVX-3008FからModelVX-3004F変更時タグが消えてええ異常処理　PowerSupplyVoltage　チェック追加
            //data0031 minimum=0 maximum=1 apply="VX-3004F" name="PowerSupplyVoltage" default=1

            if (model == AppConst.VXModel_3004)  // 3004F変更
            {
                // For the 3004 the third argument is true when PowerSupplyVoltage differs from
                // PowerSupply100V or when the VX3004F2SSx4Settings option is off; the 3008 and
                // 3016 always pass true.
                vx_new = CreateDefaultUnitTag(XDocMan.UnitType.eVX3004F, uint.Parse(unitId), pseEnableSignal || !PcDataSetting.Instance.VX3004F2SSx4Settings, null, DefAmpModel);
            }
            else if (model == AppConst.VXModel_3008) // 3008モデル変更
            {
                vx_new = CreateDefaultUnitTag(XDocMan.UnitType.eVX3008F, uint.Parse(unitId), true, null, DefAmpModel);
            }
            else if (model == AppConst.VXModel_3016) // 3016モデル変更
            {
                vx_new = CreateDefaultUnitTag(XDocMan.UnitType.eVX3016F, uint.Parse(unitId), true, null, DefAmpModel);
            }
            else
            {
                return false;
            }

            // An existing element keeps its SystemName and its position, because the new element
            // is inserted right after it before the old one is removed; an unknown ID is appended
            // to UnitConfig instead, and if InitUnitConfig returns null nothing is added but true
            // is still returned.
            var elm_unit = XDocXPathHelp.XPathSelectElement(Xdoc, $"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']");
            if (elm_unit == null)
            {
                var vx_base_list = InitUnitConfig(out _);
                vx_base_list?.Add(vx_new);
            }
            else
            {
                vx_new.SetAttributeValue("SystemName", elm_unit.Attribute("SystemName")?.Value ?? string.Empty);
                elm_unit.AddAfterSelf(vx_new);
                elm_unit.Remove();
            }

            // ResetUnitTag runs only after the swap, so it works on the new default element, with
            // the same ID passed as both of its first two arguments.
            if (reset)
                ResetUnitTag(unitId, unitId, false, false);

            return true;
        }
    }
}
