/*
 * Shows the wizard's phase 1 page: it loads its XAML and binds it to a new NewPhase1ViewModel
 * built on the given model.
 */
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhase1View.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhase1View : PhaseViewBase
    {
        public NewPhase1View(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhase1ViewModel(model);
        }
    }
}
