/*
 * FBSPanelViewModel keeps one FBSViewModel per FBS entry in an observable list, and each
 * FBSViewModel reads and writes IsFBSOn directly on its FBSData. When
 * DataModel_NotifyPropertyChanged receives a change named IsFBSOn, it raises PropertyChanged under
 * the same name on the view model, so controls bound to the view model refresh.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ClassLibrary
{
    /// <summary>
    /// FBSパネルのViewModel
    /// </summary>
    public class FBSPanelViewModel
    {
        public ObservableCollection<FBSViewModel> FBS { get; private set; } = new ObservableCollection<FBSViewModel>();
    }

    /// <summary>
    /// FBS1件分のViewModel
    /// </summary>
    public class FBSViewModel : DataViewModelBase
    {
        public FBSViewModel(FBSData objData)
            : base(objData)
        {
        }

        private FBSData DataMan { get { return _data as FBSData; } }

        public bool IsFBSOn
        {
            get { return DataMan.IsFBSOn; }
            set { DataMan.IsFBSOn = value; }
        }

        public override void DataModel_NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.DataModel_NotifyPropertyChanged(sender, e);
            if (e.PropertyName == "IsFBSOn")
                OnPropertyChanged("IsFBSOn");
        }
    }
}
