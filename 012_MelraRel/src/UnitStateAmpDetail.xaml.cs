/*
 * Shows the power-amplifier fault detail for one amp of one unit, with one grid row per
 * UnitStateConst.AmpDetail.ItemType. OnLoaded parses UnitID and AmpId and takes that unit's shared
 * UnitStateFaultData from UnitStateDataManager. It then builds one DataSource per item, each
 * pointing at that data and amp number, and subscribes to the data's PropertyChanged. Rows work
 * out their Status each time a binding reads it, so DataChange only has to raise notifications.
 * Unloaded drops the subscription, and a later Loaded builds a fresh list and subscribes again.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// UnitStateAmpDetail.xaml の相互作用ロジック（パワーアンプ詳細）
    /// </summary>
    public partial class UnitStateAmpDetail : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One grid row. It keeps no status of its own, so every read of Status is recomputed from
        /// the shared fault data.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            public UnitStateFaultData UnitStateFaultData { get; set; }
            public UnitStateConst.AmpDetail.ItemType ItemType { get; set; }
            public int ID { get; set; }

            public string Item
            {
                get { return UnitStateConst.AmpDetail.getString(ItemType); }
            }

            public string Status
            {
                get
                {
                    // When there is no error, the row shows Normal while FailureCheck is on and
                    // Blank while it is off. An error overrides both.
                    string status = UnitStateFaultData.FailureCheck
                        ? ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal
                        : ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank;
                    // 項目の並びとエラービットの並びは同じ（項目 n がビット 1 << n）
                    var flag = (UnitStateConst.AmpErrorState)(1 << (int)ItemType);
                    // A null list, or an amp number past the end of the list, counts as no error
                    // instead of throwing. For a set bit, item value 2 gives flag 1 << 2 = 4,
                    // which is tested against this amp's entry.
                    if (UnitStateFaultData.AmpErrorStateList != null && ID < UnitStateFaultData.AmpErrorStateList.Count &&
                        UnitStateFaultData.AmpErrorStateList[ID].HasFlag(flag))
                    {
                        status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                    }
                    // The base class receives the final text on every read, including Normal and
                    // Blank.
                    UpdateStatusOK(status);
                    return status;
                }
            }

            /// <summary>
            /// Item is raised only on a language change, because a row's ItemType is fixed once
            /// OnLoaded has built it. Status is raised for every handled change.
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
        /// Both ids come in as strings and default to "-1". OnLoaded parses them with int.Parse,
        /// which throws on text that is not a number.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty
            = DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateAmpDetail),
                             new FrameworkPropertyMetadata("-1"));
        public static readonly DependencyProperty AmpIdProperty
            = DependencyProperty.Register("AmpId", typeof(string), typeof(UnitStateAmpDetail),
                             new FrameworkPropertyMetadata("-1"));
        public string UnitID
        {
            get { return (string)GetValue(UnitIDProperty); }
            set { SetValue(UnitIDProperty, value); }
        }
        /// <summary>アンプ番号（0始まり）</summary>
        public string AmpId
        {
            get { return (string)GetValue(AmpIdProperty); }
            set { SetValue(AmpIdProperty, value); }
        }

        private string _headerTitle;
        public string HeaderTitle
        {
            get { return _headerTitle; }
            set { _headerTitle = value; NotifyPropertyChanged(nameof(HeaderTitle)); }
        }

        public UnitStateFaultData UnitStateFaultData { get; set; }
        public ObservableCollection<DataSource> DataList { get; set; }

        public UnitStateAmpDetail()
        {
            InitializeComponent();
            // The fault data comes from a shared manager and outlives this control, so its event
            // would keep the control reachable. Unsubscribing here breaks that link. The null
            // check covers a control that unloads without ever having loaded.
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
            int ampId = int.Parse(AmpId);
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            // The list is filled before the subscription is made, because DataChange walks
            // DataList as soon as the data raises an event.
            DataList = new ObservableCollection<DataSource>();
            foreach (UnitStateConst.AmpDetail.ItemType item in Enum.GetValues(typeof(UnitStateConst.AmpDetail.ItemType)))
            {
                DataList.Add(new DataSource { UnitStateFaultData = this.UnitStateFaultData, ItemType = item, ID = ampId });
            }
            this.UnitStateFaultData.PropertyChanged += DataChange;
            setHeaderTitle();

            // DataList is replaced rather than filled in place, so bindings that already read the
            // old value must be told that the property changed.
            this.NotifyPropertyChanged("DataList");
            this.DataContext = this;
        }

        private void setHeaderTitle()
        {
            // Builds "unit name > amp failure > amp name". AmpId is cast straight to
            // UnitStateConst.Amp.ItemType, so amp number n selects the item whose value is n.
            HeaderTitle = UnitStateFaultData.SettingUnit.UnitName + " > "
                        + ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_AmpFailure + " > "
                        + UnitStateConst.Amp.getString((UnitStateConst.Amp.ItemType)int.Parse(AmpId));
        }

        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // A language change rebuilds the header and refreshes each row's Item and Status. A
            // change to AmpErrorStateList or FailureCheck refreshes Status only. Any other
            // property name is ignored.
            bool isLanguage = e.PropertyName == UnitStateFaultData.PropertyNameLanguage;
            if (isLanguage)
            {
                setHeaderTitle();
            }
            if (isLanguage ||
                e.PropertyName == nameof(this.UnitStateFaultData.AmpErrorStateList) ||
                e.PropertyName == nameof(this.UnitStateFaultData.FailureCheck))
            {
                foreach (var data in this.DataList)
                {
                    data.updateAllProperty(isLanguage);
                }
            }
        }

        ~UnitStateAmpDetail()
        {
            try
            {
                // Any exception is swallowed, including the one raised when the control never
                // loaded and UnitStateFaultData is still null.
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
