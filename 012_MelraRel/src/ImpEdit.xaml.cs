/*
 * Lets the user read impedance measurements and thresholds from each remote unit and write edited
 * values back. When the settings file is fetched, one UnitImpEditSetting panel is built for each
 * unit in it. Get fills those panels from the device replies, and Update sends the editable rows
 * of every panel that is not in error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelraRel.Remote.Control;
using MelraRel.UtlPage;
using static MelraRel.Remote.Data.CmdBuilder;

namespace MelraRel
{
    /// <summary>
    /// ImpEdit.xaml の相互作用ロジック（メンテナンス：インピーダンス編集）
    /// 機器から測定値としきい値を取得し、編集した値を書き込む
    /// </summary>
    public partial class ImpEdit : UserControl, MentenanceWindowNotifyControl.IChangeData
    {
        public ImpEdit()
        {
            InitializeComponent();
            MentenanceContext.Instance.Regist(this, this, new List<RemoteDataControl.DataType>()
            {
                RemoteDataControl.DataType.eSettinfFile
            });
        }

        private IEnumerable<UnitImpEditSetting> unitSettings => UnitPanel.Children.OfType<UnitImpEditSetting>();

        public void updateSettingFile(bool isGet)
        {
            // The work runs on the dispatcher because the panel children are UI elements; when
            // isGet is false the panel is left empty.
            this.Dispatcher.Invoke(() =>
            {
                UnitPanel.Children.Clear();
                if (isGet)
                {
                    foreach (var unit in XDocManMant.Instance.CreateRemoteUnitList())
                    {
                        UnitPanel.Children.Add(new UnitImpEditSetting(unit.Id));
                    }
                }
            });
        }

        private void get_Click(object sender, RoutedEventArgs e)
        {
            // 取得はモーダルの進捗画面で行うため、画面スレッドから呼ぶ
            new RemoteControlSimpleCmd().executeGetImpInit(true, (resultList) =>
            {
                foreach (var result in resultList)
                {
                    // Replies are matched to panels by unit ID, and a reply with no matching panel
                    // or no data is skipped.
                    var unit = unitSettings.FirstOrDefault(u => u.Id == result.RemoteUnit.RemoteUnitSetting.Id);
                    if (unit != null && result.ImpInitData != null)
                    {
                        unit.update(result.ImpInitData);
                    }
                }
            });
        }

        private void update_Click(object sender, RoutedEventArgs e)
        {
            var units = XDocManMant.Instance.CreateRemoteUnitList();
            var requests = new List<RemoteControlImpEditUpdate.RequestData>();
            // Panels in error are left out, and a panel whose unit is no longer in the settings
            // file is skipped.
            foreach (var unit in unitSettings.Where(u => !u.IsError))
            {
                var setting = units.FirstOrDefault(u => u.Id == unit.Id);
                if (setting == null)
                {
                    continue;
                }
                // Read-only rows are left out of both the impedance and the threshold arrays, so
                // the two arrays keep the same zone order.
                var rows = unit.DataList.Where(row => !row.IsReadOnly).ToList();
                // A threshold that is not a whole number from 0 to 65535 is sent as 0; for
                // example, "abc" and "70000" both become 0.
                requests.Add(new RemoteControlImpEditUpdate.RequestData()
                {
                    SettingUnit = setting,
                    ImpedanceInfoList = rows.Select(row => new ImpedanceInfo((ushort)row.Zone, (ushort)row.ImpStatusType, row.Wattage)).ToArray(),
                    ThresholdInfoList = rows.Select(row => new ThresholdInfo((ushort)row.Zone,
                        ushort.TryParse(row.OpenRange, out ushort open) ? open : (ushort)0,
                        ushort.TryParse(row.ShortRange, out ushort shortV) ? shortV : (ushort)0)).ToArray(),
                });
            }
            new RemoteControlImpEditUpdate().execute(requests);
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
