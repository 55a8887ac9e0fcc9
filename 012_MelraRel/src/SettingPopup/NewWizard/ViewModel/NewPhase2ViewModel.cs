/*
 * Drives the amplifier page of the new-unit wizard. AmpSource's default view is filtered by the
 * model's PowerSupply and is refreshed each time the page becomes active. OnLeave asks for
 * confirmation before going back, and refuses to go forward while any Vx has no usable amplifier.
 */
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
        /// The Unknown entry, labelled as unused, passes the filter whatever the power supply is.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, AmpModel>> AmpSource { get; } = new ObservableCollection<KeyValuePair<string, AmpModel>>
        {
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Unused, AmpModel.Unknown),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_015DA, AmpModel.DA_015),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_030DA, AmpModel.DA_030),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_050DA, AmpModel.DA_050),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_012DA, AmpModel.DA_012),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_024DA, AmpModel.DA_024),
            new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_036DA, AmpModel.DA_036)
        };
        public ObservableCollection<KeyValuePair<string, AmpSpVol>> SpVolSource { get; } = new ObservableCollection<KeyValuePair<string, AmpSpVol>>
        {
            new KeyValuePair<string, AmpSpVol>(Resources.UiCommon_SPLineVol100, AmpSpVol.v100),
            new KeyValuePair<string, AmpSpVol>(Resources.UiCommon_SPLineVol070, AmpSpVol.v70),
            new KeyValuePair<string, AmpSpVol>(Resources.UiCommon_SPLineVol050, AmpSpVol.v50)
        };

        #region NewPhase2ViewModel()

        public NewPhase2ViewModel(NewWizardModel model) : base(model)
        {
            // Appended after the initializer, so it sits last in the list; the filter returns
            // false for it, so it never appears in the default view.
            AmpSource.Add(new KeyValuePair<string, AmpModel>(Resources.UiCommon_Vx_300LO, AmpModel.DA_300LO));

            // The default view is shared by every binding to AmpSource, so this filter applies
            // wherever the list is shown. It reads Model.PowerSupply when it is evaluated, so a
            // later Refresh picks up a changed supply; for example, with v100 only the unused,
            // DA_012, DA_024 and DA_036 entries pass.
            CollectionViewSource.GetDefaultView(AmpSource).Filter = x =>
            {
                var item = (KeyValuePair<string, AmpModel>)x;
                switch (item.Value)
                {
                    case AmpModel.DA_015:
                    case AmpModel.DA_030:
                    case AmpModel.DA_050:
                        return Model.PowerSupply == PowerSupply.v230;
                    case AmpModel.DA_012:
                    case AmpModel.DA_024:
                    case AmpModel.DA_036:
                        return Model.PowerSupply == PowerSupply.v100;
                    case AmpModel.DA_300LO:
                        return false;
                    case AmpModel.Unknown:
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

            // Re-runs the filter against the current PowerSupply value.
            CollectionViewSource.GetDefaultView(AmpSource).Refresh();
        }

        #endregion

        #region OnLeave(bool back)

        public override bool OnLeave(bool back)
        {
            if (back)
            {
                // Any result other than OK keeps the wizard on this page.
                if (MessageBox.Show(Resources.UiNewWizard_Message_Clear, ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                    return false;
            }
            else
            {
                // Finds the first Vx whose amplifiers are all Unknown or undefined enum values.
                // All is true on an empty Amp collection, so a Vx with no amplifiers also matches.
                var q = Model.Vx.FirstOrDefault(x => x.Amp.All(y => y.Model == AmpModel.Unknown || !Enum.IsDefined(typeof(AmpModel), y.Model)));
                if (q != null)
                {
                    // Selects that unit before warning, so the page shows which one needs an
                    // amplifier; returning false keeps the wizard here.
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
