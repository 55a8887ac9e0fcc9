/*
 * Shows the wizard's final page: it loads its XAML and binds it to a new NewPhaseLastViewModel
 * built on the given model.
 */
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhaseLastView.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhaseLastView : PhaseViewBase
    {
        public NewPhaseLastView(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhaseLastViewModel(model);
        }
    }
}
