/*
 * Shows a one-row table for one unit that compares the unit type set in the configuration with the
 * unit type the unit reports now, plus a status. OnLoaded sets the header, gets the shared
 * UnitStateFaultData for UnitID, subscribes to its changes, builds the single row, and then binds
 * the control to itself. The row computes every column on each read from the shared data.
 * DataChange raises change notices on the row when either unit type or the language changes, and
 * Unloaded and the finalizer remove the handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace MelraRel
{
    /// <summary>
    /// Interaction logic for UnitStateConfigurationVx.xaml
    /// </summary>
    public partial class UnitStateConfigurationVx : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// UnitID defaults to "-1". The change callback is empty, so only the value present when
        /// Loaded fires is used.
        /// </summary>
        public static readonly DependencyProperty unitID_ =
            DependencyProperty.Register("UnitID", typeof(string),
                                                   typeof(UnitStateConfigurationVx),
                                                   new FrameworkPropertyMetadata("-1",
                                                     new PropertyChangedCallback(OnPropertyChanged)));

        // The .NET Property wrapper
        public string UnitID
        {
            get { return (string)GetValue(unitID_); }
            set { SetValue(unitID_, value); }
        }

        public string HeaderTitle
        {
            get
            {
                return _headerTitle;
            }
            set
            {
                _headerTitle = value;
                NotifyPropertyChanged("HeaderTitle");
            }
        }

        protected void NotifyPropertyChanged(String propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string _headerTitle;

        public UnitStateFaultData UnitStateFaultData { get; set; }

        public ObservableCollection<DataSource> DataList { get; set; }


        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        //============================================================
        /// <summary>
        /// Brief  : Window系イベントが発生したときの処理
        /// </summary>
        //============================================================
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init(GridPanel);
            // int.Parse sits outside the try block below, so a UnitID that is not an integer still
            // throws from OnLoaded.
            var unitId = int.Parse(UnitID);
            // The header is set before the try block, so it shows even when loading the data
            // fails.
            HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Vx_Configuration_Title;
            // Any failure while fetching the data, subscribing or building the row is swallowed.
            // DataList then keeps its earlier value, which is null on first load, and the control
            // is still bound to itself.
            try
            {
                UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
                UnitStateFaultData.PropertyChanged += this.DataChange;
                DataList = buildDataList(unitId);
            }
            catch ( Exception )
            {
            }
            NotifyPropertyChanged("DataList");
            DataContext = this;
        }

        /// <summary>
        /// A language change matches both conditions, so the row first raises its three value
        /// columns and then, through the second branch, all four including Item. A change of either
        /// unit type raises only the value columns.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UnitType" ||
                e.PropertyName == "UnitTypeCurrent" ||
                    e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                foreach (var data in DataList)
                {
                    data.updateAllProperty(false);
                }
            }
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Vx_Configuration_Title;
                foreach (var data in DataList)
                {
                    data.updateAllProperty(true);
                }
            }
        }

        ~UnitStateConfigurationVx()
        {
            try
            {
                // Any exception is swallowed, for example the NullReferenceException when the data
                // was never loaded.
                UnitStateFaultData.PropertyChanged -= this.DataChange;
            }
            catch (Exception ) { }
        }

        public UnitStateConfigurationVx()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (UnitStateFaultData != null)
            {
                UnitStateFaultData.PropertyChanged -= this.DataChange;
            }
        }

        /// <summary>
        /// Always returns a single row with no slot, because the comparison covers the whole unit
        /// type. The row reads UnitStateFaultData, which must be set before this is called.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            ObservableCollection<DataSource> result = new ObservableCollection<DataSource>();
            result.Add(new DataSource
            {
                UnitStateFaultData = UnitStateFaultData,
            });
            return result;
        }

        public class DataSource : UnitStateDataSource
        {
            public UnitStateFaultData UnitStateFaultData { get; set; }
            /// <summary>
            /// The label comes from a localized resource, which is why a language change raises
            /// Item again.
            /// </summary>
            public string Item
            {
                get
                {
                    return UnitStateConst.getItemString(ResourceServiceLib.Properties.Resources.UiUnitStatus_Vx_Configuration_Item);
                }
            }

            public string Configuration
            {
                get
                {
                    return UnitStateConst.UnitTypeName(UnitStateFaultData.SettingUnit.UnitType);
                }
            }

            public string Current
            {
                get
                {
                    return UnitStateConst.UnitTypeName(UnitStateFaultData.UnitTypeCurrent);
                }
            }

            /// <summary>
            /// Unlike the other tables, this compares type values instead of display text, and it
            /// checks for None first. When no current unit type has been reported, the status is
            /// the error text even if a type is configured; otherwise a mismatch gives Difference.
            /// Reading Status calls UpdateStatusOK.
            /// </summary>
            public string Status
            {
                get
                {
                    var result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_correct;
                    if (UnitStateFaultData.UnitTypeCurrent == UnitStateConst.eUnitType.None)
                    {
                        result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                    }
                    else if ( UnitStateFaultData.SettingUnit.UnitType != UnitStateFaultData.UnitTypeCurrent )
                    {
                        result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Difference;
                    }
                    UpdateStatusOK(result);
                    return result;
                }
            }

            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }

            /// <summary>
            /// Item is raised only when isLanguage is true; the value columns are raised every
            /// time.
            /// </summary>
            public void updateAllProperty(bool isLanguage = false)
            {
                if ( isLanguage )
                {
                    RaisePropertyChanged("Item");
                }
                RaisePropertyChanged("Configuration");
                RaisePropertyChanged("Current");
                RaisePropertyChanged("Status");
            }
        }
    }
}
