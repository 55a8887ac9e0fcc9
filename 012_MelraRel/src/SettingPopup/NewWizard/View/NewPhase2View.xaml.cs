/*
 * Shows the wizard's phase 2 page: it loads its XAML and binds it to a new NewPhase2ViewModel
 * built on the given model.
 */
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhase2View.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhase2View : PhaseViewBase
    {
        public NewPhase2View(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhase2ViewModel(model);
        }
    }
}
