/*
 * Keeps the VX-3000 system XML consistent when amps (DAUnit elements) or extension units change.
 * ResetVxAmpTag removes one amp and clears what depends on it: standby sharing through
 * ResetVxStandbyAmp, VX-3008F counts, A/B line use through ResetSpeakerRelatedToAmp, surveillance
 * entries and failure-pattern flags. A VX-3008F parent's VX-3008F element holds Ch1SpeakerCount,
 * Ch2SpeakerCount and one AmpScope per unit, whose zone strings are filled from the parent onward
 * in numeric ID order. ResetSpeakerSelector, ResetInterlockSpeakerSelector and ResetVX3008FTag
 * rebuild that element, and GetLoZonesSS reads it to list zones served by 300LO amps. All methods
 * edit the shared Xdoc in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using DataClass.vxd;

namespace MelraRel {
    /// <summary>
    /// XDocumentの管理クラス
    /// </summary>
    public partial class XDocMan : System.Windows.Threading.DispatcherObject, INotifyPropertyChanged {
        #region 仮想VX-3008Fのタグ設定

        /// <summary>
        /// 追加・削除した強制停止設定を初期設定
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="ch"></param>
        public void ResetVxAmpTag(string unitId, string ch) {
            // When no unit matches, model stays null, so the VX-3008F and extension steps are
            // skipped. The standby, surveillance and failure-pattern cleanup still run.
            var vxel = this.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']");
            var model = vxel?.Attribute("Model")?.Value;

            // VX3000のDAUnitを削除
            vxel?.XPathSelectElement($"./DAUnit[@ID='{ch}']")?.Remove();

            // 待機AMPの場合は待機AMP設定削除
            if (ch == AppConst.StandbyAmpID) {
                // Only the sharing blocks this unit sends from are cleared (from: true); entries
                // naming it as a target are kept.
                this.ResetVxStandbyAmp(unitId, from: true, to: false);
            }
            // VX-3008Fのスピーカー数とゾーン設定を初期化
            else if (model == AppConst.VXModel_3008) {
                // Removing either channel amp zeroes both counts and drops every AmpScope, because
                // the zone split needs both amps.
                if (ch == "1" || ch == "2") {
                    var vx3008 = vxel.XPathSelectElement("./VX-3008F");
                    if (vx3008 != null) {
                        vx3008.SetAttributeValue("Ch1SpeakerCount", "0");
                        vx3008.SetAttributeValue("Ch2SpeakerCount", "0");
                        vx3008.Elements("AmpScope")?.Remove();
                    }
                }
            }

            // アンプ増設ならVirtualVXの設定を削除
            if (vxel?.Attribute("ExtendedParentID")?.Value == unitId) {
                // This runs after the DAUnit was removed, so on a VX-3004F
                // ResetSpeakerRelatedToAmp finds no amp for this ID and marks the matching line
                // unused with its options off. A non-numeric ch becomes int.MaxValue.
                this.ResetSpeakerRelatedToAmp(unitId, StringToInt(ch, int.MaxValue), true);

                // 拡張アンプに関する信号
                var childIds = GetAttrs($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID!=@ExtendedParentID and @ExtendedParentID='{unitId}']/@ID");
                // Children are units that name this unit as ExtendedParentID but are not the unit
                // itself. On each child's surveillance entry, the extension input matching the
                // removed channel is set unused; other channels leave it unchanged.
                foreach (var childId in childIds) {
                    var childUnit = this.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/Surveillance/Unit[@ID='{childId}']");
                    if (childUnit != null) {
                        if (ch == "1") {
                            // アンプ監視設定の拡張CHボックス調整
                            childUnit.SetAttributeValue("ExtentionInput1", AppConst.UnUse);
                        }
                        else if (ch == "2") {
                            // アンプ監視設定の拡張CHボックス調整
                            childUnit.SetAttributeValue("ExtentionInput2", AppConst.UnUse);
                        }
                    }
                }
            }

            #region アンプ異常監視設定
            // 監視設定枠削除
            this.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/Surveillance/Unit[@ID='{unitId}']/AMP[@ID='{ch}']")?.Remove();

            // アンプ異常パターン設定枠削除（デフォルトの機能場合も削除される）
            HashSet<string> hash = new HashSet<string>();
            var vxid = unitId.ToValue(ushort.MaxValue);
            var chid = ch.ToValue(ushort.MaxValue);
            // Each failure pattern's amp-failure entry for this unit is checked, and a null entry
            // or one not listing the channel is skipped. Matching patterns have the channel flag
            // cleared and their IDs collected in a set, so each pattern tag is reset once, after
            // all flags are cleared.
            foreach (var x in this.Vxd.FailurePattern
                .Values
                .Select(x => { return x.AmpFailure[vxid]; })
                .Where(x => { return x?.Amp.Contains((byte)chid) ?? false; })) {
                hash.Add(x.PatternID.ToString());
                x[(byte)chid] = false;
            }
            hash.Remove(null);
            foreach (var id in hash) {
                this.ResetFailurePatternTag(id);
            }
            #endregion
        }

        /// <summary>
        /// 場外スピーカーセレクタ調整
        /// </summary>
        public void ResetSpeakerSelector(string unitId) {
            // Loアンプ設定ボックス変更時
            var vxel = this.XVX3000Unit(unitId);
            // Only a parent unit, whose ExtendedParentID equals its own ID, carries the selector.
            // A unit without that attribute also returns here.
            if (vxel == null || vxel.Attribute("ExtendedParentID")?.Value != unitId) {
                return;
            }

            var model = vxel.Attribute("Model")?.Value;
            if (model != AppConst.VXModel_3008) {
                return;
            }

            // The standby amp is excluded. The selector is rebuilt only when exactly two other
            // amps exist and at least one of them is a 300LO.
            var amp = vxel.Elements("DAUnit")
                .Where(x => { return x.Attribute("ID")?.Value != AppConst.StandbyAmpID; })
                .ToArray();
            if (amp.Length != 2) {
                return;
            }

            // Loアンプが1つもなかったら終わる
            var loamps = amp.Where(x => { return x.Attribute("Model")?.Value == AppConst.AMPModel_300LO; }).ToArray();
            if (loamps.Length == 0) {
                return;
            }

            // 対象VXの列
            var vxids = new[] { unitId }.Concat(
                XVX3000Unit()
                .Where(x => { return x.Attribute("ExtendedParentID")?.Value == unitId && x.Attribute("ID")?.Value != unitId; })
                .Select(x => { return x.Attribute("ID")?.Value; })
                .OrderBy(x => { return StringToInt(x, int.MaxValue); })).ToArray();

            // 対象ゾーン総数
            var ss = AppConst.AudioOutputCount(model);
            // total counts zones over the parent and every extension unit. For example, if
            // AudioOutputCount returned 8, one extension unit would give 16.
            var total = ss * vxids.Length; // 対象のゾーン総数
            var ampCh1Zones = 0; // 対象ゾーン数ch1
            var ampCh2Zones = 0; // 対象ゾーン数ch2

            #region 組合せ再計算
            // 拡張VX全て同じ構成の時は力技
            if (amp.Length == loamps.Length) {
                // With both amps 300LO the zones are split in half, and channel 2 takes the odd
                // one: 16 gives 8 and 8, while 9 would give 4 and 5.
                ampCh1Zones = total / 2;
                ampCh2Zones = total - ampCh1Zones;
            }
            // 拡張VXと親VXの構成が異なる時は処理複雑
            else {
                // 拡張VXsは全てHi/Hiなので、接続してるアンプを数える必要はないけど念の為実装
                // 親VXにLoアンプのデスノートを指定する処理
                var firstLoAmp = loamps.FirstOrDefault()?.Attribute("ID")?.Value;
                // With one 300LO amp, that amp's channel gets every zone but one and the other
                // channel keeps one. Lo on amp 1 with total 16 gives 15 and 1; Lo on amp 2 gives 1
                // and 15.
                ampCh1Zones = (firstLoAmp == "1") ? total - 1 : 1;
                ampCh2Zones = total - ampCh1Zones;
            }
            #endregion

            // A missing VX-3008F element is created from the default template before the counts
            // are written.
            var xe = vxel.Element("VX-3008F");
            if (xe == null) {
                xe = DefaultElement.UnitConfig_VX3000Unit_VX3008F();
                vxel.Add(xe);
            }

            xe.SetAttributeValue("Ch1SpeakerCount", ampCh1Zones);
            xe.SetAttributeValue("Ch2SpeakerCount", ampCh2Zones);

            // ゾーン記述を初期化
            xe.Elements("AmpScope")?.Remove();
            // There is one AmpScope per unit in vxids order, parent first. Amp1Zone carries a run
            // of '1's of length total minus the channel 1 count, and Amp2Zone a run of '0's of the
            // channel 2 count. Each run is taken from the parent onward, at most ss per unit, and
            // sits at the right end of an ss-character string.
            for (int i = 0; i < vxids.Length; i++) {
                var ampel = DefaultElement.UnitConfig_VX3000Unit_VX3008F_AmpScope(vxids[i]);

                // Ch1ゾーン 1=in / 0=out
                var count = Math.Min(Math.Max((total - ampCh1Zones) - (ss * i), 0), ss);
                // Trace with ss = 8, total 16 and counts 15 and 1: one '1' is placed, so the
                // parent gets "00000001" and the next unit "00000000".
                ampel.SetAttributeValue("Amp1Zone", "".PadRight(count, '1').PadLeft(ss, '0'));

                // Ch2ゾーン 1=in / 0=out
                count = Math.Min(Math.Max(ampCh2Zones - (ss * i), 0), ss);
                // Same trace for channel 2 with count 1: the parent gets "11111110" and the next
                // unit "11111111".
                ampel.SetAttributeValue("Amp2Zone", "".PadRight(count, '0').PadLeft(ss, '1'));

                xe.Add(ampel);
            }
        }

        /// <summary>
        /// アンプに接続されたスピーカー回線をアンプ構成に合わせる
        /// On a VX-3004F used with A/B as one line, output (amp - 1) is driven by amp ampId: a
        /// 300LO amp drives only the A zone, any other amp the whole line, and with no amp the
        /// line is unused (the rule ChangeVxABLineSetting applies). An unused line also has its
        /// line options turned off when resetOptions is set.
        /// </summary>
        public void ResetSpeakerRelatedToAmp(string unitId, int ampId, bool resetOptions = true) {
            // Applies only to a VX-3004F whose lines are not set to individual use; other models
            // and an unknown ID return.
            var vxel = this.XVX3000Unit(unitId);
            if (vxel?.Attribute("Model")?.Value != AppConst.VXModel_3004 || vxel.Attribute("LineHowToUse")?.Value == AppConst.UseAsIndividual) {
                return;
            }

            // If no AudioOutput has the derived ID, the document is left unchanged.
            var aout = vxel.Elements("AudioOutput").FirstOrDefault(x => AttrToInt(x, "ID") == ampId - AppConst.AmpMinRangeStart);
            if (aout == null) {
                return;
            }

            var model = vxel.Elements("DAUnit").FirstOrDefault(x => AttrToInt(x, "ID") == ampId)?.Attribute("Model")?.Value;
            var use = model == null ? AppConst.UnUse : model == AppConst.AMPModel_300LO ? AppConst.UseAZone : AppConst.Use;
            aout.SetAttributeValue("SpeakerLineUse", use);

            // Lines set to Use or UseAZone keep their interlock, attenuator, end-of-line and
            // isolator settings.
            if (use == AppConst.UnUse && resetOptions) {
                aout.SetAttributeValue("LineInterlock", AppConst.UnUse);
                aout.SetAttributeValue("AttenuatorUse", AppConst.UnUse);
                aout.SetAttributeValue("EndofLineUnitUse", AppConst.UnUse);
                aout.SetAttributeValue("IsolatorLink", AppConst.UnUse);
            }
        }

        /// <summary>
        /// 相互場外スピーカーの紐づいてるVXを取得する
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public Dictionary<string, HashSet<int>> GetLoZonesSS(string unitId, params AmpCh[] target) {
            // The requested unit always has an entry, empty when nothing is found, so callers can
            // index it even for an unknown ID.
            var ret = new Dictionary<string, HashSet<int>>() { { unitId, new HashSet<int>() } };
            // add creates a set for an ID on first use, and the HashSet drops repeated zones.
            Action<string, int> add = (id, zone) => {
                if (ret.TryGetValue(id, out var set) == false) {
                    ret[id] = set = new HashSet<int>();
                }
                set.Add(zone);
            };

            var vxel = this.XVX3000Unit(unitId);
            if (vxel == null) {
                return ret;
            }

            // An extension unit is redirected to its parent, and zones are keyed by the parent's
            // and extension units' IDs while the original ID's entry stays in the result. A unit
            // without ExtendedParentID is treated as its own parent.
            var pid = vxel.Attribute("ExtendedParentID")?.Value ?? (unitId);
            if (pid != unitId) {
                vxel = this.XVX3000Unit(pid);
                if (vxel == null) {
                    return ret;
                }
                unitId = pid;
            }

            var model = vxel.Attribute("Model")?.Value;
            // These are the IDs of 300LO amps, and an unparseable ID becomes int.MaxValue. An
            // empty target keeps them all; otherwise only IDs whose AmpCh cast is listed are kept.
            var amp = vxel.Elements("DAUnit")
                .Where(x => { return x.Attribute("Model")?.Value == AppConst.AMPModel_300LO; })
                .Select(x => { return AttrToInt(x, "ID", int.MaxValue); })
                .Where(x => { return target.Length == 0 || target.Contains((AmpCh)x); })
                .ToArray();

            #region 組合せ再計算
            if (model == AppConst.VXModel_3004) {
                // On a VX-3004F each Lo amp x contributes the A/B zone pair of output x - 1, all
                // under the parent ID.
                foreach (var zone in amp.SelectMany(x => { return AppConst.PairABZone(x - 1); })) {
                    add(unitId, zone);
                }
            }
            else {
                // 親を除く拡張VXの列
                var vxids = this.XVX3000Unit()
                    .Where(x => { return x.Attribute("ExtendedParentID")?.Value == unitId && x.Attribute("ID")?.Value != unitId; })
                    .Select(x => { return x.Attribute("ID")?.Value; })
                    .OrderBy(x => { return StringToInt(x, int.MaxValue); })
                    .ToList();

                // 親を除く拡張VX分のIDをゼロ枠に変換しておく
                foreach (var id in vxids) {
                    // Each extension unit gets an empty entry up front, so every child appears in
                    // the result even with no Lo zones.
                    ret[id] = new HashSet<int>();
                }

                if (model == AppConst.VXModel_3008) {
                    var parentId = unitId;
                    // Unlike vxids, ids keeps the parent when it names itself as ExtendedParentID,
                    // so the parent's own scope is scanned too.
                    var ids = this.XVX3000Unit()
                        .Where(x => { return x.Attribute("ExtendedParentID")?.Value == unitId; })
                        .Select(x => { return x.Attribute("ID")?.Value; })
                        .OrderBy(x => { return StringToInt(x, int.MaxValue); })
                        .ToList();
                    if (amp.Any(x => { return x == (int)AmpCh.Ch1; })) {
                        // 左構成にLoが接続されている
                        for (int i = 0; i < ids.Count; i++) {
                            // 自分以下のアンプを調べる
                            var idx = ids[i];
                            for (int j = 0; j <= AppConst.AudioOutputRangeEnd_Vx3008; j++) {
                                // Zone j reads the character at index AudioOutputRangeEnd_Vx3008 -
                                // j, counting from the right end, and the zone is added when that
                                // character is '1'. When XAmpScope gives no string, every zone of
                                // that unit is added. For an eight-character scope ending at index
                                // 7, "00000011" adds zones 0 and 1.
                                if (this.XAmpScope(parentId, idx, "Amp1Zone") is string amp1) {
                                    // Amp1ScopeにLoが接続されているアンプ
                                    if ("1" != amp1.Substring(AppConst.AudioOutputRangeEnd_Vx3008 - j, 1)) {
                                        continue;
                                    }
                                }
                                add(idx, j);
                            }
                        }
                    }

                    if (amp.Any(x => { return x == (int)AmpCh.Ch2; })) {
                        // 右構成にLoが接続されている
                        for (int i = 0; i < ids.Count; i++) {
                            // 自分以下のアンプを調べる
                            var idx = ids[i];
                            for (int j = 0; j <= AppConst.AudioOutputRangeEnd_Vx3008; j++) {
                                // Channel 2 repeats the scan over Amp2Zone; zones a unit gets from
                                // both channels merge into one set.
                                if (this.XAmpScope(parentId, idx, "Amp2Zone") is string amp2) {
                                    // Amp2ScopeにLoが接続されているアンプ
                                    if ("1" != amp2.Substring(AppConst.AudioOutputRangeEnd_Vx3008 - j, 1)) {
                                        continue;
                                    }
                                }
                                add(idx, j);
                            }
                        }
                    }
                }
                else if (model == AppConst.VXModel_3016) {
                    // 1列目にあるLoアンプの接続を見ていく
                    if (amp.Any(x => { return (AmpCh)x == AmpCh.Ch1; })) {
                        // アンプ1列目にLoがある→親ゾーン追加
                        add(unitId, AppConst.Vx3016_LoZone_Ch1);
                    }

                    // 2列目のどこかにLoある→最終拡張VXゾーン追加
                    if (amp.Any(x => { return (AmpCh)x == AmpCh.Ch2; })) {
                        // On a VX-3016F the Ch2 Lo zone goes to the extension unit with the
                        // highest numeric ID, or to the parent when there is none.
                        add(vxids.LastOrDefault() ?? unitId, AppConst.Vx3016_LoZone_Ch2);
                    }
                }
            }
            #endregion

            return ret;
        }

        /// <summary>
        /// スロットがディスクノートならスピーカーセレクタのアンプ数値を増やす
        /// </summary>
        /// <param name="unitId"></param>
        public void ResetInterlockSpeakerSelector(string unitId) {
            // Loアンプ設定ボックス変更時
            var vxel = this.XVX3000Unit(unitId);
            if (vxel == null) {
                return;
            }

            var model = vxel.Attribute("Model")?.Value;
            if (model != AppConst.VXModel_3008) {
                return;
            }

            // The counts and amps used are those of the unit named by ExtendedParentID. A missing
            // attribute or parent makes amp null, and the null length fails the two-amp test.
            var pid = vxel.Attribute("ExtendedParentID")?.Value;
            var pvxel = this.XVX3000Unit(pid);
            var amp = pvxel?.Elements("DAUnit")
                .Where(x => { return x.Attribute("ID")?.Value != AppConst.StandbyAmpID; })
                .ToArray();
            if (amp?.Length != 2) {
                return;
            }

            // Loアンプが1つでもあったら終わる
            var loamps = amp.Where(x => { return x.Attribute("Model")?.Value == AppConst.AMPModel_300LO; }).ToArray();
            // This is the reverse of ResetSpeakerSelector: both amps must be non-Lo.
            if (loamps.Length != 0) {
                return;
            }

            // Collects every output whose line use is Use, across the parent and all its extension
            // units. The query is lazy and is enumerated again by Any and Count. Nothing changes
            // unless one of these outputs has LineInterlock set to Use.
            var hasInterlockSpeaker = this.XVX3000Unit()
                .Where(x => { return x.Attribute("ExtendedParentID")?.Value == pid; })
                .Elements("AudioOutput")
                .Where(x => { return x.Attribute("SpeakerLineUse").Value == AppConst.Use; });
            if (!hasInterlockSpeaker.Any(x => { return x.Attribute("LineInterlock").Value == AppConst.Use; })) {
                return;
            }

            // 全拡張VXはHi/Hiと仮定して、接続アンプをカウントしない
            // 対象VXの列
            var vxids = new[] { pid }.Concat(
                XVX3000Unit()
                .Where(x => { return x.Attribute("ExtendedParentID")?.Value == pid && x.Attribute("ID")?.Value != pid; })
                .Select(x => { return x.Attribute("ID")?.Value; })
                .OrderBy(x => { return StringToInt(x, int.MaxValue); })).ToArray();

            var ss = AppConst.AudioOutputCount(model);
            var total = ss * vxids.Length; // 対象のゾーン総数
            var ampCh1Zones = 0; // 対象ゾーン数ch1
            var ampCh2Zones = 0; // 対象ゾーン数ch2

            #region 組合せ再計算

            // Integer division applies only to the output count. Channel 1 gets total minus half
            // the used outputs, rounded down, and channel 2 the rest: total 16 with 3 used outputs
            // gives 15 and 1.
            ampCh1Zones = total - hasInterlockSpeaker.Count() / 2;
            ampCh2Zones = total - ampCh1Zones;
            #endregion

            // The counts and scopes are written to the parent's VX-3008F, created from the default
            // template if absent, with the same run layout as in ResetSpeakerSelector.
            var xe = pvxel.Element("VX-3008F");
            if (xe == null) {
                xe = DefaultElement.UnitConfig_VX3000Unit_VX3008F();
                pvxel.Add(xe);
            }

            xe.SetAttributeValue("Ch1SpeakerCount", ampCh1Zones);
            xe.SetAttributeValue("Ch2SpeakerCount", ampCh2Zones);

            // ゾーン記述を初期化
            xe.Elements("AmpScope")?.Remove();
            for (int i = 0; i < vxids.Length; i++) {
                var ampel = DefaultElement.UnitConfig_VX3000Unit_VX3008F_AmpScope(vxids[i]);

                // Ch1ゾーン 1=in / 0=out
                var count = Math.Min(Math.Max((total - ampCh1Zones) - (ss * i), 0), ss);
                ampel.SetAttributeValue("Amp1Zone", "".PadRight(count, '1').PadLeft(ss, '0'));

                // Ch2ゾーン 1=in / 0=out
                count = Math.Min(Math.Max(ampCh2Zones - (ss * i), 0), ss);
                ampel.SetAttributeValue("Amp2Zone", "".PadRight(count, '0').PadLeft(ss, '1'));

                xe.Add(ampel);
            }
        }
        #endregion

        /// <summary>
        /// VX_StdAmpシェアリング情報を初期化
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="to"></param>
        /// <param name="from"></param>
        public void ResetVxStandbyAmp(string unitId, bool from, bool to) {
            // Surveillance may be missing. The ?. calls below then skip the StandbyInput updates,
            // but the sharing entries are still removed.
            XElement xe = this.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/Surveillance");

            if (from) {
                // from: covers every sharing block sourced at this unit. Each target listed in its
                // To children has StandbyInput set unused before the block is removed.
                var froms = this.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing[@From='{unitId}']");
                var tos = froms
                    .SelectMany(x => { return ((IEnumerable)x.XPathEvaluate("./To/@ID")).Cast<XAttribute>(); })
                    .Select(attr => { return attr.Value; });
                foreach (var toId in tos) {
                    xe?.XPathSelectElement($"./Unit[@ID='{toId}']")?.SetAttributeValue("StandbyInput", AppConst.UnUse);
                }
                // Both queries are lazy, so the targets are read in the loop above before the
                // blocks leave the document. If the blocks were removed first, the loop would find
                // none.
                froms.Remove();
            }

            if (to) {
                xe?.XPathSelectElement($"./Unit[@ID='{unitId}']")?.SetAttributeValue("StandbyInput", AppConst.UnUse);
                // to: clears this unit's own standby input and drops it from every block's target
                // list; the blocks themselves remain.
                this.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing/To[@ID='{unitId}']").Remove();
            }
        }

        #region 仮想VX3008Fタグ設定
        /// <summary>
        /// VX3008Fに関するタグを再設定
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="parentId"></param>
        /// <param name="add"></param>
        public void ResetVX3008FTag(string unitId, string parentId, bool add) {
            // A unit equal to its parent leaves the tag unchanged.
            if (unitId == parentId) {
                return;
            }

            /// VirtualVX(=3008F)なら追加したアンプ情報のタグを再生成する
            var vxel = this.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{parentId}' and @ID=@ExtendedParentID and @Model='{AppConst.VXModel_3008}']/VX-3008F");
            // Proceeds only when parentId names a VX-3008F unit that is its own extended parent
            // and already has a VX-3008F element.
            if (vxel == null) {
                return;
            }

            var parent = vxel.Parent;
            if (parent?.XPathSelectElements($"./DAUnit[@ID!='{AppConst.StandbyAmpID}']")?.Count() != 2) {
                // アンプ構成が揃っていなければゾーン設定を初期化
                vxel.SetAttributeValue("Ch1SpeakerCount", "0");
                vxel.SetAttributeValue("Ch2SpeakerCount", "0");
                vxel.Elements("AmpScope")?.Remove();
                return;
            }

            // ids holds the extension units now in the document, without the parent. On removal
            // the removed unit is added back so its old position can be found, and the set keeps
            // it once even if it is still listed.
            var ids = new HashSet<string>(GetAttrs($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID!=@ExtendedParentID and @ExtendedParentID='{parentId}']/@ID"));
            if (!add) {
                ids.Add(unitId);
            }

            // This is a numeric sort, so "2" sorts before "10". The numeric position found
            // below relies on this order.
            var idsList = ids.OrderBy(id => StringToInt(id, int.MaxValue)).ToList();

            // 対象ゾーン総数
            var ss = AppConst.AudioOutputRangeEnd_Vx3008 - AppConst.AudioOutputRangeStart + 1;
            int ampCh1Zones; // 対象ゾーン数ch1
            int ampCh2Zones; // 対象ゾーン数ch2
            if (add) {
                // ampCh1Zones counts the '1' positions of Amp1Zone (total minus the channel 1
                // count) and ampCh2Zones the '0' positions of Amp2Zone, both filled from the
                // parent onward. When the new unit is already a child, ss times the child count
                // equals the old total of parent plus old children.
                ampCh1Zones = ss * (idsList.Count) - StringToInt(vxel.Attribute("Ch1SpeakerCount")?.Value, 0);
                ampCh2Zones = StringToInt(vxel.Attribute("Ch2SpeakerCount")?.Value, 0);

                #region 組合せ再計算

                // デフォルト設定に挿入するので、登録ID < 挿入ID < 次のID に差し込む&先頭にParentID入れる
                var id = StringToInt(unitId, int.MaxValue);
                // idx is the first child whose numeric ID is not below the new one. Once the
                // parent sits at the front it becomes idx + 1, and -1 becomes the list end.
                var idx = idsList.FindIndex(x => id <= StringToInt(x, int.MaxValue));
                idsList.Insert(0, parentId);
                idx = idx == -1 ? idsList.Count : idx + 1;
                var idCount = ss * idx;

                // CHゾーン・スピーカー数が未来の場合は数を追加
                if ((ss * idx) <= ampCh1Zones) {
                    ampCh1Zones += ss;
                }

                if (idCount < ampCh2Zones) {
                    ampCh2Zones += ss;
                }

                // 最終的なデフォルトの状態を設定しておく
                if (idsList.IndexOf(unitId) == -1) {
                    // The new unit is inserted only when absent, so it appears once.
                    idsList.Insert(idx, unitId);
                }
                #endregion
            }
            else {
                idsList.Insert(0, parentId);
                // The list already holds the removed unit, so ss times the list size is the total
                // before removal.
                ampCh1Zones = ss * idsList.Count - StringToInt(vxel.Attribute("Ch1SpeakerCount")?.Value, 0);
                ampCh2Zones = StringToInt(vxel.Attribute("Ch2SpeakerCount")?.Value, 0);

                #region 組合せ再計算
                var idx = idsList.IndexOf(unitId);

                // 対象の登録位置がCHゾーンの境界より左の場合、境界位置をひとつ右にズラす
                var idCount = ss * idx;
                // A run extending past the removed unit's start loses the part inside that unit,
                // at most ss. With ampCh1Zones 23 and the unit at idx 1 (idCount 8), 23 - min(15,
                // 8) = 15; a run of 12 ends inside the unit and drops to 8.
                if (idCount < ampCh1Zones) {
                    ampCh1Zones -= Math.Min(ampCh1Zones - idCount, ss);
                }

                // 対象の登録位置がCHゾーンの境界より左の場合、境界位置をひとつ右にズラす
                if (idCount < ampCh2Zones) {
                    ampCh2Zones -= Math.Min(ampCh2Zones - idCount, ss);
                }

                // 最終的なデフォルトの状態を設定しておく
                idsList.RemoveAt(idx);
                #endregion
            }

            // 変更個所をセットしていく
            vxel.SetAttributeValue("Ch1SpeakerCount", ss * idsList.Count - ampCh1Zones);
            vxel.SetAttributeValue("Ch2SpeakerCount", ampCh2Zones);

            // ゾーン記述を初期化
            vxel.Elements("AmpScope")?.Remove();
            // Scopes follow idsList order. Each unit takes a full ss run while at least ss remain,
            // then a partial right-aligned run, then nothing. Continuing the add trace, 23 gives
            // the parent and unit 3 "11111111" and unit 5 "01111111".
            foreach (var id in idsList) {
                var ampel = InitUnitConfig_VX3000Unit_VX3008F_AmpScope(parentId, id, out var _);

                // Ch1ゾーン 1=in / 0=out
                string ch1Zone;
                if (ampCh1Zones >= ss) {
                    ch1Zone = "11111111";
                    ampCh1Zones -= ss;
                }
                else if (ampCh1Zones <= 0) {
                    ch1Zone = "00000000";
                }
                else {
                    ch1Zone = "".PadRight(ampCh1Zones, '1').PadLeft(ss, '0'); // ampCh1Zones > 0 && ampCh1Zones < ss
                    ampCh1Zones = 0;
                }
                ampel.SetAttributeValue("Amp1Zone", ch1Zone);

                // Ch2ゾーン 1=in / 0=out
                string ch2Zone;
                // Channel 2 inverts the characters: a fully covered unit is all '0' and an
                // uncovered one all '1'.
                if (ampCh2Zones >= ss) {
                    ch2Zone = "00000000";
                    ampCh2Zones -= ss;
                }
                else if (ampCh2Zones <= 0) {
                    ch2Zone = "11111111";
                }
                else {
                    ch2Zone = "".PadRight(ampCh2Zones, '0').PadLeft(ss, '1'); // ampCh2Zones > 0 && ampCh2Zones < ss
                    ampCh2Zones = 0;
                }
                ampel.SetAttributeValue("Amp2Zone", ch2Zone);
            }
        }
        #endregion
    }
}
