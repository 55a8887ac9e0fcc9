/*
 * Holds one CompViewModel per compressor. Each CompViewModel wraps one CompData and creates a
 * threshold control view model and an attack-time menu view model from that same object, so both
 * edit the one CompData.
 */
using System.Collections.ObjectModel;

namespace ClassLibrary
{
    /// <summary>
    /// コンプレッサーパネルのViewModel
    /// </summary>
    public class CompPanelViewModel
    {
        public ObservableCollection<CompViewModel> Comp { get; private set; } = new ObservableCollection<CompViewModel>();
    }

    /// <summary>
    /// コンプレッサー1件分のViewModel
    /// </summary>
    public class CompViewModel : DataViewModelBase
    {
        public CompViewModel(CompData objData)
            : base(objData)
        {
            ThresholdModel = new CompThresholdViewModel(objData);
            AttackTimeModel = new CompAttackTimePopupMenuViewModel(objData);
        }

        /// <summary>
        /// The as-cast returns the CompData given to the constructor, or null if none was given.
        /// </summary>
        public CompData ActiveDataObj { get { return _data as CompData; } }

        /// <summary>スレッショルドコントロールのViewModel</summary>
        public CompThresholdViewModel ThresholdModel { get; private set; }

        /// <summary>アタックタイムメニューのViewModel</summary>
        public CompAttackTimePopupMenuViewModel AttackTimeModel { get; private set; }
    }
}
