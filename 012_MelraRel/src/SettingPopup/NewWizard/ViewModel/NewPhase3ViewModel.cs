/*
 * Supplies a wizard page with its title and with the Line and Mic input choices, each paired with
 * its display text for binding. It overrides no navigation hooks, so entering and leaving the page
 * use the base class behaviour unchanged.
 */
using DataClass;
using ResourceServiceLib.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MelraRel.SettingPopup.NewWizard.Model;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    public class NewPhase3ViewModel : NewWizardPageViewModelBase
    {
        public ObservableCollection<KeyValuePair<string, AudioInUse>> UseSource { get; } = new ObservableCollection<KeyValuePair<string, AudioInUse>>
        {
            new KeyValuePair<string, AudioInUse>(Resources.UiVoiceInput_Analog_LINE, AudioInUse.Line),
            new KeyValuePair<string, AudioInUse>(Resources.UiVoiceInput_Analog_MIC, AudioInUse.Mic)
        };

        public NewPhase3ViewModel(NewWizardModel model) : base(model)
        {
        }

        public override string Title
        {
            get { return Resources.UiEqu_AudioInSetting; }
        }
    }
}
