/*
 * Shows the wizard's phase 3 page: it loads its XAML and binds it to a new NewPhase3ViewModel
 * built on the given model.
 */
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhase3View.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhase3View : PhaseViewBase
    {
        public NewPhase3View(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhase3ViewModel(model);
        }
    }
}
