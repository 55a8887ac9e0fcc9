/*
 * Wraps a WPF MediaElement as a play/stop control that binds to itself. Open sets the Source, Play
 * and Stop drive the element, and IsPlaying depends on both the private isPlaying flag and a
 * non-null Source. The element raises no change notice while playing, so a DispatcherTimer runs
 * from Play to Stop and re-announces Position about 29 times a second. Routed command handlers
 * enable Play from IsPlayButtonEnable and Stop from IsPlaying, and the media events refresh
 * Maximum or reset state on end or failure. Each instance subscribes to the static Man's stop
 * event in its constructor and removes itself in Dispose.
 */
using Helper;
using ResourceServiceLib;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace MelraRel
{
    /// <summary>
    /// MediaPlayer.xaml の相互作用ロジック
    /// </summary>
    public partial class MediaPlayer : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region transfer to MediaPlayerViewModel
        // Mediaファイルの再生状態を表します。
        private bool isPlaying;
        // MediaElement.Positionの移動を扱うタイマーです。
        private DispatcherTimer timer;

        #endregion
        /// <summary>
        /// Raised with this player as its argument when the play command runs, before Play is
        /// attempted, so handlers see the player in its prior state. It fires even when no Source
        /// is set and Play then does nothing.
        /// </summary>
        public event Action<MediaPlayer> PlayCmdExecutedHandler;

        #region DependencyProperty

        /// <summary>
        /// When true, the play command stays enabled even with no media open, but Play itself still
        /// does nothing until a Source is set.
        /// </summary>
        public bool AlwaysPlaytable
        {
            get; set;
        }

        #endregion

        /// <summary>
        /// 再生可能かどうか
        /// </summary>
        public bool IsPlayButtonEnable
        {
            get { return AlwaysPlaytable || IsPlaytable; }
        }

        /// <summary>
        /// Mediaが開かれて再生可能かどうか
        /// </summary>
        public bool IsPlaytable
        {
            // A player counts as playable as soon as Source is set, before MediaOpened. Clearing
            // Source is what makes IsPlaying and Maximum fall back.
            get { return mediaElement.Source != null; }
        }

        /// <summary>
        /// 再生中かどうか
        /// </summary>
        public bool IsPlaying
        {
            // Because Source is also required, IsPlaying turns false as soon as Source is cleared,
            // even while the flag is still true.
            get { return IsPlaytable && isPlaying; }
        }

        /// <summary>
        /// One manager is shared by every instance. Each constructor subscribes CloseEvent to its
        /// mediaPlayerStop_ event, so raising that event closes every player not yet disposed.
        /// </summary>
        public static MediaPlayerManager Man { get; } = new MediaPlayerManager();

        /// <summary>
        /// Mediaファイルの再生位置
        /// </summary>
        public double Position
        {
            get { return mediaElement.Position.TotalMilliseconds; }
            // Only whole milliseconds are kept, so 1500.9 becomes a 1500 ms TimeSpan.
            // CallerMemberName makes the notice name "Position".
            set { mediaElement.Position = new TimeSpan(0, 0, 0, 0, (int)value); RaisePropertyChanged(); }
        }

        /// <summary>
        /// Mediaファイルの総再生時間
        /// </summary>
        public double Maximum
        {
            get
            {
                // Returns 0 with no Source, and also while NaturalDuration has no TimeSpan yet, as
                // before the media has opened. The MediaOpened handler raises Maximum again once
                // the length is known.
                if (!IsPlaytable) return 0.0;
                var duration = mediaElement.NaturalDuration;
                if (duration.HasTimeSpan)
                {
                    return duration.TimeSpan.TotalMilliseconds;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// MediaPlayerクラスのインスタンスを初期化します。
        /// </summary>
        public MediaPlayer()
        {
            // XAMLを初期化します。
            this.InitializeComponent();

            // XAML bindings resolve against this control's own properties, such as Position,
            // Maximum and IsPlaying.
            this.DataContext = this;

            // Paired with the removal in Dispose. Until then the static manager holds this
            // instance through the handler.
            Man.mediaPlayerStop_ += CloseEvent;
            #region transfer to MediaPlayerViewModel
            // MediaElement.Positionの移動を扱うタイマーです。
            // 
            // MediaElementはMedia再生中にPropertyChangedイベントを生成しないので、
            // TimeSpanのSlider用プロパティは動かせないため。
            // 代わりにDispatcherTimerを使います。
            this.timer = new DispatcherTimer();
            // A 34 ms interval gives about 29 Position notices per second (1000 / 34), and only
            // while the timer runs between Play and Stop.
            this.timer.Interval = TimeSpan.FromMilliseconds(34);
            // 一定間隔で動かすメソッドを指定し、
            // PropertyChangedイベントの処理を動かす
            this.timer.Tick += (sender, e) => RaisePropertyChanged("Position");
            #endregion
        }


        protected void CloseEvent(bool wait)
        {
            Close(wait);
        }

        /// <summary>
        /// Mediaファイルを開いて再生準備をします。
        /// </summary>
        public void Open(Uri path)
        {
            // Mediaファイルを停止状態にします。
            this.Stop();
            // Mediaファイルを設定します。
            this.mediaElement.Source = path;
        }

        /// <summary>
        /// Mediaファイルの再生を行います。
        /// </summary>
        public void Play()
        {
            // 再生可能かどうか調べます。
            if (this.IsPlaytable)
            {
                #region transfer to MediaPlayerViewModel
                // Started together with playback so that Position updates begin with the media.
                // Stop and the failure handler stop it again.
                this.timer.Start();
                #endregion
                //Mediaファイルの再生状態を再生にします。
                this.mediaElement.Play();
                // 再生中であることを表すフラグをたてます。
                this.isPlaying = true;
                // 再生状態を変更したことを知らせるイベントを発生させます。
                this.RaisePropertyChanged("IsPlaying");
            }
        }

        /// <summary>
        /// Mediaファイルの再生を停止します。
        /// </summary>
        public void Stop()
        {
            // 再生中かどうか調べます。
            if (this.IsPlaying)
            {
                #region transfer to MediaPlayerViewModel
                this.timer.Stop();
                #endregion
                //Mediaファイルを停止状態にします。
                this.mediaElement.Stop();
                // 停止中であることを表すフラグをたてます。
                this.isPlaying = false;
                // 再生状態を変更したことを知らせるイベントを発生させます。
                this.RaisePropertyChanged("Position");
                // 再生状態を変更したことを知らせるイベントを発生させます。
                this.RaisePropertyChanged("IsPlaying");
            }
        }

        /// <summary>
        /// Mediaファイルを閉じ、Mediaファイルが保持するリソースを破棄します。
        /// </summary>
        public void Close(bool wait=false)
        {
            // Mediaファイルを停止状態にします。
            this.Stop();

            // Mediaファイルを開いていれば
            if (this.mediaElement.Source != null || this.mediaElement.Clock != null)
            {
                // Mediaファイルを閉じます。
                this.mediaElement.Source = null;
                // Clearing Clock as well covers a player driven by a media clock instead of
                // Source. Either one being set makes this block run.
                this.mediaElement.Clock = null;
                //余韻を残したい時にはブロッキング=trueで
                if (wait)
                {
                    // Blocks the calling thread for 5000 ms after the media is released, and only
                    // when wait is true.
                    System.Threading.Thread.Sleep(5 * 1000);
                }

            }
        }

        #region 処理
        /// <summary>
        /// 再生コマンドを実行したときの処理
        /// </summary>
        private void PlayCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            PlayCmdExecutedHandler?.Invoke(this);
            // Mediaファイルの再生を行います。
            this.Play();
        }

        /// <summary>
        /// 停止コマンドを実行したときの処理
        /// </summary>
        private void StopCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Mediaファイルの再生を停止します。
            this.Stop();
        }

        /// <summary>
        /// 再生コマンドを実行できるかどうか調べるときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // IsPlayの値を再生コマンドを実行できるかどうかに設定します。
            e.CanExecute = this.IsPlayButtonEnable;
        }

        /// <summary>
        /// 停止コマンドを実行できるかどうか調べるときの処理
        /// </summary>
        private void StopCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // IsPlayingの値が再生中であれば停止コマンドを実行できるかどうか調べます。
            e.CanExecute = this.IsPlaying;
        }

        /// <summary>
        /// mediaElement.MediaOpenedイベントの処理
        /// </summary>
        private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            #region transfer to MediaPlayerViewModel
            //一旦アクティブにした際、曲長を変更するには常設ボタン状態の更新が必要
            RaisePropertyChanged("IsPlayButtonEnable");
            //曲長を変更するにはスライダーの更新が必要
            RaisePropertyChanged("Maximum");
            #endregion

        }

        /// <summary>
        /// mediaElement.MediaEndedイベントの処理
        /// </summary>
        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Positionの値が終了時間に達していれば先頭に戻ります。
            this.RaisePropertyChanged("Position");
            // Mediaファイルの再生を停止します。
            this.Stop();

        }

        /// <summary>
        /// mediaElement.MediaFailedイベントの処理
        /// </summary>
        private void mediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {

            // Mediaファイルの再生状態を再生をやめます。
            this.mediaElement.Source = null;

            #region transfer to MediaPlayerViewModel
            //Mediaファイルを停止状態にします。
            this.timer.Stop();
            // Source was cleared above, so IsPlaying is already false and Stop() would skip every
            // step. The timer, the element and the flag are therefore reset here directly.
            this.mediaElement.Stop();
            //再生状態をフォールスにして表示を切り替えます。
            this.isPlaying = false;

            this.RaisePropertyChanged("IsPlaying");

            // The exception's message is appended after a blank line only in debug mode. Otherwise
            // the user sees the resource message alone.
            string message = ResourceServiceLib.Properties.Resources.MsgEvFilePlayError;
            if (PcDataSetting.Instance.DebugMode)
                message = message + "\n\n" + e.ErrorException.Message;
            MessageBox.Show(message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
            #endregion
        }
        #endregion

        #region プロパティ

        #region INotifyPropertyChanged メンバ

        /// <summary>
        /// プロパティの変更通知に使用するイベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChangedイベントを発行する
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            //変更通知イベントを発行する
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion
        #region IDisposable Support
        /// <summary>
        /// Makes repeated Dispose calls no-ops, so the handler is removed from Man only once.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Man.mediaPlayerStop_ -= CloseEvent;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

    }


}
