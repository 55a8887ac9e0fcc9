/*
 * Shows a table for one unit that compares, for each RM slot, the RM type and extension count set
 * in the configuration with the ones the unit reports now, plus a match status per row. OnLoaded
 * parses UnitID, gets the shared UnitStateFaultData from UnitStateDataManager, builds eight or two
 * rows depending on the length of the configured type list, and binds the control to itself. Each
 * DataSource row keeps only its slot and a reference to the shared data, and computes its columns
 * on each read through getIndex. DataChange listens to the data object and sends change notices to
 * every row on list or language changes; Unloaded and the finalizer remove that handler.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using static MelraRel.XDocMan;

namespace MelraRel
{
    /// <summary>
    /// Interaction logic for UnitStateConfigurationRm.xaml
    /// </summary>
    public partial class UnitStateConfigurationRm : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// "-1" is the ID used when nothing is bound. The change callback is empty, so only the
        /// value present when Loaded fires is used.
        /// </summary>
        public static readonly DependencyProperty unitID_ =
            DependencyProperty.Register("UnitID", typeof(string),
                                                   typeof(UnitStateConfigurationRm),
                                                   new FrameworkPropertyMetadata("-1",
                                                     new PropertyChangedCallback(OnPropertyChanged)));

        // The .NET Property wrapper
        public string UnitID
        {
            get { return (string)GetValue(unitID_); }
            set { SetValue(unitID_, value); }
        }

        /// <summary>
        /// Set once on load and again on each language change, and raises a notice every time so
        /// the header re-reads its text.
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
            // Text in UnitID that is not an integer makes int.Parse throw, and nothing here
            // catches it.
            var unitId = int.Parse(UnitID);
            // The data object is replaced before the handler moves, so both the -= and the += act
            // on the new object. Removing first keeps a single subscription if the manager hands
            // back the same object on a later load.
            UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            // The rows are built before the handler is attached, so DataChange never walks a list
            // that has not been set.
            DataList = buildDataList(unitId);
            UnitStateFaultData.PropertyChanged -= this.DataChange;
            UnitStateFaultData.PropertyChanged += this.DataChange;
            HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Rm_Configuration_Title;
            // DataList raises no notice of its own, so it is raised by hand here. DataContext is
            // set last so that the bindings see the finished rows and header.
            NotifyPropertyChanged("DataList");
            DataContext = this;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (UnitStateFaultData != null)
            {
                UnitStateFaultData.PropertyChanged -= this.DataChange;
            }
        }

        /// <summary>
        /// A change to the configured or current RM type lists, or to the extension counts,
        /// refreshes the value columns of every row. A language change also resets the header and
        /// refreshes the Item column. Names are compared as literal strings.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RmTypeList" ||
                e.PropertyName == "RmExtCntCurrentList" ||
                e.PropertyName == "RmTypeCurrentList" ||
                e.PropertyName == "RmExtCntCurrentList" )
            {
                foreach (var data in DataList)
                {
                    data.updateAllProperty(false);
                }
            }
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Rm_Configuration_Title;
                foreach (var data in DataList)
                {
                    data.updateAllProperty(true);
                }
            }
        }

        /// <summary>
        /// Removes the handler as a last step. Any exception is swallowed, for example the
        /// NullReferenceException when the control never loaded and UnitStateFaultData is null.
        /// </summary>
        ~UnitStateConfigurationRm()
        {
            try
            {
                UnitStateFaultData.PropertyChanged -= this.DataChange;
            }
            catch (Exception ) { }
        }

        public UnitStateConfigurationRm()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// The row count comes from the number of configured RM types: eight entries give rows rm1
        /// to rm8, two give rm1 and rm2, and any other count, including zero, gives an empty table.
        /// Rows are built only at load, so a later change in the list length adds or removes no
        /// rows. The rows read UnitStateFaultData, which OnLoaded sets before calling this.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            ObservableCollection<DataSource> result = new ObservableCollection<DataSource>();
            var rmCount = UnitStateFaultData.SettingUnit.RmTypeList.Count();
            if (rmCount == 8)
            {

                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm1,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm2,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm3,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm4,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm5,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm6,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm7,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm8,
                    UnitStateFaultData = UnitStateFaultData,
                });
            }
            else if (rmCount == 2)
            {
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm1,
                    UnitStateFaultData = UnitStateFaultData,
                });
                result.Add(new DataSource
                {
                    ItemType = UnitStateConst.Rm.ItemType.rm2,
                    UnitStateFaultData = UnitStateFaultData,
                });
            }
            return result;
        }

        /// <summary>
        /// Turns rm1 to rm8 into positions 0 to 7 of the per-slot lists, so rm7 reads element 6 of
        /// the type, extension count and current lists. Any other value gives -1, and a list lookup
        /// with -1 throws.
        /// </summary>
        private static int getIndex( UnitStateConst.Rm.ItemType type )
        {
            var result = -1;
            switch( type )
            {
                case UnitStateConst.Rm.ItemType.rm1:
                    result = 0;
                    break;
                case UnitStateConst.Rm.ItemType.rm2:
                    result = 1;
                    break;
                case UnitStateConst.Rm.ItemType.rm3:
                    result = 2;
                    break;
                case UnitStateConst.Rm.ItemType.rm4:
                    result = 3;
                    break;
                case UnitStateConst.Rm.ItemType.rm5:
                    result = 4;
                    break;
                case UnitStateConst.Rm.ItemType.rm6:
                    result = 5;
                    break;
                case UnitStateConst.Rm.ItemType.rm7:
                    result = 6;
                    break;
                case UnitStateConst.Rm.ItemType.rm8:
                    result = 7;
                    break;
            }
            return result;
        }

        /// <summary>
        /// One row of the table. It stores only its slot and a reference to the shared data and
        /// recomputes every column on each read, so raising a property name is enough to refresh
        /// it.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {

            public UnitStateConst.Rm.ItemType ItemType { get; set; }
            public UnitStateFaultData UnitStateFaultData { get; set; }
            public string Item
            {
                get
                {
                    return UnitStateConst.Rm.getString(ItemType);
                }
            }

            /// <summary>
            /// Builds the slot's type name. For any type other than RM500 whose extension count is
            /// above zero, it appends " + " followed by the EXT text and the count, so a count of 2
            /// ends the text with the EXT text and "2". The count comes from
            /// SettingUnit.RmExtCntCurrentList at the same index as the type. There is no try
            /// block, so a short list or an index of -1 throws to the caller.
            /// </summary>
            public string Configuration
            {
                get
                {
                    var id = getIndex( ItemType );
                    RmType rmType = UnitStateFaultData.SettingUnit.RmTypeList[id];
                    string result = UnitStateConst.RmTypeName(rmType);
                    if (rmType != RmType.RM500 && UnitStateFaultData.SettingUnit.RmExtCntCurrentList[id] > 0)
                    {
                        result += string.Format(" + {0}{1}", ResourceServiceLib.Properties.Resources.UiCommon_EXT, UnitStateFaultData.SettingUnit.RmExtCntCurrentList[id]);
                    }
                    return result;
                }
            }

            /// <summary>
            /// Uses the same format as Configuration, so the two strings match exactly when type
            /// and extension count agree. When no current type list has been reported, or reading
            /// it throws, the text is None. A missing extension count list only drops the suffix.
            /// </summary>
            public string Current
            {
                get
                {
                    string result = null;
                    try
                    {
                        if (UnitStateFaultData.RmTypeCurrentList == null)
                        {
                            result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_None;
                        }
                        else
                        {
                            var id = getIndex(ItemType);
                            RmType rmType = UnitStateFaultData.RmTypeCurrentList[id];
                            result = UnitStateConst.RmTypeName(rmType);
                            if (rmType != RmType.RM500 && UnitStateFaultData.RmExtCntCurrentList != null && UnitStateFaultData.RmExtCntCurrentList[id] > 0)
                            {
                                result += string.Format(" + {0}{1}", ResourceServiceLib.Properties.Resources.UiCommon_EXT, UnitStateFaultData.RmExtCntCurrentList[id]);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_None;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Compares the full display strings, so an extension count that differs while the type
            /// matches still shows Difference. Reading Status calls UpdateStatusOK, so StatusOK
            /// changes only when a binding reads Status.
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

            /// <summary>
            /// Only rows rm7 and rm8 can be disabled. rm7 turns off when isolator entry 0 is
            /// VX3000IM, and rm8 when entry 1 is; every other row returns true. IsEnable is not
            /// among the names updateAllProperty raises, so bindings do not re-read it when the
            /// data changes.
            /// </summary>
            public bool IsEnable
            {
                get
                {
                    bool ret = true;
                    switch (ItemType)
                    {
                        case UnitStateConst.Rm.ItemType.rm7:
                            {
                                ret = UnitStateFaultData.SettingUnit.IsolatorTypeList[0] != RmType.VX3000IM;
                            }
                            break;
                        case UnitStateConst.Rm.ItemType.rm8:
                            {
                                ret = UnitStateFaultData.SettingUnit.IsolatorTypeList[1] != RmType.VX3000IM;
                            }
                            break;
                    }

                    return ret;
                }
            }

            /// <summary>
            /// Raises a single name, for a caller that knows which column changed.
            /// </summary>
            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }

            /// <summary>
            /// Item is raised only for a language change, because its text depends only on the slot
            /// and the language. The value columns are raised every time.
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
