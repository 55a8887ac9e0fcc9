/*
 * Shows a one-row table that compares the configured presence of a PM with the PM state currently
 * reported, plus a status that also flags PM error states. When the loaded handler runs, it parses
 * the unit number, fetches that unit's shared fault data, builds the single row over that object,
 * subscribes to its change events and sets itself as DataContext. A change to HasPm, PmCurrentList
 * or PmErrorStateList makes the row re-raise its value properties. A language change also
 * refreshes the header and the row label. Unloaded and Dispose both detach the subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using ResourceService = ResourceServiceLib.Properties;

namespace MelraRel
{
    /// <summary>
    /// UnitStateConfigurationPm.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitStateConfigurationPm : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Backing field for HeaderTitle; it stays null until the loaded handler sets the PM title.
        /// </summary>
        private string HeaderTitle_ = null;

        /// <summary>
        /// Set by Dispose(bool) so that its unsubscribe step runs at most once per instance.
        /// </summary>
        private bool disposedValue;

        public UnitStateConfigurationPm()
        {
            InitializeComponent();
            // Detaches DataChange on unload; the null check covers an unload that happens before
            // the fault data was fetched.
            Unloaded += (s, e) =>
            {
                if (UnitStateFaultData != null)
                    UnitStateFaultData.PropertyChanged -= DataChange;
            };
        }

        #region External Property

        /// <summary>
        /// DependencyProperty for UnitID
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty =
                            DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateConfigurationPm), new FrameworkPropertyMetadata("-1"));

        /// <summary>
        /// Text form of the unit number; it must parse as an Int32, and the registered default "-1"
        /// parses to -1.
        /// </summary>
        public string UnitID
        {
            get { return (string)GetValue(UnitIDProperty); }
            set { SetValue(UnitIDProperty, value); }
        }

        public string HeaderTitle
        {
            get { return HeaderTitle_; }
            // Because an explicit name is passed, the [CallerMemberName] default is not used;
            // reflection turns "set_HeaderTitle" into "HeaderTitle".
            set { HeaderTitle_ = value; NotifyPropertyChanged(MethodInfo.GetCurrentMethod().Name.Replace("set_", "")); }
        }

        /// <summary>
        /// UnitStateFaultData
        /// </summary>
        public UnitStateFaultData UnitStateFaultData { get; set; }

        /// <summary>
        /// DataList
        /// </summary>
        public ObservableCollection<DataSource> DataList { get; set; }
        #endregion

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            //Common Setting
            UnitStateConst.WindowSetting.init(GridPanel);

            // Int32.Parse throws FormatException or OverflowException if UnitID is not an integer
            // in the Int32 range.
            int unitId = Int32.Parse(this.UnitID);
            // This is fetched before the row is built, because the row stores this reference when
            // it is created.
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = buildDataList(unitId);
            // The subscription is made only after DataList exists, so DataChange always has the
            // row to refresh.
            this.UnitStateFaultData.PropertyChanged += DataChange;

            HeaderTitle = ResourceService.Resources.UiUnitStatus_Pm_Configuration_Title;
            // DataList raises nothing by itself, so bindings learn of the new list through this
            // call before DataContext is set.
            this.NotifyPropertyChanged("DataList");
            this.DataContext = this;
        }

        /// <summary>
        /// Only the three PM-related names and the language name cause a refresh; every other name
        /// raised by the fault data is ignored.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // Relative Data Change
            if ((e.PropertyName == "HasPm")
                || (e.PropertyName == "PmCurrentList")
                || (e.PropertyName == "PmErrorStateList"))
            {
                foreach (var data in DataList)
                {
                    // Re-raises Configuration, Current and Status so that bindings read them
                    // again.
                    data.updateAllProperty();
                }
            }
            //言語
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                // The resource is read again so that the header text follows the current language.
                HeaderTitle = ResourceService.Resources.UiUnitStatus_Pm_Configuration_Title;
                foreach (var data in DataList)
                {
                    // Passing true adds Item to the re-raised properties, because its label is
                    // localized.
                    data.updateAllProperty(true);
                }
            }
        }

        /// <summary>
        /// Build DataList
        /// </summary>
        /// <param name="unitId">UnitId</param>
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            // Only one row, with ID 0, is built, so index 0 of PmCurrentList is the only current
            // entry shown.
            var list = new ObservableCollection<DataSource>()
            {
                new DataSource { ID = 0, UnitStateFaultData = this.UnitStateFaultData},
            };

            return list;
        }

        // ------------------------------------------
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When no argument is given, [CallerMemberName] fills in the calling member's name.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        // ------------------------------------------

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaches the handler attached by the loaded handler, so the fault data stops
                    // calling back into this control.
                    this.UnitStateFaultData.PropertyChanged -= DataChange;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Internal Data Source

        /// <summary>
        /// DataSource
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            /// <summary>
            /// ID
            /// </summary>
            public ushort ID { get; set; }

            /// <summary>
            /// UnitStateFaultData
            /// </summary>
            public UnitStateFaultData UnitStateFaultData { get; set; }

            /// <summary>
            /// Item
            /// </summary>
            public string Item
            {
                get
                {
                    // Uses a fixed localized label with no ID appended, since there is only one
                    // row.
                    return UnitStateConst.getItemString(ResourceService.Resources.UiUnitStatus_Vx_Configuration_Item);
                }
            }

            /// <summary>
            /// Configuration
            /// </summary>
            public string Configuration
            {
                // The configured HasPm value goes through the same PmTypeName as the current
                // entry, so Status can compare the two display strings directly.
                get { return UnitStateConst.PmTypeName(UnitStateFaultData.SettingUnit.HasPm); }
            }

            /// <summary>
            /// Current
            /// </summary>
            public string Current
            {
                get
                {
                    // Any exception while reading the current list falls through to the "none"
                    // text.
                    try
                    {
                        // The ID < Count check means an empty list also yields the "none" text.
                        if (UnitStateFaultData.PmCurrentList != null
                            && ID < UnitStateFaultData.PmCurrentList.Count)
                        {
                            return UnitStateConst.PmTypeName(UnitStateFaultData.PmCurrentList[(int)ID]);
                        }
                    }
                    catch { }

                    return ResourceService.Resources.UiUnitStatus_Configuration_None;
                }
            }

            /// <summary>
            /// Status
            /// </summary>
            public string Status
            {
                get
                {
                    string result;
                    // 設定/実機の不一致
                    if (Configuration != Current)
                    {
                        result = ResourceService.Resources.UiUnitStatus_Difference;
                    }
                    else
                    {
                        // エラーあり
                        if (UnitStateFaultData.PmCurrentList != null
                            && ID < UnitStateFaultData.PmCurrentList.Count
                            && UnitStateFaultData.PmCurrentList[(int)ID]
                            && UnitStateFaultData.PmErrorStateList.Any(x => x != UnitStateConst.PmErrorState.none))
                        {
                            result = ResourceService.Resources.UiUnitStatus_Status_PMUnicastError;
                        }
                        else
                        {
                            // Reached when the strings match and no error applies, including when
                            // the current entry is false.
                            result = ResourceService.Resources.UiUnitStatus_Status_correct;
                        }
                    }

                    // The chosen text is handed to the base class's UpdateStatusOK on every read
                    // of Status.
                    UpdateStatusOK(result);

                    return result;
                }
            }

            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }

            public void updateAllProperty(bool isLanguage = false)
            {
                if(isLanguage)
                {
                    // Item depends only on the language, so it is re-raised only on that path.
                    RaisePropertyChanged("Item");
                }
                RaisePropertyChanged("Configuration");
                RaisePropertyChanged("Current");
                RaisePropertyChanged("Status");
            }
        }

        #endregion
    }
}
