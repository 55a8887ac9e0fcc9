/*
 * Lists PTT remote units whose microphone priority is governed by a later-wins priority control.
 * createCheckList walks VX-3000 units and their RMUnit children in ID order and keeps PTT remotes
 * of two models. For each, it looks up the RMPriority entry and records every general or emergency
 * microphone level that equals a later-wins PriorityControl value. The entries are read back as
 * RmData through CastedTarget, and constructContent builds one row per entry, with no jump
 * information.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 現在、無効設定チェック対象外設定
    /// リピートをもったバージョンにならない限り、有効
    ///  ・優先ユーザ-リモコン 優先権(設定項目：発呼通話優先レベル) 、設定値(項目値:ラウドネス)
    /// </summary>
    class Invalid_PriorityRm : InvalidSetting
    {
        /// <summary>
        /// One flagged entry: VX unit ID, RM unit ID and the matching priority value; an RM of type
        /// Both can yield two entries with the same IDs.
        /// </summary>
        protected class RmData
        {
            public readonly int VxID, RmID, Priority;
            public RmData(int vx, int rm, int priority) { VxID = vx; RmID = rm; Priority = priority; }
        }
        /// <summary>
        /// Null when Targets holds anything other than RmData, and constructContent then builds an
        /// empty row list.
        /// </summary>
        protected IEnumerable<RmData> CastedTarget => Targets as IEnumerable<RmData>;
        public Invalid_PriorityRm(XDocMan vxd) : base(vxd) { }


        #region - プロパティ -


        #region インスタンス判別

        /// <summary>
        /// システム設定本体に無効設定データがある可能性があります
        /// </summary>
        public override InvalidType Type => InvalidType.VXD;

        /// <summary>
        /// 優先権設定
        /// </summary>
        public override WindowCommandParam PanelType => WindowCommandParam.prioritySetting;

        /// <summary>
        /// パネル名称
        /// </summary>
        public override string PanelName => base.PanelName + $"({ResourceServiceLib.Properties.Resources.UiCommon_RM})";

        /// <summary>
        /// 簡単な説明
        /// </summary>
        public override string Description => ResourceServiceLib.Properties.Resources.UiInvalid_Content_PriorityRm;

        #endregion


        #region 表示用データ

        /// <summary>
        /// ヘッダ部分構築
        /// </summary>
        protected override void constructHeader()
        {
            // Three columns, matching the three values each Content array carries.
            header_ = new[]
            {
                ResourceServiceLib.Properties.Resources.UiMismatch_Display,
                ResourceServiceLib.Properties.Resources.UiInvalid_RemoconName,
                ResourceServiceLib.Properties.Resources.UiPriority_Priority
            };
        }
        /// <summary>
        /// 表示コンテンツ構築
        /// </summary>
        protected override void constructContent()
        {
            var list = new List<Detail>();
            var tar = CastedTarget;
            if (tar != null)
            {
                // Each entry gives a row: panel name, RM name looked up from its VX and RM IDs,
                // and the priority shown one-based, so stored 0 appears as 1. CorrectInfo stays
                // null, so the row holds no jump target.
                foreach (var e in tar)
                {
                    //設定値(ラウドネス)はとくに意識していない

                    Detail detail =
                        new Detail
                        {
                            Content = new object[] { PanelName, Vxd.GetRmUnitName(e.VxID, e.RmID), e.Priority + 1 },
                            CorrectWay = ResourceServiceLib.Properties.Resources.UiMismatch_Jump,
                            CorrectInfo = null,
                        };

                    list.Add(detail);
                }
            }
            content_ = list;
        }
        #endregion


        #endregion
        /// <summary>
        /// チェクリスト作成
        /// </summary>
        /// <param name="any">1つでもデータがあれば作成する</param>
        /// <param name="tar">データ</param>
        /// <returns>データの有無</returns>
        protected override bool createCheckList(bool any, out object tar)
        {
            // The list lives outside the try, so entries gathered before an exception are still
            // returned.
            var list = new List<RmData>();

            try
            {
                //RM優先権取得
                var rmPriorities = Vxd.Xdoc.XPathSelectElement(@"//VX3000System/SystemPreset/Priority");

                // A missing Priority element, or a PriorityControl without Control, throws once
                // these sequences are enumerated, and the catch ends the scan.
                IEnumerable<XElement>
                    RmPriority = rmPriorities.Elements().Where(x => x.Name == "RMPriority"),//発呼通話優先レベル制御
                    RmPrioritiesControl = rmPriorities.Elements().Where(e => e.Name == "PriorityControl")
                                                    .Where(x => x.Attribute("Control").Value == AppConst.PriorityControlLaterWin);

                // The later-wins priority values; this query is deferred and runs again on each
                // Contains call below.
                var priorityTarget = RmPrioritiesControl.Select(x => XDocMan.StringToInt(x.Attribute("Value")?.Value, int.MaxValue));


                //機器/リモコンのPTTのチェック
                foreach (var vxe in Vxd.Xdoc.XPathSelectElements(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
                {
                    int vxID = XDocMan.StringToInt(vxe.Attribute("ID")?.Value, int.MaxValue);

                    foreach (var rre in vxe.Elements("RMUnit").OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
                    {
                        int rmID = XDocMan.StringToInt(rre.Attribute("ID")?.Value, int.MaxValue);

                        //機器/リモコンリモコンのPTT機能のチェック
                        var tt = rre.Element("TalkControl").Attribute("TalkType");
                        // An RMUnit without TalkControl, TalkType or Model throws here and ends
                        // the whole scan through the catch.
                        if (tt.Value == AppConst.RmTalkControl_PTT)
                        {
                            //お話スイッチのあるリモコンのみ対象とする
                            var model = rre.Attribute("Model").Value;
                            if (model == AppConst.RmModel_200SF || model == AppConst.RmModel_300X)
                            {
                                //PTT機能アリのリモコン

                                var priority = RmPriority.FirstOrDefault((x) =>
                                {
                                    return XDocMan.StringToInt(x.Attribute("VX-UnitID")?.Value, int.MaxValue) == vxID &&
                                           XDocMan.StringToInt(x.Attribute("RM-UnitID")?.Value, int.MaxValue) == rmID;
                                });


                                // An RM with no RMPriority entry matching both its VX-UnitID and
                                // RM-UnitID is not checked.
                                if (priority != null)
                                {
                                    var pri = new List<int>();
                                    var type = rre.Attribute("RMType");
                                    // RMType picks the levels to test: Normal gives GeneralMIC,
                                    // Emergency gives EmergencyMIC, and Both gives both. Any other
                                    // type leaves pri empty.
                                    if (type.Value == AppConst.RmType_Normal)
                                    {
                                        pri.Add(XDocMan.StringToInt(priority.Attribute("GeneralMIC")?.Value, int.MaxValue));
                                    }
                                    else if (type.Value == AppConst.RmType_Emergency)
                                    {
                                        pri.Add(XDocMan.StringToInt(priority.Attribute("EmergencyMIC")?.Value, int.MaxValue));
                                    }
                                    else if (type.Value == AppConst.RmType_Both)
                                    {
                                        pri.Add(XDocMan.StringToInt(priority.Attribute("EmergencyMIC")?.Value, int.MaxValue));
                                        pri.Add(XDocMan.StringToInt(priority.Attribute("GeneralMIC")?.Value, int.MaxValue));
                                    }

                                    // Example: GeneralMIC 3 and EmergencyMIC 5 under type Both,
                                    // with later-wins values {5}, give one RmData with priority 5.
                                    var max = pri.Where(x => priorityTarget.Contains(x));

                                    //ラウドネス設定の対象
                                    foreach (var p in max)
                                    {


                                        RmData detail = new RmData(vxID, rmID, p);
                                        list.Add(detail);
                                    }
                                    // This only leaves the RM loop; the matching check after it
                                    // ends the VX loop too.
                                    if (any && list.Any()) { break; }
                                }
                            }
                        }
                    }

                    if (any && list.Any()) { break; }
                }
            }
            catch { }// 処理の続行をさせることが重要なので握りつぶす

            // tar is the list when it has entries and null otherwise, so the return is true
            // exactly when tar is set.
            return (tar = list.Any() ? list : (object)null) is not null;
        }
    }
}
