/*
 * Coordinates the maintenance window's remote-device work through one shared instance. It holds
 * the selected and connected unit settings, raises PropertyChanged for the connect-button flag,
 * and forwards ApplicationContext property changes to the registered page controls. A nested
 * executor runs queued data commands one at a time on a background task. A nested manager polls
 * the registered units' config data on a one-shot timer that rearms after each round. Init must
 * run before Regist, FindControl or Finish because it creates the control list, and it must run
 * again after Finish to recreate the executor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using MelraRel.Remote;

namespace MelraRel
{
    public class MentenanceContext : INotifyPropertyChanged
    {
        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        private static MentenanceContext instance = new MentenanceContext();
        public static MentenanceContext Instance => instance;

        /// <summary>
        /// ウィンドウイベント制御情報
        /// </summary>
        List<MentenanceWindowNotifyControl> _windwoEventNotifyControl;

        /// <summary>
        /// リモートコマンド実行
        /// </summary>
        RemoteDataCmdExecutor _RemoteDataCmdExecutor;

        /// <summary>
        /// リモート機器の宛先(一覧選択中)
        /// </summary>
        private Remote.Unit.RemoteUnitSetting _remoteSelectUnitSetting;

        /// <summary>
        /// リモート機器の宛先(接続中)
        /// </summary>
        private Remote.Unit.RemoteUnitSetting _remoteConnectUnitSetting;

        /// <summary>
        /// 接続中(True)
        /// </summary>
        private bool _isConnecting = false;

        /// <summary>
        /// ApplicationContextの変更通知先
        /// </summary>
        private PropertyChangedEventHandler _applicationContextHandler;

        /// <summary>
        /// Keeps the units whose config data is polled. Add registers units, Start turns polling
        /// on, each timer tick refreshes every unit's CurrentConfigData, Set copies the results
        /// out, and Init stops polling, disconnects and forgets all units.
        /// </summary>
        public class ConfigTargetRetemoUnitManager
        {
            /// <summary>
            /// 監視対象の機器一覧
            /// </summary>
            public List<ConfigTargetRetemoUnit> ConfigTargetRemoteUnits = new List<ConfigTargetRetemoUnit>();

            /// <summary>
            /// 状態監視を行うかどうか / True
            /// </summary>
            public bool IsWatch{ get; set; }

            /// <summary>
            /// 監視用タイマー
            /// </summary>
            public System.Timers.Timer Timer { get; set; }

            /// <summary>
            /// 監視対象を登録
            /// </summary>
            /// <param name="configData"></param>
            public void Add(Remote.Unit.RemoteUnit remoteUnit, Remote.Unit.RemoteUnit.SystemData.ConfigData configData)
            {
                // The list itself is the lock object, shared with Init and the tick's snapshot.
                // Add does not check for duplicates, so a unit added twice is fetched twice per
                // round.
                lock (ConfigTargetRemoteUnits)
                {
                    var work = new ConfigTargetRetemoUnit()
                    {
                        RemoteUnit = remoteUnit,
                        CurrentConfigData = configData
                    };
                    ConfigTargetRemoteUnits.Add(work);
                }
            }

            /// <summary>
            /// 初期化（終了処理用）
            /// </summary>
            public void Init()
            {
                // 監視停止
                stopTimer();

                // Cleared after the timer stops, so a round already running skips its remaining
                // fetches, and its closing startTimer call does not rearm.
                this.IsWatch = false;
                
                // ConfigTargetRemoteUnitを切断/Clear
                lock (ConfigTargetRemoteUnits)
                {
                    // Only units that report a live connection are disconnected before the list is
                    // emptied.
                    foreach (var item in ConfigTargetRemoteUnits)
                    {
                        if (item.RemoteUnit.IsConnect)
                        {
                            item.RemoteUnit.disconnect();
                        }
                    }
                    ConfigTargetRemoteUnits.Clear();
                }
            }


            /// <summary>
            /// 監視動作のスタート
            /// </summary>
            public void Start()
            {
                // Must be set before startTimer, which does nothing while IsWatch is false.
                this.IsWatch = true;
                startTimer();
            }

            /// <summary>
            /// 監視タイマーのスタート
            /// </summary>
            private void startTimer()
            {
                if (this.IsWatch)
                {
                    // Stopping first means a restart never leaves two timers firing.
                    stopTimer();
                    Timer = new System.Timers.Timer();
                    Timer.Elapsed += new System.Timers.ElapsedEventHandler(OnElapsed_TimersTimer);
                    Timer.Interval = PcDataSetting.Instance.RemoteReceivePollingInterval;
                    // One-shot timer: OnElapsed rearms it at the end, so the interval counts from
                    // the end of each round and rounds never overlap.
                    Timer.AutoReset = false;
                    Timer.Start();
                }
            }

            /// <summary>
            /// ConfigDataを埋めます。
            /// </summary>
            /// <param name="systemData"></param>
            public void Set(Remote.Unit.RemoteUnit.SystemData systemData)
            {
                // Each unit's latest CurrentConfigData is written into systemData.Config at the
                // index derived from its Id. If two units share an Id, the later one in the list
                // wins.
                foreach (var item in this.ConfigTargetRemoteUnits)
                {
                    systemData.Config[XDocMan.StringToInt(item.RemoteUnit.RemoteUnitSetting.Id, int.MaxValue)] = item.CurrentConfigData;
                }
            }

            /// <summary>
            /// 監視タイマーのストップ
            /// </summary>
            private void stopTimer()
            {
                // The null check lets stopTimer be called repeatedly, from startTimer and from
                // Init, without error.
                if (Timer != null)
                {
                    Timer.Stop();
                    Timer.Dispose();
                    Timer = null;
                }
            }

            /// <summary>
            /// ConfigTargetRemoteUnit情報を取得します。
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void OnElapsed_TimersTimer(object sender, System.Timers.ElapsedEventArgs e)
            {
                // Without a main connection, polling is shut down entirely. Returning before
                // startTimer keeps it off until Start is called again.
                if (ApplicationContext.Instance.ConnectStatus != ApplicationContext.ConnectStatusType.connected)
                {
                    // パネル有を除く各機器がコネクト済みでない場合は、メンテ対象の機器に接続しない
                    // ここではメンテ対象の接続時に使用しているソケットを破棄する
                    Init();
                    return;
                }

                // lock内で情報をCOPY
                List<ConfigTargetRetemoUnit> remoteUnits = null;
                // A copy is taken under the lock so fetching runs without holding it, and Add or
                // Init from other threads are not blocked. The copy holds the same item objects,
                // not clones.
                lock (ConfigTargetRemoteUnits)
                {
                    if (this.isConfigTargetRemoteUnitExists())
                    {
                        remoteUnits = ConfigTargetRemoteUnits.Select(v => v).ToList();
                    }
                }

                // The copy stays null when the list is empty, so the round is skipped but the
                // timer is still rearmed.
                if (remoteUnits != null)
                {
                    // 並行数を設定する
                    int concurrentMax = PcDataSetting.Instance.MaxConnection;

                    // 排他用セマフォ
                    Semaphore sem = new Semaphore(concurrentMax, concurrentMax);

                    // 処理数
                    CountdownEvent cde = new CountdownEvent(remoteUnits.Count);

                    foreach (var item in remoteUnits)
                    {

                        // TaskFactory作る
                        var taskFactory = new System.Threading.Tasks.TaskFactory();

                        // リモート通信実行
                        taskFactory.StartNew(() =>
                        {
                            try
                            {
                                sem.WaitOne();

                                // Checked per task, so an Init during the round makes tasks that
                                // have not yet fetched skip their fetch.
                                if (this.IsWatch)
                                {
                                    // Replaces the data on the shared item object, which is what
                                    // Set later reads.
                                    item.CurrentConfigData = item.RemoteUnit.getSystemDataWithConnect();
                                }

                            }
                            catch (Exception ex)
                            {
                                // A failed fetch is only logged, and that unit keeps its previous
                                // CurrentConfigData.
                                ex = App.GetInnerException(ex);
                                Log.DetailLog.Write("Exception:[" + item.RemoteUnit.IpAddress + "] " + ex?.Message + "\n" + ex?.StackTrace?.ToString());
                            }
                            finally
                            {
                                sem.Release();
                                cde.Signal();
                            }
                        });
                    }

                    // 処理が終わるまで待機
                    cde.Wait();
                    // Disposed only after Wait, when no task can still touch the semaphore or
                    // counter.
                    cde.Dispose();
                    sem.Close();

                    // The fetch round updated CurrentConfigData on the same objects the list
                    // holds, so the list is left as it is: units added or cleared by Init during
                    // the round stay added or cleared.
                }

                // 次の実行を登録
                startTimer();
            }

            /// <summary>
            /// ConfigData有無を取得します。
            /// </summary>
            /// <returns></returns>
            private bool isConfigTargetRemoteUnitExists()
            {
                // True only when the list exists and has at least one entry.
                bool result = false;
                if (this.ConfigTargetRemoteUnits != null && 0 < this.ConfigTargetRemoteUnits.Count())
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Pairs a polled unit with the config data most recently fetched from it.
        /// </summary>
        public class ConfigTargetRetemoUnit
        {
            public Remote.Unit.RemoteUnit RemoteUnit { get; set; }

            public Remote.Unit.RemoteUnit.SystemData.ConfigData CurrentConfigData { get; set; }

            public long ExecuteTime { get; set; } = -1;
        }

        /// <summary>
        /// Also reached through Instance by the executor's Delete and by Finish, both of which call
        /// its Init.
        /// </summary>
        public ConfigTargetRetemoUnitManager _ConfigTargetRemoteUnitManager = new ConfigTargetRetemoUnitManager();

        /// <summary>
        /// 実行クラス
        /// </summary>
        public class RemoteDataCmdExecutor
        {
            /// <summary>
            /// One queued request; isShow is passed unchanged to remoteData.getAction.
            /// </summary>
            public class Cmd
            {
                public RemoteDataControl remoteData;
                public bool isShow;
            }

            /// <summary>
            /// By Enqueue's rule, holds at most one command per remoteData._type.
            /// </summary>
            private List<Cmd> _cmdQueue = new List<Cmd>();

            private CancellationTokenSource _tokenSource;
            private System.Threading.Tasks.Task _task;
            /// <summary>
            /// Signaled while the worker should look at the queue. It starts unsignaled, so the
            /// worker blocks until the first Enqueue.
            /// </summary>
            private ManualResetEvent _ResetEvent = new ManualResetEvent(false);

            public RemoteDataCmdExecutor()
            {
                // Each new executor starts its own worker task at once.
                Start();
            }

            /// <summary>
            /// キューに一件登録します。
            /// </summary>
            /// <param name="cmd"></param>
            public void Enqueue(Cmd cmd)
            {
                lock (this._cmdQueue)
                {
                    // A second command of an already queued type is dropped. For example, a queued
                    // PanelData keeps its own isShow, and the new one's is lost. The event is
                    // still set, so a waiting worker wakes.
                    if (_cmdQueue.Any(registCmd => registCmd.remoteData._type == cmd.remoteData._type))
                    {
                        Log.DetailLog.WriteA("RemoteDataCmdExecutor.Enqueue exists cmd=" + cmd.remoteData._type);
                        // コマンド重複のため登録しないが、Waitを抜ける処理は行う。
                        _ResetEvent.Set();
                        return;
                    }

                    Log.DetailLog.WriteA("RemoteDataCmdExecutor.Enqueue add cmd=" + cmd.remoteData._type);
                    this._cmdQueue.Add(cmd);
                    _ResetEvent.Set();
                }
            }

            /// <summary>
            /// キューから一件取り出します。
            /// 排他用
            /// </summary>
            public Cmd Dequeue()
            {
                Cmd result = null;
                // Blocks until Enqueue or Finish sets the event. A wake with an empty queue
                // returns null, and the worker simply loops.
                _ResetEvent.WaitOne();

                lock (_cmdQueue)
                {
                    if (0 < this._cmdQueue.Count())
                    {
                        // Takes the oldest command first, so commands run in enqueue order.
                        result = this._cmdQueue[0];
                        this._cmdQueue.Remove(result);
                    }

                    // キューが空になったら次のEnqueue待ち
                    if (this._cmdQueue.Count() == 0)
                    {
                        // Reset only when the queue is empty, so remaining commands are taken
                        // without waiting again.
                        _ResetEvent.Reset();
                    }
                }

                return result;
            }

            public void Delete(Cmd cmd)
            {
                lock (this._cmdQueue)
                {
                    // Only a command still waiting in the queue can be removed. One already taken
                    // by the worker keeps running.
                    if (_cmdQueue.Any(registCmd => registCmd.remoteData._type == cmd.remoteData._type))
                    {
                        this._cmdQueue.Remove(cmd);
                    }
                }

                //特殊処理（パネル情報取得中は、ConfigDataUpdateを停止）
                if (cmd.remoteData._type == RemoteDataControl.DataType.PanelData)
                {
                    // Deleting a PanelData command always stops config polling and disconnects the
                    // polled units, whether or not anything was removed from the queue.
                    MentenanceContext.Instance._ConfigTargetRemoteUnitManager.Init();
                }
            }

            /// <summary>
            /// Shutdown order matters. Clearing the queue stops new commands from starting. Cancel
            /// marks the token, and Set wakes a worker blocked in Dequeue. That worker then gets
            /// null and leaves at ThrowIfCancellationRequested.
            /// </summary>
            public void Finish()
            {
                Log.DetailLog.Write("RemoteDataCmdExecutor.Finish Start ");

                try
                {
                    Log.DetailLog.WriteA("RemoteDataCmdExecutor.Finish seq00 ");
                    lock (_cmdQueue)
                    {
                        _cmdQueue.Clear();
                    }
                    _tokenSource.Cancel();
                    _ResetEvent.Set();

                    Log.DetailLog.WriteA("RemoteDataCmdExecutor.Finish seq01 ");

                    // A getAction still running after 5000 ms is not interrupted; the timeout is
                    // only logged.
                    if (_task.Wait(5000) == false)
                    {
                        Log.DetailLog.Write("RemoteDataCmdExecutor.Finish seq01_2 task Timeout ");
                    }

                    Log.DetailLog.WriteA("RemoteDataCmdExecutor.Finish seq02 ");
                }
                catch (AggregateException)
                {
                    Log.DetailLog.Write("RemoteDataCmdExecutor.Finish seq03 task cancel");
                }
                catch (Exception e)
                {
                    Log.DetailLog.Write("RemoteDataCmdExecutor.Finish seq04 e=" + e);
                }
                finally
                {
                    Log.DetailLog.Write("RemoteDataCmdExecutor.Finish seq04 ");

                    // Cleared again, so anything enqueued during the wait is also dropped.
                    lock (_cmdQueue)
                    {
                        _cmdQueue.Clear();
                    }
                }
                Log.DetailLog.WriteA("RemoteDataCmdExecutor.Finish seq05 ");
            }

            private void Start()
            {
                System.Threading.Tasks.TaskFactory taskFactory = new System.Threading.Tasks.TaskFactory();
                _tokenSource = new CancellationTokenSource();
                // Runs until cancellation. Because a single task calls getAction, commands never
                // run concurrently with each other.
                _task = taskFactory.StartNew(() =>
                {
                    try
                    {
                        while (true)
                        {
                            Cmd cmd = null;
                            try
                            {
                                Log.DetailLog.WriteA("RemoteDataCmdExecutor.Start Dequeue waiting... ");

                                // Enqueueされるまでwaitする
                                cmd = Dequeue();

                                if (cmd != null)
                                {
                                    Log.DetailLog.WriteA("RemoteDataCmdExecutor.Start getAction Start cmd=" + cmd.remoteData._type);
                                    cmd.remoteData.getAction(cmd.isShow);
                                    Log.DetailLog.WriteA("RemoteDataCmdExecutor.Start getAction End  cmd=" + cmd.remoteData._type);
                                }
                                // Checked after every dequeue, including null wakeups, which is
                                // how Finish ends the loop.
                                _tokenSource.Token.ThrowIfCancellationRequested();
                            }
                            catch (OperationCanceledException e)
                            {
                                // Rethrown to leave the while loop. Any other exception is only
                                // logged, and the loop continues with the next command.
                                throw e;
                            }
                            catch (Exception e)
                            {
                                Log.DetailLog.Write("RemoteDataCmdExecutor.Start e=" + e);
                            }
                        }
                    }
                    catch (System.OperationCanceledException e)
                    {
                        Log.DetailLog.Write("RemoteDataCmdExecutor task Canel. e=" + e);
                    }
                }, _tokenSource.Token);
            }

        }

        /// <summary>
        /// Each call starts a fresh, empty control list, dropping earlier registrations, and
        /// creates a new executor.
        /// </summary>
        public void Init()
        {
            Log.DetailLog.Write("MentenanceContext Init Start ");

            _windwoEventNotifyControl = new List<MentenanceWindowNotifyControl>();

            // Registered once: Init runs each time the maintenance window opens.
            if (_applicationContextHandler == null)
            {
                // The handler forwards only the property name; the sender is ignored.
                _applicationContextHandler = (object e, PropertyChangedEventArgs p) =>
                {
                    applicationContextPropertyChenged(p.PropertyName);
                };
                NotifyPropertyUtil.Instance.Regist(_applicationContextHandler);
            }


            // メンテナンス用設定ドキュメント（DispatcherObject）はUIスレッドで作る
            _ = UtlPage.XDocManMant.Instance;

            _RemoteDataCmdExecutor = new RemoteDataCmdExecutor();

            Log.DetailLog.WriteA("MentenanceContext Init End ");
        }

        /// <summary>
        /// Registrations are not checked for duplicates. FindControl returns the first match.
        /// </summary>
        public void Regist(UIElement mentenanceWindow, MentenanceWindowNotifyControl.IChangeData iChangeData, List<RemoteDataControl.DataType> displayDataTypeList)
        {
            MentenanceWindowNotifyControl item = new MentenanceWindowNotifyControl(mentenanceWindow, iChangeData, displayDataTypeList);
            _windwoEventNotifyControl.Add(item);
        }


        /// <summary>
        /// 取得データを、その種別を表示する登録ページすべてへ通知する（実行スレッド）
        /// </summary>
        public void notifyChangeData(RemoteDataControl.DataType type, object data)
        {
            // Finish 後は一覧が空なので通知しない
            var controls = _windwoEventNotifyControl?.ToList();
            // The loop runs over a copy, so Regist or Finish changing the list does not break it.
            // Before the first Init nothing is notified.
            if (controls != null)
            {
                foreach (var item in controls)
                {
                    item.notify(type, data);
                }
            }
        }

        public MentenanceWindowNotifyControl FindControl(UIElement mentenanceWindow, MentenanceWindowNotifyControl.IChangeData iChangeData)
        {
            // Returns null when no registered control matches.
            var result = _windwoEventNotifyControl.FirstOrDefault(x => x.IsMatch(mentenanceWindow, iChangeData));

            return result;
        }

        /// <summary>
        /// Order: page controls are finished, polling is stopped and units disconnected, then the
        /// executor is stopped (waiting up to five seconds) and dropped. After that, Enqueue and
        /// Delete do nothing.
        /// </summary>
        public void Finish()
        {
            Log.DetailLog.Write("MentenanceContext Finish Start ");

            foreach (var item in _windwoEventNotifyControl)
            {
                item.Finish();
            }
            _windwoEventNotifyControl.Clear();

            // 通信で取得したデータをクリアする
            this._ConfigTargetRemoteUnitManager.Init();

            _RemoteDataCmdExecutor.Finish();
            _RemoteDataCmdExecutor = null;

            Log.DetailLog.WriteA("MentenanceContext Finish End ");
        }

        /// <summary>
        /// Only the two connect-enable properties drive the maintenance connection state. Every
        /// property name, whatever it is, is still forwarded to the page controls below.
        /// </summary>
        private void applicationContextPropertyChenged(string propertyName)
        {
            if (propertyName == nameof(ApplicationContext.Instance.IsDisconnectEnable) ||
                propertyName == nameof(ApplicationContext.Instance.IsConnectEnable))
            {
                // 起動メイン画面からの切断/再起動による接続制御
                if (ApplicationContext.Instance.ConnectStatus != ApplicationContext.ConnectStatusType.connected)
                {
                    // ApplicationContext.Instance.ConnectStatusが接続以外であれば、切断と判断する。
                    // メンテ機能側が切断したのと同じ内容の処理を行う。
                    ConnectUnitSetting = null;
                }

                // 通信メニューウィンドウの接続ボタン制御
                this.OnPropertyChanged(nameof(IsMentenanceConnectEnable));
            }

            // 登録ページすべてへ通知（名前が空なら言語切替）
            _windwoEventNotifyControl?.ToList().ForEach(item => item.ApplicationContextPropertyChanged(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns false and raises nothing when object.Equals reports equal values.
        /// CallerMemberName supplies the calling property's name.
        /// </summary>
        protected bool Set<T>(ref T menber, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(menber, value))
            {
                return false;
            }
            menber = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// メンテ接続ボタン
        /// </summary>
        public bool IsMentenanceConnectEnable
        {
            // True only when the main connection is down, a unit is selected, and no maintenance
            // connection exists. For example, with a unit selected but the main status connected,
            // it returns false.
            get
            {
                bool result = false;
                if ((ApplicationContext.Instance.ConnectStatus != ApplicationContext.ConnectStatusType.connected) && (SelectUnitSetting != null) && (ConnectUnitSetting == null))
                {
                    result = true;
                }

                return result;
            }
        }

        /// <summary>
        /// リモート機器の宛先(一覧選択中）
        /// </summary>
        public Remote.Unit.RemoteUnitSetting SelectUnitSetting
        {
            get { return _remoteSelectUnitSetting; }
            set
            {
                // The setter does not compare values, so every assignment raises the
                // IsMentenanceConnectEnable notification.
                _remoteSelectUnitSetting = value;
                this.OnPropertyChanged(nameof(IsMentenanceConnectEnable));
            }
        }

        /// <summary>
        /// リモート機器の宛先(接続中）
        /// </summary>
        public Remote.Unit.RemoteUnitSetting ConnectUnitSetting
        {
            get { return _remoteConnectUnitSetting; }
            set
            {
                _remoteConnectUnitSetting = value;
                this.OnPropertyChanged(nameof(IsMentenanceConnectEnable));
            }
        }

        /// <summary>
        /// 指定プロトコルVerに対応している機種かの判断
        /// </summary>
        /// <param name="ver"></param>
        /// <returns>true:対応している,false:対応していない</returns>
        public bool IsProtocolVerSupported(uint ver)
        {
            // Because uint.MaxValue marks an unobtained version, an unobtained version passes
            // every check here; IsProtocolVerEnable tells the two apart.
            return ApplicationContext.Instance.FwVersion >= ver;
        }

        /// <summary>
        /// プロトコルバージョンが取得済みか
        /// </summary>
        /// <returns>true:取得済み,false:未取得</returns>
        public bool IsProtocolVerEnable()
        {
            return (ApplicationContext.Instance.FwVersion != uint.MaxValue);
        }

        /// <summary>
        /// メンテ機器接続済み
        /// </summary>
        public bool IsMentenanceConnect
        {
            get
            {
                // While a connectLeader attempt is pending, blocks the caller for up to 100 × 100
                // ms, about ten seconds, then reports whether a connected unit is recorded.
                for (int i = 0; i < 100; i++)
                {
                    if (!_isConnecting)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(100);
                }

                bool isConnect = false;
                if (ConnectUnitSetting != null)
                {
                    isConnect = true;
                }
                return isConnect;
            }
        }

        /// <summary>
        /// Does nothing when no unit is selected. The callback reads SelectUnitSetting again, so it
        /// records whatever unit is selected when the result arrives.
        /// </summary>
        public void connectLeader(bool isMentenance=true)
        {
            if (SelectUnitSetting != null)
            {
                _isConnecting = true;

                UnitManager.Instance.connectLeader(SelectUnitSetting, true, (bool result) =>
                {
                    if (result)
                    {
                        // 接続完了
                        ConnectUnitSetting = SelectUnitSetting;
                    }
                    else
                    {
                        // 接続失敗
                        ConnectUnitSetting = null;
                    }
                    // Cleared only after ConnectUnitSetting is updated, so IsMentenanceConnect's
                    // wait sees the final value.
                    _isConnecting = false;
                });
            }
        }

        /// <summary>
        /// Commands are silently dropped outside the Init–Finish span, when no executor exists.
        /// </summary>
        public void Enqueue(RemoteDataCmdExecutor.Cmd cmd)
        {
            if (_RemoteDataCmdExecutor != null)
            {
                _RemoteDataCmdExecutor.Enqueue(cmd);
            }
        }


        public void Delete(RemoteDataCmdExecutor.Cmd cmd)
        {
            if (_RemoteDataCmdExecutor != null)
            {
                _RemoteDataCmdExecutor.Delete(cmd);
            }
        }



    }
}
