/*
 * Backs the RM-500 page of the wizard. It offers the choice lists for the language, on and off,
 * and back-light-off-time selectors, and queries the shared model for every RM-500 under any VX
 * unit. Each time the page becomes active, it asks the model to set up the RM trees, building them
 * anew only on forward entry. It then re-announces Rm500 so the page reads the query again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataClass;
using ResourceServiceLib.Properties;
using MelraRel.SettingPopup.NewWizard.Model;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    /// <summary>
    /// RM-500 page: the RM-500 items (element "RM-500") of each RM-500 the RM page chose.
    /// </summary>
    public class NewPhaseRM500ViewModel : NewWizardPageViewModelBase
    {
        /// <summary>
        /// The order of these entries is the display order; only English and Japanese are offered
        /// here.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, Language>> LanguageSource { get; } = new ObservableCollection<KeyValuePair<string, Language>>
        {
            new KeyValuePair<string, Language>(Resources.UiRm500Lang_English, Language.English),
            new KeyValuePair<string, Language>(Resources.UiRm500Lang_Japan, Language.Japanese)
        };

        public ObservableCollection<KeyValuePair<string, Use>> OnOffSource { get; } = new ObservableCollection<KeyValuePair<string, Use>>
        {
            new KeyValuePair<string, Use>(Resources.UiCommon_On, Use.Use),
            new KeyValuePair<string, Use>(Resources.UiCommon_Off, Use.Unuse)
        };

        /// <summary>
        /// Each allowed back-light value becomes a label and value pair. The range's OFF value
        /// shows the Off text and its ON value the always-on text. Any other value x shows as x
        /// followed by the minute suffix, while the stored value stays the sbyte.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, sbyte>> BackLightOffTimeSource { get; } = new ObservableCollection<KeyValuePair<string, sbyte>>(
            DataConst.BackLightOffTime.ToDataSource(
                x => new KeyValuePair<string, sbyte>(x == DataConst.BackLightOffTime[Range<sbyte>.SP.OFF] ? Resources.UiCommon_Off :
                        x == DataConst.BackLightOffTime[Range<sbyte>.SP.ON] ? Resources.UiCommon_AlwaysOn :
                        x + Resources.uiCommon_Minute, x),
                x => x));

        /// <summary>
        /// The RM-500 units of all VX units.
        /// </summary>
        public IEnumerable<NewRmUnitData> Rm500 => Model.Vx.SelectMany(x => x.Rm).Where(x => x.Model == RMModel.RM500);

        public NewPhaseRM500ViewModel(NewWizardModel model) : base(model)
        {
        }

        public override string Title
        {
            get { return Resources.UiEqu_RM_500; }
        }

        public override void OnActive(bool back)
        {
            base.OnActive(back);
            // Coming from the RM page the trees are built here; the key page then keeps them.
            Model.InitRmTrees(!back);
            // Rm500 is a deferred query that is evaluated on each read. Raising the change makes
            // bindings re-run it after RM models were changed on an earlier page.
            NotifyPropertyChanged(nameof(Rm500));
        }
    }
}
