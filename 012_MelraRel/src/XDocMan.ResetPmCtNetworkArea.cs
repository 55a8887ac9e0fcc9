/*
 * Keeps the XML preset document and the Vxd object model consistent after a PM changes or is
 * removed, after a VX moves to another network area, or after a CT is deleted. ResetPmTag resets
 * or removes pattern entries, priorities, input settings and events that refer to the PM's analog
 * or control inputs. ResetVxNetworkArea returns early if the area did not change. Otherwise it
 * calls ResetNetworkConfig to move default control IPs into the new area, drops standby sharing
 * and clears analog-input area flags. Only when IsNetworkAreaEnable is set does it also remove or
 * disable routes that now cross areas. Affected pattern IDs are collected into sets first and
 * reset afterwards, so each pattern's Reset*PatternTag runs once per pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass.vxd;
using static DataClass.DataConst;
using static DataClass.Utility;
using static DataClass.vxd.df0009_VX3000Unit;
using static MelraRel.AppConst;

namespace MelraRel
{
    /// <summary>
    /// VX3000 系統預定值
    /// </summary>
    public partial class XDocMan : System.Windows.Threading.DispatcherObject, System.ComponentModel.INotifyPropertyChanged
    {
        #region PM 設定改變時，連動調整的 Tag
        /// <summary>
        /// 重設 PM Tag。
        /// </summary>
        /// <param name="vxId"></param>
        /// <param name="pmId"></param>
        /// <param name="remove"></param>
        /// <param name="ptnremove">如果是 PM 被移除，且該 PM Pattern 被移除時是 true</param>
        public void ResetPmTag(ushort vxId, ushort pmId, bool remove = false, bool ptnremove = false)
        {
            // 該 PM 的類比輸入通道
            HashSet<string> chIds = new HashSet<string>(Enumerable.Range(BeginPmAin, MaxPmAin).Select(x => "" + x));
            // 該 PM 被刪除時，移除該 PM 的類比輸入優先設定。
            if (remove)
            {
                // Removes only the priority entries whose No falls in the PM analog channel range
                // held in chIds.
                XPMAnalogPriority("" + vxId).Where(x => chIds.Contains(x.Attribute("No")?.Value)).Remove();
            }
            else
            {
                // When the PM is kept, the VX's default priority entries are rebuilt instead of
                // being deleted.
                SetVxDefaultPriorityTag(vxId + "", false);
            }
            // 該 PM 的 CPTN 的輸出的 PM 設為預設值
            HashSet<string> chArr = new HashSet<string>();
            chArr.Clear();
            // ToArray snapshots the matches before they are edited. Each VX entry gets PMNo set to
            // its default, and the ID of its parent control output pattern is recorded for the
            // reset below.
            foreach (var item in Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/ControlOutputPattern/VX[@ID='{vxId}']").ToArray())
            {
                chArr.Add(item.Parent?.Attribute("ID")?.Value);
                item.SetAttributeValue("PMNo", COutPmDefaultValue);
            }
            // Entries whose parent has no ID add null to the set, so null is dropped before the
            // reset loop.
            chArr.Remove(null);
            foreach (var id in chArr)
            {
                ResetControlOutputPatternTag(id, ptnremove);
            }
            // 移除該 PM 的 BPTN 的類比輸入
            chArr.Clear();
            // Matches Analog elements on this VX whose Channel is a PM channel, then moves up to
            // their InputSource. The whole input source is removed, not just the Analog child.
            foreach (var item in Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/BasePattern/" +
                $"InputSource[@Kind='{InputSourceKind_AnalogIn}']/Analog[@UnitID='{vxId}']").Where(
                x => chIds.Contains(x.Attribute("Channel")?.Value)).Select(e => e.Parent).ToArray())
            {
                // The base pattern ID is read before Remove, because a removed element no longer
                // has a parent.
                chArr.Add(item.Parent?.Attribute("ID")?.Value);
                item.Remove();
            }
            chArr.Remove(null);
            foreach (var id in chArr)
            {
                ResetBasePatternTag(id);
            }
            chArr.Clear();
            // 該 PM 的 GPTN 的類比輸入值設為無效
            foreach (var item in Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/" +
                $"InputSource[@Kind='{InputSourceKind_AnalogIn}']/Analog[@UnitID='{vxId}']").Where(
                x => chIds.Contains(x.Attribute("Channel")?.Value)))
            {
                // Here the grandparent is the general broadcast pattern. The pattern is kept, but
                // it is marked UnUse and its analog source points to NoItem.
                chArr.Add(item.Parent?.Parent?.Attribute("ID")?.Value);
                item.SetAttributeValue("UnitID", AppConst.NoItem);
                item.SetAttributeValue("Channel", AppConst.NoItem);
                item.Parent?.Parent?.SetAttributeValue("Enable", UnUse);
            }
            chArr.Remove(null);
            foreach (var id in chArr)
            {
                // ptnremove is passed through so the pattern reset can tell that the PM pattern
                // itself is being removed.
                ResetGeneralBroadcastPatternTag(id, ptnremove);
            }
            // 刪除該 VX 的 PM 事件設定
            Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent[@Kind='{UnitType_VX}' and @ID='{vxId}']/PMEvent[@ID='0']").Remove();
            // 使用該 PM 類比輸入或控制輸入的事件功能改為無效
            foreach (var begin in new List<byte> { BeginPmAin })
            {
                // Both loops run exactly once. begin is BeginPmAin and end is the last PM channel,
                // inclusive, so with b and n the range is b..b+n-1, the same set as chIds.
                foreach (var end in new List<int> { begin + MaxPmAin - 1 })
                {
                    // Each string is an XPath predicate, and the VX id sits in a different DataN
                    // attribute for each function. The >= and <= tests compare attribute values as
                    // numbers. The control-input test uses the half-open range BeginPmCin to
                    // BeginPmCin+MaxPmCin.
                    List<string> nspArr = new List<string>
                    {
                        $"@Function='{EvFuncRmPageBgmStart}' and @Data1='{RmpageType_AnalogIn}' and @Data2='{vxId}' and @Data3>='{begin}' and @Data3<='{end}'",
                        $"@Function='{EvFuncRmControlInput}' and @Data1='{vxId}' and @Data2>='{BeginPmCin}' and @Data2<'{BeginPmCin+MaxPmCin}'",
                        $"@Function='{EvFuncInputVolumeReduce}' and @Data3='{vxId}' and @Data4>='{begin}' and @Data4<='{end}'",
                        $"@Function='{EvFuncInputVolumeAdjust}' and @Data3='{vxId}' and @Data4>='{begin}' and @Data4<='{end}'",
                    };
                    // Warning-signal events store a sound number rather than VX and channel, so
                    // the first and last PM channels are converted with SoundNo.ToNo and matched
                    // as a range on Data1.
                    var fromNo = SoundNo.ToNo(InputSourceKind_AnalogIn, vxId, begin);
                    var toNo = SoundNo.ToNo(InputSourceKind_AnalogIn, vxId, (ushort)end);
                    nspArr.Add($"@Function='{EvFuncEmgWarningSignal}' and @Data1>='{fromNo}' and @Data1<='{toNo}'");
                    foreach (var item in nspArr)
                    {
                        // Searches the four places where event contents can live. Every match is
                        // turned into an unused event with all of its data disabled.
                        foreach (var e in Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[{item}]")
                            .Concat(Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{item}]"))
                            .Concat(Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[{item}]"))
                            .Concat(Xdoc.XPathSelectElements($@"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{item}]")))
                        {
                            e.SetAttributeValue("Function", EvFuncUnused);
                            e.SetAttributeValue("Mode", DisableV);
                            e.SetAttributeValue("ControlOutput", AppConst.NoItem);
                            e.SetAttributeValue("Data1", DisableV);
                            e.SetAttributeValue("Data2", DisableV);
                            e.SetAttributeValue("Data3", DisableV);
                            e.SetAttributeValue("Data4", DisableV);
                        }
                    }
                    // 刪除該 PM 類比輸入的輸入設定
                    XInputSetting("" + vxId).Where(
                        x => chIds.Contains(x.Attribute("InputChannel")?.Value)).Remove();
                }
            }
        }
        #endregion

        #region VX 網路連線設定位址網段改變時，連動調整的 Tag
        /// <summary>
        /// 重設 VX 主機的 Tag
        /// </summary>
        public void ResetNetworkConfig(string vxId, string preArea, string curArea)
        {
            // A non-numeric vxId falls back to int.MaxValue before the ushort cast.
            ushort i = (ushort)StringToInt(vxId, int.MaxValue);
            // VX 的控制 IP 的網段有改變時
            var xVX3000 = XVX3000Unit(vxId);
            // A missing or unparsable ControlIp is treated as DefControlIp, which the next check
            // then skips.
            var controlIp = IpToUint(xVX3000.Attribute("ControlIp")?.Value, DefControlIp);
            // The IP is moved only if it still equals the default scheme for the old area. That
            // scheme is DefControlIp with the third octet 14+area and the last octet 1+VX number.
            // For example, preArea 2 and VX 3 give a third octet of 16 and a last octet of 4. An
            // address the user customised does not match and is left untouched.
            if (controlIp != DefControlIp && (int)controlIp == (unchecked((int)DefControlIp) | ((14 + StringToInt(preArea, DefNetworkAreaID)) << 8) | (byte)(1 + i)))
            {
                // The third octet is rebuilt as 14+curArea, the last octet is kept, and the result
                // is written back through ToBytesSplit.
                xVX3000.SetAttributeValue("ControlIp", DataClass.Utility.ToBytesSplit(DefControlIp | (uint)(((14 + StringToInt(curArea, DefNetworkAreaID)) << 8) | (byte)(1 + i))));
            }
            // PM 的控制 IP 的網段有改變時
            var vxpm = Vxd.Vx[i]?.Pm;
            // Masking with 0xFFFF00FF clears the third octet of the PM's own default, and
            // 14+preArea is put in its place. A match means the PM still uses the default address
            // for the old area.
            if (vxpm != null && (int)vxpm.ControlIp == ((int)(vxpm.DefControlIp & 0xFFFF00FF) | ((14 + StringToInt(preArea, DefNetworkAreaID)) << 8)))
            {
                // The replacement comes from GetDefControlIp for the new area rather than from
                // patching the octet here.
                vxpm.ControlIp = df0089_VX3000PM.GetDefControlIp(i, vxpm.ID, (ushort)StringToInt(curArea, DefNetworkAreaID));
            }
            // CT 的控制 IP 的網段有改變時
            var ct = Vxd.Vx[i]?.Ct;
            if (ct != null)
            {
                // Applies the same old-area default test to each CT. ToArray snapshots the matches
                // before ControlIp is changed.
                foreach (var vxct in ct.Values.Where(x => (int)x.ControlIp == ((int)(x.DefControlIp & 0xFFFF00FF) | ((14 + StringToInt(preArea, DefNetworkAreaID)) << 8))).ToArray())
                {
                    vxct.ControlIp = df0086_VX3000CT.GetDefControlIp(i, vxct.ID, (ushort)StringToInt(curArea, DefNetworkAreaID));
                }
            }
        }
        #endregion

        /// <summary>
        /// 重設 VX 局號的網路區域 Tag
        /// </summary>
        public void ResetVxNetworkArea(string vxId, string preArea)
        {
            // The VX element already holds the new area, so preArea is the only record of the
            // previous one.
            var curArea = (byte)StringToInt(XVX3000Unit(vxId, "NetworkAreaID"), DefNetworkAreaID);
            // 若無網路區域改變時，直接退出
            if (curArea == (byte)StringToInt(preArea, int.MaxValue))
            {
                // An unparsable preArea becomes 255 after the byte cast, so it only counts as
                // unchanged when curArea is also 255.
                return;
            }
            var vxid = (ushort)StringToInt(vxId, int.MaxValue);
            // Control IPs are moved before any routing is pruned.
            ResetNetworkConfig(vxId, preArea, curArea + "");
            // 移除該 VX 的備援設定
            XStandbyAMPSharing(vxId)?.Remove();
            // 移除備援連接中已不存在的 VX
            XStandbyAMPSharing().Elements("To").Where(x => x.Parent?.Element("From")?.Attribute("VX-UnitID")?.Value != vxId && XVX3000Unit().All(y => y.Attribute("ID").Value != x.Attribute("VX-UnitID")?.Value)).Remove();
            // 其他 VX 都已不在原網路區域時，清除各 PM 類比輸入在原網路區域的設定
            if (XVX3000Unit().Where(x => x.Attribute("ID")?.Value != vxId).All(x => AttrToInt(x, "NetworkAreaID", DefNetworkAreaID) != StringToInt(preArea, int.MaxValue)))
            {
                // Each AnalogInput is indexed by area number. This branch runs only when no other
                // VX is left in the old area, and it clears that area's flag on every PM.
                var area = (byte)StringToInt(preArea, int.MaxValue);
                foreach (var ains in Vxd.Pm.SelectMany(x => x.AudioInput.Values.Where(y => y.AnalogInput?[area] == true)).Select(x => x.AnalogInput))
                {
                    ains[area] = false;
                }
            }
            // 清除該 VX 的 PM 類比輸入在新網路區域的設定
            var vxpm = Vxd.Vx[vxid]?.Pm;
            if (vxpm != null)
            {
                // This VX's own PM flags for its new area are cleared whether or not other VXs
                // share that area.
                foreach (var ains in vxpm.AudioInput.Values.Where(x =>
                x.AnalogInput?[curArea] == true).Select(x => x.AnalogInput))
                {
                    ains[curArea] = false;
                }
            }
            #region 沒有網路區域交互關連設定
            // The cross-area checks below apply only when network areas interact. Otherwise the
            // method ends after the cleanup above.
            if (!IsNetworkAreaEnable)
            {
                return;
            }
            // VX 設定中的 NetworkAreaID 欄位處理
            // 先以網路區域位址找到所有屬於該網路的 VX-UnitID 的容器。
            var naMap = XVX3000Unit().ToLookup(x => (byte)AttrToInt(x, "NetworkAreaID", DefNetworkAreaID), x => x.Attribute("ID")?.Value).ToMap(x => x.Key, x => new HashSet<string>(x.Where(y => y != null)));
            // myArea is the set of VXs that share this VX's new area.
            var myArea = naMap[curArea];
            // 來源或輸出為本 VX，且兩者不在同一網路區域時為無效
            Func<string, string, ushort, bool> checkInvalid = (cin, zone, vxain) => (cin == vxId || zone == vxId) && myArea.Contains(cin) != myArea.Contains(zone);
            HashSet<string> hasInvalidVoice = new HashSet<string>();
            // ToArray is needed because InputSource elements are removed while iterating.
            foreach (var item in XBasePattern().Elements("InputSource").ToLookup(x => x.Attribute("Kind")?.Value)[InputSourceKind_AnalogIn].ToArray())
            {
                string srcVx = item.Element("Analog")?.Attribute("UnitID")?.Value;
                var srcPmAin = DataClass.vxd.df008A_AudioInputForPM.FromAinID((ushort)AttrToInt(item.Element("Analog"), "Channel", ushort.MaxValue));
                // The VX children are the destination VX IDs. This lazy query is evaluated once by
                // Any and again by Remove.
                var vxzones = item.Elements("VX").Where(e => checkInvalid(srcVx, e.Value, srcPmAin));
                if (vxzones.Any())
                {
                    hasInvalidVoice.Add(item.Parent?.Attribute("ID")?.Value);
                    vxzones.Remove();
                    // An input source left with no destination VX is removed completely.
                    if (!item.Elements("VX").Any())
                    {
                        item.Remove();
                    }
                }
            }
            foreach (var item in XBasePattern().Elements("InputSource").ToLookup(x => x.Attribute("Kind")?.Value)[InputSourceKind_RmAux].ToArray())
            {
                // For RM aux inputs, the source VX is the VX-UnitID on the RM element.
                string srcVx = item.Element("RM")?.Attribute("VX-UnitID")?.Value;
                var vxzones = item.Elements("VX").Where(e => checkInvalid(srcVx, e.Value, 255));
                if (vxzones.Any())
                {
                    hasInvalidVoice.Add(item.Parent?.Attribute("ID")?.Value);
                    vxzones.Remove();
                    if (!item.Elements("VX").Any())
                    {
                        item.Remove();
                    }
                }
            }
            hasInvalidVoice.Remove(null);
            foreach (var id in hasInvalidVoice)
            {
                // Each base pattern that lost a destination is reset once.
                ResetBasePatternTag(id);
            }
            // 一般呼出的錯誤判定
            HashSet<string> hasInvalidPtn = new HashSet<string>();
            // Only patterns whose input is an analog input and whose output target is a zone are
            // checked. An invalid pattern is removed entirely rather than disabled.
            foreach (var item in XGeneralBroadcastPattern().ToLookup(x => x.Element("InputSource")?.Attribute("Kind")?.Value)[InputSourceKind_AnalogIn].ToArray())
            {
                XElement xot = item.Element("OutputTarget");
                if (xot?.Attribute("Kind")?.Value != OutputTargetKind_Zone)
                {
                    continue;
                }
                XElement xis = item.Element("InputSource");
                // xis exists because the lookup key was read from it. The destination VX is taken
                // from the Zone's UnitID.
                if (!checkInvalid(xis.Element("Analog")?.Attribute("UnitID")?.Value, xot.Element("Zone")?.Attribute("UnitID")?.Value, DataClass.vxd.df008A_AudioInputForPM.FromAinID((ushort)AttrToInt(xis.Element("Analog"), "Channel", ushort.MaxValue))))
                {
                    continue;
                }
                hasInvalidPtn.Add(item.Attribute("ID")?.Value);
                item.Remove();
            }
            foreach (var item in XGeneralBroadcastPattern().ToLookup(x => x.Element("InputSource")?.Attribute("Kind")?.Value)[InputSourceKind_RmAux].ToArray())
            {
                XElement xot = item.Element("OutputTarget");
                if (xot?.Attribute("Kind")?.Value != OutputTargetKind_Zone)
                {
                    continue;
                }
                // For RM aux sources, the source VX comes from the RM element's VX-UnitID.
                if (!checkInvalid(item.Element("InputSource")?.Element("RM")?.Attribute("VX-UnitID")?.Value, xot.Element("Zone")?.Attribute("UnitID")?.Value, ushort.MaxValue))
                {
                    continue;
                }
                hasInvalidPtn.Add(item.Attribute("ID")?.Value);
                item.Remove();
            }
            hasInvalidPtn.Remove(null);
            foreach (var item in hasInvalidPtn)
            {
                // Patterns removed here are reset without the ptnremove flag.
                ResetGeneralBroadcastPatternTag(item);
            }
            // 聲音設定 (VOX) 的錯誤檢查
            foreach (var item in XSoundSetting().Elements("InputSetting").Elements("VOX"))
            {
                if (item?.Attribute("PatternKind")?.Value != EventPatternKind_Zone)
                {
                    continue;
                }
                // The source VX is the VX-UnitID two levels up. The destination VX is bits 8–15 of
                // Zone, so a Zone of 0x0305 gives VX "3".
                if (!checkInvalid(item.Parent?.Parent?.Attribute("VX-UnitID")?.Value, ((AttrToInt(item, "Zone", int.MaxValue) >> 8) & 0xff) + "", DataClass.vxd.df008A_AudioInputForPM.FromAinID((ushort)AttrToInt(item.Parent, "InputChannel", ushort.MaxValue))))
                {
                    continue;
                }
                // The VOX entry is kept but disabled by setting its kind to None and its zone to
                // 0.
                item.SetAttributeValue("PatternKind", EventPatternKind_None);
                item.SetAttributeValue("Zone", "0");
            }
            // 事件設定的錯誤檢查
            var vxes = XEvent().Elements("VXEvent").ToArray();
            // At first only RM key contents are collected, so the talk check below sees RM keys
            // only.
            var ceKeys = vxes.Elements("RMEvent").Elements("KeyEvent").Elements("Content").ToArray();
            // 對講對象不在同一網路區域時，清除對講設定
            foreach (var item in ceKeys.Where(x =>
                x.Attribute("Function")?.Value == EvFuncRmTalk && x.Attribute("Data1")?.Value == DisableV && x.Attribute("Data3")?.Value != DisableV && checkInvalid(x.Parent?.Parent?.Parent?.Attribute("ID")?.Value, x.Attribute("Data3")?.Value, 255)))
            {
                item.SetAttributeValue("Data1", DisableV);
                item.SetAttributeValue("Data3", DisableV);
                item.SetAttributeValue("Data4", DisableV);
            }
            // CT key contents are added after the talk check, so the preselect and monitor checks
            // cover both RM and CT keys.
            ceKeys = ceKeys.Concat(vxes.Elements("CTEvent").Elements("KeyEvent").Elements("Content")).ToArray();
            // 預選單元功能的錯誤檢查
            var ceP2 = ceKeys.Where(x => x.Attribute("Function")?.Value == EvFuncRmPreliminarySelUnit && checkInvalid(x.Attribute("Data1")?.Value, x.Attribute("Data3")?.Value, 255));
            // 語音監聽功能的錯誤檢查
            var ceP3 = ceKeys.Where(x => x.Attribute("Function")?.Value == EvFuncRmVoiceMonitor && checkInvalid(x.Attribute("Data1")?.Value, x.Attribute("Data3")?.Value, 255));
            // 控制輸入事件
            ceKeys = ceKeys.Concat(vxes.Elements("ControlInputEvent").Elements("Content")).ToArray();
            // 緊急語音廣播設定的錯誤檢查
            foreach (var item in ceP2.Concat(ceP3).Concat(ceKeys.Where(x => x.Attribute("Function")?.Value == EvFuncEmgWarningSignal && x.Attribute("Data2")?.Value == EventPatternKind_Zone).Where(x => checkInvalid(x.Attribute("Data1")?.Value, x.Attribute("Data3")?.Value, 255))))
            {
                // Every flagged content is reset the same way as in ResetPmTag, making it an
                // unused event.
                item.SetAttributeValue("Function", EvFuncUnused);
                item.SetAttributeValue("Mode", DisableV);
                item.SetAttributeValue("ControlOutput", AppConst.NoItem);
                item.SetAttributeValue("Data1", DisableV);
                item.SetAttributeValue("Data2", DisableV);
                item.SetAttributeValue("Data3", DisableV);
                item.SetAttributeValue("Data4", DisableV);
            }
        }
        #endregion

        /// <summary>
        /// 刪除 CT 時，連動的機制
        /// </summary>
        public void ResetCtTag(ushort vxId, ushort ctId, bool remove = false, bool ptnremove = false)
        {
            // Removes only this CT's event node under the matching VX's event settings.
            Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent[@Kind='{UnitType_VX}' and @ID='{vxId}']/CTEvent[@ID='{ctId}']").Remove();
        }
    }
}
