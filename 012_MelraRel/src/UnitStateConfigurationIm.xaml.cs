/*
 * Shows a two-row table that compares, for each isolator slot, the configured isolator type with
 * the type currently reported and its extension count, plus a match status. When the loaded
 * handler runs, it parses the unit number, fetches that unit's shared fault data, builds one
 * nested DataSource row per slot over that same object, subscribes to its change events and sets
 * itself as its own DataContext. A change to any of the three type lists makes every row re-raise
 * its value properties. A language change also refreshes the header and the row labels. Unloaded
 * and Dispose both detach the subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using ResourceService = ResourceServiceLib.Properties;

namespace MelraRel
{
    public partial class UnitStateConfigurationIm : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Backing field for HeaderTitle; it stays null until the loaded handler assigns the
        /// localized title.
        /// </summary>
        private string HeaderTitle_ = null;

        /// <summary>
        /// Set by Dispose(bool) so that its unsubscribe step runs at most once per instance.
        /// </summary>
        private bool disposedValue;

        public UnitStateConfigurationIm()
        {
            InitializeComponent();
            // Detaches DataChange when the control leaves the visual tree; the null check covers
            // an unload that happens before the loaded handler has fetched the fault data.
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
                            DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateConfigurationIm), new FrameworkPropertyMetadata("-1"));

        /// <summary>
        /// Text form of the unit number; the loaded handler parses it with Int32.Parse, so it must
        /// hold a decimal integer, and the registered default "-1" parses to -1.
        /// </summary>
        public string UnitID
        {
            get { return (string)GetValue(UnitIDProperty); }
            set { SetValue(UnitIDProperty, value); }
        }

        public string HeaderTitle
        {
            get { return HeaderTitle_; }
            // The notified name comes from reflection: the running accessor is "set_HeaderTitle",
            // and removing "set_" leaves "HeaderTitle".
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

            // Int32.Parse throws FormatException for non-numeric text and OverflowException
            // outside the Int32 range.
            int unitId = Int32.Parse(this.UnitID);
            // This must be assigned before buildDataList runs, because each row copies this
            // property's reference at the moment it is built.
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = buildDataList(unitId);
            // The subscription is made only after DataList exists, so DataChange always has rows
            // to iterate.
            this.UnitStateFaultData.PropertyChanged += DataChange;

            HeaderTitle = ResourceService.Resources.UiUnitStatus_Isolator_Configuration_Title;
            // DataList is an auto-property that raises no change event itself, so the change is
            // announced by hand before the control becomes its own DataContext.
            this.NotifyPropertyChanged("DataList");
            this.DataContext = this;
        }

        /// <summary>
        /// Handles names raised by the shared fault data; any name other than the three type lists
        /// or the language name is ignored.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // Relative Data Change
            if ((e.PropertyName == "IsolatorTypeList")
                || (e.PropertyName == "ImTypeCurrentList")
                || (e.PropertyName == "ImExtCntCurrentList"))
            {
                // Each row re-raises Configuration, Current and Status so that bindings read them
                // again from the fault data.
                foreach (var data in DataList)
                {
                    data.updateAllProperty();
                }
            }
            //言語
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                // The resource string is read again so that the header follows the newly selected
                // language.
                HeaderTitle = ResourceService.Resources.UiUnitStatus_Isolator_Configuration_Title;
                foreach (var data in DataList)
                {
                    // Passing true also re-raises Item, whose text is built from a localized
                    // resource.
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
            // Rows 0 and 1 index the per-slot lists in the fault data; unitId is not used when
            // building them.
            var list = new ObservableCollection<DataSource>()
            {
                new DataSource { ID = 0, UnitStateFaultData = this.UnitStateFaultData},
                new DataSource { ID = 1, UnitStateFaultData = this.UnitStateFaultData}
            };

            return list;
        }

        // ------------------------------------------
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName = null)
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
                    // Removes the handler attached by the loaded handler, so the fault data stops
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
                    // The slot number is appended to the localized label before formatting; for
                    // example, ID 1 gives the label text followed by " 1".
                    return UnitStateConst.getItemString(ResourceService.Resources.UiUnitStatus_Item_Isolator + " " + ID);
                }
            }

            /// <summary>
            /// Configuration
            /// </summary>
            public string Configuration
            {
                get
                { 
                    // Reads this slot's configured type by indexing IsolatorTypeList with the row
                    // ID.
                    return UnitStateConst.RmTypeName(UnitStateFaultData.SettingUnit.IsolatorTypeList[(int)ID]); 
                }
            }

            /// <summary>
            /// Current
            /// </summary>
            public string Current
            {
                get
                {
                    // Any exception while reading the current lists, such as an index past their
                    // end, falls through to the "none" text.
                    try
                    {
                        if (UnitStateFaultData.ImTypeCurrentList != null)
                        {
                            string result = UnitStateConst.RmTypeName(UnitStateFaultData.ImTypeCurrentList[(int)ID]);

                            // The extension count is appended only when it is positive; for
                            // example, a count of 2 gives the type name, " + ", the EXT label and
                            // "2".
                            if (UnitStateFaultData.ImExtCntCurrentList != null
                                && 0 < UnitStateFaultData.ImExtCntCurrentList[(int)ID])
                            {
                                result += " + " + String.Format("{0}{1}", ResourceService.Resources.UiCommon_EXT, UnitStateFaultData.ImExtCntCurrentList[(int)ID]);
                            }

                            return result;
                        }
                    }
                    catch { }

                    // Also returned when ImTypeCurrentList is null, that is, before any current
                    // data has been reported.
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
                    // The two display strings are compared, not the raw values, so a slot with a
                    // positive extension count carries a suffix in Current and reports Difference
                    // against a Configuration that holds only the type name.
                    string result = Configuration == Current
                                                   ? ResourceService.Resources.UiUnitStatus_Status_correct
                                                   : ResourceService.Resources.UiUnitStatus_Difference;

                    // The chosen text is handed to the base class's UpdateStatusOK on every read
                    // of Status.
                    UpdateStatusOK(result);

                    return result;
                }
            }
            /// <summary>
            /// Is Enable
            /// </summary>
            public bool IsEnable
            {
                get
                {
                    // True only when this slot's configured type is VX3000IM.
                    return UnitStateFaultData.SettingUnit.IsolatorTypeList[(int)ID] == XDocMan.RmType.VX3000IM;
                }
            }

            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }

            public void updateAllProperty(bool isLanguage = false)
            {
                // Item changes only when the language changes, so it is re-raised only on that
                // path.
                if (isLanguage)
                {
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
