/*
 * Shows the configuration and fault state of a VX3000F unit chosen from a list on the maintenance
 * screen. It registers with MentenanceContext for setting-file and system-data notifications. A
 * setting-file change clears the panel and reloads the unit list. System data is stored in
 * UnitStateDataManager, and the panel is built once it is empty. The IChangeData members are
 * explicit, so they are reachable only through that interface, apart from
 * ApplicationContextPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelraRel.Remote.Unit;

namespace MelraRel
{
    /// <summary>
    /// UnitState.xaml の相互作用ロジック（機材状態：選択したユニットの構成と故障状態）
    /// </summary>
    public partial class UnitState : UserControl, MentenanceWindowNotifyControl.IChangeData
    {
        public UnitState()
        {
            InitializeComponent();
            MentenanceContext.Instance.Regist(this, this, new List<RemoteDataControl.DataType>()
            {
                RemoteDataControl.DataType.eSettinfFile,
                RemoteDataControl.DataType.eSystemData
            });
        }

        void MentenanceWindowNotifyControl.IChangeData.updateSettingFile(bool isGet)
        {
            // 設定ファイルが変わると故障データは作り直されるので、表示中の画面は破棄する
            this.Dispatcher.Invoke(() =>
            {
                UnitPanel.Children.Clear();
                // Only units with IsVx3000F are listed. A null RegistUnitList sets ItemsSource to
                // null, leaving the list empty.
                UnitList.ItemsSource = UnitStateDataManager.Instance.RegistUnitList?.Where(unit => unit.IsVx3000F).ToList();
            });
        }

        void MentenanceWindowNotifyControl.IChangeData.changeData(RemoteDataControl.DataType type, object data)
        {
            // Null data and other types are ignored, and no dispatcher call is made for them.
            if (type == RemoteDataControl.DataType.eSystemData && data != null)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Runs on the UI thread inside Invoke, so the stored data cannot change while
                    // a selection handler is building the panel. Data of another type arrives here
                    // as null.
                    UnitStateDataManager.Instance.updateSystemData(data as RemoteUnit.SystemData);
                    // 初回取得後に選択中ユニットの画面を作る
                    if (UnitPanel.Children.Count == 0)
                    {
                        // If the panel already has children, later system data only updates the
                        // manager, and the existing controls stay in place.
                        showUnit(UnitList.SelectedItem as SettingUnit);
                    }
                });
            }
        }

        void MentenanceWindowNotifyControl.IChangeData.changeLanguage()
        {
            // Runs on the calling thread without the dispatcher, unlike the other handlers.
            UnitStateDataManager.Instance.reloadUnitStateFaultDataList();
        }

        void MentenanceWindowNotifyControl.IChangeData.changeVisible(bool isVisible) { }

        public void ApplicationContextPropertyChanged(string property) { }

        private void UnitList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            showUnit(UnitList.SelectedItem as SettingUnit);
        }

        /// <summary>
        /// ユニットの各状態画面を並べる。故障データ未取得の間は何も表示しない。
        /// </summary>
        private void showUnit(SettingUnit unit)
        {
            // Clearing first means an early return leaves the panel empty, which is the state
            // changeData checks before building it after the next fetch.
            UnitPanel.Children.Clear();
            // int.Parse throws on a UnitId that is not a decimal integer. A unit without fault
            // data shows nothing until system data has been stored.
            if (unit == null || UnitStateDataManager.Instance.GetUnitStateFaultData(int.Parse(unit.UnitId)) == null)
            {
                return;
            }
            string id = unit.UnitId;
            // The controls are added in this fixed order, configuration views first and state
            // views after, and each gets the same unit ID.
            UnitPanel.Children.Add(new UnitStateConfigurationVx { UnitID = id });
            UnitPanel.Children.Add(new UnitStateConfigurationAmp { UnitID = id });
            UnitPanel.Children.Add(new UnitStateConfigurationRm { UnitID = id });
            UnitPanel.Children.Add(new UnitStateConfigurationIm { UnitID = id });
            UnitPanel.Children.Add(new UnitStateConfigurationPm { UnitID = id });
            UnitPanel.Children.Add(new UnitStateConfigurationCt { UnitID = id });
            UnitPanel.Children.Add(new UnitStateDetail { UnitID = id });
            UnitPanel.Children.Add(new UnitStateAmp { UnitID = id });
            UnitPanel.Children.Add(new UnitStateRm { UnitID = id });
            UnitPanel.Children.Add(new UnitStateIm { UnitID = id });
        }
    }
}
