/*
 * Page that shows online operation and fault history. It registers with the maintenance context
 * using an empty type list, so the context passes it no remote data. Instead, a DispatcherTimer
 * requests eOnlineHistory while ApplicationContext reports connected, and each received batch is
 * stored in HistoryDataManager and trimmed to its limit. The page listens to HistoryDataManager's
 * change event and updates its two bound lists on the UI thread, clearing them on reset. Unloaded
 * stops the timer and unhooks the event.
 */
using MelraRel.Remote.Unit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static MelraRel.MentenanceWindowNotifyControl;
using static MelraRel.RemoteDataControl;

namespace MelraRel
{
    /// <summary>
    /// OnLineHistory.xaml の相互作用ロジック
    /// 接続中の機器から履歴をポーリングで受信し、操作ログと異常ログを表示する
    /// </summary>
    public partial class OnLineHistory : UserControl, IChangeData
    {
        private ObservableCollection<HistoryGridData.DataSource> _operationList = new ObservableCollection<HistoryGridData.DataSource>();
        private ObservableCollection<HistoryGridData.DataSource> _faultList = new ObservableCollection<HistoryGridData.DataSource>();

        /// <summary>履歴ポーリングタイマー</summary>
        private DispatcherTimer _pollingTimer;

        public OnLineHistory()
        {
            InitializeComponent();

            // 受信は下のタイマーが要求し、結果はその要求のコールバックで受け取る
            MentenanceContext.Instance.Regist(this, this, new List<DataType>() { });

            operationGridData.New(_operationList);
            faultGridData.New(_faultList);

            HistoryDataManager.Instance.ChangeHistoryDataEvent += this.ChangeHistoryData;

            _pollingTimer = new DispatcherTimer();
            // The interval is read once, when the page is constructed.
            _pollingTimer.Interval = TimeSpan.FromMilliseconds(PcDataSetting.Instance.RemoteReceiveOnlineHistoryPollingInterval);
            _pollingTimer.Tick += this.PollingTimer_Tick;
            _pollingTimer.Start();
        }

        private void PollingTimer_Tick(object sender, EventArgs e)
        {
            // Skips the tick while not connected, but the timer keeps running.
            if (ApplicationContext.Instance.ConnectStatus != ApplicationContext.ConnectStatusType.connected)
            {
                return;
            }

            // 同じ種別の要求が待ち行列にある間は、実行側で重複分が捨てられる
            new RemoteDataControl(DataType.eOnlineHistory, (type, data) =>
            {
                // Any result that is not HistoryData is ignored.
                var receiveData = data as RemoteUnit.HistoryData;
                if (receiveData == null)
                {
                    return;
                }

                HistoryDataManager.Instance.AddHistory(receiveData, false);
                // Trimming follows each add, so stored history is cut back after every batch.
                HistoryDataManager.Instance.DeleteOverLogMax();
            }).get();
        }

        /// <summary>
        /// 履歴の追加（受信スレッド）、クリア（接続時）を一覧に反映する
        /// </summary>
        private void ChangeHistoryData(object sender, List<byte[]> operationLog, List<byte[]> faultLog, bool reset)
        {
            // The event can come from the receive thread. BeginInvoke queues the update on the UI
            // thread without blocking the sender.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Both lists are cleared before any new rows of the same event are added.
                if (reset)
                {
                    _operationList.Clear();
                    _faultList.Clear();
                }
                if (operationLog != null)
                {
                    HistoryDataManager.UpdateDataSource(operationLog, _operationList, true);
                }
                if (faultLog != null)
                {
                    HistoryDataManager.UpdateDataSource(faultLog, _faultList, false);
                }
            }));
        }

        private void saveOperation_Click(object sender, RoutedEventArgs e)
        {
            // ToList saves a snapshot of the rows shown at the time of the click.
            HistoryDataManager.Instance.SaveBinAndCsvHistory(true, _operationList.ToList());
        }

        private void saveFault_Click(object sender, RoutedEventArgs e)
        {
            HistoryDataManager.Instance.SaveBinAndCsvHistory(false, _faultList.ToList());
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only the constructor starts the timer and subscribes, so after Unloaded this
            // instance no longer polls or updates.
            _pollingTimer.Stop();
            HistoryDataManager.Instance.ChangeHistoryDataEvent -= this.ChangeHistoryData;
        }

        #region IChangeData

        public void updateSettingFile(bool isGet) { }

        public void changeData(DataType type, object data) { }

        public void changeLanguage()
        {
            // Both grids reload so their text follows the new language.
            operationGridData.Reload();
            faultGridData.Reload();
        }

        public void changeVisible(bool isVisible) { }

        public void ApplicationContextPropertyChanged(string property) { }

        #endregion
    }
}
