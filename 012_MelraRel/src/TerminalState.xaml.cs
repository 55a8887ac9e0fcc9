/*
 * Shows the control input and output states of each VX unit on the maintenance screen. It
 * registers with MentenanceContext for setting-file and terminal-data notifications. A
 * setting-file change empties the list. Terminal data is turned into one TerminalStateData per
 * registered unit, built off the UI thread, and DataList is then replaced on the dispatcher.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using MelraRel.Remote.Unit;

namespace MelraRel
{
    /// <summary>
    /// TerminalState.xaml の相互作用ロジック（メンテナンス：接点状態）
    /// </summary>
    public partial class TerminalState : UserControl, MentenanceWindowNotifyControl.IChangeData
    {
        /// <summary>
        /// 表示中の各VX機器の制御入出力状態
        /// </summary>
        public ObservableCollection<TerminalStateData> DataList { get; private set; } = new ObservableCollection<TerminalStateData>();

        public TerminalState()
        {
            InitializeComponent();
            // Only these two types produce updateSettingFile and changeData calls for this
            // control.
            MentenanceContext.Instance.Regist(this, this, new List<RemoteDataControl.DataType>()
            {
                RemoteDataControl.DataType.eSettinfFile,
                RemoteDataControl.DataType.eTerminalData
            });
            // The control is its own DataContext, so the XAML binds DataList directly.
            this.DataContext = this;
        }

        /// <summary>
        /// isGet is not used. Dispatcher.Invoke blocks the notifying thread until the list is
        /// cleared.
        /// </summary>
        public void updateSettingFile(bool isGet)
        {
            // 設定ファイルが変わると機器構成が変わるので、次の取得まで表示を消す
            this.Dispatcher.Invoke(() => { DataList.Clear(); });
        }

        public void changeData(RemoteDataControl.DataType type, object data)
        {
            var terminalData = data as RemoteUnit.TerminalData;
            // Other types, and data that is not TerminalData, leave the current list as it is.
            if (type != RemoteDataControl.DataType.eTerminalData || terminalData == null)
            {
                return;
            }

            var list = new List<TerminalStateData>();
            foreach (var unitData in terminalData.Data)
            {
                // Matching compares UnitId with the data's Id as text. An Id of 3 with no
                // registered unit "3" is skipped. A null RegistUnitList skips every unit, so the
                // list ends up empty.
                var setting = UnitStateDataManager.Instance.RegistUnitList?.FirstOrDefault(u => u.UnitId == unitData.Id.ToString());
                if (setting == null)
                {
                    continue;
                }
                var stateData = new TerminalStateData(setting);
                // The count comes from the physical state array alone. With no physical state, the
                // count is 0 whatever the logical state holds.
                stateData.SetCinData(unitData.CinPhy?.State, unitData.CinLogic?.State, unitData.CinPhy?.State?.Length ?? 0);
                stateData.SetCoutData(unitData.CoutPhy?.State, unitData.CoutLogic?.State, unitData.CoutPhy?.State?.Length ?? 0);
                list.Add(stateData);
            }

            // Swapping on the dispatcher keeps DataList changes on the UI thread. Clear and Add
            // raise one collection change each, rather than a single reset.
            this.Dispatcher.Invoke(() =>
            {
                DataList.Clear();
                foreach (var item in list)
                {
                    DataList.Add(item);
                }
            });
        }

        public void changeLanguage() { }

        public void changeVisible(bool isVisible) { }

        public void ApplicationContextPropertyChanged(string property) { }
    }
}
