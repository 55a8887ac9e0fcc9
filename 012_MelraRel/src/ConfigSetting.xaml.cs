using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.XPath;

namespace MelraRel
{
    /// <summary>
    /// 機器構成画面
    /// VX-3000本体の構成(SystemConfig)と、外部ネットワーク音声ユニット(ExtNWAudioUnit)の一覧です。
    /// 一覧のダブルクリックでExtConfigを開きます。
    /// </summary>
    public partial class ConfigSetting : UserControl
    {
        public ConfigSetting()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                refreshExtUnits();
            }
        }

        private void refreshExtUnits()
        {
            extUnits_.ItemsSource = XDocMan.Instance.Xdoc?.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit")
                .Select(x => new KeyValuePair<string, int>(XDocMan.GetUnitName(x, null, true), XDocMan.AttrToInt(x, "ID")))
                .Where(x => x.Value != int.MaxValue)
                .OrderBy(x => x.Value)
                .ToArray();
            extUnits_.Visibility = extUnits_.HasItems ? Visibility.Visible : Visibility.Collapsed;
        }

        private void extUnits__MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (extUnits_.SelectedValue is int unitId)
            {
                var dlg = new ExtConfig(unitId, 0, true)
                {
                    Owner = Window.GetWindow(this),
                };
                dlg.ShowDialog();
                refreshExtUnits();
            }
        }
    }
}
