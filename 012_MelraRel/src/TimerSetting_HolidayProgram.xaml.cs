/*
 * Edits one holiday program at a time from the shared VXT.Ins data: its name, start and end dates,
 * and the day program it uses. A pattern number, chosen from a list that marks expired entries,
 * selects the program. The DataSource is the DataContext and handles the previous, next, copy and
 * paste commands bound in the constructor. It keeps the selected ID, the pattern and day program
 * lists, and a private copy buffer. When the control becomes visible, or ApplicationContext
 * reports a change while it is visible, the DataSource rebuilds both lists, selects the first
 * pattern again and raises change notifications for every property.
 */
using DataClass;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace MelraRel
{
    /// <summary>
    /// TimerSetting_HolidayProgram.xaml の相互作用ロジック
    /// </summary>
    public partial class TimerSetting_HolidayProgram : UserControl
    {
        public TimerSetting_HolidayProgram()
        {
            InitializeComponent();
            DataSource ds = new DataSource(this);
            // Previous and next take the current list index as the command parameter, and their
            // CanExecute handlers read the selected pattern number instead.
            CommandBindings.Add(new CommandBinding(ApplicationContext.PrevNoClicked, ds.PrevNoCmdExecuted, ds.PrevNoCmdCanExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationContext.NextNoClicked, ds.NextNoCmdExecuted, ds.NextNoCmdCanExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ds.CopyCmdExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ds.PasteCmdExecuted, ds.PasteCmdCanExecuted));
            this.DataContext = ds;

        }

        /// <summary>
        /// Does nothing if DataContext is not this control's DataSource.
        /// </summary>
        public void SetSelectedID(string id)
        {
            (this.DataContext as DataSource)?.SetSelectedID(id);
        }

        /// <summary>
        /// 日付選択カレンダー以外でクリックしたときに、カレンダーを閉じる
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            // Mouse capture still held by a Calendar or CalendarItem after the button is released
            // is dropped, so the following clicks go to the controls under the pointer again.
            if (Mouse.Captured is Calendar || Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// DataSourceBase supplies the IsVisibleChanged handler and the notifyPropertyChanged,
        /// notifyToVisible and Dispose hooks overridden below.
        /// </summary>
        public class DataSource : DataSourceBase
        {
            private TimerSetting_HolidayProgram owner_;
            public DataSource(TimerSetting_HolidayProgram owner)
            {
                // This subscription is removed in Dispose.
                owner.IsVisibleChanged += this.IsVisibleChanged;

                owner_ = owner;
                // The pattern list must exist before the first entry is read below, and it needs
                // at least one entry, because Item2 is read from FirstOrDefault without a null
                // check.
                patternNoList_ = createPatternNoList();
                UsedDayProgramList = SetUsedDayProgramList();
                // Assigns the backing field directly, bypassing the setter, so ID keeps its
                // initial 0 and no notification is raised.
                patternNo_ = PatternNoList.FirstOrDefault().Item2;
            }

            public ObservableCollection<Tuple<string, string>> PatternNoList => patternNoList_;
            public ushort ID
            {
                get { return ID_; }
                // Raises a notification on every assignment, even when the ID is unchanged.
                set { ID_ = value; RaisePropertyChanged(); }
            }

            public string PatternNo
            {
                get
                {
                    // An empty selection falls back to the first listed pattern.
                    if (string.IsNullOrEmpty(patternNo_))
                    {
                        patternNo_ = PatternNoList.FirstOrDefault().Item2;
                    }
                    return patternNo_;
                }
                set
                {
                    // Values not in the list are ignored silently. For an accepted value such as
                    // "3", ID becomes 3, and the empty property name makes bindings re-read every
                    // property for program 3.
                    if (PatternNoList.Any(x => x.Item2 == value))
                    {
                        patternNo_ = value;
                        ID = ushort.Parse(patternNo_);
                        RaisePropertyChanged("");
                    }
                }
            }

            public string Name
            {
                // When the entry is missing, the name is the localized list label followed by ID
                // plus one, so ID 4 shows as that label with 5. Writes go through
                // aHolidayProgramList, while reads use the indexer, which the getter treats as
                // possibly null.
                get { return VXT.Ins.HolidayProgramList[ID]?.HolidayProgramName ?? $"{ResourceServiceLib.Properties.Resources.UiName_HolidayProgramList} {ID + 1}"; }
                set { if (value != null) { VXT.Ins.aHolidayProgramList(ID).HolidayProgramName = value; VXT.Ins.IsModified = true; } RaisePropertyChanged(); }
            }

            public List<Tuple<string, string>> UsedDayProgramList
            {
                get { return usedDayProgramList_; }
                // A null or identical list is not stored, but the notification is raised anyway.
                set { if (value != null && usedDayProgramList_ != value) { usedDayProgramList_ = value; }; RaisePropertyChanged(); }
            }

            /// <summary>
            /// False exactly when the day program ID equals AppConst.DisableV, which is also the
            /// result when no entry exists.
            /// </summary>
            public bool IsEnable { get { return (string.Equals(UsedDayProgramId, AppConst.DisableV)) ? false : true; } }

            public string UsedDayProgramId
            {
                get { return (VXT.Ins?.HolidayProgramList[ID]?.UsedDayProgramID)?.ToString() ?? AppConst.DisableV; }
                set
                {
                    // Every value offered by UsedDayProgramList, including AppConst.DisableV for
                    // the none entry, must parse as a short. The pattern list is rebuilt so its
                    // expired markers reflect the stored entry.
                    if (value != null && UsedDayProgramId != value)
                    {
                        VXT.Ins.aHolidayProgramList(ID).UsedDayProgramID = short.Parse(value);
                        VXT.Ins.IsModified = true;
                        patternNoList_ = createPatternNoList();
                    }
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(PatternNoList));
                    RaisePropertyChanged(nameof(PatternNo));
                    RaisePropertyChanged(nameof(IsEnable));
                    RaisePropertyChanged(nameof(StartDay));
                    RaisePropertyChanged(nameof(DstStartYear));
                    RaisePropertyChanged(nameof(DstStartMonth));
                    RaisePropertyChanged(nameof(DstStartDay));
                    RaisePropertyChanged(nameof(EndDay));
                    RaisePropertyChanged(nameof(DstEndYear));
                    RaisePropertyChanged(nameof(DstEndMonth));
                    RaisePropertyChanged(nameof(DstEndDay));
                }
            }

            /// <summary>
            /// The time part is dropped. Without VXT.Ins or an entry, the date is today.
            /// </summary>
            public DateTime StartDay
            {
                get
                {
                    var t = VXT.Ins?.HolidayProgramList[ID]?.StartDateDay ?? DateTime.Today;
                    return new DateTime(t.Year, t.Month, t.Day);
                }
                set
                {
                    if (value != StartDay)
                    {
                        VXT.Ins.aHolidayProgramList(ID).StartDateDay = value;
                        VXT.Ins.IsModified = true;
                        // Keeps start on or before end. With end 10 March, setting start to 15
                        // March sets end to 15 March too. The nested EndDay setter then finds
                        // start equal to end and does not recurse.
                        if (value.Date > EndDay.Date)
                            EndDay = value;
                    }
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(DstStartYear));
                    RaisePropertyChanged(nameof(DstStartMonth));
                    RaisePropertyChanged(nameof(DstStartDay));
                }
            }

            /// <summary>
            /// Date parts as strings for separate display fields.
            /// </summary>
            public string DstStartYear { get { return StartDay.Year.ToString(); } }
            public string DstStartMonth { get { return StartDay.Month.ToString(); } }
            public string DstStartDay { get { return StartDay.Day.ToString(); } }

            public DateTime EndDay
            {
                get
                {
                    var t = VXT.Ins?.HolidayProgramList[ID]?.EndDateDay ?? DateTime.Today;
                    return new DateTime(t.Year, t.Month, t.Day);
                }
                set
                {
                    // This mirrors StartDay: an end earlier than start pulls start back to it. The
                    // pattern list is rebuilt because expiry compares today with the end date.
                    if (value != EndDay)
                    {
                        VXT.Ins.aHolidayProgramList(ID).EndDateDay = value;
                        VXT.Ins.IsModified = true;
                        if (StartDay.Date > value.Date)
                            StartDay = value;

                        patternNoList_ = createPatternNoList();
                    }
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(DstEndYear));
                    RaisePropertyChanged(nameof(DstEndMonth));
                    RaisePropertyChanged(nameof(DstEndDay));
                    RaisePropertyChanged(nameof(PatternNoList));
                    RaisePropertyChanged(nameof(PatternNo));
                }
            }
            public string DstEndYear { get { return EndDay.Year.ToString(); } }
            public string DstEndMonth { get { return EndDay.Month.ToString(); } }
            public string DstEndDay { get { return EndDay.Day.ToString(); } }

            /// <summary>
            /// A program is current when it is not expired as of today.
            /// </summary>
            public bool IsDateValid(ushort id)
            {
                return CheckDate(DateTime.Today, id);
            }
            
            /// <summary>
            /// A missing or invalid entry never counts as expired. Otherwise the date is checked
            /// against the end date; with end 31 March, 1 April returns false.
            /// </summary>
            public bool CheckDate(DateTime date, ushort id)
            {
                var h = DataClass.VXT.Ins.HolidayProgramList[id];
                if (h == null)
                    return true;

                if (h.IsValid == false)
                    return true;

                return date.Date <= h.EndDateDay;
            }

            /// <summary>
            /// Compares calendar days only, so the same day with different times returns true.
            /// </summary>
            public bool CheckSelectedDate(DateTime start, DateTime end)
            {
                return start.Date <= end.Date;
            }

            /// <summary>
            /// One entry per ID from AppConst.HolidayProgramIDRangeStart, with the display text ID
            /// plus one and the value ID. An expired ID 0 becomes the text "1" with the expired
            /// label appended and the value "0".
            /// </summary>
            private ObservableCollection<Tuple<string, string>> createPatternNoList()
            {
                var patternNoList = new ObservableCollection<Tuple<string, string>>();

                foreach (var i in Enumerable.Range(AppConst.HolidayProgramIDRangeStart, AppConst.HolidayProgramIDCount))
                {
                    ushort id = (ushort)i;
                    var txt = (id + 1).ToString();
                    if (IsDateValid(id) == false)
                        txt += $" {ResourceServiceLib.Properties.Resources.UiTimer_Expired}";
                    patternNoList.Add(new Tuple<string, string>(txt, id.ToString()));
                }

                return patternNoList;
            }
            /// <summary>
            /// The none entry always comes first with AppConst.DisableV. After it comes each valid
            /// day program, with its name as text and its index as value.
            /// </summary>
            private static List<Tuple<string, string>> SetUsedDayProgramList()
            {
                var list = new List<Tuple<string, string>>();
                list.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_None, AppConst.DisableV));
                for (ushort i = 0; i < (ushort)AppConst.DayProgramIDCount; i++)
                {
                    if (VXT.Ins.DayProgramList[i]?.IsValid ?? false)
                    {
                        list.Add(new Tuple<string, string>(VXT.Ins.DayProgramList[i].DayProgramName, i.ToString()));
                    }
                }
                return list;
            }

            public void DoInitialize()
            {
                // Nothing happens when no entry exists for the current ID, or when the user does
                // not confirm with OK.
                var h = VXT.Ins.HolidayProgramList[ID];
                if (h != null)
                {
                    if (MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_InitializeSettings, ApplicationContext.Instance.ApplicationName,
                        MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                        return;
                    h.Initialize();
                    this.patternNoList_ = createPatternNoList();

                    VXT.Ins.IsModified = true;
                    RaisePropertyChanged("");
                }
            }

            /// <summary>
            /// Rebuilds both lists and selects the first pattern again, so the current selection is
            /// lost. An empty list passes "", which the PatternNo setter ignores.
            /// </summary>
            private void refresh()
            {
                patternNoList_ = createPatternNoList();
                PatternNo = patternNoList_.Count > 0 ? patternNoList_[0].Item2 : "";
                UsedDayProgramList = SetUsedDayProgramList();

                // If the stored day program is no longer offered, for example because it became
                // invalid, it is reset to the first entry, the none value. The
                // property-by-property notifications are followed by a notification for every
                // property.
                if (UsedDayProgramList?.Any(f => UsedDayProgramId == f.Item2) == false) { UsedDayProgramId = UsedDayProgramList?.FirstOrDefault()?.Item2 ?? AppConst.DisableV; }
                RaisePropertyChanged("");

            }

            /// <summary>
            /// Each copy replaces the buffer contents with the current entry's StartDay, EndDay and
            /// UsedDayProgramID as strings, keyed by field name. The buffer belongs to this
            /// DataSource, not the system clipboard.
            /// </summary>
            public void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (copiedData_ == null)
                {
                    copiedData_ = new Dictionary<string, string>();
                }
                copiedData_.Clear();

                var h = VXT.Ins.aHolidayProgramList(ID);
                copiedData_[nameof(h.StartDay)] = h.StartDay.ToString();
                copiedData_[nameof(h.EndDay)] = h.EndDay.ToString();
                copiedData_[nameof(h.UsedDayProgramID)] = h.UsedDayProgramID.ToString();
            }

            /// <summary>
            /// Fields are written in order. If a later parse throws, the exception is swallowed;
            /// fields already written stay changed, while IsModified is not set and no notification
            /// is raised.
            /// </summary>
            public void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (copiedData_ != null)
                {
                    try // 文字列変換に例外の恐れあり
                    {
                        var h = VXT.Ins.aHolidayProgramList(ID);
                        h.StartDay = uint.Parse(copiedData_[nameof(h.StartDay)]);
                        h.EndDay = uint.Parse(copiedData_[nameof(h.EndDay)]);
                        h.UsedDayProgramID = short.Parse(copiedData_[nameof(h.UsedDayProgramID)]);

                        patternNoList_ = createPatternNoList();

                        // Same fallback as in refresh: a pasted day program ID that is not offered
                        // is replaced with the first entry.
                        if (UsedDayProgramList?.Any(f => UsedDayProgramId == f.Item2) == false) { UsedDayProgramId = UsedDayProgramList?.FirstOrDefault()?.Item2 ?? AppConst.DisableV; }
                        VXT.Ins.IsModified = true;
                        RaisePropertyChanged("");
                    }
                    catch { }
                }
            }

            public void PrevNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Moves from list index i to i minus 1, only for i from 1 to Count minus 1; a
                // parameter of 2 selects the entry at index 1.
                if (Int32.TryParse(e?.Parameter?.ToString(), out int index) && (index > 0) && (index < PatternNoList.Count))
                {
                    PatternNo = PatternNoList[index - 1].Item2;
                }
            }

            public void NextNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Moves from index i to i plus 1, only while i plus 1 is still inside the list.
                if (Int32.TryParse(e?.Parameter?.ToString(), out int index) && (index >= 0) && (index + 1 < PatternNoList.Count))
                {
                    PatternNo = PatternNoList[index + 1].Item2;
                }
            }

            public void PrevNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                // Treats the selected ID as its position in PatternNoList, which holds when the ID
                // range starts at 0.
                e.CanExecute = (Int32.TryParse(PatternNo, out int index) && (index > 0));
            }

            public void NextNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = (Int32.TryParse(PatternNo, out int index) && (index + 1 < PatternNoList.Count));
            }

            public void PasteCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                // Paste is enabled only after a copy in this same DataSource.
                e.CanExecute = pasteCmdCanExecuted();
            }

            private bool pasteCmdCanExecuted()
            {
                return copiedData_ != null;
            }

            public void SetSelectedID(string id)
            {
                // Unknown IDs are ignored and the current selection is kept.
                if (patternNoList_.Any(no => id == no.Item2))
                {
                    this.PatternNo = id;
                }
            }

            protected override void notifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                // Reacts only to changes raised by ApplicationContext while the control is
                // visible; all other senders are ignored.
                if (ownerIsVisible && sender is ApplicationContext)
                {
                    refresh();
                }
            }

            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                // Lists are rebuilt before the base visibility handling runs.
                refresh();

                base.notifyToVisible(sender, e);
            }

            #region プロパティ

            /// <summary>
            /// Null until the first copy.
            /// </summary>
            private Dictionary<string, string> copiedData_;
            private ObservableCollection<Tuple<string, string>> patternNoList_ = null;
            private ushort ID_ = 0;
            private string patternNo_ = null;
            private List<Tuple<string, string>> usedDayProgramList_ = null;

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Removes the handler added in the constructor, so the owner control's event
                    // no longer references this DataSource.
                    owner_.IsVisibleChanged -= this.IsVisibleChanged;
                }

                base.Dispose(disposing);
            }
            #endregion
        }
    }
}
