/*
 * Flags key-event contents that raise or lower a zone's volume through a zone pattern when none of
 * the pattern's used units is of model AppConst.VXModel_3004 in the unit configuration. Only the
 * document is consulted, so no VXP is passed to the base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using static MelraRel.AppConst;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// イベント定義でゾーン音量調整を行うが、音量調整有効にされていない
    /// </summary>
    internal class Invalid_EventCt_ZoneVolumeDisable : Invalid_EventCtSuper
    {
        public Invalid_EventCt_ZoneVolumeDisable(XDocMan vxd) : base(vxd, null)
        {
        }

        public override InvalidType Type => InvalidType.VXD;

        public override string Description => ResourceServiceLib.Properties.Resources.UiInvalid_Content_DisableAdjustVolumeZoneError;

        /// <summary>
        /// With any true, the loop stops after the first hit. Any exception is swallowed and gives
        /// false with tar null.
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                // V3000Ex-V3005判定用
                var vxuPath = Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig");
                List<XElement> invalid = new List<XElement>();
                // イベント定義のゾーン音量調整
                var path = "(@Function='" + EvFuncZoneVolumeReduce + "' or @Function='" + EvFuncZoneVolumeAdjust + "') and @Data3='" + EventPatternKind_Pattern + "'";
                foreach (var e in Vxd.Xdoc.XPathSelectElements(
                                "//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[" + path + "]"))
                {
                    // Data1 holds the zone-pattern ID. Its VX entries whose Zone is not the
                    // default give the unit IDs, and each is looked up under UnitConfig by ID and
                    // model. A pattern with no used entries makes Any false and is flagged.
                    var zid = e.Attribute("Data1")?.Value;
                    // ゾーンパターンに含まれるユニット中に音量調整対応優先ユニット(2508C-RU3～6）が存在しない場合
                    if (!Vxd.GetAttrs("//VX3000System/SystemPreset/Pattern/ZonePattern[@ID='" + zid + "']/VX[@Zone!='" + ZoneDefaultValue + "']/@ID")
                        .Any(id => vxuPath.XPathSelectElement("./VX-3000Unit[@ID='" + id + "' and @Model='" + VXModel_3004 + "']") != null))
                    {
                        invalid.Add(e);
                        if (any && invalid.Any()) break;
                    }
                }
                if (invalid.Any())
                {
                    // Results are sorted by CTEvent Kind, then CTEvent ID, then KeyEvent ID, and
                    // the ordering is deferred until tar is enumerated.
                    tar
                        // ドキュメントエレメントから見た位置（イベント番号（VXイベント < CTイベント < キーイベント、ボリュームイベント))
                        = invalid
                            .OrderBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("Kind")?.Value, int.MaxValue))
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
