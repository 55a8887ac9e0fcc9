/*
 * Shows the system-level fault items of one unit, with one row per UnitStateConst.System.ItemType.
 * It follows the same load, refresh and unload pattern as the amp and RM details, but carries no
 * component number, because every row reads unit-wide state. isError maps each row's item to one
 * SystemErrorState flag, except the sound-data row, which is in error when the chime or syllable
 * error list has any entries. Releasing the mouse over the sound-data row opens a separate
 * UnitStateSound window for the same unit.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelraRel
{
    /// <summary>
    /// UnitStateSystem.xaml の相互作用ロジック（ユニット詳細のシステム行から開く）
    /// </summary>
    public partial class UnitStateSystem : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One grid row. Status and the error test are evaluated on every read from the shared
        /// fault data, so nothing here needs to be kept in sync.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            public UnitStateFaultData UnitStateFaultData { get; set; }
            public UnitStateConst.System.ItemType ItemType { get; set; }

            public string Item
            {
                get { return UnitStateConst.System.getString(ItemType); }
            }

            public string Status
            {
                get
                {
                    // When there is no error, the row shows Normal while FailureCheck is on and
                    // Blank while it is off. An error from isError overrides both.
                    string status = UnitStateFaultData.FailureCheck
                        ? ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal
                        : ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank;
                    if (isError())
                    {
                        status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                    }
                    // The base class receives the final text every time Status is read.
                    UpdateStatusOK(status);
                    return status;
                }
            }

            /// <summary>
            /// updateAllProperty never raises this property, so bindings only see a new value when
            /// they read the property again for some other reason.
            /// </summary>
            public Visibility DetailVisible
            {
                get { return UnitStateConst.System.getVisibility(ItemType); }
            }

            /// <summary>
            /// Each item tests its own SystemErrorState flag, and the flag names do not always
            /// match the item names: dcPower1 tests unitPowerError and settingData tests
            /// settingDataError. An item value that has no case here returns false and shows Normal
            /// or Blank.
            /// </summary>
            private bool isError()
            {
                UnitStateConst.SystemErrorState state = UnitStateFaultData.SystemErrorState;
                switch (ItemType)
                {
                    case UnitStateConst.System.ItemType.connectError:
                        return state.HasFlag(UnitStateConst.SystemErrorState.connectError);
                    case UnitStateConst.System.ItemType.unitInnerError:
                        return state.HasFlag(UnitStateConst.SystemErrorState.unitInnerError);
                    case UnitStateConst.System.ItemType.unitError:
                        return state.HasFlag(UnitStateConst.SystemErrorState.unitError);
                    case UnitStateConst.System.ItemType.settingData:
                        return state.HasFlag(UnitStateConst.SystemErrorState.settingDataError);
                    case UnitStateConst.System.ItemType.soundData:
                        // The "?.Any() == true" form makes a null list count as empty. A non-empty
                        // chime list or a non-empty syllable list is enough to mark the row.
                        return UnitStateFaultData.ChimeErrorStateList?.Any() == true ||
                               UnitStateFaultData.SyllableErrorStateList?.Any() == true;
                    case UnitStateConst.System.ItemType.analogLink:
                        return state.HasFlag(UnitStateConst.SystemErrorState.analogLinkError);
                    case UnitStateConst.System.ItemType.dcPower1:
                        return state.HasFlag(UnitStateConst.SystemErrorState.unitPowerError);
                    case UnitStateConst.System.ItemType.lanConnector1:
                        return state.HasFlag(UnitStateConst.SystemErrorState.lanConnector1Error);
                    case UnitStateConst.System.ItemType.lanConnector2:
                        return state.HasFlag(UnitStateConst.SystemErrorState.lanConnector2Error);
                }
                return false;
            }

            /// <summary>
            /// Item is raised only when the language changes, because the row's ItemType never
            /// changes after OnLoaded creates it.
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
        /// Defaults to "-1" and is parsed with int.Parse in OnLoaded, which throws on text that is
        /// not a number.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty
            = DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateSystem),
                             new FrameworkPropertyMetadata("-1"));
        public string UnitID
        {
            get { return (string)GetValue(UnitIDProperty); }
            set { SetValue(UnitIDProperty, value); }
        }

        private string _headerTitle;
        public string HeaderTitle
        {
            get { return _headerTitle; }
            set { _headerTitle = value; NotifyPropertyChanged(nameof(HeaderTitle)); }
        }

        public UnitStateFaultData UnitStateFaultData { get; set; }
        public ObservableCollection<DataSource> DataList { get; set; }

        public UnitStateSystem()
        {
            InitializeComponent();
            // The shared fault data would otherwise keep this control reachable through its event.
            // The null check covers an unload that happens before any load.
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
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = new ObservableCollection<DataSource>();
            foreach (UnitStateConst.System.ItemType item in Enum.GetValues(typeof(UnitStateConst.System.ItemType)))
            {
                // No ID is set, because these rows read unit-wide state and not one entry of a
                // list.
                DataList.Add(new DataSource { UnitStateFaultData = this.UnitStateFaultData, ItemType = item });
            }
            // The subscription is made after DataList is filled, because DataChange iterates it.
            this.UnitStateFaultData.PropertyChanged += DataChange;
            setHeaderTitle();

            this.NotifyPropertyChanged("DataList");
            this.DataContext = this;
        }

        private void setHeaderTitle()
        {
            // Only the unit name varies. The other two parts are fixed resource texts, which is
            // why a language change rebuilds the header.
            HeaderTitle = UnitStateFaultData.SettingUnit.UnitName + " > "
                        + ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_UnitFailure + " > "
                        + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_system;
        }

        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            bool isLanguage = e.PropertyName == UnitStateFaultData.PropertyNameLanguage;
            if (isLanguage)
            {
                setHeaderTitle();
            }
            // The chime and syllable lists are included because the sound-data row's status
            // depends on them as well as on SystemErrorState.
            if (isLanguage ||
                e.PropertyName == nameof(this.UnitStateFaultData.SystemErrorState) ||
                e.PropertyName == nameof(this.UnitStateFaultData.ChimeErrorStateList) ||
                e.PropertyName == nameof(this.UnitStateFaultData.SyllableErrorStateList) ||
                e.PropertyName == nameof(this.UnitStateFaultData.FailureCheck))
            {
                foreach (var data in this.DataList)
                {
                    data.updateAllProperty(isLanguage);
                }
            }
        }

        ~UnitStateSystem()
        {
            try
            {
                UnitStateFaultData.PropertyChanged -= DataChange;
            }
            catch (Exception) { }
        }

        private void click_up(object sender, MouseButtonEventArgs e)
        {
            DataSource data = GridPanel.SelectedItem as DataSource;
            // With no selection, data is null and data?.ItemType is null, so any row other than
            // sound data, or no row at all, returns here without opening anything.
            if (data?.ItemType != UnitStateConst.System.ItemType.soundData)
            {
                return;
            }
            // A non-modal window owned by the window that hosts this control. Its UnitID comes
            // from the fault data's SettingUnit.UnitId rather than from this control's UnitID
            // property.
            Window w = new Window
            {
                Title = ResourceServiceLib.Properties.Resources.ApplicationName,
                Content = new UnitStateSound { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString() },
                Owner = Window.GetWindow(this)
            };
            // The common layout is applied before Show, so the window opens already sized.
            UnitStateLayoutUtil.setCommonWindow(UnitStateLayoutUtil.eLayoutType.twoColumnLong, w);
            w.Show();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
