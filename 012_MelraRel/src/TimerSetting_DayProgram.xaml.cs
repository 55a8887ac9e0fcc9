/*
 * A WPF control for editing one timer day program at a time. The outer control binds the
 * previous/next, copy and paste commands to a nested DataSource view model and makes that view
 * model its DataContext. DataSource keeps the list of selectable day-program IDs, the selected ID
 * and one ContentData row per content slot. Each row reads and writes its entry in VXT.Ins for
 * whichever ID is selected: it looks the ID up through the shared ShareData delegate, so changing
 * SelectedID only needs the rows to be refreshed. Edits set VXT.Ins.IsModified. Choosing a
 * function on a row rebuilds that row's content lists and resets its start and end times through
 * setContentsList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Linq;
using DataClass;
using DataClass.vxt;
using Helper;
using ResourceServiceLib.Properties;
using MelraRel.CommonCtrl;

namespace MelraRel
{
    using EvSourceData = EvSettingDataSource.InputData;

    /// <summary>
    /// TimerSetting_DayProgram.xaml の相互作用ロジック
    /// </summary>
    public partial class TimerSetting_DayProgram : UserControl
    {
        //=======================================================================================
        // ユーザ定義 パブリック メソッド
        //=======================================================================================
        public TimerSetting_DayProgram()
        {
            InitializeComponent();
            // One DataSource per control instance. Visibility changes go to the handler DataSource
            // inherits from DataSourceBase, which leads to notifyToVisible below.
            DataSource dataSource = new DataSource();
            IsVisibleChanged += dataSource.IsVisibleChanged;

            // Previous/next move through IDList. Their CanExecute handlers disable them at the
            // first and last entries.
            CommandBindings.Add(new CommandBinding(ApplicationContext.PrevNoClicked, dataSource.PrevNoCmdExecuted, dataSource.PrevNoCmdCanExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationContext.NextNoClicked, dataSource.NextNoCmdExecuted, dataSource.NextNoCmdCanExecuted));

            // Copy has no CanExecute handler, so it is always enabled. Paste is enabled only while
            // copiedData_ is non-null, that is, after a copy from an existing day program.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, dataSource.CopyCmdExecuted));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, dataSource.PasteCmdExecuted, dataSource.PasteCmdCanExecuted));

            // The DataContext is assigned after the bindings, so every binding in the view
            // resolves against this DataSource.
            DataContext = dataSource;
        }

        /// <summary>
        /// Does nothing when the DataContext has been replaced by something that is not a
        /// DataSource.
        /// </summary>
        public void SetSelectedID(string id)
        {
            (DataContext as DataSource)?.SetSelectedID(id);
        }

        //=======================================================================================
        // プライベート メソッド
        //=======================================================================================
        /// <summary>
        /// パターン種別のContextMenuを表示する（ContextMenu.IsOpen=false指定DataTrigger-Styleでは何故か表示されない
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Only a ToggleButton sender is handled. Any other sender is ignored.
            ToggleButton button = sender as ToggleButton;
            if (button != null)
            {
                // メニュー表示を更新するために一旦Closeを通知してから表示する
                this.ContextMenu_Closed(button.ContextMenu, e);

                // The menu's bindings resolve against whatever the button carries in Tag, not
                // against the control's DataSource.
                button.ContextMenu.DataContext = button.Tag;
                // PlacementTarget is set before opening so the menu is positioned at this button,
                // and so ContextMenu_Closed can later find the button again from the menu.
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }
        /// <summary>
        /// パターン種別のContextMenuが閉じた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // The toggle button is recovered from the menu's PlacementTarget. When
            // ToggleButton_Checked calls this before reassigning PlacementTarget, the button
            // unchecked is the one the menu was last opened from. On the very first open there is
            // no such button and nothing happens.
            ToggleButton button = (sender as ContextMenu)?.PlacementTarget as ToggleButton;
            if (button != null)
            {
                // Unchecking re-arms the toggle, so the next click raises Checked again and
                // reopens the menu.
                button.IsChecked = false;
            }
        }

        /// <summary>
        /// 日程DataSource
        /// </summary>
        public class DataSource : DataSourceBase
        {
            //=======================================================================================
            // ユーザ定義 メンバー変数
            //=======================================================================================
            protected EvSettingDataSource.ShareData sd_ = null;
            /// <summary>
            /// Pairs of (display text, ID string). Item2 is the value stored in SelectedID and
            /// parsed by ID.
            /// </summary>
            protected ObservableCollection<Tuple<string, string>> idList_ = null;
            /// <summary>
            /// Holds an Item2 value from idList_, or null when idList_ is empty.
            /// </summary>
            protected string selectedId_ = string.Empty;
            /// <summary>
            /// Built once in the constructor and reused for every selected ID. Rows look up the ID
            /// at read time rather than holding it.
            /// </summary>
            private List<ContentData> contentList_ = null;
            /// <summary>
            /// Serialized valid entries of the last copied day program. Null until a successful
            /// copy, and reset to null when a copy finds no day program.
            /// </summary>
            protected List<byte[]> copiedData_ = null;
            /// <summary>
            /// Backing field for ViewMode. It is changed only through the property setter, which
            /// raises the notification.
            /// </summary>
            private DayProgramViewMode ViewMode_;
            private bool disposedValue = false;

            #region **** disable and editable
            /// <summary>
            /// Set to true by Ctrl+Shift+A while the window is visible. Nothing in this class sets
            /// it back to false.
            /// </summary>
            private bool editableAtAdvancedEndUser = false;
            #endregion

            //=======================================================================================
            // イベント処理
            //=======================================================================================
            private void ContentData_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // IsEnable depends on the day program's IsValid, which a function change can
                // affect. Re-raising it here makes the binding read IsEnable again after every
                // function edit in any row.
                if (sender is ContentData && e.PropertyName == "SelectedFunction")
                {
                    this.RaisePropertyChanged("IsEnable");
                }
            }

            //=======================================================================================
            // プロパティ
            //
            // エラーメッセージを追加する場合は、AddErrorMessage()メソッドを使用すること
            //=======================================================================================
            public List<ContentData> ContentList { get { return contentList_; } }
            /// <summary>
            /// Parses SelectedID on every read. It throws when SelectedID is null or empty, which
            /// is the state left by an empty IDList.
            /// </summary>
            public ushort ID { get { return ushort.Parse(SelectedID); } }

            #region プロパティ
            public virtual ObservableCollection<Tuple<string, string>> IDList
            {
                // Built once by createIDList and never replaced in this class.
                get { return idList_; }
            }

            public string SelectedID
            {
                // Read through the eTimerId delegate in ShareData, so every ContentData row sees
                // the current value.
                get { return selectedId_; }
                set
                {
                    // Accepts only an ID present in idList_. Anything else, including null, falls
                    // back to the first entry's Item2, or to null when the list is empty. Example:
                    // with IDs "0" to "9", setting "42" selects "0". The setter assumes idList_ is
                    // already built when it is given a non-null value.
                    selectedId_ = (
                        (value != null && idList_.Any(d => value == d.Item2)) ?
                        value :
                        idList_?.FirstOrDefault()?.Item2
                    );
                    // Name and IsEnable are raised as well because both are looked up through ID.
                    this.RaisePropertyChanged("SelectedID");
                    this.RaisePropertyChanged("Name");
                    this.RaisePropertyChanged("IsEnable");

                    // A light refresh: function lists are not rebuilt and nothing is verified.
                    // During construction ContentList is still null, so this does nothing.
                    this.CidAllRefresh(false, false);
                }
            }
            public string Name
            {
                // Uses the stored name when the day program exists and has one. Otherwise it
                // builds a label from a resource string and ID + 1, so ID 0 is labelled with 1.
                get { return VXT.Ins.DayProgramList[ID]?.DayProgramName ?? string.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_DayProgramList, ID + 1); }
                set
                {
                    // Stores only a non-null value that differs from the current name. The write
                    // goes through aDayProgramList(ID), not the DataProgramList indexer used by
                    // the getter.
                    if ((value != null) && (this.Name != value))
                    {
                        var df = VXT.Ins.aDayProgramList(ID);
                        if (df != null)
                        {
                            df.DayProgramName = value;
                            VXT.Ins.IsModified = true;
                        }
                    }
                    // Raised even when nothing was stored, so a rejected or null edit makes the
                    // bound text read the current name again.
                    this.RaisePropertyChanged("Name");
                    return;
                }
            }
            public DayProgramViewMode ViewMode
            {
                get { return ViewMode_; }
                set
                {
                    // Notifies only on a real change.
                    if (value != this.ViewMode)
                    {
                        ViewMode_ = value;
                        this.RaisePropertyChanged("ViewMode");
                    }
                }
            }


            public bool IsEnable
            {
                get
                {
                    // The comparison with true also covers a missing day program: null?.IsValid
                    // yields null, and null is not true, so the result is false.
                    if (VXT.Ins.DayProgramList[ID]?.IsValid != true)
                    {
                        return false;
                    }
                    return true;
                }
            }

            public bool EditableDayProgram
            {
                get
                {
                    // Administrators and installers can always edit. Advanced end users can edit
                    // only after the Ctrl+Shift+A unlock. Every other role gets false.
                    if (UserLogonManager.Ins.IsAdministrator || UserLogonManager.Ins.IsInstaller) return true;
                    if (UserLogonManager.Ins.IsAdvancedEndUser && this.editableAtAdvancedEndUser) return true;
                    return false;
                }
            }

            #endregion

            //=======================================================================================
            // ユーザ定義 コンストラクタ
            //=======================================================================================
            public DataSource()
            {
                // The order matters. sd_ must exist before the rows that take it, and idList_ must
                // exist before SelectedID, whose setter checks values against it. contentList_
                // comes last, so the initial selection's refresh finds no rows.
                this.sd_ = this.createShareData();
                this.idList_ = this.createIDList();
                // For an empty list, "" is passed. The setter turns that into null because
                // FirstOrDefault returns null.
                this.SelectedID = ((idList_.Count > 0) ? this.idList_[0].Item2 : "");

                this.contentList_ = this.createTimerInputDataList();

                // This subscribes to an event on a singleton. Dispose removes the handler; until
                // then the singleton's event keeps this DataSource reachable.
                KeyboardAccelerators.Instance.Accelerators += OnAdvanceModeChanged;
            }

            #region ** コンストラクタから呼ばれるメソッド
            /// <summary>
            /// このウィンドウ設定を操作する共有データの生成
            /// </summary>
            /// <returns>データ</returns>
            protected EvSettingDataSource.ShareData createShareData()
            {
                // The delegate returns SelectedID at call time rather than a copy. Rows that index
                // sd_ with eTimerId therefore always read the currently selected ID.
                return new EvSettingDataSource.ShareData(new Dictionary<EvSettingDataSource.ShareData.DelegateSig, Func<string>>{
                    {EvSettingDataSource.ShareData.DelegateSig.eTimerId, () => {return SelectedID;}},
                }, EvSettingDataSource.ShareData.OwnerType.Timer); ;
            }

            /// <summary>
            /// [Property]IDList関連のList作成
            /// </summary>
            /// <returns></returns>
            protected ObservableCollection<Tuple<string, string>> createIDList()
            {
                var rtn = new ObservableCollection<Tuple<string, string>>();
                // Each ID i in the configured range becomes the pair ((i + 1) text, i text). An ID
                // of 0 is shown as "1" and stored as "0".
                foreach (ushort i in Enumerable.Range(AppConst.DayProgramIDRangeStart, AppConst.DayProgramIDCount))
                {
                    rtn.Add(new Tuple<string, string>(
                        (i + 1).ToString(),
                        i.ToString()
                    ));
                }
                return rtn;
            }

            /// <summary>
            /// [Property]ContentList関連のList作成
            /// </summary>
            /// <returns></returns>
            protected List<ContentData> createTimerInputDataList()
            {
                // Builds one row per content ID in the configured range. Each row gets the same
                // sd_ and its PropertyChanged subscription, which Dispose removes.
                ushort startNo = (ushort)AppConst.ContentIDRangeStart;
                ushort count = (ushort)AppConst.ContentIDCount;

                return Enumerable.Range(startNo, count).Select(x =>
                {
                    var rtn = new ContentData((ushort)x, sd_);
                    rtn.PropertyChanged += ContentData_PropertyChanged;
                    return rtn;
                }).ToList();
            }
            #endregion


            //=======================================================================================
            // ユーザ定義 パブリック メソッド
            //=======================================================================================
            public void DoInitialize()
            {
                // Works only when the selected day program exists. A missing program makes the
                // call a silent no-op with no prompt.
                var dayProgram = VXT.Ins.DayProgramList[ID];
                if (dayProgram != null)
                {
                    // 週日程で使用されているか？
                    var weekPrograms = VXT.Ins.WeekProgramList.Values.Where(x => x.IsValid && x.UsedDayProgramID == ID);
                    // Both queries are deferred. They are enumerated at Any() and again at each
                    // foreach below, against the data as it is at that moment.
                    var holidayPrograms = VXT.Ins.HolidayProgramList.Values.Where(x => x.IsValid && x.UsedDayProgramID == ID);
                    if (weekPrograms.Any() || holidayPrograms.Any())
                    {
                        // When a valid week or holiday program uses this day program, the user
                        // sees a message about the wider change. Otherwise the plain initialize
                        // prompt is shown. Cancelling either one leaves everything untouched.
                        if (MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgSettingChangeOk, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                    else if (MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_InitializeSettings, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                    {
                        return;
                    }
                    // The day program is initialized first, then every valid week and holiday
                    // program that uses it.
                    dayProgram.Initialize();
                    foreach (var weekProgram in weekPrograms)
                    {
                        weekProgram.Initialize();
                    }
                    foreach (var holidayProgram in holidayPrograms)
                    {
                        holidayProgram.Initialize();
                    }

                    // The model is flagged as modified and everything is re-read through Reset,
                    // because rows and lists may no longer match the stored data.
                    VXT.Ins.IsModified = true;
                    this.Reset();
                }
            }

            public void Reset()
            {
                // The shared data is reset before the rows refresh, so the rows rebuild against
                // fresh shared state.
                sd_.ResetShareData();
                this.CidAllRefresh(true, true);
                // An empty property name tells WPF bindings that every property of this object
                // changed.
                RaisePropertyChanged(string.Empty);
            }

            protected void CidAllRefresh(bool initFuncList, bool verify)
            {
                // The null check is needed because the SelectedID setter calls this from the
                // constructor before contentList_ is assigned.
                if (this.ContentList != null)
                {
                    foreach (var content in this.ContentList)
                    {
                        // Both flags go to each row's inherited Refresh. Reset and notifications
                        // pass (true, true); a selection change passes (false, false).
                        content.Refresh(initFuncList, verify);
                    }
                }
            }

            /// <summary>
            /// 編集対象選択 コマンド 左へ 実行イベントハンドラ
            /// </summary>
            /// <param name="sender">コマンドのソース</param>
            /// <param name="e">イベント データ</param>
            public virtual void PrevNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                //パラメータからIndex取得
                int index;
                // The command parameter is parsed as a list index, and the selection moves to the
                // entry before it. Example: parameter "3" selects IDList[2].Item2. Index 0, an
                // index past the end or a parameter that is not a number leaves the selection as
                // it is.
                if (int.TryParse(e?.Parameter?.ToString(), out index))
                {
                    if (index > 0 && index < this.IDList.Count)
                    {
                        SelectedID = this.IDList[index - 1].Item2;
                    }
                }
            }
            /// <summary>
            /// 編集対象選択 コマンド 右へ 実行イベントハンドラ
            /// </summary>
            /// <param name="sender">コマンドのソース</param>
            /// <param name="e">イベント データ</param>
            public virtual void NextNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                //パラメータからIndex取得
                int index;
                if (int.TryParse(e?.Parameter?.ToString(), out index))
                {
                    // Moves to the entry after the given index. Example: with 5 entries, "3"
                    // selects IDList[4] and "4" is ignored.
                    if (index >= 0 && index + 1 < this.IDList.Count)
                    {
                        SelectedID = this.IDList[index + 1].Item2;
                    }
                }
            }
            /// <summary>
            /// 編集対象選択 コマンド 左へ 使用可能状態照会イベントハンドラ
            /// </summary>
            /// <param name="sender">コマンドのソース</param>
            /// <param name="e">イベント データ</param>
            public virtual void PrevNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                // Enablement is judged from SelectedID, not from the command parameter. It needs
                // at least two entries and a selection other than the first.
                e.CanExecute = this.IDList.Count >= 2 && this.SelectedID != this.IDList[0].Item2;
            }
            /// <summary>
            /// 編集対象選択 コマンド 右へ 使用可能状態照会イベントハンドラ
            /// </summary>
            /// <param name="sender">コマンドのソース</param>
            /// <param name="e">イベント データ</param>
            public virtual void NextNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                // Disabled when fewer than two IDs exist or the last ID is selected.
                e.CanExecute = this.IDList.Count >= 2 && this.SelectedID != this.IDList[this.IDList.Count-1].Item2;
            }

            public virtual void PasteCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                // An empty copy still enables Paste. Pasting a day program with no valid entries
                // clears the target.
                e.CanExecute = this.copiedData_ != null;
            }

            public void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Cleared first, so a copy from a missing day program disables Paste instead of
                // keeping an older copy.
                copiedData_ = null;
                var dayProgram = VXT.Ins.aDayProgramList(ID);
                if (dayProgram != null)
                {
                    // Only valid entries are kept. ToList serializes them to bytes now, so later
                    // edits to the source program do not change what will be pasted.
                    copiedData_ = dayProgram.DayProgramContent
                                    .Where(x => x.Value.IsValid)
                                    .Select(x => x.Value.Serialize(new AdditionalInfo(string.Empty)))
                                    .ToList();
                }
            }

            public void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (copiedData_ != null)
                {
                    var dayProgram = VXT.Ins.aDayProgramList(ID);
                    if (dayProgram != null)
                    {
                        // The target's whole content collection is emptied before the copied
                        // entries are applied.
                        dayProgram.DayProgramContent.Clear();
                        try
                        {
                            foreach (var bytes in copiedData_)
                            {
                                // Each byte array is read as a Tag from offset 0 and turned back
                                // into a content object.
                                var tag = new Tag(bytes, 0);
                                var dp = df0003_DayProgramContent.Create(VXT.Ins, tag, new AdditionalInfo(string.Empty));
                                // Each entry goes to the slot with its own ContentID. When
                                // aDayProgramContent returns null for that ID, the entry is
                                // skipped.
                                dayProgram.aDayProgramContent(dp.ContentID)?.Copy(dp, true);
                            }
                            // The model is flagged and every row and property refreshed only after
                            // all entries have been applied.
                            VXT.Ins.IsModified = true;
                            this.CidAllRefresh(true, true);
                            RaisePropertyChanged(string.Empty);
                        }
                        catch { }
                    }
                }
            }

            public void SetSelectedID(string id)
            {
                // Clearing this inherited flag first makes notifyToVisible keep this selection on
                // the next show instead of jumping to the first ID. The flag is cleared even when
                // id is rejected below.
                propertyChangedDuringHide_ = false;
                // An ID that is not in the list is ignored, and the current selection stays.
                if (idList_.Any(no => (id == no.Item2)))
                {
                    SelectedID = id;
                }
            }
            #region **** disable and editable at advanced end user
            public void OnAdvanceModeChanged(object sender, KeyboardAccelerators.KeyInfo e)
            {
                // Key presses while the owner window is hidden are ignored. The flag comes from
                // the base class.
                if (ownerWindowIsVisivle_ == false)
                {
                    return;
                }

                // Only Ctrl+Shift+A unlocks editing for advanced end users. The EditableDayProgram
                // notification makes bound controls query the property again.
                if (e.Is(KeyboardAccelerators.Kind.CtrlShift_A))
                {
                    this.editableAtAdvancedEndUser = true;
                    RaisePropertyChanged(nameof(this.EditableDayProgram));
                }
            }
            #endregion

            //=======================================================================================
            // ユーザ定義 プロテクト メソッド
            //=======================================================================================
            /// <summary>
            /// 他ドメインの変更通知用メソッド
            /// </summary>
            /// <param name="sender">オーナー</param>
            /// <param name="e">プロパティ通知</param>
            /// <param name="ownerIsVisible">ウィンドウがVisibleかどうか</param>
            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                // A change made while hidden is not handled here. notifyToVisible decides on the
                // next show whether to keep or reset the selection.
                if (ownerIsVisible)
                {
                    // The shared data is reset before either path, so the reselect or refresh uses
                    // fresh shared state.
                    this.sd_.ResetShareData();
                    if (sender is ApplicationContext)
                    {
                        // 言語切り替え
                        this.SelectedID = ((idList_.Count > 0) ? this.idList_[0].Item2 : "");
                    }
                    else
                    {
                        // Any other sender gets a full refresh of every row, with function lists
                        // rebuilt and verification on.
                        this.CidAllRefresh(true, true);
                    }
                }
            }

            /// <summary>
            /// UserControlのVisibleChangedのイベントを通知
            /// </summary>
            /// <param name="sender">オーナー</param>
            /// <param name="e"></param>
            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                // The shared data is reset on every show, before the rows are touched.
                this.sd_.ResetShareData();
                // The current selection is kept, with a full row refresh, only when the flag is
                // clear and the ID is still in the list. Otherwise the first ID is selected, and
                // that path runs only the setter's light refresh.
                if (!this.propertyChangedDuringHide_ && this.idList_.Any(no => (this.SelectedID == no.Item2)))
                {
                    this.CidAllRefresh(true, true);
                }
                else
                {
                    this.SelectedID = ((idList_.Count > 0) ? this.idList_[0].Item2 : "");
                }
                // The base handler runs last, after the selection and rows are settled.
                base.notifyToVisible(sender, e);
            }
            //=======================================================================================
            // 設定基底メソッド
            //=======================================================================================
            #region IDisposable Support

            /// <summary>
            /// オブジェクトの解放処理本体
            /// </summary>
            /// <param name="disposing">Trueでマネージ オブジェクトもクリアする</param>
            protected override void Dispose(bool disposing)
            {
                // Guarded so a second Dispose does nothing. base.Dispose also runs only on the
                // first call.
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        // Every row's subscription is removed before the list is emptied, so no
                        // row still calls back into this DataSource.
                        foreach (var tmp in this.ContentList)
                        {
                            tmp.PropertyChanged -= ContentData_PropertyChanged;
                        }
                        // ContentList stays non-null but empty, so later CidAllRefresh calls do
                        // nothing.
                        this.ContentList.Clear();

                        // Removes the accelerator subscription made in the constructor, which the
                        // singleton would otherwise keep.
                        KeyboardAccelerators.Instance.Accelerators -= OnAdvanceModeChanged;
                    }

                    disposedValue = true;
                    base.Dispose(disposing);
                }
            }
            #endregion // IDisposable Support

            //=======================================================================================
            // DataSource内 クラス定義
            //=======================================================================================
            public class ContentData : EvSettingDataSource.InputData
            {
                //=======================================================================================
                // ユーザ定義 定数
                //=======================================================================================
                private const double MaxTotalSecond = (24 * 60 * 60);           //1日の合計時刻（秒単位）
                //=======================================================================================
                // ユーザ定義 メンバー変数
                //=======================================================================================
                private ushort contentID_ = 0;
                /// <summary>
                /// Set by setContentsList according to the function. StartTimePer and EndTimePer
                /// read it.
                /// </summary>
                private Visibility isStartVisible_;
                private Visibility isEndVisible_;

                /// <summary>
                /// Hour 0–23, minute and second 0–59, each with an optional leading zero, so
                /// "7:5:9" and "07:05:09" both match. "24:00:00" does not match, which is why the
                /// EndTime setter admits it separately.
                /// </summary>
                private readonly Regex TIME_STRING = new Regex(@"^(?<hour>0?[0-9]|1[0-9]|2[0-3])(?<timesep>:)(?<minute>0?[0-9]|[1-5][0-9])(?<timesep>:)(?<second>0?[0-9]|[1-5][0-9])?$");


                //=======================================================================================
                // ユーザ定義 パブリック メソッド
                //=======================================================================================
                public ContentData(ushort contId, EvSettingDataSource.ShareData sd) : base((contId + 1).ToString(), contId.ToString(), sd, true)
                {
                    // The base receives (contId + 1) as display text and contId as TermID.
                    // ContentID reads the value back from TermID.
                    this.ContentID = contId;
                }
                //=======================================================================================
                // ユーザ定義 プロテクト メソッド
                //=======================================================================================
                protected override string namePath { get { return string.Empty; } }

                /// <summary>
                /// Returns no XML. The row's getters and setters read and write VXT.Ins directly.
                /// </summary>
                protected override XElement contentXml(bool getonly = false)
                {
                    return null;
                }

                //=======================================================================================
                // プロパティ
                //
                // エラーメッセージを追加する場合は、AddErrorMessage()メソッドを使用すること
                //=======================================================================================

                public ushort ID { get { return ushort.Parse(sd_[EvSettingDataSource.ShareData.DelegateSig.eTimerId]); } }

                public ushort ContentID {
                    // Parsed from TermID on every read. The value written to contentID_ is not
                    // what the getter returns.
                    get { return ushort.Parse(this.TermID); }
                    set { contentID_ = value; }
                }

                #region プロパティ
                public override string SelectedFunction
                {
                    get
                    {
                        // Missing day programs and entries are reported as EvFuncUnused. Otherwise
                        // the enum's byte value is returned as text, and that numeric text is also
                        // what the setter expects.
                        var func = VXT.Ins.DayProgramList[ID]?.DayProgramContent[ContentID]?.Function;
                        if (func == null)
                        {
                            return AppConst.EvFuncUnused;
                        }
                        return ((byte)func).ToString();
                    }
                    set
                    {
                        if (value != null)
                        {
                            if (this.SelectedFunction != value)
                            {
                                // The day-program ID is read live from the shared delegate, so the
                                // write goes to whatever day program is selected.
                                var timerModel = ushort.Parse(sd_[EvSettingDataSource.ShareData.DelegateSig.eTimerId]);
                                var dayProgramContent = VXT.Ins.aDayProgramList(timerModel)?.aDayProgramContent(this.ContentID);
                                if (dayProgramContent != null)
                                {
                                    // Enum.Parse accepts the numeric text produced by the getter,
                                    // for example "3", as well as enum names.
                                    dayProgramContent.Function = (EventFunc)Enum.Parse(typeof(EventFunc), value);
                                    VXT.Ins.IsModified = true;
                                }
                            }

                            // Runs even when the function did not change. Re-choosing the current
                            // function therefore also resets its contents and times to their
                            // defaults.
                            this.setContentsList(value);
                            this.RaisePropertyChanged("SelectedFunction");
                        }
                        else
                        {
                            // A null value is not stored. The notification is deferred through the
                            // dispatcher so the binding re-reads the stored function after its own
                            // update has finished.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.RaisePropertyChanged("SelectedFunction");
                            }));
                        }

                        // Raised on both paths, so the displayed function name follows the stored
                        // value.
                        this.RaisePropertyChanged("SelectedFunctionName");
                    }
                }

                public override string SelectedContent1
                {
                    // Reads the Data1 column as comma-separated text through getContentValue.
                    get { return this.getContentValue(EvSourceData.ColumnSig.Data1); }
                    set
                    {
                        if (value != null)
                        {
                            // The model is flagged only when the value differs and setContentValue
                            // reports that it was stored.
                            if (this.SelectedContent1 != value)
                            {
                                if (this.setContentValue(EvSourceData.ColumnSig.Data1, value) == true)
                                {
                                    VXT.Ins.IsModified = true;
                                }
                            }
                            // The inherited change hook runs even when the value was unchanged.
                            this.onContent1Changed(value);

                            this.RaisePropertyChanged("SelectedContent1");
                        }
                        else
                        {
                            // As with SelectedFunction, null is not stored, and the deferred
                            // notification makes the binding show the stored value again.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.RaisePropertyChanged("SelectedContent1");
                            }));
                        }
                    }
                }

                public override string SelectedContent2
                {
                    // Same pattern as SelectedContent1, for the Data2 column.
                    get { return this.getContentValue(EvSourceData.ColumnSig.Data2); }
                    set
                    {
                        if (value != null)
                        {
                            if (this.SelectedContent2 != value)
                            {
                                if (this.setContentValue(EvSourceData.ColumnSig.Data2, value) == true)
                                {
                                    VXT.Ins.IsModified = true;
                                }
                            }
                            // The hook runs for every non-null value, whether or not it was
                            // stored.
                            this.onContent2Changed(value);

                            this.RaisePropertyChanged("SelectedContent2");
                        }
                        else
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.RaisePropertyChanged("SelectedContent2");
                            }));
                        }
                    }
                }

                public override string SelectedContent3
                {
                    // Same pattern as SelectedContent1, for the Data3 column.
                    get { return this.getContentValue(EvSourceData.ColumnSig.Data3); }
                    set
                    {
                        if (value != null)
                        {
                            if (this.SelectedContent3 != value)
                            {
                                if (this.setContentValue(EvSourceData.ColumnSig.Data3, value) == true)
                                {
                                    VXT.Ins.IsModified = true;
                                }
                            }
                            // The hook runs for every non-null value, whether or not it was
                            // stored.
                            this.onContent3Changed(value);

                            this.RaisePropertyChanged("SelectedContent3");
                        }
                        else
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.RaisePropertyChanged("SelectedContent3");
                            }));
                        }
                    }
                }



                //開始時刻
                public string StartTime
                {
                    get
                    {
                        // Missing programs or entries show the configured default start time.
                        // Stored values are shown with two digits each, so 7, 5, 9 becomes
                        // "07:05:09".
                        var dayProgram = VXT.Ins.DayProgramList[ID]?.DayProgramContent[this.ContentID];
                        if (dayProgram == null)
                        {
                            return string.Format("{0:D2}:{1:D2}:{2:D2}", AppConst.StartTimeDefault_Hour, AppConst.StartTimeDefault_Minute, AppConst.StartTimeDefault_Second);
                        }
                        return string.Format("{0:D2}:{1:D2}:{2:D2}", dayProgram.StartTimeHour, dayProgram.StartTimeMinute, dayProgram.StartTimeSecond);
                    }
                    set
                    {
                        if (value != null)
                        {
                            //正しい時刻形式の場合のみ、開始時刻の更新処理を行う
                            if (TIME_STRING.IsMatch(value) && (DateTime.TryParse(value, null, DateTimeStyles.NoCurrentDateDefault, out _)))
                            {
                                // Text that fails the regex or DateTime.TryParse is not stored. It
                                // still reaches the notifications below, so the binding reverts to
                                // the stored time.
                                var dayProgram = VXT.Ins.aDayProgramList(ID)?.aDayProgramContent(ContentID);
                                if (dayProgram != null)
                                {
                                    //入力された時刻を返却用に保存
                                    string[] timeValues = value.Split(':');
                                    // The regex allows at most two digits per field with hour ≤ 23
                                    // and minute and second ≤ 59, so every part fits in an sbyte.
                                    sbyte.TryParse(timeValues[0], out sbyte hour_);
                                    sbyte.TryParse(timeValues[1], out sbyte minute_);
                                    sbyte.TryParse(timeValues[2], out sbyte second_);

                                    //入力された値が開始時刻と異なる場合のみ更新する
                                    var total_ = (byte)hour_ << 16 | (byte)minute_ << 8 | (byte)second_;
                                    // The time is compared in packed form, hour << 16 | minute <<
                                    // 8 | second. For example, 07:05:09 packs to 0x070509 =
                                    // 460041. When it equals the stored StartTime, nothing is
                                    // written and IsModified is left unchanged.
                                    if (total_ != (int)dayProgram.StartTime)
                                    {
                                        // The three fields are written separately. The packed
                                        // StartTime compared above is read back from them.
                                        dayProgram.StartTimeHour = (byte)hour_;
                                        dayProgram.StartTimeMinute = (byte)minute_;
                                        dayProgram.StartTimeSecond = (byte)second_;
                                        VXT.Ins.IsModified = true;
                                    }
                                    //入力された開始と終了時刻の正しくチェック
                                    if (!CheckInputTime())
                                    {
                                        //開始時刻を1秒増やした値を終了時刻にセット
                                        second_++;
                                        // The end time becomes start + 1 second, carrying into
                                        // minute and hour. Example: 10:59:59 gives 11:00:00, and
                                        // 23:59:59 gives "24:00:00", which the EndTime setter
                                        // accepts as a special case.
                                        if (second_ >= 60)
                                        {
                                            second_ %= 60;
                                            minute_++;
                                            if (minute_ >= 60)
                                            {
                                                minute_ %= 60;
                                                hour_++;
                                            }
                                        }
                                        // This branch is reached only when the end time is visible
                                        // and not after the start. The new end is one second after
                                        // the start, so the EndTime setter's own check passes and
                                        // does not call back into StartTime.
                                        this.EndTime = string.Format("{0:D2}:{1:D2}:{2:D2}", hour_, minute_, second_);
                                    }
                                }
                            }

                            // Raised whether or not the input was accepted, so a rejected text box
                            // shows the stored time again.
                            this.RaisePropertyChanged("StartTime");
                            this.RaisePropertyChanged("StartTimePer");
                        }
                    }
                }


                //終了時刻
                public string EndTime
                {
                    get
                    {
                        // Hour, minute and second all at 0xff mark the end time as absent. In that
                        // case the configured default end time is shown, as it is when the entry
                        // is missing.
                        var dayProgram = VXT.Ins.DayProgramList[ID]?.DayProgramContent[this.ContentID];
                        if (dayProgram == null || (dayProgram.EndTimeHour == 0xff && dayProgram.EndTimeMinute == 0xff && dayProgram.EndTimeSecond == 0xff))
                        {
                            return string.Format("{0:D2}:{1:D2}:{2:D2}", AppConst.EndTimeDefault_Hour, AppConst.EndTimeDefault_Minute, AppConst.EndTimeDefault_Second);
                        }
                        return string.Format("{0:D2}:{1:D2}:{2:D2}", dayProgram.EndTimeHour, dayProgram.EndTimeMinute, dayProgram.EndTimeSecond);
                    }
                    set
                    {
                        if (value != null)
                        {
                            var dayProgram = VXT.Ins.aDayProgramList(ID)?.aDayProgramContent(ContentID);
                            if (dayProgram != null)
                            {
                                // なしの場合、16進数で0xffを格納する
                                if (AppConst.NoItem == value)
                                {
                                    // The NoItem choice writes NoItemValue into all three fields,
                                    // and the model is marked modified whether or not they already
                                    // held it.
                                    dayProgram.EndTimeHour = (byte)AppConst.NoItemValue;
                                    dayProgram.EndTimeMinute = (byte)AppConst.NoItemValue;
                                    dayProgram.EndTimeSecond = (byte)AppConst.NoItemValue;
                                    VXT.Ins.IsModified = true;
                                }
                                //正しい時刻形式の場合のみ、終了時刻の更新処理を行う
                                else if (TIME_STRING.IsMatch(value) && DateTime.TryParse(value, null, DateTimeStyles.NoCurrentDateDefault, out _) || value.Equals("24:00:00"))
                                {
                                    //入力された時刻を返却用に保存
                                    string[] timeValues = value.Split(':');
                                    // In the condition above, && binds tighter than ||. "24:00:00"
                                    // is therefore accepted without the regex and
                                    // DateTime.TryParse checks. It splits into 24, 0, 0.
                                    sbyte.TryParse(timeValues[0], out sbyte hour_);
                                    sbyte.TryParse(timeValues[1], out sbyte minute_);
                                    sbyte.TryParse(timeValues[2], out sbyte second_);

                                    // Packed the same way as the start time. For example, 24:00:00
                                    // gives 0x180000 = 1572864. The value 00:00:00 packs to 0 and
                                    // is ignored entirely.
                                    var total_ = (uint)(byte)hour_ << 16 | (uint)(byte)minute_ << 8 | (uint)(byte)second_;
                                    //終了時刻に全て0を入力している場合は、何も処理を行わない
                                    if (total_ > 0)
                                    {
                                        //入力された値が終了時刻と異なる場合のみ更新する
                                        if (total_ != dayProgram.EndTime)
                                        {
                                            // Written only when the packed value differs from the
                                            // stored EndTime.
                                            dayProgram.EndTimeHour = (byte)hour_;
                                            dayProgram.EndTimeMinute = (byte)minute_;
                                            dayProgram.EndTimeSecond = (byte)second_;
                                            VXT.Ins.IsModified = true;
                                        }
                                        //入力された開始と終了時刻の正しくチェック
                                        if (!CheckInputTime())
                                        {
                                            //終了時刻を1秒減らした値を開始時刻へセット
                                            second_--;
                                            // The start time becomes end − 1 second, borrowing
                                            // from minute and hour. Example: 12:00:00 gives
                                            // 11:59:59. Because 00:00:00 never reaches this point,
                                            // the hour cannot drop below zero.
                                            if (second_ < 0)
                                            {
                                                second_ = 59;
                                                minute_--;
                                                if (minute_ < 0)
                                                {
                                                    minute_ = 59;
                                                    hour_--;
                                                }
                                            }
                                            // The new start is one second before the end, so the
                                            // StartTime setter's check passes and does not call
                                            // back into EndTime.
                                            this.StartTime = string.Format("{0:D2}:{1:D2}:{2:D2}", hour_, minute_, second_);
                                        }
                                    }
                                }

                                // These notifications are inside the entry check, so unlike
                                // StartTime nothing is raised when the entry is missing.
                                this.RaisePropertyChanged("EndTime");
                                this.RaisePropertyChanged("EndTimePer");
                            }
                        }
                    }
                }

                public Visibility isStartVisible
                {
                    get
                    {
                        // Written by setContentsList. It decides whether the start marker is
                        // placed and whether CheckInputTime or EndTimePer apply.
                        return isStartVisible_;
                    }
                    set
                    {
                        // The notification is raised on every assignment, even when the value is
                        // unchanged.
                        isStartVisible_ = value;
                        this.RaisePropertyChanged("isStartVisible");
                    }
                }


                public Visibility isEndVisible
                {
                    get
                    {
                        // Hidden for functions without an end time. CheckInputTime then skips its
                        // start/end comparison.
                        return isEndVisible_;
                    }
                    set
                    {
                        // The notification is raised on every assignment, even when the value is
                        // unchanged.
                        isEndVisible_ = value;
                        this.RaisePropertyChanged("isEndVisible");
                    }
                }

                public double StartTimePer
                {
                    get
                    {
                        // PMCNull is handed to the PercentageMarginConverter when there is no
                        // start marker to place.
                        if (isStartVisible != Visibility.Visible)
                        {
                            return PercentageMarginConverter.PMCNull;
                        }

                        var dayProgram = VXT.Ins.DayProgramList[ID]?.DayProgramContent[this.ContentID];
                        if (dayProgram == null)
                        {
                            return PercentageMarginConverter.PMCNull;
                        }

                        byte hour = dayProgram.StartTimeHour;
                        byte minute = dayProgram.StartTimeMinute;
                        byte second = dayProgram.StartTimeSecond;

                        // Seconds since midnight as a fraction of the day. Example: 06:00:00 gives
                        // 21600 / 86400 = 0.25. Values of 86400 or more are clamped to 1.
                        var t = 3600 * hour + 60 * minute + second;

                        if (t >= MaxTotalSecond) return 1;
                        return t / MaxTotalSecond;
                    }
                }

                public double EndTimePer
                {
                    get
                    {
                        // When the start is hidden the whole marker is suppressed. Only when the
                        // start is visible and the end is hidden is -3 returned instead.
                        if (isStartVisible != Visibility.Visible)
                        {
                            return PercentageMarginConverter.PMCNull;
                        }
                        if (isEndVisible != Visibility.Visible)
                        {
                            return -3d;
                        }

                        var dayProgram = VXT.Ins.DayProgramList[ID]?.DayProgramContent[this.ContentID];
                        if (dayProgram == null)
                        {
                            return PercentageMarginConverter.PMCNull;
                        }

                        byte hour = dayProgram.EndTimeHour;
                        byte minute = dayProgram.EndTimeMinute;
                        byte second = dayProgram.EndTimeSecond;

                        //0xFFの場合、no表記
                        if (hour == 0xFF || minute == 0xFF || second == 0xFF)
                        {
                            // Any 0xFF field means there is no end time, and the same -3 value is
                            // returned as for a hidden end.
                            return -3d;
                        }

                        // Computed like StartTimePer. For example, 24:00:00 gives 86400 seconds
                        // and is clamped to 1.
                        var t = (3600 * hour + 60 * minute + second);

                        if (t >= MaxTotalSecond) return 1;
                        return t / MaxTotalSecond;
                    }
                }
                #endregion

                //=======================================================================================
                // ユーザ定義 プロテクト メソッド
                //=======================================================================================
                protected override void setFunctionList(bool updateSelect)
                {
                    // 現在の機能を引き継げるかどうか
                    if (Enum.TryParse(this.SelectedFunction, out EventFunc eid) && IsAssignedFunc(eid) && sd_.IsValidFunc(eid))
                    {
                        // The current function is kept when it parses as an EventFunc and both
                        // IsAssignedFunc and sd_.IsValidFunc accept it. Its lists are then rebuilt
                        // with updateSelect false, so the stored contents and times stay.
                        this.setContentsList(this.SelectedFunction, false);
                    }
                    else
                    {
                        // Otherwise "0" is written through the SelectedFunction setter. That
                        // stores it and then runs setContentsList with defaults, resetting
                        // contents and times.
                        this.SelectedFunction = "0";
                    }
                }
                /// <summary>
                /// 機能種別に応じてコンテンツ一覧と時刻の表示状態を設定する
                /// </summary>
                /// <param name="funcKind">機能種別</param>
                /// <param name="updateSelect">選択値を初期化するかどうか</param>
                protected override void setContentsList(string funcKind, bool updateSelect = true)
                {
                    // Preferred default selections. Only some functions set one, and funcDefault
                    // uses it only when it appears in the matching list.
                    string content1 = null;
                    string content2 = null;
                    string content3 = null;
                    string content4 = null;

                    // Every list is cleared first, so a function that does not use a list leaves
                    // it null.
                    this.content1List_ = null;
                    this.content2List_ = null;
                    this.content3List_ = null;
                    this.content4List_ = null;
                    this.modeList_ = null;
                    // A control-output list is attached only when ShareData.HasCOutList allows it
                    // for this function.
                    this.controlOutputList_ = EvSettingDataSource.ShareData.HasCOutList(funcKind, AppConst.NoItem) ? sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eControlOutputPatternIDListWithNon) : null;

                    // Both markers start hidden. RmPagePatternStart, ZoneVolumeReduce,
                    // RmControlOutput_Level and PowerOn show both start and end. BgmStart,
                    // BgmStop, ZoneVolumeAdjust and RmControlOutput_Pulse show only the start. Any
                    // other value, including EvFuncUnused, shows neither.
                    this.isStartVisible = Visibility.Hidden;
                    this.isEndVisible = Visibility.Hidden;

                    if (funcKind == AppConst.EvFuncUnused)
                    {
                    }
                    else if (funcKind == AppConst.EvFuncRmPagePatternStart)
                    {
                        this.content1List_ = sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eGeneralBroadcastPatternIDList);
                        this.isStartVisible = Visibility.Visible;
                        this.isEndVisible = Visibility.Visible;
                    }
                    else if (funcKind == AppConst.EvFuncBgmStart)
                    {
                        this.content1List_ = sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eBasePatternIDList);
                        this.isStartVisible = Visibility.Visible;
                    }
                    else if (funcKind == AppConst.EvFuncBgmStop)
                    {
                        this.isStartVisible = Visibility.Visible;
                    }
                    else if (funcKind == AppConst.EvFuncZoneVolumeReduce)
                    {
                        this.content1List_ = sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eZoneVolumeReduceValueList);
                        this.content2List_ = sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.ePatternKindList);
                        // The preferred first content takes effect only if this value appears in
                        // the reduce-value list.
                        content1 = AppConst.ZoneVolumeAdjustmentValue_10;
                        this.isStartVisible = Visibility.Visible;
                        this.isEndVisible = Visibility.Visible;

                    }
                    else if (funcKind == AppConst.EvFuncZoneVolumeAdjust)
                    {
                        this.content1List_ = sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eZoneVolumeAdjustmentValueList);
                        this.content2List_ = sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.ePatternKindList);
                        // "1" is preferred only if it appears in the adjustment list. Otherwise
                        // the first entry is used.
                        content1 = "1";
                        this.isStartVisible = Visibility.Visible;
                    }
                    else if (funcKind == AppConst.EvFuncRmControlOutput_Level)
                    {
                        this.content1List_ = sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eControlOutputPatternIDList);
                        this.isStartVisible = Visibility.Visible;
                        this.isEndVisible = Visibility.Visible;
                    }
                    else if (funcKind == AppConst.EvFuncRmControlOutput_Pulse)
                    {
                        this.content1List_ = sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eControlOutputPatternIDList);
                        this.isStartVisible = Visibility.Visible;
                    }
                    else if (funcKind == AppConst.EvFuncPowerOn)
                    {
                        this.isStartVisible = Visibility.Visible;
                        this.isEndVisible = Visibility.Visible;
                    }

                    if (updateSelect)
                    {
                        // The list notifications are raised before any selection is assigned, so
                        // bound lists already hold the new items when the values arrive.
                        this.RaisePropertyChanged("Content1List");
                        this.RaisePropertyChanged("Content2List");
                        this.RaisePropertyChanged("Content3List");
                        this.RaisePropertyChanged("Content4List");
                        this.RaisePropertyChanged("ControlOutputList");

                        // Returns the preferred value when it appears in the list's Item2 values.
                        // Otherwise it returns the list's first Item2, or DisableV when the list
                        // is null or empty. Example: for a list [("A","5"),("B","6")], preferred
                        // "1" gives "5", and a null list gives DisableV.
                        Func<ObservableCollection<Tuple<string, string>>, string, string> funcDefault = (list, select) =>
                        {
                            if ((select == null) || (list == null) || (!(list.Any(x => x.Item2 == select))))
                            {
                                select = list?.FirstOrDefault()?.Item2;
                                if (select == null)
                                { return AppConst.DisableV; }
                            }
                            return select;
                        };

                        //コンテンツの初期値を命令に合わせて見る仕様に変更する。
                        this.SelectedContent1 = funcDefault(content1List_, content1);
                        // These content setters store through setContentValue, which looks up
                        // attribute names for the current SelectedFunction. The function has
                        // already been stored when SelectedFunction's setter reaches this point,
                        // so the new function's columns are used.
                        this.SelectedContent2 = funcDefault(content2List_, content2);
                        this.SelectedContent3 = funcDefault(content3List_, content3);
                        this.SelectedContent4 = funcDefault(content4List_, content4);

                        // 制御出力パターンNoは一覧の先頭にする
                        this.SelectedControlOutput = ((this.controlOutputList_ != null) && (this.controlOutputList_.Count > 0)) ? this.controlOutputList_[0].Item2 : AppConst.NoItem;

                        // The start is reset first. The StartTime setter's check then compares it
                        // against the end time still stored.
                        this.StartTime = string.Format("{0:D2}:{1:D2}:{2:D2}", AppConst.StartTimeDefault_Hour, AppConst.StartTimeDefault_Minute, AppConst.StartTimeDefault_Second);
                        // The default end time is used when the end is visible or the function is
                        // unused. Other functions get NoItem, which the EndTime setter stores as
                        // the absent marker.
                        this.EndTime = ((isEndVisible == Visibility.Visible) ||
                                            (funcKind == AppConst.EvFuncUnused)) ?
                                        string.Format("{0:D2}:{1:D2}:{2:D2}", AppConst.EndTimeDefault_Hour, AppConst.EndTimeDefault_Minute, AppConst.EndTimeDefault_Second) :
                                        AppConst.NoItem;
                    }
                    else
                    {
                        // When values are kept, every binding is refreshed. The change hooks then
                        // run again for each non-empty list that has a selected value, with the
                        // false flag that the value-reset path does not pass.
                        allPropertyChanged();
                        //コンテンツの初期値を命令に合わせて見る仕様に変更する。
                        if ((this.Content1List != null) && (this.Content1List.Count > 0) && (!string.IsNullOrEmpty(this.SelectedContent1)))
                        {
                            this.onContent1Changed(this.SelectedContent1, false);
                        }
                        if ((this.Content2List != null) && (this.Content2List.Count > 0) && (!string.IsNullOrEmpty(this.SelectedContent2)))
                        {
                            this.onContent2Changed(this.SelectedContent2, false);
                        }
                        if ((this.Content3List != null) && (this.Content3List.Count > 0) && (!string.IsNullOrEmpty(this.SelectedContent3)))
                        {
                            this.onContent3Changed(this.SelectedContent3, false);
                        }
                        if ((this.Content4List != null) && (this.Content4List.Count > 0) && (!string.IsNullOrEmpty(this.SelectedContent4)))
                        {
                            this.onContent4Changed(this.SelectedContent4, false);
                        }
                    }
                }

                /// <summary>
                /// 現在の設定値を取得して、文字列で返却
                /// </summary>
                /// <param name="sig"></param>
                /// <returns></returns>
                protected override string getContentValue(EvSourceData.ColumnSig sig)
                {
                    // A missing program or entry reads as NoItem.
                    var dayProgram = VXT.Ins.DayProgramList[ID]?.DayProgramContent[ContentID];
                    if (dayProgram == null)
                    {
                        return AppConst.NoItem;
                    }
                    // ContentAttrName maps the current function and column to the model attributes
                    // shown in that column. No mapping gives NoItem.
                    var data = EvSourceData.ContentAttrName(this.SelectedFunction, sig);
                    if ((data == null) || !data.Any())
                    {
                        return AppConst.NoItem;
                    }

                    var rtn = string.Empty;
                    foreach (var one in data)
                    {
                        //else if SetValueと並び合わせる
                        string dStr = null;
                        // The values are joined with commas in the order of the attribute names.
                        // Example: names Data1 and Data2 holding 3 and 7 give "3,7". An unknown
                        // name makes the whole result NoItem.
                        switch (one)
                        {
                            case "Data1":
                                dStr = dayProgram.Data1.ToString();
                                break;
                            case "Data2":
                                dStr = dayProgram.Data2.ToString();
                                break;
                            case "Data3":
                                dStr = dayProgram.Data3.ToString();
                                break;
                            case "Data4":
                                dStr = dayProgram.Data4.ToString();
                                break;
                            case "ControlOutput":
                                dStr = dayProgram.COutPattern.ToString();
                                break;
                            default:
                                return AppConst.NoItem;
                        }
                        // Stops at the first missing or NoItem value. The parts already collected
                        // are still returned.
                        if ((dStr == null) || (dStr == AppConst.NoItem))
                        {
                            break;
                        }
                        rtn = rtn + dStr + ",";
                    }

                    // Only the trailing comma is trimmed. An empty result becomes NoItem.
                    return ((rtn != string.Empty) ? rtn.TrimEnd(',') : AppConst.NoItem);
                }

                /// <summary>
                /// 画面中で選択された値を取得して、各設定値に格納する
                /// </summary>
                /// <param name="sig"></param>
                /// <returns></returns>
                protected override bool setContentValue(EvSourceData.ColumnSig sig, string value)
                {
                    // Returns false, storing nothing, when the entry or the attribute mapping is
                    // missing.
                    if (VXT.Ins.DayProgramList[ID]?.DayProgramContent[ContentID] == null)
                    {
                        return false;
                    }

                    var data = EvSourceData.ContentAttrName(this.SelectedFunction, sig);
                    if ((data == null) || !data.Any())
                    {
                        return false;
                    }
                    // The value is split on commas and matched to the attribute names in order.
                    // Example: "3,7" with Data1 and Data2 stores 3 and 7. Extra parts are ignored.
                    var tmpValues = value.Split(',').GetEnumerator();
                    foreach (var one in data)
                    {
                        // A missing part is replaced by NoItem. Each part goes through
                        // Int16.Parse, so a part that is not a number throws out of this method.
                        object content = (tmpValues.MoveNext()) ? tmpValues.Current : AppConst.NoItem;
                        switch (one)
                        {
                            case "Data1":
                                VXT.Ins.DayProgramList[ID].DayProgramContent[ContentID].Data1 = Int16.Parse(content.ToString());
                                break;
                            case "Data2":
                                VXT.Ins.DayProgramList[ID].DayProgramContent[ContentID].Data2 = Int16.Parse(content.ToString());
                                break;
                            case "Data3":
                                VXT.Ins.DayProgramList[ID].DayProgramContent[ContentID].Data3 = Int16.Parse(content.ToString());
                                break;
                            case "Data4":
                                VXT.Ins.DayProgramList[ID].DayProgramContent[ContentID].Data4 = Int16.Parse(content.ToString());
                                break;
                            case "ControlOutput":
                                VXT.Ins.DayProgramList[ID].DayProgramContent[ContentID].COutPattern = Int16.Parse(content.ToString());
                                break;
                            default:
                                return false;
                        }
                    }

                    // True means every mapped attribute was assigned. Whether the value differs
                    // has already been checked by the caller.
                    return true;
                }

                //======================================================================
                // プライベート メソッド
                //======================================================================
                //開始・終了時刻のチェック
                public bool CheckInputTime()
                {
                    //入力された開始・終了時刻
                    string startTime_ = this.StartTime.Replace(":", "");
                    // Removing the colons leaves "HHMMSS". For two-digit fields, string order then
                    // equals time order. Example: end "09:59:59" against start "10:00:00" compares
                    // "095959" with "100000", so the result is false.
                    string endTime_ = this.EndTime.Replace(":", "");

                    //終了時刻が「なし」の場合は終了時刻が開始時刻を上回るので
                    //入力値チェックを行わない
                    if (isEndVisible == Visibility.Visible)
                    {
                        // The end must be strictly later, so equal start and end times fail. When
                        // the end is hidden the check always passes.
                        return (endTime_.CompareTo(startTime_) > 0);
                    }
                    return true;
                }

                private void allPropertyChanged()
                {
                    // Raises every bindable property of the row, inherited ones included.
                    // setContentsList uses it when the lists are rebuilt but the stored values are
                    // kept.
                    this.RaisePropertyChanged("FunctionList");

                    this.RaisePropertyChanged("Content1List");
                    this.RaisePropertyChanged("Content2List");
                    this.RaisePropertyChanged("Content3List");
                    this.RaisePropertyChanged("Content4List");
                    this.RaisePropertyChanged("ControlOutputList");

                    this.RaisePropertyChanged("SelectedFunction");
                    this.RaisePropertyChanged("SelectedFunctionName");

                    this.RaisePropertyChanged("SelectedContent1");
                    this.RaisePropertyChanged("SelectedContent2");
                    this.RaisePropertyChanged("SelectedContent3");
                    this.RaisePropertyChanged("SelectedContent4");

                    this.RaisePropertyChanged("SelectedControlOutput");

                    this.RaisePropertyChanged("StartTime");
                    this.RaisePropertyChanged("EndTime");

                    this.RaisePropertyChanged("StartTimePer");
                    this.RaisePropertyChanged("EndTimePer");

                    this.RaisePropertyChanged("isStartVisible");
                    this.RaisePropertyChanged("isEndVisible");
                }
            }
        }
    }
}
