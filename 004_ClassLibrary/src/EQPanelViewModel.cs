/*
 * Holds one FilterViewModel per equalizer filter. Each wraps one FilterData and creates frequency,
 * gain, Q and type control view models from it, so all four controls edit the same filter object.
 */
using System.Collections.ObjectModel;

namespace ClassLibrary
{
    /// <summary>
    /// イコライザーパネルのViewModel
    /// </summary>
    public class EQPanelViewModel
    {
        public ObservableCollection<FilterViewModel> Filters { get; private set; } = new ObservableCollection<FilterViewModel>();
    }

    /// <summary>
    /// イコライザー1件分のViewModel
    /// </summary>
    public class FilterViewModel : DataViewModelBase
    {
        public FilterViewModel(FilterData objData)
            : base(objData)
        {
            FreqModel = new EQFreqCtrlViewModel(objData);
            GainModel = new EQGainCtrlViewModel(objData);
            QModel = new EQQCtrlViewModel(objData);
            TypeModel = new TypePopupMenuViewModel(objData);
        }

        /// <summary>
        /// The as-cast returns the FilterData given to the constructor, or null if none was given.
        /// </summary>
        public FilterData ActiveDataObj { get { return _data as FilterData; } }

        /// <summary>周波数コントロールのViewModel</summary>
        public EQFreqCtrlViewModel FreqModel { get; private set; }

        /// <summary>ゲインコントロールのViewModel</summary>
        public EQGainCtrlViewModel GainModel { get; private set; }

        /// <summary>Qコントロール（メニュー）のViewModel</summary>
        public EQQCtrlViewModel QModel { get; private set; }

        /// <summary>フィルタータイプメニューのViewModel</summary>
        public TypePopupMenuViewModel TypeModel { get; private set; }
    }
}
