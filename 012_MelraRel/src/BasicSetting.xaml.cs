/*
 * Shows the power supply voltage and edits the failure detection switch. Both values are read
 * straight from XDocMan on each get, and the DataSource refreshes them when the document or the
 * language changes.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// 基本設定画面
    /// 電源電圧(SystemPreset@PowerSupplyVoltage)と故障検出(Failure@DetectEnable)を表示します。
    /// </summary>
    public partial class BasicSetting : UserControl
    {
        public BasicSetting()
        {
            InitializeComponent();
            var dataSource = new DataSource();
            this.IsVisibleChanged += dataSource.IsVisibleChanged;
            this.DataContext = dataSource;
        }

        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// 電源電圧 (作成時に決まり、この画面では変更しない)
            /// </summary>
            public string PowerSupplyVoltage
            {
                get
                {
                    // Any stored value other than the 100 V constant is shown as 230 V.
                    return XDocMan.Instance.XSystemPreset("PowerSupplyVoltage") == AppConst.PowerSupply100V
                        ? ResourceServiceLib.Properties.Resources.UiBase_PowerSupplyVoltage_100V : ResourceServiceLib.Properties.Resources.UiBase_PowerSupplyVoltage_230V;
                }
            }

            /// <summary>
            /// 故障検出 (スタンバイアンプの故障検出の前提、Invalid_Vx3000Unit_StandbyAmpFailureDetectionの移動先)
            /// </summary>
            public bool FailureDetect
            {
                get { return XDocMan.Instance.XFailure("DetectEnable") == AppConst.Use; }
                set
                {
                    bool isNew;
                    // InitFailure returns the Failure element, creating it when needed; if it
                    // returns null the attribute is not written, although the document is still
                    // marked modified.
                    XDocMan.Instance.InitFailure(out isNew)?.SetAttributeValue("DetectEnable", value ? AppConst.Use : AppConst.UnUse);
                    XDocMan.Instance.IsModified = true;
                    RaisePropertyChanged();
                }
            }

            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    RaisePropertyChanged(null);
                }
            }

            /// <summary>
            /// Refreshes on showing only when a notification came while the page was hidden.
            /// </summary>
            protected override void notifyToVisible(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
            {
                if (propertyChangedDuringHide_)
                {
                    RaisePropertyChanged(null);
                }
            }
        }
    }
}
