/*
 * Edits which input source feeds each speaker-output zone of every VX-3000 unit, for one selected
 * base pattern in the shared XML document held by XDocMan. The panel constructor creates a
 * DataSource, makes it the DataContext and routes pattern navigation, "all", copy, paste and
 * visibility changes to it. DataSource keeps the current pattern number, a per-kind cache of
 * selectable input sources built from the XML, one UnitData per unit and per-area groupings of
 * those units. Assigning PatternNo refreshes every UnitData, which reads and writes zone bitmask
 * strings on VX elements under the pattern's InputSource elements. UnitData caches per-zone
 * element lookups until the pattern number changes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ResourceServiceLib.Properties;
using Helper;
using DataClass.vxd;
using DataClass;

namespace MelraRel.CommonCtrl.Pattern
{
    using InputSourceInfoList = ObservableCollection<InputSourceInfo>;

    public partial class BasePatternPanel : System.Windows.Controls.UserControl
    {
        public BasePatternPanel()
        {
            InitializeComponent();
            DataSource ds = new DataSource();
            // Visibility changes go to the data source, which rebuilds its lists when the panel is
            // shown again.
            IsVisibleChanged += ds.IsVisibleChanged;
            CommandBindings.Add(new CommandBinding(ApplicationContext.PrevNoClicked, ds.PrevNoCmdExecuted, ds.PrevNoCmdCanExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationContext.NextNoClicked, ds.NextNoCmdExecuted, ds.NextNoCmdCanExecuted));
            // No can-execute handler is given, so the panel never disables this command itself.
            CommandBindings.Add(new CommandBinding(ApplicationContext.AllClicked, ds.AllCmdExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ds.CopyCmdExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ds.PasteCmdExecuted, ds.PasteCmdCanExecuted));
            // The DataContext is set last. SetPatternNo depends on it still holding this
            // DataSource.
            DataContext = ds;
        }

        /// <summary>
        /// Does nothing if the DataContext has been replaced by something other than a DataSource.
        /// </summary>
        public void SetPatternNo(string no)
        {
            (DataContext as DataSource)?.SetPatternNo(no);
        }

        public class DataSource : DataSourceBase
        {
            private string patternNo_;
            private ObservableCollection<Tuple<string, string>> patternNoList_;
            private InputSourceInfo selectedInputSource_;
            private InputSourceInfoList inputSourceList_;
            private ObservableCollection<UnitData> sourceList_;

            /// <summary>
            /// One entry per area index from 0 up to MaxNetworkArea minus 1, created once. Each
            /// UnitList stays null, and HasUnits false, until Update runs during a rebuild.
            /// </summary>
            public NetworkAreaInfo[] NetworkAreaList { get; } = Enumerable.Range(0, DataConst.MaxNetworkArea).Select(x => new NetworkAreaInfo((ushort)x)).ToArray();

            public bool IsPatternEditable
            {
                // True when the unit configuration holds at least one VX-3000Unit or
                // ExtNWAudioUnit element.
                get => XDocMan.Instance.IsExist("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit") || XDocMan.Instance.IsExist("//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit");
            }

            public string PatternNo
            {
                get => patternNo_;
                // There is no equality check. Every assignment re-raises both notifications and
                // refreshes all units, so sourceList_ must exist before the first assignment.
                set
                {
                    patternNo_ = value;
                    RaisePropertyChanged("PatternNo");
                    RaisePropertyChanged("PatternName");
                    refreshGrid();
                }
            }
            public string PatternName
            {
                // Reads the Name attribute of the BasePattern whose ID equals the current number.
                // If the element or attribute is missing, the default name from DefaultElement is
                // used.
                get => XDocMan.Instance.GetAttr($@"//VX3000System/SystemPreset/Pattern/BasePattern[@ID='{patternNo_}']", "Name", DefaultElement.GetName(DefaultElement.eNames.eBasePattern, patternNo_));
                set
                {
                    // The created flag is ignored. If no element is returned, the write is
                    // skipped, but the document is still marked modified.
                    XDocMan.Instance.InitPattern_BasePattern(patternNo_, out bool c)?.SetAttributeValue("Name", value);
                    XDocMan.Instance.IsModified = true;
                    RaisePropertyChanged("PatternName");
                }
            }
            public ObservableCollection<Tuple<string, string>> PatternNoList { get => patternNoList_; }

            private Dictionary<eInputSourceKind, InputSourceInfoList> inputSourceMan_ = new Dictionary<eInputSourceKind, InputSourceInfoList>();
            private eInputSourceKind defaultSelectedSourceKind { get => eInputSourceKind.eSource_Ev; }

            private eInputSourceKind sourceKind_ = eInputSourceKind.eUnknown;
            /// <summary>
            /// The list is fetched before notifying so that bound views see the new list, and then
            /// the first entry is selected. For the four known kinds that entry is always "None".
            /// For any other kind the list is null and the selection becomes null.
            /// </summary>
            public eInputSourceKind SelectedSourceKind
            {
                get => sourceKind_;
                set
                {
                    sourceKind_ = value;
                    inputSourceList_ = getInputSourceList(value);
                    RaisePropertyChanged("SelectedSourceKind");
                    RaisePropertyChanged("InputSourceList");
                    SelectedInputSource = InputSourceList?.FirstOrDefault();
                }
            }
            public InputSourceInfo SelectedInputSource
            {
                get => selectedInputSource_;
                // Can-execute is re-queried only for a non-null selection. With no selection, both
                // predicates return false anyway.
                set
                {
                    selectedInputSource_ = value;
                    RaisePropertyChanged("SelectedInputSource");
                    if (selectedInputSource_ != null)
                    {
                        CheckZone.RaiseCanExecuteChanged();
                        CheckNetworkAreaAllZone.RaiseCanExecuteChanged();
                    }
                }
            }
            public InputSourceInfoList InputSourceList { get => inputSourceList_; }
            public ObservableCollection<UnitData> SourceList { get => sourceList_; }

            public RelayCommand CheckZone { get; }
            public RelayCommand CheckVxAllZone { get; }
            public RelayCommand CheckNetworkAreaAllZone { get; }

            private List<string> copiedData_ = new List<string>();

            public DataSource()
            {
                // CheckVxAllZone has no predicate, so it stays enabled even when no input source
                // is selected. Its handler then returns early.
                CheckZone = new RelayCommand(DoCheckZone, CanDoCheckZone);
                CheckVxAllZone = new RelayCommand(DoCheckVxAllZone);
                CheckNetworkAreaAllZone = new RelayCommand(DoCheckNetworkAreaAllZone, CanDoCheckNetworkAreaAllZone);
                // The order matters: the pattern list comes first, then the units, then PatternNo
                // (whose setter refreshes those units), then the source kind, which builds the
                // source list and selects its first entry. An empty pattern list gives an empty
                // PatternNo.
                patternNoList_ = createBasePatternNoList();
                sourceList_ = createUnitDataNoList();
                PatternNo = patternNoList_?.FirstOrDefault()?.Item2 ?? string.Empty;
                SelectedSourceKind = defaultSelectedSourceKind;
            }
            /// <summary>
            /// The parameter is a list index, not a pattern ID. Because each Item2 equals its own
            /// index, parameter "3" selects PatternNoList[2], whose ID is "2". Index 0, an
            /// unparsable parameter or an index past the end does nothing.
            /// </summary>
            public void PrevNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (int.TryParse(e?.Parameter?.ToString(), out int i) && i > 0 && i < PatternNoList.Count)
                {
                    PatternNo = PatternNoList[i - 1].Item2;
                }
            }
            public void NextNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Parameter "0" selects PatternNoList[1], which is ID "1". The last index does
                // nothing because i + 1 must stay inside the list.
                if (int.TryParse(e?.Parameter?.ToString(), out int i) && i >= 0 && i + 1 < PatternNoList.Count)
                {
                    PatternNo = PatternNoList[i + 1].Item2;
                }
            }

            /// <summary>
            /// The buffer is cleared first, so copying a pattern that has no element leaves an
            /// empty buffer, which disables Paste. Child elements are stored as strings, so later
            /// edits to the source pattern do not change what is pasted.
            /// </summary>
            public void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                copiedData_.Clear();
                XElement emt = XDocMan.Instance.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/Pattern/BasePattern[@ID='" + PatternNo + "']");
                if (emt != null)
                {
                    foreach (var elm in emt.Elements())
                    {
                        copiedData_.Add(elm.ToString());
                    }
                }
            }
            /// <summary>
            /// Replaces every child of the current pattern with parsed copies of the buffer.
            /// </summary>
            public void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (copiedData_.Count > 0)
                {
                    var e1 = XDocMan.Instance.InitPattern_BasePattern(PatternNo, out bool c1);
                    // Any exception ends the paste silently. Removals and additions that had
                    // already happened stay in the document.
                    try
                    {
                        e1.RemoveNodes();
                        foreach (var elm in copiedData_)
                        {
                            XElement data = XElement.Parse(elm);
                            if (data != null)
                            {
                                e1.Add(data);
                            }
                        }
                        XDocMan.Instance.IsModified = true;
                        // The cached per-zone elements point into the removed nodes, so each
                        // unit's cache is cleared.
                        foreach (var ud in SourceList)
                        {
                            ud.Reset();
                        }
                        // An empty property name tells bindings that every property may have
                        // changed.
                        RaisePropertyChanged("");
                    }
                    catch
                    {
                    }
                }
            }

            public void PrevNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                // Uses the pattern ID, which equals its list index. The command is enabled for
                // every pattern except ID "0". An empty or non-numeric PatternNo disables it.
                e.CanExecute = int.TryParse(PatternNo, out int i) && i > 0;
            }
            public void NextNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                // Enabled unless PatternNo is the last index. For example, with BasePatternMax
                // entries, ID BasePatternMax-1 disables it.
                e.CanExecute = int.TryParse(PatternNo, out int i) && i + 1 < PatternNoList.Count;
            }
            /// <summary>
            /// Applies a toggle across every unit. If any in-use zone of any unit holds a different
            /// source, or none, every zone gets the selected source. If all zones already hold it,
            /// NoItem is passed and every zone is cleared.
            /// </summary>
            public void AllCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                InputSourceInfo info = SelectedInputSource;
                if (info != null)
                {
                    var kind = SourceList.Any(ud => ud.IsDiffSourceExists(info.Kind, info.param_)) ? info.Kind : AppConst.NoItem;
                    foreach (var data in SourceList)
                    {
                        // toggle is false so that AllSet uses the kind chosen here instead of
                        // deciding per unit.
                        data.AllSet(kind, info.param_, false);
                    }
                }
            }
            public void PasteCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = copiedData_.Count > 0;
            }

            public void OnNetworkViewModeChanged()
            {
                // Flips the shared view-mode flag and then re-queries the area command.
                ApplicationContext.Instance.NetworkViewMode = !ApplicationContext.Instance.NetworkViewMode;
                CheckNetworkAreaAllZone.RaiseCanExecuteChanged();
            }

            /// <summary>
            /// The parameter is the clicked element. Its DataContext supplies the UnitData and its
            /// Tag supplies the zone id. Any missing piece makes the click do nothing.
            /// </summary>
            private void DoCheckZone(object parameter)
            {
                InputSourceInfo i = SelectedInputSource;
                if (i == null)
                {
                    return;
                }
                FrameworkElement el = parameter as FrameworkElement;
                if (el == null)
                {
                    return;
                }
                UnitData ud = el.DataContext as UnitData;
                if (ud == null)
                {
                    return;
                }
                int id;
                if (!int.TryParse(el.Tag?.ToString(), out id))
                {
                    return;
                }
                // Uses Set with toggle on: clicking a zone that already holds the selected source
                // clears it, and clicking a zone with another source moves it to the selected one.
                ud.Set(id, i.Kind, i.param_);
            }

            /// <summary>
            /// The parameter is the UnitData itself. AllSet with toggle on fills every in-use zone
            /// of this one unit, or clears them all if they already hold the selected source.
            /// </summary>
            private void DoCheckVxAllZone(object parameter)
            {
                InputSourceInfo i = SelectedInputSource;
                if (i == null)
                {
                    return;
                }
                UnitData ud = parameter as UnitData;
                if (ud == null)
                {
                    return;
                }
                ud.AllSet(i.Kind, i.param_);
            }
            /// <summary>
            /// Works the same way as AllCmdExecuted, but only over the units of one network area. A
            /// wait cursor is shown while the zones are written.
            /// </summary>
            private void DoCheckNetworkAreaAllZone(object parameter)
            {
                InputSourceInfo sis = SelectedInputSource;
                if (sis == null)
                {
                    return;
                }
                NetworkAreaInfo area = parameter as NetworkAreaInfo;
                if (area == null)
                {
                    return;
                }
                using (WaitCursor wc = new WaitCursor())
                {
                    var kind = area.UnitList.Any(ud => ud.IsDiffSourceExists(sis.Kind, sis.param_)) ? sis.Kind : AppConst.NoItem;
                    foreach (var data in area.UnitList)
                    {
                        data.AllSet(kind, sis.param_, false);
                    }
                }
            }

            /// <summary>
            /// Checks the same parameter shape as DoCheckZone, then asks the unit whether this zone
            /// may take the selected source.
            /// </summary>
            private bool CanDoCheckZone(object parameter)
            {
                InputSourceInfo i = SelectedInputSource;
                if (i == null)
                {
                    return false;
                }
                FrameworkElement el = parameter as FrameworkElement;
                if (el == null)
                {
                    return false;
                }
                UnitData ud = el.DataContext as UnitData;
                if (ud == null)
                {
                    return false;
                }
                int id;
                if (!int.TryParse(el.Tag?.ToString(), out id))
                {
                    return false;
                }
                return ud.IsEnable(id, i.Kind, i.param_);
            }

            private bool CanDoCheckNetworkAreaAllZone(object parameter)
            {
                InputSourceInfo sis = SelectedInputSource;
                if (sis == null)
                {
                    return false;
                }
                NetworkAreaInfo area = parameter as NetworkAreaInfo;
                if (area == null)
                {
                    return false;
                }
                // Zone id -1 asks whether a unit has any usable output at all. The area is enabled
                // if at least one of its units accepts the source. An area with no units (an empty
                // UnitList) is disabled.
                return area.UnitList.Any(x => x.IsEnable(-1, sis.Kind, sis.param_));
            }

            private ObservableCollection<Tuple<string, string>> createBasePatternNoList()
            {
                var list = new ObservableCollection<Tuple<string, string>>();
                foreach (int i in Enumerable.Range(0, AppConst.BasePatternMax))
                {
                    // Item1 is the 1-based label and Item2 the 0-based ID. For example, i = 0
                    // gives ("1", "0").
                    list.Add(new Tuple<string, string>((i + 1).ToString(), i.ToString()));
                }
                return list;
            }

            /// <summary>
            /// Builds a kind's list on first request and caches it. Unknown kinds return null and
            /// are not cached. The notification overrides clear the cache so that XML changes are
            /// picked up.
            /// </summary>
            private InputSourceInfoList getInputSourceList(eInputSourceKind kind)
            {
                if (!inputSourceMan_.ContainsKey(kind))
                {
                    switch (kind)
                    {
                        case eInputSourceKind.eSource_Ev:
                            inputSourceMan_[kind] = createInputSourceEvList();
                            break;
                        case eInputSourceKind.eSource_AnalogIn:
                            inputSourceMan_[kind] = createInputSourceAnalogInList();
                            break;
                        case eInputSourceKind.eSource_RmAux:
                            inputSourceMan_[kind] = createInputSourceRmAuxList();
                            break;
                        case eInputSourceKind.eSource_NwUnit:
                            inputSourceMan_[kind] = createInputSourceNwUnitList();
                            break;
                        default:
                            return null;
                    }
                }
                return inputSourceMan_[kind];
            }
            private InputSourceInfoList createInputSourceEvList()
            {
                var list = new InputSourceInfoList();
                // Every list starts with a "None" entry that has the NoItem kind and no
                // parameters. Selecting it clears zones.
                list.Add(new InputSourceInfo(ResourceServiceLib.Properties.Resources.UiCommon_None, AppConst.NoItem, null, null));
                // Only EV sources whose Type is the BGM type are listed, ordered by numeric ID.
                // Each entry's parameters are just the EV number.
                var elist = XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/EVSetting/EVSource[@Type='" + AppConst.EvSourceType_BGM + "']").OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value));
                foreach (var e in elist)
                {
                    var evNo = e.Attribute("ID")?.Value;
                    var evType = e.Attribute("Type")?.Value;
                    if (evNo != null && evType != null)
                    {
                        list.Add(new InputSourceInfo(e.Attribute("Name")?.Value ?? string.Empty, AppConst.InputSourceKind_Ev, evType, new string[] { evNo }));
                    }
                }
                return list;
            }
            /// <summary>
            /// VX-3000使用状態に応じてリスト生成
            /// </summary>
            /// <returns></returns>
            private InputSourceInfoList createInputSourceAnalogInList()
            {
                var list = new InputSourceInfoList();
                list.Add(new InputSourceInfo(ResourceServiceLib.Properties.Resources.UiCommon_None, AppConst.NoItem, null, null));
                // Scans the VX-3000 units in numeric ID order. Each usable BGM analog input
                // becomes an entry with parameters [unit ID, input ID].
                var elist = XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value));
                foreach (var e in elist)
                {
                    var uid = e.Attribute("ID")?.Value;
                    if (!string.IsNullOrEmpty(uid))
                    {
                        var binds = new HashSet<string>();
                        foreach (var ei in e.XPathSelectElements("./AudioInput").OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value)))
                        {
                            if (AppConst.IsAnalogInputUseEnable(ei))
                            {
                                var eia = ei.XPathSelectElement("./AnalogInput");
                                if (eia != null)
                                {
                                    var ebind = eia.Attribute("Bind")?.Value;
                                    // Only the first input with a given Bind value is considered.
                                    // The check comes before the type test, so a group whose first
                                    // input is not BGM adds nothing, even if later inputs in that
                                    // group are BGM.
                                    if (binds.Contains(ebind))
                                    {
                                        continue;
                                    }
                                    binds.Add(ebind);
                                    var ctype = eia.Attribute("Type")?.Value;
                                    if (ctype == AppConst.EvSourceType_BGM)
                                    {
                                        var ainId = ei.Attribute("ID")?.Value;
                                        list.Add(new InputSourceInfo(ei.Attribute("Name")?.Value ?? string.Empty, AppConst.InputSourceKind_AnalogIn, ctype, new string[] { uid, ainId }));
                                    }
                                }
                            }
                        }
                        // Then adds this unit's unbound BGM audio inputs from Vxd, ordered by Key.
                        // Their type string is the numeric byte value of the EV type.
                        var pm = XDocMan.Instance.Vxd.Vx[(ushort)XDocMan.StringToInt(uid)]?.Pm;
                        if (pm != null)
                        {
                            foreach (var alias in pm.AudioInput.Values.Where(x => x.AnalogInput?.Type == EvType.BGM && !x.IsBinded).OrderBy(x => x.Key))
                            {
                                list.Add(new InputSourceInfo(alias.Name, AppConst.InputSourceKind_AnalogIn, ((byte)alias.AnalogInput.Type).ToString(), new string[] { uid, alias.AinID.ToString() }));
                            }
                        }
                    }
                }
                return list;
            }
            /// <summary>
            /// RMUnit使用状態に応じてリスト生成
            /// </summary>
            /// <returns></returns>
            private InputSourceInfoList createInputSourceRmAuxList()
            {
                var list = new InputSourceInfoList();
                list.Add(new InputSourceInfo(ResourceServiceLib.Properties.Resources.UiCommon_None, AppConst.NoItem, null, null));
                var elist = XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value));
                foreach (var e in elist)
                {
                    var uid = e.Attribute("ID")?.Value;
                    if (!string.IsNullOrEmpty(uid))
                    {
                        foreach (var er in e.XPathSelectElements("./RMUnit").OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value)))
                        {
                            var model = er.Attribute("Model")?.Value;
                            // Only RM units of the two listed models whose AUX attribute is the
                            // BGM type are offered. Their parameters are [VX unit ID, RM unit ID].
                            if (model == AppConst.RmModel_300X || model == AppConst.RmModel_500)
                            {
                                var ctype = er.Attribute("AUX")?.Value;
                                if (ctype == AppConst.EvSourceType_BGM)
                                {
                                    var rmId = er.Attribute("ID")?.Value;
                                    list.Add(new InputSourceInfo(er.Attribute("Name")?.Value ?? string.Empty, AppConst.InputSourceKind_RmAux, ctype, new string[] { uid, rmId }));
                                }
                            }
                        }
                    }
                }
                return list;
            }
            private InputSourceInfoList createInputSourceNwUnitList()
            {
                var list = new InputSourceInfoList();
                list.Add(new InputSourceInfo(ResourceServiceLib.Properties.Resources.UiCommon_None, AppConst.NoItem, null, null));
                var elist = XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit").OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value));
                foreach (var e in elist)
                {
                    var uid = e.Attribute("ID")?.Value;
                    if (!string.IsNullOrEmpty(uid))
                    {
                        // Uses the same filter as the analog list, but over ExtNWAudioUnit inputs
                        // and without the Bind de-duplication.
                        foreach (var ei in e.XPathSelectElements("./AudioInput").OrderBy(p => XDocMan.StringToInt(p.Attribute("ID")?.Value)))
                        {
                            if (AppConst.IsAnalogInputUseEnable(ei))
                            {
                                var eia = ei.XPathSelectElement("./AnalogInput");
                                if (eia != null)
                                {
                                    var ctype = eia.Attribute("Type")?.Value;
                                    if (ctype == AppConst.EvSourceType_BGM)
                                    {
                                        var ainId = ei.Attribute("ID")?.Value;
                                        list.Add(new InputSourceInfo(ei.Attribute("Name")?.Value ?? string.Empty, AppConst.InputSourceKind_NwUnit, ctype, new string[] { uid, ainId }));
                                    }
                                }
                            }
                        }
                    }
                }
                return list;
            }

            private ObservableCollection<UnitData> createUnitDataNoList()
            {
                // The closure reads PatternNo on each call, so the units follow pattern changes
                // without being rebuilt.
                var pn = new Func<string>(() => PatternNo);
                var elist = XDocMan.Instance.GetAttrs("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit/@ID").Select(e => XDocMan.StringToInt(e)).OrderBy(e => e);
                var list = new ObservableCollection<UnitData>();
                foreach (int e in elist)
                {
                    // The IDs are sorted ascending, so entries equal to int.MaxValue come last.
                    // Breaking at the first one drops all of them.
                    if (e == int.MaxValue)
                    {
                        break;
                    }
                    list.Add(new UnitData(pn, e));
                }
                return list;
            }

            /// <summary>
            /// Runs only while the owner is visible. An ApplicationContext change triggers a full
            /// rebuild and resets to the first pattern and the default kind. Any other sender only
            /// refreshes the grid.
            /// </summary>
            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    if (sender is ApplicationContext)
                    {
                        inputSourceMan_.Clear();
                        inputSourceList_ = getInputSourceList(defaultSelectedSourceKind);
                        RaisePropertyChanged("InputSourceList");
                        // The unit list is rebuilt before the areas are regrouped and before
                        // PatternNo is assigned, so both work with the new units.
                        sourceList_ = createUnitDataNoList();
                        foreach (var area in NetworkAreaList)
                        {
                            area.Update(SourceList);
                        }
                        PatternNo = patternNoList_?.FirstOrDefault()?.Item2 ?? string.Empty;
                        SelectedSourceKind = defaultSelectedSourceKind;
                    }
                    refreshGrid();
                }
            }

            /// <summary>
            /// Rebuilds the source cache, the unit list and the area groupings every time the panel
            /// becomes visible, keeping the current source kind.
            /// </summary>
            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                inputSourceMan_.Clear();
                inputSourceList_ = getInputSourceList(SelectedSourceKind);
                RaisePropertyChanged("InputSourceList");
                sourceList_ = createUnitDataNoList();
                foreach (var area in NetworkAreaList)
                {
                    area.Update(SourceList);
                }
                // If something changed while the panel was hidden, it returns to the first
                // pattern. SetPatternNo clears this flag so that an explicit choice survives.
                if (propertyChangedDuringHide_)
                {
                    PatternNo = patternNoList_?.FirstOrDefault()?.Item2 ?? string.Empty;
                }
                // A null list means the current kind is not one of the four known kinds, so the
                // default kind is restored. Otherwise, a missing selection is filled with the
                // first entry. If a selection exists, the command states are only re-queried.
                if (inputSourceList_ == null)
                {
                    SelectedSourceKind = defaultSelectedSourceKind;
                }
                else if (SelectedInputSource == null)
                {
                    SelectedInputSource = inputSourceList_.FirstOrDefault();
                }
                else
                {
                    CheckZone.RaiseCanExecuteChanged();
                    CheckNetworkAreaAllZone.RaiseCanExecuteChanged();
                }
                base.notifyToVisible(sender, e);
            }
            /// <summary>
            /// Raises change notifications on every unit so that their names and zone assignments
            /// are re-read for the current pattern.
            /// </summary>
            protected void refreshGrid()
            {
                foreach (var data in SourceList)
                {
                    data.Refresh();
                }
                if (SelectedInputSource != null)
                {
                    CheckZone.RaiseCanExecuteChanged();
                    CheckNetworkAreaAllZone.RaiseCanExecuteChanged();
                }
            }

            public void SetPatternNo(string no)
            {
                // Clears the flag before assigning, so the next notifyToVisible keeps this number
                // instead of resetting to the first pattern.
                propertyChangedDuringHide_ = false;
                PatternNo = no;
            }

            /// <summary>
            /// One grid row per VX-3000 unit. Each zone of the row shows and sets the input source
            /// whose VX element has this zone's bit set in its Zone attribute.
            /// </summary>
            public class UnitData : BaseInterface, IZoneUnit
            {
                public virtual Accessor<string> AttachedSource { get; }

                public ushort VxID { get; }
                public string UnitID { get; }
                public string Model { get; }
                public bool ABasIndividual { get; }
                public string MyArea { get; }

                public UnitData(Func<string> getPatternNo, int unitId) : base(getPatternNo)
                {
                    // Each zone's display text comes from getAttachedSourceName. An empty string
                    // is the default.
                    AttachedSource = new Accessor<string>(getAttachedSourceName, null, string.Empty);
                    VxID = (ushort)unitId;
                    UnitID = VxID.ToString();
                    XElement vx = XDocMan.Instance.XVX3000Unit(UnitID);
                    Model = vx?.Attribute("Model")?.Value ?? string.Empty;
                    // True only for the 3004 model when LineHowToUse is set to the individual-use
                    // value.
                    ABasIndividual = Model == AppConst.VXModel_3004 && vx.Attribute("LineHowToUse")?.Value == AppConst.UseAsIndividual;
                    // Units without a NetworkAreaID attribute fall into the default area.
                    MyArea = vx?.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea;
                }

                //VXDデータのポインタ、未設定ならnull
                public XElement GetElement(string kind, string[] param)
                {
                    bool created;
                    // The created flag is ignored.
                    XElement e = XDocMan.Instance.InitPattern_BasePattern_InputSource_VX(patternNo, kind, UnitID, param, out created);
                    return e;
                }

                public void Refresh()
                {
                    RaisePropertyChanged("TitleName");
                    ContentName.RaisePropertyChanged();
                    AttachedSource.RaisePropertyChanged();
                }
                /// <summary>
                /// Clears the zone cache even if the pattern number has not changed. Paste needs
                /// this because the cached elements were removed from the document.
                /// </summary>
                public void Reset()
                {
                    current_.Clear();
                    AttachedSource.RaisePropertyChanged();
                }

                /// <summary>
                /// Checks run in order. A zone whose output is marked unused is rejected. Without
                /// network areas, everything else is allowed. None and EV sources are allowed
                /// everywhere. Analog sources are allowed within the same area, or across areas
                /// only if the source input is set for unicast and its flag for this unit's area is
                /// set. RM AUX sources are allowed only within the same area. Any other kind is
                /// rejected.
                /// </summary>
                public bool IsEnable(int id, string kind, string[] param)
                {
                    // With id -1, the unit is rejected only when every output is unused. A unit
                    // with no outputs at all is also rejected, because All over an empty set is
                    // true.
                    if (id == -1 ? XDocMan.Instance.XAudioOutput(UnitID).All(x => x.Attribute("SpeakerLineUse")?.Value == AppConst.UnUse) :
                        XDocMan.Instance.XAudioOutput(UnitID, id.ToString(), "SpeakerLineUse") == AppConst.UnUse)
                    {
                        return false;
                    }
                    if (!XDocMan.Instance.IsNetworkAreaEnable)
                    {
                        return true;
                    }
                    if (kind == AppConst.NoItem || kind == AppConst.InputSourceKind_Ev)
                    {
                        return true;
                    }
                    // param[0] is the source's VX unit ID. Its area is compared as a string with
                    // this unit's area.
                    string area = XDocMan.Instance.XVX3000Unit(param[0], "NetworkAreaID") ?? AppConst.DefNetworkArea;
                    if (kind == AppConst.InputSourceKind_AnalogIn)
                    {
                        if (MyArea == area)
                        {
                            return true;
                        }
                        ushort index = df008A_AudioInputForPM.FromAinID((ushort)XDocMan.StringToInt(param[1]));
                        if (index != ushort.MaxValue)
                        {
                            var dat = XDocMan.Instance.Vxd.Vx[(ushort)XDocMan.StringToInt(param[0])]?.Pm?.AudioInput[index];
                            var ain = dat?.AnalogInput;
                            if (ain?.ForUnicast == Use.Use)
                            {
                                // MyArea is parsed to a byte, with 255 when it cannot be parsed.
                                // For example, a unit in area "2" accepts the source only if that
                                // input's flag at index 2 is true.
                                return dat.AnalogInput[DataClass.Utility.ToValue<byte>(MyArea, 255)];
                            }
                        }
                        return false;
                    }
                    else if (kind == AppConst.InputSourceKind_RmAux)
                    {
                        return MyArea == area;
                    }
                    return false;
                }

                /// <summary>
                /// Moves one zone's bit between VX elements. With toggle on, choosing the source
                /// the zone already has clears it. Choosing a different source clears the old bit
                /// and sets the new one. With toggle off, the same source is left alone. NoItem
                /// only clears.
                /// </summary>
                public void Set(int id, string kind, string[] param, bool toggle = true)
                {
                    if (!IsEnable(id, kind, param))
                    {
                        return;
                    }
                    // Resetting first ensures the cached element belongs to the current pattern.
                    resetinnerData();
                    bool modified = false;
                    // Only the cache is consulted here. It is filled by GetAttachedSource, which
                    // the display and IsDiffSourceExists call.
                    if (!current_.TryGetValue(id, out var current))
                    {
                        current = null;
                    }
                    bool diff = !CompareInputSource(current?.Parent, kind, param);
                    if (toggle | diff)
                    {
                        if (current != null)
                        {
                            // The value is padded to ZoneMax characters, and zone 0 is the
                            // rightmost character. For example, if the padded value is "0101",
                            // clearing zone 2 changes index 1 and gives "0001".
                            var cs = (current.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue).PadLeft(AppConst.ZoneMax, '0').ToCharArray();
                            cs[cs.Length - 1 - id] = '0';
                            current.SetAttributeValue("Zone", new string(cs));
                            current_.Remove(id);
                            modified = true;
                        }
                        // A new bit is set only for a real source that differs from the current
                        // one, so with toggle on, re-selecting the same source leaves the zone
                        // empty.
                        if (kind != AppConst.NoItem & diff)
                        {
                            current = GetElement(kind, param);
                            if (current != null)
                            {
                                var ds = (current.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue).PadLeft(AppConst.ZoneMax, '0').ToCharArray();
                                ds[ds.Length - 1 - id] = '1';
                                current.SetAttributeValue("Zone", new string(ds));
                                current_[id] = current;
                                modified = true;
                            }
                        }
                    }
                    if (modified)
                    {
                        XDocMan.Instance.IsModified = true;
                    }
                    AttachedSource.RaisePropertyChanged();
                }

                public void AllSet(string kind, string[] param, bool toggle = true)
                {
                    // With toggle on, if no zone holds a different source, the kind becomes NoItem
                    // and every zone is cleared. Otherwise every zone is set to the given source.
                    string k = (!toggle || IsDiffSourceExists(kind, param)) ? kind : AppConst.NoItem;
                    foreach (int id in ZoneIds)
                    {
                        Set(id, k, param, false);
                    }
                }
                /// <summary>
                /// True if any in-use zone is attached to a different source or to none. A unit
                /// with no in-use zones gives false. The map caches lookups per zone id within this
                /// one call.
                /// </summary>
                public bool IsDiffSourceExists(string kind, string[] param)
                {
                    int[] ids = ZoneIds.ToArray();
                    Dictionary<int, Tuple<string, string[]>> map = new Dictionary<int, Tuple<string, string[]>>(ids.Length);
                    return ids.Any(id =>
                    {
                        if (!map.TryGetValue(id, out var s))
                        {
                            GetAttachedSource(id, out string kind2, out string[] param2);
                            s = new Tuple<string, string[]>(kind2, param2);
                            map[id] = s;
                        }
                        return !CompareInputSourceParam(kind, param, s.Item1, s.Item2);
                    });
                }

                //false=未割り当て
                private bool GetAttachedSource(int id, out string kind, out string[] param)
                {
                    // Cache hits are returned directly. On a miss, the first VX element of the
                    // pattern whose Zone bit for this id is '1' is found and cached.
                    resetinnerData();
                    XElement e = null;
                    if (current_.ContainsKey(id))
                    {
                        e = current_[id];
                    }
                    else
                    {
                        // Zone strings shorter than id + 1 characters count as unset. Without
                        // padding, counting from the right still finds the same bit that Set
                        // writes.
                        e = RefPattern.FirstOrDefault(x => { var zone = x.Attribute("Zone")?.Value; return zone != null && id < zone.Length && zone[zone.Length - 1 - id] == '1'; });
                        if (e != null)
                        {
                            current_[id] = e;
                        }
                    }
                    // The kind and parameters come from the VX element's parent InputSource. No
                    // element gives false.
                    return AnalyzeInputSource(e?.Parent, out kind, out param);
                }

                private string getAttachedSourceName(int id)
                {
                    if (GetAttachedSource(id, out var kind, out var param))
                    {
                        if (kind == AppConst.InputSourceKind_Ev)
                        {
                            // EV sources show the name of their EV source element.
                            return XDocMan.Instance.XEVSource(param[0], "Name") ?? string.Empty;
                        }
                        else if (kind == AppConst.InputSourceKind_AnalogIn)
                        {
                            // For analog sources, the Vxd name is used when the input ID maps to
                            // an index. Otherwise the name comes from the AudioInput element in
                            // the XML.
                            ushort index = df008A_AudioInputForPM.FromAinID((ushort)XDocMan.StringToInt(param[1]));
                            if (index != ushort.MaxValue)
                            {
                                return XDocMan.Instance.Vxd.Vx[(ushort)XDocMan.StringToInt(param[0])]?.Pm?.AudioInput[index]?.Name ?? string.Empty;
                            }
                            return XDocMan.Instance.XAudioInput(param[0], param[1], "Name") ?? string.Empty;
                        }
                        else if (kind == AppConst.InputSourceKind_RmAux)
                        {
                            return XDocMan.Instance.XRMUnit(param[0], param[1], "Name") ?? string.Empty;
                        }
                    }
                    // Unassigned zones and kinds without a naming rule show a single space rather
                    // than an empty string.
                    return " ";
                }

                protected void resetinnerData()
                {
                    // The cache is invalidated lazily: only when a method that uses it sees a new
                    // pattern number.
                    if (currentBasePatternNo_ != patternNo)
                    {
                        current_.Clear();
                        currentBasePatternNo_ = patternNo;
                    }
                }

                //InputSourceのKind、Parameterを取って来る
                private static bool AnalyzeInputSource(XElement e, out string kind, out string[] param)
                {
                    kind = null;
                    param = null;
                    // Any element not named InputSource, including null, gives false with a null
                    // kind and null parameters.
                    if (e?.Name != "InputSource")
                    {
                        return false;
                    }
                    kind = e?.Attribute("Kind")?.Value;
                    if (kind == AppConst.InputSourceKind_Ev)
                    {
                        // EV parameters are [EV number]. Analog parameters are [UnitID, Channel].
                        // RM parameters are [VX unit ID, RM unit ID]. This matches the parameter
                        // order built by the source lists.
                        param = new string[] { e.Element("EV")?.Attribute("No")?.Value };
                    }
                    else if (kind == AppConst.InputSourceKind_AnalogIn)
                    {
                        var es = e.Element("Analog");
                        if (es != null)
                        {
                            param = new string[] { es.Attribute("UnitID")?.Value, es.Attribute("Channel")?.Value };
                        }
                    }
                    else if (kind == AppConst.InputSourceKind_RmAux)
                    {
                        var es = e.Element("RM");
                        if (es != null)
                        {
                            param = new string[] { es.Attribute("VX-UnitID")?.Value, es.Attribute("RM-UnitID")?.Value };
                        }
                    }
                    // Fails when the parameters are null (an unknown kind or a missing child
                    // element) or when any entry is null. For example, an Analog child without a
                    // Channel attribute fails.
                    var failed = param?.Any(p => p == null) != false;
                    return !failed;
                }

                // 引数とエレメントのパラメタを比較
                private static bool CompareInputSource(XElement e, string kind, string[] param)
                {
                    // The success flag is ignored, so failed results are compared with whatever
                    // null or partial values were produced.
                    AnalyzeInputSource(e, out string k, out string[] p);
                    return CompareInputSourceParam(k, p, kind, param);
                }
                /// <summary>
                /// Equal only when the kinds match and the parameter arrays have the same length
                /// and the same entries. Two null arrays count as equal, but a null array never
                /// equals a non-null one.
                /// </summary>
                private static bool CompareInputSourceParam(string kind, string[] param, string cmpKind, string[] cmpParam)
                {
                    if (cmpKind != kind || cmpParam?.Length != param?.Length)
                    {
                        return false;
                    }
                    for (int i = 0; i < cmpParam?.Length; i++)
                    {
                        if (cmpParam[i] != param[i])
                        {
                            return false;
                        }
                    }
                    return true;
                }

                /// <summary>
                /// Yields the IDs of outputs not marked unused, re-reading the XML on each
                /// enumeration. An output with a missing or unparsable ID yields int.MaxValue.
                /// </summary>
                private IEnumerable<int> ZoneIds { get { return from e in XDocMan.Instance.XAudioOutput(UnitID) where e.Attribute("SpeakerLineUse")?.Value != AppConst.UnUse select XDocMan.AttrToInt(e, "ID", int.MaxValue); } }
                /// <summary>
                /// Collects the VX elements with this unit's ID under every InputSource of the
                /// current pattern. The result is empty if the pattern element does not exist.
                /// </summary>
                private IEnumerable<XElement> RefPattern { get => XDocMan.Instance.XBasePattern(patternNo)?.Elements("InputSource").SelectMany(x => x.Elements("VX").Where(y => y.Attribute("ID")?.Value == UnitID)) ?? XDocMan.XEmpty; }
                private string currentBasePatternNo_ = string.Empty;
                /// <summary>
                /// Maps a zone id to the VX element whose Zone bit is set for that zone. It is
                /// valid only for currentBasePatternNo_.
                /// </summary>
                private Dictionary<int, XElement> current_ = new Dictionary<int, XElement>();

                public override string TitleName { get => XDocMan.Instance.GetVxUnitName(UnitID); }
                /// <summary>
                /// The zone's label is the Name attribute of the matching audio output of this
                /// unit, or empty.
                /// </summary>
                protected override string getContentName(int id) { return XDocMan.Instance.XAudioOutput(UnitID, id.ToString(), "Name") ?? string.Empty; }
            }

            /// <summary>
            /// Groups the units by network area so that a whole area can be assigned at once.
            /// </summary>
            public class NetworkAreaInfo : INotifyPropertyChanged
            {
                public ushort ID { get; }
                public UnitData[] UnitList { get; private set; }

                /// <summary>
                /// Falls back to the default area name when the Vxd area entry or its name is
                /// missing.
                /// </summary>
                public string Name { get => XDocMan.Instance.Vxd.NetworkArea[ID]?.Name ?? df0097_NetworkArea.GetDefName(ID); }
                public bool HasUnits { get => UnitList != null && UnitList.Length != 0; }
                public NetworkAreaInfo(ushort id)
                {
                    ID = id;
                }
                public void Update(IEnumerable<UnitData> allVx)
                {
                    var netid = ID.ToString();
                    // Units whose NetworkAreaID string, or the default area, equals this area's
                    // index as a string are kept, sorted by VxID. The match is a plain string
                    // comparison.
                    UnitList = allVx.Where(x => (XDocMan.Instance.XVX3000Unit(x.UnitID, "NetworkAreaID") ?? AppConst.DefNetworkArea) == netid).OrderBy(x => x.VxID).ToArray();
                    NotifyPropertyChanged("Name");
                    NotifyPropertyChanged("UnitList");
                    NotifyPropertyChanged("HasUnits");
                }

                #region INotifyPropertyChanged members
                public event PropertyChangedEventHandler PropertyChanged;

                /// <summary>
                /// Callers pass property names explicitly, so the caller-name default is not used
                /// here.
                /// </summary>
                private void NotifyPropertyChanged([CallerMemberName] String propertyName = null)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
                #endregion
            }
        }
    }
}
