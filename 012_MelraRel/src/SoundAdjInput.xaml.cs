/*
 * Backs the input sound-adjustment screen. It lists selectable inputs and keeps one set of volume,
 * equalizer, compressor, FBS and VOX models in step with the configuration XML for whichever input
 * is selected. Each input is identified by one packed number, the unit ID shifted left 16 bits
 * OR'd with the channel. Changing the selection reloads every model from the XML. Edits raised
 * through the models' PropertyChanged go back into the XML for the selected channel and each
 * channel bound to it, and mark the document modified. Copy, paste, reset and send-to-device
 * commands work on that same selection, and the outer control creates the data source and wires
 * these commands to it.
 */
namespace MelraRel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using ClassLibrary;
    using DataClass;
    using DataClass.vxd;
    using MelraRel.CommonCtrl.Pattern;

    /// <summary>
    /// SoundAdjInput.xaml の相互作用ロジック
    /// </summary>
    public partial class SoundAdjInput
    {
        /// <summary>
        /// View model bound as the control's DataContext. It owns the edit models, the input list
        /// and the packed selection that every load and save method decodes through
        /// parseSelectedID.
        /// </summary>
        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// イコライザー画面入力種別
            /// </summary>
            public enum InputKind
            {
                /// <summary>VX音声入力</summary>
                VxAudioIn = 0x01,

                /// <summary>PM音声入力</summary>
                PmAudioIn = 0x02,

                /// <summary>RSリンク</summary>
                RsLink = 0x04,

                /// <summary>不明</summary>
                Unknown = 0x00,
            }
            /// <summary>
            /// Clipboard for Copy/Paste. Item1 is the Volume attribute text and Item2 is the
            /// serialized InputSetting element, and either may be null. It stays null until the
            /// first Copy, so paste is disabled before then.
            /// </summary>
            private Tuple<string, string> copiedData_ = null;

            /// <summary>
            /// Backing field for IsEnable. It starts false until a channel scan finds at least one
            /// input.
            /// </summary>
            private bool isEnable_ = false;

            /// <summary>IDリスト</summary>
            public ObservableCollection<Tuple<string, int>> IDList { get; private set; } = new ObservableCollection<Tuple<string, int>>();

            /// <summary>
            /// True when the last channel scan found at least one input. The setter raises
            /// PropertyChanged only when the value actually flips, so repeated scans with the same
            /// outcome stay silent.
            /// </summary>
            public bool IsEnable
            {
                get
                {
                    return this.isEnable_;
                }
                protected set
                {
                    if (this.isEnable_ != value)
                    {
                        this.isEnable_ = value;
                        this.RaisePropertyChanged("IsEnable");
                    }
                }
            }

            /// <summary>VX入力音量コントロールビューモデル</summary>
            public VolumeCtrlViewModel VolumeModel { get; private set; }

            /// <summary>イコライザーモデル</summary>
            public EQPanelViewModel EQModel { get; private set; } = new EQPanelViewModel();

            public VoxPanelViewModel VoxModel { get; private set; } = new VoxPanelViewModel();

            /// <summary>
            /// Packed selection (unit &lt;&lt; 16 | channel). The initial int.MinValue differs from
            /// any ID that CombineID can produce, so the first real assignment always counts as a
            /// change and triggers a full load.
            /// </summary>
            private int selectedID_ = int.MinValue;

            /// <summary>選択ID</summary>
            public int SelectedID
            {
                get
                {
                    return this.selectedID_;
                }
                set
                {
                    // Assigning the current value again is ignored and nothing reloads. Code that
                    // needs a forced reload either resets selectedID_ first
                    // (notifyPropertyChanged) or calls the load methods directly
                    // (notifyToVisible).
                    if (value != this.selectedID_)
                    {
                        this.selectedID_ = value;
                        // The visibility properties and SelectedSoundSourceNo are computed from
                        // SelectedID, so their notifications must be raised here for bindings to
                        // re-read them.
                        this.RaisePropertyChanged("SelectedID");
                        this.RaisePropertyChanged("IsVolumeVisible");
                        this.RaisePropertyChanged("IsFilterVisible");
                        this.RaisePropertyChanged("IsFBSVisible");
                        this.RaisePropertyChanged("IsVoxVisible");
                        this.RaisePropertyChanged("IsCompVisible");
                        this.RaisePropertyChanged("SelectedSoundSourceNo");
                        // All five models are refilled for the new selection. Each load method
                        // detaches the save handler while it writes, so loading never writes back
                        // into the XML.
                        this.loadVolume();
                        this.loadFilter();
                        this.loadComp();
                        this.loadFBS();
                        this.loadVox();
                    }
                }
            }

            /// <summary>
            /// Sound-source number for the selected input, used by the preview panel. VX and PM
            /// inputs map through SoundNo.ToNo as analog inputs; RS links and unknown channels
            /// return ZonePatternPreviewPanel.NotCare.
            /// </summary>
            public ushort SelectedSoundSourceNo
            {
                get
                {
                    // SelectedIDは VX-3000ユニットID + 入力チャンネルを一つの数値にしたもの (Byte/Word)
                    int unitId;
                    int inputCh;
                    this.parseSelectedID(out unitId, out inputCh);

                    InputKind kind = ToSelectedKind(inputCh);

                    // Only VX and PM inputs have an analog sound source. RS link channels fall
                    // through to the NotCare result.
                    switch (kind)
                    {
                        case InputKind.VxAudioIn:
                        case InputKind.PmAudioIn:
                            return SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, unitId.ToString(), inputCh.ToString());
                    }
                    return ZonePatternPreviewPanel.NotCare;
                }
            }

            /// <summary>選択入力種別</summary>
            public InputKind SelectedKind
            {
                get
                {
                    int unitId;
                    int inputCh;
                    this.parseSelectedID(out unitId, out inputCh);
                    return ToSelectedKind(inputCh);
                }
            }
            /// <summary>
            /// Classifies a raw channel number by range. The tests run in order VX, RS link, PM,
            /// and the first match wins; a channel outside all three ranges is Unknown. The enum
            /// values are single bits, so the save methods can test membership with a mask, and
            /// Unknown (0) matches no mask.
            /// </summary>
            public static InputKind ToSelectedKind(int ch)
            {
                if (0 <= ch && ch < DataConst.MaxAIn)
                {
                    return InputKind.VxAudioIn;
                }
                // Two channels starting at InputChannelRangeRmStart, one for each RM link. This
                // matches the IDs that GetChannels builds from rmLink index 0 and 1.
                if (AppConst.InputChannelRangeRmStart <= ch && ch < AppConst.InputChannelRangeRmStart + 2)
                {
                    return InputKind.RsLink;
                }
                if (DataConst.BeginPmAin <= ch && ch < DataConst.BeginPmAin + DataConst.MaxPmAin)
                {
                    return InputKind.PmAudioIn;
                }
                return InputKind.Unknown;
            }

            /// <summary>音量の可視制御</summary>
            public Visibility IsVolumeVisible
            {
                get
                {
                    InputKind kind = this.SelectedKind;
                    // Hidden rather than Collapsed keeps the volume control's layout space
                    // reserved, so the panels below do not shift when a non-VX input is chosen.
                    if (kind == InputKind.VxAudioIn)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Hidden;
                    }
                }
            }
            /// <summary>イコライザーの可視制御</summary>
            public Visibility IsFilterVisible
            {
                get
                {
                    InputKind kind = this.SelectedKind;
                    // Filters exist only for VX inputs and RS links. FBS and COMP visibility reuse
                    // this result, so changing this rule changes all three panels.
                    if ((kind == InputKind.VxAudioIn) || (kind == InputKind.RsLink))
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
            /// <summary>FBSの可視制御</summary>
            public Visibility IsFBSVisible
            {
                get
                {
                    return IsFilterVisible;
                }
            }
            /// <summary>VOXの可視制御</summary>
            public Visibility IsVoxVisible
            {
                get
                {
                    InputKind kind = this.SelectedKind;
                    // VOX applies to VX and PM inputs but not to RS links; the same split is
                    // enforced in saveVox and setData.
                    if ((kind == InputKind.VxAudioIn) || (kind == InputKind.PmAudioIn))
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
            /// <summary>COMPの可視制御</summary>
            public Visibility IsCompVisible
            {
                get
                {
                    return IsFilterVisible;
                }
            }

            /// <summary>
            /// Every data model this source subscribes to. disposeModels uses it to detach the
            /// shared handler from each one.
            /// </summary>
            private List<DataModelBase> modelList_ = new List<DataModelBase>();

            /// <summary>
            /// Compressor panel view model. The constructor fills its Comp collection with one
            /// CompViewModel per CompData.
            /// </summary>
            public CompPanelViewModel CompModel { get; private set; } = new CompPanelViewModel();
            /// <summary>
            /// The same CompData instances held by CompModel. loadComp iterates this list and
            /// applies the one Comp XML element to each entry.
            /// </summary>
            private List<CompData> compDataList_ = new List<CompData>();

            /// <summary>
            /// FBS panel view model. The constructor fills its FBS collection with one FBSViewModel
            /// per FBSData.
            /// </summary>
            public FBSPanelViewModel FBSModel { get; private set; } = new FBSPanelViewModel();
            /// <summary>
            /// FBSData instances shared with FBSModel. loadFBS copies the Enable flag into each
            /// one.
            /// </summary>
            private List<FBSData> FBSDataList_ = new List<FBSData>();

            /// <summary>
            /// Builds one volume model, SoundQualityInFilterCount filters, SoundQualityInCompCount
            /// compressors, SoundQualityInFBSCount FBS models and one VOX model. Each is subscribed
            /// to dataModel_NotifyPropertyChanged and wrapped in its panel view model. It then
            /// fills the lists and selects the first input.
            /// </summary>
            public DataSource() : base()
            {
                SoundQualityData volumeData = new SoundQualityData(SoundQualityKind.AnalogInput, VolumeType.Volume);
                volumeData.PropertyChanged += this.dataModel_NotifyPropertyChanged;
                this.modelList_.Add(volumeData);
                this.VolumeModel = new VolumeCtrlViewModel(volumeData);

                // Loop index i is passed to each FilterData, and every band starts as a PEQ filter
                // until loadFilter reads its type from the XML.
                for (int i = 0; i < AppConst.SoundQualityInFilterCount; i++)
                {
                    var filterData = new FilterData(SoundQualityKind.AnalogInput, i) { FilterKind = FILTERKIND.PEQ };
                    filterData.PropertyChanged += this.dataModel_NotifyPropertyChanged;

                    this.modelList_.Add(filterData);
                    this.EQModel.Filters.Add(new FilterViewModel(filterData));
                }

                for (int i = 0; i < AppConst.SoundQualityInCompCount; i++)
                {
                    var compData = new CompData(SoundQualityKind.AnalogInput, i);
                    compData.PropertyChanged += this.dataModel_NotifyPropertyChanged;

                    this.compDataList_.Add(compData);
                    this.modelList_.Add(compData);
                    this.CompModel.Comp.Add(new CompViewModel(compData));
                }

                for (int i = 0; i < AppConst.SoundQualityInFBSCount; i++)
                {
                    // FBS models start with the FBS kind before any load.
                    var fbsData = new FBSData(SoundQualityKind.AnalogInput, i) { FBSKind = FBSKIND.eFBSKIND_FBS };
                    fbsData.PropertyChanged += this.dataModel_NotifyPropertyChanged;

                    this.FBSDataList_.Add(fbsData);
                    this.modelList_.Add(fbsData);
                    this.FBSModel.FBS.Add(new FBSViewModel(fbsData));
                }

                // A single VOX model at index 0. The VOX helpers always work on the first
                // VoxViewModel.
                var voxData = new VoxData(SoundQualityKind.AnalogInput, 0);
                voxData.PropertyChanged += this.dataModel_NotifyPropertyChanged;

                this.modelList_.Add(voxData);
                this.VoxModel.Vox.Add(new VoxViewModel(voxData));

                this.updateVoxOutputKindList();

                this.updateIDList();

                this.updateVoxControlOutputList();   // SoundAdjInput_DataSource#updateIDList()でSelectedID確定による通知が発生するので、それより前に実行しておかないと、通知順序により更新漏れが発生する

                // Selects the first listed input. When no input exists the ID is 0, which parses
                // as unit 0, channel 0.
                this.SelectedID = this.IDList.FirstOrDefault()?.Item2 ?? 0;
            }

            /// <summary>
            /// Runs the channel scan only to learn whether any input exists. The callback returns
            /// false on the first hit, so scanning stops after one channel, and IDList is left
            /// untouched.
            /// </summary>
            public bool UpdateEnableState()
            {
                bool enable = false;
                GetChannels(delegate (string name, int id)
                {
                    enable = true;
                    return false;
                });
                this.IsEnable = enable;

                return this.IsEnable;
            }

            /// <summary>
            /// Routes a model's change to the matching save method by the sender's runtime type,
            /// checked in a fixed order. Senders of any other type are ignored.
            /// </summary>
            protected void dataModel_NotifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (sender is SoundQualityData)
                {
                    this.saveVolume(sender as SoundQualityData, e.PropertyName);
                    return;
                }

                if (sender is FilterData)
                {
                    this.saveFilter(sender as FilterData, e.PropertyName);
                    return;
                }

                if (sender is CompData)
                {
                    this.saveComp(sender as CompData, e.PropertyName);
                    return;
                }

                if (sender is FBSData)
                {
                    this.saveFBS(sender as FBSData, e.PropertyName);
                    return;
                }

                if (sender is VoxData)
                {
                    this.saveVox(sender as VoxData, e.PropertyName);
                    return;
                }
            }

            /// <summary>
            /// Rebuilds the selectable list from a full scan. The callback always returns true, so
            /// every channel GetChannels finds is added in scan order.
            /// </summary>
            protected void updateIDList()
            {
                this.IDList.Clear();

                GetChannels((name, id) =>
                {
                    IDList.Add(new Tuple<string, int>(name, id));
                    return true;
                });

                // Keeps IsEnable in step with the list, so an empty configuration disables the
                // screen.
                this.IsEnable = this.IDList.Any();
            }

            /// <summary>
            /// アサイン配置を考慮したVX,DMS/RM連携で入力点数を走査する。
            /// </summary>
            /// <param name="callback">
            /// 入力点数が見つかったときに呼び出すコールバック。
            /// </param>
            public static void GetChannels(Func<string, int, bool> callback)
            {
                // A null callback makes the scan a no-op. When the callback returns false, the
                // whole scan ends, not just the current unit.
                if (callback == null)
                {
                    return;
                }
                // VXユニット走査
                foreach (XElement unit in PatternUtility.ValidVxUnit(null))
                {
                    // Unit IDs that are missing or not numeric become int.MaxValue, and they go
                    // into the packed IDs built below.
                    int unitId = XDocMan.StringToInt(unit.Attribute("ID")?.Value, int.MaxValue);  // アサインデータ上の ユニットID
                    // VX入力走査
                    foreach (XElement ain in unit.XPathSelectElements("./AudioInput")  // 自身にBindされ、使用設定されているもののみを抽出
                        .Where(x => x.Attribute("ID")?.Value != null && x.Attribute("ID")?.Value == x.Element("AnalogInput")?.Attribute("Bind")?.Value && AppConst.IsAnalogInputUseEnable(x))
                        .OrderBy(x => XDocMan.StringToInt(x.Attribute("ID")?.Value, int.MaxValue)))
                    {
                        // Only inputs whose AnalogInput Bind equals their own ID are listed. An
                        // input bound to another input does not appear; it is reached instead
                        // through getBindedChannels when its target is edited.
                        int inputId = CombineID(unitId, XDocMan.StringToInt(ain.Attribute("ID")?.Value, int.MaxValue));
                        if (!callback(ain.Attribute("Name")?.Value, inputId))
                        {
                            return;
                        }
                    }
                    // PM入力状態走査
                    var pm = XDocMan.Instance.Vxd.Vx[(ushort)unitId]?.Pm;
                    // PM inputs are listed from the loaded device data rather than the XML,
                    // skipping any that are bound and ordering them by ID.
                    if (pm?.AudioInput != null)
                    {
                        foreach (var ain in pm.AudioInput.Values.Where(x => !x.IsBinded).OrderBy(x => x.ID))
                        {
                            int inputId = CombineID(unitId, ain.AinID);
                            if (!callback(ain.Name, inputId))
                            {
                                return;
                            }
                        }
                    }
                    // RMリンク
                    var rmLink = new string[] { AppConst.RmLink1, AppConst.RmLink2 };
                    // Index 0 and 1 of rmLink become channels InputChannelRangeRmStart and
                    // InputChannelRangeRmStart + 1. A link with no RMUnit connected to it is not
                    // listed.
                    for (int i = 0; i < rmLink.Length; i++)
                    {
                        var rmUnitsName = unit.XPathSelectElements($"./RMUnit[@ConnecotTo='{rmLink[i]}']")
                            .OrderBy(x => XDocMan.StringToInt(x.Attribute("ID")?.Value, int.MaxValue))
                            .Select(x => x.Attribute("Name")?.Value);
                        if (rmUnitsName.Any())
                        {
                            int inputId = CombineID(unitId, AppConst.InputChannelRangeRmStart + i);
                            // The display name joins the connected RM units' names in ID order,
                            // e.g. units named A and B give "A/B".
                            if (!callback(rmUnitsName.Aggregate((x, y) => x + "/" + y), inputId))
                            {
                                return;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Refills the VOX related-control-output choices. A "None" entry carrying
            /// AppConst.NoItem comes first, followed by each valid control-output pattern whose ID
            /// parses as an integer.
            /// </summary>
            protected void updateVoxControlOutputList()
            {
                VoxViewModel vox1 = this.VoxModel?.Vox?.FirstOrDefault();
                if (vox1 == null)
                {
                    return;
                }
                vox1.VoxRelatedCOList.Clear();
                vox1.VoxRelatedCOList.Add(new Tuple<string, int>(ResourceServiceLib.Properties.Resources.UiCommon_None, int.Parse(AppConst.NoItem)));
                foreach(var pattern in PatternUtility.ValidControlOutputPattern(null, null))
                {
                    // Patterns whose ID is missing or not an integer are left out rather than
                    // failing the refresh.
                    if (int.TryParse(pattern.Attribute("ID")?.Value, out int id))
                    {
                        vox1.VoxRelatedCOList.Add(new Tuple<string, int>(pattern.Attribute("Name")?.Value, id));
                    }
                }
                // Re-raises the selected item so the bound ComboBox re-matches it against the
                // rebuilt list.
                vox1.OnPropertyChanged("SelectedVoxRelatedCO");
            }

            /// <summary>
            /// Rebuilds the three VOX output kinds (pattern, individual zone, none) with localized
            /// names. It is run again when resources change, so the names follow the current
            /// language.
            /// </summary>
            protected void updateVoxOutputKindList()
            {
                VoxViewModel vox1 = this.VoxModel?.Vox?.FirstOrDefault();
                if (vox1 == null)
                {
                    return;
                }
                vox1.VoxOutputKindList.Clear();

                vox1.VoxOutputKindList.Add(new Tuple<string, int>(ResourceServiceLib.Properties.Resources.UiCommon_Pattern, VoxViewModel.OutputPattern));
                vox1.VoxOutputKindList.Add(new Tuple<string, int>(ResourceServiceLib.Properties.Resources.UiCommon_Individual, VoxViewModel.OutputZone));
                vox1.VoxOutputKindList.Add(new Tuple<string, int>(ResourceServiceLib.Properties.Resources.UiCommon_None, VoxViewModel.OutputNone));

                // Re-raises the selection so the kind ComboBox shows the correct item after its
                // items are replaced.
                vox1.OnPropertyChanged("SelectedVoxOutputKind");
            }

            /// <summary>
            /// Fills the VOX output list for the selected output kind. With reset true, the first
            /// entry (or 0 when the list is empty) is selected. With reset false, the current
            /// selection is kept even if it is no longer in the list.
            /// </summary>
            protected void updateVoxOutputList(bool reset)
            {
                VoxViewModel vox1 = this.VoxModel?.Vox?.FirstOrDefault();
                if (vox1 == null)
                {
                    return;
                }
                vox1.VoxOutputList.Clear();

                // Decodes the packed selection; ch is the raw channel used both for the input kind
                // and for the PM lookup.
                this.parseSelectedID(out int vxid, out int ch); // こっちも unitid と SID
                switch (vox1.SelectedVoxOutputKind)
                {
                    case VoxViewModel.OutputPattern:
                        {
                            var sel = ToSelectedKind(ch);

                            // Network-area filtering applies only when areas are enabled and the
                            // input is VX or PM. Every other case skips ahead to the unfiltered
                            // pattern listing.
                            if (XDocMan.Instance.IsNetworkAreaEnable)
                            {
                                if ((sel == InputKind.VxAudioIn) || (sel == InputKind.PmAudioIn))
                                {
                                    // 制御出力はネットワークエリアを考慮しない
                                    // arIDは常にゼロもしくは未設定（ディスエーブル）
                                    var area = DataClass.Utility.ToMap(XDocMan.Instance.XVX3000Unit(), x => x.Attribute("ID")?.Value, x => x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea);
                                    // area maps each unit ID to its NetworkAreaID, defaulting to
                                    // DefNetworkArea. myarea starts with the selected unit's own
                                    // area.
                                    var myarea = new HashSet<string>() { area[vxid.ToString()] ?? AppConst.DisableV };

                                    // チャンネルに対する疎通回路を合わせる
                                    var id = df008A_AudioInputForPM.FromAinID((ushort)ch);
                                    // FromAinID gives ushort.MaxValue when the channel has no PM
                                    // input, and then only the unit's own area counts.
                                    if (id != ushort.MaxValue)
                                    {
                                        var analogi = XDocMan.Instance.Vxd.Vx[(ushort)vxid]?.Pm?.AudioInput[id]?.AnalogInput;
                                        // A PM input set for unicast also reaches every network
                                        // area whose flag is set. Each flagged index from 0 to
                                        // MaxNetworkArea - 1 is added, e.g. flags 0 and 2 add "0"
                                        // and "2".
                                        if (analogi?.ForUnicast == Use.Use)
                                        {
                                            for (byte i = 0; i < DataConst.MaxNetworkArea; i ++)
                                            {
                                                if (analogi[i])
                                                {
                                                    myarea.Add(i.ToString());
                                                }
                                            }
                                        }
                                    }

                                    // ネットワークエリアを考慮して可能な限り抽出する
                                    foreach (XElement pat in PatternUtility.ValidZonePattern(null, null))
                                    {
                                        if (int.TryParse(pat.Attribute("ID")?.Value, out int id1))
                                        {
                                            // Collects the unit IDs of the pattern's VX entries
                                            // whose Zone differs from the default, i.e. the units
                                            // the pattern really drives.
                                            var zones = pat.Elements("VX").Where(x => (x.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue)
                                                .Select(x => x.Attribute("ID")?.Value).ToArray();
                                            // A pattern is listed if at least one of its units is
                                            // reachable. For example, with myarea {"0"} and units
                                            // in areas "0" and "1", it is listed.
                                            if (zones.Any(x => myarea.Contains(area[x])))
                                            {
                                                string name = pat.Attribute("Name")?.Value;

                                                // *:使用できないパターン (一部のVXが疎通外)
                                                if (!zones.All(x => myarea.Contains(area[x])))
                                                {
                                                    // In that example not every unit is reachable, so
                                                    // the name gets the "*" mark.
                                                    name += "*";
                                                }

                                                vox1.VoxOutputList.Add(new Tuple<string, int>(name, id1));
                                            }
                                        }
                                    }
                                    // Leaves the switch, so the unfiltered pattern listing that
                                    // follows is skipped.
                                    break;
                                }
                            }
                        }

                        // 全ユニット対象のパターン定義を検索してリストアップ
                        foreach (XElement pat in PatternUtility.ValidZonePattern(null, null))
                        {
                            // Unfiltered case: every valid zone pattern whose ID parses as an
                            // integer is listed under its plain name.
                            if (int.TryParse(pat.Attribute("ID")?.Value, out int id))
                            {
                                vox1.VoxOutputList.Add(new Tuple<string, int>(pat.Attribute("Name")?.Value, id));
                            }
                        }
                        break;

                    case VoxViewModel.OutputZone:
                        {
                            // Candidate zones across all units. Each zone's parent element is the
                            // unit that owns it.
                            var z = PatternUtility.ValidVxZone(null);

                            if (XDocMan.Instance.IsNetworkAreaEnable)
                            {
                                var area = DataClass.Utility.ToMap(XDocMan.Instance.XVX3000Unit(), x => x.Attribute("ID")?.Value, x => x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea);
                                var myarea = new HashSet<string>() { area[vxid.ToString()] ?? AppConst.DisableV };

                                // チャンネルに対する疎通回路を合わせる
                                var id = df008A_AudioInputForPM.FromAinID((ushort)ch);
                                if (id != ushort.MaxValue)
                                {
                                    var analogi = XDocMan.Instance.Vxd.Vx[(ushort)vxid]?.Pm?.AudioInput[id]?.AnalogInput;
                                    if (analogi?.ForUnicast == Use.Use)
                                    {
                                        for (byte i = 0; i < DataConst.MaxNetworkArea; i ++)
                                        {
                                            if (analogi[i])
                                            {
                                                myarea.Add(i.ToString());
                                            }
                                        }
                                    }
                                }

                                // Keeps only zones whose owning unit's area (or DefNetworkArea
                                // when none) is reachable from the selected input.
                                z = z.Where(x => myarea.Contains(x.Parent?.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea));
                            }

                            // 全ユニット対象のゾーンを検索してリストアップ
                            foreach (XElement zone in z)
                            {
                                if (ushort.TryParse(zone.Parent?.Attribute("ID")?.Value, out ushort w_ID) &&
                                    ushort.TryParse(zone.Attribute("ID")?.Value, out ushort b_ID))
                                {
                                    // Packs the unit ID into the high byte and the zone ID into
                                    // the low byte, e.g. unit 2, zone 7 gives (2 << 8) | 7 = 519.
                                    // Zone IDs above 255 lose their upper bits.
                                    vox1.VoxOutputList.Add(new Tuple<string, int>(zone.Attribute("Name")?.Value, (w_ID << 8) | (b_ID & 0xFF)));
                                }
                            }
                        }
                        break;
                }
                // The OutputNone kind matches neither case, so the list stays empty; with reset
                // true the selection becomes 0.
                vox1.SelectedVoxOutput = reset ? vox1.VoxOutputList.FirstOrDefault()?.Item2 ?? 0 : vox1.SelectedVoxOutput;
            }

            /// <summary>音量情報をロードする。</summary>
            protected void loadVolume()
            {
                int unitId;
                int inputCh;
                this.parseSelectedID(out unitId, out inputCh);

                SoundQualityData volumeData = this.VolumeModel.DataMan;
                // The handler is detached so the values written below do not trigger saveVolume.
                volumeData.PropertyChanged -= this.dataModel_NotifyPropertyChanged;

                // Channels at or above the RM range have no analog volume, so editing is disabled
                // and the volume shows 0.
                volumeData.IsEnableEdit = inputCh < AppConst.InputChannelRangeRmStart;
                // The stored value is narrowed to a signed byte before being widened to short. In
                // an unchecked context 255 becomes -1, and a missing attribute reads as 0.
                volumeData.Volume = (short)(sbyte)(volumeData.IsEnableEdit
                    ? XDocMan.StringToInt(XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitId}']/AudioInput[@ID='{inputCh}']/AnalogInput", "Volume", ""), 0)
                    : 0);

                volumeData.PropertyChanged += this.dataModel_NotifyPropertyChanged;
            }

            /// <summary>イコライザー情報をロードする</summary>
            protected void loadFilter()
            {
                int unitId;
                int inputCh;
                this.parseSelectedID(out unitId, out inputCh);
                // Reads every Filter element stored for this unit and channel. Each band model is
                // then matched to one of them by BandNo.
                IEnumerable<XElement> filters = XDocMan.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{unitId}']/InputSetting[@InputChannel='{inputCh}']/Filter");
                foreach (FilterData fd in this.EQModel.Filters.Select(x => x.ActiveDataObj))
                {
                    fd.PropertyChanged -= this.dataModel_NotifyPropertyChanged;
                    // A band matches the element whose BandNo attribute equals the model's Order
                    // value.
                    XElement filter1 = filters.FirstOrDefault(x => x.Attribute("BandNo")?.Value == fd.Order.ToString());
                    if (filter1 != null)
                    {
                        int value = XDocMan.StringToInt(filter1.Attribute("Type")?.Value, int.MaxValue);
                        // A Type that is not a defined FILTERKIND falls back to PEQ. A missing or
                        // non-numeric Type becomes int.MaxValue first and then falls back the same
                        // way.
                        fd.FilterKind = (FILTERKIND)(typeof(FILTERKIND).IsEnumDefined(value) ? value : (int)FILTERKIND.PEQ);
                        fd.IsFilterOn = filter1.Attribute("Enable")?.Value == AppConst.Use;

                        if (uint.TryParse(filter1.Attribute("Freq")?.Value, out uint freq))
                        {
                            // Frequency is stored as an integer scaled by 10000, e.g. 10000000
                            // becomes 1000.0. Values that fail to parse leave the model's previous
                            // value in place.
                            fd.Freq = freq / 10000.0f;
                        }
                        if (short.TryParse(filter1.Attribute("Gain")?.Value, out short gain))
                        {
                            // Gain is stored in tenths, e.g. -35 becomes -3.5. saveFilter and the
                            // send command apply the reverse scale.
                            fd.Gain = gain / 10.0f;
                        }
                        if (byte.TryParse(filter1.Attribute("Q_Index")?.Value, out byte q))
                        {
                            fd.QIndex = q;
                        }
                    }
                    else
                    {
                        // A band with no stored element is shown as a disabled PEQ. Its frequency,
                        // gain and Q keep whatever the model held before.
                        fd.FilterKind = FILTERKIND.PEQ;
                        fd.IsFilterOn = false;
                    }
                    fd.PropertyChanged += this.dataModel_NotifyPropertyChanged;
                }
            }

            /// <summary>コンプ情報をロードする</summary>
            protected void loadComp()
            {
                int unitId;
                int inputCh;
                this.parseSelectedID(out unitId, out inputCh);
                // Only the first Comp element for the unit and channel is used.
                XElement comp = XDocMan.Instance.Xdoc.XPathSelectElements(
                $"//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{unitId}']/InputSetting[@InputChannel='{inputCh}']/Comp").FirstOrDefault();

                // The same stored settings are copied into every compressor model in
                // compDataList_.
                foreach (CompData cd in this.compDataList_)
                {
                    cd.PropertyChanged -= this.dataModel_NotifyPropertyChanged;
                    if (comp != null)
                    {
                        cd.IsCompOn = comp.Attribute("Enable")?.Value == AppConst.Use;
                        // Each attribute is applied only if it parses as its type, so a bad value
                        // keeps the model's previous one.
                        if (short.TryParse(comp.Attribute("Threshold")?.Value, out short th))
                        {
                            cd.Threshold = th;
                        }
                        if (byte.TryParse(comp.Attribute("Ratio")?.Value, out byte ratio))
                        {
                            cd.Ratio = ratio;
                        }
                        if (byte.TryParse(comp.Attribute("KneeType")?.Value, out byte kt))
                        {
                            cd.KneeType = kt;
                        }
                        if (byte.TryParse(comp.Attribute("Attacktime")?.Value, out byte at))
                        {
                            cd.AttackTime = at;
                        }
                        if (byte.TryParse(comp.Attribute("Releasetime")?.Value, out byte rt))
                        {
                            cd.ReleaseTime = rt;
                        }
                        if (short.TryParse(comp.Attribute("Gain")?.Value, out short cgain))
                        {
                            cd.Gain = cgain;
                        }
                    }
                    else
                    {
                        cd.InitData(); // 設定ファイル上、不在・異常な場合をデフォルトで補完
                    }
                    cd.PropertyChanged += this.dataModel_NotifyPropertyChanged;
                }
            }

            /// <summary>FBS情報をロードする</summary>
            protected void loadFBS()
            {
                int unitId;
                int inputCh;
                this.parseSelectedID(out unitId, out inputCh);
                // Only the Enable attribute of the FBS element is read. A missing element switches
                // FBS off on every model.
                XElement fbs = XDocMan.Instance.Xdoc.XPathSelectElements(
                string.Format("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{0}']/InputSetting[@InputChannel='{1}']/FBS", unitId, inputCh)).FirstOrDefault();

                foreach (FBSData fd in this.FBSDataList_)
                {
                    fd.PropertyChanged -= this.dataModel_NotifyPropertyChanged;
                    if (fbs != null)
                    {
                        fd.IsFBSOn = fbs.Attribute("Enable")?.Value == AppConst.Use;
                    }
                    else
                    {
                        fd.IsFBSOn = false;
                    }
                    fd.PropertyChanged += this.dataModel_NotifyPropertyChanged;
                }
            }

            /// <summary>VOX情報をロードする。</summary>
            protected void loadVox()
            {
                int unitId;
                int inputCh;
                this.parseSelectedID(out unitId, out inputCh);
                // Reads the single VOX element for the selected unit and channel.
                XElement vox = XDocMan.Instance.Xdoc.XPathSelectElement(
                    string.Format("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{0}']/InputSetting[@InputChannel='{1}']/VOX", unitId, inputCh));

                // First throws if no VOX view model exists; the constructor always adds one.
                VoxData vd = this.VoxModel.Vox.First().ActiveDataObj;
                vd.PropertyChanged -= this.dataModel_NotifyPropertyChanged;
                if (vox != null)
                {
                    vd.IsVoxOn = vox.Attribute("Enable")?.Value == AppConst.Use;
                    if (short.TryParse(vox.Attribute("Threshold")?.Value, out short th))
                    {
                        vd.Threshold = th;
                    }
                    if (short.TryParse(vox.Attribute("Hysteresis")?.Value, out short hy))
                    {
                        vd.Hysteresis = hy;
                    }
                    if (byte.TryParse(vox.Attribute("Holdtime")?.Value, out byte ht))
                    {
                        vd.Holdtime = ht;
                    }
                    if (short.TryParse(vox.Attribute("ControlOutput")?.Value, out short relatedCO))
                    {
                        vd.RelatedCO = relatedCO;
                    }
                    if (byte.TryParse(vox.Attribute("PatternKind")?.Value, out byte kind))
                    {
                        vd.OutputKind = kind;
                    }
                    if (ushort.TryParse(vox.Attribute("Zone")?.Value, out ushort output))
                    {
                        vd.Output = output;
                    }

                    // The handler is re-attached before the output list is rebuilt, the reverse of
                    // the order used in the no-element branch below.
                    vd.PropertyChanged += this.dataModel_NotifyPropertyChanged;

                    // Rebuilds the output list for the loaded kind but keeps the loaded Output
                    // value (reset is false).
                    this.updateVoxOutputList(false);
                }
                else
                {
                    vd.InitData(); // 設定ファイル上、不在・異常な場合をデフォルトで補完

                    this.updateVoxOutputList(false);

                    vd.PropertyChanged += this.dataModel_NotifyPropertyChanged;

                    VoxViewModel vm = this.VoxModel?.Vox?.FirstOrDefault();
                    if (vm != null)
                    {
                        // After default initialization, a zone selection that is not in the
                        // rebuilt list is moved to the first zone, or 0 when there are none.
                        if (vm.SelectedVoxOutputKind == VoxViewModel.OutputZone)
                        {
                            if (vm.VoxOutputList.All(x => x.Item2 != vm.SelectedVoxOutput))
                            {
                                vm.SelectedVoxOutput = vm.VoxOutputList.FirstOrDefault()?.Item2 ?? 0;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Writes a changed volume to the AnalogInput of the selected channel and each channel
            /// bound to it. It does nothing unless the selection is a VX input.
            /// </summary>
            protected void saveVolume(SoundQualityData sqd, string propertyName)
            {
                // Bit test against the InputKind flags. PM, RS link and Unknown selections return
                // here without writing.
                if ((this.SelectedKind & InputKind.VxAudioIn) == 0)
                {
                    return;
                }

                // Fetching the elements is deferred until a handled property has actually changed,
                // so unrelated notifications create nothing.
                Func<List<XElement>> getAnalogInputs = delegate ()
                {
                    bool isCreated;
                    return this.getXElements((vid, ch) =>
                        XDocMan.Instance.InitUnitConfig_VX3000Unit_AudioInput_AnalogInput(vid, ch, out isCreated));
                };

                switch (propertyName)
                {
                    case "Volume":
                        // The volume is written to every target, and the document is flagged
                        // modified for saving.
                        getAnalogInputs().ForEach(x => x.SetAttributeValue("Volume", sqd.Volume.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                }
            }

            /// <summary>
            /// Writes filter band edits to the matching Filter element (by band Order) for the
            /// selected channel and its bound channels. It runs only for VX and RS link inputs.
            /// </summary>
            protected void saveFilter(FilterData fd, string propertyName)
            {
                if ((this.SelectedKind & (InputKind.VxAudioIn | InputKind.RsLink)) == 0)
                {
                    return;
                }

                Func<List<XElement>> getFilters = delegate ()
                {
                    bool isCreated;
                    return this.getXElements((vid, ch) =>
                        XDocMan.Instance.InitSoundSetting_InputSetting_Filter(vid, ch, fd.Order.ToString(), out isCreated));
                };

                switch (propertyName)
                {
                    case "IsFilterOn":
                        getFilters().ForEach(x => x.SetAttributeValue("Enable", fd.IsFilterOn ? AppConst.Use : AppConst.UnUse));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "FilterKind":
                        getFilters().ForEach(x => x.SetAttributeValue("Type", ((int)fd.FilterKind).ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Freq":
                        // Reverse of loadFilter's scaling, e.g. 1000.0 is stored as 10000000. The
                        // int cast truncates any fraction below one ten-thousandth.
                        getFilters().ForEach(x => x.SetAttributeValue("Freq", ((int)(fd.Freq * 10000)).ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Gain":
                        getFilters().ForEach(x => x.SetAttributeValue("Gain", ((int)(fd.Gain * 10)).ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "QIndex":
                        getFilters().ForEach(x => x.SetAttributeValue("Q_Index", fd.QIndex.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                }
            }

            /// <summary>
            /// Writes compressor edits to the Comp element of the selected channel and each bound
            /// channel. Values are stored unscaled; only the send command multiplies threshold and
            /// gain by 10.
            /// </summary>
            protected void saveComp(CompData fd, string propertyName)
            {
                if ((this.SelectedKind & (InputKind.VxAudioIn | InputKind.RsLink)) == 0)
                {
                    return;
                }

                Func<List<XElement>> getComps = delegate ()
                {
                    bool isCreated;
                    return this.getXElements((vid, ch) =>
                        XDocMan.Instance.InitSoundSetting_InputSetting_Comp(vid, ch, out isCreated));
                };

                switch (propertyName)
                {
                    case "IsCompOn":
                        getComps().ForEach(x => x.SetAttributeValue("Enable", fd.IsCompOn ? AppConst.Use : AppConst.UnUse));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Threshold":
                        getComps().ForEach(x => x.SetAttributeValue("Threshold", fd.Threshold.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Ratio":
                        getComps().ForEach(x => x.SetAttributeValue("Ratio", fd.Ratio.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "KneeType":
                        getComps().ForEach(x => x.SetAttributeValue("KneeType", fd.KneeType.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "AttackTime":
                        getComps().ForEach(x => x.SetAttributeValue("Attacktime", fd.AttackTime.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "ReleaseTime":
                        getComps().ForEach(x => x.SetAttributeValue("Releasetime", fd.ReleaseTime.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Gain":
                        getComps().ForEach(x => x.SetAttributeValue("Gain", fd.Gain.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                }
            }

            /// <summary>
            /// Writes the FBS on/off state for VX and RS link inputs. Other FBS properties are not
            /// stored.
            /// </summary>
            protected void saveFBS(FBSData fd, string propertyName)
            {
                if ((this.SelectedKind & (InputKind.VxAudioIn | InputKind.RsLink)) == 0)
                {
                    return;
                }

                Func<List<XElement>> getlist = delegate ()
                {
                    bool isCreated;
                    return this.getXElements((vid, ch) =>
                        XDocMan.Instance.InitSoundSetting_InputSetting_FBS(vid, ch, out isCreated));
                };

                switch (propertyName)
                {
                    case "IsFBSOn":
                        getlist().ForEach(x => x.SetAttributeValue("Enable", fd.IsFBSOn ? AppConst.Use : AppConst.UnUse));
                        XDocMan.Instance.IsModified = true;
                        break;
                }
            }

            /// <summary>
            /// Writes VOX edits for VX and PM inputs, mapping model property names to the XML
            /// attributes that loadVox reads back.
            /// </summary>
            protected void saveVox(VoxData vd, string propertyName)
            {
                // RS links have no VOX, so edits made while one is selected are not written.
                if ((this.SelectedKind & (InputKind.VxAudioIn | InputKind.PmAudioIn)) == 0)
                {
                    return;
                }

                Func<List<XElement>> getVoxs = delegate ()
                {
                    bool isCreated;
                    return this.getXElements((vid, ch) =>
                        XDocMan.Instance.InitSoundSetting_InputSetting_VOX(vid, ch, out isCreated));
                };

                switch (propertyName)
                {
                    case "IsVoxOn":
                        getVoxs().ForEach(x => x.SetAttributeValue("Enable", vd.IsVoxOn ? AppConst.Use : AppConst.UnUse));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Threshold":
                        getVoxs().ForEach(x => x.SetAttributeValue("Threshold", vd.Threshold.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Hysteresis":
                        getVoxs().ForEach(x => x.SetAttributeValue("Hysteresis", vd.Hysteresis.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Holdtime":
                        getVoxs().ForEach(x => x.SetAttributeValue("Holdtime", vd.Holdtime.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "RelatedCO":
                        getVoxs().ForEach(x => x.SetAttributeValue("ControlOutput", vd.RelatedCO.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "OutputKind": // パターンorゾーンorNone
                        getVoxs().ForEach(x => x.SetAttributeValue("PatternKind", vd.OutputKind.ToString()));
                        XDocMan.Instance.IsModified = true;
                        // A new output kind invalidates the old output, so the list is rebuilt and
                        // the first entry selected (reset is true).
                        this.updateVoxOutputList(true);
                        break;
                    case "Output": // 出力先ゾーンorNone
                        // Output holds either a pattern ID or a packed unit/zone number, depending
                        // on PatternKind.
                        getVoxs().ForEach(x => x.SetAttributeValue("Zone", vd.Output.ToString()));
                        XDocMan.Instance.IsModified = true;
                        break;
                }
            }

            /// <summary>
            /// Detaches the shared handler from every model so that later model changes no longer
            /// write to the XML, then drops the list.
            /// </summary>
            private void disposeModels()
            {
                this.modelList_.ForEach(x => x.PropertyChanged -= this.dataModel_NotifyPropertyChanged);
                this.modelList_.Clear();
            }

            /// <summary>VX-3000ユニットID + 入力チャンネルを一つの数値に格納したものを分離する。</summary>
            private void parseSelectedID(out int vxid, out int ch)
            {
                // Inverse of CombineID, e.g. 0x30005 gives unit (0x30005 >> 16) & 0xFF = 3 and
                // channel 0x30005 & 0x7FFF = 5. Only 8 bits of the unit and 15 bits of the channel
                // are kept.
                vxid = ((this.SelectedID >> 16) & 0xFF);
                ch = (this.SelectedID & 0x7FFF);
            }

            /// <summary>UnitID と InputChannel を合成する。</summary>
            public static int CombineID(int vxid, int ch)
            {
                // Packs unit and channel, e.g. unit 3, channel 5 gives (3 << 16) | 5 = 196613
                // (0x30005). Only the low 16 bits of the channel are kept.
                return (vxid << 16) | (ch & 0xFFFF);
            }

            /// <summary>
            /// 【設定版】
            /// UnitID と InputChannel から、当該要素を返すコールバックを指定する。
            ///
            /// VX-3000 ユニット情報 は　　　　 //VX3000System/SystemPreset/UnitConfig/VX-3000Unit
            /// 入力に対するイコライザー情報は //VX3000System/SystemPreset/SoundSetting
            /// でそれぞれ作られる
            /// </summary>
            /// <param name="func">UnitIDとInputChannelを引数として、対象のXElementを返すコールバック。</param>
            private List<XElement> getXElements(Func<string, string, XElement> func)
            {
                // Calls the callback for the selected channel first and then for each channel
                // bound to it, all on the same unit. The list holds whatever the callback returns
                // for each one.
                this.parseSelectedID(out int vxid, out int ch);
                string strVxid = vxid.ToString();
                List<XElement> xmlList = new List<XElement>(4);
                xmlList.Add(func(strVxid, ch.ToString()));
                // Bound channels are passed as strings, the form the XML helpers take.
                this.getBindedChannels(vxid,ch).ForEach(x => xmlList.Add(func(strVxid, x)));
                return xmlList;
            }

            /// <summary>
            /// Returns the IDs of other inputs on the unit whose Bind points at ch, never ch
            /// itself. For example, if inputs 2 and 3 have Bind='1', selecting 1 gives ["2", "3"].
            /// </summary>
            private List<string> getBindedChannels(int vxid, int ch)
            {
                List<string> lstBindedList = new List<string>(4);
                // VX channels are resolved through the XML. Any channel from the RM range up goes
                // through the PM device data instead.
                if (ch < AppConst.InputChannelRangeRmStart)
                {
                    // VX音声入力

                    // 自分をBindしているものだけ（自分自身は除く）
                    lstBindedList.AddRange(XDocMan.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{vxid}']/AudioInput[@ID!='{ch}']/AnalogInput[@Bind='{ch}']")
                        .Select(x => x.Parent.Attribute("ID")?.Value)
                    );
                }
                else
                {
                    // PM音声入力状態から指定の音声入力をBindしているAIN入力状態を走査する
                    var id = df008A_AudioInputForPM.FromAinID((ushort)ch);
                    // A channel with no PM input yields an empty list.
                    if (id != ushort.MaxValue)
                    {
                        // PM inputs bound to the same PM ID are returned by their AinID, the
                        // channel number used in the XML.
                        lstBindedList.AddRange(XDocMan.Instance.Vxd.Vx[(ushort)vxid]?.Pm?.AudioInput.Values
                            .Where(x => x.ID != id && x?.AnalogInput.Bind == id) // 自インスタンスは除外する
                            .Select(x => x.AinID.ToString()));
                    }
                }

                return lstBindedList;
            }

            /// <summary>
            /// Applies a copied (or empty) setting to the selected channel and each bound channel,
            /// then reloads every model. Item1 is the volume text and Item2 is the InputSetting
            /// XML. Null data does nothing. Any exception is written to trace, and the reload is
            /// then skipped.
            /// </summary>
            private void setData(Tuple<string, string> data)
            {
                if (data != null)
                {
                    try
                    {
                        this.parseSelectedID(out int vxid, out int selectId);

                        string strVxid = vxid.ToString();
                        bool isCreated;
                        // The SoundSetting element for the unit; each InputSetting is removed from
                        // and re-added under it.
                        XElement soundSetXml = XDocMan.Instance.InitSoundSetting(strVxid, out isCreated);
                        // A null Item2 means there is no template, so each target's InputSetting
                        // is only removed, which resets it.
                        XElement nodeVX_InputSetting = data.Item2 == null ? null : XElement.Parse(data.Item2);
                        foreach (string strCh in new string[] { selectId.ToString(), }.Concat(this.getBindedChannels(vxid, selectId))) // 更新対象INPUT(ID) + Bindしている入力
                        {
                            // int.Parse is safe here because every entry is either the decoded
                            // channel or an AinID/ID string from getBindedChannels.
                            InputKind inputKind = ToSelectedKind(int.Parse(strCh));
                            if (inputKind == InputKind.VxAudioIn)
                            {
                                // Only VX inputs carry a volume. A null Item1 restores the volume
                                // from the default AnalogInput element for that channel.
                                XElement vx_AnalogInput = XDocMan.Instance.InitUnitConfig_VX3000Unit_AudioInput_AnalogInput(strVxid, strCh, out isCreated);
                                vx_AnalogInput.SetAttributeValue("Volume", data.Item1 ??
                                    DefaultElement.UnitConfig_VX3000Unit_AudioInput_AnalogInput(strCh).Attribute("Volume")?.Value);
                            }

                            // The channel's ANC element is captured before its InputSetting is
                            // removed. It is re-attached below, so ANC survives both paste and
                            // reset.
                            XElement anc = soundSetXml.XPathSelectElement($"./InputSetting[@InputChannel='{strCh}']/ANC");
                            soundSetXml.XPathSelectElement($"./InputSetting[@InputChannel='{strCh}']")?.Remove();
                            if (nodeVX_InputSetting != null)
                            {
                                // Each target gets its own copy of the template, relabelled with
                                // its own InputChannel.
                                XElement lclSetting = new XElement(nodeVX_InputSetting);
                                lclSetting.SetAttributeValue("InputChannel", strCh);
                                switch (inputKind)
                                {
                                    case InputKind.PmAudioIn:
                                        // PM音声入力は Filter/FBS/Comp を持たない
                                        lclSetting.Element("Filter")?.Remove();
                                        lclSetting.Element("FBS")?.Remove();
                                        lclSetting.Element("Comp")?.Remove();
                                        break;
                                    case InputKind.RsLink:
                                        lclSetting.Element("VOX")?.Remove(); // RS-LINKはVOXを持たない
                                        break;
                                }
                                // ANC from the copied channel is never pasted; each channel keeps
                                // its own.
                                lclSetting.Element("ANC")?.Remove();
                                soundSetXml.Add(lclSetting);
                            }
                            if (anc != null)
                            {
                                // The saved ANC is added under the InputSetting for the channel,
                                // so it is kept even when no template was added.
                                XDocMan.Instance.InitSoundSetting_InputSetting(strVxid, strCh, out isCreated)?.Add(anc);
                            }
                        }
                        XDocMan.Instance.IsModified = true;
                        // Models are refreshed from the rewritten XML, since the XML was changed
                        // directly rather than through the models.
                        this.loadVolume();
                        this.loadFilter();
                        this.loadFBS();
                        this.loadVox();
                        this.loadComp();
                    }
                    catch
                    {
                        System.Diagnostics.Trace.WriteLine("SoundAdjInput : setData() error.");
                    }
                }
            }

            /// <summary>
            /// Captures the selected channel's stored volume and its full InputSetting XML. It
            /// reads the document rather than the models, so the copy reflects what has been saved
            /// into the XML.
            /// </summary>
            public void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                this.copiedData_ = null;

                int unitId;
                int inputCh;
                this.parseSelectedID(out unitId, out inputCh);
                // Either part is null when its element or attribute is absent. The tuple itself is
                // always created, so Paste becomes available after any Copy.
                copiedData_ = new Tuple<string, string>(
                    XDocMan.Instance.Xdoc.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput[@ID='{1}']/AnalogInput", unitId, inputCh))?.Attribute("Volume")?.Value,
                    XDocMan.Instance.Xdoc.XPathSelectElement(string.Format("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{0}']/InputSetting[@InputChannel='{1}']", unitId, inputCh))?.ToString());
            }
            public void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Paste applies the captured pair through setData to the current selection, which
                // may be a different channel from the one copied.
                this.setData(this.copiedData_);
            }
            /// <summary>
            /// Paste is enabled once any Copy has run, even when both copied parts are null.
            /// </summary>
            public void PasteCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = (this.copiedData_ != null);
            }
            /// <summary>
            /// After a Yes answer, passes an all-null pair so that setData restores default volume
            /// and removes the InputSetting.
            /// </summary>
            public void InitDataCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (MessageBox.Show(ResourceServiceLib.Properties.Resources.UiSoundAdj_Msg_InitDataConfirm, ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    this.setData(new Tuple<string, string>(null, null)); // 初期化用
                }
            }

            /// <summary>
            /// Sends the current model values for the selected input to the device after a Yes
            /// answer and a passing maintenance connection check. Only Succeeded and Failed
            /// results, or an exception, end in a result message.
            /// </summary>
            public void SendDataCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (MessageBox.Show(ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Confirm, ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
                {
                    return;
                }

                // When the connection check fails, the method simply returns without a result
                // message.
                if (!ApplicationContext.Instance.MentenaceConnectionComnform())
                {
                    return;
                }

                string message;
                MessageBoxImage icon;

                try
                {
                    //通信作成する。
                    Remote.Control.RemoteControlSoundQuality ctrl = new Remote.Control.RemoteControlSoundQuality();

                    //VX-3000ユニットID + 入力チャンネルを一つの数値に格納したものを分離する。
                    int vxid1;
                    int inputCh1;
                    // The packed selection is split and narrowed to ushort, the type the command
                    // parameters use.
                    this.parseSelectedID(out vxid1, out inputCh1); // VXIDとinput ch を分離
                    ushort vxid = (ushort)vxid1;
                    ushort inputCh = (ushort)inputCh1;

                    //入力音量(VXのみ)
                    ctrl.InVolume = new List<Remote.Data.CmdBuilder.SoundQualityUpdateInVolume.Param>();
                    ctrl.InVolume.Add(new Remote.Data.CmdBuilder.SoundQualityUpdateInVolume.Param() {
                        VxID = vxid,
                        InputCH = inputCh,
                        Enable = true, // 識別管理できない特殊なマップのため、送信＋中身の値変更で無視を実現する。
                        Volume = this.VolumeModel.DataMan.Volume
                    });

                    //イコライザー情報
                    ctrl.InFilter = new List<Remote.Data.CmdBuilder.SoundQualityUpdateInFilter.Param>();
                    // One entry per filter band, using the same scales as the XML: frequency ×
                    // 10000 and gain × 10.
                    foreach (FilterData fd in this.EQModel.Filters.Select(x => x.ActiveDataObj))
                    {
                        ctrl.InFilter.Add(new Remote.Data.CmdBuilder.SoundQualityUpdateInFilter.Param()
                        {
                            VxID = vxid,
                            InputCH = inputCh,
                            Enable = fd.IsFilterOn,
                            BandNo = (ushort)fd.Order,
                            Effect = (ushort)fd.FilterKind,
                            Freq = (uint)(fd.Freq * 10000),
                            Gain = (short)(fd.Gain * 10),
                            Q_Index = (ushort)fd.QIndex
                        });
                    }

                    //FBS情報
                    ctrl.InFBS = new List<Remote.Data.CmdBuilder.SoundQualityUpdateInFBS.Param>();
                    // Only the first FBS model's state is sent.
                    ctrl.InFBS.Add(new Remote.Data.CmdBuilder.SoundQualityUpdateInFBS.Param()
                    {
                        VxID = vxid,
                        InputCH = inputCh,
                        Enable = this.FBSModel.FBS.First().IsFBSOn
                    });

                    //VOX情報
                    VoxData vox = this.VoxModel.Vox.First().ActiveDataObj;
                    // VOX threshold and hysteresis are sent multiplied by 10, e.g. a threshold of
                    // -20 becomes -200. The other values are sent as stored.
                    ctrl.InVOX = new List<Remote.Data.CmdBuilder.SoundQualityUpdateInVOX.Param>();
                    ctrl.InVOX.Add(new Remote.Data.CmdBuilder.SoundQualityUpdateInVOX.Param()
                    {
                        VxID = vxid,
                        InputCH = inputCh,
                        Enable = vox.IsVoxOn,
                        Threshold = (short)(vox.Threshold * 10),
                        Hysteresis = (short)(vox.Hysteresis * 10),
                        Holdtime = (ushort)vox.Holdtime,
                        ControlOutput = vox.RelatedCO,
                        PatternKind = (ushort)vox.OutputKind,
                        Zone = vox.Output
                    });

                    //COMP情報
                    CompData comp = this.CompModel.Comp.First().ActiveDataObj;
                    // Only the first compressor is sent, with threshold and gain multiplied by 10.
                    ctrl.InComp = new List<Remote.Data.CmdBuilder.SoundQualityUpdateInComp.Param>();
                    ctrl.InComp.Add(new Remote.Data.CmdBuilder.SoundQualityUpdateInComp.Param()
                    {
                        VxID = vxid,
                        InputCH = inputCh,
                        Enable = comp.IsCompOn,
                        Threshold = (short)(comp.Threshold * 10),
                        Ratio = (ushort)comp.Ratio,
                        KneeType = (uint)comp.KneeType,
                        Attacktime = (ushort)comp.AttackTime,
                        Releasetime = (ushort)comp.ReleaseTime,
                        Gain = (short)(comp.Gain * 10)
                    });
                    
                    // Update returns a result code; the message and icon for the dialog are chosen
                    // from it.
                    switch (ctrl.Update())
                    {
                        case Remote.Control.RemoteControlSoundQualityResult.Succeeded:
                            message = ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Succeeded;
                            icon = MessageBoxImage.Asterisk;
                            break;
                        case Remote.Control.RemoteControlSoundQualityResult.Failed:
                            message = ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Failed;
                            icon = MessageBoxImage.Exclamation;
                            break;
                        case Remote.Control.RemoteControlSoundQualityResult.Canceled:
                        // Canceled, or any unexpected result, closes without a result message.
                        default:
                            return;
                    }
                }
                catch (Exception exception)
                {
                    // An exception while building or sending is shown as the failure message
                    // followed by the exception text.
                    message = ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Failed + "\n\n" + exception.Message;
                    icon = MessageBoxImage.Exclamation;
                }

                MessageBox.Show(message, ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OK, icon);
            }

            /// <summary>
            /// On disposing, detaches the model handlers before the base class cleans up.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.disposeModels();
                }
                base.Dispose(disposing);
            }
            /// <summary>
            /// Reacts only while the owning control is visible. An ApplicationContext change
            /// rebuilds the lists and reselects the first input. A resource-service change
            /// re-localizes the VOX output kinds.
            /// </summary>
            protected override void notifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    if (sender is ApplicationContext)
                    {
                        this.updateIDList();
                        this.updateVoxControlOutputList();   // SoundAdjInput_DataSource#updateIDList()でSelectedID確定による通知が発生するので、それより前に実行しておかないと、通知順序により更新漏れが発生する

                        // Clearing the field forces the setter below to see a change, so all
                        // models reload even if the first input is already selected.
                        this.selectedID_ = int.MinValue;
                        this.SelectedID = this.IDList.FirstOrDefault()?.Item2 ?? 0;

                        return;
                    }

                    // Only the kind list's text depends on resources, so that is all that is
                    // rebuilt.
                    if (sender is ResourceServiceLib.ResourceService)
                    {
                        this.updateVoxOutputKindList();
                    }
                }
            }

            /// <summary>
            /// When the control becomes visible, refreshes lists that may have gone stale while
            /// hidden. It then restores a valid selection before the base handler runs.
            /// </summary>
            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                // The kind names are rebuilt only if a change was flagged while the control was
                // hidden.
                if (this.propertyChangedDuringHide_)
                {
                    this.updateVoxOutputKindList();
                }

                this.updateIDList();
                this.updateVoxControlOutputList(); // SoundAdjInput_DataSource#updateIDList()でSelectedID確定による通知が発生するので、それより前に実行しておかないと、通知順序により更新漏れが発生する

                // A selection that no longer exists is replaced by the first input, or 0 if none,
                // and the setter then reloads everything.
                if (!this.IDList.Any(x => x.Item2 == this.SelectedID))
                {
                    this.SelectedID = this.IDList.FirstOrDefault()?.Item2 ?? 0;
                }
                else
                {
                    // The selection is unchanged, so the setter would not fire; the models are
                    // reloaded directly to pick up XML changes made while hidden.
                    this.loadVolume();
                    this.loadFilter();
                    this.loadComp();
                    this.loadFBS();
                    this.loadVox();
                }

                // The base handler runs last, after the selection and models are current.
                base.notifyToVisible(sender, e);
            }
        }

        /// <summary>
        /// Routed commands for reset and send-to-device; the constructor binds them to the data
        /// source handlers.
        /// </summary>
        public static RoutedCommand InitData { get; private set; } = new RoutedCommand();
        public static RoutedCommand SendData { get; private set; } = new RoutedCommand();

        /// <summary>
        /// Selects an input from outside by packing unit and channel. It has no effect unless the
        /// DataContext is this control's DataSource.
        /// </summary>
        public void SetSelectedID(int vxid, int ch)
        {
            DataSource ds = this.DataContext as DataSource;
            if (ds != null)
            {
                ds.SelectedID = DataSource.CombineID(vxid, ch);
            }
        }

        /// <summary>
        /// Creates the data source, forwards visibility changes to it, and binds Copy, Paste,
        /// InitData and SendData to its handlers before making it the DataContext.
        /// </summary>
        public SoundAdjInput()
        {
            this.InitializeComponent();

            DataSource ds = new DataSource();
            // Visibility changes reach the data source through its IsVisibleChanged handler; the
            // notifyToVisible override refreshes the lists and models when the control is shown.
            this.IsVisibleChanged += ds.IsVisibleChanged;
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ds.CopyCmdExecuted));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ds.PasteCmdExecuted, ds.PasteCmdCanExecuted));
            this.CommandBindings.Add(new CommandBinding(InitData, ds.InitDataCmdExecuted));
            this.CommandBindings.Add(new CommandBinding(SendData, ds.SendDataCmdExecuted));
            this.DataContext = ds;
        }

        /// <summary>登録可能ユニットのアサイン済み音声入力が存在するかどうかを返す。</summary>
        public bool UpdateEnable()
        {
            // Returns false when no DataSource is attached; otherwise runs the data source's quick
            // scan, which also updates IsEnable.
            var ds = this.DataContext as DataSource;
            if (ds != null)
            {
                return ds.UpdateEnableState();
            }

            return false;
        }
    }
}
