/*
 * Searches the network for devices, lets the user tick the ones to read, fetches each ticked
 * VX-3000F unit's configuration, and turns the replies into a new system XML document that
 * replaces the current one. The constructor runs the search right away, so RegistUnitList is
 * filled before the window is used. start_Click fills receiveData_ and _remoteSettingList.
 * receiveDataLoad needs both: it checks the IDs, asks for SS, PM and CT assignments in dialogs,
 * and builds unit, amplifier, RM and IM elements. It collects any automatic corrections as Message
 * flags and hands the result to DoReflect. SimpleMode narrows the list to VX-3000F rows, skips the
 * PM/CT dialogs and the save prompt, and turns some cases into flags instead of dialogs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;
using ClassLibrary;
using DataClass;
using DataClass.vxd;
using ResourceServiceLib.Properties;
using MireDor.Model;
using MireDor.Resource;
using MireDor.View;
using MireDor.ViewModel;
using MelraRel.Remote;
using static MelraRel.Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd;
using static MelraRel.Remote.Data.CmdBuilder.GetRmConfig.ReceiveCmd;
using MelraRel.Remote.Unit;
using MelraRel.Remote.Windows;
using static MelraRel.Remote.Windows.RemoteConst;

namespace MelraRel
{
    public partial class ReceiveConfigurationSetting : Window, INotifyPropertyChanged
    {
        enum eCheckType
        {
            none = 0,
            checke,
            uncheck,
        }

        /// <summary>
        /// Per-unit results of the last receive. It stays null until a receive returns at least one
        /// unit with IsGet, and it is reset to null when a new receive starts or throws.
        /// IsReceiveComp and receiveDataLoad both read it.
        /// </summary>
        protected List<RemoteUnit.ReceiveConfigurationData> receiveData_;

        /// <summary>
        /// simpleMode is stored before detection_Click runs, because CreateRegistUnitList reads it
        /// while building the first list.
        /// </summary>
        public ReceiveConfigurationSetting(bool simpleMode = false)
        {
            InitializeComponent();
            // Bindings in the window resolve against this instance, so RegistUnitList,
            // isEnableReceiveStart and IsReceiveComp must raise PropertyChanged themselves for the
            // view to update.
            DataContext = this;

            SimpleMode = simpleMode;
            // Default handler for the finished document; the public setter lets a caller swap it
            // out after construction and before OK is pressed.
            DoReflect = DoReceivedDataReflectDefault;

            // Running the search here means the window opens with the device list and the
            // found-count text already set, or with an error box already shown.
            detection_Click();
        }

        #region 登録可能機器一覧用オブジェクト

        /// <summary>
        /// One row of the device list. Every setter returns early when the value is unchanged, so a
        /// bound checkbox writing back the same value raises no extra change event.
        /// </summary>
        public class RegistUnit : INotifyPropertyChanged
        {
            private bool _isChecked;
            public bool IsChecked
            {
                get { return _isChecked; }
                set
                {
                    if (_isChecked == value) return;
                    _isChecked = value;
                    OnPropertyChanged(nameof(IsChecked));
                }
            }

            private string _id;
            public string Id
            {
                get { return _id; }
                set
                {
                    if (_id == value) return;
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }

            private string _name;
            public string Name
            {
                get { return _name; }
                set
                {
                    if (_name == value) return;
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }

            private string _ipAddress;
            public string IPAddress
            {
                get { return _ipAddress; }
                set
                {
                    if (_ipAddress == value) return;
                    _ipAddress = value;
                    OnPropertyChanged(nameof(IPAddress));
                }
            }

            private string _subnet;
            public string Subnet
            {
                get { return _subnet; }
                set
                {
                    if (_subnet == value) return;
                    _subnet = value;
                    OnPropertyChanged(nameof(Subnet));
                }
            }

            private string _gateWay;
            public string GateWay
            {
                get { return _gateWay; }
                set
                {
                    if (_gateWay == value) return;
                    _gateWay = value;
                    OnPropertyChanged(nameof(GateWay));
                }
            }

            private string _systemName;
            public string SystemName
            {
                get { return _systemName; }
                set
                {
                    if (_systemName == value) return;
                    _systemName = value;
                    OnPropertyChanged(nameof(SystemName));
                }
            }

            private string MacAddress_;
            public string MacAddress
            {
                get { return MacAddress_; }
                set
                {
                    if (value != MacAddress_)
                    {
                        MacAddress_ = value;
                        OnPropertyChanged(nameof(MacAddress));
                    }
                }
            }

            /// <summary>
            /// True when Name equals one of the three VX-3000F model-name resources. Only such rows
            /// are sent for a receive, and only they enable the start action.
            /// </summary>
            public bool IsVx3000F => Name == ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3004F || Name == ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3008F || Name == ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3016F;

            /// <summary>
            /// Ticked rows for which this is true are handed to the PM assignment dialog in
            /// receiveDataLoad.
            /// </summary>
            public bool IsVx3000PM => Name == ResourceServiceLib.Properties.Resources.UiEqu_VX3000PM;

            /// <summary>
            /// Ticked rows for which this is true are handed to the CT assignment dialog in
            /// receiveDataLoad.
            /// </summary>
            public bool IsVx3000CT => Name == ResourceServiceLib.Properties.Resources.UiEqu_VX3000CT;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The handler is copied to a local so it cannot become null between the check and the
            /// call.
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        #endregion 登録可能機器一覧用オブジェクト

        #region 実機から読み出した機器名、IPアドレスの一覧表

        /// <summary>
        /// Null until a search finds at least one device, then replaced as a whole. The auto setter
        /// raises nothing, so detection_Click raises the change event itself.
        /// </summary>
        public ObservableCollection<RegistUnit> RegistUnitList { get; set; }

        /// <summary>
        /// True only when getType puts the model name in the TYPE_MELDARIA_EQUIPMENT category.
        /// </summary>
        bool isVXUnit(MELDARIAEquipment data)
        {
            bool ret = false;

            if (MELDARIAEquipment.getType(data.ModelName) == MELDARIAEquipment.EquipmentType.TYPE_MELDARIA_EQUIPMENT)
            {
                ret = true;
            }

            return ret;
        }




        /// <summary>
        /// Turns the search results into rows that start out ticked and drops any row whose model
        /// name comes back empty. In SimpleMode it keeps only VX-3000F rows. The rows are ordered
        /// by Id as an integer, with Int32.MaxValue passed to StringToInt as the fallback.
        /// </summary>
        private ObservableCollection<RegistUnit> CreateRegistUnitList(ObservableCollection<MELDARIAEquipment> meldariaEquipmentList)
        {
            var sampleData = meldariaEquipmentList.Select(
                    x => new RegistUnit()
                    {
                        IsChecked = true,
                        Id = MELDARIAEquipment.getId(x.ModelName),
                        Name = MELDARIAEquipment.getModelName(x.ModelName),
                        IPAddress = x.IpAddress,
                        Subnet = x.SubnetMask,
                        GateWay = x.DefaultGateway,
                        SystemName = x.SystemName,
                        MacAddress = x.MacAddress
                    }
                ).Where(x => !String.IsNullOrEmpty(x.Name));

            // The query is lazy, so both filters and the sort run once, when the
            // ObservableCollection on the next line enumerates it.
            sampleData = SimpleMode ? sampleData.Where(x => x.IsVx3000F) : sampleData;

            // Example: Ids "2", "0", "10" come out as 0, 2, 10, not in string order. OrderBy is
            // stable, so rows with equal Ids keep their search order.
            return new ObservableCollection<RegistUnit>(sampleData.OrderBy(x => XDocMan.StringToInt(x.Id, Int32.MaxValue)));
        }

        #endregion 実機から読み出した機器名、IPアドレスの一覧表

        #region イベント


        /// <summary>
        /// Checks the source IP, runs the search in a progress dialog, saves the chosen source
        /// address, and rebuilds the list. A null check result only shows an error and then the
        /// search still runs. An empty result keeps any earlier list.
        /// </summary>
        private void detection_Click()
        {
            MainViewModel viewModel = new MainViewModel();
            DialogIPAddressSelection dialogIPAddressSelection = new DialogIPAddressSelection(viewModel);

            // Three outcomes: null shows an error, true shows the address selection dialog, and
            // false goes straight to the search.
            Nullable<bool> resultSourceIpAddressSelection = dialogIPAddressSelection.viewModel.IsNecessary_SourceIPAddressSelection(PcDataSetting.Instance.SourceIPAddress);
            if (!resultSourceIpAddressSelection.HasValue)
            {
                MessageBox.Show(this, new MireDor.Resource.Language().Error_IpAddressNotFound, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The check is repeated on the same address, and the dialog is shown only when
                // this second call returns true.
                resultSourceIpAddressSelection = dialogIPAddressSelection.viewModel.IsNecessary_SourceIPAddressSelection(PcDataSetting.Instance.SourceIPAddress);
                if (resultSourceIpAddressSelection == true)
                {
                    dialogIPAddressSelection.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dialogIPAddressSelection.ShowDialog();
                }
            }

            // CommandSearch starts before the modal progress dialog opens; the results are read
            // from progressViewModel once the dialog has closed.
            ProgressViewModel progressViewModel = new ProgressViewModel(viewModel, ProgressViewModel.SendActions.SendAction_Search);
            progressViewModel.CommandSearch();
            MireDor.View.DialogProgress dialog_ = new MireDor.View.DialogProgress(progressViewModel, "search");
            dialog_.ShowDialog();
            // Whatever path was taken above, the view model's selected address is written back to
            // the shared settings and used as the source address next time.
            PcDataSetting.Instance.SourceIPAddress = viewModel.selectedIPv4Address;

            ObservableCollection<MELDARIAEquipment> searchResult = progressViewModel.MELDARIAEquipments;
            // No results leaves RegistUnitList as it was (null on the first run) and shows the
            // common connection error.
            if (null == searchResult || progressViewModel.MELDARIAEquipments.Count == 0)
            {
                MessageBox.Show(this, ResourceServiceLib.Properties.Resources.Message_Network_ConnectErrCommon, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                this.RegistUnitList = this.CreateRegistUnitList(searchResult);
                // Raised directly because the property's auto setter does not notify, and the grid
                // binds to it.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RegistUnitList"));
            }

            // The label shows the row count after filtering, so in SimpleMode it counts only
            // VX-3000F rows; with no list it shows 0.
            if (RegistUnitList != null)
            {
                textBlock_DetectionMessage.Text = new MireDor.Resource.Language().Dialog_NumberOfFoundEquipments + RegistUnitList.Count().ToString();
            }
            else
            {
                textBlock_DetectionMessage.Text = new MireDor.Resource.Language().Dialog_NumberOfFoundEquipments + "0";
            }
        }

        #region CheckBtn操作

        /// <summary>
        /// Keeps at most one ticked row per non-empty Id. Ticking a row unticks every other row
        /// with the same Id. Example: rows A and B both have Id "3" and A is ticked; ticking B
        /// unticks A. Rows with an empty Id are never unticked this way.
        /// </summary>
        private void target_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            object obj = e.Source == null ? null : ((FrameworkElement)e.Source).DataContext;
            RegistUnit checkObj = obj as RegistUnit;
            var id = checkObj.Id;
            RegistUnitList
                .Where(data => !string.IsNullOrEmpty(data.Id) && data.Id == id && data != checkObj)
                .ToList().ForEach(p => { p.IsChecked = false; });
            // Sets the ticked row again after the loop; the setter does nothing when it is already
            // true.
            checkObj.IsChecked = true;
            OnPropertyChanged(nameof(this.isEnableReceiveStart));
        }

        /// <summary>
        /// Unticking needs no clean-up, only a fresh look at whether the start action can run.
        /// </summary>
        private void target_UnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            OnPropertyChanged(nameof(this.isEnableReceiveStart));
        }


        /// <summary>
        /// The VX-3000F settings sent in the last receive. It is set only when that receive got
        /// data, so it always pairs with receiveData_. receiveDataLoad takes each unit's control
        /// IP, subnet and gateway from here by Id.
        /// </summary>
        private List<RemoteUnitSetting> _remoteSettingList = null;
        /// <summary>
        /// 開始ボタン
        /// </summary>
        private void start_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // If maintenance connection is not confirmed, nothing is cleared and the previous
            // receive data stays in place.
            if (!ApplicationContext.Instance.MentenaceConnectionComnform())
            {
                return;
            }

            // Cleared first so settings from an earlier receive cannot be paired with data from
            // this one.
            _remoteSettingList = null;
            var toIpConvert = this.RegistUnitList.Where(x => x.IsChecked);
            var remoteSettingList = new List<RemoteUnitSetting>();
            // Only ticked VX-3000F rows are read here; ticked PM and CT rows are used later by the
            // assignment dialogs.
            foreach (var item in toIpConvert.Where(x => x.IsVx3000F))
            {
                remoteSettingList.Add(new RemoteUnitSetting(item.Id, item.Name, item.IPAddress, item.Subnet, item.GateWay, item.SystemName));
            }

            try
            {
                receiveData_ = null;
                // The callback keeps the list only when at least one unit answered. Example: two
                // units, one with IsGet true and one false, sets receiveData_, but IsReceiveComp
                // is then false, so receiveDataLoad returns false.
                UnitManager.Instance.receiveConfig(remoteSettingList,
                    (list) =>
                    {
                        var receiveResultList = list;
                        if (receiveResultList.Any(receiveResult => receiveResult.IsGet))
                        {
                            receiveData_ = receiveResultList;
                            _remoteSettingList = remoteSettingList;
                            OnPropertyChanged(nameof(IsReceiveComp));
                        }
                    });
            }
            catch (Exception ex)
            {
                // A failure is only logged; receiveData_ is null again, which leaves IsReceiveComp
                // true and makes receiveDataLoad stop at the leader-ID check.
                receiveData_ = null;
                Log.DetailLog.Write($"ReceiveConfigurationSetting.start_Click() error. :{ex.ToString()}");
            }
            // Raised on every path so the view re-reads IsReceiveComp after the callback or the
            // exception.
            OnPropertyChanged(nameof(IsReceiveComp));
        }

        /// <summary>
        /// Receives first, then asks whether to save the open file (in SimpleMode the answer is
        /// taken as No). Yes saves, and loads only if the save worked; No loads at once. The window
        /// closes only when the load succeeds, and any other answer leaves it open.
        /// </summary>
        private void ok_click(object sender, RoutedEventArgs e)
        {
            // start_Click does not use its sender or event arguments, so nulls are passed.
            start_Click(null, null);
            ConfirmResult ret;
            if (SimpleMode)
            {
                ret = ConfirmResult.No;
            }
            else
            {
                ret = RemoteConfirmDialog.show(RemoteWindowType.showConfirmReceiveConfigSaveSettingDialog);
            }
            switch (ret)
            {
                case ConfirmResult.Yes:
                    if (ApplicationContext.Instance.SaveVx3(saveAs: false))
                    {
                        if (receiveDataLoad())
                        {
                            this.Close();
                        }
                    }
                    break;
                case ConfirmResult.No:
                    if (receiveDataLoad())
                    {
                        this.Close();
                    }
                    break;
            }
        }

        /// <summary>
        /// Each correction has its own bit (1 is 1 &lt;&lt; 0), so several can be joined with |=
        /// and each checked with HasFlag when the summary message is built.
        /// </summary>
        public enum Message
        {
            None = 0,
            DevicesIdDuplication = 1,
            OnlyOneImValid = 1 << 1,
            ImAndRmCannotCoexist = 1 << 2,
            ImOnRsLinkA = 1 << 3,
            ChangeImRsLinkAToB = 1 << 4,
            UnsupportedDevicesOnRsLink = 1 << 5,
            Vx300loOnAmpSlot2 = 1 << 6,
            NoAmpVxDiscarded = 1 << 7,
            UnsupportedIdOnRsLink = 1 << 8,
            Vx300loOnSlot = 1 << 9
        }

        /// <summary>
        /// The handler gets the finished document, the VXD holding PM/CT data (null when none were
        /// assigned), and the correction flags by ref so it can add its own before the summary is
        /// shown.
        /// </summary>
        public delegate void DoReceivedDataReflect(XDocument doc, VXD vxd, ref Message correct);

        /// <summary>
        /// Returns false when a receive is incomplete, a PM/CT dialog is not confirmed, the user
        /// cancels, or any check or conversion throws (shown in an error box). Otherwise it builds
        /// the document in a fixed order: ID checks, SS/PM/CT assignments, one unit element per
        /// unit in ascending Id, 300LO speaker reset, DoReflect, summary.
        /// </summary>
        private bool receiveDataLoad()
        {
            if (!IsReceiveComp) return false;
            try
            {
                // Collects every automatic correction made below; non-zero flags trigger the
                // summary message after DoReflect has run.
                var correct = Message.None;

                //機器情報
                if (receiveData_?.Any(uc => uc.GetUnitConfig.Id == 0) != true)
                {
                    // Reached when receiveData_ is null or no unit reports Id 0; `!= true` also
                    // sends the null from `?.` into this branch.
                    throw new Exception(ResourceServiceLib.Properties.Resources.UiInvalid_Content_VxLeaderIDError);
                }
                // Each unit Id must lie in [0, VXUnitMax) and appear only once. Example: Ids 0, 1,
                // 1 give Count 3 but 2 distinct values, so this throws.
                if (receiveData_.Any(uc => uc.GetUnitConfig.Id < 0 || AppConst.VXUnitMax <= uc.GetUnitConfig.Id)
                    || receiveData_.Count != receiveData_.Select(uc => uc.GetUnitConfig.Id).Distinct().Count())
                {
                    throw new Exception(ResourceServiceLib.Properties.Resources.UiInvalid_Content_VxIDError);
                }

                // Only RM entries with a known type are range-checked; unknown entries are ignored
                // here and dropped again when the RM elements are built.
                if (receiveData_.Any(uc => uc.GetRmConfig.RmInfoList.Where(rm => rm.RmType != eRmTypeCode.unknown).Any(rm => rm.Id < AppConst.RmMinRangeStart || AppConst.RmMaxRangeEnd < rm.Id)))
                {
                    throw new Exception(ResourceServiceLib.Properties.Resources.UiInvalid_Content_RmIDError);
                }

                // A fresh document is built; nothing from the currently open file is carried over.
                var doc = XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 0, 0, 0);

                VXD simpleVxd = null;

                // Every unit element built below is appended under this UnitConfig node.
                var tagUnitConfig = doc?.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig");
                if (tagUnitConfig == null)
                {
                    // 処理が正常に動く＝ここにくることはありえないので例外が起きても例外メッセージは表示しない
                    throw new Exception();
                }

                // useDefaultFolder is false only when the VX3004F2SSx4Settings option is on and
                // the new document's PowerSupplyVoltage equals PowerSupply100V. It is passed on to
                // unit creation and to DaToABZone.
                var useDefaultFolder = !PcDataSetting.Instance.VX3004F2SSx4Settings || doc.Element("VX3000System")?.Element("SystemPreset")?.Attribute("PowerSupplyVoltage")?.Value != AppConst.PowerSupply100V;

                // extSSMap maps an external unit Id to its VX unit Id; extSSLookup inverts it so
                // each VX unit can list its external units.
                Dictionary<ushort, ushort> extSSMap = null; //<ExtUnitId, VxUnitId>
                ILookup<ushort, ushort> extSSLookup = null;
                // Triggered by a non-leader unit with ConfigCode 2 or 3 and all four amplifier
                // slots unknown. SimpleMode only records a flag; otherwise the user maps those
                // units in the SS dialog.
                if (receiveData_.Any(x => x.GetUnitConfig.Id != 0 && (x.GetUnitConfig.ConfigCode == 2 || x.GetUnitConfig.ConfigCode == 3) && x.GetAmpConfig.AmpType1 == eAmpTypeCode.unknown && x.GetAmpConfig.AmpType2 == eAmpTypeCode.unknown && x.GetAmpConfig.AmpType3 == eAmpTypeCode.unknown && x.GetAmpConfig.AmpType4 == eAmpTypeCode.unknown))
                {
                    if (SimpleMode)
                    {
                        correct |= Message.NoAmpVxDiscarded;
                    }
                    else
                    {
                        MessageBox.Show(
                            ResourceServiceLib.Properties.Resources.UiRvUnit_Msg_SetupSSSetting,
                            ApplicationContext.Instance.ApplicationName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        var dialog = new ReceiveConfigurationSetting_SSSetting
                        {
                            Owner = this,
                            ReceiveData = receiveData_.AsReadOnly()
                        };
                        dialog.ShowDialog();
                        // The dialog may return no map; then both the map and the lookup stay null
                        // and every unit keeps its own Id.
                        extSSMap = dialog.ExtSSMap;
                        extSSLookup = extSSMap?.ToLookup(x => x.Value, x => x.Key);
                    }
                }

                #region PM取得情報（ユーザーが選択したもの）
                // VX unit Id to the PM row chosen for it; stays null in SimpleMode or when no PM
                // row is ticked.
                Dictionary<ushort, RegistUnit> pmMap = null;
                if (!SimpleMode)
                {
                    var systemRelatedDevices = this.RegistUnitList.Where(x => x.IsChecked && x.IsVx3000PM).ToArray();
                    if (systemRelatedDevices.Length > 0)
                    {
                        MessageBox.Show(
                            ResourceServiceLib.Properties.Resources.UiRvUnit_Msg_SetupVx3000Pm,
                            ApplicationContext.Instance.ApplicationName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);

                        using (var d = new ReceiveConfigurationSetting_PmSetting(receiveData_, systemRelatedDevices))
                        {
                            d.Owner = this;
                            // Any result other than true stops the load quietly; the half-built
                            // document is thrown away.
                            if (!(d.ShowDialog() == true)) return false;
                            pmMap = d.PmMap;
                        }
                    }
                }
                #endregion PM取得情報（ユーザーが選択したもの）

                #region CT取得情報（ユーザーが選択したもの）
                Dictionary<ushort, RegistUnit[]> ctMap = null;
                if (!SimpleMode)
                {
                    var systemRelatedDevices = this.RegistUnitList.Where(x => x.IsChecked && x.IsVx3000CT).ToArray();
                    if (systemRelatedDevices.Length > 0)
                    {
                        MessageBox.Show(
                            ResourceServiceLib.Properties.Resources.UiRvUnit_Msg_SetupVx3000Ct,
                            ApplicationContext.Instance.ApplicationName,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);

                        using (var d = new ReceiveConfigurationSetting_CtSetting(receiveData_, systemRelatedDevices))
                        {
                            d.Owner = this;
                            // As with PM, an unconfirmed CT dialog ends the load without a
                            // message.
                            if (!(d.ShowDialog() == true)) return false;
                            ctMap = d.CtMap;
                        }
                    }
                }
                #endregion CT取得情報（ユーザーが選択したもの）

                // Units are handled in ascending Id, so the leader (Id 0) is added to UnitConfig
                // first.
                foreach (var uc in receiveData_.OrderBy(uc => uc.GetUnitConfig?.Id ?? int.MaxValue))
                {
                    XDocMan.UnitType t;
                    // ConfigCode 1, 2 and 3 map to the 3004F, 3008F and 3016F models; any other
                    // code stops the whole load with a model error.
                    switch (uc.GetUnitConfig.ConfigCode)
                    {
                        case 1: t = XDocMan.UnitType.eVX3004F; break;
                        case 2: t = XDocMan.UnitType.eVX3008F; break;
                        case 3: t = XDocMan.UnitType.eVX3016F; break;
                        default: throw new Exception(ResourceServiceLib.Properties.Resources.UiLog_Function_Model_abnormality + " : " + ResourceServiceLib.Properties.Resources.UiInvalid_2stCate_VX3000F);
                    }

                    // Set only when the SS dialog mapped this VX unit as an external unit; the
                    // value is that external Id as text.
                    var extIdText = (extSSMap != null && extSSMap.TryGetValue((ushort)uc.GetUnitConfig.Id, out ushort extUnitId)) ? extUnitId.ToString() : null;

                    var unit = XDocMan.CreateDefaultUnitTag(t, (uint)uc.GetUnitConfig.Id, useDefaultFolder, extIdText);

                    // True when there is no external Id or the new unit element's ID attribute
                    // equals it. The branches below use it to choose between a full set-up and a
                    // reduced one.
                    var id2vxId = extIdText == null || extIdText == unit.Attribute("ID")?.Value;

                    // Matched by Id as a string; with no match the unit keeps the addressing from
                    // CreateDefaultUnitTag.
                    var remoteSetting = _remoteSettingList.Where(setting => setting.Id == uc.GetUnitConfig.Id.ToString()).FirstOrDefault();
                    if (remoteSetting != null)
                    {
                        unit.SetAttributeValue("ControlIp", remoteSetting.IPAddress);
                        unit.SetAttributeValue("Subnet", remoteSetting.Subnet);
                        unit.SetAttributeValue("DefaultGateWay", remoteSetting.GateWay);
                    }

                    #region VX300LOが設置されているスロット
                    // loSlot is the zero-based slot handled specially below: index 2 on a 3008F,
                    // index 1 on a 3016F, and -1 on a 3004F, which no slot index ever equals.
                    int loSlot;
                    switch (t)
                    {
                        case XDocMan.UnitType.eVX3008F:
                            loSlot = 2; break;
                        case XDocMan.UnitType.eVX3016F:
                            loSlot = 1; break;
                        default:
                            loSlot = -1; break;
                    }

                    // The four slot readings in order; slot index i gives DAUnit ID i+1 unless it
                    // is the standby slot.
                    var addReceivedAmps = new[]
                    {
                        uc.GetAmpConfig.AmpType1,
                        uc.GetAmpConfig.AmpType2,
                        uc.GetAmpConfig.AmpType3,
                        uc.GetAmpConfig.AmpType4
                    };
                    for (var i = 0; i < addReceivedAmps.Length; i++)
                    {
                        var model = "";
                        switch (addReceivedAmps[i])
                        {
                            // An empty slot adds no DAUnit element.
                            case eAmpTypeCode.unknown:
                                continue;

                            case eAmpTypeCode.VX_015DA:
                                model = AppConst.AMPModel_015DA;
                                break;

                            case eAmpTypeCode.VX_030DA:
                                model = AppConst.AMPModel_030DA;
                                break;

                            case eAmpTypeCode.VX_050DA:
                                model = AppConst.AMPModel_050DA;
                                break;

                            case eAmpTypeCode.VX_012DA:
                                model = AppConst.AMPModel_012DA;
                                break;

                            case eAmpTypeCode.VX_024DA:
                                model = AppConst.AMPModel_024DA;
                                break;

                            case eAmpTypeCode.VX_036DA:
                                model = AppConst.AMPModel_036DA;
                                break;

                            // In SimpleMode a 300LO is flagged and its model is left empty. A
                            // DAUnit is still added at its slot number unless the slot is the
                            // 3008F loSlot, where the `continue` below skips it.
                            case eAmpTypeCode.VX_300LO:
                                if (SimpleMode)
                                {
                                    correct |= Message.Vx300loOnSlot;
                                }
                                else
                                {
                                    model = AppConst.AMPModel_300LO;
                                }
                                break;

                            default:
                                throw new Exception(ResourceServiceLib.Properties.Resources.UiLog_Function_Model_abnormality + " : " + ResourceServiceLib.Properties.Resources.UiLog_Equipment_Amplifier);
                        }

                        string id;
                        // At loSlot a normal amplifier becomes the standby amplifier. Example: a
                        // 3008F with VX_030DA in AmpType3 (i = 2) gets a DAUnit with StandbyAmpID
                        // and UseStandbyAMP set; the same slot holding a 300LO adds nothing.
                        if (i == loSlot)
                        {
                            if (!string.IsNullOrEmpty(model) && (model != AppConst.AMPModel_300LO))
                            {
                                id = AppConst.StandbyAmpID;
                                unit.SetAttributeValue("UseStandbyAMP", AppConst.Use);
                            }
                            else
                            {
                                if (t == XDocMan.UnitType.eVX3008F)
                                {
                                    // VX-3008FではVX-300LOをAMPスロットに搭載出来ない
                                    continue;
                                }

                                id = (i + 1).ToString();
                            }
                        }
                        else
                        {
                            id = (i + 1).ToString();
                        }

                        // A default DAUnit is created for the chosen ID and its Model is
                        // overwritten with the received type.
                        var ampInfo = DefaultElement.UnitConfig_VX3000Unit_DAUnit(id);
                        ampInfo.SetAttributeValue("Model", model);
                        unit.Add(ampInfo);
                    }
                    #endregion VX300LOが設置されているスロット

                    // On a 3004F each slot drives its own outputs. The AudioOutputs whose IDs
                    // DaToABZone returns for slot a+1 get Use if that slot holds an amplifier, or
                    // UnUse if it is empty.
                    if (t == XDocMan.UnitType.eVX3004F)
                    {
                        var audioOutputs = unit.Elements("AudioOutput");
                        for (var a = 0; a < addReceivedAmps.Length; a++)
                        {
                            var valueSpeakerLineUse = addReceivedAmps[a] == eAmpTypeCode.unknown ? AppConst.UnUse : AppConst.Use;
                            var ampAudioOutputIds = AppConst.DaToABZone(a + 1, useDefaultFolder);
                            foreach (var audioOutput in audioOutputs.Where(x => ampAudioOutputIds.Contains(x.Attribute("ID")?.Value)))
                            {
                                audioOutput.SetAttributeValue("SpeakerLineUse", valueSpeakerLineUse);
                            }
                        }
                    }
                    else if (id2vxId)
                    {
                        //SpeakerLineUseに機器状態を反映
                        var value = unit.XPathSelectElement("./DAUnit[@ID!='0']") == null ? AppConst.UnUse : AppConst.Use;
                        // On the other models, when the unit keeps its own identity, all
                        // AudioOutputs get one value: Use if any DAUnit has an ID other than '0'.
                        foreach (var audioOutput in unit.XPathSelectElements("./AudioOutput"))
                        {
                            audioOutput.SetAttributeValue("SpeakerLineUse", value);
                        }
                    }

                    if (t == XDocMan.UnitType.eVX3008F)
                    {
                        // A 3008F that keeps its own identity gets an AmpScope for itself, then
                        // one for each external unit mapped to it in ascending Id. One that does
                        // not keep it loses the VX-3008F element.
                        var elm2 = unit.Element("VX-3008F");
                        if (elm2 != null)
                        {
                            if (id2vxId)
                            {
                                elm2.Add(DefaultElement.UnitConfig_VX3000Unit_VX3008F_AmpScope(unit.Attribute("ID")?.Value));

                                if (extSSLookup?.Contains((ushort)uc.GetUnitConfig.Id) == true)
                                {
                                    foreach (var extId in extSSLookup[(ushort)uc.GetUnitConfig.Id].OrderBy(x => x))
                                    {
                                        elm2.Add(DefaultElement.UnitConfig_VX3000Unit_VX3008F_AmpScope(extId.ToString()));
                                    }
                                }
                            }
                            else
                            {
                                elm2.Remove();
                            }
                        }
                    }
                    else if (t == XDocMan.UnitType.eVX3016F)
                    {
                        // DAUnit ID "2" on a 3016F comes from loSlot when slot 2 did not hold a
                        // normal amplifier. In that case standby is switched off and 2-bus mode
                        // on, and the VX-3016F element is created if it is missing.
                        var vx3016FExistsLocalId2Value = "2";
                        if (unit.Elements("DAUnit").Any(x => x.Attribute("ID")?.Value == vx3016FExistsLocalId2Value))
                        {
                            var elm2 = unit.Element("VX-3016F");
                            if (elm2 == null)
                            {
                                elm2 = DefaultElement.UnitConfig_VX3000Unit_VX3016F();
                                unit.Add(elm2);
                            }

                            unit.SetAttributeValue("UseStandbyAMP", AppConst.UnUse);
                            elm2.SetAttributeValue("Use2BusMode", AppConst.Use);
                        }
                    }

                    #region RMユニット

                    // RM entries with a known type, grouped by their Id.
                    var rmGroups = uc.GetRmConfig.RmInfoList
                        .Where(x => x.RmType != eRmTypeCode.unknown)
                        .GroupBy(x => x.Id);

                    // Any Id reported more than once sets the duplication flag; the extra entries
                    // are dropped on the next line.
                    if (rmGroups.Any(x => x.Count() > 1))
                    {
                        correct |= Message.DevicesIdDuplication;
                    }

                    // One entry is kept per Id, the one with the lowest RmType value. This List is
                    // what the IM rules below remove from.
                    var rmInfoList = rmGroups.Select(x => x.OrderBy(y => y.RmType).FirstOrDefault()).ToList();

                    // The query is lazy and reads rmInfoList each time; it is reassigned after
                    // removals so the counts below reflect the trimmed list.
                    var imInfoList = rmInfoList.Where(x => x.RmType == eRmTypeCode.VX_3000IM);
                    if (imInfoList.Count() > 0)
                    {
                        //リンク1,2にIMが接続されている場合はRmInfoList削除
                        var expList = rmInfoList.Where(x => x.RmType == eRmTypeCode.VX_3000IM && ((x.Id < AppConst.ImRangeStart) || (AppConst.ImRangeEnd < x.Id))).ToArray();

                        // IMs outside the ImRangeStart..ImRangeEnd range are removed with no
                        // correction flag.
                        if (expList.Count() > 0)
                        {
                            foreach (var item in expList) rmInfoList.Remove(item);
                            imInfoList = rmInfoList.Where(x => x.RmType == eRmTypeCode.VX_3000IM);
                        }

                        #region VX-3016Fの時は削除しない
                        // VX-3016FはIMが２つ共存出来るから例外
                        if (t != XDocMan.UnitType.eVX3016F)
                        {
                            //IMが複数あれば削除
                            if (imInfoList.Count() > 1)
                            {
                                // Outside the 3016F, only the IM with the lowest Id is kept.
                                // Example: IMs with Ids 3 and 7 on a 3004F leave only 3, and
                                // OnlyOneImValid is flagged.
                                var expImInfoList = imInfoList.OrderBy(x => x.Id).Skip(1).ToArray();

                                //削除対象がある場合はメッセージ表示
                                correct |= Message.OnlyOneImValid;

                                foreach (var item in expImInfoList) rmInfoList.Remove(item);
                                imInfoList = rmInfoList.Where(x => x.RmType == eRmTypeCode.VX_3000IM);
                            }
                        }
                        #endregion



                        // rmExist is true when any non-IM entry has LinqNo 1; the two rules below
                        // depend on it.
                        bool rmExist = rmInfoList.Any(x => x.RmType != eRmTypeCode.VX_3000IM && x.LinqNo == 1);

                        if (rmExist)
                        {
                            // IMs that share LinqNo 1 with an RM are removed and
                            // ImAndRmCannotCoexist is flagged.
                            var expIm = rmInfoList.Where(x => x.RmType == eRmTypeCode.VX_3000IM && x.LinqNo == 1).ToArray();

                            //削除対象がある場合はメッセージ表示
                            if (expIm.Count() > 0)
                            {
                                correct |= Message.ImAndRmCannotCoexist;

                                foreach (var item in expIm) rmInfoList.Remove(item);
                            }
                        }

                        // リンクA（リンク1）にIMが接続されている場合はメッセージ表示
                        // IMを含むリストを削除した後なので、残っているリストのリンクが２（リンクB）だった場合は削除対象がないことになる。
                        var expIm2 = rmInfoList.Where(x => x.RmType == eRmTypeCode.VX_3000IM && x.LinqNo != 1).ToArray();

                        // IMs on any other LinqNo are removed when an RM holds LinqNo 1. With no
                        // such RM they are moved to LinqNo 1 instead. Example: a single IM with
                        // LinqNo 0 and no RM becomes LinqNo 1 and is written with RmLink2 below.
                        if (expIm2.Count() > 0)
                        {
                            if (rmExist)
                            {
                                correct |= Message.ImOnRsLinkA;

                                foreach (var item in expIm2) rmInfoList.Remove(item);
                            }
                            else
                            {
                                // IMしかなくて、かつそれがリンクB（リンク2）につながっている状態
                                correct |= Message.ChangeImRsLinkAToB;

                                // リンクをBからAに変更
                                foreach (var item in expIm2)
                                {
                                    item.LinqNo = 1;
                                }
                            }
                        }
                    }
                    #endregion

                    // RM and IM elements are added in ascending Id whatever the order in the
                    // received list.
                    foreach (var rm in rmInfoList.OrderBy(rm => rm.Id))
                    {
                        XElement rmExpansion;
                        switch (rm.RmType)
                        {
                            case eRmTypeCode.RM_300X:
                            case eRmTypeCode.RM_200SF:
                            case eRmTypeCode.RM_500:
                                string rmModel = null;
                                switch (rm.RmType)
                                {
                                    case eRmTypeCode.RM_200SF:
                                        // An external unit count above the model's limit stops the
                                        // whole load with a composition error; nothing is clamped.
                                        if (rm.ExternalUnitCount > (ushort)AppConst.RmExtMaxCount_200SF)
                                        {
                                            throw new Exception(ResourceServiceLib.Properties.Resources.UiLog_Factor_Composition);
                                        }
                                        rmModel = AppConst.RmModel_200SF; break;
                                    case eRmTypeCode.RM_300X:
                                        if (rm.ExternalUnitCount > (ushort)AppConst.RmExtMaxCount_300X)
                                        {
                                            throw new Exception(ResourceServiceLib.Properties.Resources.UiLog_Factor_Composition);
                                        }
                                        rmModel = AppConst.RmModel_300X; break;

                                    case eRmTypeCode.RM_500:
                                        // RM_500 must have an external unit count within
                                        // [MinRmExt_500, MaxRmExt_500], both ends included.
                                        if (rm.ExternalUnitCount < DataConst.MinRmExt_500 || DataConst.MaxRmExt_500 < rm.ExternalUnitCount)
                                        {
                                            throw new Exception(ResourceServiceLib.Properties.Resources.UiLog_Factor_Composition);
                                        }
                                        rmModel = AppConst.RmModel_500;
                                        break;
                                }

                                string rmLink;
                                // LinqNo 0 is written as RmLink1 and LinqNo 1 as RmLink2; any
                                // other value stops the load.
                                switch (rm.LinqNo)
                                {
                                    case 0:
                                        rmLink = AppConst.RmLink1;
                                        break;
                                    case 1:
                                        rmLink = AppConst.RmLink2;
                                        break;
                                    default:
                                        throw new Exception(ResourceServiceLib.Properties.Resources.UiLog_Factor_Composition);
                                }

                                rmExpansion = XDocMan.CreateDefaultRMUnitTag(
                                    model: rmModel,
                                    unitId: uc.GetUnitConfig.Id.ToString(),
                                    rmId: rm.Id.ToString(),
                                    connect: rmLink,
                                    extRmCount: rm.ExternalUnitCount);

                                unit.Add(rmExpansion);
                                break;

                            case eRmTypeCode.VX_3000IM:
                                switch (rm.LinqNo)
                                {
                                    case 0:
                                        rmLink = AppConst.RmLink1;
                                        break;
                                    case 1:
                                        rmLink = AppConst.RmLink2;
                                        break;
                                    default:
                                        throw new Exception(ResourceServiceLib.Properties.Resources.UiLog_Factor_Composition);
                                }

                                // An IM becomes an isolate-unit element under its Id; its link
                                // goes in the ConnecotTo attribute with the same 0/1 mapping as
                                // RMs.
                                rmExpansion = DefaultElement.UnitConfig_VX3000Unit_IsolateUnit(rm.Id.ToString());
                                rmExpansion.SetAttributeValue("ConnecotTo", rmLink);
                                unit.Add(rmExpansion);
                                break;

                            case eRmTypeCode.unknown:
                                continue;

                            default:
                                throw new Exception(ResourceServiceLib.Properties.Resources.UiLog_Function_Model_abnormality + " : " + ResourceServiceLib.Properties.Resources.UiInvalid_2stCate_Remocon);
                        }
                    }

                    // The unit element is appended only after all its DAUnit, output and RM/IM
                    // children are set.
                    tagUnitConfig.Add(unit);

                    // PM addresses go into a VXD created on first use; if that unit has no VX
                    // entry or PM in it, the addresses are skipped. The IP strings are converted
                    // with IpToUint.
                    if (pmMap != null && pmMap.TryGetValue((ushort)uc.GetUnitConfig.Id, out var regInfo))
                    {
                        if (simpleVxd == null) simpleVxd = new VXD();
                        var pm = simpleVxd.aVx((ushort)uc.GetUnitConfig.Id)?.aPm();
                        if (pm != null)
                        {
                            pm.ControlIp = DataClass.Utility.IpToUint(regInfo.IPAddress);
                            pm.Subnet = DataClass.Utility.IpToUint(regInfo.Subnet);
                            pm.DefaultGateWay = DataClass.Utility.IpToUint(regInfo.GateWay);
                        }
                    }

                    if (ctMap != null && ctMap.TryGetValue((ushort)uc.GetUnitConfig.Id, out var ct))
                    {
                        if (simpleVxd == null) simpleVxd = new VXD();
                        var struct_vx = simpleVxd.aVx((ushort)uc.GetUnitConfig.Id);
                        if (struct_vx != null)
                        {
                            foreach (var add in ct)
                            {
                                // CT IDs already held by this VX unit; each CT added in this loop
                                // joins it before the next round.
                                var usedId = new HashSet<ushort>(struct_vx.Ct?.Values.Where(x => x.VxID == (ushort)uc.GetUnitConfig.Id).Select(x => x.ID));

                                // Picks the lowest free ID in the range that starts at
                                // StartRangeCt and holds MaxCt IDs. Example: a range starting at 1
                                // with 1 and 2 taken gives 3; with every ID taken, FirstOrDefault
                                // gives 0.
                                var id = Enumerable.Range(start: DataConst.StartRangeCt, count: DataConst.MaxCt)
                                    .Select(x => (ushort)x).Where(x => !usedId.Contains(x)).OrderBy(x => x)
                                    .FirstOrDefault();

                                // A null result from aCt leaves this CT without addresses and
                                // moves on.
                                df0086_VX3000CT newCt = struct_vx.aCt(id);
                                if (newCt != null)
                                {
                                    newCt.ControlIp = DataClass.Utility.IpToUint(add.IPAddress);
                                    newCt.Subnet = DataClass.Utility.IpToUint(add.Subnet);
                                    newCt.DefaultGateWay = DataClass.Utility.IpToUint(add.GateWay);
                                }
                            }
                        }
                    }
                }

                var vxPlusList = doc.Element("VX3000System");
                // For each unit element, keyed by its ID attribute, the set of DAUnit IDs whose
                // Model is the 300LO; an ID that cannot be read is passed as int.MaxValue.
                Dictionary<string, HashSet<int>> vx300LoLinkerIdSet =
                    vxPlusList?.Element("SystemPreset")?.Element("UnitConfig")
                        ?.Elements("VX-3000Unit").ToDictionary(
                            keySelector: x => x.Attribute("ID")?.Value,
                            elementSelector: x => new HashSet<int>(x.Elements("DAUnit")
                                .Where(y => y.Attribute("Model")?.Value == AppConst.AMPModel_300LO)
                                .Select(y => XDocMan.AttrToInt(y, "ID", int.MaxValue))));

                if (vx300LoLinkerIdSet != null)
                {
                    if (vx300LoLinkerIdSet.Any(x => x.Value.Count > 0))
                    {
                        // Speaker settings tied to each 300LO DAUnit are reset in the finished
                        // document through a work wrapper, after every unit has been added.
                        var docMan = XDocMan.ForWork(doc, null);
                        foreach (var item in vx300LoLinkerIdSet)
                        {
                            foreach (int i in item.Value)
                            {
                                docMan.ResetSpeakerRelatedToAmp(item.Key, i);
                            }
                        }
                    }
                }

                // Runs only after the document is complete; the flags go by ref so the handler can
                // add to them before the summary.
                DoReflect?.Invoke(doc, simpleVxd, ref correct);

                if (correct != Message.None)
                {
                    // One line per raised flag, in the order of the Message values, under the
                    // common heading.
                    var msg = string.Concat(
                        ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK, "\n",
                        correct.HasFlag(Message.DevicesIdDuplication) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_001 : "",
                        correct.HasFlag(Message.OnlyOneImValid) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_003 : "",
                        correct.HasFlag(Message.ImAndRmCannotCoexist) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_004 : "",
                        correct.HasFlag(Message.ImOnRsLinkA) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_005 : "",
                        correct.HasFlag(Message.ChangeImRsLinkAToB) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_006 : "",
                        correct.HasFlag(Message.UnsupportedDevicesOnRsLink) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_007 : "",
                        correct.HasFlag(Message.Vx300loOnAmpSlot2) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_008 : "",
                        correct.HasFlag(Message.NoAmpVxDiscarded) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_009 : "",
                        correct.HasFlag(Message.UnsupportedIdOnRsLink) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_010 : "",
                        correct.HasFlag(Message.Vx300loOnSlot) ? "\n " + ResourceServiceLib.Properties.Resources.Message_ReceiveConfig_CorrectOK_011 : ""
                    );
                    MessageBox.Show(
                        msg,
                        ApplicationContext.Instance.ApplicationName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }

                return true;
            }
            catch (OperationCanceledException ex) when (XDocMan.IsUserCancel(ex))
            {
                // A cancel that IsUserCancel recognises ends the load with no message.
                return false;
            }
            catch (Exception ex)
            {
                // Every ID or composition check above lands here: the file-write error text is
                // shown with the exception's message below it.
                MessageBox.Show(
                    string.Format("{0}\n\n{1}", ResourceServiceLib.Properties.Resources.MsgFileWriteError, ex.Message),
                    ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Set once in the constructor; changes filtering, dialogs and the handling of 300LO and
        /// amp-less units.
        /// </summary>
        private bool SimpleMode { get; set; }

        /// <summary>
        /// Public so a caller can apply the built document in its own way; a null value skips that
        /// step.
        /// </summary>
        public DoReceivedDataReflect DoReflect { get; set; }

        /// <summary>
        /// Re-initialises the VXT and VXP instances before installing the new document and VXD,
        /// then raises the application-wide reset and refreshes the main window title.
        /// </summary>
        private void DoReceivedDataReflectDefault(XDocument doc, VXD vxd, ref Message correct)
        {
            //最初の起動時に、新規でファイルを読み込む時の処理やデータ設定を行う

            VXT.Ins.Initialize();
            VXP.Ins.Initialize();

            XDocMan.Instance.SetInitializedDoc(doc, true, true, vxd);

            ApplicationContext.Instance.RaisePropertyReseted();
            ApplicationContext.Instance.UpdateMainWindowTitle();
        }

        #endregion CheckBtn操作

        #region 開始ボタン有効無効

        /// <summary>
        /// True when receiveData_ is null or every unit has IsGet; false as soon as one unit
        /// failed. Example: null gives true, [true, false] gives false.
        /// </summary>
        public bool IsReceiveComp => receiveData_?.Any(d => !d.IsGet) != true;

        /// <summary>
        /// Start is possible only when at least one ticked row is a VX-3000F; PM and CT rows alone
        /// do not enable it.
        /// </summary>
        public bool isEnableReceiveStart => this.RegistUnitList?.Any(x => x.IsChecked && x.IsVx3000F) == true;

        #endregion 開始ボタン有効無効

        #endregion イベント

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without CallerMemberName here, callers pass the property name with nameof.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Header click toggles all rows: if any row is unticked every row is ticked, otherwise
        /// every row is unticked. An empty or null list is left alone.
        /// </summary>
        private void datagrid_MouseLeftButtonClick(object sender, RoutedEventArgs e)
        {
            if (RegistUnitList != null && 0 < RegistUnitList.Count)
            {
                var notChuckedExsist = RegistUnitList.Any(x => !x.IsChecked);
                foreach (var item in RegistUnitList)
                {
                    //一つでも未チェックが存在したらすべてチェック、そうでなければすべてチェックをはずす。
                    item.IsChecked = notChuckedExsist;
                }
                OnPropertyChanged(nameof(this.isEnableReceiveStart));
            }
        }
    }
}
