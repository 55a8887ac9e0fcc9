/*
 * Two network-setting checks built on InvalidSetting: createCheckList reads the XML held by Vxd
 * and, on a finding, returns true with a target object in tar. constructHeader and
 * constructContent build a two-column detail list from Targets (read through CastedTarget) in the
 * shape createCheckList writes. jumpPage uses a row's CorrectInfo to open the panel where the
 * value is edited. Invalid_Network_DnsNotSet reports NTP and SMTP servers given as names while no
 * usable DNS server address exists, packing findings into URIFlags bits.
 * Invalid_Network_InvalidDomainName reports NTP, SMTP, sender and recipient values with over-long
 * name parts, as a list of kind and element pairs.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.Collections.Generic;
using MelraRel.Utility;


namespace MelraRel.SettingPage.InvalidSetting
{
    using Properties = ResourceServiceLib.Properties;

    // DNSサーバーアドレス未設定セクション
    class Invalid_Network_DnsNotSet : InvalidSetting
    {
        /// コンストラクタ
        public Invalid_Network_DnsNotSet(XDocMan vxd) : base(vxd) { }

        // キャスト済み異常データの取得
        protected new URIFlags CastedTarget => (URIFlags)(Targets ?? URIFlags.Non);

        /// 異常タイプ
        public override InvalidType Type => InvalidType.VXD;

        /// 表示セクション
        public override WindowCommandParam PanelType => WindowCommandParam.systemSetting;

        /// 異常内容
        public override string Description => Properties.Resources.UiInvalid_Content_DnsNotSet;

        /// 詳細リストのヘッダー作成
        protected override void constructHeader()
        {
            // The two headers match the two Content entries of each Detail: the panel name, then
            // the server label.
            header_ = new string[] {
                Properties.Resources.UiMismatch_Display,
                Properties.Resources.UiCommon_Content
            };
        }

        /// 詳細リストのコンテンツ作成
        protected override void constructContent()
        {
            var list = new List<Detail>();

            // CastedTarget turns a null Targets into Non, so with no stored findings the list
            // stays empty.
            var dataFlags = CastedTarget;
            if (dataFlags != URIFlags.Non)
            {
                // Each set flag gives one row, and rows always come out in the order DNS, NTP,
                // SMTP.
                if (dataFlags.HasFlag(URIFlags.DNS))
                {
                    // CorrectInfo keeps the flag first and the panel second; jumpPage reads them
                    // back by those positions.
                    list.Add(new Detail()
                    {
                        Content = new object[]
                        {
                            getPanelName(WindowCommandParam.systemSetting),
                            Properties.Resources.UiNet_Server_DNS
                        },
                        CorrectWay = Properties.Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { URIFlags.DNS, WindowCommandParam.systemSetting }
                    });
                }
                if (dataFlags.HasFlag(URIFlags.NTP))
                {
                    list.Add(new Detail()
                    {
                        Content = new object[]
                        {
                            getPanelName(WindowCommandParam.systemSetting),
                            Properties.Resources.UiNet_Server_NTP
                        },
                        CorrectWay = Properties.Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { URIFlags.NTP, WindowCommandParam.systemSetting }
                    });
                }
                // SMTP lives on the mail panel, not the system panel, so both the shown panel name
                // and the jump target differ from the other two rows.
                if (dataFlags.HasFlag(URIFlags.SMTP))
                {
                    list.Add(new Detail()
                    {
                        Content = new object[]
                        {
                            getPanelName(WindowCommandParam.svMailSetting),
                            Properties.Resources.UiCommon_SMTPServer
                        },
                        CorrectWay = Properties.Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { URIFlags.SMTP, WindowCommandParam.svMailSetting }
                    });
                }
            }

            content_ = list;
        }

        /// 詳細ジャンプ処理
        protected override void jumpPage(Detail detail)
        {
            // A detail without an object array of at least two items is ignored instead of failing
            // on the casts below.
            var info = detail?.CorrectInfo as object[];
            if (info == null || info.Length < 2)
                return;

            // Unboxing works because constructContent stores the boxed URIFlags value itself at
            // index 0.
            if ((URIFlags)info[0] == URIFlags.SMTP)
            {
                // The mail panel is opened on tab index 0; if any link in this chain is null the
                // tab is left as it is.
                var tab = ApplicationContext.Instance?.MainWindow?.svMailSetting?.tab_;
                if (tab != null)
                    tab.SelectedIndex = 0;
            }
            // Instance is not null-checked here as it is above, so a null Instance throws.
            ApplicationContext.Instance.MainWindow?.ChangeMainWindow((WindowCommandParam)info[1]);
        }

        /// 異常チェック
        protected override bool createCheckList(bool any, out object tar)
        {
            // tar stays null on every false return, including when an exception is caught below.
            tar = null;
            try
            {
                URIFlags result = URIFlags.Non;

                IPAddress sp;
                // A missing DNS element or attribute gives null, which TryParse rejects, so it
                // counts as unset.
                var dns = Vxd.XSystemPreset()?.Element("DNS")?.Attribute("DNSServerIPAddress")?.Value;
                // Names only matter when no DNS server is usable: the value fails to parse, or
                // parses to all-zero bytes such as 0.0.0.0. With a valid non-zero DNS address this
                // block is skipped and the method returns false.
                if (!IPAddress.TryParse(dns, out sp) || !sp.GetAddressBytes().Any(x => x != 0))
                {
                    var ntp = Vxd.XSystemPreset()?.Element("NTP")?.Attribute("NTPServerAddress")?.Value;
                    // An empty NTP address or a literal IP address needs no name lookup; only a
                    // non-empty value that is not an IP address sets the bit.
                    if (!string.IsNullOrEmpty(ntp) && !IPAddress.TryParse(ntp, out sp))
                        result |= URIFlags.NTP;

                    // SMTP is only checked when mail notices are switched on.
                    if (Vxd.XMailNotice()?.Attribute("MailNoticeEnable")?.Value == AppConst.Use)
                    {
                        var smtp = Vxd.XSMTP()?.Element("SMTPServerAddress")?.Attribute("SMTPServerAddress")?.Value;
                        if (!string.IsNullOrEmpty(smtp) && !IPAddress.TryParse(smtp, out sp))
                            result |= URIFlags.SMTP;
                    }
                }
                // Without an NTP or SMTP name there is nothing to report, even when DNS is unset.
                if (result == URIFlags.Non)
                    return false;

                result |= URIFlags.DNS;
                tar = result;
                return true;
            }
            catch{ }
            // Any exception while reading the XML is swallowed and treated as no finding.
            return false;
        }

        /// <summary>URIフラグ</summary>
        [System.Flags]
        protected enum URIFlags
        {
            /// <summary>
            /// Bit values let findings combine into one value; Non is the empty set and the
            /// fallback in CastedTarget.
            /// </summary>
            Non = 0,
            DNS = 1 << 0,
            NTP = 1 << 1,
            SMTP = 1 << 2,
        }
    }

    // ドメイン名異常セクション
    class Invalid_Network_InvalidDomainName : InvalidSetting
    {
        /// コンストラクタ
        public Invalid_Network_InvalidDomainName(XDocMan vxd) : base(vxd) { }

        // キャスト済み異常データの取得
        protected new List<Tuple<Kind,XElement>> CastedTarget => Targets as List<Tuple<Kind,XElement>>;

        /// 異常タイプ
        public override InvalidType Type => InvalidType.VXD;

        /// 表示セクション
        public override WindowCommandParam PanelType => WindowCommandParam.svMailSetting;

        /// 異常内容
        public override string Description => Properties.Resources.UiInvalid_Content_InvalidDomainName;

        /// 詳細リストのヘッダー作成
        protected override void constructHeader()
        {
            header_ = new string[] {
                Properties.Resources.UiMismatch_Display,
                Properties.Resources.UiCommon_Content
            };
        }

        /// 詳細リストのコンテンツ作成
        protected override void constructContent()
        {
            var list = new List<Detail>();

            // A Targets of any other type gives null and an empty list.
            var dataList = CastedTarget;
            if (dataList != null)
            {
                foreach (var d in dataList)
                {
                    // The panel starts at an out-of-range value; a Kind outside the switch leaves
                    // label null and the entry is skipped below.
                    var panel = (WindowCommandParam)int.MinValue;
                    string label = null;
                    switch (d.Item1)
                    {
                        case Kind.NTP:
                            panel = WindowCommandParam.systemSetting;
                            label = Properties.Resources.UiNet_Server_NTP;
                            break;
                        case Kind.SMTP:
                            panel = WindowCommandParam.svMailSetting;
                            label = Properties.Resources.UiCommon_SMTPServer;
                            break;
                        case Kind.Sender:
                            panel = WindowCommandParam.svMailSetting;
                            label = Properties.Resources.UiMail_Address_Sender;
                            break;
                        case Kind.Recipient:
                            panel = WindowCommandParam.svMailSetting;
                            // Recipients are numbered from their ID attribute plus one, so ID 0
                            // shows as 1; with the -1 default passed to AttrToInt a missing ID
                            // shows as 0.
                            label = Properties.Resources.UiMail_Address_Recipient + " " + (XDocMan.AttrToInt(d.Item2, "ID", -1) + 1);
                            break;
                    }
                    if (label == null)
                        continue;

                    // CorrectInfo holds the whole tuple and the panel; jumpPage uses only the
                    // panel at index 1.
                    list.Add(new Detail()
                    {
                        Content = new object[]
                        {
                            getPanelName(panel),
                            label
                        },
                        CorrectWay = Properties.Resources.UiMismatch_Jump,
                        CorrectInfo = new object[] { d, panel }
                    });
                }
            }

            content_ = list;
        }

        /// 詳細ジャンプ処理
        protected override void jumpPage(Detail detail)
        {
            var info = detail?.CorrectInfo as object[];
            if (info == null || info.Length < 2)
                return;

            var page = (WindowCommandParam)info[1];
            // Every mail-panel target, whether SMTP, sender or recipient, opens on the first tab
            // of that panel.
            if (page == WindowCommandParam.svMailSetting)
            {
                var tab = ApplicationContext.Instance?.MainWindow?.svMailSetting?.tab_;
                if (tab != null)
                    tab.SelectedIndex = 0;
            }
            ApplicationContext.Instance.MainWindow?.ChangeMainWindow(page);
        }

        /// 異常チェック
        protected override bool createCheckList(bool any, out object tar)
        {
            // tar stays null unless a finding is made; any exception ends in false.
            tar = null;
            try
            {
                // NTP, SMTP and sender findings collect in systemData and recipients in mailData,
                // so recipients can be sorted separately and listed after the others.
                var systemData = new List<Tuple<Kind, XElement>>();
                var mailData = new List<Tuple<Kind, XElement>>();

                // NTPサーバー
                {
                    var ntp = Vxd.XSystemPreset()?.Element("NTP");
                    var uri = ntp?.Attribute("NTPServerAddress")?.Value;
                    // Literal IP addresses are skipped; only host names are measured, with
                    // localpart false.
                    if (!string.IsNullOrEmpty(uri) && !IPAddress.TryParse(uri, out _) && !DomainNameCheck(uri, false))
                        systemData.Add(new Tuple<Kind, XElement>(Kind.NTP, ntp));
                }

                // メール送信用SMTPサーバー
                // メール送信元
                // メール送信先～
                if (!any || !systemData.Any())
                {// パフォーマンス優先
                    // With any true the caller only needs to know whether something is wrong, so
                    // mail checks are skipped once NTP has failed; mail values are only checked
                    // while mail notices are on.
                    if (Vxd.XMailNotice()?.Attribute("MailNoticeEnable")?.Value == AppConst.Use)
                    {
                        {
                            var smtp = Vxd.XSMTP()?.Element("SMTPServerAddress");
                            var uri = smtp?.Attribute("SMTPServerAddress")?.Value;
                            if (!string.IsNullOrEmpty(uri) && !IPAddress.TryParse(uri, out _) && !DomainNameCheck(uri, false))
                                systemData.Add(new Tuple<Kind, XElement>(Kind.SMTP, smtp));
                        }

                        var sender = Vxd.XMailAddress();
                        {
                            // Sender and recipient values are decrypted before checking, are
                            // checked as mail addresses with localpart true, and get no IP-address
                            // exemption.
                            var uri = Cryptgraphy.Decrypt(sender?.Attribute("Sender")?.Value);
                            if (!string.IsNullOrEmpty(uri) && !DomainNameCheck(uri, true))
                                systemData.Add(new Tuple<Kind, XElement>(Kind.Sender, sender));
                        }

                        if (!any || !systemData.Any())
                        {// インスタンス生成IF消滅のため、短絡評価ができない
                            foreach (var addr in Vxd.XRecipient())
                            {// パフォーマンス優先
                                // With any set, the loop stops after the first bad recipient.
                                if (any && mailData.Any())
                                    break;

                                var recipient = addr?.Element("RecipientAddress");
                                var uri = Cryptgraphy.Decrypt(recipient?.Attribute("Address")?.Value);
                                if (!string.IsNullOrEmpty(uri) && !DomainNameCheck(uri, true))
                                    mailData.Add(new Tuple<Kind, XElement>(Kind.Recipient, addr));
                            }
                        }
                    }
                }

                if (systemData.Any() || mailData.Any())
                {
                    // Recipients are ordered by ID, those without one last through the
                    // int.MaxValue default, and appended after the other findings. For example,
                    // bad recipients with IDs 2 and 0 plus a bad NTP name give NTP, recipient 0,
                    // recipient 2.
                    tar = systemData.Concat(mailData.OrderBy(x => XDocMan.AttrToInt(x.Item2, "ID", int.MaxValue))).ToList();
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// ドメイン名チェック
        protected static bool DomainNameCheck(string uri, bool localpart)
        {
            // Null or empty passes as valid; the callers already skip empty values.
            if (string.IsNullOrEmpty(uri))
                return true;

            // The whole string, local part included, may be at most 253 characters.
            if (uri.Length > 253)
                return false;

            // After the optional local-part step, the final line splits on dots and fails if any
            // label exceeds 63 characters; empty labels from doubled or trailing dots pass. For
            // example, a 70-character first label returns false.
            if (localpart)
            {
                // RFC5821-4.5.3.1.1
                // https://ja.wikipedia.org/wiki/電子メールアドレス
                var pos = uri.IndexOf('@');
                // pos equals the length of the part before the first '@', so a 64-character local
                // part fails and 63 passes. Without an '@' the whole string is checked as a
                // domain.
                if (pos != -1)
                {
                    if (pos > 63)
                        return false;
                    // Only the text after the first '@' goes on to the label check.
                    uri = uri.Substring(pos + 1);
                }
            }

            // RFC1035-2.3.4
            return uri.Split(new[] { '.' }).All(x => x.Length <= 63);
        }

        /// <summary>種類</summary>
        protected enum Kind
        {
            /// <summary>NTP</summary>
            NTP,
            /// <summary>SMTP</summary>
            SMTP,
            /// <summary>送信元</summary>
            Sender,
            /// <summary>送信先</summary>
            Recipient
        }
    }
}
