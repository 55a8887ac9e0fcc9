/*
 * Provides a WPF editor for the key-to-event assignments of every RMUnit listed under the
 * VX-3000Unit entries of the shared XML system document. The control creates one RmDataSource,
 * makes it the DataContext and routes the previous/next, copy and paste commands to it.
 * RmDataSource indexes each RMUnit under a padded unit-plus-RM key and, for the selected key,
 * builds one RmInputData row per physical key; each row reads and writes its Content element in
 * the Event section. Zone and pattern lists that depend on network areas reach the rows through
 * ShareData owner delegates and are cached per unit until a selection change, a visibility change
 * or a property change while visible clears them. Paste replaces one RM's key events with copied
 * ones, dropping keys and functions that the target station cannot hold.
 */
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Windows.Controls.Primitives;
using DataClass;
using MelraRel.CommonCtrl;

namespace MelraRel
{
    /// <summary>
    /// EventRmInput.xaml の相互作用ロジック
    /// </summary>
    public partial class EventRmInput : UserControl
    {
        /// <summary>
        /// Only one RmDataSource is created here, and the visibility handler and every command
        /// binding point at it. SetSelectedID finds it again through DataContext, so replacing
        /// DataContext elsewhere would make SetSelectedID do nothing.
        /// </summary>
        public EventRmInput()
        {
            InitializeComponent();
            RmDataSource source_ = new RmDataSource();
            IsVisibleChanged += source_.IsVisibleChanged;

            // Previous/next navigation gets a CanExecute handler, so the data source decides when
            // stepping is possible.
            CommandBindings.Add(new CommandBinding(ApplicationContext.PrevNoClicked, source_.PrevNoCmdExecuted, source_.PrevNoCmdCanExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationContext.NextNoClicked, source_.NextNoCmdExecuted, source_.NextNoCmdCanExecuted));

            // Copy has no CanExecute handler and so is always enabled. Paste is gated by
            // PasteCmdCanExecuted.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, source_.CopyCmdExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, source_.PasteCmdExecuted, source_.PasteCmdCanExecuted));

            DataContext = source_;
        }

        /// <summary>
        /// Public entry point for selecting an RM by unit ID and RM ID. If DataContext is no longer
        /// an RmDataSource, the call does nothing.
        /// </summary>
        public void SetSelectedID(string unitId, string rmId)
        {
            (DataContext as RmDataSource)?.SetSelectedID(unitId, rmId);
        }

        /// <summary>
        /// Makes a toggle button act as a drop-down: checking it opens the button's own context
        /// menu below it, and the menu's Closed handler unchecks the button again.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton toggle = sender as ToggleButton;
            if (toggle != null)
            {
                // Runs the close logic on the menu before re-targeting it. This unchecks whichever
                // toggle the menu was last placed on, which can be this same toggle.
                ContextMenu_Closed(toggle.ContextMenu, e);
                // The menu items bind to the toggle's Tag, so each button's menu works on the row
                // object stored in its Tag.
                toggle.ContextMenu.DataContext = toggle.Tag;
                toggle.ContextMenu.PlacementTarget = toggle;
                toggle.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Unchecks the toggle the menu was opened from, so the next click raises Checked again. It
        /// does nothing when the sender is not a ContextMenu or its PlacementTarget is not a
        /// ToggleButton.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ToggleButton toggle = (sender as ContextMenu)?.PlacementTarget as ToggleButton;
            if (toggle != null)
            {
                toggle.IsChecked = false;
            }
        }
        #region Class

        /// <summary>
        /// Supplies rows and lists for the selected RM. It overrides the base factories for
        /// ShareData, the ID list and the row list, and it owns the rmInfo_ table and the four
        /// per-unit list caches.
        /// </summary>
        public class RmDataSource : EvSettingDataSource
        {
            #region Property
            /// <summary>
            /// Explanatory text for the current selection. It is an empty string when nothing is
            /// selected or when SelectedID is not a key of rmInfo_.
            /// </summary>
            public string RmExplain
            {
                get
                {
                    string explain = "";
                    if (SelectedID != null)
                    {
                        explain = rmInfo_.ContainsKey(SelectedID) ? rmInfo_[SelectedID].RmExplain : "";
                    }
                    return explain;
                }
            }
            #endregion

            #region InnerClass

            /// <summary>
            /// Integer keys of ShareData.OwnerDelegateList. RmInputData casts them to int to fetch
            /// the network-area filtered lists that createShareData registers.
            /// </summary>
            public enum OwnerDataKey
            {
                NWAreaZone,
                ZonePatternNWAreaZoneOnly,
                ZonePatternNWAreaZoneInclude,
                VoiceMonitorZone,
            }

            #endregion

            #region Variable

            /// <summary>
            /// Keyed by RemoconInfo.UniqueKey. createIDList rebuilds it completely, and SelectedID
            /// values are these same keys.
            /// </summary>
            private Dictionary<string, RemoconInfo> rmInfo_ = new Dictionary<string, RemoconInfo>();

            /// <summary>
            /// The four caches are keyed by unit ID string. Values are stored as object and are
            /// used only when they are an ObservableCollection of string pairs. ResetCache empties
            /// all four.
            /// </summary>
            private Map<string, object> CacheVoiceMonitorZoneList = new Map<string, object>();

            private Map<string, object> CacheNWAreaZoneList = new Map<string, object>();

            private Map<string, object> CacheZonePatternNWAreaZoneOnlyList = new Map<string, object>();

            private Map<string, object> CacheZonePatternNWAreaZoneIncludeList = new Map<string, object>();

            #endregion

            #region Method

            public RmDataSource() : base()
            {
            }

            /// <summary>
            /// The four delegates look up rmInfo_ each time they are read rather than copying
            /// values. As a result, sd_[eUnitId] and the others always reflect the SelectedID
            /// current at the moment of reading, and they give an empty string when no valid
            /// selection exists.
            /// </summary>
            protected override ShareData createShareData()
            {
                var retSd = new ShareData(new Dictionary<ShareData.DelegateSig, Func<string>>()
                {
                    { ShareData.DelegateSig.eUnitId  , () => { return SelectedID != null && rmInfo_.ContainsKey(SelectedID) ? rmInfo_[SelectedID].unitID_  : ""; } },
                    { ShareData.DelegateSig.eRmId    , () => { return SelectedID != null && rmInfo_.ContainsKey(SelectedID) ? rmInfo_[SelectedID].rmID_    : ""; } },
                    { ShareData.DelegateSig.eRmType  , () => { return SelectedID != null && rmInfo_.ContainsKey(SelectedID) ? rmInfo_[SelectedID].rmType_  : ""; } },
                    { ShareData.DelegateSig.eUnitModel   , () => { return SelectedID != null && rmInfo_.ContainsKey(SelectedID) ? rmInfo_[SelectedID].rmModel_ : ""; } }
                }, ShareData.OwnerType.Rm)
                {
                    // Each owner delegate ignores its argument and calls the matching get method.
                    // The pattern lookup receives true for the area-only variant and false for the
                    // variant that includes other areas.
                    OwnerDelegateList = new Map<int, Func<object, object>>
                    {
                        { (int)OwnerDataKey.NWAreaZone, (x)=> { return getNWAreaZoneList(); } },
                        { (int)OwnerDataKey.ZonePatternNWAreaZoneOnly, (x) => { return getNWAreaZonePatternList(true); } },
                        { (int)OwnerDataKey.ZonePatternNWAreaZoneInclude, (x) => { return getNWAreaZonePatternList(false); } },
                        { (int)OwnerDataKey.VoiceMonitorZone, (x) => { return getVoiceMonitorZoneList(); } },
                    }
                };
                return retSd;
            }

