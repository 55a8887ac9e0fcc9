/*
 * Drives remote units from the PC: it connects to the leader unit, downloads and uploads settings,
 * and receives configurations from many units. The connected leader is held in ApplicationContext
 * through _ConnectleaderUnit, so every instance of these classes sees and replaces the same
 * connection. Batch operations start one task per unit and cap how many run at once with a
 * Semaphore sized by PcDataSetting.Instance.MaxConnection. They then block on a CountdownEvent
 * until every task has signalled. Progress goes to a ProgressWaitWorkerDialog passed in by the
 * caller, or, while connecting, to a static modal ProgressWaitDialog that CloseProgress tears
 * down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelraRel.Remote.Unit;
using MelraRel.Remote.Data;
using MelraRel.Remote.Windows;
using MelraRel;
using System.Windows;
using System.Threading;
using Vx3000DataSettingManager = MelraRel.Vx3000DataSettingManager;

namespace MelraRel.Remote.Control
{
    /// <summary>
    /// リモート制御基底クラス
    /// </summary>
    public class RemoteControlSettingBase
    {
        /// <summary>
        /// Reads and writes ApplicationContext.ConnectedLeaderUnit directly, so the leader
        /// connection is state shared by all instances rather than a field of each object. Setting
        /// it to null only drops the reference and does not disconnect the unit.
        /// </summary>
        public RemoteUnit _ConnectleaderUnit
        {
            get {return ApplicationContext.ConnectedLeaderUnit;}
            set {ApplicationContext.ConnectedLeaderUnit = value;}
        }

        protected RemoteConst.RemoteWindowType currentEvent;
        protected void setEvent(RemoteConst.RemoteWindowType eventType)
        {
            currentEvent = eventType;
        }

        /// <summary>
        /// Writes to the operation log with the managed thread id as a prefix; for example, a call
        /// from thread 7 with "abc" logs "ThreadID:7&gt; abc".
        /// </summary>
        private static Action<string> DispLog = (arg) =>
        {
            //ログ出力を画面に出す
            Log.OperationLog.Write(string.Format("ThreadID:{0}> {1}", System.Threading.Thread.CurrentThread.ManagedThreadId.ToString(), arg));
        };

        protected ProgressWaitWorkerDialog ProgressWorkerDialog;
        /// <summary>
        /// Guards ProgressWaitConnectionDialogWindow in CloseProgress so that closing the dialog
        /// and resetting the field to null happen as one step.
        /// </summary>
        private static object sLockProgressObj = new object();
        /// <summary>
        /// Static, so only one connecting dialog is tracked at a time across all instances. It is
        /// created on the dispatcher by the async remoteConnectLeader and cleared by CloseProgress.
        /// </summary>
        public static ProgressWaitDialog ProgressWaitConnectionDialogWindow;

        //Leaderに対して接続設定
        public RemoteConst.eRemoteResult remoteConnectLeader(RemoteUnitSetting settingUnit, bool isMentenance,  bool isShowFailDialog = true)
        {
            var ret = RemoteConst.eRemoteResult.ConnectFail;
            // A null settingUnit returns ConnectFail without any dialog or connection attempt.
            if (settingUnit != null)
            {
                var remoteUnitlist = new List<RemoteUnit>();
                remoteUnitlist.Add(new RemoteUnit(settingUnit));
                // Wraps the unit in a one-element list and blocks the calling thread on the async
                // overload. This returns only after the connecting dialog has closed and any
                // failure dialog has been dismissed.
                var task = remoteConnectLeader(remoteUnitlist, isMentenance, isShowFailDialog);
                task.Wait();
                ret = task.Result;
            }
            return ret;
        }

        //Leaderに対して接続設定
        public RemoteConst.eRemoteResult remoteConnectLeader(RemoteUnit remoteUnit, bool isMentenance, bool isShowFailDialog = true)
        {
            var ret = RemoteConst.eRemoteResult.ConnectFail;
            // Same as the overload above, but it uses the given RemoteUnit object instead of
            // building a new one from a setting.
            if (remoteUnit != null)
            {
                var remoteUnitlist = new List<RemoteUnit>();
                remoteUnitlist.Add(remoteUnit);
                var task = remoteConnectLeader(remoteUnitlist, isMentenance, isShowFailDialog);
                task.Wait();
                ret = task.Result;
            }
            return ret;
        }


        /// <summary>
        /// Connects on a thread-pool task while a modal connecting dialog is shown on the UI
        /// thread. It then closes the dialog and, on failure, can show the connection-confirm
        /// dialog. The result is only Success or ConnectFail, so callers cannot tell a missing
        /// leader from a failed connect.
        /// </summary>
        private async Task<RemoteConst.eRemoteResult> remoteConnectLeader(List<RemoteUnit> remoteUnitList, bool isMentenance, bool isShowFailDialog = true)
        {
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            bool taskResult = await Task.Run(() =>
            {
                //LEADER接続進捗画面（Start）
                #region Display the Start connecting LEADER
                Application.Current.Dispatcher.BeginInvoke(new Action<int>((p) =>
                {
                    // BeginInvoke queues this without waiting, so the worker goes on while
                    // ShowDialog runs its own modal loop on the UI thread. The dialog stays open
                    // until CloseProgress is dispatched later.
                    ProgressWaitConnectionDialogWindow = new ProgressWaitDialog(ProgressWaitDialog.MessageType.Connection);
                    ProgressWaitConnectionDialogWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // SingleOrDefault gives null when no window is active, which leaves the dialog
                    // without an owner. It throws if more than one window reports IsActive.
                    ProgressWaitConnectionDialogWindow.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
                    ProgressWaitConnectionDialogWindow.ShowDialog();

                }), 0);
                #endregion

                // Only the first unit whose isLeader() is true is connected; any other units in
                // the list are not used here.
                var remoteUnits = remoteUnitList.Where(unit => unit.isLeader());
                RemoteUnit remoteUnit = null;
                if (0 < remoteUnits.Count())
                {
                    remoteUnit = remoteUnits.First();

                    // If a leader is already connected, it is reused when its IP address matches
                    // the requested leader; otherwise it is disconnected so the new leader can be
                    // connected.
                    if (_ConnectleaderUnit != null && _ConnectleaderUnit.IsConnect)
                    {
                        // On a matching IP the connected object is kept, its RemoteUnitSetting is
                        // replaced by the new one, and it moves to the front of the list. The
                        // connect call below then targets the unit that is already connected.
                        if (_ConnectleaderUnit.RemoteUnitSetting.IPAddress == remoteUnit.RemoteUnitSetting.IPAddress)
                        {
                            //最初に接続したLeaderと接続先情報が違う場合
                            _ConnectleaderUnit.RemoteUnitSetting = remoteUnit.RemoteUnitSetting;
                            remoteUnitList.Remove(remoteUnit);
                            remoteUnitList.Insert(0, _ConnectleaderUnit);
                            remoteUnit = _ConnectleaderUnit;
                        }
                        else
                        {
                            // A connected leader at a different IP is disconnected and the shared
                            // reference cleared before the new one is connected.
                            _ConnectleaderUnit.disconnect();
                            _ConnectleaderUnit = null;
                        }
                    }
                }
                else
                {
                    
                    // With no leader in the list the task returns false. After the dialog closes
                    // this yields ConnectFail and, if isShowFailDialog is set, the confirm dialog.
                    Log.OperationLog.Write("リーダー機が存在しない"); return false;
                }


                #region LEADER接続中
                Thread.Sleep(100);
               
           
                if (remoteUnit == null)
                { //Leader接続に失敗したら中断する
                    #region 終了
                    return false;
                    #endregion
                }
                else
                {
                    #region LEADER接続
                    // executeConnect is called even for a reused, already connected unit. Any
                    // result other than Success counts as failure.
                    var ret2 = remoteUnit.executeConnect(null, isMentenance);
                    if (ret2.ResultType != RemoteConst.eRemoteResult.Success)
                    {
                        #region Return connect failed

                        return false;
                        
                        #endregion
                    }
                    #endregion
                }
            
                return true;
                #endregion

            });



            // 進捗ダイアログを閉じる
            await Application.Current.Dispatcher.BeginInvoke(new Action<int>((p) =>
            {
                // Awaiting the dispatcher operation makes sure the connecting dialog is closed
                // before the result is checked. This way the failure dialog is never shown on top
                // of it.
                CloseProgress();

            }), 0);

            #region エラー表示

            //エラー表示
            if (taskResult)
            {
                #region Return success
                 ret = RemoteConst.eRemoteResult.Success;
                #endregion
            }
            else
            {
                #region 
                // Shown only on failure and only when isShowFailDialog is true. Its confirm result
                // is discarded, and the return value stays ConnectFail.
                if (isShowFailDialog)
                {
                    #region 
                    showConfirmConnectionDialog();
                    #endregion
                }
                #endregion
            }

            #endregion

            return ret;
        }

        

        /// <summary>
        /// 設定をダウンロードする
        /// </summary>
        /// <param name="infos"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult remoteDownloadSetting(bool isAllUpload, RemoteUnit.DownloadInfo[] infos, ProgressWaitWorkerDialog p)
        {
            Log.DetailLog.Write("RemoteControlSettingBase.remoteDownloadSetting Start");

            

            // A null or empty array returns Canceled rather than a failure, and nothing is
            // reported to the progress dialog.
            if (infos == null || infos.Length == 0)
            {
                Log.DetailLog.Write("RemoteControlSettingBase.remoteDownloadSetting None");
                return RemoteConst.eRemoteResult.Canceled;
            }

            // MaxConnection sets both the initial and the maximum count, so at most that many
            // downloads run at once. Semaphore requires a maximum of at least 1 and throws
            // otherwise. For example, with MaxConnection 2 and 5 infos, five tasks start but three
            // wait in WaitOne until earlier ones release.
            var maxConnect = PcDataSetting.Instance.MaxConnection;
            var sem = new Semaphore(maxConnect, maxConnect);

            // Each task counts down once in its finally, so Wait below returns only after every
            // task has finished, whether it succeeded, threw or was skipped.
            var cde = new CountdownEvent(infos.Length);
            List<RemoteResult> remoteResultList = new List<RemoteResult>();
            bool downloadError = false;
            foreach (var info in infos)
            {
                #region Remote upload setting

                // Each info is passed as the task state and cast back inside the task.
                Task.Factory.StartNew((x) =>
                {

                    try
                    {
                        var info2 = (RemoteUnit.DownloadInfo)x;
                        sem.WaitOne();
                        // Only leader units are downloaded and add a result. Any other unit gets
                        // an uploadingError entry at 100 in the progress dialog, and nothing is
                        // added to the result list.
                        if (info2.Unit.isLeader())
                        {
                            var result = info2.Unit.executeDownload(info2, isAllUpload, p);
                            // List<T> is not thread-safe, so additions from concurrent tasks are
                            // serialised by locking the list itself.
                            lock (remoteResultList)
                            {
                                remoteResultList.Add(result);
                            }
                        }
                        else
                        {
                            p.update(info.Unit, 100, ProgressWaitWorkerDialog.MessageType.uploadingError);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.DetailLog.Write("RemoteControlSettingBase.remoteDownloadSetting Exception: " + e.ToString());
                        // An exception adds no result; this flag records it instead, so the whole
                        // call still returns RemoteFail.
                        downloadError = true;
                    }
                    finally
                    {
                        sem.Release();
                        cde.Signal();
                    }
                }, info);
                #endregion
            }
            cde.Wait();

            Log.DetailLog.Write("RemoteControlSettingBase.remoteDownloadSetting End");

            // Any result other than Success fails the call, including SuccessWarrning; for
            // example, results [Success, SuccessWarrning] give RemoteFail. All on an empty list is
            // true, so if every info was a non-leader and nothing threw, the method returns
            // Success.
            if (downloadError || !remoteResultList.All(x => x.ResultType == RemoteConst.eRemoteResult.Success))
            {
                return RemoteConst.eRemoteResult.RemoteFail;
            }

            return RemoteConst.eRemoteResult.Success;
        }

        /// <summary>
        /// 設定をアップロードする
        /// </summary>
        /// <param name="infos"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult remoteUploadSetting(bool isAllUpload, string pw, RemoteUnit.UploadInfo[] infos, ProgressWaitWorkerDialog p)
        {
            // Works in three phases. It connects and authenticates the leader, then uploads to
            // every unit in parallel. Finally it resets each unit whose upload succeeded and
            // disconnects every unit that produced a result.
            Log.DetailLog.Write("RemoteControlSettingBase.remoteUploadSetting Start");
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.RemoteFail;
            // A null or empty array returns RemoteFail, unlike the download path, which returns
            // Canceled.
            if (infos == null || infos.Length == 0)
            {
                Log.DetailLog.Write(string.Format("RemoteControlSettingBase.remoteUploadSetting End ret={0}", ret));
                return ret;
            }

            try
            {
                // The first leader in infos is the one connected and authenticated; non-leaders
                // are not authenticated here.
                var leaderUnit = infos.FirstOrDefault(x => x.Unit.isLeader())?.Unit;
                // Without a leader nothing is uploaded: each non-leader is marked canceled at 0 in
                // the progress dialog, and RemoteFail is returned. p may be null throughout, hence
                // the null-conditional calls.
                if(leaderUnit == null)
                {
                    p?.update(leaderUnit, 100, ProgressWaitWorkerDialog.MessageType.uploadingError);
                    var nonleader = infos.Where(u => u.Unit.isLeader() == false);
                    foreach (var unit in nonleader)
                    {
                        p?.update(unit.Unit, 0, ProgressWaitWorkerDialog.MessageType.canceled);
                    }

                    Log.DetailLog.Write(string.Format("RemoteControlSettingBase.remoteUploadSetting End not Leader"));
                    return RemoteConst.eRemoteResult.RemoteFail;
                }

                Log.DetailLog.Write("RemoteControlSettingBase.remoteUploadSetting call leaderUnit.executeAuth");
                p?.update(leaderUnit, 10, ProgressWaitWorkerDialog.MessageType.connection);
                #region LEADER　認証
                // A failed leader connect marks the non-leaders canceled and returns ConnectFail,
                // which is distinct from the authentication outcomes below.
                if (!leaderUnit.connect(p))
                {
                    if (p != null)
                    {
                        //ユニットを閉じる
                        var nonleader = infos.Where(u => u.Unit.isLeader() == false);
                        foreach (var unit in nonleader)
                        {
                            p.update(unit.Unit, 0, ProgressWaitWorkerDialog.MessageType.canceled);
                        }
                    }

                    Log.DetailLog.Write(string.Format("RemoteControlSettingBase.remoteUploadSetting End. connect error"));
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                var rr = leaderUnit.executeAuth(p, pw);



                // Success goes on to the upload. RemoteFail from authentication is returned as
                // AuthFail. Any other result, a null rr included, disconnects the leader, cancels
                // the non-leaders and returns RemoteFail.
                switch (rr?.ResultType)
                {
                    case RemoteConst.eRemoteResult.Success:
                        break;
                    case RemoteConst.eRemoteResult.RemoteFail:
                        //auth fail
                        return RemoteConst.eRemoteResult.AuthFail;
                    default:
                        leaderUnit.disconnect();
                        if (p != null)
                        {
                            //ユニットを閉じる
                            var nonleader = infos.Where(u => u.Unit.isLeader() == false);
                            foreach (var unit in nonleader)
                            {
                                p.update(unit.Unit, 0, ProgressWaitWorkerDialog.MessageType.canceled);
                            }
                        }
                        return RemoteConst.eRemoteResult.RemoteFail;
                }
                #endregion


                
                Log.DetailLog.Write("RemoteControlSettingBase.remoteUploadSetting call executeUpload");

                #region 送信

                // Same throttling as the download path: up to MaxConnection tasks upload at once,
                // and the rest wait in WaitOne.
                var maxConnect = PcDataSetting.Instance.MaxConnection;
                var sem = new Semaphore(maxConnect, maxConnect);

                var cde = new CountdownEvent(infos.Length);
                List<RemoteResult> remoteResultList = new List<RemoteResult>();
                bool uploadError = false;
                foreach (var info in infos)
                {
                    #region 送信
                    Task.Factory.StartNew((x) =>
                    {
                        try
                        {
                            var info2 = (RemoteUnit.UploadInfo)x;
                            sem.WaitOne();
                            // Every unit is uploaded with the same password, the leader included;
                            // unlike the download path there is no leader filter here.
                            var result = info2.Unit.executeUpload(info2, isAllUpload, p, pw);
                            lock (remoteResultList)
                            {
                                remoteResultList.Add(result);
                            }
                        }
                        catch (Exception e)
                        {
                            Log.DetailLog.Write("RemoteControlSettingBase.remoteUploadSetting Exception: " + e.ToString());
                            // A throwing upload adds no result, so that unit gets no reset in the
                            // next phase. It is disconnected here instead, and the whole call
                            // returns RemoteFail.
                            uploadError = true;
                            (x as RemoteUnit.UploadInfo)?.Unit?.disconnect();
                        }
                        finally
                        {
                            sem.Release();
                            cde.Signal();
                        }
                    }, info);
                    #endregion
                }
                cde.Wait();
                #endregion

                // A new countdown sized to the collected results. If no upload produced a result,
                // the count is 0, the event starts set and Wait returns at once.
                cde = new CountdownEvent(remoteResultList.Count());
                foreach (var remoteResult in remoteResultList)
                {
                    Task.Factory.StartNew(delegate
                    {
                        try
                        {
                            // Only Success, SuccessWarrning and UploadComplete trigger a reset.
                            // Any other result type goes straight to the disconnect in finally.
                            switch (remoteResult?.ResultType)
                            {
                                case RemoteConst.eRemoteResult.Success:
                                case RemoteConst.eRemoteResult.SuccessWarrning:
                                case RemoteConst.eRemoteResult.UploadComplete:
                                    RemoteUnit.UploadInfo info = remoteResult.Parameter as RemoteUnit.UploadInfo;
                                    // When both Vxd and Vxp are empty, a timer reset is sent
                                    // instead of a system reset. A Parameter that is not an
                                    // UploadInfo gives null and leads to the system reset.
                                    if (info != null && String.IsNullOrEmpty(info.Vxd) && String.IsNullOrEmpty(info.Vxp))
                                    {
                                        //タイマー設定アップロードの場合はシステム再起動は行わない
                                        remoteResult.RemoteUnit.executeTimerReset(p);
                                        break;
                                    }
                                    //システムリセット
                                    remoteResult.RemoteUnit.executeSystemReset(p);
                                    break;
                            }


                        }
                        finally
                        {
                            // Each collected result's unit is disconnected whether or not a reset
                            // was sent. The countdown is signalled even if the reset throws.
                            remoteResult?.RemoteUnit?.disconnect();
                            cde.Signal();
                        }
                    });
                }
                cde.Wait();

                Log.DetailLog.Write("end upload");
                // The return value reflects only exceptions from the upload phase. Result types
                // returned by executeUpload, such as RemoteFail, do not change it.
                ret = uploadError ? RemoteConst.eRemoteResult.RemoteFail : RemoteConst.eRemoteResult.Success;
            }
            catch (Exception e)
            {
                // Exceptions thrown outside the per-unit tasks, for example from connect or
                // executeAuth, end here and yield RemoteFail.
                Log.DetailLog.Write("RemoteControlSettingBase.remoteUploadSetting Exception: " + e.ToString());
                ret = RemoteConst.eRemoteResult.RemoteFail;
            }

            return ret;
        }

        /// <summary>
        /// LEADERとの切断
        /// </summary>
        /// <returns></returns>
        public bool disconnectLeader()
        {
            // ret is never changed, so this returns true in every case. Disconnect errors are
            // swallowed, and a null or unconnected leader is left as it is.
            var ret = true;
            try
            {
                if (_ConnectleaderUnit != null && _ConnectleaderUnit.IsConnect)
                {
                    _ConnectleaderUnit.disconnect();
                    _ConnectleaderUnit = null;
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// 進捗ダイアログを閉じる
        /// </summary>
        public static void CloseProgress()
        {
            //接続中ダイアログを終了させて下さい
            lock (sLockProgressObj)
            {
                // With no dialog open this does nothing, so repeated calls have no effect.
                if (ProgressWaitConnectionDialogWindow != null)
                {
                    ProgressWaitConnectionDialogWindow.Close();
                    ProgressWaitConnectionDialogWindow = null;
                }
            }
        }

        /// <summary>
        /// 確認ダイアログ表示「接続エラー」
        /// </summary>
        /// <returns></returns>
        protected RemoteConst.ConfirmResult showConnectErrorMessageDialog()
        {
            // Each show helper maps to one RemoteConfirmDialog window type and returns the user's
            // choice unchanged.
            return RemoteConfirmDialog.show(RemoteConst.RemoteWindowType.showConnectErrorMessageDialog);
        }

        /// <summary>
        /// 確認ダイアログ表示「接続確認」
        /// </summary>
        /// <returns></returns>
        protected RemoteConst.ConfirmResult showConfirmConnectionDialog()
        {
            return RemoteConfirmDialog.show(RemoteConst.RemoteWindowType.showConfirmConnectionDialog);
        }

        /// <summary>
        /// 確認ダイアログ表示「設定値アップロード確認」
        /// </summary>
        /// <returns></returns>
        protected RemoteConst.ConfirmResult showConfirmBeforeUploadingDialog()
        {
            return RemoteConfirmDialog.show(RemoteConst.RemoteWindowType.showConfirmBeforeUploadingDialog);
        }

        /// <summary>
        /// 警告ダイアログ表示「設定値アップロード確認」（アップロード後に現在データを保存します　Ok/キャンセル）
        /// </summary>
        /// <returns></returns>
        protected RemoteConst.ConfirmResult showConfirmBeforeUploadingSaveCurrrentSettingDialog()
        {
            return RemoteConfirmDialog.show(RemoteConst.RemoteWindowType.showConfirmBeforeUploadingSaveCurrrentSettingDialog);
        }

        /// <summary>
        /// 確認ダイアログ表示「保存確認」
        /// </summary>
        /// <returns></returns>
        protected RemoteConst.ConfirmResult showConfirmSaveSettingDialog()
        {
            return RemoteConfirmDialog.show(RemoteConst.RemoteWindowType.showConfirmSaveSettingDialog);
        }

        /// <summary>
        /// 保存ファイルパス取得
        /// </summary>
        /// <returns></returns>
        protected Vx3000DataSettingManager.FileAccessResult showSaveFilePath()
        {
            // Returns the result of showSaveDialogInvoke on the shared Vx3000DataSettingManager
            // instance unchanged.
            return Vx3000DataSettingManager.Instance.showSaveDialogInvoke();
        }
    }

    /// <summary>
    /// Receives configuration data from several units at once behind a modal progress worker
    /// dialog, and hands the collected data to a callback.
    /// </summary>
    public class RemoteControlSettingReceiveConfig : RemoteControlSettingBase
    {

        /// <summary>
        /// RemoteUnitSettingリストを指定して、コンフィグレーション受信処理
        /// </summary>
        /// <param name="settingUnit"></param>
        /// <returns></returns>
        public bool execute(List<RemoteUnitSetting> settingUnit, Action<List<RemoteUnit.ReceiveConfigurationData>> action)
        {
            #region コンフィグレーション受信
            // One new RemoteUnit is built for each setting. The same list goes to the worker for
            // its progress entries and to AsyncExecute for the work.
            var units = settingUnit.Select(x => new RemoteUnit(x)).ToList();
            var worker = new ProgressWaitWorker<bool>
                (
                    units,
                    ProgressWaitWorkerDialog.MessageType.ready,
                    (p) => AsyncExecute(units, action, p),
                    10
                );
            worker.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            worker.AutoClose = false;
            worker.ShowDialog();

            // An exception captured by the worker is rethrown on the calling thread after the
            // dialog returns; otherwise worker.Result is returned.
            if (worker.Error != null)
            {
                throw worker.Error;
            }
            return worker.Result;
            #endregion
        }

        private bool AsyncExecute(List<RemoteUnit> settingUnitList, Action<List<RemoteUnit.ReceiveConfigurationData>> action, ProgressWaitWorkerDialog progress)
        {
            Log.OperationLog.Write("コンフィグレーション受信処理開始");
            // The callback receives the full list, which may be empty, before the result is worked
            // out. The result is true only when at least one unit returned data.
            var dataList = remoteReceiveConfigDialog(settingUnitList, progress);
            if (action != null)
                action(dataList);
            Log.OperationLog.Write("コンフィグレーション受信処理終了");
            return dataList.Count > 0;
        }

        private List<RemoteUnit.ReceiveConfigurationData> remoteReceiveConfigDialog(List<RemoteUnit> settingUnitList, ProgressWaitWorkerDialog progress)
        {
            // An empty unit list returns a new empty list without touching the current leader
            // connection.
            if (0 < settingUnitList.Count())
            {
                //すでに接続があれば切る
                if (_ConnectleaderUnit != null && _ConnectleaderUnit.IsConnect)
                {
                    // Any existing leader connection is dropped and the shared reference cleared
                    // before the batch starts.
                    _ConnectleaderUnit.disconnect();
                    _ConnectleaderUnit = null;
                }

                List<RemoteUnit.ReceiveConfigurationData> remoteResultList = new List<RemoteUnit.ReceiveConfigurationData>();

                var maxConnect = PcDataSetting.Instance.MaxConnection;
                var sem = new Semaphore(maxConnect, maxConnect);

                // One signal per unit, so Wait below returns after every task has finished.
                // Results are added in completion order, so the returned list need not match the
                // input order. Units that return null or throw are left out.
                var cde = new CountdownEvent(settingUnitList.Count());
                foreach (var remoteUnit in settingUnitList)
                {
                    Task.Factory.StartNew(delegate (object p)
                    {
                        var remoteUnit2 = p as RemoteUnit;
                        try
                        {
                            sem.WaitOne();
                            var data = remoteUnit2?.executeReceiveConfig(progress);
                            if(data != null)
                            {
                                lock(remoteResultList)
                                {
                                    remoteResultList.Add(data);
                                }                            
                            }
                        }
                        catch(Exception e)
                        {
                            // The innermost exception is logged with the unit's IP address. It is
                            // not rethrown, so a failure only shows as a missing entry in the
                            // returned list.
                            e = App.GetInnerException(e);
                            Log.DetailLog.Write($"Exception:[{remoteUnit2.IpAddress}] {e?.Message}\n{e?.StackTrace?.ToString()}");
                        }
                        finally
                        {
                            sem.Release();
                            cde.Signal();
                        }
                    }, remoteUnit);
                }
                cde.Wait();
                return remoteResultList;
            }
            return Enumerable.Empty<RemoteUnit.ReceiveConfigurationData>().ToList();
        }

    }

}
