/*
 * Checks each StandbyAMPSharing entry under UnitConfig and reports every To unit whose PowerArea
 * differs from that of the entry's From unit. createCheckList stores the mismatching To elements,
 * sorted by From ID and then To ID. constructContent reads each element's parent to recover the
 * From ID. It builds a row with the panel name, the From unit name and the To unit name, and
 * passes both IDs for the jump. A missing UnitConfig or any exception yields false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using MelraRel.CommonCtrl.Pattern;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// VXユニット設定：共有アップアンプ出力先のユニットのエリア数が異なる
    /// </summary>
    internal class Invalid_Vx3000Unit_StandbyAmpShareError : InvalidSetting
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="vxd">設定データ</param>
        public Invalid_Vx3000Unit_StandbyAmpShareError(XDocMan vxd) : base(vxd, null, null)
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
        public override string Description => Resources.UiInvalid_Content_StandbyAmpAreaError;

        /// <summary>リソースからヘッダーを構築</summary>
        protected override void constructHeader() => header_ = new string[] { Resources.UiMismatch_Display, Resources.UiStbAmp_ConnectedTo, Resources.UiInvalid_UnitID };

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
                    // 親要素(StandbyAMPSharing)のFromを取得
                    var from = XDocMan.StringToInt(e.Parent?.Attribute("From")?.Value, int.MaxValue);
                    var id = XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
                    // CorrectInfo carries both IDs, From first, in the same order as the two unit
                    // columns that follow the panel name.
                    details.Add(new Detail
                    {
                        Content = new object[] { PanelName, Vxd.GetVxUnitName(from), Vxd.GetVxUnitName(id) },
                        CorrectWay = Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { from, id }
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

                var parent = Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig");
                // Without UnitConfig there is nothing to compare, so the check reports no problem.
                if (parent == null)
                {
                    return false;
                }

                foreach (var e in parent.Elements("StandbyAMPSharing"))
                {
                    // This is the PowerArea of the sharing source. If the From unit or its
                    // attribute is missing, the value becomes "0", and the same rule applies to
                    // each To unit below.
                    var from = parent.XPathSelectElement($"./VX-3000Unit[@ID='{e.Attribute("From")?.Value}']")?.Attribute("PowerArea")?.Value ?? "0";
                    foreach (var e2 in e.Elements("To"))
                    {
                        var from2 = parent.XPathSelectElement($"./VX-3000Unit[@ID='{e2.Attribute("ID")?.Value}']")?.Attribute("PowerArea")?.Value ?? "0";
                        // The values are compared as strings. "1" and "01" count as different,
                        // while two missing values ("0" and "0") count as equal.
                        if (from != from2)
                        {
                            targets.Add(e2);
                        }
                    }
                    // This is checked once per sharing entry, so with any set all mismatches of
                    // the first offending entry are kept.
                    if (any && targets.Any())
                    {
                        break;
                    }
                }
                if (targets.Any())
                {
                    // Sorting reads the parent's From attribute, so targets from one sharing entry
                    // stay together, ordered by To ID.
                    tar = targets
                        .OrderBy(e => XDocMan.StringToInt(e.Parent?.Attribute("From")?.Value, int.MaxValue))
                        .ThenBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));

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
