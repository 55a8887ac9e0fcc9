/*
 * Clears every reference to a deleted syllable, event source, chime source or zone pattern so that
 * the shared configuration stays consistent. Each Reset method finds the elements in Xdoc that
 * refer to the given ID and then removes them, points them at AppConst.NoItem, or disables them.
 * The IDs of the patterns or sequences that own those elements are gathered in a HashSet, so each
 * owner is reset only once afterwards, even when several of its children matched.
 * ResetEvSyllableDataTag passes the IDs of the chime sources it clears on to ResetChimeSourceTag.
 * ResetEvSourceTag and ResetZonePatternTag change the Vxd and VXP object models as well as the
 * XML.
 */
using DataClass;
using DataClass.vxp;
using DataClass.vxd;
using Log;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel
{
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
    {
        /// <summary>
        /// 音声固定番号付きの固定追加音氏名を一致する番号にクリアする。
        /// </summary>
        /// <param name="no">固定追加音氏名</param>
        public void ResetEvSyllableDataTag(String? no)
        {
            // A null or empty number returns before anything is removed, so no XPath query is ever
            // built with an empty value.
            if (String.IsNullOrEmpty(no))
            {
                return;
            }

            // 固定追加音設定のブロック情報を初期化
            XEVSource().SelectMany(x => x.Elements("Syllable")
                        .Where(y => y.Attribute("Type")?.Value == AppConst.BindEvKind_File && y.Attribute("No")?.Value == no)).Remove();

            // チャイム音設定↓
            var chimeElements = Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/EVSetting/ChimeSource[@SyllableNo='{no}']");
            // Each ChimeSource that used this syllable is first set to NoItem. Its ID is then
            // passed on, so that priorities, broadcast patterns and RM chime settings that point
            // at the chime are cleared too.
            foreach (var chimeElement in chimeElements)
            {
                chimeElement.SetAttributeValue("SyllableNo", AppConst.NoItem);
                // When a ChimeSource has no ID attribute this passes null, and ResetChimeSourceTag
                // returns without doing anything.
                ResetChimeSourceTag(chimeElement.Attribute(AppConst.ID_)?.Value);
            }
        }

        /// <summary>
        /// イベントIDを持つタグの属性値を初期化する
        /// </summary>
        /// <param name="evId">イベントID</param>
        public void ResetEvSourceTag(String evId)
        {
            // An empty evId returns at once; otherwise it would be put into every XPath predicate
            // below.
            if (string.IsNullOrEmpty(evId))
                return;

            //--- 一致要素属性等の処理対象タグの共通化

            string type = GetAttr(
                $"//{AppConst.VxElement}/SystemPreset/EVSetting/EVSource[@ID='{evId}']", "Type", "");

            // イベントに存在する優先順位タグの設定削除処理で消されていなかったならデフォルトの値に戻す
            if (type == AppConst.EvSourceType_Emergency || type == AppConst.EvSourceType_Alert
                || type == AppConst.EvSourceType_Evacuate || type == AppConst.EvSourceType_Restoration
                || type == AppConst.EvSourceType_EmgWarning || type == AppConst.EvSourceType_Page || type == AppConst.EvSourceType_BGM)
            {
                // For these event types the EVPriority entry is kept and its Value is set back to
                // the default for the type. The null-conditional call leaves the document
                // unchanged when no element comes back. Any other type has its EVPriority entries
                // removed instead.
                InitPriority_EVPriority(evId, out _)?.SetAttributeValue("Value", AppConst.PriorityDefaultValue(type));
            }
            else
            {
                // 優先設定のイベント設定削除
                Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Priority/EVPriority[@ID='{evId}']").Remove();
            }

            // 優先設定のパターン種類毎の設定削除
            var patternIdRes = new HashSet<string>();
            (Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Pattern/BasePattern/" +
                $"InputSource[@{AppConst.Kind_}='{AppConst.InputSourceKind_Ev}']/EV[@No='{evId}']").Select(e => e.Parent)).ToList()
                .ForEach(e => { patternIdRes.Add(e.Parent?.Attribute(AppConst.ID_)?.Value!); e.Remove(); });
            // The statement above removes the whole InputSource (the parent of each matching EV)
            // from every BasePattern and records the ID of that BasePattern. ToList collects the
            // matches before any removal. A BasePattern without an ID adds null, which is dropped
            // here so that ResetBasePatternTag never receives it.
            patternIdRes.Remove(null!);

            // Duplicates collapse in the set. For example, two EV inputs of BasePattern "5" that
            // both hold evId add "5" twice, but ResetBasePatternTag("5") runs only once.
            foreach (var patternId in patternIdRes)
            {
                ResetBasePatternTag(patternId);
            }

            // The set is reused for the next category. Without this Clear, base pattern IDs would
            // also be passed to ResetGeneralBroadcastPatternTag.
            patternIdRes.Clear();

            // 定時放送設定の放送ソースの再生種類を'なし'とする。
            foreach (var element in Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Pattern/" +
                $"GeneralBroadcastPattern/InputSource[@Kind='{AppConst.InputSourceKind_Ev}']/EV[@No='{evId}']"))
            {
                // Unlike base patterns, a general broadcast pattern keeps its EV element. Its No
                // becomes NoItem and the owning pattern (two levels up) is marked UnUse.
                patternIdRes.Add(element.Parent?.Parent?.Attribute(AppConst.ID_)?.Value!);
                element.SetAttributeValue("No", AppConst.NoItem);
                element.Parent?.Parent?.SetAttributeValue(AppConst.Enable_, AppConst.UnUse);
            }

            patternIdRes.Remove(null!);

            foreach (var patternId in patternIdRes)
            {
                ResetGeneralBroadcastPatternTag(patternId, false, false);
            }

            // The set is emptied again so that only emergency sequence IDs reach
            // ResetEmergencySequenceTag.
            patternIdRes.Clear();

            // 緊急シーケンスの初期化
            foreach (var (seqKey, phase) in Instance.Vxd.EmergencySequence.SelectMany(s => s.Value.Phases.Values.Select(p => (s.Key, p))).Where(t => t.p.EvType == 0 && t.p.MessageID.ToString() == evId))
            {
                // This set holds the IDs of the emergency sequences that own the matching phases.
                patternIdRes.Add(seqKey.ToString());
                // Only phases with EvType 0 match, compared as text, so evId "12" matches
                // MessageID 12. This changes the Vxd emergency sequence objects, not Xdoc.
                phase.MessageID = (short)DataConst.NoItem;
            }

            patternIdRes.Remove(null!);

            // Each sequence that owned at least one cleared phase is reset once, whatever the
            // number of its phases that matched.
            foreach (var emergenceSequenceId in patternIdRes)
            {
                ResetEmergencySequenceTag(emergenceSequenceId, true);
            }

            // 除外ボタン、遠隔操作子機、アナログコントローラ、CT20部品のEVマクロ機能設定の削除
            foreach (var condition in new string[] { $"@{AppConst.Function_}='{AppConst.EvFuncRmPageBgmStart}' and @{AppConst.Data1_}='{AppConst.RmpageType_Ev}' and @{AppConst.Data2_}='{evId}'", $"@{AppConst.Function_}='{AppConst.EvFuncEmgRecover}' and @{AppConst.Data1_}='{evId}'" })
            {
                // Two kinds of content refer to an event ID. Remote page/BGM start keeps it in
                // Data2 (with Data1 giving the EV type), and emergency recover keeps it in Data1.
                // Both kinds are searched in control input, RM key, PM control input and CT key
                // events.
                foreach (var element in Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Event/VXEvent/ControlInputEvent/Content[{condition}]")
                    .Concat(Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{condition}]"))
                    .Concat(Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[{condition}]"))
                    .Concat(Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{condition}]")))
                {
                    // The function is set to unused and every mode, output and data field is reset
                    // together. This way no content keeps the old evId in Data1 or Data2.
                    element.SetAttributeValue(AppConst.Function_, AppConst.EvFuncUnused);
                    element.SetAttributeValue(AppConst.Mode_, AppConst.DisableV);
                    element.SetAttributeValue(AppConst.ControlOutput_, AppConst.NoItem);
                    element.SetAttributeValue(AppConst.Data1_, AppConst.DisableV);
                    element.SetAttributeValue(AppConst.Data2_, AppConst.DisableV);
                    element.SetAttributeValue(AppConst.Data3_, AppConst.DisableV);
                    element.SetAttributeValue(AppConst.Data4_, AppConst.DisableV);
                }
            }
        }

        /// <summary>
        /// チャイム音IDを持つタグの属性値を初期化する
        /// </summary>
        /// <param name="id">チャイム音ID</param>
        public void ResetChimeSourceTag(string? id)
        {
            // A null or empty ID returns at once, which also ends the call from
            // ResetEvSyllableDataTag when a ChimeSource has no ID.
            if (string.IsNullOrEmpty(id))
                return;

            // 共通処理開始******

            // 優先設定のチャイム音毎の設定削除
            Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Priority/ChimePriority[@ID='{id}']").Remove();

            // This set collects the IDs of the general broadcast patterns whose chime input
            // pointed at this chime, so that each is reset once.
            var patternIdRes = new HashSet<string>();

            // 定時放送設定のチャイムの設定削除
            Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Pattern/GeneralBroadcastPattern/" +
                $"InputSource[@{AppConst.Kind_}='2']/Chime[@No='{id}']").ToList().ForEach(x =>
                {
                    // The pattern ID comes from the grandparent of the Chime element, which is the
                    // GeneralBroadcastPattern that owns the InputSource.
                    patternIdRes.Add(x.Parent?.Parent?.Attribute(AppConst.ID_)?.Value!);
                    x.SetAttributeValue("No", AppConst.NoItem);

                    // 再生種類が'なし'になるしパターンのタグの有効種類は未使用に変更する。
                    x.Parent?.Parent?.SetAttributeValue(AppConst.Enable_, AppConst.UnUse);
                });

            // A pattern without an ID attribute adds null. It is removed here so that
            // ResetGeneralBroadcastPatternTag is never called with null.
            patternIdRes.Remove(null!);

            foreach (var patternId in patternIdRes)
            {
                // This runs after all matching inputs have been set to NoItem and their patterns
                // disabled, so each reset sees the pattern already changed.
                ResetGeneralBroadcastPatternTag(patternId, false, false);
            }

            // RM-20部品やCT-20部品の場合放送チャイムの設定値をチャイム番号初期値にする
            Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/UnitConfig/VX-3000Unit/RMUnit/Chime/" +
                $"General[(@{AppConst.StatChimeEnable_}='{AppConst.RmChimeUse_UserChime}' and @{AppConst.StartUserChimeNo_}='{id}') " +
                $"or (@{AppConst.StopChimeEnable_}='{AppConst.RmChimeUse_UserChime}' and @{AppConst.StopUserChimeNo_}='{id}')]").Concat(
                    Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/UnitConfig/VX-3000Unit/RMUnit/Chime/" +
                        $"Emergency[(@{AppConst.StatChimeEnable_}='{AppConst.RmChimeUse_UserChime}' and @{AppConst.StartUserChimeNo_}='{id}') " +
                        $"or (@{AppConst.StopChimeEnable_}='{AppConst.RmChimeUse_UserChime}' and @{AppConst.StopUserChimeNo_}='{id}')]")).ToList().ForEach(x =>
                        {
                            // An element can match through its start clause, its stop clause or
                            // both, so each side is checked on its own. For example, if start uses
                            // user chime 3 and stop uses user chime 4, resetting ID 3 clears only
                            // the start pair.
                            if (x.Attribute(AppConst.StatChimeEnable_)?.Value == AppConst.RmChimeUse_UserChime)
                            {
                                if (x.Attribute(AppConst.StartUserChimeNo_)?.Value == id)
                                {
                                    // The enable flag and the chime number are reset together, so
                                    // the element never says a user chime is in use while holding
                                    // no number.
                                    x.SetAttributeValue(AppConst.StatChimeEnable_, AppConst.RmChimeUse_Unused);
                                    x.SetAttributeValue(AppConst.StartUserChimeNo_, AppConst.NoItem);
                                }
                            }

                            // The stop side is checked separately, after the start side, so an
                            // element that uses the same chime for both is cleared on both sides.
                            if (x.Attribute(AppConst.StopChimeEnable_)?.Value == AppConst.RmChimeUse_UserChime)
                            {
                                if (x.Attribute(AppConst.StopUserChimeNo_)?.Value == id)
                                {
                                    x.SetAttributeValue(AppConst.StopChimeEnable_, AppConst.RmChimeUse_Unused);
                                    x.SetAttributeValue(AppConst.StopUserChimeNo_, AppConst.NoItem);
                                }
                            }
                        });

            // 共通処理終了******

            // 定時放送設定のチャイム設定のnoが該当チャイムの場合No0に変更
            foreach (var xele in Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Pattern/GeneralBroadcastPattern/" +
                $"Chime[@PreChime='{id}' or @PostChime='{id}']"))
            {
                // PreChime and PostChime are checked one by one because the XPath matched on
                // either. Only clearing PreChime also sets WaitTime to "0".
                if (xele.Attribute("PreChime")?.Value == id)
                {
                    xele.SetAttributeValue("PreChime", AppConst.NoItem);
                    xele.SetAttributeValue("WaitTime", "0");
                }

                if (xele.Attribute("PostChime")?.Value == id)
                {
                    xele.SetAttributeValue("PostChime", AppConst.NoItem);
                }
            }
        }

        /// <summary>
        /// ゾーンパターンIDを持つタグの属性値を初期化する
        /// </summary>
        /// <param name="patternId">ゾーンパターンID</param>
        /// <param name="nestCheck">参照している定時放送設定も<seealso cref="ResetGeneralBroadcastPatternTag"/>で更新する</param>
        /// <param name="remove">この呼出で対象項目を削除する</param>
        public void ResetZonePatternTag(String? patternId = null, Boolean nestCheck = true, Boolean @remove = false)
        {
            // ゾーンに含まれていないなら処理スキップ
            foreach (var xele in Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Pattern/ZonePattern" +
                (patternId == null ? string.Empty : $"[@ID='{patternId}']"))
                .Where(e => e.XPathSelectElement($"./VX[@{AppConst.Zone_}!='{AppConst.ZoneDefaultValue}']") == null &&
                e.XPathSelectElement($"./{AppConst.ExtNW_}[@{AppConst.Zone_}!='{AppConst.ZoneDefaultValue}']") == null).ToArray())
            {
                // The loop above covers every ZonePattern when patternId is null, or only the
                // pattern with that ID. It keeps only patterns where no VX or ExtNW child has a
                // Zone other than ZoneDefaultValue. ToArray collects them before any is removed.
                // An ID that is missing or that does not parse as ushort skips the pattern
                // entirely.
                string? id;
                // 紐づけが最後ならzone配下のxmlタグを全て削除する。

                if (!string.IsNullOrEmpty(id = xele.Attribute(AppConst.ID_)?.Value) && ushort.TryParse(id, out var pId))
                {
                    // If the current system still has any zone entry with RlPatternID other than
                    // NoItem, the pattern is still in use and is left unchanged. When RecentSystem
                    // or its RsZone entry is null, "== true" makes the test false and the reset
                    // goes on.
                    if (VXP.Ins.RecentSystem?.RsZone[pId]?
                        .Any(x => x.Value.RlPatternID != DataConst.NoItem) == true)
                    {
                        continue;
                    }

                    // Only the VX and ExtNW children are removed here; the ZonePattern element
                    // itself is removed only when remove is true.
                    xele.XPathSelectElements("./VX").Remove();
                    xele.XPathSelectElements($"./{AppConst.ExtNW_}").Remove();
                    // ゾーンパターンを使用している定時放送パターンの参照をリセット
                    foreach (var curXe in Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Pattern/" +
                        $"GeneralBroadcastPattern/OutputTarget[@{AppConst.Kind_}='{AppConst.OutputTargetKind_ZonePattern}']/" +
                        $"ZonePattern[@No='{id}']"))
                    {
                        // Each general broadcast output that pointed at this zone pattern is set
                        // to NoItem, and the owning broadcast pattern is set to UnUse.
                        curXe.SetAttributeValue("No", AppConst.NoItem);

                        var curXe2 = curXe.Parent?.Parent;
                        curXe2?.SetAttributeValue(AppConst.Enable_, AppConst.UnUse);

                        // 定時放送パターンを使用している他のパターンの参照をリセット
                        if (nestCheck)
                        {
                            // When nestCheck is false the broadcast pattern is only disabled here
                            // and is not reset further.
                            ResetGeneralBroadcastPatternTag(curXe2?.Attribute(AppConst.ID_)?.Value, false, false);
                        }
                    }

                    // 出力の出力先で使われているパターンの出力音量を削除
                    Vxd.EmergencyBroadcastPattern.Values.SelectMany(x => x.Phases.Values.Select(y => y.Output).Where(y => y?.ZonePattern != null && y.ZonePattern.ZonePattern == pId)).ToList().ForEach(x => x.ZonePattern.Initialize());

                    // ゾーンパターンを使っているイベントの機能設定をリセットする。
                    // 「ゾーンパターン」のコールバック機能
                    // 事前選択パターン変更、呼出開始、エリアパターンスキャン変更時の注意放送切替
                    foreach (var tuple in new Tuple<String, bool>[]
                    {
                        new Tuple<string, bool>($"@{AppConst.Function_}='{AppConst.EvFuncRmPreliminarySelPattern}' and @{AppConst.Data1_}='{id}'", false),
                        new Tuple<string, bool>($"@{AppConst.Function_}='{AppConst.EvFuncRmTalk}' and @{AppConst.Data1_}='{id}'", true),
                        new Tuple<string, bool>($"@{AppConst.Function_}='{AppConst.EvFuncEmgWarningSignal}' and @{AppConst.Data2_}='{AppConst.EventPatternKind_Pattern}' and @{AppConst.Data3_}='{id}'", false),
                        new Tuple<string, bool>($"@{AppConst.Function_}='{AppConst.EvFuncZoneVolumeReduce}' and @{AppConst.Data1_}='{id}' and @{AppConst.Data3_}='{AppConst.EventPatternKind_Pattern}'", false),
                        new Tuple<string, bool>($"@{AppConst.Function_}='{AppConst.EvFuncZoneVolumeAdjust}' and @{AppConst.Data1_}='{id}' and @{AppConst.Data3_}='{AppConst.EventPatternKind_Pattern}'", false),
                        new Tuple<string, bool>($"@{AppConst.Function_}='{AppConst.EvFuncVolumeOutput}' and @{AppConst.Data1_}='{AppConst.EventPatternKind_Pattern}' and @{AppConst.Data2_}='{id}'", false)
                    })
                    {
                        // The statement above resets the output zone pattern in every emergency
                        // broadcast phase that used pId. Each condition is then searched in five
                        // event locations, which here include CT volume events.
                        foreach (var unitelement in Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Event/VXEvent/ControlInputEvent/Content[{tuple.Item1}]")
                               .Concat(Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{tuple.Item1}]"))
                               .Concat(Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[{tuple.Item1}]"))
                               .Concat(Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Event/VXEvent/CTEvent/VolumeEvent/Content[{tuple.Item1}]"))
                               .Concat(Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[{tuple.Item1}]")))
                        {
                            // Item2 is true only for the RM talk entry. That entry keeps its
                            // function, and its Data1 becomes NoItem instead of DisableV. Every
                            // other match has its function set to unused.
                            if (!tuple.Item2)
                            {
                                unitelement.SetAttributeValue(AppConst.Function_, AppConst.EvFuncUnused);
                            }
                            unitelement.SetAttributeValue(AppConst.Mode_, AppConst.DisableV);
                            unitelement.SetAttributeValue(AppConst.ControlOutput_, AppConst.NoItem);
                            unitelement.SetAttributeValue(AppConst.Data1_, tuple.Item2 ? AppConst.NoItem : AppConst.DisableV);
                            unitelement.SetAttributeValue(AppConst.Data2_, AppConst.DisableV);
                            unitelement.SetAttributeValue(AppConst.Data3_, AppConst.DisableV);
                            unitelement.SetAttributeValue(AppConst.Data4_, AppConst.DisableV);
                        }
                    }

                    // 音声設定　VOXタグ
                    foreach (var unitElement in Xdoc.XPathSelectElements($"//{AppConst.VxElement}/SystemPreset/SoundSetting/" +
                   $"InputSetting/VOX[@PatternKind='{AppConst.EventPatternKind_Pattern}' and @Zone='{id}']"))
                    {
                        // VOX inputs bound to this pattern are switched to no pattern kind and
                        // zone 0.
                        unitElement.SetAttributeValue(AppConst.PatternKind_, AppConst.EventPatternKind_None);
                        unitElement.SetAttributeValue(AppConst.Zone_, 0);
                    }

                    // ゾーンパターンを使っている「連動動作を行う」の「連動先」要素
                    if (VXP.Ins.RecentSystem != null)
                    {
                        // Every known system is asked to unlink this pattern of the current
                        // system. This is done only when RecentSystem is set, because its ID is
                        // needed.
                        foreach (var refSystem in VXP.Ins.Systems.Values)
                            refSystem.UnlinkZonePattern((int)DataConst.NoItem, (int)VXP.Ins.RecentSystem.ID, (short)pId);
                    }

                    // When remove is false, the ZonePattern element stays in place with its ID but
                    // without zone children.
                    if (@remove)
                    {
                        xele.Remove();
                    }
                }
            }
        }
    }
}
