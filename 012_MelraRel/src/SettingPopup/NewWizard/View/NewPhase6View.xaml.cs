/*
 * Shows the wizard's phase 6 page: it loads its XAML and binds it to a new NewPhase6ViewModel
 * built on the given model.
 */
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhase6View.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhase6View : PhaseViewBase
    {
        public NewPhase6View(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhase6ViewModel(model);
        }
    }
}
