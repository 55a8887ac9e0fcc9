/*
 * Finds mailing lists in the mail-notice preset that refer to a recipient ID with no usable
 * address, and lets the user jump to each list on the mail settings panel. createCheckList reads
 * each MailingList's Recipient attribute as a string of per-position flags and queries the
 * document for an address for every flagged ID. The lists that fail, sorted by ID, become the
 * target list. constructContent reads that list back through CastedTarget into rows, and jumpPage
 * uses the raw ID stored in each row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using ResourceServiceLib.Properties;
using MelraRel.Utility;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// 有効なアドレスが設定されていない受信者IDを含んでいる送信リストが存在する
    /// </summary>
    class Invalid_MailingList_Include_InvalidRecipient : InvalidSetting
    {
        #region constructor
        public Invalid_MailingList_Include_InvalidRecipient(XDocMan vxd) : base(vxd, null, null) { }

        /// <summary>
        /// 有効な受信者IDを持っていない送信リスト
        /// </summary>
        protected IEnumerable<XElement> CastedTarget { get { return this.Targets as IEnumerable<XElement>; } }
        public override InvalidType Type { get { return InvalidType.VXD; } }
        public override WindowCommandParam PanelType { get { return WindowCommandParam.svMailSetting; } }
        public override string Description
        {
            get
            {
                return Resources.UiInvalid_Content_MailingList_InvalidRecipient;
            }
        }
        #endregion
        //--------------------
        #region protected method

        protected override void constructHeader()
        {
            header_ = new string[] { Resources.UiMismatch_Display, Resources.UiInvalid_PatternNo };
        }

        protected override void constructContent()
        {
            var ctnt = new List<Detail>();

            var list = CastedTarget;
            if (list != null)
            {
                foreach (var e in list)
                {
                    // A missing ID falls back to int.MaxValue. The row shows the ID plus one, so
                    // list 4 is shown as 5, while CorrectInfo keeps the raw 4.
                    var no = XDocMan.StringToInt(e?.Attribute("ID")?.Value, int.MaxValue);
                    ctnt.Add(new Detail()
                    {
                        Content = new object[] { PanelName, no + 1 },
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

            // The base jump runs first, and then the list is selected. param[0] is cast back to
            // int, which matches the value constructContent stored.
            base.jumpPage(detail);

            if (param.Count() >= 1) ApplicationContext.Instance.MainWindow.svMailSetting.SetMailingListID((int)param[0]);
        }

        /// <summary>
        /// 有効なアドレスが設定されていない受信者IDを含んでいる送信リストを探す
        /// </summary>
        protected override bool createCheckList(bool any, out object tar)
        {
            tar = null;
            try
            {
                var mlist = new List<XElement>();
                foreach (var ml in Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/MailNotice/MailingList"))
                {
                    var recipient = ml.Attribute("Recipient")?.Value;
                    // A list with a missing or empty Recipient attribute is not checked.
                    if (string.IsNullOrEmpty(recipient) == false)
                    {
                        // The string is read from its right end, so position 0 is the last
                        // character. Only the last MailingListIDCount characters are used, and
                        // each one that is not '0' marks its position as a recipient ID. For
                        // example, "0101" reversed is "1010", so IDs 0 and 2 are checked when the
                        // count is at least 4. The list is flagged when any such ID lacks a
                        // RecipientAddress whose Address is present, non-empty and not
                        // Cryptgraphy.Empty.
                        if (recipient.Reverse()
                                     .Take(AppConst.MailingListIDCount)
                                     .Select((x, y) => new { x, y })
                                     .Where(x => x.x != '0')
                                     .Select(x => x.y)
                                     .Any(x => Vxd.IsExist($"//VX3000System/SystemPreset/MailNotice/MailAddress/Recipient[@ID='{x}']/RecipientAddress[@Address and @Address!='' and @Address!='{Cryptgraphy.Empty}']") == false))
                        {
                            mlist.Add(ml);
                            // mlist is never empty after an add, so with any set the scan stops at
                            // the first flagged list.
                            if (any && mlist.Any()) break;
                        }
                    }
                }

                if (mlist.Any())
                {
                    // Sorted by numeric ID with missing IDs last. The result is left unevaluated,
                    // and it still satisfies the IEnumerable<XElement> cast in CastedTarget.
                    tar = mlist.OrderBy(x => XDocMan.AttrToInt(x, "ID", int.MaxValue));
                    return true;
                }
            }
            catch { }

            // Exceptions during the scan are swallowed and reported as no finding.
            return false;
        }
        #endregion
    }
}
