/*
 * Lets the user pick zones on each remote unit and then run either a line measurement
 * (initialization) or a clear on them. A UnitImpInitSetting panel is built for each unit of the
 * fetched settings file and is given updateButtons as a callback. Both buttons are enabled only
 * while some zone is checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelraRel.Remote.Control;
using MelraRel.UtlPage;

namespace MelraRel
{
    /// <summary>
    /// ImpInit.xaml の相互作用ロジック（メンテナンス：インピーダンス初期化）
    /// 機器ごとにゾーンを選び、回線測定（初期化）または設定クリアを実行する
    /// </summary>
    public partial class ImpInit : UserControl, MentenanceWindowNotifyControl.IChangeData
    {
        public ImpInit()
        {
            InitializeComponent();
            MentenanceContext.Instance.Regist(this, this, new List<RemoteDataControl.DataType>()
            {
                RemoteDataControl.DataType.eSettinfFile
            });
            // Both buttons start disabled because no panel exists yet.
            updateButtons();
        }

        private IEnumerable<UnitImpInitSetting> unitSettings => UnitPanel.Children.OfType<UnitImpInitSetting>();

        public void updateSettingFile(bool isGet)
        {
            this.Dispatcher.Invoke(() =>
            {
                UnitPanel.Children.Clear();
                if (isGet)
                {
                    foreach (var unit in XDocManMant.Instance.CreateRemoteUnitList())
                    {
                        UnitPanel.Children.Add(new UnitImpInitSetting(XDocMan.StringToInt(unit.Id), updateButtons));
                    }
                }
                // The buttons are re-evaluated after the rebuild, since clearing the panels drops
                // every checked zone.
                updateButtons();
            });
        }

        /// <summary>
        /// ゾーンが1つでも選択されていれば実行可能
        /// </summary>
        private void updateButtons()
        {
            bool isChecked = unitSettings.Any(unit => unit.IsChecked());
            initButton.IsEnabled = isChecked;
            clearButton.IsEnabled = isChecked;
        }

        private void init_Click(object sender, RoutedEventArgs e)
        {
            execute(RemoteControlImpInit.InitType.Init);
        }

        private void clear_Click(object sender, RoutedEventArgs e)
        {
            execute(RemoteControlImpInit.InitType.Clear);
        }

        private void execute(RemoteControlImpInit.InitType type)
        {
            var units = XDocManMant.Instance.CreateRemoteUnitList();
            var requests = new List<RemoteControlImpInit.RequestData>();
            // Only panels with a checked zone become requests, each paired with its settings-file
            // entry by ID; an empty request list is still passed on.
            foreach (var unit in unitSettings.Where(unit => unit.IsChecked()))
            {
                var setting = units.FirstOrDefault(u => u.Id == unit.Id);
                if (setting != null)
                {
                    requests.Add(new RemoteControlImpInit.RequestData() { SettingUnit = setting, Zones = unit.Zones });
                }
            }
            // Both buttons share this path; only the InitType differs.
            new RemoteControlImpInit().executeInit(type, requests);
        }

        public void changeData(RemoteDataControl.DataType type, object data) { }

        public void changeLanguage()
        {
            foreach (var unit in unitSettings)
            {
                unit.ReloadData();
            }
        }

        public void changeVisible(bool isVisible) { }

        public void ApplicationContextPropertyChanged(string property) { }
    }
}
