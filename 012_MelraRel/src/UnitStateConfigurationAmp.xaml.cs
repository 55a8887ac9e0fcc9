/*
 * Shows a table for one unit that compares, for each amplifier slot, the amplifier type set in the
 * configuration with the type the unit reports now, plus a match status. On load the control
 * parses UnitID, gets the shared UnitStateFaultData for that unit, builds one DataSource row per
 * slot and makes itself the DataContext. Rows hold no copies of the data; each column is computed
 * on every read from the shared object, with getIndex turning the slot into a list position. The
 * control listens to the data's PropertyChanged and, on list or language changes, tells every row
 * to raise change notices so bindings re-read them; Unloaded and the finalizer remove that
 * handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using static MelraRel.XDocMan;

namespace MelraRel
{
    /// <summary>
    /// Interaction logic for UnitStateConfigurationAmp.xaml
    /// </summary>
    public partial class UnitStateConfigurationAmp : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// UnitID arrives as a string that defaults to "-1". The change callback is empty, so the
        /// ID is read only in OnLoaded and changing it later does not reload the table.
        /// </summary>
        public static readonly DependencyProperty unitID_ =
            DependencyProperty.Register("UnitID", typeof(string),
                                                   typeof(UnitStateConfigurationAmp),
                                                   new FrameworkPropertyMetadata("-1",
                                                     new PropertyChangedCallback(OnPropertyChanged)));

        // The .NET Property wrapper
        public string UnitID
        {
            get { return (string)GetValue(unitID_); }
            set { SetValue(unitID_, value); }
        }

        /// <summary>
        /// The setter raises PropertyChanged on every set, even when the text is the same, so the
        /// bound header re-reads after a language change.
        /// </summary>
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

        /// <summary>
        /// The name defaults to null, which under the INotifyPropertyChanged convention tells
        /// bindings that all properties changed.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string _headerTitle;

        /// <summary>
        /// UnitStateFaultData and DataList are plain auto-properties that raise no notice of their
        /// own; OnLoaded raises "DataList" by hand after it replaces the list.
        /// </summary>
        public UnitStateFaultData UnitStateFaultData { get; set; }

        public ObservableCollection<DataSource> DataList { get; set; }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init(GridPanel);
            // Text in UnitID that is not an integer makes int.Parse throw here. The default "-1"
            // parses to -1, and that value is passed on as the unit number.
            var unitId = int.Parse(UnitID);
            if (UnitStateFaultData != null)
            {
                // Loaded can run again after Unloaded, so the handler is taken off the previous
                // data object before the property is replaced; otherwise the old object would keep
                // calling this control.
                UnitStateFaultData.PropertyChanged -= DataChange;
            }
            UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            // The rows are built before the handler is attached because DataChange walks DataList
            // and needs the list to exist.
            DataList = buildDataList(unitId);
            UnitStateFaultData.PropertyChanged +=  DataChange;
            HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Amp_Configuration_Title;
            // DataList raises no notice of its own, so it is raised by hand here. DataContext is
            // assigned last, which lets the bindings see the finished rows and header.
            NotifyPropertyChanged("DataList");
            DataContext = this;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (UnitStateFaultData != null)
            {
                UnitStateFaultData.PropertyChanged -= DataChange;
            }
        }

        /// <summary>
        /// A change to either amplifier list refreshes the value columns of every row
        /// (Configuration, Current and Status) but leaves Item alone. A language change also resets
        /// the header and refreshes Item, because both come from localized resources. Property
        /// names are matched as literal strings, so renaming those properties on the data object
        /// stops the refresh without any error.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            if ( e.PropertyName == "AmpTypeList" ||
                e.PropertyName == "AmpTypeCurrentList")
            {
                foreach (var data in DataList)
                {
                    data.updateAllProperty(false);
                }
            }
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Amp_Configuration_Title;
                foreach (var data in DataList)
                {
                    data.updateAllProperty(true);
                }
            }
        }

        /// <summary>
        /// A NullReferenceException, such as when the control never loaded and UnitStateFaultData
        /// is still null, is swallowed here, because an exception must not escape a finalizer.
        /// </summary>
        ~UnitStateConfigurationAmp()
        {
            try
            {
                UnitStateFaultData.PropertyChanged -= this.DataChange;
            }
            catch (Exception ) { }
        }

        public UnitStateConfigurationAmp()
        {
            InitializeComponent();
            // Unloaded is subscribed once for the control's lifetime and fires on each removal
            // from the visual tree, which pairs it with each run of OnLoaded.
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// The row count follows the configured unit type. eVx3004F gives four rows (amp1 to amp4),
        /// eVx3008F three, and eVx3016F two. Any other type gives an empty list. Rows are built
        /// once at load, so a later change of the configured unit type does not add or remove rows.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            ObservableCollection<DataSource> result = new ObservableCollection<DataSource>();
            if (UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3004F)
            {
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Amp.ItemType.amp1,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource

                {
                    ItemType = UnitStateConst.Amp.ItemType.amp2,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Amp.ItemType.amp3,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Amp.ItemType.amp4,
                    UnitStateFaultData = UnitStateFaultData,
                });
            }
            else if (UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3008F)
            {
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Amp.ItemType.amp1,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Amp.ItemType.amp2,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Amp.ItemType.amp3,
                    UnitStateFaultData = UnitStateFaultData,
                });
            }
            else if (UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3016F)
            {
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Amp.ItemType.amp1,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Amp.ItemType.amp2,
                    UnitStateFaultData = UnitStateFaultData,
                });
            }

            return result;
        }

        /// <summary>
        /// Turns a slot into its position in the per-slot lists: amp1 gives 0 and amp4 gives 3, so
        /// amp3 reads element 2. Any other value gives -1, and looking up a list with -1 throws.
        /// </summary>
        private static int getIndex( UnitStateConst.Amp.ItemType type )
        {
            var result = -1;
            switch( type )
            {
                case UnitStateConst.Amp.ItemType.amp1:
                    result = 0;
                    break;
                case UnitStateConst.Amp.ItemType.amp2:
                    result = 1;
                    break;
                case UnitStateConst.Amp.ItemType.amp3:
                    result = 2;
                    break;
                case UnitStateConst.Amp.ItemType.amp4:
                    result = 3;
                    break;
            }
            return result;
        }

        /// <summary>
        /// One row of the table. It stores only its slot and a reference to the shared data and
        /// computes every column on each read, so updateAllProperty only has to raise names for the
        /// bindings to pick up new values.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {

            public UnitStateConst.Amp.ItemType ItemType { get; set; }
            public UnitStateFaultData UnitStateFaultData { get; set; }
            public string Item
            {
                get
                {
                    return UnitStateConst.Amp.getString(ItemType);
                }
            }

            /// <summary>
            /// Reads this slot's configured type from SettingUnit.AmpTypeList. Unlike Current it
            /// has no try block, so a list that is too short, or an index of -1, throws to the
            /// caller.
            /// </summary>
            public string Configuration
            {
                get
                {
                    var id = getIndex( ItemType );
                    AmpType ampType = UnitStateFaultData.SettingUnit.AmpTypeList[id];
                    return UnitStateConst.AmpTypeName(ampType);
                }
            }

            /// <summary>
            /// Shows the None text both when no current list has been reported and when reading the
            /// list fails, for example when it has fewer entries than the slot index.
            /// </summary>
            public string Current
            {
                get
                {
                    string result = null;
                    try
                    {
                        if (UnitStateFaultData.AmpTypeCurrentList == null)
                        {
                            result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_None;
                        }
                        else
                        {
                            var id = getIndex(ItemType);
                            AmpType ampType = UnitStateFaultData.AmpTypeCurrentList[id];
                            result = UnitStateConst.AmpTypeName(ampType);
                        }
                    }
                    catch ( Exception ) 
                    {
                        result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_None;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Compares the two display strings, not the type values, so the row shows Difference
            /// whenever the texts differ, including when Current is the None text. Reading Status
            /// also calls UpdateStatusOK, so StatusOK changes only when a binding reads Status.
            /// </summary>
            public string Status
            {
                get
                {
                    var result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_correct;
                    if (Configuration != Current)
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
            /// Item is raised only for a language change, because its text depends only on the slot
            /// and the language. The three value columns are raised every time.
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
