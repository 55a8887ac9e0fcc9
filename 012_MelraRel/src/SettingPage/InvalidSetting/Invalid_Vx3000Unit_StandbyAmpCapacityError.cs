/*
 * Flags units that use the standby amplifier while another amplifier in the same unit has a higher
 * wattage than the standby one. createCheckList takes the units from PatternUtility.ValidVxUnit
 * whose UseStandbyAMP equals AppConst.Use and compares wattages obtained from AppConst.AmpWattage.
 * It stores the offending units sorted by ID, and constructContent turns each into a Detail row
 * with the panel name, unit name and unit ID. Any exception leaves the check reporting no problem.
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
    /// VXユニット設定：共有アップアンプが通常アップアンプよりワット数が小さい
    /// </summary>
    internal class Invalid_Vx3000Unit_StandbyAmpCapacityError : InvalidSetting
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="vxd">設定データ</param>
        public Invalid_Vx3000Unit_StandbyAmpCapacityError(XDocMan vxd) : base(vxd, null, null)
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
        public override string Description => Resources.UiInvalid_Content_StandbyAmpCapacityError;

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
                    // The parsed unit ID serves both the name lookup and the jump target.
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

                foreach (var e in PatternUtility.ValidVxUnit(Vxd).Where(x => x.Attribute("UseStandbyAMP")?.Value == AppConst.Use)) //　共有アンプを使う場合
                {
                    // This is the Model of the DAUnit at StandbyAmpID. It is null when the unit
                    // has no such DAUnit or that DAUnit lacks a Model, and such units are skipped.
                    var sbyamp = e.XPathSelectElement($"./DAUnit[@ID='{AppConst.StandbyAmpID}']")?.Attribute("Model")?.Value;
                    if (sbyamp != null)
                    {
                        var sbyampWatt = AppConst.AmpWattage(sbyamp);

                        // 共有アンプのワット数で判定する
                        if (e.XPathSelectElements($"./DAUnit[@ID!='{AppConst.StandbyAmpID}']").Any(x => AppConst.AmpWattage(x.Attribute("Model")?.Value) > sbyampWatt))
                        {
                            targets.Add(e);
                        }

                        // This break sits inside the null test, so it only runs after a unit with
                        // a standby DAUnit has been examined. Because targets only fills when a
                        // unit is flagged, with any set the scan stops at the first flagged unit.
                        if (any && targets.Any())
                        {
                            break;
                        }
                    }
                }
                if (targets.Any())
                {
                    // Sorted by numeric unit ID through AttrToInt. The result stays a deferred
                    // query.
                    tar = targets
                        .OrderBy(e => XDocMan.AttrToInt(e, "ID", int.MaxValue));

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
