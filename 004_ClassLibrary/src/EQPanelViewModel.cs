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
        }

        public FilterData ActiveDataObj { get { return _data as FilterData; } }
    }
}
