/*
 * Edits the shared XML configuration held by this partial class in place. It switches a VX-3004
 * unit between individual and A/B-shared audio outputs, and copies one zone's settings to another
 * across audio-output, surveillance, pattern and failure data. It also replaces RM units or
 * changes their key count, adds RM or isolator units that compete for the same IDs or link, and
 * toggles analog-input use together with ANC sensor links. Methods return false when IDs fail to
 * parse or a required element is missing. ChangeVxABLineSetting relies on DuplicateZone, and
 * ChangeRmExtKey falls back to ChangeRmModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResourceServiceLib.Properties;
using DataClass;
using System.Windows.Threading;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows;
using System.Xml.XPath;
using System.Collections;
using DataClass.vxd;

namespace MelraRel
{
    // VX-3000 상태, 이벤트 관리를 위해
    // ※ With문을 사용하지 않는다.
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {
        /// <summary>
        /// VX-3000(B) 확장모드(二分割) 전환
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="mode">개별사용 또는 A/B통합사용</param>
        public bool ChangeVxABLineSetting(string unitId, string mode)
        {
            // A missing unit also fails the model check, because the null-conditional chain yields
            // null and null differs from the 3004 constant.
            var xvx = XVX3000Unit(unitId);
            if (xvx?.Attribute("Model")?.Value != AppConst.VXModel_3004)
                return false;

            // 7B 이상 잔재 삭제
            IEnumerable<XElement> rSources = xvx.Elements("AudioOutput")
                .Where(x => AttrToInt(x, "ID", Int32.MaxValue) > AppConst.AudioOutputRangeEnd_Vx3004);
            // The ID query is lazy, but the foreach below runs it before Remove, so every reset
            // call still finds its element. An output with a missing or unparseable ID defaults to
            // Int32.MaxValue, which counts as above range, so it is dropped too.
            var rSourceIds = rSources.Select(x => x.Attribute("ID")?.Value);
            foreach (var sId in rSourceIds)
            {
                ResetVxAudioOutputTag(unitId, sId);
            }
            rSources.Remove();

            // 한방향으로 통일
            rSources = xvx.Elements("AudioOutput").ToArray();
            if (mode == AppConst.UseAsIndividual)
            {
                // 같이사용 Area의 Index값(1~6)으로, 자기 이름 뒤에 별칭B 지우기
                foreach (var source in rSources)
                {
                    var sId = source.Attribute("ID")?.Value;
                    // Only outputs that still carry the default name are renamed; a name the user
                    // changed is kept.
                    if (source.Attribute("Name")?.Value
                        == DefaultElement.GetName(DefaultElement.eNames.eAudioOutput, sId, true, unitId))
                        source.SetAttributeValue("Name",
                            DefaultElement.GetName(DefaultElement.eNames.eAudioOutputAB, sId, true, unitId));
                }
                // 분리사용으로 누락된 Area(7~12) 추가
                for (int i = AppConst.AudioOutputRangeStart_Vx3004B; i <= AppConst.AudioOutputRangeEnd_Vx3004B; i++)
                {
                    // The B-side output i is filled from the output (i - B start), so the first B
                    // index copies from ID "0", the next from "1", and so on. DuplicateZone's
                    // false result (missing source, IDs out of range) is ignored, so those targets
                    // are simply not created.
                    DuplicateZone(unitId, (i - AppConst.AudioOutputRangeStart_Vx3004B).ToString(), i.ToString(), false);
                }
                // 3500 SpeakerLineUse 전환에 따른 변경 (A(B)zone -> Use)
                foreach (var source in rSources.Where(x => x.Attribute("SpeakerLineUse")?.Value == AppConst.UseAZone))
                {
                    // Only the snapshotted outputs are converted; outputs created by DuplicateZone
                    // already got Use or UnUse there.
                    source.SetAttributeValue("SpeakerLineUse", AppConst.Use);
                }
            }
            else
            {
                // Builds a map from amp ID minus AmpMinRangeStart, as a string, to the amp model,
                // so its keys line up with output IDs. A DAUnit with no ID gets MaxValue and is
                // filtered out. Two DAUnits with the same ID would make ToDictionary throw.
                var area = (xvx.Elements("DAUnit").Select(x => Tuple.Create(AttrToInt(x, "ID", Int32.MaxValue), x.Attribute("Model")?.Value))
                    .Where(x => x.Item1 >= AppConst.AmpMinRangeStart && x.Item1 <= AppConst.AmpMaxRangeVx3004End))
                    .ToDictionary(x => (x.Item1 - AppConst.AmpMinRangeStart).ToString(), x => x.Item2);
                // A/B통합 Area로 분리사용으로 설정
                foreach (var source in rSources)
                {
                    var sId = source.Attribute("ID")?.Value;
                    if (source.Attribute("Name")?.Value
                        == DefaultElement.GetName(DefaultElement.eNames.eAudioOutputAB, sId, true, unitId))
                        source.SetAttributeValue("Name",
                            DefaultElement.GetName(DefaultElement.eNames.eAudioOutput, sId, true, unitId));
                    // An output with no matching amp in range becomes UnUse; with a 300LO amp it
                    // becomes UseAZone, and with any other amp it becomes Use.
                    var valueItem = AppConst.UnUse;
                    string value;
                    if (area.TryGetValue(sId, out value))
                    {
                        valueItem = value == AppConst.AMPModel_300LO
                            ? AppConst.UseAZone : AppConst.Use;
                    }
                    source.SetAttributeValue("SpeakerLineUse", valueItem);
                }
            }
            return true;
        }

        /// <summary>
        /// VX-3000 ZoneID 복사처리
        /// </summary>
        /// <param name="fromId">복사원本ID</param>
        /// <param name="toId">복사대상ID</param>
        public bool DuplicateZone(string unitId, string fromId, string toId, bool ABasSame)
        {
            // ID값 추출
            var xvx = XAudioOutput(unitId, fromId);
            // The source output must exist; both IDs must be numeric.
            if (xvx == null) return false;
            int fId, tId;
            if (!int.TryParse(fromId, out fId) || !int.TryParse(toId, out tId))
                return false;

            // ID값 유효범위
            var vxModel = XVX3000Unit(unitId, "Model");
            // The valid ID range is [AudioOutputRangeStart, aoCount), where aoCount depends on the
            // model and the A/B flag; copying an ID onto itself is refused.
            int aoCount = AppConst.AudioOutputCount(vxModel, ABasSame);
            if (fId == tId || fId < AppConst.AudioOutputRangeStart || tId < AppConst.AudioOutputRangeStart
                || fId >= aoCount || tId >= aoCount)
                return false;

            // 복사 대상 지우고
            var toXvx = XAudioOutput(unitId, toId);
            // An existing target keeps its element and only gets its default name back; its line
            // attributes are overwritten below. Otherwise a default element is created and
            // appended to the unit.
            if (toXvx != null)
            {
                toXvx.SetAttributeValue("Name",
                    DefaultElement.GetName(ABasSame
                    ? DefaultElement.eNames.eAudioOutputAB
                    : DefaultElement.eNames.eAudioOutput, toId, true, unitId));
            }
            else
            {
                toXvx = DefaultElement.UnitConfig_VX3000Unit_AudioOutput(unitId, toId, ABasSame);
                XVX3000Unit(unitId).Add(toXvx);
            }
            // Only an exact Use is copied; any other source value, including UseAZone, becomes
            // UnUse. As a result useLine is true only when the source was Use.
            toXvx.SetAttributeValue("SpeakerLineUse",
                xvx.Attribute("SpeakerLineUse")?.Value == AppConst.Use
                    ? AppConst.Use : AppConst.UnUse);
            var useLine = toXvx.Attribute("SpeakerLineUse")?.Value != AppConst.UnUse;
            // Each dependent setting is copied only for a used line; otherwise it falls back to
            // the unused default (NoItem for ANCSensor).
            toXvx.SetAttributeValue("AttenuatorUse",
                useLine
                    ? xvx.Attribute("AttenuatorUse")?.Value
                    : AppConst.UnUse);
            toXvx.SetAttributeValue("EndofLineUnitUse",
                useLine
                    ? xvx.Attribute("EndofLineUnitUse")?.Value
                    : AppConst.UnUse);
            toXvx.SetAttributeValue("ANCSensor",
                useLine
                    ? xvx.Attribute("ANCSensor")?.Value
                    : AppConst.NoItem);
            toXvx.SetAttributeValue("IsolatorLink",
                useLine
                    ? xvx.Attribute("IsolatorLink")?.Value
                    : AppConst.UnUse);
            toXvx.SetAttributeValue("LineInterlock",
                useLine
                    ? xvx.Attribute("LineInterlock")?.Value
                    : AppConst.UnUse);
            ResetVxAudioOutputTag(unitId, toId);

            // A surveillance zone entry is copied only if the source has one. The target is
            // fetched or created, and the new-element flag is not used.
            xvx = XUnitZone(unitId, fromId);
            if (xvx != null)
            {
                bool isNew;
                toXvx = InitSurveillance_Unit_Zone(unitId, toId, out isNew);
                toXvx.SetAttributeValue("Enable",
                    useLine
                        ? xvx.Attribute("Enable")?.Value
                        : AppConst.UnUse);
                // When the line is unused, Detail is cleared to all zeros.
                toXvx.SetAttributeValue("Detail",
                    useLine
                        ? xvx.Attribute("Detail")?.Value
                        : "00000000");
            }

            // Surveillance Zone 복사처리
            foreach (var xaZone in XZonePattern().SelectMany(x => x.Elements("VX")
                .Where(y => y.Attribute("ID")?.Value == unitId))
                .Select(x => x?.Attribute("Zone")).Where(x => x != null))
            {
                // Zone is a bit string read from the right, with zone 0 as the last character.
                // Padding to aoCount makes every index fit. Example: aoCount 12 and "101" become
                // "000000000101", so len is 11. Copying fId 0 to tId 2 writes index 11's '1' into
                // index 9.
                char[] xvxZone = xaZone.Value.PadLeft(aoCount, '0').ToCharArray();
                int len = xvxZone.Length - 1;
                xvxZone[len - tId] = useLine ? xvxZone[len - fId] : '0';
                xaZone.Value = new string(xvxZone);
            }
            // Same bit copy for base patterns, but Descendants matches VX elements at any depth,
            // not just direct children.
            foreach (var xaZone in XBasePattern().SelectMany(x => x.Descendants("VX")
                .Where(y => y.Attribute("ID")?.Value == unitId))
                .Select(x => x?.Attribute("Zone")).Where(x => x != null))
            {
                char[] xvxZone = xaZone.Value.PadLeft(aoCount, '0').ToCharArray();
                int len = xvxZone.Length - 1;
                xvxZone[len - tId] = useLine ? xvxZone[len - fId] : '0';
                xaZone.Value = new string(xvxZone);
            }

            // VxDevice 형식 Zone 복사 처리
            var unit = unitId.ToValue<ushort>(0xFFFF);
            // Mirrors the same copy in the device-side failure patterns, indexing each zone's
            // flags by byte-cast IDs.
            foreach (var zone in Vxd.FailurePattern.Values
                .SelectMany(x => x.ZoneFailure.Values.Where(y => y.UnitID == unit)))
                zone[(byte)tId] = useLine ? zone[(byte)fId] : false;
            return true;
        }

        /// <summary>
        /// VX-3000 RM모델 지정
        /// </summary>
        public bool ChangeRmModel(string vxId, string rmId, string model, bool reset)
        {
            uint v, r;
            // The parsed values are used only to reject non-numeric IDs.
            if (!uint.TryParse(vxId, out v) || !uint.TryParse(rmId, out r))
                return false;
            var rm = XRMUnit(vxId, rmId);
            // A replaced RM keeps its link; a new RM goes on RmLink1. The new tag always starts
            // with an extension key count of 0.
            var connecotTo = rm?.Attribute("ConnecotTo")?.Value ?? AppConst.RmLink1;
            var xrm = CreateDefaultRMUnitTag(model, vxId, rmId, connecotTo, 0);
            if (rm == null)
            {
                bool isNew;
                // When the RM is new, it is appended to the unit config, which is created if
                // needed; nothing is added if that call yields null.
                InitUnitConfig_VX3000Unit(vxId, out isNew)?.Add(xrm);
            }
            else
            {
                // Inserting after the old element before removing it keeps the RM at the same
                // position among its siblings.
                rm.AddAfterSelf(xrm);
                rm.Remove();
            }
            if (reset)
                ResetRemoconTag(vxId, rmId, false, false);
            return true;
        }

        /// <summary>
        /// VX-3000 RM 추가Key수 지정
        /// </summary>
        public bool ChangeRmExtKey(string vxId, string rmId, int ExtRm)
        {
            uint v, r;
            if (!uint.TryParse(vxId, out v) || !uint.TryParse(rmId, out r))
                return false;

            var rmUnit = XRMUnit(vxId, rmId);
            if (rmUnit == null)
                return ChangeRmModel(vxId, rmId, AppConst.RmModel_300X, true);

            rmUnit.SetAttributeValue("RKeyCount", ExtRm.ToString());
            // The valid key IDs come from the model (RM300X if the Model attribute is absent or
            // unrecognised) and the extension count.
            var keys = DataConst.GetRmKeys((rmUnit.Attribute("Model")?.Value).ToEnum(RMModel.RM300X), ExtRm, false).ToArray();
            var map = new HashSet<byte>(keys);

            // Removes configured keys that are no longer valid, then creates any valid key that is
            // missing.
            rmUnit.Elements("Key")
                .Where(x => !map.Contains((byte)AttrToInt(x, "ID", Int32.MaxValue)))
                .Remove();

            foreach (var key in keys)
            {
                bool isNew;
                InitUnitConfig_VX3000Unit_RMUnit_Key(vxId, rmId, key.ToString(), out isNew);
            }

            // 함수KEY IDLink처리는 일반RM은 유효KEY 전부, 긴급RM은 표준KEY만(긴급통화 제외)
            if (rmUnit.Attribute("RMType")?.Value == AppConst.RmType_Normal)
            {
                // For normal RMs every event on an invalid key is dropped; other RM types keep the
                // emergency-talk key event even when it is not in the key set.
                XKeyEvent(vxId, rmId)
                    .Where(x => !map.Contains((byte)AttrToInt(x, "ID", Int32.MaxValue)))
                    .Remove();
            }
            else
            {
                XKeyEvent(vxId, rmId)
                    .Where(x => !map.Contains((byte)AttrToInt(x, "ID", Int32.MaxValue))
                        && x.Attribute("ID")?.Value != AppConst.EventRmKey_EmgTalk)
                    .Remove();
            }
            return true;
        }

        /// <summary>
        /// RM 추가
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="ids"></param>
        public bool AddRM(string unitId, string model, string connect, int extRmCount, bool force, SettingMode Mode, params string[] ids)
        {
            // RS-Linkup 영역이 아닌데, 설정해서 RM LINK1 변경요구시, 강제해서 RM,Isolator 같이 사용 시킬 수 없다.
            var xrmUnit = XIsolateUnit(unitId);
            // On RmLink2 any isolator on the unit conflicts, and all of them are removed below. On
            // other links only isolators whose IDs are being reused conflict. With force, no
            // prompt is shown.
            if (connect == AppConst.RmLink2)
            {
                if (xrmUnit.Count() > 0 && !force && MessageBox.Show(
                    string.Format(Resources.Message_RMandIsolatorOnRSLinkB,
                    Resources.UiCommon_Isolator, Resources.UiCommon_Isolator),
                    ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                {
                    return false;
                }
            }
            else
            {
                // This query is lazy, so the count, reset loop and Remove each re-evaluate it
                // against the current document.
                xrmUnit = xrmUnit.Where(x =>  ids.Contains(x.Attribute("ID")?.Value));
                if (xrmUnit.Count() > 0)
                {
                    var curIsolatorMap = xrmUnit.Select(x => AttrToInt(x, "ID", Int32.MaxValue)).OrderBy(x => x);
                    var a = curIsolatorMap.Select(x => Resources.UiCommon_ID + ":" + x.ToString()).Aggregate((x, y) => x + ", " + y);
                    // The prompt lists each clashing ID both as is and offset by ImRangeStart.
                    var b = curIsolatorMap.Select(x => Resources.UiCommon_ID + ":" + (x - AppConst.ImRangeStart).ToString()).Aggregate((x, y) => x + ", " + y);
                    if (!force && MessageBox.Show(
                        string.Format(Resources.Message_RMandIsolatorIDisOverlapped, a, b, Resources.UiCommon_Isolator),
                        ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                    {
                        return false;
                    }
                }
            }
            foreach (var xIsolator in xrmUnit)
            {
                // Each conflicting isolator is reset before its element is removed.
                ResetIsolatorTag(unitId, xIsolator.Attribute("ID")?.Value);
            }
            xrmUnit.Remove();

            bool isNewAdded;
            var xAddPlace = InitUnitConfig_VX3000Unit(unitId, out isNewAdded);
            foreach (var id in ids)
            {
                var xrm = CreateDefaultRMUnitTag(model, unitId, id, connect, extRmCount);
                // In Simple mode every new RM becomes a normal type; a 300X also gets AUX 7.
                if (Mode == SettingMode.Simple)
                {
                    xrm.SetAttributeValue("RMType", AppConst.RmType_Normal);
                    if (model == AppConst.RmModel_300X)
                        xrm.SetAttributeValue("AUX", 7);

                    // In Simple mode the mixing setting of kind 11 gets fixed fade, mixing,
                    // reduction and volume defaults.
                    System.Xml.Linq.XElement xGroupZone = xrm.Elements("MixingSetting").FirstOrDefault(y => y.Attribute("Kind")?.Value == 11.ToString());
                    if (xGroupZone != null)
                    {
                        xGroupZone.SetAttributeValue("Mixing", 2);
                        xGroupZone.SetAttributeValue("FadeoutTime", 0);
                        xGroupZone.SetAttributeValue("FadeinTime", 3);
                        xGroupZone.SetAttributeValue("ReductionValue", DataConst.ReductionVolume.Default);
                        xGroupZone.SetAttributeValue("Volume", DataConst.Volume.Default);
                    }
                }

                xAddPlace.Add(xrm);
                // Default priority entries are set for each added RM.
                SetVxDefaultPriorityTag(unitId, true, null, id, null);
            }
            return true;
        }

        /// <summary>
        /// Isolator 추가
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="ids"></param>
        public bool AddIsolator(string unitId, bool force, params string[] ids)
        {
            // RMs on RmLink2 share the link with isolators, so any of them triggers the prompt.
            var rsLinkB = XRMUnit(unitId).Where(x => x.Attribute("ConnecotTo")?.Value == AppConst.RmLink2).ToList();
            if (rsLinkB.Count() > 0 && !force && MessageBox.Show(
                string.Format(Resources.Message_RMandIsolatorOnRSLinkB,
                Resources.UiCommon_RM, Resources.UiCommon_RM),
                ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
            {
                return false;
            }
            // RMs whose IDs match the requested isolator IDs also conflict; link-B RMs are
            // excluded here because they are already in rsLinkB.
            var xIsolator = ids.Select(x => XRMUnit(unitId, x)).Where(x => x != null && !rsLinkB.Contains(x));
            if (xIsolator.Count() > 0)
            {
                var curIsolatorMap = xIsolator.Select(x => AttrToInt(x, "ID", Int32.MaxValue)).OrderBy(x => x);
                var a = curIsolatorMap.Select(x => Resources.UiCommon_ID + ":" + x.ToString()).Aggregate((x, y) => x + ", " + y);
                var b = curIsolatorMap.Select(x => Resources.UiCommon_ID + ":" + (x - AppConst.ImRangeStart).ToString()).Aggregate((x, y) => x + ", " + y);
                if (!force && MessageBox.Show(
                    string.Format(Resources.Message_RMandIsolatorIDisOverlapped, a, b, Resources.UiCommon_RM),
                    ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                {
                    return false;
                }
            }
            // Both conflict sets are reset and removed together before the isolators are created.
            rsLinkB.AddRange(xIsolator);
            foreach (var xRm in rsLinkB)
            {
                ResetRemoconTag(unitId, xRm.Attribute("ID")?.Value, true, false);
            }
            rsLinkB.Remove();

            bool isNewAdded;
            foreach (var id in ids)
                InitUnitConfig_VX3000Unit_IsolateUnit(unitId, id, out isNewAdded);
            return true;
        }

        /// <summary>
        /// VX-3000 아날로그 입력 사용유무 변경
        /// </summary>
        /// <param name="unitId"></param>
        public bool ChangeVxAnalogInputUse(string unitId, string ainId, string use)
        {
            bool isNewAdded;
            // The input element is fetched or created; if that fails, the method returns false.
            var xAInput = InitUnitConfig_VX3000Unit_AudioInput_AnalogInput(unitId, ainId, out isNewAdded);
            if (xAInput == null)
                return false;
            xAInput.SetAttributeValue("InputUse", use);

            // int.Parse throws on non-numeric IDs. An outch of -1 means the input has no mapped
            // ANC channel, which the else branch checks.
            var anc = new AncSensorManager(this) { UnitID = int.Parse(unitId) };
            var outch = anc.AIn2OutCh(int.Parse(ainId));

            if (AppConst.IsAnalogInputUseAnc(use))
            {
                ResetVxAnalogInputTag(unitId, ainId);
                // Input ANC 착신시 Local Mic VOX확인용 Mic은 ANC를 VOX공용으로 같이 사용할 수 없다.
                var xMic = Xdoc.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/InputSetting[@InputChannel='" + ainId + "']/VOX[@Enable='" + AppConst.Use + "']");
                if (xMic != null)
                {
                    xMic.SetAttributeValue("Enable", AppConst.UnUse);
                }
                // 해당 ANC의 유효 Zone에 ANC센서 설정
                int[] aout;
                // Zones are taken from every unit whose ExtendedParentID is this unit, limited to
                // the output IDs mapped to this ANC channel.
                if (anc.OutCh2AOut(outch, out aout))
                {
                    var activeArea = new HashSet<string>(aout.Select(x => x.ToString()));
                    var zones = XVX3000Unit()
                        .Where(x => x.Attribute("ExtendedParentID")?.Value == unitId)
                        .SelectMany(x => x.Elements("AudioOutput")
                        .Where(y => activeArea.Contains(y.Attribute("ID")?.Value)));
                    foreach (var zone in zones)
                    {
                        var useLine = zone.Attribute("SpeakerLineUse")?.Value != AppConst.UnUse;
                        var zoneType = GetZoneType(unitId, zone.Attribute("ID")?.Value);
                        // LO-type zones get the sensor only when their line is used and
                        // LineInterlock is Use; other zones need only a used line.
                        if (zoneType == ZoneTypeKind.LO || zoneType == ZoneTypeKind.LO_Others)
                        {
                            zone.SetAttributeValue("ANCSensor",
                                useLine && zone.Attribute("LineInterlock")?.Value == AppConst.Use
                                    ? outch.ToString() : AppConst.NoItem);
                        }
                        else
                        {
                            zone.SetAttributeValue("ANCSensor", useLine ? outch.ToString() : AppConst.NoItem);
                        }
                    }
                }
            }
            else
            {
                if (outch != -1)
                {
                    // Switching ANC off clears the sensor from every extended output that pointed
                    // at this channel, and disables ANC on the input setting with that channel
                    // number.
                    foreach (var xUnused in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ExtendedParentID='" + unitId + "']/AudioOutput[@ANCSensor='" + outch + "']"))
                        xUnused.SetAttributeValue("ANCSensor", AppConst.NoItem);
                    var xAnc = Xdoc.XPathSelectElement("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='" + unitId + "']/InputSetting[@InputChannel='" + outch + "']/ANC[@Enable='" + AppConst.Use + "']");
                    if (xAnc != null)
                        xAnc.SetAttributeValue("Enable", AppConst.UnUse);
                }
            }
            return true;
        }
    }
}
