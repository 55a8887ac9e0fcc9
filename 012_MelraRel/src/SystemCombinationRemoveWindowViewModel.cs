/*
 * Supplies the list of systems shown in the system-combination removal window, together with the
 * VXD delete flag. Each SystemInfo works out its display text on every read of Info. That text
 * comes from the system preset name, the loaded VXD system name, or a loading or error text. While
 * the VXD is not loaded, Info starts or waits for the load. It then raises its own change
 * notification on the UI dispatcher, so the binding reads it again. Info also keeps IsLoadFailed
 * in step with the load state.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using System.Windows;
using ResourceServiceLib.Properties;

namespace MelraRel
{
    public class SystemCombinationRemoveWindowViewModel
	{
		public SystemCombinationRemoveWindowViewModel()
		{
			// One entry per system, ordered by ID, all unchecked.
			Systems = new ObservableCollection<SystemInfo>(from x in DataClass.VXP.Ins.Systems.Values
														   orderby x.ID
														   select new SystemInfo(x.ID));

            IsVxdDelete = false;
        }

		/// <summary>システムリスト</summary>
        public ObservableCollection<SystemInfo> Systems { get; }
        /// <summary>VXD削除チェックオフ 初期化時はfalse</summary>
        public bool IsVxdDelete { get; set; }

        #region クラス SystemInfo --------------------------------------------------
        /// <summary>
        /// Row item for one system; its text is not cached and is recomputed whenever the binding
        /// reads Info.
        /// </summary>
        public class SystemInfo : INotifyPropertyChanged
        {
            /// <summary>コンストラクター</summary>
            public SystemInfo(ushort id)
            {
                ID = id;
                IsChecked = false;
            }

            /// <summary>ID</summary>
            public ushort ID { get; }
            /// <summary>チェックオン オフ</summary>
            public bool IsChecked { get; set; }

            /// <summary>システム名</summary>
            public string Info
            {
                get
                {
                    var vxp = DataClass.VXP.Ins.Systems[ID];
                    if (vxp == null)
                    {
                        return string.Empty;
                    }
                    var ret_fail = false;
                    string ret_str = null;
                    // When the preset's most recent system is this one, the preset name is used
                    // and the VXD state is not consulted.
                    if (DataClass.VXP.Ins?.SystemPreset?.Recent == ID)
                    {// SyetemPresetの２ヶ所のシステムIDが同じか      // 同じなら、システムプリセット名をシステム名とする
                        ret_str = XDocMan.Instance.XSystemPreset()?.Attribute("Name")?.Value;
                    }
                    else
                    {
                        switch (vxp.IsVxd)
                        {
                            case DataClass.vxp.df0002_System.VxdState.Still:
                                // Starts a background load at below-normal priority. On
                                // completion, Info is re-raised on the UI thread so the loaded
                                // name replaces the placeholder.
                                vxp.VxdDelayLoad(x =>
                                {//ロードジ完了時
                                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        RaisePropertyChanged("Info");
                                    }));
                                }, ThreadPriority.BelowNormal);
                                ret_str = Resources.UiCombine_VXDGetting;
                                break;
                            case DataClass.vxp.df0002_System.VxdState.Loading:
                                // While another load is running, Info is re-raised after one
                                // second. That re-enters this getter, so the check repeats every
                                // second until the state changes.
                                Task.Run(async () =>
                                {
                                    await Task.Delay(1000);
                                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        RaisePropertyChanged("Info");
                                    }));
                                });
                                ret_str = Resources.UiCombine_VXDGetting;
                                break;
                            case DataClass.vxp.df0002_System.VxdState.Loaded:
                                // This can be null if the loaded VXD has no preset, giving only
                                // the suffix below.
                                ret_str = vxp.Vxd?.SystemPreset?.SystemName;
                                break;
                            // Failed and any unknown state both show the error text and flag the
                            // failure.
                            case DataClass.vxp.df0002_System.VxdState.Failed:
                            default:
                                ret_str = Resources.UiCombine_VXDGettingError;
                                ret_fail = true;
                                break;
                        }
                    }
                    // Notifies only on an actual change, so repeated reads do not keep re-raising
                    // IsLoadFailed.
                    if (ret_fail != IsLoadFailed)
                    {
                        IsLoadFailed = ret_fail;
                        RaisePropertyChanged("IsLoadFailed");
                    }

					// For example, name "A" for system 3 gives "A(" + SystemNo text + "3)".
					return $"{ret_str}({Resources.UiCombine_SystemNo}{ID})";
                }
            }
            /// <summary>VXD読み込み失敗</summary>
            public bool IsLoadFailed { get; set; }

			#region 変化通知イベント
			public event PropertyChangedEventHandler PropertyChanged;
            public void RaisePropertyChanged(string property)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            }
            #endregion

        }
        #endregion
    }
}
