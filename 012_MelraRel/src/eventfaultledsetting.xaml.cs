/*
 * Edits which failure pattern drives each fault LED of a selected VX-3000 unit, with the data
 * stored as FailureLed elements under that unit's VXEvent in the shared XDocMan document.
 * DataSource holds the unit list, the selected unit ID and five fixed rows. Every row reaches the
 * selected ID through a delegate held by ShareData, so changing the selection moves all rows to
 * another unit without rebuilding them. Setting SelectedID first makes sure FailureLed elements
 * exist for all seven LED kinds, then refreshes every row. Prev/Next commands step through the
 * unit list by index, and Copy/Paste move the whole FailureLed set from one unit to another as
 * serialized XML.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataClass.vxd;
using ResourceServiceLib.Properties;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel
{
    public partial class EventFaultLedSetting : UserControl
    {
        /// <summary>
        /// Routes visibility changes and the prev/next, copy and paste commands into the
        /// DataSource, which also serves as the binding context.
        /// </summary>
        public EventFaultLedSetting()
        {
            InitializeComponent();

            var ds = new DataSource();

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ds.IsVisibleChanged);

            this.CommandBindings.Add(new CommandBinding(ApplicationContext.PrevNoClicked, ds.PrevNoCmdExecuted, ds.PrevNoCmdCanExecuted));
            this.CommandBindings.Add(new CommandBinding(ApplicationContext.NextNoClicked, ds.NextNoCmdExecuted, ds.NextNoCmdCanExecuted));

            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ds.CopyCmdExecuted));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ds.PasteCmdExecuted, ds.PasteCmdCanExecuted));

            this.DataContext = ds;
        }

        /// <summary>
        /// Lets outside code switch the page to a unit; IDs that are not in the current unit list
        /// are ignored.
        /// </summary>
        public void SetSelectedID(string unitId)
        {
            (this.DataContext as DataSource)?.SetSelectedID(unitId);
        }


        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// State that all rows share: the cached pattern list and a delegate lookup that gives
            /// each row the currently selected unit ID.
            /// </summary>
            public class ShareData
            {
                public enum DelegateSig
                {
                    eUnitId
                }

                public enum ContentType
                {
                    eFailurePatternIDListWithSilk
                }

                protected Dictionary<DelegateSig, Func<string>> delegateList;

                /// <summary>
                /// Returns null for a signature with no registered delegate; otherwise it runs the
                /// delegate on each read, so the caller always gets the current value instead of a
                /// copy taken earlier.
                /// </summary>
                public string this[DelegateSig sig]
                {
                    get
                    {
                        if (delegateList.ContainsKey(sig) == false)
                        {
                            return null;
                        }

                        return delegateList[sig]();
                    }
                }

                /// <summary>
                /// Cache of the base list per content kind, emptied by ResetShareData when the page
                /// is rebuilt.
                /// </summary>
                public Dictionary<ContentType, ObservableCollection<Tuple<string, string>>> contentListInfo_ = new Dictionary<ContentType, ObservableCollection<Tuple<string, string>>>();

                public ShareData(Dictionary<DelegateSig, Func<string>> dl)
                {
                    delegateList = dl;

                    ResetShareData();
                }

                public void ResetShareData()
                {
                    contentListInfo_.Clear();
                }

                public ObservableCollection<Tuple<string, string>> GetContentList(ContentType kind, string param = null)
                {
                    // A non-null param skips the cache and rebuilds the base list; because each
                    // row passes its LED kind as param, a row refresh reloads the patterns from
                    // the document.
                    if (param != null || contentListInfo_.ContainsKey(kind) == false || contentListInfo_[kind] == null)
                    {
                        switch (kind)
                        {
                            case ContentType.eFailurePatternIDListWithSilk:
                                contentListInfo_[kind] = createFailurePatternIDList();
                                break;

                            default:
                                return null;
                        }
                    }

                    // The cached list is never handed out directly; afterGetContentList builds the
                    // per-LED list around it.
                    return afterGetContentList(kind, contentListInfo_[kind], param);
                }

                /// <summary>
                /// Builds a new collection for one LED kind: first an entry labelled with the LED's
                /// name that carries AppConst.SilkName as its value, then the pattern entries.
                /// </summary>
                protected ObservableCollection<Tuple<string, string>> afterGetContentList(ContentType kind, ObservableCollection<Tuple<string, string>> list, string param)
                {
                    switch (kind)
                    {
                        case ContentType.eFailurePatternIDListWithSilk:
                            // A param that matches none of the seven LED kinds keeps the label
                            // "Default".
                            var silkName = "Default";

                            if (param == AppConst.EventFaultLed_GENERAL)
                            {
                                silkName = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_GENERAL;
                            }
                            else if (param == AppConst.EventFaultLed_UNIT)
                            {
                                silkName = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_UNIT;
                            }
                            else if (param == AppConst.EventFaultLed_EMGMIC)
                            {
                                silkName = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_EMGMIC;
                            }
                            else if (param == AppConst.EventFaultLed_NETWORK)
                            {
                                silkName = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_NETWORK;
                            }
                            else if (param == AppConst.EventFaultLed_CPU)
                            {
                                silkName = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_CPU;
                            }
                            else if (param == AppConst.EventFaultLed_DSPOWER)
                            {
                                silkName = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_DSPOWER;
                            }
                            else if (param == AppConst.EventFaultLed_FUSE)
                            {
                                silkName = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_FUSE;
                            }

                            var result = new ObservableCollection<Tuple<string, string>>(){new Tuple<string, string>(silkName, AppConst.SilkName)};

                            // GENERAL and CPU get only the LED-name entry; every other kind also
                            // gets all failure patterns, for example UNIT gets its label followed
                            // by every pattern.
                            if (param != AppConst.EventFaultLed_GENERAL && param != AppConst.EventFaultLed_CPU)
                            {
                                foreach (var content1 in list)
                                {
                                    result.Add(content1);
                                }
                            }

                            return result;

                        default:
                            break;
                    }

                    return list;
                }

                /// <summary>
                /// Labels are the 1-based ID padded to three digits, followed by the name; values
                /// are the 0-based ID, so a pattern with ID 4 named Alarm shows as "005: Alarm"
                /// with value "4".
                /// </summary>
                protected ObservableCollection<Tuple<string, string>> createFailurePatternIDList()
                {
                    return new ObservableCollection<Tuple<string, string>>(PatternUtility.ValidFailurePattern().Select(x => new Tuple<string, string>((x.ID + 1).ToString().PadLeft(3, '0') + ": " + x.Name, x.ID.ToString())));
                }
            }

            /// <summary>
            /// Created before anything else in the constructor, because every row reads the unit ID
            /// and its choices through it.
            /// </summary>
            protected ShareData sd_;
            protected ObservableCollection<Tuple<string, string>> idList_;
            protected ObservableCollection<InputData> sourceList_;

            public bool IsEventEditable
            {
                get
                {
                    return XDocMan.Instance.IsExist("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit");
                }
            }

            /// <summary>
            /// The empty string means no unit is selected; InitEventAllContentTag then leaves the
            /// document alone.
            /// </summary>
            protected string selectedId_ = string.Empty;
            public string SelectedID
            {
                get
                {
                    return selectedId_;
                }

                set
                {
                    // A null value keeps the current selection but still sends the change
                    // notification.
                    if (value != null)
                    {
                        selectedId_ = value;

                        // Makes sure all FailureLed elements exist for the new unit before the
                        // rows are refreshed and read their Pattern attributes.
                        InitEventAllContentTag();

                        CidAllRefresh(false, true);
                    }

                    // An empty property name tells the binding that every property of the
                    // DataSource may have changed.
                    RaisePropertyChanged("");
                }
            }

            public ObservableCollection<Tuple<string, string>> IDList
            {
                get
                {
                    return idList_;
                }
            }

            public ObservableCollection<InputData> SourceList
            {
                get
                {
                    return sourceList_;
                }
            }

            /// <summary>
            /// Serialized FailureLed elements taken by Copy; Paste can be enabled only while this
            /// list holds something.
            /// </summary>
            protected List<string> copiedData_ = new List<string>();

            /// <summary>
            /// The order matters: sd_ must exist before the selection is set, and setting
            /// SelectedID here refreshes nothing, because sourceList_ is still null until the last
            /// line.
            /// </summary>
            public DataSource()
            {
                sd_ = createShareData();
                idList_ = createIDList();

                SelectedID = (idList_.Count > 0) ? idList_[0].Item2 : "";

                sourceList_ = createInputDataList();
            }

            /// <summary>
            /// The delegate reads SelectedID each time it is called, which links every row's
            /// contentXml to the current selection.
            /// </summary>
            protected ShareData createShareData()
            {
                return new ShareData(new Dictionary<ShareData.DelegateSig, Func<string>>(){
                    {ShareData.DelegateSig.eUnitId, () => SelectedID}
                });
            }

            public void PrevNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                int param;

                // The command parameter is taken as the current index in IDList; for example,
                // parameter 2 selects IDList[1], while 0 or a non-number does nothing.
                if (int.TryParse(e?.Parameter?.ToString(), out param) == true && param > 0 && param < IDList.Count)
                {
                    SelectedID = IDList[param - 1].Item2;
                }
            }

            public void NextNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                int param;

                // Parameter 0 with three units selects IDList[1]; parameter 2 does nothing,
                // because index 3 would be past the end.
                if (int.TryParse(e?.Parameter?.ToString(), out param) == true && param >= 0 && param + 1 < IDList.Count)
                {
                    SelectedID = IDList[param + 1].Item2;
                }
            }

            public void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Each copy replaces the earlier clipboard contents, and a unit without FailureLed
                // elements leaves it empty.
                copiedData_.Clear();

                var contentsXmlList = XDocMan.Instance.Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/Event/VXEvent[@ID='{0}']/FailureLed", SelectedID));

                foreach (var item in contentsXmlList)
                {
                    copiedData_.Add(item.ToString());
                }
            }

            public void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (copiedData_.Count > 0)
                {
                    bool isCreated;
                    // Gets the VXEvent element of the selected unit from XDocMan; if it returns
                    // null, the paste does nothing.
                    var eventXml = XDocMan.Instance.InitEvent_VXEvent(AppConst.UnitType_VX, SelectedID, out isCreated);

                    if (eventXml != null)
                    {
                        try
                        {
                            // The existing FailureLed children are collected into a list before
                            // removal, so removing them does not interfere with the query that
                            // finds them.
                            eventXml.XPathSelectElements("./FailureLed").ToList().ForEach(fl => fl.Remove());

                            foreach (var copied in copiedData_)
                            {
                                var contentsXml = XElement.Parse(copied);

                                if (contentsXml != null)
                                {
                                    eventXml.Add(contentsXml);
                                }
                            }

                            // Recreates any LED kinds the copied set lacked, so every kind has an
                            // element again before the rows read it.
                            InitEventAllContentTag();

                            XDocMan.Instance.IsModified = true;

                            CidAllRefresh(false, true);

                            RaisePropertyChanged("");
                        }
                        catch
                        {
                        }
                    }
                }
            }

            public void PrevNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                // Disabled when there are fewer than two units or the first unit is already
                // selected; NextNoCmdCanExecuted does the same at the last unit.
                e.CanExecute = (IDList.Count >= 2 && SelectedID != IDList[0].Item2);
            }

            public void NextNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = (IDList.Count >= 2 && SelectedID != IDList[IDList.Count - 1].Item2);
            }

            public void PasteCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = (copiedData_.Count > 0);
            }

            protected ObservableCollection<Tuple<string, string>> createIDList()
            {
                var idList = new ObservableCollection<Tuple<string, string>>();

                // Sorts by numeric ID and passes int.MaxValue as the fallback for IDs that don't
                // convert.
                var unitList = XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));

                foreach (var unit in unitList)
                {
                    var unitId = unit.Attribute("ID")?.Value;
                    int tmpId;

                    // Units whose ID is not an integer are left out, so they can never be selected
                    // or stepped to.
                    if (int.TryParse(unitId, out tmpId) == true)
                    {
                        // Each entry is the unit's display name from XDocMan together with the
                        // unit ID as its value.
                        idList.Add(new Tuple<string, string>(XDocMan.Instance.GetVxUnitName(unitId), unitId));
                    }
                }

                return idList;
            }

            protected ObservableCollection<InputData> createInputDataList()
            {
                var inputDataList = new ObservableCollection<InputData>();

                // Five rows numbered 1 to 5, in the order UNIT, EMGMIC, NETWORK, DSPOWER, FUSE;
                // GENERAL and CPU have no row here.
                var no = 1;

                inputDataList.Add(new InputData(no.ToString(), AppConst.EventFaultLed_UNIT, sd_));
                no++;

                inputDataList.Add(new InputData(no.ToString(), AppConst.EventFaultLed_EMGMIC, sd_));
                no++;

                inputDataList.Add(new InputData(no.ToString(), AppConst.EventFaultLed_NETWORK, sd_));
                no++;

                inputDataList.Add(new InputData(no.ToString(), AppConst.EventFaultLed_DSPOWER, sd_));
                no++;

                inputDataList.Add(new InputData(no.ToString(), AppConst.EventFaultLed_FUSE, sd_));
                no++;

                return inputDataList;
            }

            /// <summary>
            /// FailureLed初期化（ContentType）
            /// </summary>
            /// <returns>true：初期化した　false：初期化不要</returns>
            protected bool InitEventAllContentTag()
            {
                // The outcome of every kind is ORed together, so the method returns true if
                // XDocMan reported isInit for any of the seven FailureLed kinds, and false right
                // away when no unit is selected.
                var unitId = SelectedID;

                if (string.IsNullOrEmpty(unitId))
                {
                    return false;
                }

                var isInitAll = false;
                var isInit = false;

                // All seven kinds are initialised, including GENERAL and CPU, which have no row on
                // this page.
                XDocMan.Instance.InitEvent_VXEvent_FailureLed(unitId, AppConst.EventFaultLed_GENERAL, out isInit);
                isInitAll |= isInit;

                XDocMan.Instance.InitEvent_VXEvent_FailureLed(unitId, AppConst.EventFaultLed_UNIT, out isInit);
                isInitAll |= isInit;

                XDocMan.Instance.InitEvent_VXEvent_FailureLed(unitId, AppConst.EventFaultLed_EMGMIC, out isInit);
                isInitAll |= isInit;

                XDocMan.Instance.InitEvent_VXEvent_FailureLed(unitId, AppConst.EventFaultLed_NETWORK, out isInit);
                isInitAll |= isInit;

                XDocMan.Instance.InitEvent_VXEvent_FailureLed(unitId, AppConst.EventFaultLed_CPU, out isInit);
                isInitAll |= isInit;

                XDocMan.Instance.InitEvent_VXEvent_FailureLed(unitId, AppConst.EventFaultLed_DSPOWER, out isInit);
                isInitAll |= isInit;

                XDocMan.Instance.InitEvent_VXEvent_FailureLed(unitId, AppConst.EventFaultLed_FUSE, out isInit);
                isInitAll |= isInit;

                return isInitAll;
            }

            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible == true)
                {
                    // The cache is cleared before the lists are rebuilt, so the new rows don't
                    // receive pattern lists built from the old document.
                    sd_.ResetShareData();

                    idList_ = createIDList();
                    sourceList_ = createInputDataList();

                    // Only a notification from ApplicationContext resets the selection to the
                    // first unit, or to "" if there are none; other senders keep the current
                    // selection.
                    if (sender is ApplicationContext)
                    {
                        SelectedID = (idList_.Count > 0) ? idList_[0].Item2 : "";
                    }

                    // Runs after SelectedID may have changed, so every row shows the pattern of
                    // the unit that is now selected.
                    CidAllRefresh(true, true);
                }
                else
                {
                    // While the page is hidden, an ApplicationContext notification still resets
                    // the selection, but the lists are left to notifyToVisible.
                    if (sender is ApplicationContext)
                    {
                        SelectedID = (idList_.Count > 0) ? idList_[0].Item2 : "";
                    }
                }
            }

            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                sd_.ResetShareData();

                idList_ = createIDList();
                sourceList_ = createInputDataList();

                // The current unit is kept if it still exists after the rebuild; otherwise the
                // first unit, or "" when there are none, is selected.
                var isValid = idList_.Any(no => SelectedID == no.Item2);

                if (isValid == false)
                {
                    SelectedID = (idList_.Count > 0) ? idList_[0].Item2 : "";
                }

                CidAllRefresh(true, true);

                base.notifyToVisible(sender, e);
            }

            /// <summary>
            /// Refreshes every row in turn and does nothing before the rows exist.
            /// </summary>
            protected void CidAllRefresh(bool initFuncList, bool verify)
            {
                if (SourceList != null)
                {
                    foreach (var item in SourceList)
                    {
                        item.Refresh(initFuncList, verify);
                    }
                }
            }

            public void SetSelectedID(string unitId)
            {
                if (idList_.Any(no => unitId == no.Item2) == true)
                {
                    SelectedID = unitId;
                }
            }

            /// <summary>
            /// One LED row; it holds only its LED kind and finds its FailureLed element again on
            /// each access through the selected unit ID.
            /// </summary>
            public class InputData : INotifyPropertyChanged
            {
                public event PropertyChangedEventHandler PropertyChanged;

                protected string silkId_;
                protected ObservableCollection<Tuple<string, string>> content1List_;
                protected ShareData sd_;

                public string RowHeader { get; set; }

                /// <summary>
                /// Looks up the FailureLed element for the current unit and this LED kind on every
                /// read, so a change of selection is seen without rebuilding the row.
                /// </summary>
                protected XElement contentXml
                {
                    get
                    {
                        bool isCreated;

                        return XDocMan.Instance.InitEvent_VXEvent_FailureLed(sd_[ShareData.DelegateSig.eUnitId], silkId_, out isCreated);
                    }
                }

                public string Name
                {
                    get
                    {
                        string name;

                        if (silkId_ == AppConst.EventFaultLed_GENERAL)
                        {
                            name = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_GENERAL;
                        }
                        else if (silkId_ == AppConst.EventFaultLed_UNIT)
                        {
                            name = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_UNIT;
                        }
                        else if (silkId_ == AppConst.EventFaultLed_EMGMIC)
                        {
                            name = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_EMGMIC;
                        }
                        else if (silkId_ == AppConst.EventFaultLed_NETWORK)
                        {
                            name = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_NETWORK;
                        }
                        else if (silkId_ == AppConst.EventFaultLed_CPU)
                        {
                            name = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_CPU;
                        }
                        else if (silkId_ == AppConst.EventFaultLed_DSPOWER)
                        {
                            name = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_DSPOWER;
                        }
                        else if (silkId_ == AppConst.EventFaultLed_FUSE)
                        {
                            name = ResourceServiceLib.Properties.Resources.UiEvent_FaultLed_FUSE;
                        }
                        else
                        {
                            name = string.Empty;
                        }

                        return name;
                    }
                }

                public string SelectedContent1
                {
                    get
                    {
                        // Shows AppConst.NoItem when the element or its Pattern attribute is
                        // missing.
                        return contentXml?.Attribute("Pattern")?.Value ?? AppConst.NoItem;
                    }

                    set
                    {
                        if (value != null)
                        {
                            // Unlike a compare-first setter, this marks the document modified on
                            // every non-null value, even when the pattern is unchanged.
                            contentXml?.SetAttributeValue("Pattern", value);

                            XDocMan.Instance.IsModified = true;
                        }

                        RaisePropertyChanged();
                    }
                }

                public ObservableCollection<Tuple<string, string>> Content1List
                {
                    get
                    {
                        return content1List_;
                    }
                }

                protected InputData()
                {
                }

                /// <summary>
                /// Loads the choice list right away, so the row has its items before it is first
                /// bound.
                /// </summary>
                public InputData(string rowHeader, string silkId, ShareData sd)
                {
                    RowHeader = rowHeader;
                    silkId_ = silkId;
                    sd_ = sd;

                    Refresh(true, false);
                }

                public void Refresh(bool initFuncList, bool verify)
                {
                    // The list is fetched again because the pattern set may have changed since the
                    // last refresh.
                    content1List_ = sd_.GetContentList(ShareData.ContentType.eFailurePatternIDListWithSilk, silkId_);
                    RaisePropertyChanged("Content1List");

                    // Raised after Content1List, so the binding reapplies the stored pattern to
                    // the new items.
                    RaisePropertyChanged("SelectedContent1");
                }

                protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
                {
                    // The handler is copied into a local first, so a subscriber leaving between
                    // the check and the call can't cause a null call.
                    PropertyChangedEventHandler eventLocal = PropertyChanged;
                    if (eventLocal != null)
                    {
                        eventLocal(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
            }
        }
    }
}
