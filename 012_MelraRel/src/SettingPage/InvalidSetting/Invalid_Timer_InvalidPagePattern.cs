/*
 * Provides the shared row layout and jump behavior for timer checks whose offenders are day
 * program content entries, plus one such check for page pattern starts. Invalid_TimerSuper turns
 * each stored content entry into a row showing day program and content IDs. Its jumpPage opens the
 * day program tab and selects the program. Invalid_Timer_InvalidPagePattern fills Targets by
 * looking up each page-pattern-start entry's Data1 in the VXD document. It flags entries that have
 * no enabled general broadcast pattern of that ID.
 */
using DataClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace MelraRel.SettingPage.InvalidSetting
{
    using Properties = ResourceServiceLib.Properties;

    /// <summary>
    /// タイマーページパターン無効差異クラス
    /// </summary>
    public abstract class Invalid_TimerSuper : InvalidSetting
    {
        /// <summary>無効データ群</summary>
        protected List<DataClass.vxt.df0003_DayProgramContent> CastedTarget { get { return this.Targets as List<DataClass.vxt.df0003_DayProgramContent>; } }
        /// <summary>無効種別</summary>
        public override InvalidType Type { get { return InvalidType.TIMER; }    }
        /// <summary>画面種別</summary>
        public override WindowCommandParam PanelType { get { return WindowCommandParam.timerSetting; }    }
        /// <summary>対象内容</summary>
        public override string PanelName { get { return base.PanelName + "(" + Properties.Resources.UiTimer_DayProgram + ")";}    }

        /// <summary>
        /// Subclasses pass whichever of the three data sources their check reads and null for the
        /// rest.
        /// </summary>
        public Invalid_TimerSuper(XDocMan vxd, DataClass.VXP vxp, DataClass.VXT vxt) : base(vxd, vxp ,vxt) { }

        /// <summary>
        /// 一覧の見出しを構築する
        /// </summary>
        protected override void constructHeader()
        {
            // The three columns line up with the three values in each row's Content.
            this.header_ = new string[]{Properties.Resources.UiMismatch_Display
                                        , Properties.Resources.UiInvalid_DayProgramID
                                        , Properties.Resources.UiInvalid_ContentID};

        }

        /// <summary>
        /// 一覧の内容内容を構築する
        /// </summary>
        protected override void constructContent()
        {
            var ret = new List<Detail>();
            var castedTarget = this.CastedTarget;
            if(castedTarget != null)
            {
                // Both IDs are 0-based and shown plus one. For example, program 0, content 2 shows
                // as 1 and 3, while CorrectInfo keeps the raw 0 and 2.
                foreach(var item in castedTarget)
                {
                    //0始まりID
                    var programID = item.DayProgramID;
                    //0始まりID
                    var contentID = item.ContentID;
                    //1始まりで表示
                    ret.Add(new Detail(){ Content = new object[]{ PanelName, programID +1, contentID + 1}
                                        , CorrectWay = Properties.Resources.UiMismatch_Jump
                                        , CorrectInfo = new object[]{ programID, contentID}});
                }
            }

            this.content_ = ret;
        }

        protected override void jumpPage(Detail detail)
        {
            var objs = detail?.CorrectInfo as object[];
            // A row without CorrectInfo entries does nothing.
            if(objs?.Any() != true) { return; }

            //日プログラムページへ移動する
            var tb = ApplicationContext.Instance?.MainWindow?.timerSetting?.tabControl_;
            // The tab is switched before base.jumpPage runs, and the program is selected after it.
            if(tb != null) { tb.SelectedIndex = 0; }
            
            //移動先IDを選択する
            base.jumpPage(detail);
            if(objs.Count() >= 1)
            {
                // Only the program ID in the first CorrectInfo entry is selected. The content ID
                // in the second entry is not used here.
                ApplicationContext.Instance.MainWindow.timerSetting?.dayProgram_?.SetSelectedID(Convert.ToString(objs[0]));
            }
        }
    }

    #region Invalid_Timer_InvalidPagePattern
    /// <summary>
    /// ページ再生パターンが「ページパターン設定」で定義されていない
    /// </summary>
    class Invalid_Timer_InvalidPagePattern : Invalid_TimerSuper
    {
        /// <summary>無効種別</summary>
        public override InvalidType Type { get { return InvalidType.TIMER; } }
        /// <summary>一覧内容</summary>
        public override string Description { get { return Properties.Resources.UiInvalid_Content_Event_InvalidPagePattern; } }

        /// <summary>
        /// This check reads Vxd and Vxt, so VXP is passed as null.
        /// </summary>
        public Invalid_Timer_InvalidPagePattern(XDocMan vxd, DataClass.VXT vxt) : base(vxd, null, vxt) { }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;

            // Exceptions are swallowed and reported as false, including one from dereferencing a
            // null Vxd.
            try
            {
                // A disabled VXT reports nothing.
                if(this.Vxt.IsEnable)
                {
                    var checkList = new List<DataClass.vxt.df0003_DayProgramContent>();

                    //チェック対象であるパターンをすべて列挙する
                    var targetList = this.Vxt.DayProgramList.Values.SelectMany(x=>x.DayProgramContent.Values.Where(y=>y.Function == EventFunc.RmPagePatternStart
                                                                                                                  || y.Function == EventFunc.PagePatternStart_Pulse
                                                                                                                  || y.Function == EventFunc.PagePatternStart_Level));
                    // The targets are content entries from every day program, flattened together.
                    // Only the three page-pattern-start functions are checked.
                    var vxd = this.Vxd;
                    
                    //「ページパターン設定」に有効なパターンとして存在しないものを不正なパターンとしてチェックリストに加える
                    foreach(var item in targetList)
                    {
                        // Data1 is matched as text against the pattern's ID attribute. A pattern
                        // that exists but whose Enable attribute differs from AppConst.Use is
                        // still treated as missing.
                        var pattern = item.Data1.ToString();
                        var xelem = vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='"+ pattern + "' and @Enable='"+ AppConst.Use + "']");
                        if(xelem == null)
                        {
                            checkList.Add(item);
                            // With any set, the loop stops after the first missing pattern.
                            if(any && checkList.Any()) { break; }
                        }
                    }

                    if(checkList.Any())
                    {
                        // The result is sorted by Key so rows appear in a stable order.
                        tar = checkList.OrderBy(x=>x.Key).ToList();
                        return true;
                    }
                }
            }
            catch{}

            return false;
        }
    }
    #endregion
}
