using DataClass;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MelraRel.SettingPopup.NewWizard.Model;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    public class NewPhase2ViewModel : NewWizardPageViewModelBase
    {
        /// <summary>
        /// Amplifier choices offered per unit; the "unused" entry is first so it stays visible
        /// whatever the power supply.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, AmpModel>> AmpSource { get; } = new ObservableCollection<KeyValuePair<string, AmpModel>>
        {
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Unused, AmpModel.NONE),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_015DA, AmpModel.W15),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_030DA, AmpModel.W30),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_050DA, AmpModel.W50),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_012DA, AmpModel.W15_DC),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_024DA, AmpModel.W30_DC),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_036DA, AmpModel.W50_DC)
        };
        public ObservableCollection<KeyValuePair<string, AmpSpVol>> SpVolSource { get; } = new ObservableCollection<KeyValuePair<string, AmpSpVol>>
        {
            new KeyValuePair<string, AmpSpVol>(Resources.UiCommon_SPLineVol100, AmpSpVol.V100),
            new KeyValuePair<string, AmpSpVol>(Resources.UiCommon_SPLineVol070, AmpSpVol.V70V),
            new KeyValuePair<string, AmpSpVol>(Resources.UiCommon_SPLineVol050, AmpSpVol.V50V)
        };

        #region NewPhase2ViewModel()

        public NewPhase2ViewModel(NewWizardModel model) : base(model)
        {
            // The low-output model is added to the source but the filter below always hides it, so
            // it can appear only as an existing value, never as a new choice.
            AmpSource.Add(new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_300LO, AmpModel.W300_LO));

            // The filter reads Model.PowerSupply on each pass, so AC units see only AC amplifiers
            // and DC units only DC ones; it is rerun on activation.
            CollectionViewSource.GetDefaultView(AmpSource).Filter = x =>
            {
                var item = (KeyValuePair<string, AmpModel>)x;
                switch (item.Value)
                {
                    case AmpModel.W15:
                    case AmpModel.W30:
                    case AmpModel.W50:
                        return Model.PowerSupply == PowerSupply.AC;
                    case AmpModel.W15_DC:
                    case AmpModel.W30_DC:
                    case AmpModel.W50_DC:
                        return Model.PowerSupply == PowerSupply.DC;
                    case AmpModel.W300_LO:
                        return false;
                    case AmpModel.NONE:
                        return true;
                    default:
                        return false;
                }
            };
        }

        #endregion

        #region Title

        public override string Title
        {
            get { return Resources.UiAddUnit_AmpSetting; }
        }

        #endregion

        #region OnActive(bool back)

        public override void OnActive(bool back)
        {
            base.OnActive(back);

            // The power supply may have changed on an earlier page, so the filter must be
            // re-evaluated each time this page is shown.
            CollectionViewSource.GetDefaultView(AmpSource).Refresh();
        }

        #endregion

        #region OnLeave(bool back)

        public override bool OnLeave(bool back)
        {
            if (back)
            {
                // Going back discards the settings, so the user must confirm; Cancel keeps the
                // wizard on this page.
                if (MessageBox.Show(Resources.UiNewWizard_Message_Clear, ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                    return false;
            }
            else
            {
                // A unit fails when every amplifier slot is unused or holds a value outside the
                // enum; one valid amplifier is enough to pass.
                var q = Model.Vx.FirstOrDefault(x => x.Amp.All(y => y.Model == AmpModel.NONE || !Enum.IsDefined(typeof(AmpModel), y.Model)));
                if (q != null)
                {
                    // Selecting the failing unit brings it into view before the warning, and
                    // returning false blocks moving forward.
                    Model.SelectedVx = q;
                    MessageBox.Show(Resources.UiInvalid_Content_NoAmpError, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
