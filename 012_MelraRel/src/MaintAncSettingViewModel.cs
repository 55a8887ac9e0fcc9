/*
 * Drives the ANC setting page. UpdateSettingFile builds one UnitDataVx per unit ID in the settings
 * XML, and each unit gets a single LineDataVx row that holds per-channel check flags and
 * visibility. Check changes call back through the unit's stateChangedCallback into this view
 * model, which re-raises the computed IsButtonEnable. The measure, max and min commands each
 * confirm with a dialog and call doAncMeasure with mode 1, 2 or 3. That method sends one parameter
 * set for each unit with a checked channel. After a mode-1 measurement it removes the measured
 * channels from XDocMan's unmeasured-channel sets and announces the change.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Windows;
using ResourceServiceLib;
using MelraRel.CommonCtrl;
using MelraRel.Remote;
using MelraRel.Remote.Control;
using MelraRel.Remote.Windows;
using static MelraRel.Remote.Data.CmdBuilder.AncMeasure;
using MelraRel.UtlPage;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel
{
    // メンテナンス設定画面
    public class MaintAncSettingViewModel : INotifyPropertyChanged
    {
        // フロントクリアするときはIsButtonEnableもクリアにしないとボタンの表示ができませんとか
        public event PropertyChangedEventHandler PropertyChanged;

        // RemoteConnectで接続したVX一覧が取れた
        public bool IsButtonEnable { get =>  UnitList.Any(x => x.Line?.IsAnyChecked ?? false); }

        /// <summary>
        /// The list is replaced only by clearing and refilling it, so bindings keep the same
        /// collection instance.
        /// </summary>
        public  ObservableCollection<UnitData>  UnitList  { get; private set; } = new ObservableCollection<UnitData>();

        public void UpdateSettingFile()
        {
            // One callback is shared by every unit, so any check change anywhere re-raises
            // IsButtonEnable, which is computed and has no notification of its own.
            Action postLotUpdate =() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsButtonEnable"));
            };

            // Unlike the reference view, there is no latch here, so each call rebuilds the units
            // and resets all check states.
            UnitList.Clear();
            if (XDocManMant.Instance.Xdoc != null)
            {
                var unitnodes = XDocManMant.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit")
                    .OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));
                
                foreach (XElement n in unitnodes)
                {
                    var unitId = n?.Attribute("ID")?.Value;
                    int iUnitId;
                    // The ID must parse as int because UnitDataVx calls int.Parse on it.
                    if (int.TryParse(unitId, out iUnitId))
                    {
                        UnitList.Add(new UnitDataVx(unitId, postLotUpdate));
                    }
                }
            }
            // Raised after the rebuild, since the new rows start with every visible channel
            // checked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsButtonEnable"));
        }

        // 切断ボタンが押された or リモートコントロール中に接続が切れたケース
        public void DisconnectedUpdate()
        {
            // Notification is raised only when units were actually removed.
            if (UnitList.Count > 0)
            {
                UnitList.Clear();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsButtonEnable"));
            }
        }

        // 言語切替
        public void LanguageChange()
        {
            // Each unit re-raises UnitName and its channel visibility, and each row re-raises its
            // check and visibility accessors.
            foreach (UnitData u in UnitList)
            {
                u.RaisePropertyChanged();
            }
        }

        // 計測
		public void DoMeasure()
        {
            // Without registered units the command returns before showing the confirmation dialog.
            if (UnitStateDataManager.Instance.RegistUnitList == null)
            {
                return;
            }
            // 「選択したチャンネルを測定し、測定結果に基づき調整を行います。」
            if (RemoteConfirmDialog.show(RemoteConst.RemoteWindowType.Anc_showConfirmMeasureDialog) != RemoteConst.ConfirmResult.Yes)
            {
                return;
            }
            // Mode 1 is the plain measurement; it is the only mode that also updates the
            // unmeasured-channel sets.
            doAncMeasure(1);
		}

        // 最大
		public void DoApplyMax()
        {
            if (UnitStateDataManager.Instance.RegistUnitList == null)
            {
                return;
            }
            // 「測定を行い、音圧レベルを測定をもとに自動調整します。」
            if (RemoteConfirmDialog.show(RemoteConst.RemoteWindowType.Anc_showConfirmApplyMaxLevelDialog) != RemoteConst.ConfirmResult.Yes)
            {
                return;
            }
            // Mode 2 is sent in each checked channel's slot for the max command.
            doAncMeasure(2);
		}

        // 最小
		public void DoApplyMin()
        {
            if (UnitStateDataManager.Instance.RegistUnitList == null)
            {
                return;
            }
            // 「測定を行い、音圧レベルを測定をもとに自動調整します。」
            if (RemoteConfirmDialog.show(RemoteConst.RemoteWindowType.Anc_showConfirmApplyMinLevelDialog) != RemoteConst.ConfirmResult.Yes)
            {
                return;
            }
            // Mode 3 is sent in each checked channel's slot for the min command.
            doAncMeasure(3);
		}

        // 「測定」「最大」「最小」ボタンの処理
        protected void doAncMeasure(ushort value)
        {
            // IsAnyChecked counts only channels that are both checked and visible. Because the
            // Where is lazy, it is evaluated again by Any and by the foreach.
            IEnumerable<UnitData> pickedUpList = UnitList.Where(x => x.Line.IsAnyChecked);
            if (pickedUpList.Any())
            {
                try
                {
                    RemoteControlANC control = new RemoteControlANC();
                    // One Param per picked unit goes into a single Measure call.
                    List<MelraRel.Remote.Data.CmdBuilder.AncMeasure.Param> pList = new List<MelraRel.Remote.Data.CmdBuilder.AncMeasure.Param>();
                    // チェックボタンの値を状態格納
                    foreach (UnitData u in pickedUpList)
                    {
                        LineData d = u.Line;
                        // Each of the four slots gets the mode value when that channel reads as
                        // checked, otherwise 0: in mode 2 with checks [true, false, true, false],
                        // Anc1 = 2, Anc2 = 0, Anc3 = 2, Anc4 = 0.
                        pList.Add(new MelraRel.Remote.Data.CmdBuilder.AncMeasure.Param
                        {
                            VxID = ushort.Parse(u.UnitID),
                            Anc1 = (d.IsChecked[0] == true) ? value : (ushort)0,
                            Anc2 = (d.IsChecked[1] == true) ? value : (ushort)0,
                            Anc3 = (d.IsChecked[2] == true) ? value : (ushort)0,
                            Anc4 = (d.IsChecked[3] == true) ? value : (ushort)0,
                        });
                    }
                    // 計測開始
                    control.Measure(pList);

                    // 計測コマンドが投げられた時は全てのマイクが計測扱いとなる為、未設定ANCチャンネルリストを適正化する
                    if (value == 1 /*計測*/)
                    {
                        // Slots Anc1 to Anc4 map to channel indexes 0 to 3. Only slots holding the
                        // mode value are removed, because unchecked slots hold 0. XDocMan then
                        // raises UnmeasuredAncCh so that views bound to it refresh.
                        foreach (Param p in pList)
                        {
                            // 未設定ANCチャンネルリストから計測した分を除外する
                            HashSet<int> list;
                            // The sets are keyed by the ushort unit ID; a unit with no entry, or a
                            // null set, is skipped.
                            if (XDocMan.Instance.UnmeasuredAncCh.TryGetValue(p.VxID, out list)
                                && list != null)
                            {
                                if (p.Anc1 == value)
                                {
                                    list.Remove(0);
                                }
                                if (p.Anc2 == value)
                                {
                                    list.Remove(1);
                                }
                                if (p.Anc3 == value)
                                {
                                    list.Remove(2);
                                }
                                if (p.Anc4 == value)
                                {
                                    list.Remove(3);
                                }
                            }
						}
                        // 反映
                        XDocMan.Instance.RaisePropertyChanged(nameof(XDocMan.UnmeasuredAncCh));
                    }
                }
                catch( Exception e )
                {
                    // The exception is unwrapped before logging, so the log and the message box
                    // carry the inner exception's message and stack trace.
                    e = App.GetInnerException(e);
                    Log.DetailLog.Write("Exception: " + e?.Message + "\n" + e?.StackTrace, new object[0]);
                    MessageBox.Show(e.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        // ユニットごとのデータ
        public abstract class UnitData : INotifyPropertyChanged
        {
            /// <summary>
            /// Invoked by NotifyStateChanged whenever a row's check state changes; it may be null.
            /// </summary>
            protected Action    stateChangedCallback_;

            //////////////////////////////////////////////////////////////////////
            // public

            // 行ごとのデータ
            public  ObservableCollection<LineData>  LineDataList  { get; set; } = new ObservableCollection<LineData>();

            // 行の初期化
            public abstract void CreateLineData();

            //////////////////////////////////////////////////////////////////////
            // protected

            // 行数
            protected abstract Visibility getChVisibility( int index );

            //////////////////////////////////////////////////////////////////////
            // event

            // プロパティ更新
            public event PropertyChangedEventHandler PropertyChanged;

            //////////////////////////////////////////////////////////////////////
            // プロパティ

            // ユニットID
            public string UnitID { get; set; }

            // ユニット名
            public string UnitName { get; set; }

            // 行データ　要素数は１なので。
            public LineData Line
            {
                get
                {
                    // Returns null when LineDataList is empty; UnitDataVx adds exactly one row in
                    // CreateLineData.
                    return LineDataList.FirstOrDefault();
                }
            }

            // Chのスプレッドシートの表示可能数
            public Accessor<Visibility>  IsChVisible  { get; private set; }

            //////////////////////////////////////////////////////////////////////
            // 関数

            // constructor
            public UnitData(string unitId, Action stateChangedCallback = null)
            {
                UnitID = unitId;
                stateChangedCallback_ = stateChangedCallback;
                // getChVisibility is virtual, so the delegate created here calls the subclass
                // override even though it is built in the base constructor.
                IsChVisible = new Accessor<Visibility>( getChVisibility, null, Visibility.Hidden );
            }

            public virtual void NotifyStateChanged()
            {
                // Does nothing when no callback was given.
                stateChangedCallback_?.Invoke();
            }

            // プロパティを更新
            public virtual void RaisePropertyChanged()
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UnitName"));

                // Re-raises channel visibility along with UnitName so bindings refresh after a
                // language switch.
                IsChVisible.RaisePropertyChanged();

                // 各行のプロパティを更新
                foreach (LineData d in LineDataList)
                {
                    d.RaisePropertyChanged();
                }
            }
        }  // UnitData

        // VXのユニットのデータ
        public class UnitDataVx : UnitData
        {
            //////////////////////////////////////////////////////////////////////
            // public

            // 行の初期化
            public override void CreateLineData()
            {
                // Clearing first keeps exactly one row even if CreateLineData runs again.
                LineDataList.Clear();
                // The single row has RowIndex 0 and holds all channels of the unit in its arrays.
                LineDataList.Add(new LineDataVx(this, 0));
            }

            //////////////////////////////////////////////////////////////////////
            // プロパティ

            // ANCセンサー情報
            public AncSensorManager AncMan { get; }

            //////////////////////////////////////////////////////////////////////
            // 関数

            // constructor
            public UnitDataVx(string unitId, Action stateChangedCallback = null) : base(unitId, stateChangedCallback)
            {
                // AncMan must be set before CreateLineData, because LineDataVx reads VxUnit.AncMan
                // in its constructor.
                AncMan = new AncSensorManager(XDocManMant.Instance) { UnitID = int.Parse(unitId) };
                // The display name is read from the settings document by UnitID.
                UnitName = XDocManMant.Instance.GetVxUnitName(UnitID, null, true);
                CreateLineData();
            }

            // 行数
            protected override Visibility getChVisibility( int index )
            {
                // Columns from AudioInputRangeStart to AudioInputRangeEnd inclusive are visible;
                // any index outside that range is hidden.
                if( index < AppConst.AudioInputRangeStart || AppConst.AudioInputRangeEnd < index )
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }  // UnitDataVx

        // ユニットごとの行のデータ
        public abstract class LineData : INotifyPropertyChanged
        {
            //////////////////////////////////////////////////////////////////////
            // protected

            // チェックボタンの状態
            protected abstract bool[]   isChecked_ { get; set; }

            // チェックボタンの表示状態
            protected abstract bool[]   isAncCh_ { get; set; }

            //////////////////////////////////////////////////////////////////////
            // event

            // プロパティ更新
            public event PropertyChangedEventHandler PropertyChanged;

            //////////////////////////////////////////////////////////////////////
            // プロパティ

            // 各チャンネルのチェック状態
            public Accessor<bool>  IsChecked  { get; private set; }

            // ANC入力に振り分けられているチャンネルかどうか
            public Accessor<Visibility>  IsVisible  { get; private set; }

            // トグルボタン　いずれかの状態がチェック状態
            public virtual bool IsAnyChecked
            {
                get
                {
                    // The loop runs over the raw array length but reads through IsChecked, so
                    // hidden channels never count: all flags true with every channel hidden gives
                    // false.
                    for (int i = 0; i < isChecked_.Length; ++i)
                    {
                        if (IsChecked[i])
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            // ユニットの親
            public UnitData  Unit  { get; private set; }

            // 行数(0始まり)
            public int  RowIndex  { get; private set; }

            //////////////////////////////////////////////////////////////////////
            // 関数

            // constructor
            public LineData(UnitData ud, int row)
            {
                // Unit is kept so that check changes can report back through
                // Unit.NotifyStateChanged.
                Unit = ud;
                RowIndex = row;
                // IsChecked reads through getChecked and writes through setChecked; IsVisible has
                // a getter only.
                IsChecked = new Accessor<bool>( getChecked, setChecked, true );
                IsVisible = new Accessor<Visibility>( getVisibility, null, Visibility.Hidden );
            }

            // スプレッドシート上部のトグル　全てのチェックを入れるorはずす”表示可能なもの”
            public virtual void DoCheckAll()
            {
                // Works on the raw flags, hidden channels included: if every flag is true, all are
                // cleared; otherwise all are set, so [true, true, false, true] becomes all true.
                bool nextCheck = !isChecked_.All(x => x);
                for (var index = 0; index < isChecked_.Length; ++index)
                {
                    isChecked_[index] = nextCheck;
                }
                IsChecked.RaisePropertyChanged();
                // Notifies once after the whole array changes, rather than once per channel.
                Unit.NotifyStateChanged();
            }

            // チェックボタンの状態を取得
            protected virtual bool getChecked(int index)
            {
                // A channel reads as checked only when its index is in range, it is visible, and
                // its raw flag is set.
                return (0 <= index && index < isChecked_.Length &&
                        IsVisible[index] == Visibility.Visible && isChecked_[index]);
            }

            // チェックボタンの状態を登録
            protected virtual bool setChecked(int index, bool state)
            {
                // The raw flag is written even for a hidden channel; an out-of-range index or an
                // unchanged value returns false and raises nothing.
                if (0 <= index && index < isChecked_.Length &&
                    isChecked_[index] != state)
                {
                    isChecked_[index] = state;
                    IsChecked.RaisePropertyChanged();
                    Unit.NotifyStateChanged();
                    return true;
                }
                return false;
            }
            
            // チェックボタンの表示状態を取得
            protected virtual Visibility getVisibility(int index)
            {
                // Hidden for indexes outside the array and for channels that AncMan did not report
                // as ANC channels.
                if (index < 0 ||
                    isAncCh_.Length <= index ||
                    !isAncCh_[index])
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }

            // プロパティを更新
            public virtual void RaisePropertyChanged()
            {
                // Re-raises both accessors without changing any state.
                IsChecked.RaisePropertyChanged();
                IsVisible.RaisePropertyChanged();
            }
        }  // LineData

        // VXのユニットのマイクの状態
        public class LineDataVx : LineData
        {
            //////////////////////////////////////////////////////////////////////
            // protected

            // 各チャンネルのチェック状態
            protected override bool[] isChecked_ { get; set; } = Enumerable.Repeat(true, AppConst.AudioInputCount).ToArray();

            // チェックボタンの表示状態
            protected override bool[] isAncCh_ { get; set; } = Enumerable.Repeat(false, AppConst.AudioInputCount).ToArray();

            //////////////////////////////////////////////////////////////////////
            // プロパティ

            // 親の参照を型キャスト
            public UnitDataVx VxUnit { get => Unit as UnitDataVx; }

            //////////////////////////////////////////////////////////////////////
            // 関数

            // constructor
            public LineDataVx(UnitData ud, int row) : base(ud, row)
            {
                // When no settings document is loaded, every isAncCh_ entry stays false, so all
                // channels are hidden and nothing reads as checked.
                if (XDocManMant.Instance.Xdoc != null)
                {
                    for( int i=0; i < isAncCh_.Length; ++i )
                    {
                        // VxUnit casts Unit to UnitDataVx, whose constructor has already set
                        // AncMan before it creates this row.
                        isAncCh_[i] = VxUnit.AncMan.IsAncChannelEnable(i);
                    }
                }
            }
        }  // LineDataVx
    }
}
