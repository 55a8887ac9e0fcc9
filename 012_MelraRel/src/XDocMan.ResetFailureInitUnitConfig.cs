/*
 * Keeps the in-memory setting model (Vxd, VXP) and the XML setting document (Xdoc) in step when
 * patterns, mail targets or input channels are reset, and builds missing XML elements on demand.
 * The reset methods first change the model objects and then neutralise any event Content elements
 * in the XML that still refer to the affected pattern id. The two mail reset methods feed their
 * pattern ids into ResetFailurePatternTag. The Init methods all get or create: they look the
 * element up and, if it is absent, build a default and add it under a parent that they obtain from
 * the parent's own Init method. A deep Init call on an empty document therefore builds the whole
 * missing chain from the root down.
 */
using DataClass;
using DataClass.vxd;
using DataClass.vxp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using CC = DataClass.DataConst;

namespace MelraRel
{
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {
        #region リセット

        /// <summary>
        /// With patternId null every emergency broadcast pattern is processed; otherwise only the
        /// one whose ID prints as patternId. Enabled patterns have their phases trimmed to agree
        /// with their sequence. Disabled patterns lose their sequence and phases, and their event
        /// tags are turned into unused entries.
        /// </summary>
        public void ResetEmergencyBroadcastPatternTag(string patternId = null)
        {
            // Matching compares strings, so patternId must be written exactly as ID.ToString()
            // prints it.
            foreach (var e in Vxd.EmergencyBroadcastPattern.Values.Where(x => patternId == null || x?.ID.ToString() == patternId))
            {
                if (e.Enable == Use.Use)
                {
                    // The sequence is indexed by the pattern's Sequence value cast to ushort; only
                    // the sequence's enabled phases are counted below.
                    var sequence = Vxd.EmergencySequence[(ushort)e.Sequence];
                    var allPhases = sequence?.Phases.Values.Where(x => x.Enable == Use.Use);
                    // allPhaseIds is the set a pattern phase must belong to in order to stay.
                    var allPhaseIds = allPhases?.Select(x => x.ID.ToString());
                    // allPlayOrderPhaseIds is the subset of enabled sequence phases whose
                    // PlayOrder is nonzero.
                    var allPlayOrderPhaseIds = new HashSet<string>(allPhases?.Where(x => x.PlayOrder != 0).Select(x => x.ID.ToString()));

                    // Phase初期化
                    var phases = e.Phases;
                    // ToArray takes a snapshot so that phases.Remove in the loop does not change
                    // the collection being enumerated.
                    foreach (var phase in phases.Values.ToArray())
                    {
                        // Example: the sequence enables phases 1, 2 and 3 with PlayOrder 1, 0 and
                        // 2, and the pattern has phases 1, 2 and 4. Phase 4 is removed, phase 2 is
                        // kept but its output is cleared, and phase 1 is left as is.
                        if (!allPhaseIds.Contains(phase.ID.ToString()))
                        {
                            phases.Remove(phase.ID);
                            continue;
                        }

                        // A phase that is still enabled but has PlayOrder 0 keeps its entry and
                        // loses only its speaker destination.
                        if (!allPlayOrderPhaseIds.Contains(phase.ID.ToString()))
                        {
                            var output = phase.Output;
                            if (output != null)
                            {
                                var o = output.Output;
                                // Only the target belonging to the current output kind is cleared;
                                // the fields of the other kind are not touched.
                                if (o == SpeakerOutput.Zone)
                                {
                                    var zone = output.Zone;
                                    if (zone != null)
                                    {
                                        // Each field is compared before it is written, so values
                                        // already equal to NoItem are left alone. UnitID takes
                                        // NoItem cast to short, while Zone takes it unchanged.
                                        if (zone.UnitID != CC.NoItem) zone.UnitID = (short)CC.NoItem;
                                        if (zone.Zone != CC.NoItem) zone.Zone = CC.NoItem;
                                    }
                                }
                                else if (o == SpeakerOutput.ZonePattern)
                                {
                                    var zonePattern = output.ZonePattern;
                                    if (zonePattern!= null)
                                    {
                                        // The zone pattern number is reset to NoItem as a short,
                                        // which leaves the output kind as ZonePattern with no
                                        // pattern chosen.
                                        if (zonePattern.ZonePattern != CC.NoItem) zonePattern.ZonePattern = (short)CC.NoItem;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A disabled pattern is detached from any sequence and keeps no phases.
                    e.Sequence = (short)CC.NoItem;
                    e.Phases.Clear();

                    // tag
                    var id = e.ID.ToString();
                    if (!string.IsNullOrEmpty(id))
                    {
                        // Three event functions point at an emergency pattern through Data1:
                        // start, start/stop and stop. Each is searched under control input events,
                        // RM key events and PM control input events.
                        foreach (var childXpath in new[] {
                            $"@Function='{AppConst.EvFuncEmgPatternStart}' and @Data1='{id}'",
                            $"@Function='{AppConst.EvFuncEmgPatternStartStop}' and @Data1='{id}'",
                            $"@Function='{AppConst.EvFuncEmgPatternStop}' and @Data1='{id}'" })
                        {
                            var tags =
                                Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[{childXpath}]")
                                .Concat(Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{childXpath}]"))
                                .Concat(Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[{childXpath}]"))
                                ;
                            // Every matching Content element becomes an unused entry: Function is
                            // set to unused, ControlOutput to NoItem, and Mode and Data1 to Data4
                            // to DisableV. Because Function changes, the element no longer matches
                            // these XPath filters.
                            foreach (var tag in tags)
                            {
                                tag.SetAttributeValue("Function", AppConst.EvFuncUnused);
                                tag.SetAttributeValue("Mode", AppConst.DisableV);
                                tag.SetAttributeValue("ControlOutput", AppConst.NoItem);
                                tag.SetAttributeValue("Data1", AppConst.DisableV);
                                tag.SetAttributeValue("Data2", AppConst.DisableV);
                                tag.SetAttributeValue("Data3", AppConst.DisableV);
                                tag.SetAttributeValue("Data4", AppConst.DisableV);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the failure patterns that are not valid: all of them when patternId is null, or
        /// only the named one. force adds patternId even if it is valid or unknown. For each id it
        /// clears failure-accept event tags, reassigns FailureLed elements and unlinks the pattern
        /// from every VXP system.
        /// </summary>
        public void ResetFailurePatternTag(string patternId = null, bool force = false)
        {
            // RecentSystem is read once up front; when it is null the VXP unlink step is skipped
            // for every id.
            var systemInfomation = VXP.Ins.RecentSystem;

            var notValidFailurePattern = new HashSet<string>(
                Vxd.FailurePattern.Values.Where(x => (patternId == null || patternId == x.ID.ToString()) && !x.IsValid).Select(x => x.ID.ToString()));

            // force has no effect without a patternId.
            if (force && patternId != null)
            {
                notValidFailurePattern.Add(patternId);
            }

            // The HashSet removes duplicates, so each pattern id is processed once.
            foreach (var patternId1 in notValidFailurePattern)
            {
                // VX-3000本体
                foreach (var childXpath in new[] { $"@Function='{AppConst.EvFuncFailureAccept}' and @Data1='{patternId1}'" })
                {
                    // Failure-accept tags are searched in four locations. Unlike the emergency
                    // reset, this includes CT key events.
                    var tags =
                        Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[{childXpath}]")
                        .Concat(Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{childXpath}]"))
                        .Concat(Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[{childXpath}]"))
                        .Concat(Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{childXpath}]"))
                        ;
                    // The tags are neutralised the same way as in the emergency pattern reset.
                    foreach (var tag in tags)
                    {
                        tag.SetAttributeValue("Function", AppConst.EvFuncUnused);
                        tag.SetAttributeValue("Mode", AppConst.DisableV);
                        tag.SetAttributeValue("ControlOutput", AppConst.NoItem);
                        tag.SetAttributeValue("Data1", AppConst.DisableV);
                        tag.SetAttributeValue("Data2", AppConst.DisableV);
                        tag.SetAttributeValue("Data3", AppConst.DisableV);
                        tag.SetAttributeValue("Data4", AppConst.DisableV);
                    }
                }

                // Led
                foreach (var tag in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/FailureLed[@Pattern='" + patternId1 + "']"))
                {
                    tag.SetAttributeValue("Pattern", AppConst.SilkName);
                }

                // for VXP
                {
                    short idShort;
                    // The VXP step needs an id that parses as a short. An id such as "70000" is
                    // out of range, so the unlink is skipped for it, while the XML changes above
                    // still apply.
                    if (systemInfomation != null && short.TryParse(patternId1, out idShort))
                    {
                        // System
                        foreach (var system in VXP.Ins.Systems.Values)
                        {
                            // Each system gets the call with NoItem, the recent system's ID and
                            // the pattern id as a short.
                            system.UnlinkFailurePattern((int)CC.NoItem, (int)systemInfomation.ID, (short)idShort);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Finds failure patterns whose mail notice goes to a personal recipient: any recipient
        /// when the argument is null, otherwise the one whose SendTo prints as the argument. Each
        /// of these notices is reinitialised. ResetFailurePatternTag is then called without force,
        /// so only patterns that are now invalid have their tags cleared.
        /// </summary>
        public void ResetMailRecipient(string recipient = null)
        {
            var patternIds = new HashSet<string>();
            foreach (var e in
                Vxd.FailurePattern.Values
                .Where(x => x.FailureMailNotice != null)
                .Where(x => x.FailureMailNotice.SendKind == MailSendKind.Personal && (recipient == null || recipient == x.FailureMailNotice.SendTo.ToString()))
                )
            {
                // The id is recorded before Initialize so that the pattern is checked again
                // afterwards.
                patternIds.Add(e.ID.ToString());
                e.FailureMailNotice.Initialize();
            }
            patternIds.Remove(null);

            foreach (var id in patternIds)
            {
                // Tag resets run after every notice has been reinitialised, so IsValid is judged
                // on the updated notices.
                ResetFailurePatternTag(id);
            }
        }

        /// <summary>
        /// Same flow as ResetMailRecipient, but for notices sent to a mailing list, matched by
        /// SendTo against ml.
        /// </summary>
        public void ResetMailingList(string ml = null)
        {
            var patternIds = new HashSet<string>();
            foreach (var e in
                Vxd.FailurePattern.Values
                .Where(x => x.FailureMailNotice != null)
                .Where(x => x.FailureMailNotice.SendKind == MailSendKind.MailingList && (ml == null || ml == x.FailureMailNotice.SendTo.ToString()))
                )
            {
                patternIds.Add(e.ID.ToString());
                e.FailureMailNotice.Initialize();
            }
            patternIds.Remove(null);

            foreach (var id in patternIds)
            {
                ResetFailurePatternTag(id);
            }
        }

        /// <summary>
        /// Copies the InputSetting of srcInputCh onto dstInputCh within one unit's SoundSetting and
        /// replaces any existing destination element. With srcInputCh null, it only removes the
        /// destination element. An empty unitId, an empty dstInputCh or an empty srcInputCh makes
        /// it return without changes.
        /// </summary>
        public void DuplicateSoundSettingInputSettingTag(string unitId, string dstInputCh, string srcInputCh = null)
        {
            if (string.IsNullOrEmpty(unitId) || string.IsNullOrEmpty(dstInputCh) || srcInputCh == string.Empty)
            {
                return;
            }

            var dstTag = Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{unitId}']/InputSetting[@InputChannel='{dstInputCh}']");
            // The source element is looked up only when a source channel is given.
            var srcTag = (srcInputCh == null) ? null : Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{unitId}']/InputSetting[@InputChannel='{srcInputCh}']");
            if (srcTag != null)
            {
                // The XElement copy constructor makes a deep copy; only its InputChannel is
                // rewritten to the destination.
                var t = new XElement(srcTag);
                t.SetAttributeValue("InputChannel", dstInputCh);
                (dstTag ?? srcTag).AddAfterSelf(t);
            }
            // The old destination is removed only after the copy has been anchored next to it. If
            // no source was found, this removal is the only change.
            dstTag?.Remove();
        }

        #endregion


        #region ドキュメント

        /// <summary>
        /// Replaces the document with an empty XDocument that has no root and reinitialises Vxd;
        /// later Init calls rebuild the XML from VX3000System down.
        /// </summary>
        public void Clear()
        {
            doc = new XDocument();
            Vxd.Initialize();
        }

        /// <summary>
        /// Looks for VX3000System directly under the document and adds a default root when it is
        /// missing. If Xdoc is null, created is true and the default root is returned without being
        /// attached to any document.
        /// </summary>
        public XElement InitRoot(out bool created)
        {
            var result = Xdoc?.Element("VX3000System");
            created = result == null;
            if (result == null)
            {
                result = DefaultElement.VX3000System();
                Xdoc?.Add(result);
            }

            return result;
        }

        #endregion


        #region XML初期化（要素）

        ///<summary>
        ///Root
        ///</summary>
        public XElement InitMetaData(out bool created)
        {
            // On a miss a default MetaData is built and added under the root, which InitRoot
            // creates first if needed.
            var result = Xdoc?.XPathSelectElement("//VX3000System/MetaData");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.MetaData();
                InitRoot(out _).Add(result);
            }

            return result;
        }
        ///<summary>
        ///MetaData/SettingDataVersion
        ///</summary>
        public XElement InitMetaData_SettingDataVersion(out bool created)
        {
            // On an empty document this builds the root, MetaData and SettingDataVersion in that
            // order. Only this element's creation is reported through created, because the
            // parents' flags are discarded.
            var result = Xdoc?.XPathSelectElement("//VX3000System/MetaData/SettingDataVersion");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.MetaData_SettingDataVersion();
                InitMetaData(out _).Add(result);

            }

            return result;
        }
        ///<summary>
        ///MetaData/CreatedSoftVersion
        ///</summary>
        public XElement InitMetaData_CreatedSoftVersion(out bool created)
        {
            // Works like SettingDataVersion and shares the same MetaData parent.
            var result = Xdoc?.XPathSelectElement("//VX3000System/MetaData/CreatedSoftVersion");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.MetaData_CreatedSoftVersion();
                InitMetaData(out _).Add(result);

            }

            return result;
        }

        ///<summary>
        ///Root
        ///</summary>
        public XElement InitSystemPreset(out bool created)
        {
            // On a miss a default SystemPreset is added under the root. Every SystemPreset child
            // below depends on this method for its parent.
            var result = XSystemPreset();

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.SystemPreset();
                InitRoot(out _).Add(result);
            }

            return result;
        }

        ///<summary>
        ///SystemPreset/Failure
        ///</summary>
        public XElement InitFailure(out bool created)
        {
            // Failure is found by descendant XPath; on a miss the default is added under
            // SystemPreset, which is created first if needed.
            var result = Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Failure");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.Failure();
                InitSystemPreset(out _).Add(result);
            }

            return result;
        }

        ///<summary>
        ///SystemPreset/General_Broadcast
        ///</summary>
        public XElement InitGeneral_Broadcast(out bool created)
        {
            var result = Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/General_Broadcast");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.General_Broadcast();
                InitSystemPreset(out _).Add(result);
            }

            return result;
        }

        ///<summary>
        ///SystemPreset/Emergecy_Broadcast
        ///</summary>
        public XElement InitEmergecy_Broadcast(out bool created)
        {
            // The element name is spelled Emergecy_Broadcast in both the XPath and the default
            // builder, so lookup and creation agree.
            var result = Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/Emergecy_Broadcast");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.Emergecy_Broadcast();
                InitSystemPreset(out _).Add(result);
            }

            return result;
        }

        ///<summary>
        ///SystemPreset/DNS
        ///</summary>
        public XElement InitDNS(out bool created)
        {
            // DNS is looked up as a direct child of the found SystemPreset. When there is no
            // SystemPreset the result is null, and InitSystemPreset then creates the SystemPreset
            // before the DNS element is added.
            var result = XSystemPreset()?.Element("DNS");


            created = result == null;
            if (result == null)
            {
                result = DefaultElement.DNS();
                InitSystemPreset(out _).Add(result);
            }

            return result;
        }

        ///<summary>
        ///SystemPreset/NTP
        ///</summary>
        public XElement InitNTP(out bool created)
        {
            // Same pattern as DNS, for the NTP child.
            var result = XSystemPreset()?.Element("NTP");


            created = result == null;
            if (result == null)
            {
                result = DefaultElement.NTP();
                InitSystemPreset(out _).Add(result);
            }

            return result;
        }

        ///<summary>
        ///SystemPreset/NetworkAreaConfig
        ///</summary>
        public XElement InitNetworkAreaConfig(out bool created)
        {
            var result = XNetworkAreaConfig();

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.NetworkAreaConfig();
                InitSystemPreset(out _).Add(result);
            }

            return result;
        }

        ///<summary>
        ///SystemPreset/NetworkAreaConfig/NetworkArea
        ///</summary>
        public XElement InitNetworkAreaConfig_NetworkArea(string id, out bool created)
        {
            // The same id is passed to the lookup and to the default builder, so the new
            // NetworkArea is made for that id and added under NetworkAreaConfig.
            var result = XNetworkArea(id);

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.NetworkAreaConfig_NetworkArea(id);
                InitNetworkAreaConfig(out _).Add(result);
            }

            return result;
        }

        ///<summary>
        ///Root/SystemPreset/UnitConfig
        ///</summary>
        public XElement InitUnitConfig(out bool created)
        {
            var result = Xdoc?.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig();
                InitSystemPreset(out _).Add(result);

            }

            return result;
        }

        public XElement InitUnitConfig_VX3000Unit(string unitId, out bool created)
        {
            // A unit is keyed by its ID attribute; on a miss a default unit for unitId is added
            // under UnitConfig, and UnitConfig is created first if needed.
            var result = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit(unitId);
                InitUnitConfig(out _).Add(result);
            }

            return result;
        }

        public XElement InitUnitConfig_VX3000Unit_DAUnit(string unitId, string ampId, out bool created)
        {
            // The default DAUnit is built from ampId alone; the owning unit supplies the unitId
            // context and is created first if missing.
            var result = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/DAUnit[@ID='{ampId}']");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_DAUnit(ampId);
                InitUnitConfig_VX3000Unit(unitId, out _).Add(result);
            }

            return result;
        }

        public XElement InitUnitConfig_VX3000Unit_RMUnit(string unitId, string rmId, out bool created)
        {
            var result = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit[@ID='{rmId}']");

            created = result == null;
            if (result == null)
            {
                // The default RMUnit builder receives both unitId and rmId, unlike DAUnit, which
                // receives only its own id.
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit(unitId, rmId);
                InitUnitConfig_VX3000Unit(unitId, out _).Add(result);
            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_RMUnit_MixingSetting(string unitId, string rmId, string kind, out bool created)
        {
            // Mixing settings are keyed by Kind, so each kind gets its own element under the
            // RMUnit.
            var result = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit[@ID='{rmId}']/MixingSetting[@Kind='{kind}']");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit_MixingSetting(kind);
                InitUnitConfig_VX3000Unit_RMUnit(unitId, rmId, out _).Add(result);
            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_RMUnit_TalkControl(string unitId, string rmId, out bool created)
        {
            var result = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit[@ID='{rmId}']/TalkControl");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit_TalkControl();
                InitUnitConfig_VX3000Unit_RMUnit(unitId, rmId, out _).Add(result);
            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_RMUnit_Chime(string unitId, string rmId, out bool created)
        {
            var result = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit[@ID='{rmId}']/Chime");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit_Chime();
                InitUnitConfig_VX3000Unit_RMUnit(unitId, rmId, out _).Add(result);
            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_RMUnit_Chime_General(string unitId, string rmId, out bool created)
        {
            // Builds up to two levels on a miss: Chime under the RMUnit, then General under Chime.
            var result = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit[@ID='{rmId}']/Chime/General");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit_Chime_General();
                InitUnitConfig_VX3000Unit_RMUnit_Chime(unitId, rmId, out _).Add(result);
            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_RMUnit_Chime_Emergency(string unitId, string rmId, out bool created)
        {
            // Same as the General chime, but for the Emergency child of Chime.
            var result = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit[@ID='{rmId}']/Chime/Emergency");

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit_Chime_Emergency();
                InitUnitConfig_VX3000Unit_RMUnit_Chime(unitId, rmId, out _).Add(result);
            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_RMUnit_Key(string unitId, string rmId, string keyId, out bool created)
        {
            var result = Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/RMUnit[@ID='{rmId}']/Key[@ID='{keyId}']");

            created = result == null;
            if (result == null)
            {
                // The parent is obtained before the key is built because its Model attribute
                // decides the key's default language.
                var parent = InitUnitConfig_VX3000Unit_RMUnit(unitId, rmId, out _);

                // An RMUnit whose Model equals RmModel_500 gets Japanese key defaults. Any other
                // model, or a missing Model attribute, gets Language.Default.
                var l = (parent.Attribute("Model")?.Value == AppConst.RmModel_500) ? Language.Japanese : Language.Default;
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit_Key(keyId, l);
                parent.Add(result);
            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_RMUnit_ControlInput(string unitId, string rmId, string id, out bool created)
        {
            // Control inputs and outputs are found through helper lookups keyed by unit, RM and
            // id; on a miss the default builders receive all three ids.
            var result = XRmControlInput(unitId, rmId, id);

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit_ControlInput(unitId, rmId, id);
                InitUnitConfig_VX3000Unit_RMUnit(unitId, rmId, out _).Add(result);
            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_RMUnit_ControlOutput(string unitId, string rmId, string id, out bool created)
        {
            var result = XRmControlOutput(unitId, rmId, id);

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit_ControlOutput(unitId, rmId, id);
                InitUnitConfig_VX3000Unit_RMUnit(unitId, rmId, out _).Add(result);
            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_RMUnit_RM500(string unitId, string rmId, out bool created)
        {
            // On a miss the RM500 element is added under its RMUnit, which is created along with
            // any missing ancestors.
            var result = XRM500(unitId, rmId);

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_RMUnit_RM500();
                InitUnitConfig_VX3000Unit_RMUnit(unitId, rmId, out _).Add(result);

            }

            return result;
        }
        public XElement InitUnitConfig_VX3000Unit_IsolateUnit(string unitId, string imId, out bool created)
        {
            // Isolate units hang directly under the VX-3000Unit, not under an RMUnit, and their
            // default is built from imId alone.
            var result = XIsolateUnit(unitId, imId);

            created = result == null;
            if (result == null)
            {
                result = DefaultElement.UnitConfig_VX3000Unit_IsolateUnit(imId);
                InitUnitConfig_VX3000Unit(unitId, out _).Add(result);

            }

            return result;
        }

        #endregion XML初期化（要素）
    }
}
