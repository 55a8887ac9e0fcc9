using System.Collections.ObjectModel;

namespace ClassLibrary
{
    /// <summary>
    /// ANCパネルのViewModel
    /// </summary>
    public class AncPanelViewModel : ViewModelBase
    {
        private bool _AdvanceMode;

        public ObservableCollection<AncViewModel> Anc { get; private set; } = new ObservableCollection<AncViewModel>();

        /// <summary>
        /// 詳細設定モード（Ctrl+Shift+Aで切替え）
        /// </summary>
        public bool AdvanceMode
        {
            get { return _AdvanceMode; }
            set { _AdvanceMode = value; OnPropertyChanged("AdvanceMode"); }
        }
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
