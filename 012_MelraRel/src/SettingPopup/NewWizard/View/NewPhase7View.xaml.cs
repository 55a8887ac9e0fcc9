/*
 * Shows the wizard's phase 7 page: it loads its XAML and binds it to a new NewPhase7ViewModel
 * built on the given model.
 */
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhase7View.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhase7View : PhaseViewBase
    {
        public NewPhase7View(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhase7ViewModel(model);
        }
    }
}
