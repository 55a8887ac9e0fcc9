/*
 * Drives a wizard page that works on the model's RmTrees: entering the page rebuilds the trees,
 * and leaving it records the Vx the user was on.
 */
using DataClass;
using ResourceServiceLib.Properties;
using System.Linq;
using MelraRel.SettingPopup.NewWizard.Model;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    public class NewPhase7ViewModel : NewWizardPageViewModelBase
    {
        public NewPhase7ViewModel(NewWizardModel model) : base(model)
        {
        }

        #region Title

        public override string Title
        {
            get { return Resources.UiNewWizard_ConfigKeyName; }
        }

        #endregion

        #region OnActive(bool back)

        public override void OnActive(bool back)
        {
            base.OnActive(back);

            using (new WaitCursor())
            {
                // The flag is true only when arriving forward and the model has no RM500.
                Model.InitRmTrees(!back && !Model.HasRm500);
            }
        }

        #endregion

        #region OnLeave(bool back)

        public override bool OnLeave(bool back)
        {
            // Takes the first top-level node that is selected or has a selected child. SelectedVx
            // becomes null if no node qualifies or if that node's Data is not a NewVxUnitData.
            Model.SelectedVx = Model.RmTrees.FirstOrDefault(x =>
                x.IsSelected || x.Children.Any(y => y.IsSelected))?.Data as NewVxUnitData;

            return true;
        }

        #endregion
    }
}
