/*
 * A wizard page that only supplies its title from a resource string; entering and leaving use the
 * base class behaviour.
 */
using ResourceServiceLib.Properties;
using MelraRel.SettingPopup.NewWizard.Model;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    public class NewPhase5ViewModel : NewWizardPageViewModelBase
    {
        public NewPhase5ViewModel(NewWizardModel model) : base(model)
        {
        }

        public override string Title
        {
            get { return Resources.UiNewWizard_ConfigControlTermName; }
        }
    }
}
