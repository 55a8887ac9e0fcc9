/*
 * Holds one DelayViewModel per delay. Each wraps one DelayData and gives it to a
 * DelayTimeViewModel, so the time control edits that same object.
 */
using System.Collections.ObjectModel;

namespace ClassLibrary
{
    /// <summary>
    /// 遅延パネルのViewModel
    /// </summary>
    public class DelayPanelViewModel
    {
        public ObservableCollection<DelayViewModel> Delay { get; private set; } = new ObservableCollection<DelayViewModel>();
    }

    /// <summary>
    /// 遅延1件分のViewModel
    /// </summary>
    public class DelayViewModel : DataViewModelBase
    {
        public DelayViewModel(DelayData objData)
            : base(objData)
        {
            TimeModel = new DelayTimeViewModel(objData);
        }

        /// <summary>
        /// The as-cast returns the wrapped DelayData, or null if none was given.
        /// </summary>
        public DelayData ActiveDataObj { get { return _data as DelayData; } }

        /// <summary>遅延時間コントロールのViewModel</summary>
        public DelayTimeViewModel TimeModel { get; private set; }
    }
}
