/*
 * Flags units that are their own extended parent and hold no DAUnit other than the one at
 * StandbyAmpID, except VX-3004 units that do hold that standby DAUnit. createCheckList filters the
 * units supplied by PatternUtility.ValidVxUnit and puts the offenders, sorted by ID, in its out
 * value. constructContent reads them back and gives each one a Detail row with the panel name,
 * unit name and unit ID for the jump. An exception while checking makes the method return false.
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
    /// VXユニット設定：使用する通常アップアンプが設定されていない
    /// </summary>
    internal class Invalid_Vx3000Unit_NoNormalAmpError : InvalidSetting
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="vxd">設定データ</param>
        public Invalid_Vx3000Unit_NoNormalAmpError(XDocMan vxd) : base(vxd, null, null)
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
        public override string Description => Resources.UiInvalid_Content_NoAmpError;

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
                    // The parsed unit ID is used both for the displayed name and as the single
                    // CorrectInfo value.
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

                // The first Where compares the ID and ExtendedParentID strings; a unit with
                // neither attribute also passes, because null equals null in C#. The second Where
                // keeps units that have no DAUnit except possibly the standby one, that is, units
                // with no amplifier at all or only the standby amplifier.
                foreach (var e in PatternUtility.ValidVxUnit(Vxd)
                    .Where(x => x.Attribute("ID")?.Value == x.Attribute("ExtendedParentID")?.Value)
                    .Where(x => x.XPathSelectElement($"./DAUnit[@ID!='{AppConst.StandbyAmpID}']") == null)) // アップアンプがあるかのチェック：IDが共有アンプIDでないアンプ
                {
                    // A VX-3004 holding only the standby amplifier is not reported. Any other
                    // model holding only the standby amplifier is reported, and so is any unit
                    // with no DAUnit at all.
                    if (e.Attribute("Model")?.Value == AppConst.VXModel_3004
                        && e.XPathSelectElement($"./DAUnit[@ID='{AppConst.StandbyAmpID}']") != null)
                    {
                        continue; // 使用する通常アンプがないのは何らか対策している可能性がある
                    }

                    targets.Add(e); // 通常アンプのIDがない場合

                    // targets is never empty at this point, so with any set the loop ends after
                    // the first offender.
                    if (any && targets.Any())
                    {
                        break;
                    }
                }

                if (targets.Any())
                {
                    // Sorting reads the ID with XDocMan.AttrToInt on the element, while
                    // constructContent parses the attribute string.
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
