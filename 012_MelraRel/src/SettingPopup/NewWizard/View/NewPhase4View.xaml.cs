/*
 * Shows the wizard's phase 4 page: it loads its XAML and binds it to a new NewPhase4ViewModel
 * built on the given model.
 */
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhase4View.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhase4View : PhaseViewBase
    {
        public NewPhase4View(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhase4ViewModel(model);
        }
    }
}
