/*
 * Backs the event settings screen. A nested data source reads the loaded system configuration to
 * report whether remote-control, CT-control and network event settings apply. The control sets
 * that data source as its DataContext and passes its own visibility changes to it.
 */
using System.Windows;
using System.Windows.Controls;

using System.Linq;

using ClassLibrary;
using DataClass;
using ResourceServiceLib.Properties;

namespace MelraRel
{
    /// <summary>
    /// EventSetting.xaml の相互作用ロジック
    /// イベント設定画面
    /// </summary>
    public partial class EventSetting : UserControl
    {
        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// リモコンイベント設定
            /// </summary>
            public bool IsRmEventEnable
            {
                get
                {
                    // True only when an RMUnit node exists under the VX-3000Unit entry. The value
                    // is re-read on every get, not cached.
                    return XDocMan.Instance.IsExist("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit/RMUnit");
                }
            }

            /// <summary>
            /// ＣＴ制御イベント設定
            /// </summary>
            public bool IsCtEventEnable
            {
                get
                {
                    return XDocMan.Instance.Vxd.Ct.Any<DataClass.vxd.df0086_VX3000CT>();
                }
            }

            /// <summary>
            /// ネットワーク機能イベント設定
            /// </summary>
            public bool IsNwEventEnable
            {
                get
                {
                    // Needs a NetworkUnit whose Model attribute is present and not equal to
                    // AppConst.NoItem. A unit whose Model is set to that value does not enable
                    // network events.
                    return XDocMan.Instance.IsExist(
                        "//VX3000System/SystemPreset/UnitConfig/NetworkUnit[@Model and @Model!='" + AppConst.NoItem + "']");
                }
            }

        }

        /// <summary>
        /// Only a tab that is being hidden while it is selected sends the selection back to index
        /// 0. Hiding an unselected tab leaves the selection alone.
        /// </summary>
        private void TabItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 新しい値がfalseで、表示しているのが非表示にされたならば
            if ((bool)e.NewValue == false && tabControl_.SelectedItem == sender)
            {
                // タブを先頭に戻す
                tabControl_.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EventSetting()
        {
            InitializeComponent();

            var dataSource = new DataSource();
            this.IsVisibleChanged += dataSource.IsVisibleChanged;
            this.DataContext = dataSource;
        }


    }


}
