/*
 * Binding source for one system entry, identified by ID, that shows its name, its selectable
 * patterns and the selected pattern. Name and PatternList read the system record from the global
 * data store. While the record's detail data is not yet loaded, they either start a background
 * load or schedule a delayed recheck. Either path raises a change notification through the UI
 * dispatcher, which makes the binding call the getter again. Subclasses supply the pattern list
 * and the selected-pattern read and write through abstract members, and Reset drops the cached
 * list so everything is fetched again.
 */
using DataClass.vxp;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace MelraRel.CommonCtrl.Pattern
{
    public abstract class RlSystemData : INotifyPropertyChanged
    {
        /// <summary>
        /// データソース操作クラス
        /// </summary>
        protected IRlSystemDataSource ds_;

        /// <summary>
        /// コンボボックスリスト
        /// </summary>
        ObservableCollection<Tuple<string, short>> PatternList_;

        /// <summary>
        /// リング通信にてパターンを設定する
        /// </summary>
        protected abstract short RlPattern { get; set; }


        /// <summary>
        /// リング通信にてパターンを取得する
        /// </summary>
        protected abstract IEnumerable<Tuple<string, short>> GetRlPatternList
        {
            get;
        }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RlSystemData(ushort id, IRlSystemDataSource ds)
        {
            ID = id;
            ds_ = ds;
        }

        /// <summary>
        /// プロジェクトID
        /// </summary>
        public ushort ID { get; }


        /// <summary>
        /// VX-3000のプロジェクト名
        /// </summary>
        public string Name
        {
            get
            {
                // Becomes true only in the failure branch, so a missing system record does not
                // count as failed.
                var state = false;
                string ret = null;
                DataClass.vxp.df0002_System item = DataClass.VXP.Ins.Systems[ID];
                if (null != item)
                {
                    switch (item.IsVxd)
                    {
                        // VXD読み込み前の場合
                        case DataClass.vxp.df0002_System.VxdState.Still:
                            // Starts the load and posts the Name notification through the UI
                            // dispatcher, so the binding re-reads Name on the UI thread once
                            // loading ends.
                            item.VxdDelayLoad(x =>
                            {
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    RaisePropertyChanged(nameof(Name));
                                }));
                            }, ThreadPriority.BelowNormal);
                            ret = Resources.UiCombine_VXDGetting; // VXD取得中
                            break;
                        // VXD読込中の場合
                        case DataClass.vxp.df0002_System.VxdState.Loading:
                            // Polls: after one second the Name notification makes the binding call
                            // this getter again, which schedules another wait while the state is
                            // still Loading.
                            _ = Task.Run(async () =>
                              {
                                  // 一定時間待機後に再度プロパティ変更を通知する
                                  await Task.Delay(1000);

                                  await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                  {
                                      RaisePropertyChanged(nameof(Name));
                                  }));

                              });
                            ret = Resources.UiCombine_VXDGetting; // VXD取得中
                            break;
                        // VXD読込完了の場合
                        case DataClass.vxp.df0002_System.VxdState.Loaded:
                            // If Vxd or its preset is missing, ret stays null and an empty string
                            // is returned.
                            ret = item.Vxd?.SystemPreset?.SystemName;
                            break;
                        // VXD読込み失敗の場合
                        default:
                            // Covers every state other than Still, Loading and Loaded.
                            ret = Resources.UiCombine_VXDGettingError; // VXD取得エラー
                            state = true;
                            break;
                    }
                }
                // Notifies IsLoadFailed only when its value actually changes, so repeated reads of
                // Name do not flood bindings.
                if (state != IsLoadFailed)
                {
                    IsLoadFailed = state;
                    RaisePropertyChanged(nameof(IsLoadFailed));
                }
                return ret ?? string.Empty;
            }
        }


        /// <summary>
        /// コンボボックスで選択したインデックスを取得/設定する
        /// </summary>
        public short IsSelectedPattern
        {
            // Each read goes straight to the subclass's RlPattern; nothing is cached here.
            get { return RlPattern; }
            // The notification fires on every set, even when the value is unchanged.
            set { RlPattern = value; RaisePropertyChanged(nameof(IsSelectedPattern)); }
        }


        /// <summary>
        /// パターン番号2バイト、パターン表示テキスト
        /// </summary>
        public ObservableCollection<Tuple<string, short>> PatternList
        {
            get
            {
                // The list is built once and cached. Until loading completes, this getter returns
                // null and only arranges the load or retry notification.
                if (null == PatternList_)
                {
                    DataClass.vxp.df0002_System item = DataClass.VXP.Ins.Systems[ID];
                    if (null != item)
                    {
                        switch (item.IsVxd)
                        {
                            // VXD読み込み前の場合
                            case DataClass.vxp.df0002_System.VxdState.Still:
                                item.VxdDelayLoad(x =>
                                {
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        RaisePropertyChanged(nameof(PatternList));
                                    }));
                                }, ThreadPriority.BelowNormal);
                                break;
                            // VXD読込中の場合
                            case DataClass.vxp.df0002_System.VxdState.Loading:
                                _ = Task.Run(async () =>
                                  {
                                      // 一定時間待機後に再度プロパティ変更を通知する
                                      await Task.Delay(1000);

                                      await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                      {
                                          RaisePropertyChanged(nameof(PatternList));
                                      }));

                                  });
                                break;
                            // VXD読込完了の場合
                            case DataClass.vxp.df0002_System.VxdState.Loaded:

                                // If the subclass returns null, the list holds only the leading
                                // "none" entry.
                                PatternList_ = new ObservableCollection<Tuple<string, short>>(GetRlPatternList ?? Enumerable.Empty<Tuple<string, short>>());

                                // Index 0 is always the "none" entry with the value
                                // DataConst.NoItem, so list positions are one ahead of the
                                // subclass's items.
                                PatternList_.Insert(0, new Tuple<string, short>(Resources.UiCommon_None, (short)DataClass.DataConst.NoItem));

                                // Lets the combo box reselect the current pattern now that the
                                // items it matches against exist.
                                RaisePropertyChanged(nameof(IsSelectedPattern));
                                break;
                            // VXD読込み失敗の場合
                            default:
                                // On failure nothing is cached, so each read returns null and
                                // repeats the state check.
                                break;
                        }
                    }
                }

                return PatternList_;
            }
        }


        /// <summary>
        /// Vxd情報が読込めた場合はfalse、読込めなかった場合はtrueを返す
        /// </summary>
        public bool IsLoadFailed { get; set; }


        /// <summary>
        /// プロパティ変更通知を呼ぶ
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// リセットメソッド
        /// </summary>
        public void Reset()
        {
            // Dropping the cache makes the next PatternList read rebuild from current data, and
            // the notifications trigger that read straight away.
            PatternList_ = null;
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(PatternList));
            RaisePropertyChanged(nameof(IsLoadFailed));
        }

        /// <summary>
        /// Property変更通知
        /// </summary>
        /// <param name="property">プロパティ名</param>
        public void RaisePropertyChanged(string property)
        {
            // Raised on the calling thread; the asynchronous paths above post through the
            // dispatcher before calling this.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
