using System.Collections.ObjectModel;

namespace ClassLibrary
{
    /// <summary>
    /// ANCパネルのViewModel
    /// </summary>
    public class AncPanelViewModel
    {
        public ObservableCollection<AncViewModel> Anc { get; private set; } = new ObservableCollection<AncViewModel>();
    }

    /// <summary>
    /// ANC1件分のViewModel
    /// </summary>
    public class AncViewModel : DataViewModelBase
    {
        public AncViewModel(AncData objData)
            : base(objData)
        {
        }

        public AncData ActiveDataObj { get { return _data as AncData; } }
    }
}
