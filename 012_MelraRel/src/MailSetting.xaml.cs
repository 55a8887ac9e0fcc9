/*
 * Binds the mail notification settings to the XML document. Each property reads its attribute on
 * get; on set it creates the needed element, writes the attribute and marks the document modified.
 * Addresses, the user ID and the password are written through setEncrypted and read back through
 * decrypt, and recipients are built as a fresh list on every read. When the control is shown, or a
 * change arrives while it is visible, a change is raised for all properties so the whole view is
 * refreshed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace MelraRel
{
    /// <summary>
    /// メール設定画面
    /// タブ0: メール通知の有効、SMTPサーバー、送信者、再送、宛先の名称とアドレス(MailNotice/SMTP/ReSending/MailAddress)、
    /// タブ1: メーリングリスト(MailSetting_ML)。
    /// </summary>
    public partial class MailSetting : UserControl
    {
        public MailSetting()
        {
            InitializeComponent();
            var dataSource = new DataSource();
            this.IsVisibleChanged += dataSource.IsVisibleChanged;
            this.DataContext = dataSource;
        }

        /// <summary>
        /// メーリングリストのタブを開いて、そのIDを選択します。(不整合画面からの移動)
        /// </summary>
        public void SetMailingListID(int no)
        {
            // The tab is switched before the selection so that the shown tab is the one that holds
            // the selected ID.
            tab_.SelectedIndex = 1;
            mailingList_.SetMailingListID(no);
        }

        public class DataSource : DataSourceBase
        {
            public bool MailNoticeEnable
            {
                // Reads as enabled only when the stored value equals AppConst.Use.
                get { return XDocMan.Instance.XMailNotice("MailNoticeEnable") == AppConst.Use; }
                set
                {
                    bool isNew;
                    // If the element cannot be created the value is dropped, but the document is
                    // still marked modified.
                    XDocMan.Instance.InitMailNotice(out isNew)?.SetAttributeValue("MailNoticeEnable", value ? AppConst.Use : AppConst.UnUse);
                    XDocMan.Instance.IsModified = true;
                    RaisePropertyChanged();
                }
            }

            public string SMTPServerAddress
            {
                get { return XDocMan.Instance.XSMTP_ServerAddress(); }
                set
                {
                    bool isNew;
                    // A null value is stored as an empty string.
                    XDocMan.Instance.InitMailNotice_SMTP_SMTPServerAddress(out isNew)?.SetAttributeValue("SMTPServerAddress", value ?? string.Empty);
                    XDocMan.Instance.IsModified = true;
                    RaisePropertyChanged();
                }
            }

            public string SMTPPort
            {
                get { return XDocMan.Instance.XSMTP("Port"); }
                set
                {
                    // Only a port number (0-65535) is stored.
                    if (ushort.TryParse(value, out var port))
                    {
                        bool isNew;
                        XDocMan.Instance.InitMailNotice_SMTP(out isNew)?.SetAttributeValue("Port", port.ToString());
                        XDocMan.Instance.IsModified = true;
                    }
                    // The change is raised even when the text is rejected, so the view rereads the
                    // stored port and drops an entry such as "70000" or "abc".
                    RaisePropertyChanged();
                }
            }

            public string SMTPUserID
            {
                // A missing element or attribute gives null, which is passed to decrypt; decrypt
                // turns a null result into an empty string.
                get { return decrypt(XDocMan.Instance.XSMTP()?.Element("SMTPUserID")?.Attribute("UserID")?.Value); }
                set
                {
                    bool isNew;
                    setEncrypted(XDocMan.Instance.InitMailNotice_SMTP_SMTPUserID(out isNew), "UserID", value);
                    RaisePropertyChanged();
                }
            }

            public string SMTPPassword
            {
                get { return decrypt(XDocMan.Instance.XSMTP()?.Element("SMTPPassword")?.Attribute("Password")?.Value); }
                set
                {
                    bool isNew;
                    setEncrypted(XDocMan.Instance.InitMailNotice_SMTP_SMTPPassword(out isNew), "Password", value);
                    RaisePropertyChanged();
                }
            }

            public string Sender
            {
                get { return decrypt(XDocMan.Instance.XMailAddress("Sender")); }
                set
                {
                    bool isNew;
                    setEncrypted(XDocMan.Instance.InitMailNotice_MailAddress(out isNew), "Sender", value);
                    RaisePropertyChanged();
                }
            }

            /// <summary>
            /// The choices are consecutive integers from the range start; for example, a start of 0
            /// with a count of 4 gives "0" to "3".
            /// </summary>
            public IEnumerable<string> ReSendingCountList => Enumerable.Range(AppConst.ReSendingCountRangeStart, AppConst.ReSendingCountCount).Select(x => x.ToString());

            public IEnumerable<string> ReSendingIntervalList => Enumerable.Range(AppConst.ReSendingIntervalRangeStart, AppConst.ReSendingIntervalCount).Select(x => x.ToString());

            public string ReSendingCount
            {
                // With no stored value the default is shown, but nothing is written until the user
                // picks a value.
                get { return XDocMan.Instance.XReSending("Count") ?? AppConst.ReSendingCountRangeDefault.ToString(); }
                set { setReSending("Count", value); }
            }

            public string ReSendingInterval
            {
                get { return XDocMan.Instance.XReSending("Interval") ?? AppConst.ReSendingIntervalRangeDefault.ToString(); }
                set { setReSending("Interval", value); }
            }

            /// <summary>
            /// 宛先の一覧(読み直すたびに作り直す)
            /// </summary>
            public List<Recipient> Recipients => Enumerable.Range(AppConst.MailRecipientIDRangeStart, AppConst.MailRecipientIDCount).Select(x => new Recipient(x.ToString())).ToList();

            /// <summary>
            /// Each recipient reads and writes the XML directly by ID and keeps no copy of its own,
            /// so a new list shows the current values.
            /// </summary>
            public class Recipient
            {
                public Recipient(string id) { ID = id; }

                public string ID { get; }

                /// <summary>
                /// Gives a one-based number for display: ID "0" gives No 1.
                /// </summary>
                public int No => XDocMan.StringToInt(ID) + 1;

                public string Name
                {
                    get { return XDocMan.Instance.XRecipient(ID, "Name") ?? string.Empty; }
                    set
                    {
                        bool isNew;
                        // The recipient element is created on the first write; unlike the outer
                        // properties, no change event is raised here.
                        XDocMan.Instance.InitMailNotice_MailAddress_Recipient(ID, out isNew)?.SetAttributeValue("Name", value ?? string.Empty);
                        XDocMan.Instance.IsModified = true;
                    }
                }

                /// <summary>
                /// アドレスのない宛先はメーリングリストで選べない(MailSetting_ML.RecipientData.IsEnable)
                /// </summary>
                public string Address
                {
                    get { return decrypt(XDocMan.Instance.XRecipient(ID)?.Element("RecipientAddress")?.Attribute("Address")?.Value); }
                    set
                    {
                        bool isNew;
                        setEncrypted(XDocMan.Instance.InitMailNotice_MailAddress_Recipient_RecipientAddress(ID, out isNew), "Address", value);
                    }
                }
            }

            /// <summary>
            /// アドレス、ユーザーID、パスワードはファイルの読み込み(XDocMan.Serializer の attr_HexString)と同じ形、
            /// MailMaxLength バイトに暗号化した16進文字列で持つ。
            /// </summary>
            private static void setEncrypted(XElement element, string attr, string value)
            {
                // A null value is stored as the encryption of an empty string, so clearing a field
                // still keeps the attribute.
                element?.SetAttributeValue(attr, Utility.Cryptgraphy.Encrypt(value ?? string.Empty, AppConst.MailMaxLength));
                XDocMan.Instance.IsModified = true;
            }

            private static string decrypt(string value)
            {
                return Utility.Cryptgraphy.Decrypt(value) ?? string.Empty;
            }

            /// <summary>
            /// A null selection writes nothing but still raises the change; for example, attr Count
            /// raises ReSendingCount.
            /// </summary>
            private void setReSending(string attr, string value)
            {
                if (value != null)
                {
                    bool isNew;
                    XDocMan.Instance.InitMailNotice_ReSending(out isNew)?.SetAttributeValue(attr, value);
                    XDocMan.Instance.IsModified = true;
                }
                RaisePropertyChanged("ReSending" + attr);
            }

            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    // A null name stands for every property, so all bindings read the document
                    // again.
                    RaisePropertyChanged(null);
                }
            }

            protected override void notifyToVisible(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
            {
                // Showing the page also rereads everything, which picks up edits made while it was
                // hidden.
                RaisePropertyChanged(null);
            }
        }
    }
}
