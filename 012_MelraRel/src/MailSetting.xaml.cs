using System.ComponentModel;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// メール設定画面
    /// タブ0: メール通知の有効とSMTPサーバー(MailNotice/SMTP)、タブ1: 宛先とメーリングリスト(MailSetting_ML)。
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
            tab_.SelectedIndex = 1;
            mailingList_.SetMailingListID(no);
        }

        public class DataSource : DataSourceBase
        {
            public bool MailNoticeEnable
            {
                get { return XDocMan.Instance.XMailNotice("MailNoticeEnable") == AppConst.Use; }
                set
                {
                    bool isNew;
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
                    RaisePropertyChanged();
                }
            }

            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    RaisePropertyChanged(null);
                }
            }

            protected override void notifyToVisible(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
            {
                RaisePropertyChanged(null);
            }
        }
    }
}
