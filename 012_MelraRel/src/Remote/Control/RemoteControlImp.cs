/*
 * Runs remote operations against a connected leader unit and other units, in three classes built
 * on RemoteControlSettingBase. executeInit turns request entries into two parallel lists of units
 * and zones, then shows a modal progress dialog whose worker calls remoteImpInit. remoteImpInit
 * needs a connected leader (_ConnectleaderUnit) and moves the requested leader to the front of
 * both lists. It then runs one thread-pool task per unit, limited by a semaphore, and waits on a
 * countdown until every task finishes. The disconnect and connect classes start their work on a
 * task and report a bool through a callback.
 */
namespace MelraRel.Remote.Control
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using MelraRel.Remote.Unit;
    using MelraRel.Remote.Windows;

    /// <summary>According to UMT
    /// 初期化をクラスにしたもの
    /// </summary>
    class RemoteControlImpInit : RemoteControlSettingBase
    {
        /// <summary>According to UMT
        /// Set clear
        /// </summary>
        public enum InitType
        {
            /// <summary>
            /// Only Init selects mentImpInitExecute in remoteImpInit; any other value, Clear
            /// included, selects mentImpClearExecute.
            /// </summary>
            Init,       // 0
            Clear,      // 1
        }

        /// <summary>
        /// Request data
        /// </summary>
        public class RequestData
        {
            /// <summary>Gets or sets the setting unit.</summary>
            /// <value>The setting unit.</value>
            public RemoteUnitSetting SettingUnit { get; set; }

            /// <summary>Gets or sets the zones.</summary>
            /// <value>The zones.</value>
            public UInt16[] Zones { get; set; }
        }

        /// <summary>According to UMT
        /// 初期化・設定クリア処理
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="requestDataList">The request data list.</param>
        /// <returns>Result (True - Success / False - Failure).</returns>
        public bool executeInit(InitType type, List<RequestData> requestDataList)
        {
            Log.OperationLog.Write("回線測定処理開始");

            // ユニット設定確認
            List<RemoteUnit> settingUnitList = new List<RemoteUnit>(requestDataList.Select(request => new RemoteUnit(request.SettingUnit)));

            // LANアダプターが所属するゾーンを抽出
            List<UInt16[]> zoneList = new List<UInt16[]>(requestDataList.Select(request => request.Zones));

            // An empty request list shows no dialog and falls through to the failure log with
            // false.
            if (settingUnitList.Any())
            {
                // 接続中はプログレスバーを使用
                ProgressWaitWorker<RemoteConst.eRemoteResult> progressWorkerDialog = new ProgressWaitWorker<RemoteConst.eRemoteResult>(
                        settingUnitList, ProgressWaitWorkerDialog.MessageType.ready, p =>
                        {
                            // The same list objects were passed to the dialog constructor, so
                            // reordering done inside remoteImpInit changes what the dialog holds
                            // as well.
                            return this.remoteImpInit(type, settingUnitList, zoneList, p);
                        }, 10);

                // ProgressWorkerDialogの「アクティブウィンドウ」を取得してOwnerにセットする
                progressWorkerDialog.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);

                //処理実行開始
                progressWorkerDialog.ShowDialog();

                // 終了待ち
                if (progressWorkerDialog.Error != null)
                {
                    // An exception captured by the worker is rethrown on the calling thread rather
                    // than turned into a false return.
                    throw progressWorkerDialog.Error;
                }

                // Any result other than Success, including ConnectFail and RemoteFail, reaches the
                // failure log and returns false.
                if (progressWorkerDialog.Result == RemoteConst.eRemoteResult.Success)
                {
                    Log.OperationLog.Write("回線測定処理成功");
                    return true;
                }
            }

            Log.OperationLog.Write("回線測定処理失敗");
            return false;
        }

        /// <summary>According to UMT
        /// 遠隔初期化（ 初期化／個別初期化 ）処理 ThreadAsync
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="settingUnitList">データが設定されていない室内機リスト</param>
        /// <param name="zoneList">データが設定されていないゾーンリスト</param>
        /// <param name="ProgressWorkerDialog">The progress worker dialog.</param>
        /// <returns>The remote conster result.</returns>
        protected RemoteConst.eRemoteResult remoteImpInit(InitType type, List<RemoteUnit> settingUnitList, List<UInt16[]> zoneList, ProgressWaitWorker<RemoteConst.eRemoteResult> ProgressWorkerDialog)
        {
            // Checked before any work, so a missing or disconnected leader gives RemoteFail
            // without touching the dialog or any unit.
            if (_ConnectleaderUnit == null || !_ConnectleaderUnit.IsConnect)
            {
                // 接続失敗
                return RemoteConst.eRemoteResult.RemoteFail;
            }

            // Stays RemoteFail unless some unit task reports Success, and is returned unchanged
            // when the unit list is empty.
            RemoteConst.eRemoteResult rtnVal = RemoteConst.eRemoteResult.RemoteFail;

            if (0 < settingUnitList.Count())
            {
                // リーダーユニット情報を入れ替える
                IEnumerable<RemoteUnit> setLeader = settingUnitList.Where(unit => unit.isLeader());

                RemoteUnit srcLeaderUnit = null;

                // When no requested unit is a leader, no reordering happens and the units are
                // processed in request order.
                if (0 < setLeader.Count())
                {
                    srcLeaderUnit = setLeader.First();

                    if (_ConnectleaderUnit != null && _ConnectleaderUnit.IsConnect)
                    {
                        // Leaders are matched by IP address. A requested leader whose address
                        // differs from the connected one aborts with ConnectFail before any unit
                        // is contacted.
                        if (_ConnectleaderUnit.RemoteUnitSetting.IPAddress == srcLeaderUnit.RemoteUnitSetting.IPAddress)
                        {
                            // The connected leader object takes on the requested settings, so
                            // later work uses the new values with the existing instance.
                            _ConnectleaderUnit.RemoteUnitSetting = srcLeaderUnit.RemoteUnitSetting;

                            // The index is read before removal so zoneList, which is parallel to
                            // settingUnitList, moves in step. For example, units [A,B,L] with
                            // zones [zA,zB,zL] become [connected leader,A,B] and [zL,zA,zB].
                            int leaderIndex = settingUnitList.IndexOf(srcLeaderUnit);
                            UInt16[] leaderZones = zoneList[leaderIndex];
                            zoneList.RemoveAt(leaderIndex);
                            zoneList.Insert(0, leaderZones);
                            settingUnitList.Remove(srcLeaderUnit);
                            // The requested leader entry is replaced by the connected instance, so
                            // the leader's task runs on that instance.
                            settingUnitList.Insert(0, _ConnectleaderUnit);

                            srcLeaderUnit = _ConnectleaderUnit;

                            // The dialog gets the reordered list so its display order matches the
                            // processing order.
                            ProgressWorkerDialog?.UpdateDataList(settingUnitList, ProgressWaitWorkerDialog.MessageType.ready, 10);
                        }
                        else
                        {
                            Log.DetailLog.Write($"Unmatch Leader Unit State connectLeader={_ConnectleaderUnit} settingLeader={srcLeaderUnit}");
                            return RemoteConst.eRemoteResult.ConnectFail;
                        }
                    }
                }

                if (_ConnectleaderUnit == null)
                {
                    Log.DetailLog.Write("Not Connect Leader Unit");
                    return RemoteConst.eRemoteResult.ConnectFail;
                }

                // ウィンドウのClose要求を禁止に変更
                ProgressWorkerDialog.AutoClose = false;

                // 最大同時接続数分の待ち上限でセマフォを生成する。
                int MaxConnection = PcDataSetting.Instance.MaxConnection;
                // The initial and maximum counts are both MaxConnection, which caps how many unit
                // operations run at once. With 4 and 10 units, four run and the rest block in
                // WaitOne until a Release. A value below 1 makes the Semaphore constructor throw.
                Semaphore sem = new Semaphore(MaxConnection, MaxConnection);

                // 待ち対象のタスク数分でカウンターを生成する
                CountdownEvent cde = new CountdownEvent(settingUnitList.Count());

                // --> 室内機接続完了待ち
                // 接続処理結果を格納するリスト
                List<RemoteConst.eRemoteResult> remoteResultList = new List<RemoteConst.eRemoteResult>();
                // Tasks start on the thread pool without being kept or awaited one by one, so
                // completion is tracked only through the countdown.
                for (int i = 0; i < settingUnitList.Count(); i++)
                {
                    // for文の変数を無名関数の中で使用しているので、引数として明示的にキャプチャさせる
                    Task.Factory.StartNew((p) => {
                        int index = (int)p;
                        try
                        {
                            // セマフォ残数が無くなるまで待機する。
                            sem.WaitOne();

                            // 遠隔初期化（ 初期化／個別初期化 ）処理
                            if (type == InitType.Init)
                            {
                                // Each result is added under a lock because tasks finish
                                // concurrently. The list therefore holds results in completion
                                // order, not unit order.
                                RemoteConst.eRemoteResult initResult = settingUnitList[index].mentImpInitExecute(ProgressWorkerDialog, zoneList[index]);
                                lock (remoteResultList)
                                {
                                    remoteResultList.Add(initResult);
                                }
                            }
                            // 個別設定クリアー
                            else
                            {
                                RemoteConst.eRemoteResult clearResult = settingUnitList[index].mentImpClearExecute(ProgressWorkerDialog, zoneList[index]);
                                lock (remoteResultList)
                                {
                                    remoteResultList.Add(clearResult);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A failing unit counts as RemoteFail for that unit only; other tasks
                            // keep running and the countdown still advances.
                            lock (remoteResultList)
                            {
                                remoteResultList.Add(RemoteConst.eRemoteResult.RemoteFail);
                            }
                            // The exception is unwrapped before logging, and the log line is keyed
                            // by the unit's IP address so the failing unit can be identified.
                            e = App.GetInnerException(e);
                            Log.DetailLog.Write("Exception:[" + settingUnitList[index].IpAddress + "] " + e?.Message + "\n" + e?.StackTrace);
                        }
                        finally
                        {
                            // 呼出し元のメソッドでセマフォ残数を解放する必要がある。
                            sem.Release();                                              // セマフォ開放

                            // 用意されているシグナルの内１つを通過したことを、カウンターに伝える
                            cde.Signal();
                        }
                    },
                    i
                        );
                }

                // 通信完了待ち
                cde.Wait();

                // 成功したのが１件でもあれば成功を返す
                if (remoteResultList.Any(result => result == RemoteConst.eRemoteResult.Success))
                {
                    // A single success is enough. For example, 1 success among 10 units returns
                    // Success even though 9 failed.
                    rtnVal = RemoteConst.eRemoteResult.Success;
                }
            }

            return rtnVal;
        }
    }

    /// <summary>According to UMT
    /// 切断クラス
    /// </summary>
    public class RemoteControlSettingDisconnect : RemoteControlSettingBase
    {
        /// <summary>
        /// According to UMT
        /// Execute
        /// </summary>
        /// <param name="resultAction">Result action</param>
        public void execute(Action<bool> resultAction)
        {
            // Returns at once; the callback later runs on a thread-pool thread, so a callback that
            // touches WPF controls has to dispatch to the UI thread.
            Task.Factory.StartNew(() => { this.AsyncExecute(resultAction); });
        }

        /// <summary>According to UMT
        /// Async execute
        /// </summary>
        /// <param name="resultAction">Result action</param>
        private void AsyncExecute(Action<bool> resultAction)
        {
            // The disconnect result is passed straight through; with a null callback it is simply
            // dropped.
            bool result = this.disconnectLeader();

            if (resultAction != null)
            {
                resultAction(result);
            }
        }
    }

    /// <summary>According to UMT
    /// 接続クラス
    /// </summary>
    public class RemoteControlSettingConnection : RemoteControlSettingBase
    {
        /// <summary>表示テキスト出力先</summary>
        private Action<string> fsetDisplayontText;

        /// <summary>
        /// According to UMT
        /// Execute
        /// </summary>
        /// <param name="settingUnit">The setting unit.</param>
        /// <param name="isMentenance">メンテナンスモードかどうか</param>
        /// <param name="resultAction">Result action</param>
        public void execute(RemoteUnitSetting settingUnit, bool isMentenance,  Action<bool> resultAction)
        {
            // Each call replaces the field with a writer that prefixes the managed thread id to
            // the operation log.
            fsetDisplayontText = (arg) =>
            {
                Log.OperationLog.Write($@"ThreadID:{Thread.CurrentThread.ManagedThreadId.ToString()}> {arg}");
            };
            Task.Factory.StartNew(() => { this.AsyncExecute(settingUnit, isMentenance, resultAction); });
        }

        /// <summary>According to UMT
        /// Async execute
        /// </summary>
        /// <param name="settingUnit">The setting unit.</param>
        /// <param name="isMentenance">メンテナンスモードかどうか</param>
        /// <param name="resultAction">Result action</param>
        private void AsyncExecute(RemoteUnitSetting settingUnit, bool isMentenance, Action<bool> resultAction)
        {
            Log.OperationLog.Write("接続処理開始");
            // The connect runs on the task's thread, so the start and end log lines bracket a
            // blocking call.
            RemoteConst.eRemoteResult result = remoteConnectLeader(settingUnit, isMentenance, true);
            if (resultAction != null)
            {
                // Only Success maps to true; every other result value maps to false.
                resultAction(result == RemoteConst.eRemoteResult.Success ? true : false);
            }
            // Written after the callback returns, so anything the callback logs appears before
            // this end line.
            Log.OperationLog.Write("接続処理終了");
        }
    }
}
