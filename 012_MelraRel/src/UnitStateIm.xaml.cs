/*
 * Shows a two-row failure table for isolator slots, with each slot's configured use, an
 * error-driven status and a detail action. When the loaded handler runs, it parses the unit
 * number, fetches that unit's shared fault data, builds one row per slot over that object,
 * subscribes to its change events and sets itself as DataContext. A change to ImErrorStateList
 * makes every row re-raise its values, and a language change also refreshes the header and the row
 * labels. Releasing the mouse on a selected row opens a non-modal UnitStateImDetail window owned
 * by the window that hosts this control. That window's Closing event re-enables the owner and
 * clears the stored reference.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ResourceService = ResourceServiceLib.Properties;

namespace MelraRel
{
    public partial class UnitStateIm : System.Windows.Controls.UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Backing field for HeaderTitle; it stays null until the loaded handler sets the failure
        /// header.
        /// </summary>
        private string HeaderTitle_ = null;

        /// <summary>
        /// Holds the most recently opened detail window; each new click overwrites it, so only that
        /// window is tracked.
        /// </summary>
        private Window _showWindow = null;

        /// <summary>
        /// Set by Dispose(bool) so that its unsubscribe step runs at most once per instance.
        /// </summary>
        private bool disposedValue;

        public UnitStateIm()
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
                            DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateIm), new FrameworkPropertyMetadata("-1"));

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
            // Reflection turns the running accessor's name "set_HeaderTitle" into the notified
            // name "HeaderTitle".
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
            // This is fetched before the rows are built, because each row stores this reference
            // when it is created.
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = buildDataList(unitId);
            // The subscription is made only after DataList exists, so DataChange always has rows
            // to refresh.
            this.UnitStateFaultData.PropertyChanged += DataChange;

            HeaderTitle = ResourceService.Resources.UiUnitStatus_Header_IsolatorFailure;
            // DataList raises nothing by itself, so its change is announced here before
            // DataContext is set.
            this.NotifyPropertyChanged("DataList");
            this.DataContext = this;
        }

        /// <summary>
        /// Unlike the configuration views, only ImErrorStateList and the language name trigger a
        /// refresh here.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // Relative Data Change
            if (e.PropertyName == "ImErrorStateList")
            {
                foreach (var data in DataList)
                {
                    // Re-raises Configuration, Status and DetailVisible for each row.
                    data.updateAllProperty();
                }
            }
            //言語
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                // The resource is read again so that the header text follows the current language.
                HeaderTitle = ResourceService.Resources.UiUnitStatus_Header_IsolatorFailure;
                foreach (var data in DataList)
                {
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
            // Rows 0 and 1 stand for the two isolator slots; unitId is not used when building
            // them.
            var list = new ObservableCollection<DataSource>()
            {
                new DataSource { ID = 0, UnitStateFaultData = this.UnitStateFaultData},
                new DataSource { ID = 1, UnitStateFaultData = this.UnitStateFaultData}
            };

            return list;
        }

        /// <summary>
        /// Event MouseUp 
        /// Open the [ImDetail] dialog
        /// </summary>
        private void click_up(object sender, MouseButtonEventArgs e)
        {
            // The "as" cast gives null when nothing is selected or the selection is not a row, and
            // the click is then ignored.
            var data = GridPanel.SelectedItem as DataSource;
            if (data == null)
            {
                return;
            }

            // The detail view receives the setting unit's number and the row's ID, not its
            // SettingID.
            Window win = new Window()
            {
                Title = ResourceService.Resources.ApplicationName,
                Content = new UnitStateImDetail() { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString(), ImID = data.ID.ToString() }
            };

            UnitStateLayoutUtil.setCommonWindow(UnitStateLayoutUtil.eLayoutType.oneColumn, win);

            show(win);
        }

        /// <summary>
        /// Show Dialog
        /// </summary>
        /// <param name="w"></param>
        private void show(Window w)
        {
            if (w != null)
            {
                _showWindow = w;
                // Window.GetWindow returns the window that hosts this control, which becomes the
                // owner of the detail window.
                Window owner = Window.GetWindow(this);
                w.Owner = owner;

                // The Closing hook lets closing_Window clean up the stored reference and the owner
                // state.
                w.Closing += new CancelEventHandler(closing_Window);
                // Show returns at once, so the detail window is non-modal and more can be opened.
                w.Show();
            }
        }

        /// <summary>
        /// Close event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Agrs</param>
        private void closing_Window(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Works on the stored _showWindow rather than on sender.
            if (_showWindow != null)
            {
                // The owner is set to enabled whatever its state was before.
                _showWindow.Owner.IsEnabled = true;
                // Detaches the handler so that the closed window no longer refers back to this
                // control.
                _showWindow.Closing -= closing_Window;
                _showWindow = null;
            }
        }

        // ------------------------------------------
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                // Raised only when at least one handler is attached.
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
                    // Detaches the handler attached by the loaded handler.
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
            /// 設定情報のアイソレータ ID。
            /// </summary>
            public ushort SettingID { get { return (ushort)(AppConst.ImRangeStart + ID); } }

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
                    // The slot number is appended to the localized label; for example, ID 0 gives
                    // the label text followed by " 0".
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
                    try
                    {
                        // Looks up the setting entry at SettingID, the row ID offset by
                        // ImRangeStart; for example, row 1 reads index ImRangeStart + 1 of
                        // Im.Item1.
                        if (UnitStateFaultData.SettingUnit.SettingSv.Im.Item1[SettingID])
                        {
                            return ResourceService.Resources.UiUnitStatus_Configuration_Used;
                        }
                    }
                    catch { }

                    // Also returned when the lookup throws, for example when an index is out of
                    // range.
                    return ResourceService.Resources.UiUnitStatus_Configuration_Unused;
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
                    // Gives a blank status when failure checking is off or the slot is unused,
                    // otherwise Normal; Configuration is recomputed here and matched against the
                    // same resource it returns.
                    if (!UnitStateFaultData.FailureCheck
                        || Configuration == ResourceService.Resources.UiUnitStatus_Configuration_Unused)
                    {
                        result = ResourceService.Resources.UiUnitStatus_Status_Blank;
                    }
                    else
                    {
                        result = ResourceService.Resources.UiUnitStatus_Status_Normal;
                    }

                    // This check runs last and overrides the result above, so even a blank slot
                    // shows error when its entry is not none.
                    if (UnitStateFaultData.ImErrorStateList[(int)ID] != UnitStateConst.ImErrorState.none)
                    {
                        result = ResourceService.Resources.UiUnitStatus_Status_error;
                    }

                    // The chosen text is handed to the base class's UpdateStatusOK on every read
                    // of Status.
                    UpdateStatusOK(result);

                    return result;
                }
            }

            /// <summary>
            /// Detailボタン。
            /// </summary>
            public Visibility DetailVisible
            {
                get
                {
                    // The value is constant, yet it is still re-raised by updateAllProperty.
                    return Visibility.Visible;
                }
            }

            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }

            public void updateAllProperty(bool isLanguage = false)
            {
                // Item depends only on the language, so it is re-raised only on that path.
                if(isLanguage)
                {
                    RaisePropertyChanged("Item");
                }
                // This row type has no Current property, so only Configuration, Status and
                // DetailVisible are raised.
                RaisePropertyChanged("Configuration");
                RaisePropertyChanged("Status");
                RaisePropertyChanged("DetailVisible");
            }
        }

        #endregion
    }
}
