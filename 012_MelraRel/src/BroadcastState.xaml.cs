/*
 * Builds a live broadcast-status view from each broadcasting-data update. Received pattern states,
 * emergency sequence phases and per-unit output sound reports become bindable collections held by
 * singleton data sources. Registered units are laid end to end on one serial zone axis, and each
 * resolved sound source gets one row of zone cells whose style shows whether that source is output
 * on that zone. PageControlSource holds the first visible serial zone, shared by every row and by
 * the unit headers, and the displayed lists are computed slices of that window of MaxDisplayZone
 * zones. Because those slices are plain getters, each paging handler calls UpdateDisplayGrid after
 * moving CurrentZone so bindings re-read them. The last received data is kept so a language change
 * can rebuild every list from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using MelraRel.UtilPage.BroadcastSetting;
using System.Xml.XPath;
using static MelraRel.RemoteDataControl;
using System.Collections.Specialized;

namespace MelraRel
{
    /// <summary>
    /// BroadcastState.xaml の相互作用ロジック
    /// </summary>
    public partial class BroadcastState : UserControl, MentenanceWindowNotifyControl.IChangeData
    {
        /// <summary>
        /// Last non-null broadcasting data handed to changeData; changeLanguage replays it so the
        /// lists are rebuilt from refreshed setting data. It stays null until the first update, and
        /// until then a language change does nothing.
        /// </summary>
        protected Remote.Unit.RemoteUnit.BroadcastingData prevData_ = null;
        /// <summary>
        /// Counts non-null broadcasting updates; its low five bits decide when changeData forces a
        /// garbage collection. Being uint it wraps to zero after its maximum, which still lands on
        /// a multiple of 32.
        /// </summary>
        protected uint gcCounter_ = 0;

        /// <summary>
        /// Decides whether the zone grid needs paging at all; read by PageControlSource.IsEnabled
        /// and forwarded by every SoundDisplayData row.
        /// </summary>
        public class OtherDataSource
        {
            private static OtherDataSource sInstance = new OtherDataSource();
            public static OtherDataSource Instance { get { return sInstance; } }
            public Visibility IsVisibleOther
            {
                get
                {
                    Visibility ret = Visibility.Collapsed;
                    // Visible only when the registered units have more zones than fit on one page:
                    // with MaxDisplayZone 32, 32 zones gives Collapsed and 33 gives Visible.
                    // AllZoneCount is 0 until SoundDataSource.initData first runs, so this starts
                    // Collapsed.
                    if (BroadcastState.PageControlSource.MaxDisplayZone < BroadcastState.SoundDataSource.Instance.AllZoneCount)
                    {
                        ret = Visibility.Visible;
                    }
                    return ret;
                }
            }
        }

        /// <summary>
        /// Lists the active general broadcast patterns, built from a state array in which each byte
        /// stands for one consecutive pattern number starting at StartPatternNo.
        /// </summary>
        public class BusinessBroadcastDataSource : NotifyPropertyChangedWrapper
        {
            private static BusinessBroadcastDataSource sInstance = new BusinessBroadcastDataSource();
            public static BusinessBroadcastDataSource Instance { get { return sInstance; } }

            private ObservableCollection<BroadcastInfo> dataList_;
            public ObservableCollection<BroadcastInfo> DataList
            {
                get { return dataList_; }
                set { dataList_ = value; RaisePropertyChanged("DataList"); }
            }

            /// <summary>
            /// Replaces DataList with a fresh collection on every call rather than editing the old
            /// one, so a single PropertyChanged rebinds the view. A missing or unsuccessful pattern
            /// response leaves the list empty.
            /// </summary>
            public void initData(Remote.Unit.RemoteUnit.BroadcastingData inputData)
            {
                ObservableCollection<BroadcastInfo> _createData = new ObservableCollection<BroadcastInfo>();
                if ((inputData.BroadcastingPattern != null) &&
                    (inputData.BroadcastingPattern.ResponseCode ==
                        Remote.Data.CmdBuilder.GetStateBroadcastingPattern.ReceiveCmd.eResponseCode.success))
                {
                    int index = inputData.BroadcastingPattern.StartPatternNo;
                    foreach (byte val in inputData.BroadcastingPattern.State)
                    {
                        // Only bytes equal to 1 produce an entry, but index advances for every
                        // byte so positions stay aligned. Example: StartPatternNo 10 and State
                        // {0,1,1} give entries No 12 and No 13, named from IDs 11 and 12.
                        if (val == 1)
                        {
                            var d = new BroadcastInfo
                            {
                                No = index + 1,
                                State = getStateName(index)
                            };
                            _createData.Add(d);
                        }
                        index++;
                    }
                }
                DataList = _createData;
            }
            private string getStateName(int patternNo)
            {
                string ret = "";
                try
                {
                    // Looks up the Name attribute of the pattern element whose ID is the
                    // zero-based pattern number. Yields null when the document or element is
                    // absent; an exception, such as a matching element without a Name attribute,
                    // is swallowed and leaves the empty string.
                    ret = UtlPage.XDocManMant.Instance.Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='{patternNo}']")?.Attribute("Name").Value;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }
        /// <summary>
        /// Shows the single base pattern in effect, or nothing when the response is missing,
        /// unsuccessful or out of range.
        /// </summary>
        public class BasePatternDataSource : NotifyPropertyChangedWrapper
        {
            private static BasePatternDataSource sInstance = new BasePatternDataSource();
            public static BasePatternDataSource Instance { get { return sInstance; } }

            private ObservableCollection<BroadcastInfo> dataList_;
            public ObservableCollection<BroadcastInfo> DataList
            {
                get { return dataList_; }
                set { dataList_ = value; RaisePropertyChanged("DataList"); }
            }

            public void initData(Remote.Unit.RemoteUnit.BroadcastingData inputData)
            {
                ObservableCollection<BroadcastInfo> _createData = new ObservableCollection<BroadcastInfo>();
                // BasePatternNo is one-based and must lie in 1..AppConst.BasePatternMax; 0 or
                // anything above the maximum yields an empty list. The ?. on BasePattern makes a
                // null section fail the success comparison instead of throwing.
                if ((inputData != null) &&
                    (inputData.BasePattern?.ResponseCode ==
                        Remote.Data.CmdBuilder.GetStateBasePattern.ReceiveCmd.eResponseCode.success) &&
                    (inputData.BasePattern.BasePatternNo >= 1) &&
                    (inputData.BasePattern.BasePatternNo <= AppConst.BasePatternMax))
                {
                    // Converted to the zero-based ID used in the preset XML while the shown number
                    // stays one-based: BasePatternNo 3 is shown as No 3 and named from ID '2'.
                    int no = inputData.BasePattern.BasePatternNo - 1;
                    var d = new BroadcastInfo
                    {
                        No = no + 1,
                        State = getStateName(no)
                    };
                    _createData.Add(d);
                }
                DataList = _createData;
            }
            private string getStateName(int patternNo)
            {
                string ret = "";
                try
                {
                    ret = UtlPage.XDocManMant.Instance.Xdoc?.XPathSelectElement($"//VX3000System/SystemPreset/Pattern/BasePattern[@ID='{patternNo}']")?.Attribute("Name").Value;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }
        /// <summary>
        /// Lists active emergency patterns with the same byte-per-pattern scheme as the general
        /// broadcast list, but names come from the emergency pattern table instead of an XPath
        /// query.
        /// </summary>
        public class EmergencyPatternDataSource : NotifyPropertyChangedWrapper
        {
            private static EmergencyPatternDataSource sInstance = new EmergencyPatternDataSource();
            public static EmergencyPatternDataSource Instance { get { return sInstance; } }
            private ObservableCollection<BroadcastInfo> dataList_;
            public ObservableCollection<BroadcastInfo> DataList
            {
                get { return dataList_; }
                set { dataList_ = value; RaisePropertyChanged("DataList"); }
            }

            public void initData(Remote.Unit.RemoteUnit.BroadcastingData inputData)
            {
                ObservableCollection<BroadcastInfo> _createData = new ObservableCollection<BroadcastInfo>();
                // The null-conditional chain makes a null inputData or EmergencyPattern compare
                // unequal to success, so both give an empty list rather than an exception.
                if ((inputData?.EmergencyPattern?.ResponseCode ==
                        Remote.Data.CmdBuilder.GetStateEmergencyPattern.ReceiveCmd.eResponseCode.success))
                {
                    int index = inputData.EmergencyPattern.StartPatternNo;
                    foreach (byte val in inputData.EmergencyPattern.State)
                    {
                        if (val == 1)
                        {
                            var d = new BroadcastInfo
                            {
                                No = index + 1,
                                State = getStateName(index)
                            };
                            _createData.Add(d);
                        }
                        index++;
                    }
                }
                DataList = _createData;
            }

            private string getStateName(int patternNo)
            {
                string ret = "";
                try
                {
                    // Indexes the emergency pattern table with the zero-based pattern number cast
                    // to ushort. A null entry yields null; any exception from the lookup is
                    // swallowed and leaves the empty string.
                    ret = UtlPage.XDocManMant.Instance.Vxd.EmergencyBroadcastPattern[(ushort)patternNo]?.Name;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }
        /// <summary>
        /// Lists the emergency sequence positions that currently hold a non-zero phase, labelled
        /// with that phase through a resource format string.
        /// </summary>
        public class EmergencySequenceDataSource : NotifyPropertyChangedWrapper
        {
            private static EmergencySequenceDataSource sInstance = new EmergencySequenceDataSource();
            public static EmergencySequenceDataSource Instance { get { return sInstance; } }
            private ObservableCollection<BroadcastInfo> dataList_;
            public ObservableCollection<BroadcastInfo> DataList
            {
                get { return dataList_; }
                set { dataList_ = value; RaisePropertyChanged("DataList"); }
            }

            public void initData(Remote.Unit.RemoteUnit.BroadcastingData inputData)
            {
                ObservableCollection<BroadcastInfo> _createData = new ObservableCollection<BroadcastInfo>();
                if ((inputData?.EmergencySeq?.ResponseCode ==
                        Remote.Data.CmdBuilder.GetStateEmergencySeq.ReceiveCmd.eResponseCode.success))
                {
                    int index = 0;
                    foreach (ushort val in inputData.EmergencySeq.Phase)
                    {
                        // Numbering here always starts at 0 and the stored value is a phase
                        // number, not a flag. Example: Phase {0,3,0,1} gives No 2 labelled with
                        // phase 3 and No 4 labelled with phase 1.
                        if (val != 0)
                        {
                            var d = new BroadcastInfo
                            {
                                No = index + 1,
                                State = getStateName(val)
                            };
                            _createData.Add(d);
                        }
                        index++;
                    }
                }
                DataList = _createData;
            }
            private string getStateName(ushort state)
            {
                return string.Format(ResourceServiceLib.Properties.Resources.UiPattern_EmgSeq_PhaseNumber, state);
            }
        }

        /// <summary>
        /// Describes one contiguous range of serial zones, ZoneBeginIndex..ZoneEndIndex inclusive,
        /// and relates it to the page window CurrentZone..DislpayEndZone kept by PageControlSource.
        /// UnitData gives it the unit's own offset; SoundDisplayData always starts it at 0 and
        /// spans all zones.
        /// </summary>
        public class DisplayZoneManager
        {
            public int ZoneCount { get; set; }
            /// <summary>
            /// Inclusive end: begin 4 with count 8 gives 11.
            /// </summary>
            public int ZoneEndIndex { get { return ZoneBeginIndex + ZoneCount - 1; } }
            public int ZoneBeginIndex { get; set; } = int.MinValue;

            public DisplayZoneManager(int zoneBeginIndex, int zoneCount)
            {
                this.ZoneBeginIndex = zoneBeginIndex;
                this.ZoneCount = zoneCount;
            }

            public bool IsInDisplayRange()
            {
                // True when the range overlaps the window by at least one zone. Example with
                // CurrentZone 40, window 40..71: a unit covering 30..45 is in range, one covering
                // 72..80 is not.
                if (ZoneBeginIndex <= PageControlSource.Instance.DislpayEndZone &&
                    ZoneEndIndex >= PageControlSource.Instance.CurrentZone)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// ZoneBeginIndexが表示領域内であるか
            /// </summary>
            /// <param name="beginIndex">表示部分の先頭インデックス:出力コレクションの先頭は０</param>
            /// <param name="count">表示要素数</param>
            /// <returns></returns>
            public bool GetInDisplayRange(out int beginIndex, out int count)
            {
                // beginIndex starts as the offset of the window start inside this range; when
                // positive the range begins before the window, so the slice starts part way in and
                // is capped at one page. Example for a range 0..99 with CurrentZone 40: beginIndex
                // 40, count min(99 - 40 + 1, 32) = 32, giving zones 40..71.
                beginIndex = PageControlSource.Instance.CurrentZone - ZoneBeginIndex;
                if (0 < beginIndex)
                {
                    //先頭が表示対象領域
                    count = Math.Min(ZoneEndIndex - beginIndex + 1, PageControlSource.MaxDisplayZone);
                }
                else
                {
                    //後端が表示対象領域
                    beginIndex = 0;
                    // Here the range starts at or after the window start, so the slice begins at
                    // its first element and stops at its own end or the window end, whichever is
                    // first. Example with CurrentZone 40: range 65..84 gives min(84, 71) - 65 + 1
                    // = 7 zones; range 50..59 gives all 10.
                    count = Math.Min(ZoneEndIndex, PageControlSource.Instance.DislpayEndZone) - ZoneBeginIndex + 1;
                }
                // A zero or negative count means nothing of the range is on the page. Example:
                // range 0..9 with CurrentZone 40 takes the first branch, count min(9 - 40 + 1, 32)
                // = -30, and returns false.
                return (0 < count);
            }
        }

        /// <summary>
        /// One registered unit's header block: its setting, the names of its output zones in serial
        /// order and the serial range those zones occupy.
        /// </summary>
        public class UnitData : NotifyPropertyChangedWrapper
        {
            public SettingUnit SettingUnit { get; set; }

            public List<ZoneInfo> zoneInfoList_;
            public List<ZoneInfo> ZoneInfoList
            {
                get { return zoneInfoList_; }
                // Also raises DisplayZoneInfoList because that list is a computed slice of this
                // one.
                set { zoneInfoList_ = value; RaisePropertyChanged("ZoneInfoList"); RaisePropertyChanged("DisplayZoneInfoList"); }
            }
            public List<ZoneInfo> DisplayZoneInfoList
            {
                get
                {
                    int beginIndex, count;
                    // Computed on every read and never cached, so it reflects CurrentZone at the
                    // moment of reading; Skip and Take also clamp the count to the zones actually
                    // left in the list.
                    if ((ZoneInfoList != null) &&
                        (disMan_.GetInDisplayRange(out beginIndex, out count)))
                    {
                        return ZoneInfoList.Skip(beginIndex).Take(count).ToList();
                    }
                    return new List<ZoneInfo>();
                }
            }
            /// <summary>
            /// Holds this unit's serial offset and zone count; SerialZoneIndexToZoneInfo and
            /// DisplayUnitDataList read it to map serial indexes and to pick the visible units.
            /// </summary>
            public DisplayZoneManager disMan_;
            public UnitData(int beginIndex, int zoneCount)
            {
                disMan_ = new DisplayZoneManager(beginIndex, zoneCount);
            }
        }

        /// <summary>
        /// One output zone header; ZoneName is set once at creation and raises no change
        /// notification, unlike IsVisible.
        /// </summary>
        public class ZoneInfo : NotifyPropertyChangedWrapper
        {
            public UnitStateConst.eUnitType UnitType { get; set; }
            public string Id { get; set; }
            private Visibility _visibility;
            public Visibility IsVisible
            {
                get { return _visibility; }
                set { _visibility = value; RaisePropertyChanged("IsVisible"); }
            }
            private string _zoneName;
            public string ZoneName
            {
                get { return _zoneName; }
                set { _zoneName = value; }
            }
        }

        /// <summary>
        /// One cell of a sound row: the zone at serial position Pos, styled by whether the row's
        /// source is output there.
        /// </summary>
        public class OutputSoundZone
        {
            public BroadcastingSoundData BroadcastingSoundData { get; set; }
            public int Pos { get; set; }
            public Style ZoneStyle
            {
                get
                {
                    // Resolves the serial position to its unit and unit-local zone index; a
                    // position outside every unit's range falls through to NoneStyle.
                    if (SoundDataSource.Instance.SerialZoneIndexToZoneInfo(Pos, out SettingUnit unit, out int zoneIndex))
                    {
                        // Only eNx300 units are matched against NX-side output data, every other
                        // unit type against the VX entries. The unit id is parsed with
                        // int.MaxValue passed as the fallback value.
                        UnitStateConst.OutputUnitType utype = unit.UnitType == UnitStateConst.eUnitType.eNx300 ?
                                UnitStateConst.OutputUnitType.eNx : UnitStateConst.OutputUnitType.eVx;
                        int uid = XDocMan.StringToInt(unit.UnitId, int.MaxValue);
                        var target = BroadcastingSoundData.OutputDataList.FirstOrDefault(o => ((o.UnitType == utype) && (o.Id == uid)));
                        if (target != null)
                        {
                            // For eVx3004F units whose LineHowToUse is the individual setting, the
                            // list position is converted with AppConst.IdxToABZone before testing
                            // the bit; initZoneList orders such units' zones by
                            // AppConst.ABZoneToIdx.
                            if ((unit.UnitType == UnitStateConst.eUnitType.eVx3004F) &&
                                (UtlPage.XDocManMant.Instance.XVX3000Unit(unit.UnitId, "LineHowToUse") == AppConst.UseAsIndividual))
                            {
                                zoneIndex = AppConst.IdxToABZone(zoneIndex);
                            }
                            // ZoneState holds one bit per unit-local output, set by
                            // SoundDataSource.initData. Example: ZoneState 0b0101 marks outputs 0
                            // and 2, so zoneIndex 2 gets BroadcastingStyle and zoneIndex 1 gets
                            // NoneStyle.
                            if ((target.ZoneState & (1 << zoneIndex)) != 0)
                            {
                                return BroadcastingStyle;
                            }
                        }
                    }
                    return NoneStyle;
                }
            }
        }
        /// <summary>
        /// One display row for one sound source: a cell per serial zone plus input details
        /// forwarded from BroadcastingSoundData.InputData.
        /// </summary>
        public class SoundDisplayData : NotifyPropertyChangedWrapper
        {
            public SoundDisplayData(int zoneCount, BroadcastingSoundData soundData)
            {
                this.BroadcastingSoundData = soundData;
                // zoneCount is the total across all registered units, so every row has the same
                // cells as the unit headers span, and its range starts at serial zone 0 for the
                // same reason.
                disMan_ = new DisplayZoneManager(0, zoneCount);
                OutputZoneList = new ObservableCollection<OutputSoundZone>();
                for (int zoneIndex = 0; zoneIndex < zoneCount; ++zoneIndex)
                {
                    OutputZoneList.Add(new OutputSoundZone() { Pos = zoneIndex, BroadcastingSoundData = soundData });
                }
            }

            public DisplayZoneManager disMan_;

            private ObservableCollection<OutputSoundZone> outputZoneList_;
            public ObservableCollection<OutputSoundZone> OutputZoneList
            {
                get { return outputZoneList_; }
                set { outputZoneList_ = value; RaisePropertyChanged("OutputZoneList"); RaisePropertyChanged("DisplayOutputZoneList"); }
            }
            public ObservableCollection<OutputSoundZone> DisplayOutputZoneList
            {
                get
                {
                    int beginIndex, count;
                    if ((OutputZoneList != null) &&
                        (disMan_.GetInDisplayRange(out beginIndex, out count)))
                    {
                        // Builds a new collection over the same OutputSoundZone objects on each
                        // read, limited to the page slice computed by GetInDisplayRange.
                        return new ObservableCollection<OutputSoundZone>(OutputZoneList.Skip(beginIndex).Take(count));
                    }
                    return new ObservableCollection<OutputSoundZone>();
                }
            }

            public BroadcastingSoundData BroadcastingSoundData { get; set; }
            /// <summary>
            /// Forwards the shared paging visibility so each row can bind to it directly.
            /// </summary>
            public Visibility IsVisibleOther { get { return BroadcastState.OtherDataSource.Instance.IsVisibleOther; } }
            /// <summary>
            /// These forwards read InputData on every access; initData only makes rows from entries
            /// returned by createBroadcastingSoundData, which assigns InputData before returning.
            /// </summary>
            public uint SpanType1 { get { return BroadcastingSoundData.InputData.SpanType1; } }
            public uint SpanType2 { get { return BroadcastingSoundData.InputData.SpanType2; } }
            public Visibility IsVisibleGrid { get { return BroadcastingSoundData.InputData.IsVisibleGrid; } }
            public Visibility IsVisibleGrid2 { get { return BroadcastingSoundData.InputData.IsVisibleGrid2; } }
            public string InputUnitName { get { return BroadcastingSoundData.InputData.ConnectTo; } }
            public string SourceName { get { return BroadcastingSoundData.InputData.Source; } }
            public string InputTypeName { get { return BroadcastingSoundData.InputData.Name; } }
            public string InputType { get { return BroadcastingSoundData.InputData.TypeName; } }
        }

        /// <summary>
        /// Shared paging state for the zone grid: CurrentZone is the first visible serial zone and
        /// the window spans MaxDisplayZone zones from it.
        /// </summary>
        public class PageControlSource : NotifyPropertyChangedWrapper
        {
            #region Property

            public bool IsEnabled
            {
                get
                {
                    bool ret = false;
                    // Paging is enabled exactly when the grid needs more than one page; this
                    // getter does not notify by itself, so UpdateEnableState must follow any
                    // change of AllZoneCount.
                    if (OtherDataSource.Instance.IsVisibleOther == Visibility.Visible)
                    {
                        ret = true;
                    }
                    return ret;
                }
            }
            public void UpdateEnableState()
            {
                RaisePropertyChanged("IsEnabled");
            }

            private int _currentZone;
            /// <summary>
            /// Also raises DislpayEndZone since it is derived from the current zone. Setting it
            /// does not refresh the grid slices; the click handlers follow with
            /// SoundDataSource.UpdateDisplayGrid.
            /// </summary>
            public int CurrentZone { get { return _currentZone; } set { _currentZone = value; RaisePropertyChanged("CurrentZone"); RaisePropertyChanged("DislpayEndZone"); } }
            public int DislpayEndZone
            {
                // Inclusive last visible zone: CurrentZone 40 with 32 per page gives 71.
                get { return (_currentZone + MaxDisplayZone - 1); }
            }

            #endregion


            #region MethodPage

            private int MaxZonePos
            {
                get
                {
                    int ret = 0;
                    // Largest allowed CurrentZone, keeping the last page full when there are more
                    // zones than fit, and never negative. Example: 100 zones gives 68, showing
                    // zones 68..99; 20 zones gives 0.
                    if (ret < (SoundDataSource.Instance.AllZoneCount - MaxDisplayZone))
                    {
                        ret = SoundDataSource.Instance.AllZoneCount - MaxDisplayZone;
                    }
                    return ret;
                }
            }



            //一つ進める
            public void nextOne()
            {
                int tmp = CurrentZone + 1;
                // Steps forward only while the result stays within MaxZonePos; at the end the call
                // changes nothing.
                if (tmp <= MaxZonePos)
                {
                    CurrentZone = tmp;
                }
            }
            //一つ戻す
            public void backOne()
            {
                int tmp = CurrentZone - 1;
                if (0 <= tmp)
                {
                    CurrentZone = tmp;
                }

            }
            //一ページ進める
            public void nextPage()
            {
                // Moves one page forward and clamps to MaxZonePos instead of refusing. Example
                // with 100 zones: from 50, 50 + 32 = 82 exceeds 68, so CurrentZone becomes 68.
                int tmp = CurrentZone + MaxDisplayZone;
                if (tmp <= MaxZonePos)
                {
                    CurrentZone = tmp;
                }
                else
                {
                    CurrentZone = MaxZonePos;
                }
            }
            //一ページ戻す
            public void backPage()
            {
                // Clamps at 0: from 20, 20 - 32 = -12, so CurrentZone becomes 0.
                int tmp = CurrentZone - MaxDisplayZone;
                if (0 <= tmp)
                {
                    CurrentZone = tmp;
                }
                else
                {
                    CurrentZone = 0;
                }
            }
            //最大値へ移動
            public void nextMax()
            {
                CurrentZone = MaxZonePos;
            }
            //最小値へ移動
            public void nextMin()
            {
                CurrentZone = 0;
            }

            #endregion

            #region MemberStatic
            public static PageControlSource Instance { get { return sInstance; } }
            /// <summary>
            /// Page width in zones; a public static field, so one value governs every window and
            /// slice calculation in this file.
            /// </summary>
            public static int MaxDisplayZone = 32;
            private static PageControlSource sInstance = new PageControlSource();
            #endregion
        }
        /// <summary>
        /// Holds the unit headers, the sound rows and the total zone count they share; initData
        /// rebuilds all three together.
        /// </summary>
        public class SoundDataSource : NotifyPropertyChangedWrapper
        {
            #region MemberStatic
            public static SoundDataSource Instance { get { return sInstance; } }
            private static SoundDataSource sInstance = new SoundDataSource();

            #endregion
            #region プロパティ
            private ObservableCollection<SoundDisplayData> dataList_;
            public ObservableCollection<SoundDisplayData> DataList
            {
                get { return dataList_; }
                set { dataList_ = value; RaisePropertyChanged("DataList"); }
            }

            private ObservableCollection<UnitData> unitDataList_;
            public ObservableCollection<UnitData> UnitDataList
            {
                get { return unitDataList_; }
                set
                {
                    unitDataList_ = value;
                    RaisePropertyChanged("UnitDataList");
                    RaisePropertyChanged("DisplayUnitDataList");
                }
            }

            public ObservableCollection<UnitData> DisplayUnitDataList
            {
                get
                {
                    if (UnitDataList != null)
                    {
                        int beginUnit = 0;
                        // Returns the first run of consecutive units overlapping the window: units
                        // before it are skipped, then units are taken while they still overlap.
                        // Example with units 0..39, 40..79, 80..99 and CurrentZone 45, window
                        // 45..76: only the second unit is returned.
                        for (; beginUnit < UnitDataList.Count && !UnitDataList[beginUnit].disMan_.IsInDisplayRange(); ++beginUnit) ;
                        if (beginUnit < UnitDataList.Count)
                        {
                            int endUnit = beginUnit + 1;
                            for (; endUnit < UnitDataList.Count && UnitDataList[endUnit].disMan_.IsInDisplayRange(); ++endUnit) ;
                            return new ObservableCollection<UnitData>(UnitDataList.Skip(beginUnit).Take(endUnit - beginUnit));
                        }
                    }
                    return new ObservableCollection<UnitData>();
                }
            }


            #endregion

            #region Method DisplayInformation

            /// <summary>
            /// Total zones across all registered units; set by initData and used for the paging
            /// limits and for the cell count of each sound row.
            /// </summary>
            public int AllZoneCount { get; set; }
            /// <summary>
            /// Rebuilds both halves of the grid from one update. First the registered units are
            /// laid end to end on the serial zone axis; then each unit's output sound report is
            /// folded into one BroadcastingSoundData per distinct sound source, with a bit for each
            /// output carrying it; last the sources become rows sorted by priority and name.
            /// </summary>
            public void initData(ObservableCollection<SettingUnit> registUnitDataList, Remote.Unit.RemoteUnit.BroadcastingData inputData)
            {
                //ゾーンリスト情報の初期化
                ObservableCollection<UnitData> unitDataList = new ObservableCollection<UnitData>();
                int zoneIndex = 0;
                if (registUnitDataList != null)
                {
                    foreach (var unit in registUnitDataList)
                    {
                        var zoneInfoList = initZoneList(unit.UnitType, unit.UnitId);
                        var unitData = new UnitData(zoneIndex, zoneInfoList.Count) { SettingUnit = unit, ZoneInfoList = zoneInfoList };
                        unitDataList.Add(unitData);
                        // Each unit's range starts where the previous one ended. Example: units
                        // with 4, 8 and 2 zones get 0..3, 4..11 and 12..13, and AllZoneCount
                        // becomes 14.
                        zoneIndex += zoneInfoList.Count;
                    }
                }
                UnitDataList = unitDataList;
                AllZoneCount = zoneIndex;
                // Raised only after AllZoneCount is set, since IsEnabled reads it through
                // OtherDataSource.
                PageControlSource.Instance.UpdateEnableState();

                //責務分散で取得した実データに差し替え
                Dictionary<Remote.Data.CmdBuilder.OutputSound.SoundInfo, BroadcastingSoundData> map = new Dictionary<Remote.Data.CmdBuilder.OutputSound.SoundInfo, BroadcastingSoundData>();
                Action<int, Remote.Data.CmdBuilder.OutputSound[], UnitStateConst.OutputUnitType> umabberOutputSound = (unitId, sound, type) =>
                {
                    Action<Remote.Data.CmdBuilder.OutputSound.SoundInfo, int> outputZone = (info, zone) =>
                    {
                        BroadcastingSoundData data;
                        // A source is resolved only on its first appearance. When
                        // createResponseData has no mapping for its kind, or no setting matches,
                        // the output is dropped and nothing is cached, so later outputs of that
                        // source try the lookup again.
                        if (map.ContainsKey(info))
                        {
                            data = map[info];
                        }
                        else
                        {
                            //まずは出力履歴情報を作る
                            var resData = createResponseData(info);
                            if(resData == null)
                            {
                                return;
                            }
                            //次に、出力履歴情報と同じ条件を指す設定ボックスに登録されているデータを探す
                            data = createBroadcastingSoundData(UnitStateDataManager.Instance.BroadCastDataList, resData);
                            if(data == null)
                            {
                                return;
                            }
                            map[info] = data;
                        }

                        // The entry for this unit type and id is created on first use and reused
                        // afterwards, which keeps a single match for SingleOrDefault.
                        var outputData = data.OutputDataList.SingleOrDefault(e => ((e.UnitType == type) && (e.Id == unitId)));
                        if(outputData == null)
                        {
                            outputData = new BroadcastingOutputData();
                            outputData.UnitType = type;
                            outputData.Id = unitId;
                            outputData.ZoneState = 0;
                            data.OutputDataList.Add(outputData);
                        }
                        // The bit position is the unit-local output index. Example: a source on
                        // outputs 0 and 2 of one unit ends with ZoneState 0b0101 for that unit.
                        outputData.ZoneState |= (1 << zone);
                    };
                    for (int soundIndex = 0; soundIndex < sound.Length; ++soundIndex)
                    {
                        var unitSound = sound[soundIndex];
                        // Each element of sound is one output of the unit; null or disabled
                        // elements are skipped, and the page and BGM parts are recorded
                        // separately, so one output can mark two sources.
                        if (unitSound?.IsEnable == true)
                        {
                            if (unitSound.Page.IsEnable)
                            {
                                outputZone(unitSound.Page, soundIndex);
                            }
                            if (unitSound.Bgm.IsEnable)
                            {
                                outputZone(unitSound.Bgm, soundIndex);
                            }
                        }
                    }
                };
                // Each record pairs a unit id with its response, and only successful responses
                // contribute; VX records are read from SoundVx and NX records from SoundNw.
                if (inputData?.SoundVx != null)
                {
                    foreach (var vxRec in inputData.SoundVx)
                    {
                        if (vxRec?.Item2?.ResponseCode == Remote.Data.CmdBuilder.GetStateBroadcastingSoundVx.ReceiveCmd.eResponseCode.success)
                        {
                            umabberOutputSound(vxRec.Item1, vxRec.Item2.Sound, UnitStateConst.OutputUnitType.eVx);
                        }
                    }
                }
                if (inputData?.SoundNw != null)
                {
                    foreach (var nxRec in inputData.SoundNw)
                    {
                        if (nxRec?.Item2?.ResponseCode == Remote.Data.CmdBuilder.GetStateBroadcastingSoundNw.ReceiveCmd.eResponseCode.success)
                        {
                            umabberOutputSound(nxRec.Item1, nxRec.Item2.Sound, UnitStateConst.OutputUnitType.eNx);
                        }
                    }
                }

                //責務分散で取得した実データに差し替え
                ObservableCollection<SoundDisplayData> _createData = new ObservableCollection<SoundDisplayData>();
                // Rows are ordered by source priority, then by input name; each row gets the total
                // zone count so all rows line up with the unit headers.
                foreach (var d in map.Values.OrderBy(d => d.InputData.GetSoundPriority()).ThenBy(d => d.InputData.Name))
                {
                    _createData.Add(new SoundDisplayData(zoneIndex, d));
                }
                DataList = _createData;
            }


            /// <summary>
            /// Reads the unit's AudioOutput elements from the preset XML and returns one ZoneInfo
            /// per output in the order used for serial zone numbering. A missing unit element or
            /// any exception gives an empty list, so that unit occupies zero zones.
            /// </summary>
            public List<ZoneInfo> initZoneList(UnitStateConst.eUnitType type, string id)
            {
                List<ZoneInfo> ret = new List<ZoneInfo>().ToList();
                try
                {
                    var vxUnit = UtlPage.XDocManMant.Instance.XVX3000Unit(id);
                    if (vxUnit != null)
                    {
                        var outputZones = vxUnit.Elements("AudioOutput");
                        // VX-3004 units used with individual lines are ordered by
                        // AppConst.ABZoneToIdx of their ID; all others by numeric ID, with
                        // int.MaxValue passed as the fallback for an ID that cannot be read.
                        if (vxUnit.Attribute("Model")?.Value == AppConst.VXModel_3004)
                        {
                            if (vxUnit.Attribute("LineHowToUse")?.Value == AppConst.UseAsIndividual)
                            {
                                outputZones = outputZones.OrderBy(x => AppConst.ABZoneToIdx(x.Attribute("ID")?.Value));
                            }
                            else
                            {
                                outputZones = outputZones.OrderBy(x => XDocMan.AttrToInt(x, "ID", int.MaxValue));
                            }
                        }
                        else
                        {
                            outputZones = outputZones.OrderBy(x => XDocMan.AttrToInt(x, "ID", int.MaxValue));
                        }
                        // A missing Name attribute becomes an empty zone name rather than null.
                        ret = outputZones.Select(x => new ZoneInfo() { UnitType = type, Id = id, ZoneName = x.Attribute("Name")?.Value ?? string.Empty }).ToList();
                    }
                }
                catch (Exception)
                {
                }
                return ret;
            }

            /// <summary>
            /// Maps a serial zone index to the first unit whose range holds it and the offset
            /// within that unit. Example with ranges 0..3, 4..11, 12..13: index 9 gives the second
            /// unit and zoneIndex 5; index 14 returns false with unit null and zoneIndex -1.
            /// </summary>
            public bool SerialZoneIndexToZoneInfo(int index, out SettingUnit unit, out int zoneIndex)
            {
                unit = null;
                zoneIndex = -1;
                var uData = UnitDataList?.FirstOrDefault(ud => { return ((index >= ud.disMan_.ZoneBeginIndex) && (index <= ud.disMan_.ZoneEndIndex)); });
                if (uData != null)
                {
                    unit = uData.SettingUnit;
                    zoneIndex = index - uData.disMan_.ZoneBeginIndex;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Re-raises the computed slice properties after CurrentZone moves, because neither
            /// slice notifies on its own. DataList must already be set by initData, since it is
            /// iterated directly.
            /// </summary>
            public void UpdateDisplayGrid()
            {
                RaisePropertyChanged("DisplayUnitDataList");
                foreach (var data in DataList)
                {
                    data.RaisePropertyChanged("DisplayOutputZoneList");
                }
            }

            #endregion
            /// <summary>
            /// Finds the setting entry that describes the same input as the response and pairs it
            /// with an empty output list for initData to fill. Network sound and system combine
            /// sources are built straight from the response instead. Returns null when nothing
            /// matches or the source type has no case here.
            /// </summary>
            public static BroadcastingSoundData createBroadcastingSoundData(
                ObservableCollection<BroadcastDataSource.BroadcastData> settingDataList, 
                UnitStateDataManager.ResponseBroadcastingResponseData responseData)
            {
                var ret = new BroadcastingSoundData();
                IEnumerable<BroadcastDataSource.BroadcastData> targets = null;
                ObservableCollection<BroadcastingOutputData> outputDataList = new ObservableCollection<BroadcastingOutputData>();
                switch (responseData.SourceType)
                {
                case BroadcastDataSource.BroadcastData.InputSourceType.ev:
                    targets = settingDataList.Where(
                            (settingData) =>
                            {
                                var ev = settingData as BroadcastDataSourceEv.BroadcastDataEv;
                                if ((ev != null) &&
                                            (ev.UnitId == responseData.Id))
                                {
                                    return true;
                                }
                                return false;
                            });
                    break;
                case BroadcastDataSource.BroadcastData.InputSourceType.chime:
                    targets = settingDataList.Where(
                            (settingData) =>
                            {
                                var chime = settingData as BroadcastDataSourceChime.BroadcastDataChime;
                                if ((chime != null) &&
                                            (chime.UnitId == responseData.Id))
                                {
                                    return true;
                                }
                                return false;
                            });
                    break;
                case BroadcastDataSource.BroadcastData.InputSourceType.audioIn:
                    targets = settingDataList.Where(
                            (settingData) =>
                            {
                                var audioIn = settingData as BroadcastDataSourceAudioIn.BroadcastDataAudioIn;
                                if ((audioIn != null) &&
                                            (audioIn.UnitId == responseData.Id) &&
                                            (audioIn.ChId == responseData.ChId))
                                {
                                    return true;
                                }
                                return false;
                            });
                    if (!targets.Any())
                    {
                        // When no regular audio input matches, PmAudioIn settings are tried,
                        // comparing their VxID and AinID as strings with the response's Id and
                        // ChId.
                        targets = settingDataList.OfType<BroadcastDataSourcePmAudioIn.BroadcastDataPmAudioIn>().Where(x => (x.VxID.ToString() == responseData.Id) && (x.AinID.ToString() == responseData.ChId)).ToArray();
                    }
                    break;
                case BroadcastDataSource.BroadcastData.InputSourceType.rm:
                    targets = settingDataList.Where(
                            (settingData) =>
                            {
                                var rm = settingData as BroadcastDataSourceRm.BroadcastDataRm;
                                if ((rm != null) &&
                                            (rm.UnitId == responseData.Id) &&
                                            (rm.RmId == responseData.RmId) &&
                                            (rm.ModeType == responseData.Mode))
                                {
                                    return true;
                                }
                                return false;
                            });
                    break;
                case BroadcastDataSource.BroadcastData.InputSourceType.SoundNw:
                {
                    // The upper half is shifted 16 bits and ORed with the lower half: AddrUpper
                    // 0x0A01 and AddrLower 0x0203 give 0x0A010203.
                    uint ipAddr = ((uint)responseData.AddrUpper << 16) | responseData.AddrLower;
                    string portNo = responseData.PortNo;
                    ret.InputData = new BroadcastDataSourceSoundNw.BroadcastDataSoundNw(ipAddr, portNo);
                    ret.OutputDataList = outputDataList;
                    return ret;
                }
                case BroadcastDataSource.BroadcastData.InputSourceType.SystemCombine:
                {
                    uint ipAddr = ((uint)responseData.AddrUpper << 16) | responseData.AddrLower;
                    ret.InputData = new BroadcastDataSourceSystemCombine.BroadcastDataSystemCombine(ipAddr);
                    ret.OutputDataList = outputDataList;
                    return ret;
                }
                }

                // When several settings match, the first in list order is used.
                if ((targets != null) && (0 < targets.Count()))
                {
                    ret.InputData = targets.First();
                }
                else
                {
                    return null;
                }
                ret.OutputDataList = outputDataList;
                return ret;
            }
            /// <summary>
            /// Translates the kind and parameters of a reported sound into the lookup key
            /// createBroadcastingSoundData expects. Kinds without a case here return null, which
            /// makes initData skip that output.
            /// </summary>
            public static UnitStateDataManager.ResponseBroadcastingResponseData createResponseData(Remote.Data.CmdBuilder.OutputSound.SoundInfo info)
            {
                UnitStateDataManager.ResponseBroadcastingResponseData data = null;

                switch (info.Kind)
                {
                    case Remote.Data.CmdBuilder.OutputSound.SoundInfo.eKind.eEv:
                        data = new UnitStateDataManager.ResponseBroadcastingResponseData(
                            BroadcastDataSource.BroadcastData.InputSourceType.ev,
                            info.Parameters[0].ToString());
                        break;
                    case Remote.Data.CmdBuilder.OutputSound.SoundInfo.eKind.eChime:
                        data = new UnitStateDataManager.ResponseBroadcastingResponseData(
                            BroadcastDataSource.BroadcastData.InputSourceType.chime,
                            info.Parameters[0].ToString());
                        break;
                    case Remote.Data.CmdBuilder.OutputSound.SoundInfo.eKind.eVxAnalog:
                        data = new UnitStateDataManager.ResponseBroadcastingResponseData(
                            BroadcastDataSource.BroadcastData.InputSourceType.audioIn,
                            info.Parameters[0].ToString(), info.Parameters[1].ToString());
                        break;
                    case Remote.Data.CmdBuilder.OutputSound.SoundInfo.eKind.eRmEmg:
                        data = new UnitStateDataManager.ResponseBroadcastingResponseData(
                                    BroadcastDataSource.BroadcastData.InputSourceType.rm,
                                    info.Parameters[0].ToString(), info.Parameters[1].ToString(),
                                    BroadcastDataSourceRm.BroadcastDataRm.Mode.eEmergency);
                        break;
                    case Remote.Data.CmdBuilder.OutputSound.SoundInfo.eKind.eRmPage:
                        data = new UnitStateDataManager.ResponseBroadcastingResponseData(
                                    BroadcastDataSource.BroadcastData.InputSourceType.rm,
                                    info.Parameters[0].ToString(), info.Parameters[1].ToString(),
                                    BroadcastDataSourceRm.BroadcastDataRm.Mode.eGeneral);
                        break;
                    case Remote.Data.CmdBuilder.OutputSound.SoundInfo.eKind.eRmAux:
                        string uid = info.Parameters[0].ToString();
                        string rmid = info.Parameters[1].ToString();
                        // For RM AUX the mode comes from the RM unit's AUX attribute in the preset
                        // XML: the BGM source type selects eAUX_Bgm and any other value selects
                        // eAUX_Page.
                        string auxType = UtlPage.XDocManMant.Instance.GetAttr($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{uid}']/RMUnit[@ID='{rmid}']", "AUX", "");
                        data = new UnitStateDataManager.ResponseBroadcastingResponseData(
                                    BroadcastDataSource.BroadcastData.InputSourceType.rm,
                                    uid, rmid,
                                    (auxType == AppConst.EvSourceType_BGM) ?
                                        BroadcastDataSourceRm.BroadcastDataRm.Mode.eAUX_Bgm :
                                        BroadcastDataSourceRm.BroadcastDataRm.Mode.eAUX_Page);
                        break;
                    case Remote.Data.CmdBuilder.OutputSound.SoundInfo.eKind.eNw:
                        data = new UnitStateDataManager.ResponseBroadcastingResponseData(
                                    BroadcastDataSource.BroadcastData.InputSourceType.externalNw,
                                    info.Parameters[0].ToString(), info.Parameters[1].ToString());
                        break;
                    case Remote.Data.CmdBuilder.OutputSound.SoundInfo.eKind.eSoundSrcNw:
                        // Passes the first two parameters unconverted and only the third as a
                        // string, unlike the other kinds, which stringify every parameter they
                        // use.
                        data = new UnitStateDataManager.ResponseBroadcastingResponseData(
                                    BroadcastDataSource.BroadcastData.InputSourceType.SoundNw,
                                    info.Parameters[0], info.Parameters[1], info.Parameters[2].ToString());
                        break;
                    case Remote.Data.CmdBuilder.OutputSound.SoundInfo.eKind.eSystemCombine:
                        data = new UnitStateDataManager.ResponseBroadcastingResponseData(
                                    BroadcastDataSource.BroadcastData.InputSourceType.SystemCombine,
                                    info.Parameters[0], info.Parameters[1]);
                        break;
                }
                return data;
            }

            private void DataChange(Object sender, PropertyChangedEventArgs e)
            {
            }
            private void CollectionChange(Object sender, NotifyCollectionChangedEventArgs e)
            {
            }
        }
        #region [EventHandler]
        private void DataChange(Object sender, PropertyChangedEventArgs e)
        {
        }
        private void CollectionChange(Object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Instance wrappers over the singletons so XAML can bind to them through DataContext set
        /// to this control.
        /// </summary>
        public BusinessBroadcastDataSource BusinessBroadcastData { get { return BusinessBroadcastDataSource.Instance; } }
        public BasePatternDataSource BasePatternData { get { return BasePatternDataSource.Instance; } }
        public EmergencyPatternDataSource EmergencyPatternData { get { return EmergencyPatternDataSource.Instance; } }
        public EmergencySequenceDataSource EmergencySequenceData { get { return EmergencySequenceDataSource.Instance; } }
        public SoundDataSource SoundData { get { return SoundDataSource.Instance; } }
        public PageControlSource PageControl { get { return PageControlSource.Instance; } }
        public OtherDataSource OtherData { get { return OtherDataSource.Instance; } }

        /// <summary>
        /// Static so OutputSoundZone.ZoneStyle can reach them without a control reference; each
        /// newly constructed control overwrites them with its own resources.
        /// </summary>
        public static Style NoneStyle;
        public static Style BroadcastingStyle;

        public BroadcastState()
        {
            InitializeComponent();
            // Registers for settings-file and broadcasting-data notifications; changeData acts
            // only on broadcasting data.
            MentenanceContext.Instance.Regist(this, this, new List<RemoteDataControl.DataType>()
            {
                RemoteDataControl.DataType.eSettinfFile,
                RemoteDataControl.DataType.eBroadcastingData
            });
            // Resolved from RootPanel's resources; the as casts leave null when a key is missing
            // or not a Style.
            NoneStyle = RootPanel.FindResource("noneStyle") as Style;
            BroadcastingStyle = RootPanel.FindResource("broadcastingStyle") as Style;
            this.DataContext = this;
        }
        void MentenanceWindowNotifyControl.IChangeData.updateSettingFile(bool isGet) { }
        void MentenanceWindowNotifyControl.IChangeData.changeData(RemoteDataControl.DataType type, object data)
        {
            switch (type)
            {
                case RemoteDataControl.DataType.eBroadcastingData:
                    {
                        if (data != null)
                        {
                            // Masking with 31 keeps the low five bits, which are zero on the 32nd,
                            // 64th and later increments; null data never advances the counter.
                            if ((++gcCounter_ & 31) == 0)
                            { // 32回に一回GC
                                GC.Collect();
                                Log.DetailLog.WriteA("BroadcastState : GC.Collect.");
                            }
                            Remote.Unit.RemoteUnit.BroadcastingData inputData = data as Remote.Unit.RemoteUnit.BroadcastingData;
                            // The sources are refreshed one after another; the sound grid comes
                            // last and reads RegistUnitList and BroadCastDataList from
                            // UnitStateDataManager at that moment.
                            BasePatternData.initData(inputData);
                            BusinessBroadcastData.initData(inputData);
                            EmergencySequenceData.initData(inputData);
                            EmergencyPatternData.initData(inputData);
                            SoundData.initData(UnitStateDataManager.Instance.RegistUnitList, inputData);
                            prevData_ = inputData;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        void MentenanceWindowNotifyControl.IChangeData.changeLanguage()
        {
            if (prevData_ != null)
            {
                // Type info and the setting list are rebuilt before prevData_ is replayed, so
                // createBroadcastingSoundData matches against the refreshed list.
                BroadcastDataSourceAll.RefreshTypeInfo();
                UnitStateDataManager.Instance.BroadCastDataList = new BroadcastDataSourceAll().SourceList;

                BasePatternData.initData(prevData_);
                BusinessBroadcastData.initData(prevData_);
                EmergencySequenceData.initData(prevData_);
                EmergencyPatternData.initData(prevData_);
                SoundData.initData(UnitStateDataManager.Instance.RegistUnitList, prevData_);
            }
        }

        void MentenanceWindowNotifyControl.IChangeData.changeVisible(Boolean isVisible)
        {
            if (isVisible)
            {
                // Showing the control returns the grid to its first page.
                PageControlSource.Instance.CurrentZone = 0;
            }
        }

        public void ApplicationContextPropertyChanged(String property)
        {
        }

        public void createBroadcastData()
        {
        }

        #region [Page遷移コマンド]
        /// <summary>
        /// Each paging handler moves CurrentZone and then calls UpdateDisplayGrid; without that
        /// call the bound slices would keep showing the old page.
        /// </summary>
        private void firstBack_Click(object sender, RoutedEventArgs e)
        {
            PageControlSource.Instance.nextMin();
            SoundDataSource.Instance.UpdateDisplayGrid();
        }
        private void pageBack_Click(object sender, RoutedEventArgs e)
        {
            PageControlSource.Instance.backPage();
            SoundDataSource.Instance.UpdateDisplayGrid();
        }
        private void oneBack_Click(object sender, RoutedEventArgs e)
        {
            PageControlSource.Instance.backOne();
            SoundDataSource.Instance.UpdateDisplayGrid();
        }
        private void lastNextBack_Click(object sender, RoutedEventArgs e)
        {
            PageControlSource.Instance.nextMax();
            SoundDataSource.Instance.UpdateDisplayGrid();
        }
        private void pageNext_Click(object sender, RoutedEventArgs e)
        {
            PageControlSource.Instance.nextPage();
            SoundDataSource.Instance.UpdateDisplayGrid();
        }
        private void oneNext_Click(object sender, RoutedEventArgs e)
        {
            PageControlSource.Instance.nextOne();
            SoundDataSource.Instance.UpdateDisplayGrid();
        }
        #endregion
    }
}
