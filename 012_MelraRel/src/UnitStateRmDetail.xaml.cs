/*
 * Shows the fault detail for one RM of one unit, with one row per
 * UnitStateConst.RmDetail.ItemType, and follows the same load, refresh and unload pattern as the
 * amp detail. OnLoaded parses UnitID and RmId, takes the unit's shared UnitStateFaultData, builds
 * the rows and subscribes; Unloaded unsubscribes. Each row reads the RM's entry in
 * RmErrorStateList whenever Status is bound, so DataChange only raises notifications. The
 * connect-state row is the exception to the plain pattern: it can show one of three connection
 * texts instead of the general error text.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// UnitStateRmDetail.xaml の相互作用ロジック（RM詳細）
    /// </summary>
    public partial class UnitStateRmDetail : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One grid row for one RM item. It keeps no state beyond which data, which item and which
        /// RM number it points at.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            public UnitStateFaultData UnitStateFaultData { get; set; }
            public UnitStateConst.RmDetail.ItemType ItemType { get; set; }
            public int ID { get; set; }

            public string Item
            {
                get { return UnitStateConst.RmDetail.getString(ItemType); }
            }

            public string Status
            {
                get
                {
                    // When there is no error, the row shows Normal while FailureCheck is on and
                    // Blank while it is off.
                    string status = UnitStateFaultData.FailureCheck
                        ? ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal
                        : ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank;
                    // A null list, or an RM number past the end of the list, leaves the Normal or
                    // Blank text in place instead of throwing.
                    if (UnitStateFaultData.RmErrorStateList != null && ID < UnitStateFaultData.RmErrorStateList.Count)
                    {
                        var state = UnitStateFaultData.RmErrorStateList[ID];
                        // 項目 n はビット 1 << (n + 3)（下位3ビットは接続状態）
                        var flag = (UnitStateConst.RmErrorState)(1 << ((int)ItemType + 3));
                        // For the connect-state row the three connection flags are tested first,
                        // in this order. So if both rmConnectNon and rmConnectOver are set, the
                        // row shows ConnectNon. Only when none of the three is set does the row
                        // fall through to its own bit, which for item value 1 is 1 << (1 + 3) =
                        // 16.
                        if (ItemType == UnitStateConst.RmDetail.ItemType.connectState && state.HasFlag(UnitStateConst.RmErrorState.rmConnectNon))
                        {
                            status = ResourceServiceLib.Properties.Resources.UiUnitStatus_RmState_ConnectNon;
                        }
                        else if (ItemType == UnitStateConst.RmDetail.ItemType.connectState && state.HasFlag(UnitStateConst.RmErrorState.rmConnectOver))
                        {
                            status = ResourceServiceLib.Properties.Resources.UiUnitStatus_RmState_ConnectOver;
                        }
                        else if (ItemType == UnitStateConst.RmDetail.ItemType.connectState && state.HasFlag(UnitStateConst.RmErrorState.rmIdDuplication))
                        {
                            status = ResourceServiceLib.Properties.Resources.UiUnitStatus_RmState_IdDuplication;
                        }
                        else if (state.HasFlag(flag))
                        {
                            status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                        }
                    }
                    // The base class receives the final text on every read, whichever branch
                    // produced it.
                    UpdateStatusOK(status);
                    return status;
                }
            }

            /// <summary>
            /// Item is raised only on a language change, because ItemType is fixed once the row is
            /// built. Status is raised for every handled change.
            /// </summary>
            public void updateAllProperty(bool isLanguage = false)
            {
                if (isLanguage)
                {
                    RaisePropertyChanged(nameof(Item));
                }
                RaisePropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// Both ids default to "-1" and are parsed with int.Parse in OnLoaded, which throws if
        /// either is not a number.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty
            = DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateRmDetail),
                             new FrameworkPropertyMetadata("-1"));
        public static readonly DependencyProperty RmIdProperty
            = DependencyProperty.Register("RmId", typeof(string), typeof(UnitStateRmDetail),
                             new FrameworkPropertyMetadata("-1"));
        public string UnitID
        {
            get { return (string)GetValue(UnitIDProperty); }
            set { SetValue(UnitIDProperty, value); }
        }
        /// <summary>RM番号（0始まり）</summary>
        public string RmId
        {
            get { return (string)GetValue(RmIdProperty); }
            set { SetValue(RmIdProperty, value); }
        }

        private string _headerTitle;
        public string HeaderTitle
        {
            get { return _headerTitle; }
            set { _headerTitle = value; NotifyPropertyChanged(nameof(HeaderTitle)); }
        }

        public UnitStateFaultData UnitStateFaultData { get; set; }
        public ObservableCollection<DataSource> DataList { get; set; }

        public UnitStateRmDetail()
        {
            InitializeComponent();
            // The fault data is shared and outlives the control, so its event would keep this
            // control reachable. The null check covers an unload that happens before any load.
            Unloaded += (s, e) =>
            {
                if (UnitStateFaultData != null)
                    UnitStateFaultData.PropertyChanged -= DataChange;
            };
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init(GridPanel);

            int unitId = int.Parse(UnitID);
            int rmId = int.Parse(RmId);
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = new ObservableCollection<DataSource>();
            foreach (UnitStateConst.RmDetail.ItemType item in Enum.GetValues(typeof(UnitStateConst.RmDetail.ItemType)))
            {
                // Every row gets the same RM number, so the whole grid describes a single RM.
                DataList.Add(new DataSource { UnitStateFaultData = this.UnitStateFaultData, ItemType = item, ID = rmId });
            }
            // The subscription is made only after DataList is complete, because DataChange
            // iterates it.
            this.UnitStateFaultData.PropertyChanged += DataChange;
            setHeaderTitle();

            // DataList is a new object, so bindings that read the previous value need this
            // notification.
            this.NotifyPropertyChanged("DataList");
            this.DataContext = this;
        }

        private void setHeaderTitle()
        {
            // Builds "unit name > RM failure > RM name". RmId is cast directly to
            // UnitStateConst.Rm.ItemType, so RM number n picks the item with value n.
            HeaderTitle = UnitStateFaultData.SettingUnit.UnitName + " > "
                        + ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_RmFailure + " > "
                        + UnitStateConst.Rm.getString((UnitStateConst.Rm.ItemType)int.Parse(RmId));
        }

        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // A language change rebuilds the header plus every Item and Status. An
            // RmErrorStateList or FailureCheck change refreshes Status only. Other property names
            // are ignored.
            bool isLanguage = e.PropertyName == UnitStateFaultData.PropertyNameLanguage;
            if (isLanguage)
            {
                setHeaderTitle();
            }
            if (isLanguage ||
                e.PropertyName == nameof(this.UnitStateFaultData.RmErrorStateList) ||
                e.PropertyName == nameof(this.UnitStateFaultData.FailureCheck))
            {
                foreach (var data in this.DataList)
                {
                    data.updateAllProperty(isLanguage);
                }
            }
        }

        ~UnitStateRmDetail()
        {
            try
            {
                // Exceptions are swallowed, including the one raised when the control never loaded
                // and UnitStateFaultData is null.
                UnitStateFaultData.PropertyChanged -= DataChange;
            }
            catch (Exception) { }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
