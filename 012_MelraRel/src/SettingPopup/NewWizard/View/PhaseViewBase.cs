using System.Windows.Controls;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// ニューウィザードの各フェーズのページの基底クラス
    /// DataContextにページのViewModel(INewWizardPageViewModel)を持ちます。
    /// </summary>
    public class PhaseViewBase : UserControl
    {
    }
}
