/*
 * Updates speaker line settings, extended units and mail notices in the master XML document.
 * ChangeSpeakerLineUse writes SpeakerLineUse on each zone's audio output element and clears
 * dependent settings on disuse. On use, it aligns one bit of each affected zone's Detail string,
 * and the matching audio-abnormity failure flags, across the unit's zones. ClearExtendedVxUnit
 * removes the units tied to a parent. ResetMailNoticeFunctions resets recipients, then mailing
 * lists.
 */
using DataClass;
using DataClass.vxd;
using Helper;
using Log;
using ResourceServiceLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;
using RectangleF = System.Drawing.RectangleF;

namespace MelraRel
{
    /// <summary>
    /// Master Document v5.31.0.11
    /// </summary>
    public partial class XDocMan : System.Windows.Threading.DispatcherObject, INotifyPropertyChanged
    {
        #region ■■ ChangeSpeakerLineUse
        /// <summary>スピーカーラインの使用状態を変更する</summary>
        /// <param name="use">使用状態</param>
        /// <param name="unitId">対象ユニットID</param> 
        /// <param name="zoneId">対象ゾーンID</param>
        public void ChangeSpeakerLineUse(string use, string unitId, params string[] zoneId)
        {
            // With no zone IDs nothing is written, and the zone and failure-pattern alignment
            // below is skipped too.
            if (zoneId.Length == 0)
            {
                return;
            }

            foreach (string id in zoneId)
            {
                XElement e = this.InitUnitConfig_VX3000Unit_AudioOutput(unitId, id, out bool __);

                // A zone whose audio output element comes back null is skipped.
                if (e != null)
                {
                    e.SetAttributeValue("SpeakerLineUse", use);

                    // Disuse also resets interlock, attenuator, EOL, isolator link and ANC values
                    // so none stays attached to an unused line.
                    if (use == AppConst.UnUse)
                    {
                        // インターロックでスピーカーラインを使用に設定された場合は
                        // 未使用への変更で同時変更する
                        e.SetAttributeValue("LineInterlock", AppConst.UnUse);

                        // アッテネータも合わせて未使用へ
                        e.SetAttributeValue("AttenuatorUse", AppConst.UnUse);

                        // EOLも合わせて未使用へ
                        e.SetAttributeValue("EndofLineUnitUse", AppConst.UnUse);

                        // アイソレータリンクを使用時の連結データを削除する
                        e.SetAttributeValue("IsolatorLink", AppConst.UnUse);

                        // ANC機能データを削除する
                        e.SetAttributeValue("ANCSensor", AppConst.NoItem);

                        // 実装ユニットで音声出力のゾーン状態も合わせて変更する
                        this.ResetVxAudioOutputTag(unitId, id);
                    }
                }
            }

            if (use != AppConst.UnUse)
            {
                // 使用設定の場合同じユニットに属する音声出力設定で使用設定のものを対象に
                // 端末出力と聴取のゾーン失報検知要素を使用に設定する

                // ユニット内の
                // 3004以前はゾーンID一覧を
                // 3004はAB系統ゾーンID一覧を作成する

                XElement unitel = XVX3000Unit(unitId);
                string model = unitel?.Attribute("Model")?.Value;

                // For the 3004 model the zones are the given IDs, or each ID plus its A/B pair
                // when lines are used individually; unparsable IDs become 255. Other models take
                // every output from AudioOutputRangeStart across AudioOutputCount(model) outputs,
                // whatever IDs were given.
                var zones = (model == AppConst.VXModel_3004 ?
                    (unitel.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual ?
                        zoneId.Distinct().Select(x => (byte)StringToInt(x, 255)) :
                        zoneId.SelectMany(x => AppConst.PairABZone(StringToInt(x, 255), true)).Distinct()) :
                    Enumerable.Range(AppConst.AudioOutputRangeStart, AppConst.AudioOutputCount(model)).Select(x => (byte)x)).ToArray();

                // ユニットに使用設定のゾーンがあるかも調べる
                var use_sign = zones.Any(x =>
                {
                    var u = XUnitZone(unitId, x.ToString());

                    // A zone counts only if it is enabled and the third character from the end of
                    // its Detail is '1', e.g. "00000100"; a Detail shorter than three characters
                    // yields the default char and does not count.
                    if (u?.Attribute("Enable")?.Value != AppConst.Use)
                    {
                        return false;
                    }

                    int? n = u.Attribute("Detail")?.Value?.ElementAtOrDefault(u.Attribute("Detail").Value.Length - 3);

                    return n == '1';
                }) ? '1' : '0';

                // use_sign is '1' if any zone already has the bit, else '0', so this loop makes
                // the bit the same in every zone.
                foreach (var x in zones)
                {
                    // ゾーン失報要素取得
                    // 無いときは作成しておく
                    XElement zonelist = XUnitZone(unitId, x.ToString());
                    // A missing or short Detail is left-padded to eight characters, e.g. "100"
                    // becomes "00000100"; a longer value keeps its length, since the bit is
                    // counted from the end.
                    char[] chars = (zonelist?.Attribute("Detail")?.Value ?? string.Empty).PadLeft(8, '0').ToCharArray();

                    if (chars[chars.Length - 3] != use_sign)
                    {
                        // The zone element is created only when the bit actually changes.
                        zonelist ??= this.InitSurveillance_Unit_Zone(unitId, x.ToString(), out bool _);

                        chars[chars.Length - 3] = use_sign;

                        // Enable stays on while any '1' remains in the string.
                        zonelist.SetAttributeValue("Enable", chars.Any(x => x == '1') ? AppConst.Use : AppConst.UnUse);
                        zonelist.SetAttributeValue("Detail", new string(chars));

                    }

                }


                // 失報ゾーンのチェック
                foreach (var x in
                    Vxd.FailurePattern.Values.
                    Where(x => x.ZoneKind.HasFlag(ZoneFailureKind.AudioAbnormity)).
                    Select(x => x.ZoneFailure[(ushort)unitId.ToValue(ushort.MaxValue)]).
                    Where(x => x != null))
                {
                    // Same rule for this unit's audio-abnormity failure patterns: if any selected
                    // zone is flagged, all are flagged, otherwise all are cleared.
                    bool b = zones.Any(y => x[y]);

                    foreach (var y in zones)
                    {
                        x[y] = b;
                    }
                }
            }
        }
        #endregion

        #region ■■ ClearExtendedVxUnit
        /// <summary>拡張ユニットの設定を全削除する</summary>
        /// <param name="parentId">親筐体ID</param> 
        public void ClearExtendedVxUnit(string parentId)
        {
            // The XPath keeps units whose ExtendedParentID is parentId but whose ID differs, so
            // the parent stays; ToArray fixes the list before removal.
            foreach (var x in
                Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID!=@ExtendedParentID and @ExtendedParentID='{parentId}']").
                ToArray())
            {
                // Tags are reset while the ID can still be read, then the element is removed.
                this.ResetUnitTag(x.Attribute("ID")?.Value, parentId, true);
                x.Remove();
            }
        }
        #endregion

        #region ■■ ResetMailNoticeFunctions
        /// <summary>メール通知タグをリセットする</summary>
        public void ResetMailNoticeFunctions()
        {
            this.ResetMailRecipient();
            this.ResetMailingList();
        }
        #endregion
    }
}
