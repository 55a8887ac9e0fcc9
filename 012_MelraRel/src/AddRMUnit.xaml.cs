/*
 * Adds RM units to a chosen VX-3000 unit. The model list offers three RM models, and each change
 * of model rebuilds the extension switch choices in the DataSource. On OK the dialog picks the
 * free RM IDs in the chosen RS-LINK's range and passes them to XDocMan.AddRM.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataClass;

namespace MelraRel
{
    /// <summary>
    /// RMの追加 (DataContextはDataSource: 接続先の本体、RS-LINK、台数)
    /// 選んだRS-LINKの空いているRM IDに、指定台数をXDocMan.AddRMで追加します。
    /// </summary>
    public partial class AddRMUnit : Window
    {
        /// <summary>
        /// RMを追加した本体のID (追加しなかった時はnull)
        /// </summary>
        public string AddedVxUnit { get; private set; }

        public AddRMUnit()
        {
            DataContext = new DataSource();
            InitializeComponent();
            // Each entry pairs the display name with the model's enum number as a string, which is
            // the value ToEnum parses back.
            KeyValuePair<string, string>[] models = new[] { RMModel.RM200SF, RMModel.RM300X, RMModel.RM500 }
                .Select(x => new KeyValuePair<string, string>(DataConst.GetRmModelName(x), ((int)x).ToString())).ToArray();
            model_.ItemsSource = models;
            updateExSwitchNum();
        }

        private void model__SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateExSwitchNum();
        }

        /// <summary>
        /// 増設スイッチ数の候補は型番毎の範囲(DataConst.GetMinRmExt..GetMaxRmExt)です。
        /// </summary>
        private void updateExSwitchNum()
        {
            var ds = DataContext as DataSource;
            // Returns quietly when the DataContext is not a DataSource or the switch combo box
            // field is not set yet.
            if (ds == null || extSwitch_ == null)
            {
                return;
            }
            string value = model_.SelectedValue as string;
            // A missing or unparsable selection falls back to RM300X.
            RMModel model = DataClass.Utility.ToEnum(value, RMModel.RM300X);
            // The range runs from the minimum to the maximum inclusive: with a minimum of 0 and a
            // maximum of 2 it gives 0, 1 and 2.
            ds.cmbExSwitchNumSource = new ObservableCollection<KeyValuePair<string, int>>(
                Enumerable.Range(DataConst.GetMinRmExt(model), DataConst.GetMaxRmExt(model) - DataConst.GetMinRmExt(model) + 1)
                .Select(x => new KeyValuePair<string, int>(x.ToString(), x)));
            extSwitch_.SelectedIndex = 0;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var ds = DataContext as DataSource;
            int index = unit_.SelectedIndex;
            if (ds == null || !ds.IsOkEnable || index < 0 || index >= ds.UnitInfos.Count)
            {
                return;
            }
            string unitId = ds.UnitInfos[index].ID.ToString();
            // A connector value of 1 selects RS-LINK2, and any other value selects RS-LINK1.
            var connect = (connector_.SelectedValue as int?) == 1 ? AppConst.RmLink2 : AppConst.RmLink1;
            var model = model_.SelectedValue as string ?? AppConst.RmModel_300X;
            var ext = extSwitch_.SelectedValue as int? ?? 0;
            // RS-LINK1 holds the IDs below MaxRmOnRslink, RS-LINK2 the rest up to MaxRm.
            var first = connect == AppConst.RmLink1 ? 0 : DataConst.MaxRmOnRslink;
            var used = new HashSet<string>(XDocMan.Instance.XRMUnit(unitId).Select(x => x.Attribute("ID")?.Value));
            // IDs already used on the unit are skipped, and the lowest free ones are taken up to
            // the requested count; fewer are taken when not enough are free.
            var ids = Enumerable.Range(first, DataConst.MaxRmOnRslink).Select(x => x.ToString()).Where(x => !used.Contains(x))
                .Take(int.Parse(ds.AddUnitCount)).ToArray();
            // With no free ID, or when AddRM fails, AddedVxUnit stays null and the dialog still
            // closes; callers read AddedVxUnit rather than a dialog result.
            if (ids.Any() && XDocMan.Instance.AddRM(unitId, model, connect, ext, false, PcDataSetting.Instance.SettingMode, ids))
            {
                XDocMan.Instance.IsModified = true;
                AddedVxUnit = unitId;
            }
            Close();
        }
    }
}
