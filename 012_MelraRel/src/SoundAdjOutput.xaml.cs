/*
 * Lets the user edit and send the sound settings of one output channel, picked from the output
 * channels of the configured VX units. The nested DataSource builds a combo list by walking the VX
 * unit elements and encodes each entry as a unit ID and channel packed into one int. Changing the
 * selection reads the Volume, BGMOffset, Filter, Delay and Comp elements for that pair from the
 * shared XDocMan document into the panel models. Edits in the models flow back through one
 * PropertyChanged handler that writes the matching attributes and sets IsModified. The load
 * methods detach that handler while they assign, so loading is never written back as an edit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using ClassLibrary;
using ResourceServiceLib.Properties;
using MelraRel.CommonCtrl.Pattern;
using MelraRel.Remote.Control;
using static MelraRel.Remote.Data.CmdBuilder;

namespace MelraRel
{
    /// <summary>
    /// SoundAdjOutput.xaml の相互作用ロジック
    /// </summary>
    /// 
    public partial class SoundAdjOutput : System.Windows.Controls.UserControl
    {
        #region ------------------- RoutedCommand ----------------------
        /// <summary>
        /// Static so that XAML can name them; the SoundAdjOutput constructor binds InitData and
        /// SendData to the DataSource handlers.
        /// </summary>
        public static RoutedCommand InitData { get; private set; } = new RoutedCommand();
        public static RoutedCommand SendData { get; private set; } = new RoutedCommand();
        #endregion
        #region ======================= inner class ======================
        /// <summary>
        /// DataContext へバインドする Viewer から参照を想定したクラス
        /// </summary>
        public class DataSource : DataSourceBase
        {
            #region ----------------------------- property ----------------------
            /// <summary> 有効/無効(出力チャンネルが無い場合はfalse) </summary>
            public bool IsEnable
            {
                get { return isEnable_; }
                // Raises PropertyChanged only when the value actually changes, so repeated
                // refreshes with the same result don't disturb bindings.
                protected set
                {
                    if (isEnable_ == value) { return; }
                    isEnable_ = value;
                    RaisePropertyChanged("IsEnable");
                }
            }
            /// <summary>
            /// Null means nothing has been copied yet, which disables Paste; an empty string means
            /// the copied channel had no OutputSetting, and pasting it clears the target channel.
            /// </summary>
            private string copiedData_; //copy&paste用データ
            private bool isEnable_;
            #endregion
            #region --------------------------- property ---------------------
            /// <summary> ComboBoxの選択項目(ListBoxだと不要なSelectionChangedイベントが発火する為) </summary>
            public int SelectedID
            {
                get { return selectedID_; }
                set
                {
                    // The equality check stops a rebind to the same value from reloading every
                    // panel from the XML.
                    if (value == selectedID_)
                    {
                        return;
                    }
                    selectedID_ = value;
                    RaisePropertyChanged("SelectedID");
                    // Every panel model is reloaded from the document for the newly selected unit
                    // and channel; the order follows the setter and is repeated wherever the
                    // panels are refreshed.
                    loadVolumeAndBgmOffset();
                    loadFilter();
                    loadComp();
                    loadDelay();
                }
            }
            /// <summary>
            /// Starts at Int32.MinValue so that the first assignment in the constructor differs and
            /// runs the loads.
            /// </summary>
            private int selectedID_ = Int32.MinValue;
            /// <summary> SelectedID が示す音量情報を持つ </summary>
            public VolumeCtrlViewModel VolumeModel { get; private set; }
            /// <summary> SelectedID が示すBGM オフセット情報を持つ </summary>
            public VolumeCtrlViewModel BgmOffsetModel { get; private set; }
            /// <summary> ComboBoxのList  item1:dispmember, item2:valumember(VX ID と出力チャンネルの合成値)</summary>
            public ObservableCollection<Tuple<string, int>> IDList { get; private set; } = new ObservableCollection<Tuple<string, int>>();
            /// <summary>
            /// Holds every model the handler was attached to, so disposeModels can detach all of
            /// them in one pass.
            /// </summary>
            private List<DataModelBase> modelList_ = new List<DataModelBase>();
            /// <summary> フィルター情報を持つ </summary>
            public EQPanelViewModel EQModel { get; private set; } = new EQPanelViewModel();
            /// <summary> コンプ情報を持つ </summary>
            public CompPanelViewModel CompModel { get; private set; } = new CompPanelViewModel();
            /// <summary> CompPanelとか扱いやすいように残しておく </summary>
            private List<CompData> compDataList_ = new List<CompData>();
            /// <summary> 遅延情報を持つ </summary>
            public DelayPanelViewModel DelayModel { get; private set; } = new DelayPanelViewModel();
            /// <summary>
            /// Reads and writes only the first delay model, and First() throws if DelayModel.Delay
            /// is empty.
            /// </summary>
            public DelaytimeUnit SelectedDelayTimeUnitKind
            {
                get
                {
                    return DelayModel.Delay.First().ActiveDataObj.Unit;
                }
                set
                {
                    DelayData fd = DelayModel.Delay.First().ActiveDataObj;
                    if (value == fd.Unit)
                    {
                        return;
                    }
                    // The Unit change reaches saveDelay, which has no case for "Unit", so it stays
                    // in the model and is not written to the XML.
                    fd.Unit = value;
                    RaisePropertyChanged("SelectedDelayTimeUnitKind");
                }
            }
            //DelayPanelとか扱いやすいように残しておく
            private List<DelayData> delayDataList_ = new List<DelayData>();
            #endregion
            #region --------------------------- MEMBER mehod -------------------------
            /// <summary>
            /// Builds one volume model, one BGM offset model and fixed counts of filter, delay and
            /// comp models, attaching the save handler to each, then fills the channel list and
            /// selects its first entry so every panel starts loaded.
            /// </summary>
            public DataSource()
            {
                // サウンド品質 大域補正 音量
                // SoundQualityData の生成
                SoundQualityData sqdVolume = new SoundQualityData(SoundQualityKind.SoundQualityOut, VolumeType.Volume);
                // The handler is attached before the model is wrapped, so any later edit made
                // through the view model reaches saveVolume.
                sqdVolume.PropertyChanged += dataModel_NotifyPropertyChanged;
                modelList_.Add(sqdVolume);

                // VolumeCtrlViewModel の生成
                VolumeModel = new VolumeCtrlViewModel(sqdVolume);

                // サウンド品質 大域補正 BGM Offset
                // SoundQualityData の生成
                SoundQualityData sqdBgmOffset = new SoundQualityData(SoundQualityKind.SoundQualityOut, VolumeType.BgmOffset);
                sqdBgmOffset.PropertyChanged += dataModel_NotifyPropertyChanged;
                modelList_.Add(sqdBgmOffset);

                // VolumeCtrlViewModel の生成
                BgmOffsetModel = new VolumeCtrlViewModel(sqdBgmOffset);


                // サウンド品質 大域補正 フィルター
                // FilterData の生成
                for (int i = 0; i < AppConst.SoundQualityOutFilterCount; ++i)
                {
                    FilterData fd = new FilterData(SoundQualityKind.SoundQualityOut, i);
                    // FilterKind is set before the handler is attached, so this default is never
                    // written to the XML.
                    fd.FilterKind = FILTERKIND.PEQ;
                    fd.PropertyChanged += dataModel_NotifyPropertyChanged;
                    modelList_.Add(fd);
                    // FilterViewModel の生成
                    EQModel.Filters.Add(new FilterViewModel(fd));
                }

                // サウンド品質 大域補正 遅延
                for (int i = 0; i < AppConst.SoundQualityInDelayCount; ++i)
                {
                    // Delay models are kept in delayDataList_ as well, since loadDelay walks that
                    // list rather than the view models.
                    DelayData fd = new DelayData(SoundQualityKind.SoundQualityOut, i);
                    fd.PropertyChanged += dataModel_NotifyPropertyChanged;
                    delayDataList_.Add(fd);
                    modelList_.Add(fd);
                    DelayModel.Delay.Add(new DelayViewModel(fd));
                }

                // サウンド品質 大域補正 コンプ
                for (int i = 0; i < AppConst.SoundQualityInCompCount; ++i)
                {
                    // CompData の生成
                    CompData fd = new CompData(SoundQualityKind.SoundQualityOut, i);
                    fd.PropertyChanged += dataModel_NotifyPropertyChanged;
                    compDataList_.Add(fd);
                    modelList_.Add(fd);
                    // CompViewModel の生成
                    CompModel.Comp.Add(new CompViewModel(fd));
                }



                // 初期化処理
                updateIDList();
                // Falls back to 0 when no channel exists; parseSelectedID then gives unit 0 and
                // channel 0.
                SelectedID = IDList.FirstOrDefault()?.Item2 ?? 0;
            }
            public bool UpdateEnableState()
            {
                bool enable = false;
                // The callback returns false at the first channel, so GetChannels stops at once;
                // enable stays false only when no channel is found.
                GetChannels(
                    (x, y) =>
                    {
                        enable = true;
                        return false;
                    });
                IsEnable = enable;
                return IsEnable;
            }
            /// <summary> モデルの変更に伴って XDocument の Xml を変更する </summary>
            protected void dataModel_NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Dispatches on the runtime type of the model that changed; senders of any other
                // type are ignored.
                if (sender is SoundQualityData)
                {
                    saveVolume(sender as SoundQualityData, e.PropertyName);
                }
                else if (sender is FilterData)
                {
                    saveFilter(sender as FilterData, e.PropertyName);
                }
                else if (sender is DelayData)
                {
                    saveDelay(sender as DelayData, e.PropertyName);
                }
                else if (sender is CompData)
                {
                    saveComp(sender as CompData, e.PropertyName);
                }
            }
            protected void updateIDList()
            {
                // The list is cleared and refilled, and the callback returns true so every channel
                // is collected; IsEnable then reflects whether any entry was found.
                IDList.Clear();
                GetChannels(
                    (x, y) =>
                    {
                        IDList.Add(new Tuple<string, int>(x, y));
                        return true;
                    });
                IsEnable = IDList.Any();
            }
            /// <summary>
            /// Calls callback once per selectable output channel with a display name and the packed
            /// ID, stopping the whole walk as soon as the callback returns false. A null callback
            /// does nothing.
            /// </summary>
            public static void GetChannels(Func<string, int, bool> callback)
            {
                if (callback == null)
                {
                    return;
                }

                IEnumerable<XElement> vxs = PatternUtility.ValidVxUnit(null);
                // Only units whose ID equals their own ExtendedParentID are walked, so extension
                // units appear only through their parent in the final branch.
                foreach (XElement vx in vxs.Where(x =>
                {
                    string vxID = x.Attribute("ID")?.Value;
                    return vxID != null && vxID == x.Attribute("ExtendedParentID")?.Value;
                }))
                {
                    // Units with no DAUnit other than the standby amp are skipped and produce no
                    // entry.
                    IEnumerable<XElement> daUnits = vx.XPathSelectElements("./DAUnit[@ID!='" + AppConst.StandbyAmpID + "']");
                    if (!daUnits.Any())
                    {
                        continue;
                    }

                    int vxid = XDocMan.StringToInt(vx.Attribute("ID")?.Value);
                    string model = vx.Attribute("Model")?.Value;
                    // Model 3004 gives one entry per DA unit, taken in ascending DA ID order.
                    if (model == AppConst.VXModel_3004)
                    {
                        // x2line is true whenever LineHowToUse is anything but individual use, and
                        // it changes which AudioOutput IDs AppConst.DaToABZone maps to each DA.
                        bool x2line = vx.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual;
                        foreach (int nDA in daUnits.Select(x => XDocMan.AttrToInt(x, "ID")).OrderBy(x => x))
                        {
                            HashSet<string> map = AppConst.DaToABZone(nDA, x2line);
                            var aout = vx.Elements("AudioOutput")
                                .Where(x => map.Contains(x.Attribute("ID")?.Value) && (x.Attribute("SpeakerLineUse")?.Value != AppConst.UnUse))
                                .OrderBy(x => XDocMan.AttrToInt(x, "ID"));
                            if (aout.Count() > 0)
                            {
                                // The channel is the DA ID minus one; DA 2 of unit 5, for example,
                                // gets combineID(5, 1), which is 0x00050001.
                                int nOut = nDA - 1;
                                // The names of the mapped outputs that are in use are joined with
                                // "-" in ascending ID order, such as "A-B" for two outputs named A
                                // and B.
                                if (!callback(aout.Select(x => x.Attribute("Name")?.Value).Aggregate((x, y) => x + "-" + y),
                                    combineID(vxid, nOut)))
                                { return; }
                            }
                        }
                    }
                    else if (model == AppConst.VXModel_3016
                        && daUnits.Count() >= 2
                        && vx.XPathSelectElement("./VX-3016F[@Use2BusMode='" + AppConst.Use + "']") != null)
                    {
                        // With model 3016, at least two DA units and 2-bus mode on, outputs below
                        // ID 8 and from ID 8 up each become their own channel, numbered 0 and 1 in
                        // that order.
                        int cnt = 0;
                        foreach (var name in getChannelNames(vx, true))
                        {
                            if (!callback(name, combineID(vxid, cnt++))) { return; }
                        }
                    }
                    else
                    {
                        // Every other unit is a single channel 0 whose name lists the ranges of
                        // the unit and of each extension unit whose ExtendedParentID matches,
                        // separated by commas.
                        StringBuilder name = new StringBuilder(64);
                        getChannelNames(vx).ForEach(x => name.Append(x));
                        foreach (var ex in vxs.Where(x => x.Attribute("ExtendedParentID")?.Value == vxid.ToString()))
                        {
                            // The parent itself also matches the ExtendedParentID filter, so it is
                            // skipped here to avoid adding its names twice.
                            if (XDocMan.AttrToInt(ex, "ID") != vxid)
                            {
                                getChannelNames(ex).ForEach(x =>
                                {
                                    name.Append(',');
                                    name.Append(x);
                                });
                            }
                        }
                        if (!callback(name.ToString(), combineID(vxid, 0))) { return; }
                    }
                }
            }
            private static List<string> getChannelNames(XElement vx, bool mode2Bus = false)
            {
                // Only outputs whose SpeakerLineUse is not the unused value count, sorted by
                // numeric ID before they are named.
                return getChannelNames(vx.XPathSelectElements("./AudioOutput[@SpeakerLineUse!='" + AppConst.UnUse + "']")
                    .OrderBy(x => XDocMan.AttrToInt(x, "ID")),
                    mode2Bus);
            }
            private static List<string> getChannelNames(IEnumerable<XElement> aouts, bool mode2Bus = false)
            {
                // Returns at most one name, or two in 2-bus mode.
                List<string> list = new List<string>(2);
                int num = aouts.Count();
                // With no outputs the list is empty, so the caller appends nothing for this unit.
                if (num == 0)
                {
                    return list;
                }
                if (num == 1)
                {
                    list.Add(aouts.First().Attribute("Name")?.Value);
                    return list;
                }
                // In 2-bus mode each half is named by the same rules, so an empty half adds
                // nothing and a half of one output adds just its name.
                if (mode2Bus)
                {
                    list.AddRange(getChannelNames(aouts.Where(x => XDocMan.AttrToInt(x, "ID") < 8)).Concat(getChannelNames(aouts.Where(x => XDocMan.AttrToInt(x, "ID") >= 8))));
                    return list;
                }
                // Several outputs become a range from the first name to the last; outputs A, B and
                // C give "A-C".
                list.Add(aouts.First().Attribute("Name")?.Value + "-" + aouts.Last().Attribute("Name")?.Value);
                return list;
            }
            /// <summary>
            /// モデルデータ <- XDocMan へ設定
            /// </summary>
            protected void loadVolumeAndBgmOffset()
            {
                // Volume is loaded first because the BGM offset floor below is computed from it.
                loadVolume();
                loadBgmOffset();
                // 音量、BGM オフセットの値をチェックして不正値の場合はBGM オフセットを最大時の値を保存する
                BgmOffsetModel.DataMan.MinVolume = (short)(SoundQualityData.GetMinVolume(BgmOffsetModel.DataMan.SQKind) - VolumeModel.DataMan.Volume);
                if (BgmOffsetModel.DataMan.Volume < BgmOffsetModel.DataMan.MinVolume)
                {
                    // The handler was attached again at the end of loadBgmOffset, so this clamp is
                    // handled as an edit and reaches saveVolume.
                    BgmOffsetModel.DataMan.Volume = BgmOffsetModel.DataMan.MinVolume;
                }
            }
            protected void loadVolume()
            {
                int id;
                int channel;
                parseSelectedID(out id, out channel);
                SoundQualityData fd = VolumeModel.DataMan;
                // The handler is detached so that this assignment isn't written back to the XML or
                // marked as a modification.
                fd.PropertyChanged -= dataModel_NotifyPropertyChanged; // PP変更イベントを停止
                // When the model isn't editable the volume is forced to 0; otherwise a missing
                // Volume attribute reads as 0.
                fd.Volume = (sbyte)(fd.IsEnableEdit ? XDocMan.StringToInt(XDocMan.Instance.GetAttr(
                    string.Format("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{0}']/OutputSetting[@OutputChannel='{1}']/Volume",
                    id, channel), "Volume"), 0) : 0);
                fd.PropertyChanged += dataModel_NotifyPropertyChanged; // PP変更イベントを開始
            }
            protected void loadBgmOffset()
            {
                int id;
                int channel;
                parseSelectedID(out id, out channel);
                SoundQualityData fd = BgmOffsetModel.DataMan;
                fd.PropertyChanged -= dataModel_NotifyPropertyChanged; // PP変更イベントを停止
                // Reads the Volume attribute of the BGMOffset element, not one named after the
                // offset, and treats a missing value as 0.
                fd.Volume = (sbyte)(fd.IsEnableEdit ? XDocMan.StringToInt(XDocMan.Instance.GetAttr(
                    string.Format("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{0}']/OutputSetting[@OutputChannel='{1}']/BGMOffset",
                    id, channel), "Volume"), 0) : 0);
                fd.PropertyChanged += dataModel_NotifyPropertyChanged; // PP変更イベントを開始
            }

            protected void loadFilter()
            {
                int id;
                int channel;
                parseSelectedID(out id, out channel);
                // XPathSelectElements is lazy, so this query runs again for each band looked up
                // inside the loop.
                IEnumerable<XElement> filters = XDocMan.Instance.Xdoc.XPathSelectElements(
                        string.Format("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{0}']/OutputSetting[@OutputChannel='{1}']/Filter",
                        id, channel));
                foreach (FilterData fd in EQModel.Filters.Select(x => x.ActiveDataObj))
                {
                    fd.PropertyChanged -= dataModel_NotifyPropertyChanged; // PP変更イベントを停止
                    // Bands are matched by BandNo against the model's Order, so the element order
                    // in the XML does not matter.
                    XElement f = filters.FirstOrDefault(x => x.Attribute("BandNo")?.Value == fd.Order.ToString());
                    if (f != null)
                    {
                        int kind = XDocMan.StringToInt(f.Attribute("Type")?.Value);
                        // A stored Type that isn't a defined FILTERKIND value falls back to PEQ.
                        fd.FilterKind = Enum.IsDefined(typeof(FILTERKIND), kind) ? (FILTERKIND)kind : FILTERKIND.PEQ;
                        fd.IsFilterOn = f.Attribute("Enable")?.Value == AppConst.Use;
                        uint freq;
                        if (uint.TryParse(f.Attribute("Freq")?.Value, out freq))
                        {
                            // Freq is stored as an integer scaled by 10000; "15000" loads as 1.5.
                            fd.Freq = (double)freq / 10000;
                        }
                        short gain;
                        if (short.TryParse(f.Attribute("Gain")?.Value, out gain))
                        {
                            // Gain is stored in tenths; "-35" loads as -3.5.
                            fd.Gain = (double)gain / 10;
                        }
                        byte qIndex;
                        if (byte.TryParse(f.Attribute("Q_Index")?.Value, out qIndex))
                        {
                            fd.QIndex = qIndex;
                        }
                    }
                    else
                    {
                        // A band with no element becomes a disabled PEQ, while its Freq, Gain and
                        // QIndex keep the values they already had.
                        fd.FilterKind = FILTERKIND.PEQ;
                        fd.IsFilterOn = false;
                    }
                    fd.PropertyChanged += dataModel_NotifyPropertyChanged; // PP変更イベントを開始
                }
            }
            protected void loadDelay()
            {
                int id;
                int channel;
                parseSelectedID(out id, out channel);
                // Only the first Delay element for the channel is read, and its values go to every
                // delay model.
                XElement delay = XDocMan.Instance.Xdoc.XPathSelectElements(
                        string.Format("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{0}']/OutputSetting[@OutputChannel='{1}']/Delay",
                        id, channel)).FirstOrDefault();
                foreach (DelayData fd in delayDataList_)
                {
                    fd.PropertyChanged -= dataModel_NotifyPropertyChanged; // PP変更イベントを停止
                    if (delay != null)
                    {
                        fd.IsDelayOn = delay.Attribute("Enable")?.Value == AppConst.Use;
                        uint timeuint;
                        if (uint.TryParse(delay.Attribute("Time")?.Value, out timeuint))
                        {
                            fd.Time = timeuint;
                        }
                    }
                    else
                    {
                        // Without a Delay element each model is reset by its own InitData, and the
                        // XML is not touched.
                        fd.InitData();
                    }
                    fd.PropertyChanged += dataModel_NotifyPropertyChanged; // PP変更イベントを開始
                }
            }
            protected void loadComp()
            {
                int id;
                int channel;
                parseSelectedID(out id, out channel);
                // As with delay, the first Comp element supplies every comp model, and a missing
                // one resets them through InitData.
                XElement comp = XDocMan.Instance.Xdoc.XPathSelectElements(
                        string.Format("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{0}']/OutputSetting[@OutputChannel='{1}']/Comp",
                        id, channel)).FirstOrDefault();
                // A Comp attribute that fails to parse leaves that field at its previous value.
                foreach (CompData fd in compDataList_)
                {
                    fd.PropertyChanged -= dataModel_NotifyPropertyChanged; // PP変更イベントを停止
                    if (comp != null)
                    {
                        fd.IsCompOn = comp.Attribute("Enable")?.Value == AppConst.Use;
                        short value16;
                        if (short.TryParse(comp.Attribute("Threshold")?.Value, out value16))
                        {
                            fd.Threshold = value16;
                        }
                        byte value8;
                        if (byte.TryParse(comp.Attribute("Ratio")?.Value, out value8))
                        {
                            fd.Ratio = value8;
                        }
                        if (byte.TryParse(comp.Attribute("KneeType")?.Value, out value8))
                        {
                            fd.KneeType = value8;
                        }
                        if (byte.TryParse(comp.Attribute("Attacktime")?.Value, out value8))
                        {
                            fd.AttackTime = value8;
                        }
                        if (byte.TryParse(comp.Attribute("Releasetime")?.Value, out value8))
                        {
                            fd.ReleaseTime = value8;
                        }
                        if (short.TryParse(comp.Attribute("Gain")?.Value, out value16))
                        {
                            fd.Gain = value16;
                        }
                    }
                    else
                    {
                        fd.InitData();
                    }
                    fd.PropertyChanged += dataModel_NotifyPropertyChanged; // PP変更イベントを開始
                }
            }
            /// <summary>
            /// モデルデータ -> XDocMan へ保存
            /// </summary>
            protected void saveVolume(SoundQualityData sqd, string propertyName)
            {
                // Only Volume changes are stored; other property changes on a SoundQualityData are
                // ignored.
                if (propertyName == "Volume")
                {
                    int id;
                    int channel;
                    parseSelectedID(out id, out channel);
                    // Looks up the Volume or BGMOffset element for the current selection, marks it
                    // enabled and writes the value; if no element is returned, nothing is written.
                    Action<VolumeType, short> setVolume = (x, y) =>
                    {
                        bool isInit;
                        XElement volume = x == VolumeType.BgmOffset
                            ? XDocMan.Instance.InitSoundSetting_OutputSetting_BGMOffset(id.ToString(), channel.ToString(), out isInit)
                            : XDocMan.Instance.InitSoundSetting_OutputSetting_Volume(id.ToString(), channel.ToString(), out isInit);
                        volume?.SetAttributeValue("Enable", AppConst.Use);
                        volume?.SetAttributeValue("Volume", y.ToString());
                    };
                    if (sqd.Type == VolumeType.Volume)
                    {
                        // A volume change moves the BGM offset floor, so the offset is checked and
                        // clamped before the volume itself is written.
                        SoundQualityData fd = BgmOffsetModel.DataMan;
                        // BGM オフセットの Min 値は、Volume 値と[SoundQualityData.GetMinVolume(sqKind)]で求めた絶対値になるようにする
                        fd.MinVolume = (short)(SoundQualityData.GetMinVolume(fd.SQKind) - sqd.Volume);
                        if (fd.Volume < fd.MinVolume)
                        {
                            // Detaching stops the clamp from re-entering saveVolume, so the
                            // clamped offset is written once, directly through setVolume.
                            fd.PropertyChanged -= dataModel_NotifyPropertyChanged; // PP変更イベントを停止
                            fd.Volume = fd.MinVolume;
                            setVolume(fd.Type, fd.Volume);
                            fd.PropertyChanged += dataModel_NotifyPropertyChanged; // PP変更イベントを開始
                        }
                    }
                    // Writes the model that changed, which for an offset edit is the only element
                    // written.
                    setVolume(sqd.Type, sqd.Volume);
                    XDocMan.Instance.IsModified = true;
                }
            }
            protected void saveFilter(FilterData fd, string propertyName)
            {
                // Deferred until a known property has changed, so unrelated property changes never
                // look up the filter element.
                Func<XElement> initFilter = () =>
                {
                    int id;
                    int channel;
                    parseSelectedID(out id, out channel);
                    bool isInit;
                    return XDocMan.Instance.InitSoundSetting_OutputSetting_Filter(id.ToString(), channel.ToString(), fd.Order.ToString(), out isInit);
                };
                // Each case writes one attribute in the scaled form loadFilter reads back, and
                // sets IsModified even when no element was returned.
                switch (propertyName)
                {
                    case "IsFilterOn":
                        initFilter()?.SetAttributeValue("Enable", fd.IsFilterOn ? AppConst.Use : AppConst.UnUse);
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "FilterKind":
                        initFilter()?.SetAttributeValue("Type", ((int)fd.FilterKind).ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Freq":
                        // Scaled by 10000 and truncated toward zero, so 1.23456 is written as
                        // "12345".
                        initFilter()?.SetAttributeValue("Freq", ((int)(fd.Freq * 10000)).ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Gain":
                        // Scaled by 10 and truncated, so -3.55 is written as "-35".
                        initFilter()?.SetAttributeValue("Gain", ((int)(fd.Gain * 10)).ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "QIndex":
                        initFilter()?.SetAttributeValue("Q_Index", fd.QIndex.ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    // Unknown properties don't mark the document modified.
                    default:
                        break;
                }
            }

            protected void saveDelay(DelayData fd, string propertyName)
            {
                Func<XElement> initDelay = () =>
                {
                    int id;
                    int channel;
                    parseSelectedID(out id, out channel);
                    bool isInit;
                    return XDocMan.Instance.InitSoundSetting_OutputSetting_Delay(id.ToString(), channel.ToString(), out isInit);
                };
                // Only the on state and Time are stored; other delay properties stay in the model.
                switch (propertyName)
                {
                    case "IsDelayOn":
                        initDelay()?.SetAttributeValue("Enable", fd.IsDelayOn ? AppConst.Use : AppConst.UnUse);
                        XDocMan.Instance.IsModified = true;
                        break;
                    // Time is written unscaled, matching the uint parse in loadDelay.
                    case "Time":
                        initDelay()?.SetAttributeValue("Time", fd.Time.ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    default:
                        break;
                }
            }

            protected void saveComp(CompData fd, string propertyName)
            {
                Func<XElement> initComp = () =>
                {
                    int id;
                    int channel;
                    parseSelectedID(out id, out channel);
                    bool isInit;
                    return XDocMan.Instance.InitSoundSetting_OutputSetting_Comp(id.ToString(), channel.ToString(), out isInit);
                };
                // Attribute names are spelled as loadComp reads them, such as "Attacktime" for
                // AttackTime and "Releasetime" for ReleaseTime.
                switch (propertyName)
                {
                    case "IsCompOn":
                        initComp()?.SetAttributeValue("Enable", fd.IsCompOn ? AppConst.Use : AppConst.UnUse);
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Threshold":
                        initComp()?.SetAttributeValue("Threshold", fd.Threshold.ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Ratio":
                        initComp()?.SetAttributeValue("Ratio", fd.Ratio.ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "KneeType":
                        initComp()?.SetAttributeValue("KneeType", fd.KneeType.ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "AttackTime":
                        initComp()?.SetAttributeValue("Attacktime", fd.AttackTime.ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "ReleaseTime":
                        initComp()?.SetAttributeValue("Releasetime", fd.ReleaseTime.ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    case "Gain":
                        initComp()?.SetAttributeValue("Gain", fd.Gain.ToString());
                        XDocMan.Instance.IsModified = true;
                        break;
                    default:
                        break;
                }
            }
            #region --------------------------- util -----------------------------
            private void disposeModels()
            {
                // Detaching every handler lets the models be released without calling back into
                // this object.
                modelList_.ForEach(x => x.PropertyChanged -= dataModel_NotifyPropertyChanged);
                modelList_.Clear();
            }
            private void parseSelectedID(out int vxid, out int ch)
            {
                // Unpacks a combineID value: bits 16 to 23 give the unit ID and the low 15 bits
                // give the channel, so 0x00050001 gives unit 5 and channel 1.
                vxid = (SelectedID >> 16) & 0xff;
                ch = (SelectedID) & 0x7fff;
            }
            private static int combineID(int vxid, int ch)
            {
                // Packs the unit ID above bit 16 and the channel into the low 16 bits;
                // combineID(3, 2) is 0x00030002, or 196610.
                return (vxid << 16) | (ch & 0xffff);
            }
            private void setData(string data)
            {
                try
                {
                    int id;
                    int channel;
                    parseSelectedID(out id, out channel);
                    bool isInit;
                    XElement ss = XDocMan.Instance.InitSoundSetting(id.ToString(), out isInit);
                    // The channel's current OutputSetting is removed first, so null or empty data
                    // resets the channel to the defaults the loaders apply.
                    ss.XPathSelectElement(string.Format("./OutputSetting[@OutputChannel='{0}']", channel))?.Remove();
                    if (!string.IsNullOrEmpty(data))
                    {
                        XElement outputSetting = XElement.Parse(data);
                        // The pasted element is given the current channel number, so a setting
                        // copied from another channel lands on this one.
                        outputSetting.SetAttributeValue("OutputChannel", channel.ToString());
                        ss.Add(outputSetting);
                    }
                    XDocMan.Instance.IsModified = true;
                    // All panels are reloaded because the models still hold the values read before
                    // the XML was replaced.
                    loadVolumeAndBgmOffset();
                    loadFilter();
                    loadComp();
                    loadDelay();
                }
                catch
                {
                    // Any exception, such as unparsable data, is only traced, and the steps after
                    // the failing one, including the reload, are skipped.
                    Trace.WriteLine("SoundAdjOutput : setData() error.");
                }
            }
            #endregion
            #region --------------------------------- ICommand --------------------------------
            /// <summary>
            /// (共通)コピー
            /// </summary>
            /// Routedイベントのハンドラ
            public void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Cleared first so that a failure in the lookup leaves Paste disabled instead of
                // offering stale data.
                copiedData_ = null;
                int id;
                int channel;
                parseSelectedID(out id, out channel);
                XElement outputSetting = XDocMan.Instance.Xdoc.XPathSelectElement(
                    string.Format("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{0}']/OutputSetting[@OutputChannel='{1}']", id, channel));
                // Stores the element as XML text, which setData parses again on paste.
                copiedData_ = outputSetting != null ? outputSetting.ToString() : string.Empty;
            }
            /// <summary>
            /// (共通)ペースト
            /// </summary>
            /// Routedイベントのハンドラ
            public void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Replaces the selected channel's settings with the copied XML, which may come
                // from another channel.
                setData(copiedData_);
            }
            /// <summary>
            /// (共通)ペースト
            /// </summary>
            /// Routedイベントのハンドラ
            public void PasteCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                // Enabled after any copy, even one that stored an empty string.
                e.CanExecute = copiedData_ != null;
            }
            /// <summary>
            /// (共通)初期化
            /// </summary>
            /// Routedイベントのハンドラ
            public void InitDataCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Only after the user confirms with Yes is the channel's OutputSetting removed and
                // the panels reset.
                if (MessageBox.Show(ResourceServiceLib.Properties.Resources.UiSoundAdj_Msg_InitDataConfirm, ApplicationContext.Instance.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    setData(null);
                }
            }
            /// <summary>
            /// (共通)装置反映
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            public void SendDataCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Sending needs both confirmation and a passing MentenaceConnectionComnform check;
                // either one failing returns without a message.
                if (MessageBox.Show(ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Confirm, ApplicationContext.Instance.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
                {
                    return;
                }
                if (!ApplicationContext.Instance.MentenaceConnectionComnform())
                {
                    return;
                }
                string msg;
                MessageBoxImage icon;
                try
                {
                    RemoteControlSoundQuality ctrl = new RemoteControlSoundQuality();
                    ushort vxid;
                    ushort ch;
                    int id;
                    int channel;
                    // The unpacked unit ID and channel are narrowed to ushort for every parameter
                    // record.
                    parseSelectedID(out id, out channel);
                    vxid = (ushort)id;
                    ch = (ushort)channel;
                    ctrl.OutVolume = new List<SoundQualityUpdateOutVolume.Param>();
                    ctrl.OutVolume.Add(new SoundQualityUpdateOutVolume.Param()
                    {
                        VxID = vxid, OutputCH = ch, Enable = true, Volume = VolumeModel.DataMan.Volume
                    });
                    ctrl.OutBGMOffset = new List<SoundQualityUpdateOutBGMOffset.Param>();
                    ctrl.OutBGMOffset.Add(new SoundQualityUpdateOutBGMOffset.Param()
                    {
                        VxID = vxid, OutputCH = ch, Enable = true, Volume = BgmOffsetModel.DataMan.Volume
                    });
                    ctrl.OutFilter = new List<SoundQualityUpdateOutFilter.Param>();
                    foreach (FilterData fd in EQModel.Filters.Select(x => x.ActiveDataObj))
                    {
                        // One filter record is sent per band, with Freq and Gain scaled the same
                        // way saveFilter scales them.
                        ctrl.OutFilter.Add(new SoundQualityUpdateOutFilter.Param()
                        {
                            VxID = vxid, OutputCH = ch, Enable = fd.IsFilterOn, BandNo = (ushort)fd.Order, Effect = (ushort)fd.FilterKind, Freq = (uint)(fd.Freq * 10000), Gain = (short)(fd.Gain * 10), Q_Index =(ushort)fd.QIndex
                        });
                    }
                    CompData cd = CompModel.Comp.First().ActiveDataObj;
                    ctrl.OutComp = new List<SoundQualityUpdateOutComp.Param>();
                    // Only the first comp model is sent, with Threshold and Gain multiplied by 10.
                    ctrl.OutComp.Add(new SoundQualityUpdateOutComp.Param()
                    {
                        VxID = vxid, OutputCH = ch, Enable = cd.IsCompOn, Threshold = (short)(cd.Threshold * 10), Ratio = (ushort)cd.Ratio, KneeType = (uint)cd.KneeType, Attacktime = (ushort)cd.AttackTime, Releasetime = (ushort)cd.ReleaseTime, Gain = (short)(cd.Gain * 10)
                    });
                    // Only the first delay model is sent, with Time narrowed to ushort.
                    DelayData dd = DelayModel.Delay.First().ActiveDataObj;
                    ctrl.OutDelay = new List<SoundQualityUpdateOutDelay.Param>();
                    ctrl.OutDelay.Add(new SoundQualityUpdateOutDelay.Param()
                    {
                        VxID = vxid, OutputCH = ch, Enable = dd.IsDelayOn, Time = (ushort)dd.Time
                    });
                    // A result other than Succeeded or Failed returns at once, with no message
                    // shown.
                    switch (ctrl.Update())
                    {
                        case RemoteControlSoundQualityResult.Succeeded:
                            msg = ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Succeeded;
                            icon = MessageBoxImage.Information;
                            break;
                        case RemoteControlSoundQualityResult.Failed:
                            msg = ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Failed;
                            icon = MessageBoxImage.Exclamation;
                            break;
                        default:
                            return;
                    }
                }
                catch (Exception ex)
                {
                    // An exception is reported as a failure, with its message added below the
                    // standard text.
                    msg = ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Failed + "\n\n" + ex.Message;
                    icon = MessageBoxImage.Exclamation;
                }
                MessageBox.Show(msg, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, icon);

            }
            /// <summary>
            /// (共通)破棄
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                // Handlers are detached only on an explicit dispose; the base class cleanup runs
                // in both cases.
                if (disposing)
                {
                    disposeModels();
                }
                base.Dispose(disposing);
            }
            #endregion
            #region --------------------- DataSourceBase member ------------
            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                // Changes raised by ApplicationContext while the control is visible rebuild the
                // list and jump to its first entry.
                if (ownerIsVisible && sender is ApplicationContext)
                {
                    updateIDList();
                    // Resetting the field lets the setter run its loads even when the first entry
                    // equals the old selection.
                    selectedID_ = Int32.MinValue;
                    SelectedID = IDList.FirstOrDefault()?.Item2 ?? 0;
                }
            }
            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                updateIDList();
                // A selection that no longer exists is replaced by the first entry, and the setter
                // then does the loading.
                if (!IDList.Any(x => x.Item2 == SelectedID))
                {
                    SelectedID = IDList.FirstOrDefault()?.Item2 ?? 0;
                }
                else
                {
                    // The selection is still valid, so the setter would return early; the panels
                    // are reloaded here to match the current XML.
                    loadVolumeAndBgmOffset();
                    loadFilter();
                    loadComp();
                    loadDelay();
                }
                // The base handling runs after the list and panels have been refreshed.
                base.notifyToVisible(sender, e);
            }
            #endregion
            #endregion
        }
        #endregion
        #region ==================================== initialize ===============
        public SoundAdjOutput()
        {
            InitializeComponent();

            // One DataSource serves as the DataContext, the visibility listener and the target of
            // every command binding.
            DataSource ds = new DataSource();

            // The DataSource receives visibility changes through its IsVisibleChanged handler,
            // which leads to notifyToVisible.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ds.IsVisibleChanged);

            // Copy and Paste use the standard application commands, so their usual key gestures
            // reach the DataSource handlers.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ds.CopyCmdExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ds.PasteCmdExecuted, ds.PasteCmdCanExecuted));
            CommandBindings.Add(new CommandBinding(InitData, ds.InitDataCmdExecuted));
            CommandBindings.Add(new CommandBinding(SendData, ds.SendDataCmdExecuted));

            DataContext = ds;
        }
        public bool UpdateEnable()
        {
            // Returns false when the DataContext is not a DataSource; otherwise rechecks for any
            // output channel and updates IsEnable.
            return (DataContext as DataSource)?.UpdateEnableState() ?? false;
        }
        #endregion
    }
}
