/*
 * Drives the first page of a wizard that creates a new unit configuration. The user either enters
 * how many of each of three unit kinds to create and picks a supply voltage, or imports the
 * configuration from a registered device through a dialog. On import, DoReceiveConfiguration
 * clears Model.Vx and opens ReceiveConfigurationSetting with DoReceivedDataReflect as its
 * callback. That callback loads the received XML into the model and raises warning flags. Model.Vx
 * is the state the methods share: OnActive empties it each time the page is shown, and OnLeave
 * builds it from the entered counts only when no import filled it.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DataClass;
using ResourceServiceLib.Properties;
using Helper;
using MelraRel.SettingPopup.NewWizard.Model;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    /// <summary>
    /// `VX-3000 Unit `の新規生成画面のビューモデルです。
    /// </summary>
    public class NewPhase1ViewModel : NewWizardPageViewModelBase
    {
        /// <summary>
        /// 電源電圧値の表示リストを取得します。
        /// </summary>
        public ObservableCollection<KeyValuePair<string, PowerSupply>> PowerSupplySource { get; } = new ObservableCollection<KeyValuePair<string, PowerSupply>>
        {
            new KeyValuePair<string, PowerSupply>(Resources.UiBase_PowerSupplyVoltage_100V, PowerSupply.v100),
            new KeyValuePair<string, PowerSupply>(Resources.UiBase_PowerSupplyVoltage_230V, PowerSupply.v230),
        };

        /// <summary>
        /// VX-3004の個数を取得・設定します。
        /// </summary>
        public byte Vx3004
        {
            get { return Vx3004_; }
            set { Vx3004_ = value; NotifyPropertyChanged(@"Vx3004"); }
        }
        /// <summary>
        /// Starts at one while the other two counts start at zero, so the page opens with a total
        /// of one unit.
        /// </summary>
        private byte Vx3004_ = 0x01;

        /// <summary>
        /// VX-3008の個数を取得・設定します。
        /// </summary>
        public byte Vx3008
        {
            get { return Vx3008_; }
            set { Vx3008_ = value; NotifyPropertyChanged(@"Vx3008"); }
        }
        private byte Vx3008_;

        /// <summary>
        /// VX-3016の個数を取得・設定します。
        /// </summary>
        public byte Vx3016
        {
            get { return Vx3016_; }
            set { Vx3016_ = value; NotifyPropertyChanged(@"Vx3016"); }
        }
        private byte Vx3016_;

        /// <summary>
        /// 装置情報を取り込むコマンドを取得します。
        /// </summary>
        public ICommand ReceiveConfiguration
        {
            get
            {
                // The command is created on first read and the same instance is returned
                // afterwards.
                if (ReceiveConfiguration_ is object) return ReceiveConfiguration_;
                return ReceiveConfiguration_ = new RelayCommand(DoReceiveConfiguration);
            }
        }
        private RelayCommand ReceiveConfiguration_;

        /// <summary>
        /// 装置情報の取り込みイベントを送出します。
        /// </summary>
        public event Action<DependencyObject> ConfigurationReceived;

        /// <summary>
        /// リモート接続中は[装置取り込み]ボタンを消すメンバー変数
        /// </summary>
        public Visibility ReceiveConfigurationButton
        {
            get
            {
                // Evaluated on every read and no change notice is raised for it, so a binding
                // picks up the remote setting as it was when read; Hidden keeps the button's
                // layout space.
                if ( PcDataSetting.Instance.RemoteEnable )
                {
                    return Visibility.Hidden ;
                }
                else
                {
                    return Visibility.Visible ;
                }
            }
        }
        /// <summary>
        /// <see cref="NewPhase1ViewModel"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="model">ビジネスロジックを提供するモデルを指定します。</param>
        public NewPhase1ViewModel(NewWizardModel model)
            : base(model)
        {
        }
        /// <summary>
        /// 装置情報の取り込み手順を処理します。
        /// </summary>
        /// <param name="parameter">取り込み時にモーダル表示することが要求された場合はそのオーナー画面を表すオブジェクト。</param>
        public void DoReceiveConfiguration(object parameter)
        {
            try
            {
                // Emptying the list first means the check after the dialog sees only units
                // reflected by this import.
                Model.Vx.Clear();
                var window = new ReceiveConfigurationSetting(true);
                // With no registered devices the dialog is never shown, Model.Vx stays empty and
                // no event is raised.
                if (window.RegistUnitList is null || window.RegistUnitList.Count == 0)
                {
                    //登録装置がない
                }
                else
                {
                    window.Owner = Window.GetWindow(parameter as DependencyObject);
                    // The dialog calls this back with the received document and a flag set passed
                    // by reference, so warnings added there reach the dialog.
                    window.DoReflect = DoReceivedDataReflect;
                    window.ShowDialog();
                }

                // Subscribers are told only when the reflected data produced at least one unit.
                if (Model.Vx.Any())
                {
                    ConfigurationReceived?.Invoke(parameter as DependencyObject);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the sequence is reported with the file-write error text followed
                // by the exception message.
                MessageBox.Show($"{Resources.MsgFileWriteError}\n\n{ex.Message}", ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Loads the document into the model without deep processing, then only adds warning bits
        /// to correct; it never removes a bit the caller set.
        /// </summary>
        private void DoReceivedDataReflect(XDocument doc, VXD vxd, ref ReceiveConfigurationSetting.Message correct)
        {
            Model.FromXDocument(doc, deep: false);
            if (doc is null)
            {
                return;
            }
            // Null-conditional access makes vx null if any element on the path is absent, and the
            // == true comparisons below treat that as no match.
            var vx = doc.Element(@"VX3000System")?.Element(@"SystemPreset")?.Element(@"UnitConfig")?.Elements(@"VX-3000Unit")?.ToArray();
            if (vx?.Any(x => (x.Element(@"IsolateUnit") is object))==true)
            {
                correct |= ReceiveConfigurationSetting.Message.UnsupportedDevicesOnRsLink;
            }
            var voidCorrect = ReceiveConfigurationSetting.Message.UnsupportedDevicesOnRsLink 
                                | ReceiveConfigurationSetting.Message.UnsupportedDevicesOnRsLink 
                                | ReceiveConfigurationSetting.Message.UnsupportedDevicesOnRsLink 
                                | ReceiveConfigurationSetting.Message.UnsupportedDevicesOnRsLink 
                                | ReceiveConfigurationSetting.Message.UnsupportedDevicesOnRsLink;
            if ((correct & voidCorrect) != 0)
            {
                correct = (correct & ~voidCorrect) | ReceiveConfigurationSetting.Message.UnsupportedDevicesOnRsLink;
            }
            // Flags an RM unit on link 1 whose ID lies in [MaxRmOnRslink, MaxRm), or one on link 2
            // whose ID lies in [0, MaxRmOnRslink). A missing ConnecotTo attribute matches neither
            // link.
            if (vx?.Any(x => x.Elements(@"RMUnit").Select(y => new { link = y.Attribute(@"ConnecotTo")?.Value, id = XDocMan.AttrToInt(y, @"ID") }).Any(y => (y.link == AppConst.RmLink1 && y.id >= DataConst.MaxRmOnRslink && y.id < DataConst.MaxRm) ||
            (y.link == AppConst.RmLink2 && (y.id >= 0 && y.id < DataConst.MaxRmOnRslink)))) == true)
            {
                correct |= ReceiveConfigurationSetting.Message.UnsupportedIdOnRsLink;
            }
            // Flags any unit of the 3016 model whose VX-3016F child has Use2BusMode equal to
            // AppConst.Use.
            if (vx?.Any(x => x.Attribute(@"Model")?.Value == AppConst.VXModel_3016 &&
            (x.Element(@"VX-3016F")?.Attribute(@"Use2BusMode")?.Value == AppConst.Use)
            ) == true)
            {
                correct |= ReceiveConfigurationSetting.Message.Vx300loOnAmpSlot2;
            }
        }
        /// <summary>
        /// 画面のタイトルを取得します。
        /// </summary>
        public override string Title 
        {
            get { return Resources.UiEqu_UnitCfg; }
        }

        /// <summary>
        /// ページがアクティブになった時の処理を行います。
        /// </summary>
        /// <param name="back">戻る操作の場合は `true`、次へ進む操作の場合は `false`。</param>
        public override void OnActive(bool back)
        {
            base.OnActive(back);

            // Discards any list built by an earlier visit or import, so returning to this page
            // always starts from the entered counts.
            Model.Vx.Clear();
        }

        /// <summary>
        /// ページから離脱する時の処理を行います。
        /// </summary>
        /// <param name="back">戻る操作の場合は `true`、次へ進む操作の場合は `false`。</param>
        /// <returns>画面を離脱可能な状態の場合は `true`。それ以外は `false` 。</returns>
        public override bool OnLeave(bool back)
        {
            // When an import already filled the list, the counts are ignored and no validation is
            // done.
            if (!Model.Vx.Any())
            {
                // The byte values are added as int, so the sum cannot wrap: 200 + 100 + 50 gives
                // 350.
                var totalCount = Vx3004 + Vx3008 + Vx3016;
                if (totalCount > DataConst.MaxVxUnit)
                {
                    MessageBox.Show(string.Format(Resources.MsgCreateWizardError_002, AppConst.VXUnitMax), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Returning false keeps the wizard on this page.
                    return false;
                }
                if (totalCount < DataConst.MinVxUnit)
                {
                    MessageBox.Show(Resources.MsgCreateWizardError_003, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }


                // The wait cursor stays up only while the unit list is generated.
                using (new WaitCursor())
                {
                    Model.InitVxList(Vx3004, Vx3008, Vx3016);
                }
            }

            return true;
        }

        #region IDisposable

        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>リソースを破棄
        /// <param name="disposing">マネージリソースとアンマネージ リソースの両方を破棄する場合は true、アンマネージ リソースだけを破棄する場合は false。</param>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls do the cleanup and the base call just once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dropping all subscribers releases the references the event holds to their
                    // handlers.
                    ConfigurationReceived = null;
                }

                disposedValue = true;
                base.Dispose(disposing);
            }
        }


        #endregion
    }
}
