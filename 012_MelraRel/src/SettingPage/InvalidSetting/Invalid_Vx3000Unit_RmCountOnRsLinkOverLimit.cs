/*
 * Finds VX units where the number of RMUnit children on either link value, RmLink1 or RmLink2,
 * exceeds AppConst.RmMaxOnRsLink. The link is read from the ConnecotTo attribute. createCheckList
 * walks every VX-3000Unit under UnitConfig, counts the remotes on each link and stores the surplus
 * RMUnit elements, sorted by parent unit ID and then remote ID. constructContent reads them back
 * and builds one Detail row per VX unit, not per remote, so a unit with several surplus remotes
 * appears once.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// VXユニット設定：RSリンクされたリモコン台数が上限を超えている
    /// </summary>
    internal class Invalid_Vx3000Unit_RmCountOnRsLinkOverLimit : InvalidSetting
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="vxd">設定データ</param>
        public Invalid_Vx3000Unit_RmCountOnRsLinkOverLimit(XDocMan vxd) : base(vxd, null, null)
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
        public override string Description => Resources.UiInvalid_Content_RmCountOnRsLinkOverLimit;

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
                // Holds the VX unit IDs that already have a row. HashSet.Add returns false for a
                // repeat, so further surplus remotes of the same unit add nothing.
                HashSet<int> targetIDs = new HashSet<int>();

                foreach (var e in tar)
                {
                    // 親要素（VXユニット）のIDを取得
                    var id = XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue);

                    var rmID = XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);

                    // The row shows the parent VX unit, so the jump goes to the unit setting
                    // rather than to the individual remote.
                    if (targetIDs.Add(id))
                    {
                        details.Add(new Detail
                        {
                            Content = new object[] { PanelName, Vxd.GetVxUnitName(id) },
                            CorrectWay = Resources.UiMismatch_Jump,
                            CorrectInfo = new object[] { id }
                        });
                    }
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

                // Every VX-3000Unit is read directly from the document here, rather than through
                // PatternUtility.ValidVxUnit.
                foreach (var e in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit"))
                {
                    // Both counters restart for each VX unit, so the limit applies per unit and
                    // per link.
                    int lincCount1 = 0, lincCount2 = 0;
                    // Remotes are visited in order of their ID string, and that order decides
                    // which ones count as surplus. Example: with a limit of 2 and remotes A, B and
                    // C all on RmLink1, the counter reaches 3 at C, so only C is added.
                    foreach (var rmUnit in e.Elements("RMUnit").OrderBy(rm => rm.Attribute("ID")?.Value))
                    {
                        // A remote whose link attribute is missing, or matches neither link value,
                        // is not counted.
                        string link = rmUnit.Attribute("ConnecotTo")?.Value;

                        if (link == AppConst.RmLink1)
                        {
                            if (++lincCount1 > AppConst.RmMaxOnRsLink)
                            {
                                targets.Add(rmUnit);
                            }
                        }
                        else if (link == AppConst.RmLink2)
                        {
                            if (++lincCount2 > AppConst.RmMaxOnRsLink)
                            {
                                targets.Add(rmUnit);
                            }
                        }
                    }

                    // The break comes only after a whole unit has been scanned. With any set,
                    // every surplus remote of the first offending unit is therefore kept.
                    if (any && targets.Any())
                    {
                        break;
                    }
                }

                if (targets.Any())
                {
                    // Both sort keys are numeric IDs, parent VX unit first. This groups the
                    // surplus remotes by unit before constructContent removes the repeats.
                    tar = targets
                        .OrderBy(e => XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue))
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