            /// <summary>
            /// Rebuilds rmInfo_ and the selection list from the document. Units are visited in
            /// numeric ID order, and within each unit the RMUnit children are too. A missing or
            /// non-numeric ID sorts last, so the IDs "10", "2", "x" are visited as "2", "10", "x".
            /// </summary>
            protected override ObservableCollection<Tuple<string, string>> createIDList()
            {
                rmInfo_.Clear();

                ObservableCollection<Tuple<string, string>> retList = new ObservableCollection<Tuple<string, string>>();
                foreach (var element in XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy(e => { int num; if (!int.TryParse(e.Attribute("ID")?.Value, out num)) { return int.MaxValue; } return num; }))
                {
                    string unitId = element.Attribute("ID")?.Value;
                    string unitModel = element.Attribute("Model")?.Value;
                    // A unit that lacks either an ID or a Model attribute contributes no RM
                    // entries.
                    if (!string.IsNullOrEmpty(unitId) && !string.IsNullOrEmpty(unitModel))
                    {
                        foreach (var rm in element.XPathSelectElements("./RMUnit").OrderBy(e => { int num; if (!int.TryParse(e.Attribute("ID")?.Value, out num)) { return int.MaxValue; } return num; }))
                        {

                            RemoconInfo info = new RemoconInfo();
                            info.rmID_ = rm.Attribute("ID")?.Value;
                            info.rmModel_ = rm.Attribute("Model")?.Value;
                            info.rmType_ = rm.Attribute("RMType")?.Value;
                            // An RMUnit is kept when at least one of ID, Model or RMType is
                            // present and non-empty.
                            if (!string.IsNullOrEmpty(info.rmID_) || !string.IsNullOrEmpty(info.rmModel_) || !string.IsNullOrEmpty(info.rmType_))
                            {
                                info.unitID_ = unitId;
                                // A missing or non-numeric RKeyCount gives a count of 0. With a
                                // count of 0, RmFunctionKeyCount yields only the model's base
                                // keys, or no numbered keys on an RM-500.
                                if (!int.TryParse(rm.Attribute("RKeyCount")?.Value, out info.rmCount_))
                                {
                                    info.rmCount_ = 0;
                                }
                                string key = RemoconInfo.UniqueKey(info.unitID_, info.rmID_);
                                // When two RMUnits produce the same key, the first one in sorted
                                // order wins and later ones are not listed. Each list entry pairs
                                // the RM's Name attribute with the key used for selection.
                                if (!rmInfo_.ContainsKey(key))
                                {
                                    rmInfo_.Add(key, info);
                                    retList.Add(new Tuple<string, string>(rm.Attribute("Name").Value, key));
                                }
                            }
                        }
                    }
                }
                return retList;
            }

            /// <summary>
            /// Builds the rows for the selected RM: fixed model keys first, then the talk key, then
            /// numbered function keys. It returns null when SelectedID is null or unknown.
            /// </summary>
            protected override ObservableCollection<InputData> createInputDataList()
            {
                if (SelectedID != null && rmInfo_.ContainsKey(SelectedID))
                {
                    var t = rmInfo_[SelectedID];
                    ObservableCollection<InputData> retList = new ObservableCollection<InputData>();
                    // lang keeps this cast value for non-500 models and is passed only to
                    // ToKeyNoName for the talk key's header.
                    var lang = (Language)0xff;
                    if (t.rmModel_ == AppConst.RmModel_500)
                    {
                        var xRmUnit = XDocMan.Instance.XRMUnit(t.unitID_, t.rmID_);
                        // Re-reads the RMUnit element itself. The language comes from
                        // RM-500/LanguageSelect, falling back to Japanese when the element's Model
                        // is not the 500 model or the value does not convert.
                        lang = (xRmUnit?.Attribute("Model")?.Value == AppConst.RmModel_500) ? (xRmUnit.Element("RM-500")?.Attribute("LanguageSelect")?.Value).ToEnum(DataClass.Language.Japanese) : DataClass.Language.Japanese;

                        // The 500 model gets five fixed rows (Aux, All, Chime1, Chime2, Clear)
                        // whose headers are localized by the station's language. Other models get
                        // EMG and SYS1–SYS3 with resource-string headers.
                        retList.Add(new RmInputData(AppConst.ToKeyNoName(AppConst.EventRmKey_Aux, true, lang), AppConst.EventRmKey_Aux, sd_));
                        retList.Add(new RmInputData(AppConst.ToKeyNoName(AppConst.EventRmKey_All, true, lang), AppConst.EventRmKey_All, sd_));
                        retList.Add(new RmInputData(AppConst.ToKeyNoName(AppConst.EventRmKey_Chime1, true, lang), AppConst.EventRmKey_Chime1, sd_));
                        retList.Add(new RmInputData(AppConst.ToKeyNoName(AppConst.EventRmKey_Chime2, true, lang), AppConst.EventRmKey_Chime2, sd_));
                        retList.Add(new RmInputData(AppConst.ToKeyNoName(AppConst.EventRmKey_Clear, true, lang), AppConst.EventRmKey_Clear, sd_));
                    }
                    else
                    {
                        retList.Add(new RmInputData(ResourceServiceLib.Properties.Resources.UiRMCfg_EMG, AppConst.EventRmKey_Emg, sd_));
                        retList.Add(new RmInputData(ResourceServiceLib.Properties.Resources.UiRMCfg_SYS1, AppConst.EventRmKey_Sys1, sd_));
                        retList.Add(new RmInputData(ResourceServiceLib.Properties.Resources.UiRMCfg_SYS2, AppConst.EventRmKey_Sys2, sd_));
                        retList.Add(new RmInputData(ResourceServiceLib.Properties.Resources.UiRMCfg_SYS3, AppConst.EventRmKey_Sys3, sd_));
                    }
                    // Emergency and Both stations get an RmTalkInputData, which also carries a
                    // companion EmgTalk row. Normal stations get a plain talk row.
                    if (t.rmType_ == AppConst.RmType_Emergency || t.rmType_ == AppConst.RmType_Both)
                    {
                        retList.Add(new RmTalkInputData(AppConst.ToKeyNoName(AppConst.EventRmKey_Talk, true, lang), AppConst.EventRmKey_Talk, sd_));
                    }
                    else
                    {
                        retList.Add(new RmInputData(AppConst.ToKeyNoName(AppConst.EventRmKey_Talk, true, lang), AppConst.EventRmKey_Talk, sd_));
                    }
                    // Numbered keys use 1-based headers and term IDs counted up from
                    // EventKey_RangeStart. With a count of 3, the headers are "1", "2" and "3",
                    // and the term IDs are RangeStart, RangeStart+1 and RangeStart+2.
                    for (int i = 0; i < t.RmFunctionKeyCount; ++i)
                    {
                        retList.Add(new RmInputData((i + 1).ToString(),
                                                    (AppConst.EventKey_RangeStart + i).ToString(), sd_));
                    }
                    return retList;
                }

                return null;
            }

            /// <summary>
            /// Returns the all-enabled zone list unchanged when network areas are disabled or the
            /// shared list is null. Otherwise it returns the selected unit's filtered list,
            /// computing it with createNWAreaZoneList only on the first request for that unit ID.
            /// </summary>
            protected ObservableCollection<Tuple<string, string>> getNWAreaZoneList()
            {
                var retList = sd_.GetContentList(ShareData.ContentType.eVxAllEnableZoneList);
                if (XDocMan.Instance.IsNetworkAreaEnable && retList != null)
                {
                    string unitId = sd_[ShareData.DelegateSig.eUnitId];
                    if (CacheNWAreaZoneList.TryGetValue(unitId, out object cacheValue) && cacheValue is ObservableCollection<Tuple<string, string>>)
                    {
                        retList = (ObservableCollection<Tuple<string, string>>)cacheValue;
                    }
                    else
                    {
                        // The filtered list is stored before being returned, so later calls for
                        // the same unit reuse it until ResetCache runs.
                        CacheNWAreaZoneList[unitId] = retList = createNWAreaZoneList(unitId, retList);
                    }
                }
                return retList;
            }

