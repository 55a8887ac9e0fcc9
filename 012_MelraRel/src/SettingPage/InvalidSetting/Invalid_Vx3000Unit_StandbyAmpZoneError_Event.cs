/*
 * Reports remote key events that call AppConst.EvFuncRmPreliminarySelUnit or
 * AppConst.EvFuncRmVoiceMonitor with Data1 set to a VX-3004 unit using the standby amplifier and
 * Data2 set to 3. createCheckList collects the matching Content elements. constructContent climbs
 * from each one to its KeyEvent, RMEvent and VXEvent ancestors to read the key, remote and VX unit
 * IDs, and builds a row naming the remote and the key. jumpPage opens the remote event tab of the
 * event setting page and selects that remote. An exception during the check yields false.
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
    /// VXユニット設定：共用アンプ割当機能：エリア予約・拡張制御変更機能で出力エリア選択を予約・拡張制御変更する場合、
    ///                                      共用アンプ割当機能が指定されるユニットがVX-3004でない
    /// </summary>
    internal class Invalid_Vx3000Unit_StandbyAmpZoneError_Event : InvalidSetting
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="vxd">設定データ</param>
        public Invalid_Vx3000Unit_StandbyAmpZoneError_Event(XDocMan vxd) : base(vxd, null, null)
        {
        }

        /// <summary>キャストされたターゲット情報</summary>
        protected IEnumerable<XElement> CastedTarget => Targets as IEnumerable<XElement>;

        #region InvalidSettingのビュー情報

        /// <summary>異常種別</summary>
        public override InvalidType Type => InvalidType.VXD;

        /// <summary>処理の対象となるパネル名</summary>
        public override WindowCommandParam PanelType => WindowCommandParam.eventSetting;

        /// <summary>異常設定の説明</summary>
        public override string Description => Resources.UiInvalid_Content_StandbyAmpZoneError;

        /// <summary>リソースからヘッダーを構築</summary>
        protected override void constructHeader() => header_ = new string[] { Resources.UiMismatch_Display, Resources.UiInvalid_RemoconName, Resources.UiInvalid_RmKeyName };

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
                    // Content sits under KeyEvent, RMEvent and VXEvent, so its parent, grandparent
                    // and great-grandparent hold the key, remote and VX unit IDs.
                    var vxid = XDocMan.StringToInt(e.Parent?.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue);
                    var rmid = XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue);
                    var rmKeyId = XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue);
                    // The first column joins the event setting menu name with the remote control
                    // label. CorrectInfo holds the VX unit ID then the remote ID, and jumpPage
                    // reads them back in that order.
                    details.Add(new Detail
                    {
                        Content = new object[] { Resources.UiViewMenu_EventSetting + "(" + Resources.UiIndivisual_RemoteCtrl + ")", Vxd.GetRmUnitName(vxid, rmid), Vxd.GetRmKeyName(vxid, rmid, rmKeyId) },
                        CorrectWay = Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { vxid, rmid }
                    });
                }
            }

            content_ = details;
        }

        /// <summary>異常設定の場所へ遷移させる</summary>
        /// <param name="detail">異常設定の詳細情報</param>
        protected override void jumpPage(Detail detail)
        {
            // Nothing happens when the detail is null or its CorrectInfo is missing or empty.
            if (!(detail?.CorrectInfo is object[] objs) || !objs.Any())
            {
                return;
            }

            // The tab is switched before base.jumpPage runs, and the remote is selected only
            // afterwards. If the main window or event page is missing, the tab is left unchanged.
            var tab = ApplicationContext.Instance?.MainWindow?.eventSetting?.tabControl_;
            if (tab != null)
            {
                tab.SelectedIndex = 1; // リモコンイベントタブを表示
            }

            base.jumpPage(detail);

            // constructContent always puts two values in CorrectInfo, and both are passed on as
            // strings.
            if (objs.Count() >= 2)
            {
                ApplicationContext.Instance.MainWindow.eventSetting.rmInput_?.SetSelectedID(objs[0].ToString(), objs[1].ToString());
            }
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

                // Collects the ID of every VX-3004 unit whose UseStandbyAMP equals AppConst.Use.
                // Each ID is inserted into the event queries below.
                foreach (var id in Vxd.GetAttrs($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@Model='{AppConst.VXModel_3004}' and @UseStandbyAMP='{AppConst.Use}']/@ID"))
                {
                    // There is one condition per event function, and both require Data1 to be this
                    // unit's ID and Data2 to be 3.
                    foreach (var queryCondition in new string[]
                    {
                        $"@Function='{AppConst.EvFuncRmPreliminarySelUnit}' and @Data1='{id}' and @Data2='3'", // エリア予約
                        $"@Function='{AppConst.EvFuncRmVoiceMonitor}' and @Data1='{id}' and @Data2='3'", // 拡張制御変更
                    })
                    {
                        foreach (var e in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{queryCondition}]"))
                        {
                            targets.Add(e);

                            // With any set, each loop level breaks once a target exists, so the
                            // search ends at the first match.
                            if (any)
                            {
                                break;
                            }
                        }

                        if (any && targets.Any())
                        {
                            break;
                        }
                    }

                    if (any && targets.Any())
                    {
                        break;
                    }
                }

                if (targets.Any())
                {
                    // Ordered by the VX unit ID string and then the remote ID string. ToList fixes
                    // the sorted result once, rather than leaving a deferred query.
                    tar = targets
                        .OrderBy(e => e.Parent?.Parent?.Parent?.Attribute("ID")?.Value)
                        .ThenBy(e => e.Parent?.Parent?.Attribute("ID")?.Value)
                        .ToList();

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
