/*
 * Shows the wizard's phase 5 page: it loads its XAML and binds it to a new NewPhase5ViewModel
 * built on the given model.
 */
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhase5View.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhase5View : PhaseViewBase
    {
        public NewPhase5View(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhase5ViewModel(model);
        }
    }
}