            /// <summary>
            /// Same caching scheme as getNWAreaZoneList, applied to the zone pattern list.
            /// onlyAreaZone chooses both the builder and the cache, so the two variants never share
            /// entries.
            /// </summary>
            protected ObservableCollection<Tuple<string, string>> getNWAreaZonePatternList(bool onlyAreaZone = true)
            {
                var retList = sd_.GetContentList(ShareData.ContentType.eZonePatternIDList);
                if (XDocMan.Instance.IsNetworkAreaEnable && retList != null)
                {
                    string unitId = sd_[ShareData.DelegateSig.eUnitId];

                    if (onlyAreaZone)
                    {
                        if (CacheZonePatternNWAreaZoneOnlyList.TryGetValue(unitId, out object cacheValue) && cacheValue is ObservableCollection<Tuple<string, string>>)
                        {
                            retList = (ObservableCollection<Tuple<string, string>>)cacheValue;
                        }
                        else
                        {
                            CacheZonePatternNWAreaZoneOnlyList[unitId] = retList = createZonePatternNWAreaZoneOnlyList(unitId, retList);
                        }
                    }
                    else
                    {
                        if (CacheZonePatternNWAreaZoneIncludeList.TryGetValue(unitId, out object cacheValue) && cacheValue is ObservableCollection<Tuple<string, string>>)
                        {
                            retList = (ObservableCollection<Tuple<string, string>>)cacheValue;
                        }
                        else
                        {
                            CacheZonePatternNWAreaZoneIncludeList[unitId] = retList = createZonePatternNWAreaZoneIncludeList(unitId, retList);
                        }
                    }
                }
                return retList;
            }

            /// <summary>
            /// Filters the all-enabled zone list to zones whose owning unit is reachable for voice
            /// monitoring from the selected unit. The result is cached per unit like the other
            /// lists.
            /// </summary>
            protected ObservableCollection<Tuple<string, string>> getVoiceMonitorZoneList()
            {
                var retList = sd_.GetContentList(ShareData.ContentType.eVxAllEnableZoneList);
                if (XDocMan.Instance.IsNetworkAreaEnable && retList != null)
                {
                    string unitId = sd_[ShareData.DelegateSig.eUnitId];
                    if (CacheVoiceMonitorZoneList.TryGetValue(unitId, out object cacheValue) && cacheValue is ObservableCollection<Tuple<string, string>>)
                    {
                        retList = (ObservableCollection<Tuple<string, string>>)cacheValue;
                    }
                    else
                    {
                        // A unit without a NetworkAreaID counts as being in
                        // AppConst.DefNetworkArea, both here and in the comparison below, so units
                        // that omit the attribute match each other.
                        var myarea = XDocMan.Instance.XVX3000Unit(unitId, "NetworkAreaID") ?? AppConst.DefNetworkArea;
                        var areaid = myarea.ToValue<byte>(DataClass.vxd.df0009_VX3000Unit.DefNetworkAreaID);
                        var list = XDocMan.Instance.XVX3000Unit().ToArray();
                        // Starts with the IDs of all units in the same network area as the
                        // selected unit, skipping units without an ID.
                        var map = new HashSet<string>
                        (
                            list
                            .Where(x => (x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea) == myarea)
                            .Select(x => x.Attribute("ID")?.Value)
                            .Where(x => x != null)
                        );
                        // Then adds units from other areas whose Pm has at least one audio input
                        // whose AnalogInput is set for unicast use with the flag for this unit's
                        // area ID set. A unit ID missing from the element is looked up with the
                        // default passed to AttrToInt.
                        map.UnionWith(list
                            .Where(x => !map.Contains(x.Attribute("ID")?.Value))
                            .Select(x => XDocMan.Instance.Vxd.Vx[(ushort)XDocMan.AttrToInt(x, "ID", 0xffff)]?.Pm)
                            .Where(x => x != null && x.AudioInput.Values.Any(y => y.AnalogInput?.ForUnicast == Use.Use && y.AnalogInput?[areaid] == true))
                            .Select(x => x.VxID.ToString())
                        );
                        // Zone values must split into exactly two comma-separated parts, and the
                        // first part must be in the set. "3,5" passes when unit "3" is in the set;
                        // "3" or "3,5,1" never pass.
                        CacheVoiceMonitorZoneList[unitId] = retList = new ObservableCollection<Tuple<string, string>>(retList.Where(x => { var ids = x.Item2?.Split(','); return ids?.Length == 2 && map.Contains(ids[0]); }));
                    }
                }
                return retList;
            }

            /// <summary>
            /// Replaces the clipboard with the serialized KeyEvent elements of the selected unit
            /// and RM. When none exist the clipboard ends up empty, and a later paste does nothing.
            /// </summary>
            public override void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                copiedData_.Clear();
                foreach (var keyEvent in XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event" +
                "/VXEvent[@ID='" + sd_[ShareData.DelegateSig.eUnitId] + "']" +
                "/RMEvent[@ID='" + sd_[ShareData.DelegateSig.eRmId] + "']"
                        + "/KeyEvent"))
                {
                    copiedData_.Add(keyEvent.ToString());
                }
            }

