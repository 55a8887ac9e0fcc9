/*
 * A WPF user control that shows a fixed table of twelve fault rows for one Im entry of one unit,
 * chosen by the UnitID and ImID string dependency properties. On load it parses both IDs, fetches
 * the unit's UnitStateFaultData from the UnitStateDataManager singleton, subscribes to its
 * PropertyChanged, builds the header text and the row list, and then makes itself the DataContext
 * so bindings see HeaderTitle and DataList. Each row is a nested DataSource that works out its
 * label, configuration and status text each time they are read from the shared UnitStateFaultData.
 * The control stores no row values; it only tells rows to raise change notifications when the
 * fault data reports an ImErrorStateList or language change. The subscription is removed on
 * Unloaded or on Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// UnitStateImDetail.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitStateImDetail : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Default "-1" is what OnLoaded parses if the property is never set. A value that is not
        /// an integer makes int.Parse throw during load.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty
            = DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateImDetail),
                             new FrameworkPropertyMetadata("-1"));

        /// <summary>
        /// Parsed in OnLoaded and again on every language change. The number picks the entry in
        /// ImErrorStateList, offsets SettingID and is appended to the header.
        /// </summary>
        public static readonly DependencyProperty ImIDProperty
            = DependencyProperty.Register("ImID", typeof(string), typeof(UnitStateImDetail),
                             new FrameworkPropertyMetadata("-1"));


        public string UnitID
        {
            get { return (string)GetValue(UnitIDProperty); }
            set { SetValue(UnitIDProperty, value); }
        }

        public string ImID
        {
            get { return (string)GetValue(ImIDProperty); }
            set { SetValue(ImIDProperty, value); }
        }


        private string HeaderTitle_;
        /// <summary>
        /// Raises a notification because it is reassigned after binding, when the language changes.
        /// </summary>
        public string HeaderTitle
        {
            get { return HeaderTitle_; }
            set { HeaderTitle_ = value; NotifyPropertyChanged("HeaderTitle");}
        }

        /// <summary>
        /// Null until OnLoaded assigns it. The same instance is handed to every row, so rows read
        /// its live values.
        /// </summary>
        public UnitStateFaultData UnitStateFaultData { get; set; }

        /// <summary>
        /// Replaced as a whole in OnLoaded. The auto setter does not notify, so OnLoaded raises
        /// "DataList" by hand.
        /// </summary>
        public ObservableCollection<UnitStateImDetail.DataSource> DataList { get; set; }

        public UnitStateImDetail()
        {
            InitializeComponent();
            // The null check covers the property not yet being assigned by OnLoaded. Removing the
            // handler here balances the one OnLoaded adds, so a control that is unloaded and
            // loaded again keeps a single subscription.
            Unloaded += (s, e) =>
            {
                if (UnitStateFaultData != null)
                    UnitStateFaultData.PropertyChanged -= DataChange;
            };
        }

        /// <summary>
        /// Order matters: the fault data is fetched before subscribing to it and before building
        /// rows that hold it, and DataContext is set last, so the first binding pass already sees
        /// the populated list and header.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init(GridPanel);


            // With the default "-1" this yields -1, which is passed on unchanged.
            int unitId = int.Parse(UnitID);
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);

            int imId = int.Parse(ImID);
            this.UnitStateFaultData.PropertyChanged += DataChange;
            // Resource strings are read at call time, so the header follows the current language.
            // For a unit named "U1" and imId 3 it reads "U1 > <failure header> > <item text>3",
            // with no space before the number.
            this.HeaderTitle = UnitStateFaultData.SettingUnit.UnitName + " > "
                            + ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_IsolatorFailure + " > "
                            + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_Isolator + imId;
            DataList = buildDataList(unitId, imId);

            NotifyPropertyChanged("DataList");
            DataContext = this;
        }

        /// <summary>
        /// The two checks are independent. An ImErrorStateList change refreshes each row's
        /// Configuration, Status and DetailVisible, but not Item. A language change rebuilds the
        /// header the same way OnLoaded does and also refreshes Item. Other property names are
        /// ignored.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ImErrorStateList")
            {
                foreach (var data in DataList)
                {
                    data.updateAllProperty();
                }
            }
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                int imId = int.Parse(ImID);
                this.HeaderTitle = UnitStateFaultData.SettingUnit.UnitName + " > "
                                + ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_IsolatorFailure + " > "
                                + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_Isolator + imId;

                foreach (var data in DataList)
                {
                    data.updateAllProperty(isLanguage:true);
                }
            }
        }

        /// <summary>
        /// All twelve rows share the same fault data and ID and differ only in Type. They are
        /// listed in ItemType order, which sets the display order.
        /// </summary>
        private ObservableCollection<UnitStateImDetail.DataSource> buildDataList(int unitId, int imId)
        {
            return new ObservableCollection<UnitStateImDetail.DataSource>()
            {
                new DataSource(){Type = DataSource.ItemType.imConnect               ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imUnitError             ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imInternalCommunicationError     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imInternalPowerError     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imSpLine1Error     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imSpLine2Error     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imSpLine3Error     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imSpLine4Error     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imSpLine5Error     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imSpLine6Error     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imSpLine7Error     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
               ,new DataSource(){Type = DataSource.ItemType.imSpLine8Error     ,UnitStateFaultData=this.UnitStateFaultData, ID=imId}
            };
        }
        /// <summary>
        /// RaisePropertyChanged and UpdateStatusOK come from the UnitStateDataSource base. Every
        /// text property is recomputed on each read, so raising a change is enough to refresh a
        /// row.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            /// <summary>
            /// The eight SpLine members must stay consecutive and in this order, because Item
            /// derives the line number from their distance to imSpLine1Error.
            /// </summary>
            public enum ItemType
            {
                imConnect    //異常接続
               ,imUnitError
               ,imInternalCommunicationError
               ,imInternalPowerError
               ,imSpLine1Error
               ,imSpLine2Error
               ,imSpLine3Error
               ,imSpLine4Error
               ,imSpLine5Error
               ,imSpLine6Error
               ,imSpLine7Error
               ,imSpLine8Error
            }
            public ItemType Type { get; set; }
            public UnitStateFaultData UnitStateFaultData { get; set; }
            public int ID { get; set; }
            /// <summary>
            /// The key into the Im setting table is ImRangeStart plus ID, for example ImRangeStart
            /// + 2 for ID 2. The cast to UInt16 keeps only the low 16 bits of the sum.
            /// </summary>
            public UInt16 SettingID { get { return (UInt16)(AppConst.ImRangeStart + ID); } }

            public string Item
            {
                get
                {
                    switch (Type)
                    {
                        case DataSource.ItemType.imConnect:
                            return ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_AbnormalConnection;
                        case DataSource.ItemType.imUnitError:
                            return ResourceServiceLib.Properties.Resources.UiLog_Function_Model_abnormality;
                        case DataSource.ItemType.imInternalCommunicationError:
                            return ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_InternalCommunicationError;
                        case DataSource.ItemType.imInternalPowerError:
                            return ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_InternalPowerError;
                        case DataSource.ItemType.imSpLine1Error:
                        case DataSource.ItemType.imSpLine2Error:
                        case DataSource.ItemType.imSpLine3Error:
                        case DataSource.ItemType.imSpLine4Error:
                        case DataSource.ItemType.imSpLine5Error:
                        case DataSource.ItemType.imSpLine6Error:
                        case DataSource.ItemType.imSpLine7Error:
                        case DataSource.ItemType.imSpLine8Error:
                            // For imSpLine3Error the arithmetic gives 3 - 0 + 1 counted from the
                            // first SpLine member, that is 3, so the label is the isolator text, a
                            // space, then "3".
                            return ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_IsolatorIsx + " " + ((int)Type - (int)DataSource.ItemType.imSpLine1Error + 1);
                    }
                    // Every enum member is handled above, so this is reached only for a Type value
                    // outside the enum.
                    return string.Empty;
                }
            }

            public string Configuration
            {
                get
                {
                    // Any exception in the lookup chain, such as a null along
                    // SettingUnit.SettingSv.Im or a key not present in Item1, is swallowed and the
                    // row reports Unused. Only a true entry gives Used.
                    try
                    {
                        if (this.UnitStateFaultData.SettingUnit.SettingSv.Im.Item1[SettingID])
                        {
                            return ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                        }
                    }
                    catch
                    { }
                    return ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;
                }
            }

            public string Status
            {
                get 
                {
                    string status;
                    // Starting text: Normal when FailureCheck is on and the row is configured,
                    // otherwise Blank. The Unused check compares display strings, so both sides
                    // come from the same resource lookup.
                    if (this.UnitStateFaultData.FailureCheck && this.Configuration != ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused)
                    {
                        status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal;
                    }
                    else
                    {
                        status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank;
                    }

                    // Indexed by ID, not SettingID. The entry is a flags value, so several errors
                    // can be set at once and each row tests only its own bit.
                    var state = this.UnitStateFaultData.ImErrorStateList[this.ID];
                    switch (Type)
                    {
                        case DataSource.ItemType.imConnect:
                            // The checks run in priority order. If imConnectNon is set it wins
                            // even when imConnectOver or imIdDuplication is also set, so one
                            // message is shown.
                            if (state.HasFlag(UnitStateConst.ImErrorState.imConnectNon))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_RmState_ConnectNon;
                            }
                            else if (state.HasFlag(UnitStateConst.ImErrorState.imConnectOver))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_RmState_ConnectOver;
                            }
                            else if (state.HasFlag(UnitStateConst.ImErrorState.imIdDuplication))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_RmState_IdDuplication;
                            }
                            break;
                        // Each remaining case tests its single matching flag and replaces the
                        // starting text with the error text. When the flag is clear, the Normal or
                        // Blank text chosen above stays.
                        case DataSource.ItemType.imUnitError:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imUnitError))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imInternalCommunicationError:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imInternalCommunicationError))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imInternalPowerError:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imInternalPowerError))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imSpLine1Error:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imSpLine1Error))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imSpLine2Error:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imSpLine2Error))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imSpLine3Error:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imSpLine3Error))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imSpLine4Error:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imSpLine4Error))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imSpLine5Error:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imSpLine5Error))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imSpLine6Error:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imSpLine6Error))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imSpLine7Error:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imSpLine7Error))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case DataSource.ItemType.imSpLine8Error:
                            if (state.HasFlag(UnitStateConst.ImErrorState.imSpLine8Error))
                            {
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                    }
                    // Called on every read of Status with the final text, including the Normal and
                    // Blank cases.
                    UpdateStatusOK(status);
                    return status;
                }
            }
            /// <summary>
            /// Constant, yet still raised in updateAllProperty alongside the other row properties.
            /// </summary>
            public Visibility DetailVisible
            {
                get
                {
                    return Visibility.Visible;
                }
            }

            /// <summary>
            /// Lets outside callers refresh one named row property without refreshing the rest.
            /// </summary>
            public void updateProperty(string propertyName)
            {
                this.RaisePropertyChanged(propertyName);
            }

            /// <summary>
            /// Item changes only with the language, so it is raised only when isLanguage is true.
            /// Configuration, Status and DetailVisible are raised in both cases.
            /// </summary>
            public void updateAllProperty(bool isLanguage = false)
            {
                if (isLanguage)
                {
                    RaisePropertyChanged("Item");
                }
                RaisePropertyChanged("Configuration");
                RaisePropertyChanged("Status");
                RaisePropertyChanged("DetailVisible");
            }
        }

        #region プロパティ変更通知

        // プロパティ変更イベント
        public event PropertyChangedEventHandler PropertyChanged;

        ///プロパティ変更を通知する
        protected void NotifyPropertyChanged(string propertyName = null)
        {
            // A null propertyName, the default, tells WPF bindings that every property on this
            // object may have changed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IDispose
        /// <summary>
        /// Set once the first Dispose completes, so later calls skip the unsubscription.
        /// </summary>
        private bool disposedValue = false;        
        /// <summary>
        /// IDisposableインターフェイスの実装。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Within this class, only Dispose() calls this, and it passes true, so the managed branch
        /// is the one that runs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    //マネージリソースの解放
                    this.UnitStateFaultData.PropertyChanged -= DataChange;
                }
                disposedValue = true;
            }
        }
        #endregion
    }
}
