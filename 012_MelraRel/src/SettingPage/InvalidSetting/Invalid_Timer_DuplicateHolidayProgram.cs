/*
 * Detects valid holiday programs whose day ranges overlap another valid holiday program, lists
 * them, and jumps to the holiday program editor. createCheckList compares every pair of valid
 * programs and hands back the offenders sorted by Key. constructContent turns the stored Targets
 * into one row per program. jumpPage reads a row's CorrectInfo to open the timer screen's holiday
 * tab and select that program.
 */
using DataClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace MelraRel.SettingPage.InvalidSetting
{
    using Properties = ResourceServiceLib.Properties;

    #region Invalid_Timer_DuplicateHolidayProgram
    /// <summary>
    /// 休日プログラムの設定が重複している
    /// 不正な休日プログラムが存在する。移動先の休日プログラムを見直すこと
    /// </summary>
    class Invalid_Timer_DuplicateHolidayProgram : InvalidSetting
    {
        /// <summary>無効データ群</summary>
        protected List<DataClass.vxt.df0005_HolidayProgramList> CastedTarget { get { return this.Targets as List<DataClass.vxt.df0005_HolidayProgramList>; } }
        /// <summary>無効種別</summary>
        public override InvalidType Type { get { return InvalidType.VXT; } }
        /// <summary>画面種別</summary>
        public override WindowCommandParam PanelType { get { return WindowCommandParam.timerSetting; } }
        /// <summary>対象内容</summary>
        public override string PanelName { get { return base.PanelName + "(" + Properties.Resources.UiTimer_HolidayProgram + ")"; } }
        /// <summary>一覧内容</summary>
        public override string Description { get { return Properties.Resources.UiInvalid_Content_Timer_DuplicateHolidayProgram; } }

        /// <summary>
        /// Only the VXT data is passed and the other two sources are null, so the check reads Vxt
        /// alone.
        /// </summary>
        public Invalid_Timer_DuplicateHolidayProgram(DataClass.VXT vxt) : base(null, null, vxt) { }

        /// <summary>
        /// 一覧の見出しを構築する
        /// </summary>
        protected override void constructHeader()
        {
            // The two columns line up with the two values in each row's Content: screen name and
            // displayed program ID.
            this.header_ = new string[]{Properties.Resources.UiMismatch_Display, Properties.Resources.UiInvalid_HolidayProgramID};
        }

        /// <summary>
        /// 一覧の内容内容を構築する
        /// </summary>
        protected override void constructContent()
        {
            var ret = new List<Detail>();
            var castedTarget = this.CastedTarget;
            // If Targets is not a holiday program list, including null, the content ends up empty.
            if(castedTarget != null)
            {
                // Each row shows the ID plus one, so ID 0 shows as 1, but CorrectInfo keeps the
                // 0-based ID for jumpPage.
                foreach(var item in castedTarget)
                {
                    //0始まりID
                    var programID = item.HolidayProgramID;
                    //1始まりで表示
                    ret.Add(new Detail(){ Content = new object[]{ PanelName, programID +1}
                                        , CorrectWay = Properties.Resources.UiMismatch_Jump
                                        , CorrectInfo = new object[]{ programID}});
                }
            }

            this.content_ = ret;
        }

        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;

            // Any exception during the scan is swallowed, and the check then reports false with
            // tar left null.
            try
            {
                // A disabled VXT reports no duplicates.
                if(this.Vxt.IsEnable)
                {
                    var checkList = new List<DataClass.vxt.df0005_HolidayProgramList>();

                    //実データのみを列挙する
                    var castedContainer = this.Vxt.HolidayProgramList.Values.Where(x=>x.IsValid);

                    //チェック対象である休日プログラムをループ
                    foreach(var item in castedContainer)
                    {
                        //休日プログラムをループ
                        foreach(var item2 in castedContainer)
                        {
                            //同じ項目の場合は次の項目へ
                            if(item.Key == item2.Key) { continue; }

                            //プログラム開始日 <= 比較対象プログラム終了日 and プログラム終了日 >= 比較対象プログラム開始日
                            if(item.StartDateDay <= item2.EndDateDay && item.EndDateDay >= item2.StartDateDay)
                            {
                                // The overlap test is symmetric and inclusive. For A on days 10–20
                                // and B on 15–25, 10 <= 25 and 20 >= 15, so A and B are both
                                // added. Each is added once because the inner loop breaks on its
                                // first hit. Ranges that share only a single end day also count.
                                checkList.Add(item);
                                break;
                            }
                        }

                        // With any set, the outer scan stops at the first offender, so only a
                        // yes/no answer is reliable.
                        if(any && checkList.Any()) { break; }
                    }

                    if(checkList.Any())
                    {
                        // The result is sorted by Key so rows appear in ID order regardless of
                        // enumeration order.
                        tar = checkList.OrderBy(x=>x.Key).ToList();
                        return true;
                    }
                }
            }
            catch{}

            return false;
        }

        protected override void jumpPage(Detail detail)
        {
            var objs = detail?.CorrectInfo as object[];
            // A row without CorrectInfo entries does nothing.
            if(objs?.Any() != true) { return; }

            //休日プログラムページへ移動する
            var tb = ApplicationContext.Instance?.MainWindow?.timerSetting?.tabControl_;
            // The tab is switched before base.jumpPage runs, and the program is selected after it.
            if(tb != null) { tb.SelectedIndex = 2; }
            
            //移動先IDを選択する
            base.jumpPage(detail);
            if(objs.Count() >= 1)
            {
                // Only the first CorrectInfo entry, the 0-based program ID, is used, passed as a
                // string.
                ApplicationContext.Instance.MainWindow.timerSetting?.holidayProgram_?.SetSelectedID(Convert.ToString(objs[0]));
            }
        }
    }
    #endregion
}
