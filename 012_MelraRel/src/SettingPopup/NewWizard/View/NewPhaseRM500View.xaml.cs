/*
 * Shows the wizard's RM-500 page: it loads its XAML and binds it to a new NewPhaseRM500ViewModel
 * built on the given model.
 */
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhaseRM500View.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhaseRM500View : PhaseViewBase
    {
        public NewPhaseRM500View(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhaseRM500ViewModel(model);
        }
    }
}
