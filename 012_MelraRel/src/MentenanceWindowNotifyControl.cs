/*
 * Links one maintenance page to the context. It passes on only the data types the page registered:
 * the setting-file result goes to updateSettingFile and other types go to changeData. It also
 * passes on ApplicationContext changes. It tracks the page's visibility: on show it requests the
 * registered non-setting-file types once with isShow true, then a DispatcherTimer repeats the
 * request with false at the polling interval. On hide it stops the timer. Finish must be called
 * when the page is dropped, to stop the timer and unhook the visibility handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace MelraRel
{
    /// <summary>
    /// メンテナンス画面の各ページへの通知制御（MentenanceContext.Regist で1ページに1件）
    /// </summary>
    public class MentenanceWindowNotifyControl
    {
        /// <summary>
        /// 通知を受けるページが実装するインターフェース
        /// </summary>
        public interface IChangeData
        {
            /// <summary>設定ファイル取得結果（true:取得済み）</summary>
            void updateSettingFile(bool isGet);
            /// <summary>リモート取得データ</summary>
            void changeData(RemoteDataControl.DataType type, object data);
            void changeLanguage();
            void changeVisible(bool isVisible);
            void ApplicationContextPropertyChanged(string property);
        }

        private UIElement _mentenanceWindow;
        private IChangeData _iChangeData;
        private List<RemoteDataControl.DataType> _displayDataTypeList;

        /// <summary>
        /// 表示中の定期取得タイマー
        /// </summary>
        private DispatcherTimer _timer;

        public MentenanceWindowNotifyControl(UIElement mentenanceWindow, IChangeData iChangeData, List<RemoteDataControl.DataType> displayDataTypeList)
        {
            _mentenanceWindow = mentenanceWindow;
            _iChangeData = iChangeData;
            // A null list becomes empty, so IsDisplayDataType is false for every type and request
            // sends nothing.
            _displayDataTypeList = displayDataTypeList ?? new List<RemoteDataControl.DataType>();

            // Without a window there is no visibility tracking, so the timer never starts.
            if (_mentenanceWindow != null)
            {
                _mentenanceWindow.IsVisibleChanged += mentenanceWindow_IsVisibleChanged;
            }
        }

        public bool IsMatch(UIElement mentenanceWindow, IChangeData iChangeData)
        {
            // Compares both references, so a match needs the same window object and the same
            // receiver object.
            return (_mentenanceWindow == mentenanceWindow) && (_iChangeData == iChangeData);
        }

        /// <summary>
        /// 指定種別を表示するページか
        /// </summary>
        public bool IsDisplayDataType(RemoteDataControl.DataType type)
        {
            return _displayDataTypeList.Contains(type);
        }

        /// <summary>
        /// 取得データをページへ通知（表示種別に無いものは通知しない）
        /// </summary>
        public void notify(RemoteDataControl.DataType type, object data)
        {
            if (!IsDisplayDataType(type))
            {
                return;
            }

            if (type == RemoteDataControl.DataType.eSettinfFile)
            {
                // Only a boxed eRemoteResult equal to Success counts as obtained. Null or any
                // other object gives false.
                _iChangeData.updateSettingFile((data is Remote.Windows.RemoteConst.eRemoteResult result) && (result == Remote.Windows.RemoteConst.eRemoteResult.Success));
            }
            else
            {
                _iChangeData.changeData(type, data);
            }
        }

        /// <summary>
        /// ApplicationContextの変更をページへ通知（名前が空なら言語切替）
        /// </summary>
        public void ApplicationContextPropertyChanged(string propertyName)
        {
            // A null or empty name means a language change: changeLanguage runs first, and the
            // page still receives ApplicationContextPropertyChanged with that name.
            if (string.IsNullOrEmpty(propertyName))
            {
                _iChangeData.changeLanguage();
            }
            _iChangeData.ApplicationContextPropertyChanged(propertyName);
        }

        public void Finish()
        {
            stopTimer();
            if (_mentenanceWindow != null)
            {
                _mentenanceWindow.IsVisibleChanged -= mentenanceWindow_IsVisibleChanged;
            }
        }

        private void mentenanceWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isVisible = (bool)e.NewValue;
            _iChangeData.changeVisible(isVisible);

            // 表示時に一度ダイアログ付きで取得し（機材状態は他機器の構成取得と監視もここで始める）、
            // 表示中だけ、表示種別（設定ファイル以外）を定期的に取得する
            if (isVisible)
            {
                request(true);
                startTimer();
            }
            else
            {
                stopTimer();
            }
        }

        private void startTimer()
        {
            // Stops any earlier timer first, so repeated show events never leave two timers
            // polling.
            stopTimer();
            _timer = new DispatcherTimer();
            // The interval is read at each start, so a changed setting takes effect the next time
            // the page is shown.
            _timer.Interval = TimeSpan.FromMilliseconds(PcDataSetting.Instance.RemoteReceivePollingInterval);
            _timer.Tick += (s, e) => request(false);
            _timer.Start();
        }

        /// <summary>
        /// 接続中なら、表示種別（設定ファイル以外）の取得を要求する
        /// </summary>
        private void request(bool isShow)
        {
            // When not connected nothing is sent, but the timer keeps ticking, so polling resumes
            // once a connection exists.
            if (MentenanceContext.Instance.ConnectUnitSetting == null)
            {
                return;
            }
            foreach (var type in _displayDataTypeList)
            {
                if (type != RemoteDataControl.DataType.eSettinfFile)
                {
                    // 同じ種別が待ち行列にあれば実行側で捨てられる
                    new RemoteDataControl(type, null).get(isShow);
                }
            }
        }

        private void stopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                // Set to null so a later stopTimer call does nothing.
                _timer = null;
            }
        }
    }
}
