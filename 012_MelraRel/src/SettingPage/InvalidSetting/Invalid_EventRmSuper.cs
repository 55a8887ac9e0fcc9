/*
 * Shared base for the remote-control key event checks: a subclass's check leaves the flagged
 * key-event Content elements in Targets, and this class turns each one into a list row and handles
 * the jump back to the event settings page. Each row reads the VX unit, RM unit and key IDs from
 * the element's great-grandparent, grandparent and parent, and keeps the VX and RM IDs so that
 * jumpPage can reselect that remote control.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using MelraRel.CommonCtrl.Pattern;
using ResServ = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// イベント設定（リモコンキー）の無効エントリー箇所の表示・ジャンプ機能。
    /// </summary>
    public abstract class Invalid_EventRmSuper : InvalidSetting
    {
        /// <summary>
        /// 設定オブジェクトを指定して、判別処理などを開始します。
        /// </summary>
        /// <param name="vxd">設定内容を保持している、<see cref="XDocMan">VXドキュメント</see>オブジェクト。</param>
        /// <param name="vxp">VXポジションコンフィグ。</param>
        public Invalid_EventRmSuper(XDocMan vxd, VXP vxp) : base(vxd, vxp, null)
        {
        }

        /// <summary>
        /// 内部で編集に使用するためにキャストしたオブジェクトを <see cref="Targets">対象</see> から取得します。
        /// </summary>
        protected IEnumerable<XElement> CastedTarget => this.Targets as IEnumerable<XElement>;
        /// <summary>
        /// メイン画面の設定表示部のタイプを示す値を取得します。
        /// </summary>
        public override WindowCommandParam PanelType
        {
            get
            {
                return WindowCommandParam.eventSetting;
            }
        }

        /// <summary>
        /// UI 表示用の設定表示部の名前を取得します。
        /// </summary>
        public override string PanelName
        {
            get
            {
                // The same string fills the first column of every row built in constructContent.
                return base.PanelName + "(" + ResServ.UiIndivisual_RemoteCtrl + ")";
            }
        }

        /// <summary>
        /// 一覧の見出し行の項目を指定します。
        /// </summary>
        protected override void constructHeader()
        {
            // Three columns, in the same order as the Content array each Detail gets in
            // constructContent.
            this.header_ = new string[] { ResServ.UiMismatch_Display, ResServ.UiInvalid_RemoconName, ResServ.UiInvalid_RmKeyName };
        }
        /// <summary>
        /// 無効エントリーの項目一覧を生成します。
        /// </summary>
        protected override void constructContent()
        {
            var cache = new List<Detail>();

            // The as cast gives null when Targets is not an XElement sequence; content_ is then
            // set to an empty list, not null.
            var rcs = this.CastedTarget;
            if (rcs != null)
            {
                foreach (var rc in rcs)
                {
                    // A missing ID attribute reaches StringToInt as null, with int.MaxValue passed
                    // as the fallback.
                    var VXunit = XDocMan.StringToInt(rc.Parent?.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue);
                    var RMunit = XDocMan.StringToInt(rc.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue);
                    var RMKey = XDocMan.StringToInt(rc.Parent?.Attribute("ID")?.Value, int.MaxValue);

                    string rmkeyname = string.Empty;
                    // The emergency talk key's name is taken from the normal talk key of the same
                    // remote control, with the EMG label appended.
                    if (RMKey.ToString() == AppConst.EventRmKey_EmgTalk)
                    {
                        rmkeyname = this.Vxd.GetRmKeyName(VXunit, RMunit, AppConst.EventRmKey_Talk) + "(" + ResServ.UiName_EMG + ")";
                    }
                    else {
                        rmkeyname = this.Vxd.GetRmKeyName(VXunit, RMunit, RMKey);
                    }

                    cache.Add(new Detail()
                    {
                        Content = new object[] { PanelName, this.Vxd.GetRmUnitName(VXunit, RMunit), rmkeyname },
                        CorrectWay = ResServ.UiMismatch_Jump,
                        CorrectInfo = new object[] { VXunit, RMunit }
                    });
                }
            }
            this.content_ = cache;
        }

        /// <summary>
        /// 想定通りに設定されていない箇所を表示します。
        /// </summary>
        /// <param name="detail">無効エントリーの説明。</param>
        protected override void jumpPage(Detail detail)
        {
            // CorrectInfo holds the VX and RM unit IDs set in constructContent; without them
            // nothing is done, not even the tab switch.
            var idata = detail?.CorrectInfo as object[];
            if (idata == null || !idata.Any()) return;
            var tbc = ApplicationContext.Instance?.MainWindow?.eventSetting?.tabControl_;
            // The tab is switched before the base jump runs.
            if (tbc != null) tbc.SelectedIndex = 1;   // 通常イベントタブ
            base.jumpPage(detail);

            // The unit selection comes after the base jump and uses the string forms of the IDs,
            // so VX 1 and RM 2 become "1" and "2".
            if (idata.Count() >= 2)
            {
                ApplicationContext.Instance.MainWindow.eventSetting?.rmInput_?.SetSelectedID(idata[0].ToString(), idata[1].ToString());
            }
        }
    }
}
