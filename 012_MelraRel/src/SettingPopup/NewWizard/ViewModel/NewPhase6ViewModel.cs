/*
 * Backs a wizard page that offers the remote-station models and, for each model, the extension
 * numbers that can be picked. Leaving the page in either direction calls Initialize on every
 * remote unit of every Vx under a wait cursor, and it never blocks navigation.
 */
using DataClass;
using ResourceServiceLib.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelraRel.SettingPopup.NewWizard.Model;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    public class NewPhase6ViewModel : NewWizardPageViewModelBase
    {
        /// <summary>
        /// The "no data" entry maps to RMModel.Unknown, meaning no remote station is fitted.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, RMModel>> ModelSource { get; } = new ObservableCollection<KeyValuePair<string, RMModel>>
        {
            new KeyValuePair<string, RMModel>(Resources.UiCommon_Nodata, RMModel.Unknown),
            new KeyValuePair<string, RMModel>(Resources.UiEqu_RM_200SF, RMModel.RM200SF),
            new KeyValuePair<string, RMModel>(Resources.UiEqu_RM_300X, RMModel.RM300X),
            new KeyValuePair<string, RMModel>(Resources.UiEqu_RM_500, RMModel.RM500)
        };
        /// <summary>
        /// Enumerable.Range(min, max - min + 1) yields min through max inclusive; for example, a
        /// minimum of 1 and a maximum of 4 give 1, 2, 3, 4. Each value is then cast to byte, and
        /// the two lists below follow the same pattern with their own limits.
        /// </summary>
        public ObservableCollection<byte> ExtUnitSource_200SF { get; } = new ObservableCollection<byte>(Enumerable.Range(
            DataConst.MinRmExt_200SF, DataConst.MaxRmExt_200SF - DataConst.MinRmExt_200SF + 1).Select(x => (byte)x));
        public ObservableCollection<byte> ExtUnitSource_300X { get; } = new ObservableCollection<byte>(Enumerable.Range(
            DataConst.MinRmExt_300X, DataConst.MaxRmExt_300X - DataConst.MinRmExt_300X + 1).Select(x => (byte)x));
        public ObservableCollection<byte> ExtUnitSource_500 { get; } = new ObservableCollection<byte>(Enumerable.Range(
            DataConst.MinRmExt_500, DataConst.MaxRmExt_500 - DataConst.MinRmExt_500 + 1).Select(x => (byte)x));

        public NewPhase6ViewModel(NewWizardModel model) : base(model)
        {
        }

        public override string Title
        {
            get { return Resources.UiEqu_RTCfg; }
        }

        public override bool OnLeave(bool back)
        {
            using (new WaitCursor())
            {
                // Runs whether the user goes back or forward, since back is not checked.
                foreach (var item in Model.Vx.SelectMany(x => x.RmAll))
                    item.Initialize();
            }

            return true;
        }
    }
}
