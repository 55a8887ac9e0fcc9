/*
 * Flags VX-3008 or VX-3016 units that are their own extended parent and are named as extended
 * parent by at least one other unit, yet hold no DAUnit with an ID from 1 to 4. createCheckList
 * runs one XPath query over UnitConfig and puts the matching unit elements, sorted by ID, in its
 * out value. constructContent reads them back through CastedTarget and turns each into one Detail
 * row holding the panel name, the unit name and the unit ID for the jump. Any exception during the
 * query makes the check report no problem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using MelraRel.CommonCtrl.Pattern;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// VXユニット設定：拡張親ユニットに通常アンプ(ID 1～4)がない
    /// </summary>
    internal class Invalid_Vx3000Unit_ExtParentNoAmp : InvalidSetting
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="vxd">設定データ</param>
        public Invalid_Vx3000Unit_ExtParentNoAmp(XDocMan vxd) : base(vxd, null, null)
        {
        }

        /// <summary>キャストされたターゲット情報</summary>
        protected IEnumerable<XElement> CastedTarget => Targets as IEnumerable<XElement>;

        #region InvalidSettingのビュー情報

        /// <summary>異常種別</summary>
        public override InvalidType Type => InvalidType.VXD;

        /// <summary>処理の対象となるパネル名</summary>
        public override WindowCommandParam PanelType => WindowCommandParam.configSetting;

        /// <summary>異常設定の説明</summary>
        public override string Description => Resources.UiInvalid_Content_VxSsNormalAmpNone;

        /// <summary>リソースからヘッダーを構築</summary>
        protected override void constructHeader() => header_ = new string[] { Resources.UiMismatch_Display, Resources.UiInvalid_UnitID };

        /// <summary>リソースから内容を構築</summary>
        /// <remarks>ターゲット情報を基に構築する</remarks>
        protected override void constructContent()
        {
            var details = new List<Detail>();

            var tar = CastedTarget;
            if (tar != null)
            {
                foreach (var e in tar)
                {
                    // The unit's own ID feeds both the displayed unit name and CorrectInfo, so the
                    // row and the jump point to the same unit.
                    var id = XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
                    details.Add(new Detail
                    {
                        Content = new object[] { PanelName, Vxd.GetVxUnitName(id) },
                        CorrectWay = Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { id }
                    });
                }
            }

            content_ = details;
        }

        #endregion

        /// <summary>異常チェックリスト作成</summary>
        /// <param name="any">抽出件数制限 true =「１件」/false=「無制限」</param>
        /// <param name="tar">結果ターゲット情報</param>
        /// <returns>結果 true = 異常あり / false = 異常なし</returns>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;

            try
            {
                var targets = new List<XElement>();

                // The XPath keeps 3008 or 3016 units whose ID equals their ExtendedParentID. The
                // Where clause then keeps those that have a sibling with a different ID naming
                // them as ExtendedParentID, and that have no DAUnit whose ID is 1 to 4; XPath
                // compares these attribute values as numbers. Example: if unit 5 has
                // ExtendedParentID 5, unit 6 has ExtendedParentID 5, and unit 5 holds only DAUnit
                // 5, then unit 5 is flagged.
                foreach (var parent in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID=@ExtendedParentID and (@Model='{AppConst.VXModel_3008}' or @Model='{AppConst.VXModel_3016}')]")
                    .Where(e => e.Parent?.XPathSelectElement($"./VX-3000Unit[@ID!=@ExtendedParentID and @ExtendedParentID='{e.Attribute("ID")?.Value}']") != null && e.XPathSelectElement("./DAUnit[@ID>='1' and @ID<='4']") == null))
                {
                    targets.Add(parent);

                    // With any set, the first match is enough to report the problem.
                    if (any)
                    {
                        break;
                    }
                }

                if (targets.Any())
                {
                    // Sorted by numeric ID. OrderBy returns a deferred query, so the sort runs
                    // each time the targets are enumerated.
                    tar = targets
                        .OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));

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
