/*
 * A WPF dialog that collects three unit counts, a supply voltage and an InitVXP flag, and binds
 * them to the window itself. On OK it parses and range-checks the counts, then passes everything
 * to ApplicationContext.Instance.InitializeVx3. It closes with DialogResult true only when that
 * call succeeds. Any failed check shows a message and leaves the dialog open with the entered
 * values intact.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// CreateWizard.xaml の相互作用ロジック
    /// </summary>
    public partial class CreateWizard : Window
    {
        /// <summary>
        /// Each pair holds a localized label and the matching AppConst voltage value for the
        /// voltage picker.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> PowerSupplySource { get; } = new ObservableCollection<KeyValuePair<string, string>>() {
            new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiBase_PowerSupplyVoltage_100V, AppConst.PowerSupply100V),
            new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiBase_PowerSupplyVoltage_230V, AppConst.PowerSupply230V)
        };
        /// <summary>
        /// The starting selection comes from the "PowerSupplyVoltage" system preset, and falls back
        /// to the 230V constant when that lookup returns null.
        /// </summary>
        public string SelectedPowerSupply { get; set; } = XDocMan.Instance.XSystemPreset("PowerSupplyVoltage") ?? AppConst.PowerSupply230V;

        /// <summary>
        /// Starts true and is passed unchanged to InitializeVx3.
        /// </summary>
        public bool InitVXP { get; set; } = true;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CreateWizard()
        {
            InitializeComponent();
            // Binding the window to itself lets the XAML reach PowerSupplySource,
            // SelectedPowerSupply and InitVXP directly.
            this.DataContext = this;
        }

        /// <summary>
        /// "OK"ボタンをクリック（イベントハンドラー）
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            uint vx3004fCount, vx3008fCount, vx3016fCount;
            // A blank, negative or non-numeric field such as "-1" or "abc" fails TryParse and
            // aborts. The message shows the allowed range 0 to VXUnitMax. Because the check
            // short-circuits, fields after the first failure are not parsed.
            if (!uint.TryParse(txtVx3004fCount.Text, out vx3004fCount)
                || !uint.TryParse(txtVx3008fCount.Text, out vx3008fCount)
                || !uint.TryParse(txtVx3016fCount.Text, out vx3016fCount))
            {
                MessageBox.Show(string.Format(ResourceServiceLib.Properties.Resources.MsgCreateWizardError_001, 0, AppConst.VXUnitMax), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // uint addition can wrap silently, so each count is also checked against the maximum
            // on its own before the sum is trusted.
            uint sumOfVxUnit = vx3004fCount + vx3008fCount + vx3016fCount;

            // Example: counts 2, 3 and 4 give a sum of 9, which passes only if 9 and each single
            // count are at most VXUnitMax.
            if (vx3004fCount > AppConst.VXUnitMax || vx3008fCount > AppConst.VXUnitMax || vx3016fCount > AppConst.VXUnitMax
                || sumOfVxUnit > AppConst.VXUnitMax)
            {
                MessageBox.Show(string.Format(ResourceServiceLib.Properties.Resources.MsgCreateWizardError_002, AppConst.VXUnitMax), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Three zeros give a sum of 0, so an all-zero entry gets past this check only if
            // VXUnitMinRequired is zero.
            if (sumOfVxUnit < AppConst.VXUnitMinRequired)
            {
                MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgCreateWizardError_003, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The two trailing true arguments are fixed. When InitializeVx3 returns false, nothing
            // is closed and the user can retry.
            if (ApplicationContext.Instance.InitializeVx3(SelectedPowerSupply, vx3004fCount, vx3008fCount, vx3016fCount, InitVXP, true, true))
            {
                this.DialogResult = true;
                this.Close();
            }
        }
    }
}
