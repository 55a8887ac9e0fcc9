/*
 * Reports EV sources that are in use but have no Syllable of the file kind, and lets the user jump
 * to each one. createCheckList scans the VXD document and stores the matching source elements,
 * sorted by ID, as the target list. constructContent reads that list back through CastedTarget and
 * builds one row per source. jumpPage uses the raw ID stored in a row to open the EV registration
 * panel on that source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// EV機能起動選択の音源が有効な音声素材を含んでいない
    /// </summary>
    class Invalid_EvSetting_EvSourceHasNoValidSyllable : InvalidSetting
    {
        #region constructor
        public Invalid_EvSetting_EvSourceHasNoValidSyllable(XDocMan vxd) : base(vxd, null, null) { }
        #endregion
        //--------------------
        #region public property
        public override InvalidType Type { get { return InvalidType.VXD; } }

        /// <summary>
        /// Targets is read back as the List&lt;XElement&gt; built in createCheckList. Any other
        /// type gives null, and constructContent then builds no rows.
        /// </summary>
        protected List<XElement> CastedTarget { get { return this.Targets as List<XElement>; } }
        public override WindowCommandParam PanelType { get { return WindowCommandParam.evRegist; } }
        public override string Description
        {
            get
            {
                return Resources.UiInvalid_Content_EvSourceHasNoSyllable;
            }
        }
        #endregion
        //--------------------
        #region protected method

        protected override void constructHeader()
        {
            header_ = new string[] { Resources.UiMismatch_Display, Resources.UiCommon_Type, Resources.UiCommon_No };
        }

        protected override void constructContent()
        {
            var ctnt = new List<Detail>();

            var list = CastedTarget;
            if (list != null)
            {
                foreach (var e in list)
                {
                    // A missing or unparsable ID falls back to int.MaxValue. The row shows the ID
                    // plus one, so ID 0 is listed as No. 1, while CorrectInfo keeps the raw ID for
                    // jumpPage.
                    int no = XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
                    ctnt.Add(new Detail()
                    {
                        Content = new object[] { PanelName, Resources.UiEV_EvSetting, no + 1 },
                        CorrectWay = Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { no },
                    });
                }
            }

            content_ = ctnt;
        }

        /// <summary>
        /// 該当ページへ移動
        /// </summary>
        protected override void jumpPage(Detail detail)
        {
            var param = detail?.CorrectInfo as object[];
            if (param == null || param.Any() == false) return;

            var ev = ApplicationContext.Instance?.MainWindow?.evRegist;
            var tab = ev?.tabControl_;
            // The tab is switched before the base jump so the panel opens on its second tab. A
            // missing window or tab control only skips this step.
            if (tab != null) tab.SelectedIndex = 1;

            base.jumpPage(detail);

            if (ev == null) return;
            // The source is selected by the raw ID as a string, so the row labelled 1 selects "0".
            ev.EvSource_?.SetEvSourceNo(param[0].ToString());
        }

        /// <summary>
        /// チェックリストの生成
        /// 有効な音声素材を含んでいないEV機能起動選択を探す
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                // A source with no Type attribute counts as unused and is skipped. A used source
                // is flagged when none of its Syllable children has Type equal to BindEvKind_File,
                // which includes having no Syllable at all. Every match is collected whatever any
                // is.
                var evsrc = Vxd.XEVSource().Where(x => (x.Attribute("Type")?.Value ?? AppConst.EvSourceType_Unused) != AppConst.EvSourceType_Unused &&
                                                       x.Elements("Syllable").Any(y => y.Attribute("Type")?.Value == AppConst.BindEvKind_File) == false);

                if (evsrc.Count() > 0)
                {
                    // Sorted by numeric ID, with unparsable IDs last through int.MaxValue.
                    tar = evsrc.OrderBy(e => XDocMan.AttrToInt(e, "ID", int.MaxValue)).ToList();
                    return true;
                }
            }
            catch { }

            // Any exception in the scan is swallowed, so control ends here and no finding is
            // reported.
            return false;
        }
        #endregion
    }
}