            /// <summary>
            /// Replaces every KeyEvent of the selected RM with the copied ones that the target can
            /// hold. Because all nodes are removed first, a key that is filtered out ends up with
            /// no KeyEvent until InitEventAllContentTag recreates its content.
            /// </summary>
            public override void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (copiedData_.Count > 0)
                {
                    bool isXmlUpdated;
                    // Gets the target RMEvent element for the selected unit and RM, creating it if
                    // needed; nothing happens when it comes back null.
                    var eventRm = XDocMan.Instance.InitEvent_VXEvent_RMEvent(sd_[ShareData.DelegateSig.eUnitId], sd_[ShareData.DelegateSig.eRmId], out isXmlUpdated);
                    if (eventRm != null)
                    {
                        try
                        {
                            eventRm.RemoveNodes();
                            if (rmInfo_.TryGetValue(SelectedID, out var info) && info != null)
                            {
                                var isEmRm = info.rmType_ == AppConst.RmType_Emergency || info.rmType_ == AppConst.RmType_Both;
                                // The allowed key set depends on the target's model, key count and
                                // emergency capability. A copied key outside it is dropped, for
                                // example a numbered key beyond the target's count.
                                var keyIds = new HashSet<byte>(DataConst.GetRmKeys(info.rmModel_.ToEnum(RMModel.RM200SF), info.rmCount_, isEmRm));
                                foreach (var strkeyEvent in copiedData_)
                                {
                                    var keyEvent = XElement.Parse(strkeyEvent);
                                    string strKey = keyEvent?.Attribute("ID")?.Value;
                                    // The ID is truncated to a byte before the set lookup. A
                                    // KeyEvent without a Content child is skipped.
                                    if ((int.TryParse(strKey, out int key) && keyIds.Contains((byte)key))
                                     && keyEvent.Element("Content") is XElement content)
                                    {
                                        // On a Normal target the EMG and emergency-talk keys are
                                        // dropped entirely, as is any key whose function is one of
                                        // the emergency functions listed.
                                        if (!isEmRm)
                                        {
                                            if (strKey == AppConst.EventRmKey_Emg || strKey == AppConst.EventRmKey_EmgTalk) { continue; }
                                            var evFunc = content.Attribute("Function")?.Value;
                                            if (evFunc == AppConst.EvFuncEmgPatternStart || evFunc == AppConst.EvFuncEmgPatternStartStop || evFunc == AppConst.EvFuncEmgPatternStop
                                             || evFunc == AppConst.EvFuncEmgSeqStop || evFunc == AppConst.EvFuncEmgSeqPhaseStop || evFunc == AppConst.EvFuncEmgRecover
                                             || evFunc == AppConst.EvFuncEmgEvSilence || evFunc == AppConst.EvFuncEmgEvBroadcast || evFunc == AppConst.EvFuncEmgAcknowledge
                                             || evFunc == AppConst.EvFuncEmgManualControl) { continue; }
                                        }
                                        // An Aux key survives only when its function refers to
                                        // this same target RM. A page-pattern start must name an
                                        // enabled general pattern whose input source is the RM-aux
                                        // kind of this unit and RM. A page-BGM start must carry
                                        // the AUX type and this unit and RM IDs. Any other Aux
                                        // function is dropped, so Aux settings copied from a
                                        // different RM are normally lost.
                                        if (strKey == AppConst.EventRmKey_Aux)
                                        {
                                            var evFunc = content.Attribute("Function")?.Value;
                                            if (evFunc == AppConst.EvFuncRmPagePatternStart)
                                            {
                                                var pattern = XDocMan.Instance.XGeneralBroadcastPattern(content.Attribute("Data1")?.Value);
                                                if (pattern == null) { continue; }
                                                if (pattern.Attribute("Enable")?.Value != AppConst.Use) { continue; }
                                                var inputSource = pattern.Element("InputSource");
                                                if (inputSource == null) { continue; }
                                                if (inputSource.Attribute("Kind")?.Value != AppConst.InputSourceKind_RmAux) { continue; }
                                                var rm = inputSource.Element("RM");
                                                if (rm == null) { continue; }
                                                if (rm.Attribute("VX-UnitID")?.Value != info.unitID_) { continue; }
                                                if (rm.Attribute("RM-UnitID")?.Value != info.rmID_) { continue; }
                                            }
                                            else if (evFunc == AppConst.EvFuncRmPageBgmStart)
                                            {
                                                if (content.Attribute("Data1")?.Value != AppConst.RmpageType_AUX) { continue; }
                                                if (content.Attribute("Data2")?.Value != info.unitID_) { continue; }
                                                if (content.Attribute("Data3")?.Value != info.rmID_) { continue; }
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                        eventRm.Add(keyEvent);
                                    }
                                }
                            }
                            // After the paste, empty contents are recreated for every key, the
                            // document is marked modified and all rows are refreshed so the grid
                            // matches the new XML.
                            InitEventAllContentTag();
                            XDocMan.Instance.IsModified = true;
                            CidAllRefresh(true, true);
                            RaisePropertyChanged("");
                        }
                        catch
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Makes sure a Content element exists for every key of the selected RM, plus the
            /// emergency-talk key on any type other than Normal. It returns true if any call
            /// reported that the XML changed, and false when nothing valid is selected.
            /// </summary>
            protected override bool InitEventAllContentTag()
            {
                if (string.IsNullOrEmpty(SelectedID) || !rmInfo_.TryGetValue(SelectedID, out var info))
                {
                    return false;
                }
                var isModified = false;
                // The key set is taken with the emergency flag false, and the emergency-talk key
                // is then added separately for non-Normal types.
                foreach (var key in DataConst.GetRmKeys(info.rmModel_.ToEnum(RMModel.RM200SF), info.rmCount_, false))
                {
                    XDocMan.Instance.InitEvent_VXEvent_RMEvent_KeyEvent_Content(info.unitID_, info.rmID_, key.ToString(), out bool isXmlUpdated);
                    isModified |= isXmlUpdated;
                }
                if (info.rmType_ != AppConst.RmType_Normal)
                {
                    XDocMan.Instance.InitEvent_VXEvent_RMEvent_KeyEvent_Content(info.unitID_, info.rmID_, AppConst.EventRmKey_EmgTalk, out bool isXmlUpdated);
                    isModified |= isXmlUpdated;
                }
                return isModified;
            }

            /// <summary>
            /// Clears all four list caches. withSd also resets the shared data; visibility and
            /// property notifications pass false, so they keep it.
            /// </summary>
            protected virtual void ResetCache(bool withSd = true)
            {
                CacheNWAreaZoneList.Clear();
                CacheZonePatternNWAreaZoneOnlyList.Clear();
                CacheZonePatternNWAreaZoneIncludeList.Clear();
                CacheVoiceMonitorZoneList.Clear();
                if (withSd)
                {
                    sd_.ResetShareData();
                }
            }

            /// <summary>
            /// Rebuilds the ID table and the rows before choosing the new selection.
            /// createInputDataList therefore runs against the SelectedID still in effect. The new
            /// key is assigned only afterwards, and only if the rebuilt table contains it, so an
            /// unknown unit/RM pair leaves the previous selection in place.
            /// </summary>
            public void SetSelectedID(string unitId, string rmId)
            {
                ResetCache();
                idList_ = createIDList();
                sourceList_ = createInputDataList();
                CidAllRefresh(true, true);
                propertyChangedDuringHide_ = false;

                string key = RemoconInfo.UniqueKey(unitId, rmId);
                if (rmInfo_.ContainsKey(key))
                {
                    SelectedID = key;
                }
            }

            /// <summary>
            /// While the owner is visible, any property change drops the list caches (not the
            /// shared data) before the base handling. This lets zone lists rebuilt during that
            /// handling see the current document.
            /// </summary>
            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    ResetCache(false);
                }
                base.notifyPropertyChanged(sender, e, ownerIsVisible);
            }

            /// <summary>
            /// Becoming visible also drops the caches, since the document may have changed while
            /// the control was hidden.
            /// </summary>
            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                ResetCache(false);
                base.notifyToVisible(sender, e);
            }

            #endregion

            /// <summary>
            /// One editable row for a single key of the selected RM, addressed by termID_. Its data
            /// lives in the Event section, while namePath points at the matching Key element in
            /// UnitConfig.
            /// </summary>
            public class RmInputData : EvSettingDataSource.InputData
            {

                #region Property
                protected override string namePath
                {
                    get
                    {
                        return "//VX3000System/SystemPreset/UnitConfig" + "/VX-3000Unit[@ID='" + sd_[ShareData.DelegateSig.eUnitId] + "']"
                                                                        + "/RMUnit[@ID='" + sd_[ShareData.DelegateSig.eRmId] + "']"
                                                                        + "/Key[@ID='" + termID_ + "']";
                    }
                }

                /// <summary>
                /// Always goes through the Init call, so reading a row creates its KeyEvent Content
                /// if it is missing. getonly is not used here.
                /// </summary>
                protected override XElement contentXml(bool getonly = false)
                {
                    return XDocMan.Instance.InitEvent_VXEvent_RMEvent_KeyEvent_Content(sd_[ShareData.DelegateSig.eUnitId], sd_[ShareData.DelegateSig.eRmId], termID_, out bool isXmlUpdated);
                }

                /// <summary>
                /// Setting the label also raises IsFunctionLabelVisible, so bindings to the
                /// visibility follow every change of the label.
                /// </summary>
                public virtual string FunctionLabel
                {
                    get { return functionLabel_; }
                    set { functionLabel_ = value;
                        RaisePropertyChanged("FunctionLabel");
                        RaisePropertyChanged("IsFunctionLabelVisible");
                    }
                }

                /// <summary>
                /// Only null hides the label. An empty string still counts as visible, which keeps
                /// the label's space on screen with no text.
                /// </summary>
                public virtual Visibility IsFunctionLabelVisible
                {
                    get { return (FunctionLabel != null) ? Visibility.Visible : Visibility.Hidden; }
                }

                protected virtual bool IsEmgKey
                {
                    get
                    {
                        // In Simple mode no key is treated as the EMG key, so the EMG-key limits in
                        // IsAssignedFunc and the label in setFunctionList do not apply.
                        return (PcDataSetting.Instance.SettingMode != SettingMode.Simple) && TermID == AppConst.EventRmKey_Emg;
                    }
                }

                /// <summary>
                /// Matches both the talk key and the emergency-talk key, so the EmgTalk companion
                /// row follows the same talk rules as the talk row.
                /// </summary>
                protected virtual bool IsTalkKey
                {
                    get
                    {
                        return TermID == AppConst.EventRmKey_Talk || TermID == AppConst.EventRmKey_EmgTalk;
                    }
                }

                protected virtual bool IsAuxKey
                {
                    get
                    {
                        return TermID == AppConst.EventRmKey_Aux;
                    }
                }

                protected virtual bool IsAllKey
                {
                    get
                    {
                        return TermID == AppConst.EventRmKey_All;
                    }
                }

                protected virtual bool IsChimeKey
                {
                    get
                    {
                        return TermID == AppConst.EventRmKey_Chime1 || TermID == AppConst.EventRmKey_Chime2;
                    }
                }

                protected virtual bool IsClearKey
                {
                    get
                    {
                        return TermID == AppConst.EventRmKey_Clear;
                    }
                }
                #endregion

                #region Variable
                /// <summary>
                /// Starts as an empty string, so the label counts as visible until setFunctionList
                /// assigns it.
                /// </summary>
                protected string functionLabel_ = string.Empty;
                #endregion
                #region Method

                public RmInputData(string rowHeader, string termId, ShareData sd)
                    : base(rowHeader, termId, sd, true)
                {
                }

                /// <summary>
                /// Keeps the current function only when it parses as an EventFunc, is allowed on
                /// this key and passes ShareData's validity check. Otherwise it falls back to
                /// Unused, or to RmTalk for talk keys. Enum.TryParse accepts the numeric strings
                /// this row stores, such as the byte value written below.
                /// </summary>
                protected override void setFunctionList(bool updateSelect)
                {
                    var defFunc = EventFunc.Unused;
                    if (IsTalkKey)
                    {
                        defFunc = EventFunc.RmTalk;
                    }
                    if(Enum.TryParse<EventFunc>(SelectedFunction, out var func) && IsAssignedFunc(func) && sd_.IsValidFunc(func, TermID))
                    {
                        // An allowed function keeps its selections: content lists are rebuilt with
                        // updateSelect false, so current content values are not replaced.
                        setContentsList(SelectedFunction, false);
                    }
                    else
                    {
                        SelectedFunction = ((byte)defFunc).ToString();
                    }

                    // On the EMG key, a Normal station shows a blank label and other types hide
                    // it. Talk keys show the function's name, and all other keys hide the label.
                    if (IsEmgKey)
                    {
                        FunctionLabel = sd_[ShareData.DelegateSig.eRmType] == AppConst.RmType_Normal ? string.Empty : null;
                    }
                    else if (IsTalkKey)
                    {
                        FunctionLabel = ShareData.GetFuncName(SelectedFunction);
                    }
                    else
                    {
                        FunctionLabel = null;
                    }
                }

                /// <summary>
                /// Clears every content list and then fills only the lists the given function uses.
                /// With updateSelect, each selection is then reset to a valid default. Without it,
                /// selections are kept and dependent lists are rebuilt through the content-changed
                /// handlers.
                /// </summary>
                protected override void setContentsList(string funcKind, bool updateSelect = true)
                {
                    // Reads whether emergency broadcasting is enabled; only the value AppConst.Use
                    // counts as enabled.
                    bool broadcastEnable = XDocMan.Instance.GetAttr("//VX3000System/SystemPreset/Emergecy_Broadcast", "BroadcastEnable", "") == AppConst.Use;
                    string content1Select = null;
                    string content2Select = null;
                    string content3Select = null;
                    string content4Select = null;

                    content1List_ = null;
                    content2List_ = null;
                    content3List_ = null;
                    content4List_ = null;
                    modeList_ = null;

                    // The control-output list exists only for functions that ShareData says take
                    // one. The emergency-talk key loses it whenever emergency broadcasting is off.
                    controlOutputList_ = ShareData.HasCOutList(funcKind, AppConst.NoItem) ? sd_.GetContentList(ShareData.ContentType.eControlOutputPatternIDListWithNon) : null;
                    if (TermID == AppConst.EventRmKey_EmgTalk && !broadcastEnable)
                    {
                        controlOutputList_ = null;
                    }

                    // Functions with an empty branch use no content lists, so all lists stay null.
                    if (funcKind == AppConst.EvFuncUnused)
                    {
                    }
                    else if (funcKind == AppConst.EvFuncRmPreliminarySelPattern)
                    {
                        // Zone lists that depend on network areas go through the owner delegates,
                        // so they come from RmDataSource's per-unit caches rather than straight
                        // from ShareData.
                        content1List_ = sd_.OwnerDelegateList[(int)EventRmInput.RmDataSource.OwnerDataKey.ZonePatternNWAreaZoneOnly]?.Invoke(null) as ObservableCollection<Tuple<string, string>>;
                    }
                    else if (funcKind == AppConst.EvFuncRmPreliminarySelUnit)
                    {
                        content1List_ = sd_.OwnerDelegateList[(int)EventRmInput.RmDataSource.OwnerDataKey.NWAreaZone]?.Invoke(null) as ObservableCollection<Tuple<string, string>>;
                    }
                    else if (funcKind == AppConst.EvFuncRmPreliminarySelClear)
                    {
                    }
                    else if (funcKind == AppConst.EvFuncRmTalk)
                    {
                        // The talk-type list is offered on the talk key, and on the emergency-talk
                        // key only while emergency broadcasting is enabled. Otherwise content 1
                        // stays null.
                        if (TermID == AppConst.EventRmKey_Talk || (TermID == AppConst.EventRmKey_EmgTalk && broadcastEnable))
                        {
                            content1List_ = sd_.GetContentList(ShareData.ContentType.eRmTalkTypeList);
                        }
                    }
                    else if (funcKind == AppConst.EvFuncRmPageBgmStart)
                    {
                        // The Aux key is limited to the AUX page type, which matches the paste
                        // rule that keeps Aux page-BGM events only with the AUX type.
                        if (TermID == AppConst.EventRmKey_Aux)
                        {
                            content1List_ = sd_.GetContentList(ShareData.ContentType.eRmPageTypeList_AuxOnly);
                        }
                        else
                        {
                            content1List_ = sd_.GetContentList(ShareData.ContentType.eRmPageTypeList);
                        }
                    }
                    else if (funcKind == AppConst.EvFuncRmPagePatternStart)
                    {
                        if (TermID == AppConst.EventRmKey_Aux)
                        {
                            // For the Aux key, the pattern list is requested with this unit and RM
                            // IDs, restricting it to patterns tied to this RM.
                            content1List_ = sd_.GetContentList(ShareData.ContentType.eGeneralBroadcastPatternIDList_AUX, sd_[ShareData.DelegateSig.eUnitId], sd_[ShareData.DelegateSig.eRmId]);
                        }
                        else
                        {
                            content1List_ = sd_.GetContentList(ShareData.ContentType.eGeneralBroadcastPatternIDList);
                        }
                    }
                    else if (funcKind == AppConst.EvFuncZoneVolumeAdjust)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eZoneVolumeAdjustmentValueList);
                        content2List_ = sd_.GetContentList(ShareData.ContentType.ePatternKindList);
                        // The preferred second selection "1" is applied only when updateSelect is
                        // true and the list contains "1"; otherwise the first entry is used.
                        content2Select = "1";
                    }
                    else if (funcKind == AppConst.EvFuncBgmStart)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eBasePatternIDList);
                    }
                    else if (funcKind == AppConst.EvFuncBgmStop)
                    {
                    }
                    else if (funcKind == AppConst.EvFuncEmgWarningSignal)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eVxAudioInTypeEmgWarningIDList);
                        content2List_ = sd_.GetContentList(ShareData.ContentType.ePatternKindList);
                    }
                    else if (funcKind == AppConst.EvFuncEmgPatternStart)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eEmergencyBroadcastPatternIDListWithNon);
                        content2List_ = sd_.GetContentList(ShareData.ContentType.eEmergencyBroadcastPatternIDListWithNon);
                        content3List_ = sd_.GetContentList(ShareData.ContentType.eEnableOperationModeList);
                        // New emergency-pattern assignments start with operation enabling set to
                        // OFF, if that value is in the list.
                        content3Select = AppConst.EventEnableOperation_OFF;
                    }
                    else if (funcKind == AppConst.EvFuncEmgPatternStartStop)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eEmergencyBroadcastPatternIDList);
                        content2List_ = sd_.GetContentList(ShareData.ContentType.eOffControlTypeList);
                    }
                    else if (funcKind == AppConst.EvFuncEmgPatternStop)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eEmergencyBroadcastPatternIDList);
                    }
                    else if (funcKind == AppConst.EvFuncEmgSeqStop)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eEmergencySequenceIDList);
                    }
                    else if (funcKind == AppConst.EvFuncEmgSeqPhaseStop)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eEmergencySequenceIDList);
                    }
                    else if (funcKind == AppConst.EvFuncEmgRecover)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eEVMessageRecoverIDListWithNon);
                    }
                    else if (funcKind == AppConst.EvFuncEmgEvSilence)
                    {
                    }
                    else if (funcKind == AppConst.EvFuncEmgEvBroadcast)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eEmgEvBroadcastTypeList);
                    }
                    else if (funcKind == AppConst.EvFuncEmgAcknowledge)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eRmRangeModeList);
                        content2List_ = sd_.GetContentList(ShareData.ContentType.eRefireModeList);
                        content3List_ = sd_.GetContentList(ShareData.ContentType.eEnableOperationModeList);
                    }
                    else if (funcKind == AppConst.EvFuncEmgManualControl)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eDisabledStatusNotificationList);
                    }
                    else if (funcKind == AppConst.EvFuncRmStateMonitor)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eRmAllUnitList);
                    }
                    else if (funcKind == AppConst.EvFuncRmVoiceMonitor)
                    {
                        content1List_ = sd_.OwnerDelegateList[(int)EventRmInput.RmDataSource.OwnerDataKey.VoiceMonitorZone]?.Invoke(null) as ObservableCollection<Tuple<string, string>>;
                    }
                    else if (funcKind == AppConst.EvFuncFailureAccept)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eEVMessageFailurePatternIDList);
                    }
                    else if (funcKind == AppConst.EvFuncFailureReset)
                    {
                    }
                    else if (funcKind == AppConst.EvFuncRmControlInput)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eVxAllControlInputList);
                    }
                    else if (funcKind == AppConst.EvFuncRmControlOutput_Pulse)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eControlOutputPatternIDList);
                    }
                    else if (funcKind == AppConst.EvFuncRmControlOutput_Level)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eControlOutputPatternIDList);
                    }
                    else if (funcKind == AppConst.EvFuncInputVolumeAdjust)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eZoneVolumeAdjustmentValueList);
                        content2List_ = sd_.GetContentList(ShareData.ContentType.eVxAllEnableAudioInListExcludeEmgAndPm);
                        content2Select = "1";
                    }
                    else if (funcKind == AppConst.EvFuncRmLampTest)
                    {
                    }
                    else if (funcKind == AppConst.EvFuncPowerOn)
                    {
                        content1List_ = sd_.GetContentList(ShareData.ContentType.eSleepModeTransitionTimeList);
                    }

                    if (updateSelect)
                    {
                        RaisePropertyChanged("Content1List");
                        RaisePropertyChanged("Content2List");
                        RaisePropertyChanged("Content3List");
                        RaisePropertyChanged("Content4List");
                        RaisePropertyChanged("ControlOutputList");
                        // Keeps the preferred value when the list contains it, otherwise takes the
                        // first entry, and returns DisableV when the list is null or empty. For a
                        // list "0","1","2": a preferred "1" gives "1", null gives "0", and a null
                        // list gives DisableV.
                        Func<ObservableCollection<Tuple<string, string>>, string, string> chkContentSel = (List, select) =>
                        {
                            return (select == null || List == null || !List.Any(x => x.Item2 == select) ? (List?.FirstOrDefault()?.Item2 ?? AppConst.DisableV) : select);
                        };
                        SelectedContent1 = chkContentSel(content1List_, content1Select);
                        SelectedContent2 = chkContentSel(content2List_, content2Select);
                        SelectedContent3 = chkContentSel(content3List_, content3Select);
                        SelectedContent4 = chkContentSel(content4List_, content4Select);
                        // The control output always resets to the first entry, or to NoItem when
                        // the function has no list.
                        SelectedControlOutput = (controlOutputList_ != null && controlOutputList_.Count > 0) ? controlOutputList_[0].Item2 : AppConst.NoItem;

                    }
                    else
                    {
                        // The selections are kept, so only notifications are raised. The content
                        // handlers then run in order with initSub false, so content 1 can rebuild
                        // the content-2 list without overwriting the stored content-2 value.
                        allPropertyChanged();

                        if (Content1List != null && Content1List.Count > 0 && !string.IsNullOrEmpty(SelectedContent1))
                        {
                            onContent1Changed(SelectedContent1, false);
                        }
                        if (Content2List != null && Content2List.Count > 0 && !string.IsNullOrEmpty(SelectedContent2))
                        {
                            onContent2Changed(SelectedContent2, false);
                        }
                        if (Content3List != null && Content3List.Count > 0 && !string.IsNullOrEmpty(SelectedContent3))
                        {
                            onContent3Changed(SelectedContent3, false);
                        }
                        if (Content4List != null && Content4List.Count > 0 && !string.IsNullOrEmpty(SelectedContent4))
                        {
                            onContent4Changed(SelectedContent4, false);
                        }
                    }
                }

                /// <summary>
                /// After the base handling, rebuilds the content-2 list that depends on content 1
                /// for three functions. With initSub true, it selects the first entry of the new
                /// list, or DisableV when there is none.
                /// </summary>
                protected override void onContent1Changed(string value, bool initSub = true)
                {
                    base.onContent1Changed(value, initSub);

                    switch (SelectedFunction)
                    {
                        case var f when f == AppConst.EvFuncRmPageBgmStart:
                            // Example: for page-BGM start on the Aux key with value AUX, content 2
                            // lists only this unit and RM's aux inputs; any other value leaves
                            // content 2 empty. Other keys choose between EV messages, analog
                            // inputs and aux inputs of the whole unit.
                            if (TermID == AppConst.EventRmKey_Aux)
                            {
                                if (value == AppConst.RmpageType_AUX)
                                {
                                    content2List_ = sd_.GetContentList(ShareData.ContentType.eRmAllAuxList, sd_[ShareData.DelegateSig.eUnitId], sd_[ShareData.DelegateSig.eRmId]);
                                }
                                else
                                {
                                    content2List_ = null;
                                }
                            }
                            else
                            {
                                if (value == AppConst.RmpageType_Ev)
                                {
                                    content2List_ = sd_.GetContentList(ShareData.ContentType.eEVMessagePageBgmIDList);
                                }
                                else if (value == AppConst.RmpageType_AnalogIn)
                                {
                                    content2List_ = sd_.GetContentList(ShareData.ContentType.eVxAllEnableAudioInList, sd_[ShareData.DelegateSig.eUnitId]);
                                }
                                else if (value == AppConst.RmpageType_AUX)
                                {
                                    content2List_ = sd_.GetContentList(ShareData.ContentType.eRmAllAuxList, sd_[ShareData.DelegateSig.eUnitId]);
                                }
                                else
                                {
                                    content2List_ = null;
                                }
                            }
                            RaisePropertyChanged("Content2List");
                            if (initSub)
                            {
                                SelectedContent2 = (content2List_ != null && content2List_.Count > 0) ? content2List_[0].Item2 : AppConst.DisableV;
                            }
                            break;
                        case var f when f == AppConst.EvFuncEmgEvBroadcast:
                            // Any value other than Alert gets the evacuate message list.
                            if (value == AppConst.EmgEvBroadcast_Alert)
                            {
                                content2List_ = sd_.GetContentList(ShareData.ContentType.eEVMessageAlertIDList);
                            }
                            else
                            {
                                content2List_ = sd_.GetContentList(ShareData.ContentType.eEVMessageEvacuateIDList);
                            }
                            RaisePropertyChanged("Content2List");

                            if (initSub)
                            {
                                SelectedContent2 = (content2List_ != null && content2List_.Count > 0) ? content2List_[0].Item2 : AppConst.DisableV;
                            }
                            break;
                        case var f when f == AppConst.EvFuncRmTalk:
                            // A talk target of pattern or zone gets the network-area filtered list
                            // through the owner delegates; any other value leaves content 2 null.
                            if (value == AppConst.EventRmTalk_Pattern)
                            {
                                content2List_ = sd_.OwnerDelegateList[(int)EventRmInput.RmDataSource.OwnerDataKey.ZonePatternNWAreaZoneInclude]?.Invoke(null) as ObservableCollection<Tuple<string, string>>;
                            }
                            else if (value == AppConst.EventRmTalk_Zone)
                            {
                                content2List_ = sd_.OwnerDelegateList[(int)EventRmInput.RmDataSource.OwnerDataKey.NWAreaZone]?.Invoke(null) as ObservableCollection<Tuple<string, string>>;
                            }
                            else
                            {
                                content2List_ = null;
                            }
                            // When no target is possible, the control output is set to NoItem
                            // before its list is removed. When a target reappears, the list is
                            // restored, but only if it was removed earlier.
                            if (value == AppConst.EventPatternKind_None || content2List_ == null || content2List_.Count == 0)
                            {
                                SelectedControlOutput = AppConst.NoItem;
                                controlOutputList_ = null;
                                RaisePropertyChanged("ControlOutputList");
                            }
                            else if (controlOutputList_ == null)
                            {
                                controlOutputList_ = ShareData.HasCOutList(SelectedFunction, AppConst.NoItem) ? sd_.GetContentList(ShareData.ContentType.eControlOutputPatternIDListWithNon) : null;
                                RaisePropertyChanged("ControlOutputList");
                            }
                            RaisePropertyChanged("Content2List");
                            if (initSub)
                            {
                                SelectedContent2 = (content2List_ != null && content2List_.Count > 0) ? content2List_.FirstOrDefault()?.Item2 ?? AppConst.DisableV : AppConst.DisableV;
                            }
                            break;
                        default:
                            break;
                    }
                }

                /// <summary>
                /// The Aux key uses the sub check keyed by its term ID; all other keys use the base
                /// rule.
                /// </summary>
                protected override bool CanDoFuncMenu(object parameter)
                {
                    if (TermID == AppConst.EventRmKey_Aux)
                    {
                        return CanDoFuncMenu_Sub(parameter, TermID);
                    }
                    else
                    {
                        return base.CanDoFuncMenu(parameter);
                    }
                }

                /// <summary>
                /// Decides whether a function may be offered on this key. It combines the station
                /// type, the setting mode, the station model and the key's role.
                /// funcKeyNothingAssigned covers Aux, All and Clear, and chimeKeyAssigned adds the
                /// chime keys. fiveOnly is true on a 500-model station for every key outside those
                /// groups, which means the talk and numbered keys.
                /// </summary>
                public override bool IsAssignedFunc(EventFunc func)
                {
                    bool isRmEmgModel = sd_[ShareData.DelegateSig.eRmType] != AppConst.RmType_Normal;
                    // Every branch that tests this returns false in Simple mode.
                    bool isNotSimpleMode = PcDataSetting.Instance.SettingMode != SettingMode.Simple;
                    bool funcKeyNothingAssigned = IsAuxKey || IsAllKey || IsClearKey;
                    bool chimeKeyAssigned = funcKeyNothingAssigned || IsChimeKey;
                    bool fiveOnly = !chimeKeyAssigned && sd_[ShareData.DelegateSig.eUnitModel] == AppConst.RmModel_500;

                    switch (func)
                    {
                        // On emergency-capable stations every key except the talk keys may be
                        // unused. On a Normal station the EMG key may not be unused either,
                        // outside Simple mode. Talk keys can therefore never be left unused.
                        case EventFunc.Unused:
                            return
                                isRmEmgModel ?
                                (!IsTalkKey)
                                :
                                (
                                    (!IsEmgKey && !IsTalkKey)
                                );
                        // Page-BGM start is refused on Aux, All and Clear and in Simple mode.
                        // Otherwise it follows the same EMG and talk rule as Unused.
                        case EventFunc.RmPageBgmStart:
                            return
                                funcKeyNothingAssigned ?
                                (false)
                                :
                                (isNotSimpleMode ?
                                    (
                                    isRmEmgModel ?
                                    (!IsTalkKey)
                                    :
                                    (
                                        (!IsEmgKey && !IsTalkKey)
                                    )
                                    )
                                    :
                                    false
                                );
                        // These functions are offered only on emergency-capable stations outside
                        // Simple mode, and never on a talk key or on the Aux, All, Clear or chime
                        // keys.
                        case EventFunc.BgmStart:
                        case EventFunc.RmVoiceMonitor:
                        case EventFunc.InputVolumeAdjust:
                        case EventFunc.PowerOn:
                            return
                                chimeKeyAssigned ?
                                (false)
                                :
                                (isNotSimpleMode ?
                                    (
                                    (isRmEmgModel) ?
                                    (!IsTalkKey)
                                    :
                                    (false)
                                    )
                                    :
                                    (false)
                                );
                        // These functions additionally refuse the EMG key, compared with the group
                        // above.
                        case EventFunc.BgmStop:
                        case EventFunc.RmControlInput:
                        case EventFunc.RmControlOutput_Pulse:
                        case EventFunc.RmControlOutput_Level:
                        case EventFunc.RmStateMonitor:
                            return
                                chimeKeyAssigned ?
                                (false)
                                :
                                (isNotSimpleMode ?
                                    (
                                        (isRmEmgModel) ?
                                        (!IsEmgKey && !IsTalkKey)
                                        :
                                        (false)
                                    )
                                    :
                                    (false)
                                );
                        // Allowed in every setting mode, including on the Aux and chime keys. Only
                        // the EMG, talk, All and Clear keys refuse them.
                        case EventFunc.RmPagePatternStart:
                        case EventFunc.RmPreliminarySelUnit:
                            return
                                (!IsEmgKey && !IsTalkKey && !IsAllKey && !IsClearKey);
                        // Unlike the case above, the Clear key accepts this function and the Aux
                        // key refuses it.
                        case EventFunc.RmPreliminarySelPattern:
                            return
                                !IsEmgKey && !IsTalkKey && !IsAuxKey && !IsAllKey;
                        // Emergency functions are offered on any station type outside Simple mode,
                        // except on the EMG, talk, Aux, All and Clear keys.
                        case EventFunc.EmgWarningSignal:
                        case EventFunc.ZoneVolumeAdjust:
                        case EventFunc.EmgPatternStart:
                        case EventFunc.EmgPatternStartStop:
                        case EventFunc.EmgPatternStop:
                        case EventFunc.EmgManualControl:
                        case EventFunc.EmgSeqStop:
                        case EventFunc.EmgSeqPhaseStop:
                            return
                                funcKeyNothingAssigned ?
                                (false)
                                :
                                (isNotSimpleMode ?
                                    (!IsEmgKey && !IsTalkKey)
                                    :
                                    false
                                );
                        // On a 500-model station these are never offered: Aux, All, Clear and the
                        // chime keys fail the first test, and the talk and numbered keys have
                        // fiveOnly set. On other models they follow the EMG and talk rule outside
                        // Simple mode.
                        case EventFunc.EmgRecover:
                        case EventFunc.EmgEvSilence:
                        case EventFunc.EmgEvBroadcast:
                        case EventFunc.EmgAcknowledge:
                            return
                                chimeKeyAssigned ?
                                (false)
                                :
                                (isNotSimpleMode ?
                                    (
                                        fiveOnly ?
                                        (false)
                                        :
                                        (!IsEmgKey && !IsTalkKey)
                                    )
                                    :
                                    false
                                );
                        // Only the talk and emergency-talk keys can hold the talk function, which
                        // is also their default in setFunctionList.
                        case EventFunc.RmTalk:
                            return IsTalkKey;
                        // Any function not listed above is never offered on an RM key.
                        default:
                            return false;
                    }
                }

                /// <summary>
                /// Raises change notifications for every list, label and selection that the row
                /// exposes, so bindings re-read them all after selections are kept without being
                /// reset.
                /// </summary>
                protected virtual void allPropertyChanged()
                {
                    RaisePropertyChanged("FunctionList");
                    RaisePropertyChanged("Content1List");
                    RaisePropertyChanged("Content2List");
                    RaisePropertyChanged("Content3List");
                    RaisePropertyChanged("Content4List");
                    RaisePropertyChanged("ControlOutputList");

                    RaisePropertyChanged("Name");
                    RaisePropertyChanged("FunctionLabel");
                    RaisePropertyChanged("IsFunctionLabelVisible");
                    RaisePropertyChanged("SelectedFunction");
                    RaisePropertyChanged("SelectedFunctionName");
                    RaisePropertyChanged("SelectedContent1");
                    RaisePropertyChanged("SelectedContent2");
                    RaisePropertyChanged("SelectedContent3");
                    RaisePropertyChanged("SelectedContent4");
                    RaisePropertyChanged("SelectedControlOutput");
                }

                #endregion
            }

            /// <summary>
            /// The talk-key row of an emergency-capable station. It carries a companion row for the
            /// emergency-talk key with the same header, and it passes each refresh on to that row.
            /// </summary>
            public class RmTalkInputData : RmInputData
            {
                #region Property

                public RmInputData EmgTalk { get; }

                #endregion

                #region Method

                public RmTalkInputData(string rowHeader, string termId, ShareData sd)
                    : base(rowHeader, termId, sd)
                {
                    EmgTalk = new RmInputData(rowHeader, AppConst.EventRmKey_EmgTalk, sd);
                }

                public override void Refresh(bool initFuncList, bool verify)
                {
                    base.Refresh(initFuncList, verify);
                    if (EmgTalk != null)
                    {
                        EmgTalk.Refresh(initFuncList, verify);
                    }
                }

                #endregion
            }

            /// <summary>
            /// Plain holder of one RMUnit's attributes, filled by createIDList. rmCount_ holds the
            /// parsed RKeyCount and is a field so that int.TryParse can write to it directly.
            /// </summary>
            public class RemoconInfo
            {
                public string unitID_;
                public string rmID_;
                public string rmModel_;
                public string rmType_;
                public int rmCount_;

                public string UnitModelName
                {
                    get
                    {
                        // Looks up the display name of the owning unit by unit ID, passing an
                        // empty string as the fallback argument.
                        return XDocMan.Instance.GetVxUnitName(unitID_, string.Empty, false);
                    }
                }

                public string RmModelName
                {
                    get
                    {
                        // Only the 200SF, 300X and 500 models have display names; any other model
                        // gives an empty string.
                        if (rmModel_ == AppConst.RmModel_200SF)
                        {
                            return ResourceServiceLib.Properties.Resources.UiEqu_RM_200SF;
                        }
                        else if (rmModel_ == AppConst.RmModel_300X)
                        {
                            return ResourceServiceLib.Properties.Resources.UiEqu_RM_300X;
                        }
                        else if (rmModel_ == AppConst.RmModel_500)
                        {
                            return ResourceServiceLib.Properties.Resources.UiEqu_RM_500;
                        }
                        return string.Empty;
                    }
                }

                public string RmTypeName
                {
                    get
                    {
                        // Both is shown as the Emergency name and the Business name joined by a
                        // slash; an unknown type gives an empty string.
                        if (rmType_ == AppConst.RmType_Normal)
                        {
                            return ResourceServiceLib.Properties.Resources.UiRMCfg_Business;
                        }
                        else if (rmType_ == AppConst.RmType_Emergency)
                        {
                            return ResourceServiceLib.Properties.Resources.UiRMCfg_Emergency;
                        }
                        else if (rmType_ == AppConst.RmType_Both)
                        {
                            return ResourceServiceLib.Properties.Resources.UiRMCfg_Emergency + "/" + ResourceServiceLib.Properties.Resources.UiRMCfg_Business;
                        }
                        return string.Empty;
                    }
                }

                /// <summary>
                /// 200SF and 300X stations have their base function keys plus a fixed number of
                /// keys per extension unit. An RM-500 has only the extension keys, and an unknown
                /// model has none. For a count of 2 on a 200SF the result is RmFunctionKey200SF + 2
                /// × RmExtendKey200SF.
                /// </summary>
                public int RmFunctionKeyCount
                {
                    get
                    {
                        int retCount = 0;
                        if (rmModel_ == AppConst.RmModel_200SF)
                        {
                            retCount = AppConst.RmFunctionKey200SF + AppConst.RmExtendKey200SF * rmCount_;
                        }
                        else if (rmModel_ == AppConst.RmModel_300X)
                        {
                            retCount = AppConst.RmFunctionKey300X + AppConst.RmExtendKey300X * rmCount_;
                        }
                        else if (rmModel_ == AppConst.RmModel_500)
                        {
                            retCount = DataConst.RmExtKey_500 * rmCount_;
                        }
                        return retCount;
                    }
                }

                public string RmExplain
                {
                    get
                    {
                        // Fills the resource format string with the unit name, unit ID, RM ID,
                        // model name and type name, in that order.
                        return string.Format(ResourceServiceLib.Properties.Resources.UiEvent_RmExplain, UnitModelName, unitID_, rmID_, RmModelName, RmTypeName);
                    }
                }

                /// <summary>
                /// Left-pads each ID to three characters with zeros and joins them: unit "1" and RM
                /// "12" give "001012". IDs longer than three characters are kept whole, not
                /// truncated.
                /// </summary>
                public static string UniqueKey(string unitId, string rmId)
                {
                    return unitId.PadLeft(3, '0') + rmId.PadLeft(3, '0');
                }
            }
        }
        #endregion
    }
}
