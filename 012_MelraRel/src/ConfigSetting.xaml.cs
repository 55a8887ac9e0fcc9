/*
 * Hosts the device configuration page; its code-behind only loads the XAML.
 */
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// 機器構成画面
    /// VX-3000本体の構成(SystemConfig)です。本体・RM・PM・CTの追加と削除、各本体の設定(VXUnitGroup)を行います。
    /// </summary>
    public partial class ConfigSetting : UserControl
    {
        public ConfigSetting()
        {
            InitializeComponent();
        }
    }
}
