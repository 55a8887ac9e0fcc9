/*
 * Maintenance page for the connection target, clock and daylight saving time, password, test mail
 * and firmware update of remote units, with DataContext set to the page itself. Typing an address
 * sets MentenanceContext.SelectUnitSetting, and the connect button asks the context to connect.
 * When ConnectUnitSetting changes from null to a value, the page requests the setting file. The
 * setting-file notification then refills UnitListFw from
 * XDocManMant.Instance.CreateRemoteUnitList(). Time, password and firmware actions send to the
 * units and report through showResult. Dispose must be called to unhook the singleton context's
 * PropertyChanged handler; while it stays hooked, the context keeps the page reachable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MireDor.Model;
using MireDor.View;
using MireDor.ViewModel;
using MelraRel.Remote.Control;
using MelraRel.Remote.Unit;
using MelraRel.UtlPage;
using static MelraRel.Remote.Data.CmdBuilder;

namespace MelraRel
{
    /// <summary>
    /// MaintBasicSetting.xaml の相互作用ロジック（メンテナンス：基本情報）
    /// 接続先の選択と接続、時刻・夏時間の取得/設定、パスワード変更、テストメール、ファームウェア更新
    /// </summary>
    public partial class MaintBasicSetting : UserControl, MentenanceWindowNotifyControl.IChangeData, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// ファームウェア更新の対象（設定ファイルの機器）
        /// </summary>
        public class RegistUnit : INotifyPropertyChanged
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string IPAddress { get; set; }

            private bool _isChecked;
            /// <summary>
            /// IsChecked, Result and ResultColor raise PropertyChanged on every set, even when the
            /// value is unchanged. Id, Name and IPAddress raise nothing and are set only when the
            /// row is created.
            /// </summary>
            public bool IsChecked
            {
                get { return _isChecked; }
                set { _isChecked = value; OnPropertyChanged(nameof(IsChecked)); }
            }

            private string _result = "";
            public string Result
            {
                get { return _result; }
                set { _result = value; OnPropertyChanged(nameof(Result)); }
            }

            private Brush _resultColor = Brushes.Black;
            public Brush ResultColor
            {
                get { return _resultColor; }
                set { _resultColor = value; OnPropertyChanged(nameof(ResultColor)); }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 検索で見つかった機器（ファームウェア更新用）
        /// </summary>
        public ObservableCollection<MELDARIAEquipment> MELDARIAEquipments { get; private set; } = new ObservableCollection<MELDARIAEquipment>();

        /// <summary>
        /// 設定ファイルの機器（ファームウェア更新の選択）
        /// </summary>
        public ObservableCollection<RegistUnit> UnitListFw { get; private set; } = new ObservableCollection<RegistUnit>();

        private FirmwareUpdateViewModelMnt _firmwareUpdate;
        /// <summary>
        /// Null until the first search. Each search replaces it with a new instance, and the setter
        /// notifies so bindings switch to that instance.
        /// </summary>
        public FirmwareUpdateViewModelMnt FirmwareUpdate
        {
            get { return _firmwareUpdate; }
            private set { _firmwareUpdate = value; OnPropertyChanged(nameof(FirmwareUpdate)); }
        }

        /// <summary>
        /// DataContext is the page itself, so bindings reach the shared context through this
        /// property.
        /// </summary>
        public MentenanceContext Context => MentenanceContext.Instance;

        /// <summary>
        /// Holds the connection state seen at the last context change, so the setting file is
        /// requested only on the change from disconnected to connected.
        /// </summary>
        private bool _wasConnected = false;

        public MaintBasicSetting()
        {
            InitializeComponent();
            // Only eSettinfFile is registered, so updateSettingFile is the only notification this
            // page acts on.
            MentenanceContext.Instance.Regist(this, this, new List<RemoteDataControl.DataType>()
            {
                RemoteDataControl.DataType.eSettinfFile,
            });
            // This handler stays attached to the singleton until Dispose removes it.
            MentenanceContext.Instance.PropertyChanged += mentenanceContext_PropertyChanged;

            // 既定の接続先は編集中の設定のリーダー
            ipAddressText.Text = RemoteUnitSetting.CreateRemoteUnitLeader()?.IPAddress ?? "";
            this.DataContext = this;
        }

        public void Dispose()
        {
            MentenanceContext.Instance.PropertyChanged -= mentenanceContext_PropertyChanged;
        }

        /// <summary>
        /// 接続完了で設定ファイルを取得する
        /// </summary>
        private void mentenanceContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every context property change re-evaluates the state. For example, false to true
            // requests the file, true to true does nothing, and a disconnect sets the flag back to
            // false so the next connection fetches again.
            bool isConnected = MentenanceContext.Instance.ConnectUnitSetting != null;
            if (isConnected && !_wasConnected)
            {
                // No callback is passed. The result reaches this page through its eSettinfFile
                // registration as updateSettingFile.
                new RemoteDataControl(RemoteDataControl.DataType.eSettinfFile, null).get(true);
            }
            _wasConnected = isConnected;
        }

        #region IChangeData
        public void updateSettingFile(bool isGet)
        {
            // Runs on the UI thread because bindings observe UnitListFw and the notification may
            // come from another thread.
            this.Dispatcher.Invoke(() =>
            {
                // The list is cleared first, so a failed fetch (isGet false) leaves it empty
                // rather than showing units from an earlier fetch.
                UnitListFw.Clear();
                if (isGet)
                {
                    foreach (var unit in XDocManMant.Instance.CreateRemoteUnitList())
                    {
                        UnitListFw.Add(new RegistUnit() { Id = unit.Id, Name = unit.Name, IPAddress = unit.IPAddress });
                    }
                }
            });
        }

        public void changeData(RemoteDataControl.DataType type, object data) { }

        public void changeLanguage() { }

        public void changeVisible(bool isVisible) { }

        public void ApplicationContextPropertyChanged(string property) { }
        #endregion

        #region 接続
        /// <summary>
        /// 入力した宛先を接続先にする（空なら接続ボタンは無効）
        /// </summary>
        private void ipAddressText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only input counts as empty and clears the selection. Any other text
            // becomes a setting with id "0", the address, and empty remaining fields.
            string address = ipAddressText.Text.Trim();
            MentenanceContext.Instance.SelectUnitSetting = (address == "") ? null : new RemoteUnitSetting("0", "", address, "", "", "");
        }

        private void connect_Click(object sender, RoutedEventArgs e)
        {
            MentenanceContext.Instance.connectLeader();
        }
        #endregion

        #region 時刻
        private void getTime_Click(object sender, RoutedEventArgs e)
        {
            new RemoteDataControl(RemoteDataControl.DataType.eTime, (type, data) =>
            {
                // Any result that is not a string shows as an empty box.
                this.Dispatcher.Invoke(() => { timeText.Text = data as string ?? ""; });
            }).get(true);

            // 夏時間は対応するプロトコルの機器のみ
            if (MentenanceContext.Instance.IsProtocolVerSupported(0x00010002))
            {
                new RemoteDataControl(RemoteDataControl.DataType.eSummerTime, (type, data) =>
                {
                    var bytes = data as byte[];
                    // Needs at least 9 bytes: byte 0 is the on/off flag, bytes 1–4 the start and
                    // bytes 5–8 the end. For example, {1,3,2,0,2,10,1,0,2} shows as checked,
                    // "3,2,0,2" and "10,1,0,2". Shorter or non-byte data leaves the controls
                    // unchanged.
                    if (bytes != null && bytes.Length >= 9)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            dstUseCheck.IsChecked = bytes[0] != 0;
                            dstStartText.Text = string.Join(",", bytes.Skip(1).Take(4));
                            dstEndText.Text = string.Join(",", bytes.Skip(5).Take(4));
                        });
                    }
                }).get(true);
            }
        }

        private void setTime_Click(object sender, RoutedEventArgs e)
        {
            // A timezone that does not parse as an int is sent as 0.
            var update = new RemoteControlSettingUpdateTime()
            {
                Time = timeText.Text,
                Timezone = int.TryParse(timezoneText.Text, out int timezone) ? timezone : 0,
            };
            if (MentenanceContext.Instance.IsProtocolVerSupported(0x00010002))
            {
                // 開始/終了は 月,週,曜日,時 の順
                string startText = dstStartText.Text;
                string endText = dstEndText.Text;
                // Each part that is not a byte in 0–255 becomes 0, so "3, x,0,300" gives
                // {3,0,0,0}. A part count other than four leaves DstInfo unset, for example
                // "3,2,0" or empty text, which splits into one part.
                var start = startText.Split(',').Select(s => byte.TryParse(s.Trim(), out byte b) ? b : (byte)0).ToArray();
                var end = endText.Split(',').Select(s => byte.TryParse(s.Trim(), out byte b) ? b : (byte)0).ToArray();
                if (start.Length == 4 && end.Length == 4)
                {
                    update.DstInfo = new MentSummerTimeUpdate.Param()
                    {
                        Use = (byte)(dstUseCheck.IsChecked == true ? 1 : 0),
                        StartMonth = start[0], StartWeek = start[1], StartDay = start[2], StartHour = start[3],
                        EndMonth = end[0], EndWeek = end[1], EndDay = end[2], EndHour = end[3],
                    };
                }
            }
            // execute receives every unit from the setting document's list and returns one bool,
            // so a single message reports the whole operation.
            showResult(update.execute(XDocManMant.Instance.CreateRemoteUnitList()));
        }
        #endregion

        #region パスワード
        private void changePassword_Click(object sender, RoutedEventArgs e)
        {
            // Both passwords are passed as typed; confirming them is left to the execute method.
            showResult(new RemoteControlSettingUpdatePw().execute(XDocManMant.Instance.CreateRemoteUnitList(), oldPasswordBox.Password, newPasswordBox.Password));
        }
        #endregion

        #region テストメール
        /// <summary>
        /// 接続先の設定ファイルのメール設定（SMTPサーバー、認証、DNSサーバー、差出人、宛先）でテストメールを送る
        /// </summary>
        private void testMail_Click(object sender, RoutedEventArgs e)
        {
            // All mail values come from the local setting document. The SMTP user ID, password and
            // mail addresses are stored encrypted and are decrypted here.
            var doc = XDocManMant.Instance;
            var mail = new RemoteControlMail()
            {
                SmtpAddress = doc.XSMTP_ServerAddress(),
                SmtpPort = XDocMan.StringToInt(doc.XSMTP("Port"), 0),
                SmtpUserID = Utility.Cryptgraphy.Decrypt(doc.XSMTP()?.Element("SMTPUserID")?.Attribute("UserID")?.Value),
                SmtpPassword = Utility.Cryptgraphy.Decrypt(doc.XSMTP()?.Element("SMTPPassword")?.Attribute("Password")?.Value),
                DnsAddress = doc.GetAttr("//VX3000System/SystemPreset/DNS", XAttr.SystemPreset.DNSServerIPAddress, ResourceServiceLib.Properties.Resources.UiNet_Server_DNS_InitialValue),
                Sender = mailAddress(doc.XMailAddress("Sender")),
                Recipient = doc.XRecipient().Select(x => mailAddress(x.Element("RecipientAddress")?.Attribute("Address")?.Value)).Where(x => x != null).ToArray(),
            };
            RemoteControlMail.Result.ShowResultMessage(mail.SendTestMail());
        }

        /// <summary>
        /// 暗号化して保存されたアドレス（未設定・不正ならnull）
        /// </summary>
        private static MailAddress mailAddress(string encrypted)
        {
            // Text that does not parse as an address gives null. Recipient entries that are null
            // are filtered out; Sender is set to null.
            return MailAddress.TryCreate(Utility.Cryptgraphy.Decrypt(encrypted), out MailAddress address) ? address : null;
        }
        #endregion

        #region ファームウェア更新
        /// <summary>
        /// ネットワーク上の機器を検索し、更新対象の一覧を作る
        /// </summary>
        private void searchFirmware_Click(object sender, RoutedEventArgs e)
        {
            // The search runs behind a modal dialog, so the found equipment is read only after the
            // dialog closes.
            MainViewModel viewModel = new MainViewModel();
            ProgressViewModel progressViewModel = new ProgressViewModel(viewModel, ProgressViewModel.SendActions.SendAction_Search);
            progressViewModel.CommandSearch();
            DialogProgress dialog = new DialogProgress(progressViewModel, "search");
            dialog.ShowDialog();

            // A null result becomes an empty collection, so bindings never see null.
            MELDARIAEquipments = progressViewModel.MELDARIAEquipments ?? new ObservableCollection<MELDARIAEquipment>();
            // The setter is private and raises nothing, so the change is announced here.
            OnPropertyChanged(nameof(MELDARIAEquipments));
            // The new view model is created after the equipment list is replaced. From then on,
            // updateFirmware_Click no longer returns early.
            FirmwareUpdate = new FirmwareUpdateViewModelMnt(this);
        }

        private async void updateFirmware_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens until a search has been done.
            if (FirmwareUpdate == null)
            {
                return;
            }
            string id = fwIdText.Text;
            string password = fwPasswordBox.Password;
            List<FirmwareUpdateEquipment> updated = await FirmwareUpdate.UpdateFirmware(id, password, fwPathVxText.Text, fwPathPmText.Text, fwPathCtText.Text, false);
            // Counts as success only if a list came back and every entry's Result is "OK". An
            // empty list also counts as success, because All is true for no elements.
            showResult(updated != null && updated.All(x => x.Result == "OK"));
        }
        #endregion

        private void showResult(bool result, string detail = null)
        {
            // detail, when given, replaces the standard message, while the icon still follows
            // result.
            MessageBox.Show(detail ?? (result ? ResourceServiceLib.Properties.Resources.Message_Network_Common_Complete : ResourceServiceLib.Properties.Resources.Message_Network_ConnectErrCommon),
                ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, result ? MessageBoxImage.Information : MessageBoxImage.Error);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
