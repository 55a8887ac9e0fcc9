/*
 * Manages one remote unit for the PC tool. All commands go through one SocketMng created in the
 * constructor, and file transfers open their own FtpManager or FTP session for each call. The
 * public execute methods run their work on a task and block until it ends, then wrap the outcome
 * in a RemoteResult. The worker methods connect on demand, report to an optional
 * ProgressWaitWorkerDialog, and many disconnect in a finally block unless the unit is the leader
 * (Id "0"); the leader's connection state and firmware version are copied into ApplicationContext.
 * Maintenance commands are bracketed by mentenanceStateCmd enter and leave calls, while upload
 * asks SocketMng for the device's system-update state directly. Upload and download compare
 * checksum files so that only differing setting files and per-index message files are sent or
 * fetched, staging them in a temporary folder that is deleted in the background.
 */
using DataClass;
using DataClass.vxt;
using DataClass.vxp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using MelraRel.Remote.Control;
using MelraRel.Remote.Data;
using MelraRel.Remote.Ftp;
using MelraRel.Remote.Windows;
using static MelraRel.Remote.Data.CmdBuilder;
using System.Diagnostics;
using Helper;
using Log;

namespace MelraRel.Remote.Unit
{
    /// <summary>
    /// リモートユニット
    /// </summary>
    public class RemoteUnit : IUnit
    {
        // Mutex Object
        private object syncObject = new object();
        #region 構築

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="setting"></param>
        public RemoteUnit(RemoteUnitSetting setting)
        {
            // The port comes from the global PC data settings, not from the unit setting, so every
            // RemoteUnit built in the same process gets the same local tool port.
            Port = PcDataSetting.Instance.PcToolPort;
            // The setting is assigned before initSocket runs, so it is already set when SocketMng
            // is given this instance.
            this.RemoteUnitSetting = setting;
            this.initSocket();
        }

        /// <summary>
        /// ローカルで使用するポート番号
        /// PCツール用
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// リーダーか
        /// </summary>
        /// <returns></returns>
        public bool isLeader()
        {
            // A plain string comparison on the setting's Id: only the unit whose Id is exactly "0"
            // is the leader. Many methods below skip disconnecting the leader so its session stays
            // open, and DataChange forwards only the leader's state to ApplicationContext.
            return this.RemoteUnitSetting.Id == "0";
        }

        /// <summary>
        /// 接続状態
        /// </summary>
        public ConnectStateType ConnectState { get; set; }
#endregion

        /// <summary>
        /// リモート機器との通信用IPアドレス
        /// </summary>
        public string IpAddress { get { return RemoteUnitSetting.IPAddress; } }

        /// <summary>
        /// Reads SocketMng's state directly. innerconnect uses it to return Succeeded without
        /// reconnecting, and updatePw reads it to decide whether keepConnect can apply.
        /// </summary>
        public bool IsConnect { get { return SocketMng.IsConnect; } }

        /// <summary>
        /// プロパティの変更を監視し、bindingしている部分へ伝える
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Handles PropertyChanged from SocketMng, which initSocket subscribes once. The cases
            // use nameof, so renaming the SocketMng properties keeps them in step, and changes to
            // other properties are ignored.
            switch(e.PropertyName)
            {
                case nameof(SocketMng.IsConnect):
                    // Only the leader pushes its state into ApplicationContext. Connection changes
                    // on other units are dropped here, so the application-wide status follows the
                    // leader alone.
                    if(isLeader())
                    {
                        // Maps the socket flag onto two context values only: connected when the
                        // socket reports connected, none otherwise. No intermediate state is set
                        // from this handler.
                        if (SocketMng.IsConnect)
                            ApplicationContext.Instance.ConnectStatus = ApplicationContext.ConnectStatusType.connected;
                        else
                            ApplicationContext.Instance.ConnectStatus = ApplicationContext.ConnectStatusType.none;
                    }
                    break;
                case nameof(SocketMng.FwVerValue):
                    if(isLeader())
                    {
                        // Copies the leader's firmware version value into the shared context each
                        // time SocketMng raises the change, so the rest of the application sees
                        // the same number that gates features in this class.
                        ApplicationContext.Instance.FwVersion = SocketMng.FwVerValue;
                    }
                    break;
            }
        }

        /// <summary>
        /// ソケット通信管理
        /// </summary>
        public SocketMng SocketMng { get; protected set; }

        /// <summary>
        /// SocketMngの初期化
        /// </summary>
        private void initSocket()
        {
            // The null check lets initSocket be called again without harm: a second call neither
            // replaces SocketMng nor subscribes DataChange a second time.
            if( null == SocketMng )
            {
                SocketMng = new SocketMng(this);
                // The handler is attached only after the SocketMng constructor returns, so any
                // change raised inside that constructor is not seen here.
                SocketMng.PropertyChanged += DataChange;
            }
        }

        #region SocketMngのソケットに対するメソッド
        /// <summary>
        /// ソケット接続要求
        /// </summary>
        /// <returns>ソケット接続ステータス</returns>
        public bool connect(ProgressWaitWorkerDialog p = null,bool isMentenance = false)
        {
            // innerconnect does the actual connect. This wrapper only turns the ConnectResult into
            // a dialog message and a bool, so callers that need the exact result should call
            // innerconnect.
            var result = innerconnect(isMentenance);
            // With no dialog the result is only reduced to a bool, and the user sees no message
            // about the failure.
            if( null != p )
            {
                switch(result){
                    // Success leaves the dialog untouched so the caller's next progress step
                    // continues from its current message and value.
                    case ConnectResult.Succeeded:
                        break;
                    case ConnectResult.NotEstablished:
                        p.update(this, 100, ProgressWaitWorkerDialog.MessageType.SocketNotEstablished);
                        break;
                    case ConnectResult.Refused:
                        p.update(this, 100, ProgressWaitWorkerDialog.MessageType.SocketRefused);
                        break;
                    // GreetingError falls through to Failed, so both show the same generic socket
                    // failure message at 100%.
                    case ConnectResult.GreetingError:
                    case ConnectResult.Failed:
                        p.update(this, 100, ProgressWaitWorkerDialog.MessageType.SocketFailed);
                        break;
                }
            }
            // Any result other than Succeeded gives false, including GreetingError, NotEstablished
            // and Refused.
            return result == ConnectResult.Succeeded;
        }

        /// <summary>
        /// 保守操作のためのソケット接続
        /// </summary>
        /// <returns></returns>
        public ConnectResult innerconnect(bool isMentenance)
        {
            // Each log line carries the unit Id so the connect sequences of several units can be
            // told apart in the detail log.
            Log.DetailLog.WriteA("RemoteUnit.connect Start Id={0}", this.RemoteUnitSetting.Id);
            // 接続済み
            if (this.IsConnect)
            {
                Log.DetailLog.WriteA("RemoteUnit.connect connect already End  Id={0}", this.RemoteUnitSetting.Id);
                // An already open socket returns Succeeded at once. isMentenance then has no
                // effect, so history is not cleared on a connection that is being reused.
                return ConnectResult.Succeeded;
            }
            // ソケット接続
            var ret = SocketMng.connect();
            // History initialisation runs only after a fresh successful connect with isMentenance
            // set. The return value of mentHistoryInitExecute is not checked, so the connect still
            // reports Succeeded if clearing the history fails.
            if (ret == ConnectResult.Succeeded)
            {
                if (isMentenance)
                {
                    mentHistoryInitExecute();
                }
            }
            else
            {
                // Failures are only logged here. The ConnectResult is returned unchanged so that
                // connect can map it to a message.
                Log.DetailLog.Write("RemoteUnit.connect error[{0}]. Id={1}", ret.ToString(), (this.RemoteUnitSetting.Id));
            }
            return ret;
        }


        /// <summary>
        /// ソケット切断要求
        /// </summary>
        /// <returns>切断ステータス</returns>
        public RemoteConst.eRemoteResult disconnect()
        {
            // 切断
            SocketMng.disconnect();
            // Always reports Success; no outcome of SocketMng.disconnect is inspected here.
            return RemoteConst.eRemoteResult.Success;
        }
        #endregion

        /// <summary>
        /// 通常リモートの状態遷移用
        /// </summary>
        public RemoteRequest RemoteRequestState { get; set; }

        /// <summary>
        /// リモートユニット設定オブジェクト
        /// </summary>
        public RemoteUnitSetting RemoteUnitSetting { get; set; }

        /// <summary>
        /// FTP接続チェック
        /// </summary>
        /// <param name="r">FTP接続結果</param>
        /// <param name="fileneed"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool FtpConnectErrorCheck(FtpLoginResult r, bool fileneed = false, ProgressWaitWorkerDialog p = null)
        {
            // The dialog is updated only when one is passed; the returned bool is the same either
            // way.
            if (null != p)
            {
                switch (r)
                {
                    case FtpLoginResult.Success:
                        break;
                    // A login that found no setting file counts as an error only when the caller
                    // needs the file. Otherwise the dialog is left alone and the login counts as
                    // usable.
                    case FtpLoginResult.SuccessSettingFileNone:
                        if (fileneed)
                            p.update(this, 100, ProgressWaitWorkerDialog.MessageType.downloadFileNoneError);
                        break;
                    case FtpLoginResult.NotEstablished:
                        p.update(this, 100, ProgressWaitWorkerDialog.MessageType.SocketNotEstablished_FTP);
                        break;
                    case FtpLoginResult.Refused:
                        p.update(this, 100, ProgressWaitWorkerDialog.MessageType.SocketRefused_FTP);
                        break;
                    // Every other login result, including any code not listed above, is shown as
                    // the generic socket failure.
                    default:
                        p.update(this, 100, ProgressWaitWorkerDialog.MessageType.SocketFailed);
                        break;
                }
            }
            // True for Success, and for SuccessSettingFileNone only when fileneed is false. upload
            // passes false and so accepts a device with no setting file yet. download passes true,
            // so the same login result fails there.
            return r == FtpLoginResult.Success || (!fileneed && r == FtpLoginResult.SuccessSettingFileNone);

        }

        #region 画面からの要求

        /// <summary>
        /// 現在タスクの進捗状況を更新するイベント
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        private void updateProgress(ProgressWaitWorkerDialog progress, ProgressWaitWorkerDialog.MessageType type, int value)
        {
            // Both overloads ignore a null dialog, so every worker method can be called with or
            // without a UI.
            if (progress != null)
            {
                progress.update(this, type, value);
            }
        }
        private void updateProgress(ProgressWaitWorkerDialog progress, int value)
        {
            if (progress != null)
            {
                // This overload changes only the percentage and keeps the message the dialog
                // currently shows.
                progress.update(this, value);
            }
        }

        /// <summary>
        /// 接続チェック
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="isMentenance"></param>
        /// <returns></returns>
        public RemoteResult executeConnect(ProgressWaitWorkerDialog progress,bool isMentenance)
        {
            // Runs the connect on a task, passing 0 as a state object the lambda never reads, then
            // blocks on Wait. The caller is held until the connect attempt ends.
            var t = Task.Factory.StartNew<RemoteConst.eRemoteResult>((p) =>
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                try
                {
                    // connect has already posted the specific failure message to the dialog, so
                    // this only turns the failure into ConnectFail.
                    if (!connect(progress, isMentenance))
                    {
                        return RemoteConst.eRemoteResult.ConnectFail;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are unwrapped with App.GetInnerException before logging, so the
                    // root message and stack trace are written together with the device IP.
                    ex = App.GetInnerException(ex);
                    DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
                    return RemoteConst.eRemoteResult.ConnectFail;
                }

                return RemoteConst.eRemoteResult.Success;
            }, 0);

            t.Wait();
            // The result pairs this unit with the outcome, so a caller handling several units can
            // tell which one each result belongs to.
            return new RemoteResult()
            {
                RemoteUnit = this,
                ResultType = t.Result
            };

        }

        /// <summary>
        /// 保全用　システムタイマー設定のリモート設定
        /// IPAddress : IPアドレス
        /// VxTimer : VXタイマー空文字の場合は送らない。
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="utcTime">送付用時刻文字列。クライアント側で作成する。 送付しない場合は null</param>
		/// <param name="timeZone">タイムゾーン補正(単位：分)</param>
        /// <returns></returns>
        public RemoteResult executeMentTimeUpdate(ProgressWaitWorkerDialog progress,string utcTime, int timezone, Data.CmdBuilder.MentSummerTimeUpdate.Param dst)
        {
            // Runs on a task and the caller blocks on Wait. The clock update runs first and summer
            // time second, and either failing ends the sequence.
            var t = Task.Factory.StartNew<RemoteConst.eRemoteResult>(() =>
            {
                try
                {
                    // 現在時刻送付
                    Log.DetailLog.Write("RemoteUnit.executeMentTimeUpdate Start. Id=" + this.RemoteUnitSetting.Id);
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                    // connect is called without isMentenance, so this path never clears history.
                    if (!connect(progress))
                    {
                        Log.DetailLog.Write("RemoteUnit.executeMentTimeUpdate connection error. Id=" + this.RemoteUnitSetting.Id);
                        return RemoteConst.eRemoteResult.ConnectFail;
                    }
                    // A null utcTime skips the clock update and goes straight to the summer-time
                    // step.
                    if (utcTime != null)
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.updateTime, 20);
                        // updateTime gets a null dialog, so only this method's own progress steps
                        // appear. It reuses the connection opened above, and its onetime flag
                        // stays false, so it does not disconnect between the two steps.
                        if (RemoteConst.eRemoteResult.Success != updateTime(null, utcTime, timezone))
                        {
                            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.updateTimeError, 100);
                            Log.DetailLog.Write("RemoteUnit.executeMentTimeUpdate updateTime error. Id=" + this.RemoteUnitSetting.Id);
                            return RemoteConst.eRemoteResult.RemoteFail;
                        }
                    }

                    // サーマータイム
                    if (dst != null)
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.updateSummerTime, 60);
                        // Summer-time settings are sent only when the firmware version value
                        // reported by SocketMng is at least 0x00010002u. Below that, the whole
                        // call ends as RemoteFail with FWVerIsUnsupported, even if the clock
                        // update above succeeded.
                        if (SocketMng.FwVerValue >= 0x00010002u)
                        {
                            if (RemoteConst.eRemoteResult.Success != updateSummerTime(null, dst))
                            {
                                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.updateSummerTimeError, 100);
                                Log.DetailLog.Write("RemoteUnit.executeMentTimeUpdate updateSummerTime error. Id=" + this.RemoteUnitSetting.Id);
                                return RemoteConst.eRemoteResult.RemoteFail;
                            }
                        }
                        else
                        {
                            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.FWVerIsUnsupported, 100);
                            Log.DetailLog.Write(string.Format("updateSummerTime Skip:[{0}]. FwVer=0x{1:X8}", this.RemoteUnitSetting.Id, SocketMng.FwVerValue));
                            return RemoteConst.eRemoteResult.RemoteFail;
                        }
                    }
                    // Reached only when every requested step succeeded, or was skipped because its
                    // argument was null.
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                    Log.DetailLog.Write("RemoteUnit.executeMentTimeUpdate End. Id=" + this.RemoteUnitSetting.Id);
                    return RemoteConst.eRemoteResult.Success;
                }
                catch (Exception ex)
                {
                    // Any exception is reported as a time-update error, whichever step threw it.
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.updateTimeError, 100);
                    ex = App.GetInnerException(ex);
                    DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
                    return RemoteConst.eRemoteResult.RemoteFail;
                }
                finally
                {
                    // Non-leader units are disconnected on every outcome, including exceptions;
                    // the leader keeps its session.
                    if (!isLeader())
                    {
                        disconnect();
                    }
                }
            });
            t.Wait();
            return new RemoteResult()
            {
                RemoteUnit = this,
                ResultType = t.Result
            };

        }

        /// <summary>
        /// 認証更新
        /// </summary>
        /// <returns></returns>
        public RemoteResult executeAuthUpdate(ProgressWaitWorkerDialog progress, string oldPw, string newPw)
        {
            // Runs updatePw on a task and blocks. There is no catch here, so an exception from
            // updatePw is rethrown by Wait inside an AggregateException.
            var t = Task.Factory.StartNew((p) =>
            {
                try
                {
                    return updatePw(progress, oldPw, newPw);
                }
                finally
                {
                    // updatePw keeps a successful non-leader session open; this finally closes it
                    // anyway for non-leaders, so executeAuthUpdate never leaves one connected.
                    if (!isLeader())
                    {
                        disconnect();
                    }
                }
            }, 0);
            t.Wait();
            return new RemoteResult()
            {
                RemoteUnit = this,
                ResultType = t.Result
            };
        }

        /// <summary>
        /// 認証実行
        /// </summary>
        /// <param name="pw"></param>
        /// <returns></returns>
        public RemoteResult executeAuth(ProgressWaitWorkerDialog progress, string pw)
        {
            // Runs auth on a task and blocks on the result. Unlike executeAuthUpdate, nothing is
            // disconnected here, so the connection stays as auth left it.
            var t = Task.Factory.StartNew((p) =>
            {
                // The initial ConnectFail is only a starting value; the catch returns ConnectFail
                // directly and the normal path returns what auth produced.
                RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
                try
                {
                    ret = auth(progress, pw);
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
                    return RemoteConst.eRemoteResult.ConnectFail;
                }

                return ret;
            }, 0);

            t.Wait();
            return new RemoteResult()
            {
                RemoteUnit = this,
                ResultType = t.Result
            };
        }

        /// <summary>
        /// 認証実行
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="pw"></param>
        /// <returns></returns>
        private RemoteConst.eRemoteResult auth(ProgressWaitWorkerDialog progress, string pw)
        {
            // auth is also called by upload for every non-leader unit before any file is touched.
            DetailLog.Write("RemoteUnit.auth Start Id={0}", this.RemoteUnitSetting.Id);
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
            // Connects if needed. A failure returns ConnectFail, which upload uses to stop instead
            // of trying to reset the password.
            if (!connect(progress))
            {
                return RemoteConst.eRemoteResult.ConnectFail;
            }
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.authentication, 20);
            var ret = RemoteConst.eRemoteResult.RemoteFail;

            DetailLog.Write("RemoteUnit.auth Call SocketMng.authExecute Id={0}", this.RemoteUnitSetting.Id);
            // Sends the password to the device; the three response codes handled below decide the
            // outcome.
            var r = SocketMng.authExecute(pw);
            // No response, or the code other, counts as a communication failure and is shown as
            // fail_connection rather than as a wrong password.
            if (r == null || r.ResponseCode == AuthExecute.ReceiveCmd.eResponseCode.other)
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                ret = RemoteConst.eRemoteResult.RemoteFail;
                DetailLog.Write("RemoteUnit.auth End other Error Id={0} ret{1}", this.RemoteUnitSetting.Id, ret);
                return ret;
            }
            // fail means the device rejected the password, so the dialog shows
            // fail_authentication.
            if (r.ResponseCode == AuthExecute.ReceiveCmd.eResponseCode.fail)
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_authentication, 100);
                ret = RemoteConst.eRemoteResult.RemoteFail;
                DetailLog.Write("RemoteUnit.auth End authError Id={0} ret{1}", this.RemoteUnitSetting.Id, ret);
                return ret;
            }
            // On success the dialog moves to 40% and keeps its message, leaving the rest of the
            // range to the caller's later steps.
            if (r.ResponseCode == AuthExecute.ReceiveCmd.eResponseCode.success)
            {
                updateProgress(progress, 40);
                ret = RemoteConst.eRemoteResult.Success;
                DetailLog.Write("RemoteUnit.auth End Id={0} ret{1}", this.RemoteUnitSetting.Id, ret);
            }
            // A response code not matched above returns RemoteFail without posting any message.
            return ret;
        }

        /// <summary>
        /// ダウンロード
        /// </summary>
        /// <param name="isAll"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteResult executeDownload(DownloadInfo info, bool isAll, ProgressWaitWorkerDialog progress)
        {
            // The dialog is passed as the task state and cast back inside, so the worker uses the
            // same instance the caller supplied.
            var t = Task.Factory.StartNew<RemoteConst.eRemoteResult>((p) =>
            {
                try
                {
                    var p2 = p as ProgressWaitWorkerDialog;
                    // download disconnects in its own finally block, so no extra cleanup is needed
                    // here.
                    return download(info, isAll, p2);
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
                    // Any exception that escapes download becomes ConnectFail after it is logged.
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
            }, progress);

            t.Wait();
            return new RemoteResult()
            {
                RemoteUnit = this,
                ResultType = t.Result
            };
        }


        /// <summary>
        /// アップロード
        /// </summary>
        /// <param name="info"></param>
        /// <param name="isAllUpload"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteResult executeUpload(UploadInfo info, bool isAllUpload, ProgressWaitWorkerDialog progress,string pw)
        {
            // Runs upload on a task, with the dialog as task state, and blocks until it returns.
            var t = Task.Factory.StartNew<RemoteConst.eRemoteResult>((p) =>
            {
                // If upload throws, r keeps ConnectFail and that is what the caller receives.
                RemoteConst.eRemoteResult r = RemoteConst.eRemoteResult.ConnectFail;
                try
                {
                    var p2 = p as ProgressWaitWorkerDialog;
                    r = upload(info, isAllUpload, p2,pw);
                    return r;
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
                }
                return r;
            }, progress);

            t.Wait();
            // The upload info is attached as Parameter so callers can see which files the result
            // belongs to.
            return new RemoteResult()
            {
                RemoteUnit = this,
                ResultType = t.Result,
                Parameter = info
            };
        }

        /// <summary>
        /// リモート機器から設定ファイルの読み出し
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public ReceiveConfigurationData executeReceiveConfig(ProgressWaitWorkerDialog progress)
        {
            // Runs receiveConfig on a task and blocks. An exception leaves an empty
            // ReceiveConfigurationData whose IsGet is false.
            var t = Task.Factory.StartNew<ReceiveConfigurationData>((p) =>
            {
                ReceiveConfigurationData ret = new ReceiveConfigurationData();
                try
                {
                    var p2 = p as ProgressWaitWorkerDialog;
                    ret = receiveConfig(p2);
                    return ret;
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
                }
                return ret;
            }, progress);
            t.Wait();
            // Returns the configuration object itself, not a RemoteResult like the other execute
            // methods.
            return t.Result;
        }

        /// <summary>
        /// リモート機器から設定ファイルの読み出し
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public ReceiveConfigurationData receiveConfig(ProgressWaitWorkerDialog progress)
        {
            // An object with IsGet false is returned on every failure path, possibly with some
            // parts already filled in, so callers should check IsGet before using any part.
            ReceiveConfigurationData ret = new ReceiveConfigurationData();
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
            // The connect failure returns before the try block, so its finally and the disconnect
            // are not run.
            if (!connect(progress))
            {
                return ret;
            }
            try
            {
                //UnitConfig
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.receiveConfig, 20);

                // The three configuration reads run in a fixed order: unit, amplifier, then RM.
                // Each is stored only on success, and the first failure returns with the earlier
                // parts already set.
                var cmdGetUnitConfig = SocketMng.getUnitConfig();
                if (cmdGetUnitConfig == null)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    //通信失敗
                    return ret;
                }
                // Any response code other than success is handled like a missing response.
                if (cmdGetUnitConfig.ResponseCode == VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                {
                    ret.GetUnitConfig = cmdGetUnitConfig;
                }
                else
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return ret;
                }

                //AmpConfig
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.receiveConfig, 40);
                var cmdGetAmpConfig = SocketMng.getAmpConfig();
                if (cmdGetAmpConfig == null)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    //通信失敗
                    return ret;
                }
                if (cmdGetAmpConfig.ResponseCode == VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                {
                    ret.GetAmpConfig = cmdGetAmpConfig;
                }
                else
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return ret;
                }

                //RmConfig
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.receiveConfig, 70);
                var cmdGetRmConfig = SocketMng.getRmConfig();
                if (cmdGetRmConfig == null)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    //通信失敗
                    return ret;
                }
                if (cmdGetRmConfig.ResponseCode == VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                {
                    ret.GetRmConfig = cmdGetRmConfig;
                }
                else
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return ret;
                }
                //正常終了
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                // IsGet is set only after all three reads succeeded.
                ret.IsGet = true;
            }
            catch (Exception ex)
            {
                ex = App.GetInnerException(ex);
                DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
            }
            finally
            {
                // Disconnect runs for every unit, the leader included, and any exception it throws
                // is swallowed so it cannot replace the result.
                try
                {
                    disconnect();
                }
                catch (Exception) { }
            }

            return ret;
        }

        /// <summary>
        /// デバイス上の.vxdのsum値と、ローカルのベースのsum値が違う場合はtrue
        /// </summary>
        private bool isSettingFileDiff(string localSumPath, string serverSumPath)
        {
            // Both values are read from sum files by ApplicationContext.GetSumValueFromSumFile.
            uint sumLocal;
            uint sumServer;
            // If either sum file is missing or cannot be read, the method reports a difference,
            // which makes the caller upload the file.
            if( !ApplicationContext.GetSumValueFromSumFile(localSumPath,out sumLocal)
                || !ApplicationContext.GetSumValueFromSumFile(serverSumPath, out sumServer) )
            {
                //どちらか1つが存在しないか、取得できない場合は、アップロード対象
                return true;
            }

            bool ret = false;
            // Equal sums mean the device already holds the same file and the upload can be
            // skipped. For example, 0x1234 locally and 0x1234 on the device give false, while
            // 0x1234 against 0x1235 gives true.
            if (sumLocal != sumServer)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// アップロード
        /// </summary>
        /// <param name="info"></param>
        /// <param name="isAllUpload"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult upload(UploadInfo info, bool isAllUpload, ProgressWaitWorkerDialog progress,string pw)
        {
            // Steps in order: authenticate (non-leader only), enter the update state, log in to
            // FTP, stage and verify the local files, fetch the device's sums, decide per kind what
            // differs, send messages and silence files, then send the setting files. Returns
            // UploadComplete, UploadSkipped, or a failure code.
            DetailLog.Write("RemoteUnit.upload Start Id={0}", this.RemoteUnitSetting.Id);
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            // Only non-leader units authenticate here; the leader skips this step.
            if (!isLeader())
            {
                // auth connects if needed and checks the password.
                ret = auth(progress, pw);
                if (ret != RemoteConst.eRemoteResult.Success)
                {
                    // A connection failure stops the upload at once. Any other authentication
                    // failure falls through to a password update.
                    if (ret == RemoteConst.eRemoteResult.ConnectFail)
                    {
                        return ret;
                    }
                    else
                    {

                        // With oldPw null, updatePw skips the old-password check and sets pw as
                        // the device password, so a unit that rejected pw is given it. If that
                        // also fails, the upload stops with updatePw's result.
                        ret = updatePw(progress, null, pw);
                        if (ret != RemoteConst.eRemoteResult.Success)
                        {
                            DetailLog.Write("RemoteUnit.upload Seq00 Id={0} auth error", this.RemoteUnitSetting.Id);
                            return ret;
                        }

                    }
                }
            }

            // From here the dialog shows the checking phase: 30% now, with more steps up to 80%.
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadChecking, 30);
            DetailLog.Write("RemoteUnit.upload Seq02 FtpManager.Login Id={0}", this.RemoteUnitSetting.Id);
            // A new FTP session is created for each upload; the finally block closes it on every
            // path.
            FtpManager ftpManager = new FtpManager(this);
            // inMode records that the device accepted the update state, so the finally block knows
            // whether to send the leave request.
            bool inMode = false;
            // Stays null until the folder is created, so an early return before that point lets
            // AsyncDeleteDirectory skip the delete.
            string tempRemoteDir = null;
            try
            {

                // Each file kind takes part only when its path is non-empty; a null or empty path
                // means the caller did not supply that kind.
                bool uploadVxd = !string.IsNullOrEmpty(info.Vxd);
                bool uploadVxp = !string.IsNullOrEmpty(info.Vxp);
                bool uploadVxt = !string.IsNullOrEmpty(info.Vxt);
                // The update state is requested only when the main setting file or the .vxp is
                // supplied. An upload of only .vxt or only messages skips it.
                if (uploadVxd || uploadVxp)
                {
                    //保全モード確認
                    DetailLog.Write("RemoteUnit.upload Call mentSystemUpdateStateExecute(true) Id={0}", this.RemoteUnitSetting.Id);
                    // This calls SocketMng directly rather than going through mentenanceStateCmd,
                    // so the request is actually sent to the device.
                    var stateResult = SocketMng.mentSystemUpdateStateExecute(true);
                    if (stateResult == null || stateResult.ResponseCode == MentSystemUpdateState.ReceiveCmd.eResponseCode.other)
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                        DetailLog.Write("RemoteUnit.upload End error Id={0}", this.RemoteUnitSetting.Id);
                        return RemoteConst.eRemoteResult.UploadFail; //保全モード入れなかった
                    }
                    // busy means the device refused the update state, and the upload ends before
                    // any file is touched.
                    if (stateResult.ResponseCode == MentSystemUpdateState.ReceiveCmd.eResponseCode.busy)
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.busy, 100);
                        DetailLog.Write("RemoteUnit.upload End busy error Id={0}", this.RemoteUnitSetting.Id);
                        return RemoteConst.eRemoteResult.UploadFail; //他の人が保全中だった。
                    }
                    // From here any exit, including an exception, sends the leave request in
                    // finally unless inMode is cleared first.
                    inMode = true;
                }
                // Logs in for upload. fileneed is false, so SuccessSettingFileNone is accepted,
                // and rr is kept to decide later whether the device lacks setting files entirely.
                FtpLoginResult rr = ftpManager.Login(true);
                if (!FtpConnectErrorCheck(rr, false, progress))
                {
                    DetailLog.Write("RemoteUnit.upload Seq02_1 FtpManager.Login Fail [{0}]. Id={1}",rr, this.RemoteUnitSetting.Id);
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadChecking, 60);

                // Files are staged in a per-unit temporary folder named with "up" plus the unit
                // Id, so checks and comparisons run on copies and the caller's files are never
                // changed.
                tempRemoteDir = PathManager.CreateTempDirectory(PathManager.TempWorkFolder, "up" + RemoteUnitSetting.Id);
                // The download subfolder receives the device's current sum files for comparison
                // with the staged local sums.
                string downloadSettingFilesPath = Path.Combine(tempRemoteDir, "download");
                if (!Directory.Exists(downloadSettingFilesPath))
                {
                    Directory.CreateDirectory(downloadSettingFilesPath);
                }
                string remoteSumPath = Path.Combine(downloadSettingFilesPath, PathManager.SumDefName);
                string remoteSumpPath = Path.Combine(downloadSettingFilesPath, PathManager.SumpDefName);
                string remoteSumtPath = Path.Combine(downloadSettingFilesPath, PathManager.SumtDefName);
                // The Message subfolder receives the device's message sum file for the per-index
                // comparison.
                string remoteMessagePath = Path.Combine(tempRemoteDir, "Message");
                if (!Directory.Exists(remoteMessagePath))
                {
                    Directory.CreateDirectory(remoteMessagePath);
                }
                string remoteMessageSum = Path.Combine(remoteMessagePath, PathManager.MessageSumFileName);

                string remoteVxdPath = Path.Combine(tempRemoteDir, PathManager.Vx3000DefName);
                string remoteVxdSumPath = Path.Combine(tempRemoteDir, PathManager.SumDefName);
                string remoteVxpPath = Path.Combine(tempRemoteDir, PathManager.Vx3000VxpDefName);
                string remoteVxpSumPath = Path.Combine(tempRemoteDir, PathManager.SumpDefName);
                string remoteVxtPath = Path.Combine(tempRemoteDir, PathManager.Vx3000VxtDefName);
                string remoteVxtSumPath = Path.Combine(tempRemoteDir, PathManager.SumtDefName);

                // An explicit message folder in info.Message takes priority; otherwise one is
                // derived from the .vxd path below.
                string localMessageDir = info.Message;
                if (uploadVxd)
                {
                    // Each setting file is copied with its sum file, whose path comes from
                    // changing the extension of the source path. A missing sum file makes
                    // File.Copy throw, and the general catch reports that as fail_connection.
                    File.Copy(info.Vxd, remoteVxdPath, true);
                    File.Copy(Path.ChangeExtension(info.Vxd, PathManager.SumDefExtension), remoteVxdSumPath, true);
                    if (string.IsNullOrEmpty(info.Message))
                    {
                        // Only a .vxd upload derives the message folder, so an upload without a
                        // .vxd sends messages only if info.Message is set.
                        localMessageDir = PathManager.GetMessageDirPath(info.Vxd, false);
                    }
                }
                if (uploadVxp)
                {
                    File.Copy(info.Vxp, remoteVxpPath, true);
                    File.Copy(Path.ChangeExtension(info.Vxp, PathManager.SumpDefExtension), remoteVxpSumPath, true);
                }
                if (uploadVxt)
                {
                    File.Copy(info.Vxt, remoteVxtPath, true);
                    File.Copy(Path.ChangeExtension(info.Vxt, PathManager.SumtDefExtension), remoteVxtSumPath, true);
                }

                // Message upload is considered only when a message folder is known; otherwise
                // localMessageSum is left empty.
                bool messageUpload = !string.IsNullOrEmpty(localMessageDir);
                string localMessageSum = messageUpload ? Path.Combine(localMessageDir, PathManager.MessageSumFileName) : string.Empty;




                // sum is reused as the out value in each check below, so its starting value is
                // always overwritten before it is compared.
                UInt32 sum = 0xFFFFFFFF;
                if (uploadVxd)
                {
                    // The staged .vxd must pass three checks in order: it is recognised as a
                    // binary file, its sum file yields a value, and that value equals the CRC32
                    // computed over the staged file. The first check that fails ends the upload
                    // with uploadingFileInvalid.
                    if (!XDocMan.IsBinaryFile(remoteVxdPath)
                        || !ApplicationContext.GetSumValueFromSumFile(remoteVxdSumPath, out sum)
                        || sum != DataClass.Utility.CalcSumCheckCRC32(remoteVxdPath))
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadingFileInvalid, 100);
                        DetailLog.Write("RemoteUnit.upload. .vxd sumcheck error.");
                        return RemoteConst.eRemoteResult.UploadFail;
                    }
                }
                if (uploadVxp)
                {
                    // The same three-step check applies to the .vxp, with the format test done by
                    // VXP.Ins.IsSupported.
                    if (!DataClass.VXP.Ins.IsSupported(remoteVxpPath)
                        || !ApplicationContext.GetSumValueFromSumFile(remoteVxpSumPath, out sum)
                        || sum != DataClass.Utility.CalcSumCheckCRC32(remoteVxpPath))
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadingFileInvalid, 100);
                        DetailLog.Write("RemoteUnit.upload. .vxp sumcheck error.");
                        return RemoteConst.eRemoteResult.UploadFail;
                    }
                }
                if (uploadVxt)
                {
                    // The same check applies to the .vxt, using VXT.Ins.IsSupported.
                    if (!DataClass.VXT.Ins.IsSupported(remoteVxtPath)
                        || !ApplicationContext.GetSumValueFromSumFile(remoteVxtSumPath, out sum)
                        || sum != DataClass.Utility.CalcSumCheckCRC32(remoteVxtPath))
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadingFileInvalid, 100);
                        DetailLog.Write("RemoteUnit.upload. .vxt sumcheck error.");
                        return RemoteConst.eRemoteResult.UploadFail;

                    }
                }

                //Seq03
                bool isUploadVxd = false;
                // The staged sum file must still exist before the comparison; if it is missing,
                // the upload ends with uploadingError.
                if (uploadVxd && !File.Exists(remoteVxdSumPath))
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadingError, 100);
                    DetailLog.Write("RemoteUnit.upload. .sum not exists.");
                    return RemoteConst.eRemoteResult.UploadFail;
                }
                // The device's main sum is always fetched, even when no .vxd is being uploaded,
                // because the .vxt check below reads the device's .vxd sum from remoteSumPath.
                ftpManager.DownloadSettingSum(remoteSumPath);
                if (uploadVxd)
                {
                    // The .vxd is sent if the device has no setting file at all, or if the staged
                    // and device sums differ or either cannot be read.
                    if (rr == FtpLoginResult.SuccessSettingFileNone || !ftpManager.isExistsSettingFile(true))
                    {
                        isUploadVxd = true;
                    }
                    else if (isSettingFileDiff(remoteVxdSumPath, remoteSumPath))
                    {
                        isUploadVxd = true;
                    }
                }

                // Progress reaches 65% once the .vxd decision is made.
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadChecking, 65);

                //Seq04
                bool isUploadVxp = false;
                // A supplied .vxp must have its staged sum file; if it does not, the upload ends
                // with uploadingError.
                if (uploadVxp && !File.Exists(remoteVxpSumPath))
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadingError, 100);
                    DetailLog.Write("RemoteUnit.upload. .sump not exists.");
                    return RemoteConst.eRemoteResult.UploadFail;
                }
                // The device's .vxp sum is fetched every time, but it is compared only when a .vxp
                // is being uploaded.
                ftpManager.DownloadSettingFile(PathManager.SumpDefName, remoteSumpPath);
                if (uploadVxp)
                {
                    // A supplied .vxp is sent when the device has no setting file, has no .vxp, or
                    // holds a different sum.
                    isUploadVxp = rr == FtpLoginResult.SuccessSettingFileNone
                        || !ftpManager.IsExistsVxpFile(true)
                        || isSettingFileDiff(remoteVxpSumPath, remoteSumpPath);
                }
                else
                {
                    // When no .vxp is supplied but the device holds one, isUploadVxp is still set;
                    // the send step below then deletes the device's .vxp and its sum instead of
                    // uploading.
                    isUploadVxp = (rr != FtpLoginResult.SuccessSettingFileNone
                        && ftpManager.IsExistsVxpFile(true));
                }

                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadChecking, 70);

                //Seq05
                bool isUploadVxt = false;
                if (uploadVxt)
                {
                    if (!File.Exists(remoteVxtSumPath))
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadingError, 100);
                        DetailLog.Write("RemoteUnit.upload. .sumt not exists.");
                        return RemoteConst.eRemoteResult.UploadFail;
                    }
                    // The device's .vxt sum is fetched only when a .vxt is being uploaded.
                    ftpManager.DownloadSettingFile(PathManager.SumtDefName, remoteSumtPath);
                    // A supplied .vxt is sent when the device has no setting file, has no .vxt, or
                    // holds a different sum.
                    isUploadVxt = rr == FtpLoginResult.SuccessSettingFileNone
                        || !ftpManager.IsExistsVxtFile(true)
                        || isSettingFileDiff(remoteVxtSumPath, remoteSumtPath);

                    // A .vxt sent without a new .vxd must fit the .vxd already on the device. The
                    // Checksum in the staged .vxt's Vx3000SystemConfig is compared with the
                    // device's main sum read from remoteSumPath. An unreadable sum, a failed load,
                    // a null config or a mismatch ends the upload with uploadingVxtFileInvalid.
                    if (!uploadVxd)
                    {
                        DataClass.VXT vxtData = new DataClass.VXT();
                        try
                        {
                            bool sumOk = false;
                            UInt32 vxdSum;
                            if (ApplicationContext.GetSumValueFromSumFile(remoteSumPath, out vxdSum))
                            {
                                if (vxtData.Load(remoteVxtPath) == DataClass.SettingsBase.rcode.Succeeded)
                                {
                                    var vxt = vxtData.Vx3000SystemConfig;
                                    if (vxt != null && vxt.Checksum == vxdSum)
                                    {
                                        sumOk = true;
                                    }
                                }
                            }
                            if (!sumOk)
                            {
                                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadingVxtFileInvalid, 100);
                                DetailLog.Write("RemoteUnit.upload. .sumt's vxd-sum error.");
                                return RemoteConst.eRemoteResult.UploadFail;
                            }
                        }
                        finally
                        {
                            // The loaded VXT is disposed on every exit from the check, including
                            // the early return above.
                            if (vxtData != null)
                            {
                                ((IDisposable)vxtData).Dispose();
                                vxtData = null;
                            }
                        }

                    }

                }

                // Progress reaches 80% when all file decisions are made, before the message
                // comparison.
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploadChecking, 80);

                //Seq06
                Dictionary<int, EvDiffUploadData> uploadDic = null;
                bool isUploadMessage = false;
                long allUploadSize = 0L;
                // Message differences are computed only for an all-upload with a known message
                // folder; otherwise no message file on the device is touched.
                if (messageUpload && isAllUpload)
                {
                    // If the device's message sum cannot be fetched, messages are marked for
                    // upload. If no sum file was written, createEvSumList falls back to all
                    // "00000000" entries, so every non-empty local entry becomes uploadOnly.
                    if (!ftpManager.DownloadMessageSum(remoteMessageSum))
                    {
                        //Messageダウンロード失敗
                        isUploadMessage = true;
                    }
                    uploadDic = createUploadEvDiffList(localMessageDir, localMessageSum, remoteMessageSum, out allUploadSize);
                    // Any per-index difference also marks the message step for upload.
                    if (0 < uploadDic.Count())
                    {
                        isUploadMessage = true;
                    }
                }
                // The dialog switches to the uploading message at 0% before anything is sent.
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploading, 0);

                //Seq07
                DetailLog.Write("RemoteUnit.upload Seq03 Sound Upload Start Id={0}", this.RemoteUnitSetting.Id);
                // Nothing is sent when no part differs. The else branch still sends the silence
                // files for an all-upload and reports UploadSkipped.
                if (isUploadMessage || isUploadVxd || isUploadVxp || isUploadVxt)
                {
                    if (isUploadMessage)
                    {
                        DetailLog.Write("RemoteUnit.upload Seq03 Sound Upload Start Id={0}", this.RemoteUnitSetting.Id);
                        // The per-file loop runs only if the local message sum file exists.
                        // Without it the message step sends nothing, and the device's message sum
                        // is not replaced.
                        if (File.Exists(localMessageSum))
                        {
                            // Moves the FTP session into the device's message folder before the
                            // per-file deletes and uploads.
                            ftpManager.changeMessageDirectory(true);
                            int progVal = 0;
                            long curSize = 0L;
                            long percentSize = allUploadSize;
                            foreach (var f in uploadDic)
                            {
                                int msgIndex = f.Key;
                                // getSoundFileName maps the list index to the device file name
                                // used for both the delete and the upload.
                                string fileName = getSoundFileName(msgIndex);

                                bool deleteMessage = false;
                                bool uploadMessage = false;

                                EvDiffUploadData ed = f.Value;
                                EvDiffUpload d = ed.DiffType;
                                Int64 fileSize = ed.FileSize;
                                // diff deletes the device file and uploads the local one,
                                // serverDelete only deletes, and uploadOnly only uploads.
                                switch (d)
                                {
                                    case EvDiffUpload.diff:
                                        deleteMessage = true;
                                        uploadMessage = true;
                                        break;
                                    case EvDiffUpload.serverDelete:
                                        deleteMessage = true;
                                        break;
                                    case EvDiffUpload.uploadOnly:
                                        uploadMessage = true;
                                        break;
                                }
                                if (deleteMessage)
                                {
                                    ftpManager.DeleteMessageFile(fileName);
                                }
                                if (uploadMessage)
                                {
                                    ftpManager.UploadMessageFile(fileName, Path.Combine(localMessageDir, fileName));
                                }
                                // Delete-only entries add 0 bytes, because createUploadEvDiffList
                                // sizes only the entries that send a file.
                                curSize += fileSize;
                                if (percentSize > 0L)
                                {
                                    // Progress covers 0 to 80 by bytes sent. For example, 250 of
                                    // 1000 bytes gives 250*80/1000 = 20. A zero total skips the
                                    // update so nothing is divided by zero.
                                    int p = (int)(curSize * 80L / percentSize);
                                    // The dialog is updated only when the whole percentage
                                    // changes, so many small files do not flood it.
                                    if (progVal != p)
                                    {
                                        progVal = p;
                                        //更新
                                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploading, progVal);
                                    }
                                }
                            }
                            //最後に.sumをアップロードする
                            ftpManager.UploadMessageFile(PathManager.MessageSumFileName, localMessageSum);
                        }
                        // The message sum file was sent after all per-index files, so the device's
                        // sum changes only once the files it lists are in place.
                        DetailLog.Write("RemoteUnit.upload Seq03 Sound Upload End Id={0}", this.RemoteUnitSetting.Id);
                    }
                    // Progress is set to 80 whether or not any message was actually sent.
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploading, 80);

                    //サイレンスファイルアップロード
                    if (isAllUpload)
                    {
                        DetailLog.Write("RemoteUnit.upload Seq04 MsgSilence Upload Start Id={0}", this.RemoteUnitSetting.Id);
                        // For an all-upload, the three silence files from PathManager (plain,
                        // 100ms and 1sec) are always sent under their own file names, moving
                        // progress from 80 to 86.
                        var msgSilencePath = PathManager.Instance.MsgSilenceFilePath;
                        ftpManager.UploadMessageFile(Path.GetFileName(msgSilencePath), msgSilencePath);
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploading, 82);
                        msgSilencePath = PathManager.Instance.MsgSilence100msFilePath;
                        ftpManager.UploadMessageFile(Path.GetFileName(msgSilencePath), msgSilencePath);
                        updateProgress(progress, 84);
                        msgSilencePath = PathManager.Instance.MsgSilence1secFilePath;
                        ftpManager.UploadMessageFile(Path.GetFileName(msgSilencePath), msgSilencePath);
                        updateProgress(progress, 86);

                        DetailLog.Write("RemoteUnit.upload Seq04 MsgSilence Upload End Id={0}", this.RemoteUnitSetting.Id);
                    }

                    //Seq08
                    if (isUploadVxd)
                    {
                        DetailLog.Write("RemoteUnit.upload Seq05 Setting Upload Start Id={0}", this.RemoteUnitSetting.Id);
                        // The setting file is sent before its sum, and both go to the device's
                        // fixed names rather than the local file names.
                        ftpManager.UploadSettingFile(remoteVxdPath, PathManager.Vx3000DefName);
                        updateProgress(progress, 88);
                        ftpManager.UploadSettingFile(remoteVxdSumPath, PathManager.SumDefName);
                        updateProgress(progress, 90);
                        DetailLog.Write("RemoteUnit.upload Seq05 Setting Upload End Id={0}", this.RemoteUnitSetting.Id);
                    }

                    //Seq09
                    if (isUploadVxp)
                    {
                        DetailLog.Write("RemoteUnit.upload Seq06 .vxp Upload Start Id={0}", this.RemoteUnitSetting.Id);
                        // Whether the .vxp pair is uploaded or deleted depends only on whether the
                        // caller supplied a .vxp.
                        if (uploadVxp)
                        {
                            ftpManager.UploadSettingFile(remoteVxpPath, PathManager.Vx3000VxpDefName);
                            updateProgress(progress, 92);
                            ftpManager.UploadSettingFile(remoteVxpSumPath, PathManager.SumpDefName);
                            updateProgress(progress, 94);
                        }
                        else
                        {
                            // Deletes the device's .vxp and then its sum, the case chosen above
                            // when no .vxp was supplied but the device held one.
                            ftpManager.DeleteSettingFile(PathManager.Vx3000VxpDefName);
                            updateProgress(progress, 92);
                            ftpManager.DeleteSettingFile(PathManager.SumpDefName);
                            updateProgress(progress, 94);
                        }
                        DetailLog.Write("RemoteUnit.upload Seq06 .vxp Upload End Id={0}", this.RemoteUnitSetting.Id);
                    }

                    //Seq10
                    if (isUploadVxt)
                    {
                        DetailLog.Write("RemoteUnit.upload Seq07 .vxt Upload Start Id={0}", this.RemoteUnitSetting.Id);
                        // The .vxt is sent before its sum, moving progress to 96 and then 98.
                        ftpManager.UploadSettingFile(remoteVxtPath, PathManager.Vx3000VxtDefName);
                        updateProgress(progress, 96);
                        ftpManager.UploadSettingFile(remoteVxtSumPath, PathManager.SumtDefName);
                        updateProgress(progress, 98);
                        DetailLog.Write("RemoteUnit.upload Seq07 .vxt Upload End Id={0}", this.RemoteUnitSetting.Id);
                    }

                    // ret is set to Success, but this path returns UploadComplete, not ret.
                    ret = RemoteConst.eRemoteResult.Success;
                    // After a completed send the dialog shows rebooting at 94%.
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.rebooting, 94);
                    DetailLog.Write("RemoteUnit.upload End complete Id={0}", this.RemoteUnitSetting.Id);
                    // inMode is cleared, so the finally block does not send the leave request
                    // after a completed send. The skipped path below does the same; only error
                    // paths and exceptions send it.
                    inMode = false;
                    return RemoteConst.eRemoteResult.UploadComplete;
                }
                else
                {
                    // Even when nothing differs, an all-upload still sends the three silence
                    // files, here moving progress from 60 to 80.
                    if (isAllUpload)
                    {
                        //サイレンスファイルアップロード
                        DetailLog.Write("RemoteUnit.upload Seq04-2 MsgSilence Upload Start Id={0}", this.RemoteUnitSetting.Id);
                        var msgSilencePath = PathManager.Instance.MsgSilenceFilePath;
                        ftpManager.UploadMessageFile(Path.GetFileName(msgSilencePath), msgSilencePath);
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.uploading, 60);
                        msgSilencePath = PathManager.Instance.MsgSilence100msFilePath;
                        ftpManager.UploadMessageFile(Path.GetFileName(msgSilencePath), msgSilencePath);
                        updateProgress(progress, 70);
                        msgSilencePath = PathManager.Instance.MsgSilence1secFilePath;
                        ftpManager.UploadMessageFile(Path.GetFileName(msgSilencePath), msgSilencePath);
                        updateProgress(progress, 80);

                        DetailLog.Write("RemoteUnit.upload Seq04-2 MsgSilence Upload End Id={0}", this.RemoteUnitSetting.Id);
                    }

                    DetailLog.Write("RemoteUnit.upload End skipped Id={0}", this.RemoteUnitSetting.Id);
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.rebooting, 94);
                    inMode = false;
                    // UploadSkipped tells the caller that no setting or message file differed,
                    // even if silence files were sent.
                    return RemoteConst.eRemoteResult.UploadSkipped;

                }
            }
            catch (FtpConnectionException ex)
            {
                // An FTP connection failure carries its FtpLoginResult, which is mapped to a
                // dialog message the same way a failed login would be.
                var ex2 = App.GetInnerException(ex);
                DetailLog.Write("RemoteUnit.upload exception Id={0}, code={1}, ex={2}", this.RemoteUnitSetting.Id, ex.Result, ex2.Message + "\n" + ex2.StackTrace);
                FtpConnectErrorCheck(ex.Result, false, progress);
                return RemoteConst.eRemoteResult.RemoteFail;
            }
            catch (Exception ex)
            {
                // Any other exception, including a file copy error while staging, ends as
                // RemoteFail with fail_connection.
                ex = App.GetInnerException(ex);
                DetailLog.Write("RemoteUnit.upload exception Id={0}, ex={1}", this.RemoteUnitSetting.Id, ex.Message + "\n" + ex.StackTrace);
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                return RemoteConst.eRemoteResult.RemoteFail;
            }
            finally
            {
                // Cleanup runs on every path: the staging folder is deleted in the background, the
                // FTP session is closed, and the update state is left if inMode is still set.
                AsyncDeleteDirectory(tempRemoteDir);
                DetailLog.Write("RemoteUnit.upload Call ftpManager.Close Id={0}", this.RemoteUnitSetting.Id);
                ftpManager.Close();
                if (inMode)
                {
                    // The result of the leave request is not checked.
                    SocketMng.mentSystemUpdateStateExecute(false);
                }
            }
        }

        /// <summary>
        /// システムリセット
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult executeSystemReset(ProgressWaitWorkerDialog progress)
        {
            // Runs on the caller's thread, unlike the execute methods above that use a task, and
            // blocks it for the whole exchange.
            Log.DetailLog.Write("RemoteUnit.executeSystemReset Start Id={0}", this.RemoteUnitSetting.Id);
            if (connect(progress))
            {
                try
                {
                    Log.DetailLog.Write("RemoteUnit.executeSystemReset Call mentSettingUpdateExecute Id={0}", this.RemoteUnitSetting.Id);

                    // Sends the setting-update command. Only a success response counts; a missing
                    // or other response is shown as fail_reboot and returned as ConnectFail.
                    var ret = SocketMng.mentSettingUpdateExecute();
                    if (ret == null || ret.ResponseCode != MentSettingUpdate.ReceiveCmd.eResponseCode.success)
                    {
                        Log.DetailLog.Write("RemoteUnit.executeSystemReset Error mentSettingUpdateExecute Id={0}", this.RemoteUnitSetting.Id);
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_reboot, 100);
                        return RemoteConst.eRemoteResult.ConnectFail;
                    }
                    Log.DetailLog.Write("RemoteUnit.executeSystemReset End Success Id={0}", this.RemoteUnitSetting.Id);
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                    return RemoteConst.eRemoteResult.Success;
                }
                finally
                {
                    // Every unit is disconnected after the command, the leader included, whether
                    // it succeeded or not.
                    disconnect();
                }
            }
            else
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                return RemoteConst.eRemoteResult.ConnectFail;
            }
        }

        /// <summary>
        /// Follows the same pattern as executeSystemReset but sends the timer-setting update; it
        /// also disconnects every unit, the leader included.
        /// </summary>
        public RemoteConst.eRemoteResult executeTimerReset(ProgressWaitWorkerDialog progress)
        {
            Log.DetailLog.Write("RemoteUnit.executeTimerReset Start Id={0}", this.RemoteUnitSetting.Id);
            if (connect(progress))
            {
                try
                {
                    Log.DetailLog.Write("RemoteUnit.executeTimerReset Call mentTimerSettingUpdateExecute Id={0}", this.RemoteUnitSetting.Id);
                    var ret = SocketMng.mentTimerSettingUpdateExecute();
                    if (ret == null || ret.ResponseCode != MentTimerSettingUpdate.ReceiveCmd.eResponseCode.success)
                    {
                        Log.DetailLog.Write("RemoteUnit.executeTimerReset Error mentTimerSettingUpdateExecute Id={0}", this.RemoteUnitSetting.Id);
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_reboot, 100);
                        return RemoteConst.eRemoteResult.ConnectFail;
                    }
                    Log.DetailLog.Write("RemoteUnit.executeTimerReset End Success Id={0}", this.RemoteUnitSetting.Id);
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                    return RemoteConst.eRemoteResult.Success;
                }
                finally
                {
                    disconnect();
                }
            }
            else
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                return RemoteConst.eRemoteResult.ConnectFail;
            }
        }

        /// <summary>
        /// ダウンロード
        /// </summary>
        /// <param name="isAll"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult download(DownloadInfo info, bool isAll, ProgressWaitWorkerDialog progress)
        {
            // Steps: FTP login, check that the device has a setting file, stage the requested
            // files and (for an all-download with a .vxd) the message files in a temporary folder,
            // then copy them to the caller's paths.
            DetailLog.Write("RemoteUnit.download Start Id=" + this.RemoteUnitSetting.Id);
            // ret stays ConnectFail unless the transfer finishes. The catches below leave it
            // unchanged, so exceptions surface as ConnectFail.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            // The dialog shows ready at 10% before the login.
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.ready, 10);

            string tempLocalDir = null;
            // A new FTP session is created for each download; the finally block closes it.
            FtpManager ftpManager = new FtpManager(this);
            try
            {
                // 接続 設定ファイルのダウンロード
                FtpLoginResult rr = ftpManager.Login(false);
                // fileneed is true, so a device without a setting file fails here with
                // downloadFileNoneError and returns RemoteFail. Other login failures return
                // ConnectFail.
                if (!FtpConnectErrorCheck(rr, true, progress))
                {
                    if (rr == FtpLoginResult.SuccessSettingFileNone)
                    {
                        return RemoteConst.eRemoteResult.RemoteFail;
                    }
                    else
                    {
                        return RemoteConst.eRemoteResult.ConnectFail;
                    }
                }
                // A second check after login: if the setting file is missing, the dialog shows
                // downloadFileNoneError and the call returns RemoteFail.
                if (!ftpManager.isExistsSettingFile(true))
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.downloadFileNoneError, 100);
                    return RemoteConst.eRemoteResult.RemoteFail;
                }
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.downloading, 15);
                //ダウンロード開始

                bool downloadVxd = !string.IsNullOrEmpty(info.Vxd);
                // As with upload, each kind is requested only when its destination path is
                // non-empty.
                bool downloadVxp = !string.IsNullOrEmpty(info.Vxp);
                bool downloadVxt = !string.IsNullOrEmpty(info.Vxt);

                // Staging paths stay empty for kinds that are not requested.
                string localVxd = string.Empty;
                string localVxdSum = string.Empty;
                string localVxp = string.Empty;
                string localVxpSum = string.Empty;
                string localVxt = string.Empty;
                string localVxtSum = string.Empty;
                string messageSam = string.Empty;
                string messageSum = string.Empty;

                // Files are fetched first into a per-unit temporary folder named with "down" plus
                // the unit Id, and are copied to the caller's paths only after all transfers end.
                tempLocalDir = PathManager.CreateTempDirectory(PathManager.TempWorkFolder, "down" + this.RemoteUnitSetting.Id);

                
                // A .vxd is staged under its destination file name. When no .vxt path is given,
                // the .vxt and its sum are staged beside it under the .vxd's base name, so the
                // .vxt is always fetched with a .vxd.
                if (downloadVxd)
                {
                    //vxp,vxtから.vxdを探すときはvxdのファイル名からvxp,vxtファイル名を作成する。
                    localVxd = Path.Combine(tempLocalDir, Path.GetFileName(info.Vxd));
                    localVxdSum = Path.ChangeExtension(localVxd, PathManager.SumDefExtension);
                    if (!downloadVxt)
                    {
                        localVxt = Path.ChangeExtension(localVxd, PathManager.Vx3000VxtDefExtension);
                        localVxtSum = Path.ChangeExtension(localVxd, PathManager.SumtDefExtension);
                    }
                    // Message files are staged in the message folder that PathManager derives for
                    // the staged .vxd, and the folder is created now so the downloads can write
                    // into it.
                    messageSam = PathManager.GetMessageDirPath(localVxd, false);
                    messageSum = Path.Combine(messageSam, PathManager.MessageSumFileName);
                    Directory.CreateDirectory(messageSam);
                }
                if (downloadVxp)
                {
                    // The .vxp and its sum are staged under the destination file name.
                    localVxp = Path.Combine(tempLocalDir, Path.GetFileName(info.Vxp));
                    localVxpSum = Path.ChangeExtension(localVxp, PathManager.SumpDefExtension);
                    Directory.CreateDirectory(tempLocalDir);
                }
                if (downloadVxt)
                {
                    // An explicit .vxt path sets the staged .vxt name and overrides the default
                    // derived from the .vxd.
                    localVxt = Path.Combine(tempLocalDir, Path.GetFileName(info.Vxt));
                    localVxtSum = Path.ChangeExtension(localVxt, PathManager.SumtDefExtension);
                    Directory.CreateDirectory(tempLocalDir);
                }

                // Nothing is transferred unless at least one kind is requested; otherwise the
                // dialog shows skipped and ret stays ConnectFail.
                if (downloadVxd || downloadVxp || downloadVxt)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.downloading, 20);
                    Dictionary<int, EvDiffDownloadData> dic = null;
                    long allDownloadSize = 0L;
                    // Message files are compared and fetched only when a .vxd is requested and
                    // isAll is set.
                    if (downloadVxd && isAll)
                    {
                        //吹き込みメッセージ 差分取得＆ダウンロード
                        ftpManager.DownloadMessageSum(messageSum);
                        // The device's message sum is fetched into the staged message folder, then
                        // turned into a per-index action list with the total bytes to fetch.
                        dic = createDownloadEvDiffList(messageSum, out allDownloadSize,ftpManager);
                    }
                    // dic is null when messages were not requested, and the null-conditional turns
                    // that into false.
                    if (dic?.Count > 0)
                    {
                        // Moves the FTP session into the device's message folder before the
                        // per-file downloads.
                        ftpManager.changeMessageDirectory(true);
                        // Download progress runs from 20 to 90 by bytes. For example, 500 of 1000
                        // bytes gives 20 + 500*70/1000 = 55.
                        int progVal = 20;
                        long curSize = 0;
                        long percentSize = allDownloadSize;

                        foreach (var kv in dic)
                        {
                            string fileName = getSoundFileName(kv.Key);
                            // Indexes for which getSoundFileName returns null or empty (0 to 7)
                            // are skipped without touching progress.
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                string filePath = Path.Combine(messageSam, fileName);
                                int value;
                                switch (kv.Value.DiffType)
                                {
                                    // localDelete removes a staged copy if one exists; nothing is
                                    // fetched.
                                    case EvDiffDownload.localDelete:
                                        if (File.Exists(filePath))
                                            File.Delete(filePath);
                                        break;
                                    // downloadOnly deletes any staged copy first, then fetches the
                                    // device file in its place.
                                    case EvDiffDownload.downloadOnly:
                                        if (File.Exists(filePath))
                                            File.Delete(filePath);
                                        ftpManager.DownloadMessage(fileName, filePath);
                                        break;
                                    // Any other diff type is skipped without adding to the
                                    // progress size; createDownloadEvDiffList produces only the
                                    // two types above.
                                    default:
                                        continue;
                                }
                                curSize += kv.Value.FileSize;
                                // A zero total leaves the value at 20, so nothing is divided by
                                // zero.
                                value = 20 + (percentSize > 0L ? (int)(curSize * 70L / percentSize) : 0);
                                if (value != progVal)
                                {
                                    progVal = value;
                                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.downloading, progVal);
                                }
                            }
                        }
                    }
                    // Old staged files are deleted before each fetch, so a transfer that writes
                    // nothing cannot leave an earlier copy that passes the existence checks below.
                    if (downloadVxd)
                    {
                        if (File.Exists(localVxd))
                        {
                            File.Delete(localVxd);
                        }
                        if (File.Exists(localVxdSum))
                        {
                            File.Delete(localVxdSum);
                        }
                        // The setting file and its sum are fetched from the device's fixed names
                        // into the staged local names, and progress moves to 91.
                        ftpManager.DownloadSetting(PathManager.Vx3000DefName, localVxd);
                        ftpManager.DownloadSetting(PathManager.SumDefName, localVxdSum);
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.downloading, 91);
                    }
                    if (downloadVxp)
                    {
                        if (File.Exists(localVxp))
                        {
                            File.Delete(localVxp);
                        }
                        if (File.Exists(localVxpSum))
                        {
                            File.Delete(localVxpSum);
                        }
                        // The .vxp pair is fetched the same way, moving progress to 92.
                        ftpManager.DownloadSetting(PathManager.Vx3000VxpDefName, localVxp);
                        ftpManager.DownloadSetting(PathManager.SumpDefName, localVxpSum);
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.downloading, 92);
                    }
                    // The .vxt is fetched both when requested and when it comes with a .vxd.
                    if (downloadVxd || downloadVxt)
                    {
                        if (File.Exists(localVxt))
                        {
                            File.Delete(localVxt);
                        }
                        if (File.Exists(localVxtSum))
                        {
                            File.Delete(localVxtSum);
                        }
                        ftpManager.DownloadSetting(PathManager.Vx3000VxtDefName, localVxt);
                        ftpManager.DownloadSetting(PathManager.SumtDefName, localVxtSum);
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.downloading, 93);
                    }
                    // Only now are results moved to the caller's paths, after every transfer has
                    // ended.
                    if (downloadVxd)
                    {
                        string vxdSumPath = Path.ChangeExtension(info.Vxd, PathManager.SumDefExtension);
                        string soundDir = PathManager.GetMessageDirPath(info.Vxd, false);

                        // Both the staged .vxd and its sum must exist. Then both are copied over
                        // the destination, and the staged message folder is copied into the
                        // destination's message folder.
                        if (File.Exists(localVxd) && File.Exists(localVxdSum))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(info.Vxd));
                            PathManager.FileCopy(localVxd, info.Vxd, true, false, true);
                            PathManager.FileCopy(localVxdSum, vxdSumPath, true, false, true);
                            PathManager.SoundDataCopy(messageSam, soundDir, false, true);
                        }
                        else
                        {
                            // If either staged file is missing, the destination .vxd, its sum and
                            // its message folder are deleted, so no stale local copy remains next
                            // to a failed download.
                            if (File.Exists(info.Vxd))
                            {
                                File.Delete(info.Vxd);
                            }
                            if (File.Exists(vxdSumPath))
                            {
                                File.Delete(vxdSumPath);
                            }
                            PathManager.DirectoryDelete(soundDir, true);
                        }



                    }
                    // The .vxp is copied only when both staged files exist. Unlike the .vxd, a
                    // missing .vxp leaves any existing destination file in place.
                    if (downloadVxp && File.Exists(localVxp) && File.Exists(localVxpSum))
                    {
                        PathManager.FileCopy(localVxp, info.Vxp, true, false, true);
                        PathManager.FileCopy(localVxpSum, Path.ChangeExtension(info.Vxp, PathManager.SumpDefExtension), true, false, true);
                    }

                    if (downloadVxd || downloadVxt)
                    {
                        // The .vxt goes to info.Vxt when given, otherwise beside info.Vxd with the
                        // .vxt extension, matching where it was staged.
                        string savePath = downloadVxt ? info.Vxt : Path.ChangeExtension(info.Vxd, PathManager.Vx3000VxtDefExtension);
                        string savePath_Sum = Path.ChangeExtension(savePath, PathManager.SumtDefExtension);
                        // A missing staged .vxt or sum deletes the destination pair instead of
                        // copying.
                        if (File.Exists(localVxt) && File.Exists(localVxtSum))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
                            PathManager.FileCopy(localVxt, savePath, true, false, true);
                            PathManager.FileCopy(localVxtSum, savePath_Sum, true, false, true);
                        }
                        else
                        {
                            if (File.Exists(savePath))
                            {
                                File.Delete(savePath);
                            }
                            if (File.Exists(savePath_Sum))
                            {
                                File.Delete(savePath_Sum);
                            }
                        }
                    }
                    // Success is reached only after all copies; any exception skips it and leaves
                    // ConnectFail.
                    ret = RemoteConst.eRemoteResult.Success;
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                }
                else
                {
                    // No kind requested: the dialog shows skipped and the result stays
                    // ConnectFail.
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.skipped, 100);
                }
            }
            catch (FtpConnectionException ex2)
            {
                var ex = App.GetInnerException(ex2);
                // An FTP connection failure is logged with its result code, then mapped to a
                // dialog message as a login with fileneed true would be.
                DetailLog.Write("RemoteUnit.download FtpConnectionException Id={0}, code={1}, ex={2}", this.RemoteUnitSetting.Id, ex2.Result, ex.Message + "\n" + ex.StackTrace);
                FtpConnectErrorCheck(ex2.Result, true, progress);
            }
            catch (Exception ex)
            {
                // Any other exception is logged and shown as fail_connection, with the result left
                // as ConnectFail.
                ex = App.GetInnerException(ex);
                DetailLog.Write("RemoteUnit.download exception Id={0}, ex={1}", this.RemoteUnitSetting.Id, ex.Message + "\n" + ex.StackTrace);
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);

            }
            finally
            {
                // Cleanup: the staging folder is deleted in the background, the FTP session is
                // closed, and the socket is disconnected for every unit, the leader included.
                AsyncDeleteDirectory(tempLocalDir);
                ftpManager.Close();
                // 切断
                disconnect();
            }

            return ret;
        }

        /// <summary>
        /// The per-index action for a download. createDownloadEvDiffList produces only localDelete
        /// and downloadOnly.
        /// </summary>
        enum EvDiffDownload
        {
            none
            ,diff
            ,localDelete
            ,downloadOnly

        }
        /// <summary>
        /// The per-index action for an upload. createUploadEvDiffList stores only diff,
        /// serverDelete and uploadOnly, never none.
        /// </summary>
        enum EvDiffUpload
        {
            none
            ,diff
            ,serverDelete
            ,uploadOnly
        }

        /// <summary>
        /// Pairs an upload action with the local file size used for progress; the size is 0 for a
        /// delete-only entry.
        /// </summary>
        class EvDiffUploadData
        {
            public EvDiffUpload DiffType
            {
                get;
                set;
            }
            public Int64 FileSize
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Pairs a download action with the device file size reported over FTP; the size is 0 for a
        /// delete.
        /// </summary>
        class EvDiffDownloadData
        {
            public EvDiffDownload DiffType
            {
                get;
                set;
            }
            public Int64 FileSize
            {
                get;
                set;
            }
        }

        /// <summary>
        /// 新旧文章evの差分リストを作成
        /// </summary>
        /// <param name="evSumPath"></param>
        /// <returns></returns>
        private List<string> createEvSumList(string evSumPath)
        {
            // Starts as 1032 entries of "00000000", the value the diff code treats as no file.
            // Indexes the sum file does not reach therefore compare as absent.
            List<string> ret = Enumerable.Repeat("00000000", 1032).ToList();
            try
            {
                // The file is opened read-only with shared read and read as ASCII text, one entry
                // per line after the first.
                using (var fs = new FileStream(evSumPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var str = new StreamReader(fs, Encoding.ASCII))
                {
                    //version
                    str.ReadLine();
                    string d;
                    int i=0;
                    // Lines fill indexes in order from 0, after the first line was skipped above.
                    // The loop stops at end of file or after 1032 entries, so extra lines are
                    // ignored and the list never grows.
                    while(!str.EndOfStream && i<ret.Count)
                    {
                        d = str.ReadLine();
                        ret[i++] = d;
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // An ArgumentOutOfRangeException is only traced, not written to the detail log;
                // the entries filled so far are returned.
                Trace.WriteLine("createEvSumList(). ArgumentOutOfRangeException");
            }
            catch (Exception ex)
            {
                // Any other error, such as a missing file, is logged, and the list is returned
                // with the defaults plus any lines already read.
                ex = App.GetInnerException(ex);
                DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
            }
            return ret;
        }

        /// <summary>
        /// Compares the local and device message sum lists index by index and returns only the
        /// indexes that need work, with the total bytes to upload.
        /// </summary>
        private Dictionary<int, EvDiffUploadData> createUploadEvDiffList(string localEvDir, string localEvSumPath, string serverEvSumPath, out Int64 allUploadSize)
        {
            //関数が呼ばれた時点で、ファイルのダウンロードは完了している
            var localEv = createEvSumList(localEvSumPath);
            var serverEv = createEvSumList(serverEvSumPath);
            allUploadSize = 0L;

            Dictionary<int, EvDiffUploadData> ret = new Dictionary<int, EvDiffUploadData>();
            // Both lists come from createEvSumList and so always have 1032 entries, which makes
            // this check pass every time.
            if (localEv.Count() == serverEv.Count())
            {
                //差分リスト作成
                for (int i = 0; i < localEv.Count(); i++)
                {
                    EvDiffUpload d = EvDiffUpload.none;
                    string s1 = localEv[i];
                    string s2 = serverEv[i];
                    // Matching entries, including two "00000000" entries, need no action and are
                    // not stored.
                    if (s1 == s2)
                    {
                        d = EvDiffUpload.none;
                        continue;
                    }
                    else if (s1 == "00000000" && s2 != "00000000")
                    {
                        // Empty locally but present on the device: the device file is deleted.
                        d = EvDiffUpload.serverDelete;
                    }
                    else if (s1 != "00000000" && s2 == "00000000")
                    {
                        // Present locally but empty on the device: the local file is uploaded
                        // without a delete.
                        d = EvDiffUpload.uploadOnly;
                    }
                    else
                    {
                        // Present on both sides with different sums: the device file is deleted
                        // and the local file uploaded.
                        d = EvDiffUpload.diff;
                    }
                    if (d != EvDiffUpload.none)
                    {
                        Int64 fileSize = 0L;
                        // Only entries that send a file are sized. FileInfo.Length throws if the
                        // local file is missing, and that exception reaches upload's general
                        // catch.
                        if (d == EvDiffUpload.diff || d == EvDiffUpload.uploadOnly)
                        {
                            var evFile = new FileInfo(Path.Combine(localEvDir, getSoundFileName(i)));
                            fileSize = evFile.Length;
                            allUploadSize += fileSize;
                        }
                        EvDiffUploadData b = new EvDiffUploadData()
                        {
                            DiffType = d,
                            FileSize = fileSize
                        };
                        // For example, index 9 with local "1A2B3C4D" and device "00000000" is
                        // stored as uploadOnly with the local file's size.
                        ret.Add(i, b);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// リモート機器の、文章EVののSUMファイルを解析して、.evをダウンロードするリストを作成する。
        /// マスター機器の新旧案内文章npc比較
        /// </summary>
        /// <param name="serverEvSumPath"></param>
        /// <returns></returns>
        private Dictionary<int, EvDiffDownloadData> createDownloadEvDiffList(string serverEvSumPath, out Int64 allDownloadSize,FtpManager ftpManager)
        {
            // Builds the list from the device's sum alone, without a local comparison. Every one
            // of the 1032 indexes gets an entry, so every present file is fetched again, even if
            // an identical copy exists locally.
            var newMsg = createEvSumList(serverEvSumPath);
            allDownloadSize = 0L;

            var ret = new Dictionary<int, EvDiffDownloadData>();
            for (int i = 0; i < newMsg.Count(); i++)
            {
                EvDiffDownload d;
                Int64 fileSize = 0L;
                // "00000000" means the device has no file at this index, so the local copy is
                // removed.
                if (newMsg[i] == "00000000")
                {
                    //マスター機器で削除されているので、削除する
                    d = EvDiffDownload.localDelete;
                }
                else
                {
                    //マスター機器で存在するので、ダウンロードで上書きする
                    d = EvDiffDownload.downloadOnly;

                    // Asks the device for each present file's size over the caller's FTP session,
                    // one request per index, and adds it to the total used for progress.
                    fileSize = ftpManager.getMessageSize(getSoundFileName(i));

                    allDownloadSize += fileSize;
                }
                ret.Add(i, new EvDiffDownloadData()
                {
                    DiffType = d,
                    FileSize = fileSize
                });
            }
            return ret;
        }

        /// <summary>
        /// 音声ファイル名
        /// </summary>
        /// <param name="soundIndex"></param>
        /// <returns></returns>
        private string getSoundFileName(int soundIndex)
        {
            string ret = null;
            // Indexes 0 to 7 have no file name and return null. From 8 on, the index minus 8 is
            // passed to PathManager, so 8 gives GetSyllableFilename(0) and 20 gives
            // GetSyllableFilename(12). Negative indexes also pass, so -1 gives
            // GetSyllableFilename(-9).
            if (soundIndex < 0 || 8 <= soundIndex)
            {
                ret = PathManager.GetSyllableFilename(soundIndex  - 8);
            }
            return ret;
        }



        /// <summary>
        /// Deletes a folder tree on a background task without waiting. A null path is ignored and
        /// any error is swallowed, so callers never see a delete failure and the folder may still
        /// exist when they return.
        /// </summary>
        private void AsyncDeleteDirectory(string path)
        {
            if (path == null)
            {
                return;
            }
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    Directory.Delete(path, true);
                }
                catch
                {
                }
            });
        }
        #endregion

        #region 状態情報取得


        /// <summary>
        /// 状態情報取得 親機情報
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="isIPv6"></param>
        /// <param name="IPAddress"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateLeader(ProgressWaitWorkerDialog progress, out int unitId, out bool isIPv6, out byte[] IPAddress)
        {
            // Uses the current connection and neither connects nor disconnects. The out values
            // stay -1, false and null unless the device answers with success.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            unitId = -1;
            isIPv6 = false;
            IPAddress = null;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getSetting, 10);
            GetStateLeader.ReceiveCmd leader = this.SocketMng.getStateLeader();
            if (leader != null && leader.ResponseCode == GetStateLeader.ReceiveCmd.eResponseCode.success)
            {
                // The device's UnitID is cast to int for the out parameter.
                unitId = (int)leader.UnitID;
                isIPv6 = leader.IsIPv6;
                IPAddress = leader.IpAddress;
                ret = RemoteConst.eRemoteResult.Success;
            }

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getSetting, 100);
            return ret;
        }

        /// <summary>
        /// 状態情報取得 放送情報
        /// </summary>
        /// <param name="basePatternId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateBasePattern(ProgressWaitWorkerDialog progress, out int basePatternId)
        {
            // Same pattern: current session only; basePatternId stays -1 unless the response is
            // success.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            basePatternId = -1;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getBroadcasting, 10);
            GetStateBasePattern.ReceiveCmd coll = this.SocketMng.getStateBasePattern();
            if (coll != null && coll.ResponseCode == GetStateBasePattern.ReceiveCmd.eResponseCode.success)
            {
                basePatternId = coll.BasePatternNo;
                ret = RemoteConst.eRemoteResult.Success;
            }
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getBroadcasting, 100);
            return ret;
        }

        /// <summary>
        /// 放送総合パターン状態情報取得
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="startPatternNo"></param>
        /// <param name="count"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateBroadcastingPattern(ProgressWaitWorkerDialog progress,
            UInt16 startPatternNo, UInt16 count, out byte[] state)
        {
            // Asks for pattern states from startPatternNo for count entries; state stays null
            // unless the response is success.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            state = null;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getBroadcasting, 10);
            GetStateBroadcastingPattern.ReceiveCmd coll = this.SocketMng.getStateBroadcastingPattern(startPatternNo, count);
            if (coll != null && coll.ResponseCode == GetStateBroadcastingPattern.ReceiveCmd.eResponseCode.success)
            {
                state = coll.State;
                ret = RemoteConst.eRemoteResult.Success;
            }
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getBroadcasting, 100);
            return ret;
        }

        /// <summary>
        /// 緊急総合パターン状態情報取得
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="startPatternNo"></param>
        /// <param name="count"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateEmergencyPattern(ProgressWaitWorkerDialog progress,
               UInt16 startPatternNo, UInt16 count, out byte[] state)
        {
            // The emergency counterpart of the broadcasting query above, with the same range
            // arguments and the same null-on-failure rule.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            state = null;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getBroadcasting, 10);
            GetStateEmergencyPattern.ReceiveCmd coll = this.SocketMng.getStateEmergencyPattern(startPatternNo, count);
            if (coll != null && coll.ResponseCode == GetStateEmergencyPattern.ReceiveCmd.eResponseCode.success)
            {
                state = coll.State;
                ret = RemoteConst.eRemoteResult.Success;
            }
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getBroadcasting, 100);
            return ret;
        }

        /// <summary>
        /// 状態情報取得 緊急情報
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="phase"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateEmergencySeq(ProgressWaitWorkerDialog progress, out UInt16[] phase)
        {
            // Returns the emergency phase array from the current session, or null with
            // ConnectFail.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            phase = null;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getBroadcasting, 10);
            GetStateEmergencySeq.ReceiveCmd coll = this.SocketMng.getStateEmergencySeq();
            if (coll != null && coll.ResponseCode == GetStateEmergencySeq.ReceiveCmd.eResponseCode.success)
            {
                phase = coll.Phase;
                ret = RemoteConst.eRemoteResult.Success;
            }

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getBroadcasting, 100);
            return ret;
        }

        /// <summary>
        /// 状態情報取得 制御端子情報VX
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateControlTermVx(ProgressWaitWorkerDialog progress, UInt16 unitId, out UInt16[] input, out UInt16[] output)
        {
            // The input state is read first, and the output state is requested only after input
            // succeeds. Both arrays are set only when both reads succeed, so a partial result is
            // never returned.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            input = null;
            output = null;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 10);
            GetStateControlInputVx.ReceiveCmd coll = this.SocketMng.getStateControlInputVx(unitId);
            if (coll != null && coll.ResponseCode == GetStateControlInputVx.ReceiveCmd.eResponseCode.success)
            {
                GetStateControlOutputVx.ReceiveCmd coll2 = this.SocketMng.getStateControlOutputVx(unitId);
                if (coll2 != null && coll2.ResponseCode == GetStateControlOutputVx.ReceiveCmd.eResponseCode.success)
                {
                    input = coll.State;
                    output = coll2.State;
                    ret = RemoteConst.eRemoteResult.Success;
                }
            }
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 100);
            return ret;
        }
        /// <summary>
        /// 状態情報取得 制御端子情報NW
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateControlTermNw(ProgressWaitWorkerDialog progress, UInt16 unitId, out UInt16[] input, out UInt16[] output)
        {
            // The NW counterpart of getStateControlTermVx, with the same input-then-output order
            // and the same all-or-nothing assignment.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            input = null;
            output = null;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 10);
            GetStateControlInputNw.ReceiveCmd coll = this.SocketMng.getStateControlInputNw(unitId);
            if (coll != null && coll.ResponseCode == GetStateControlInputNw.ReceiveCmd.eResponseCode.success)
            {
                GetStateControlOutputNw.ReceiveCmd coll2 = this.SocketMng.getStateControlOutputNw(unitId);
                if (coll2 != null && coll2.ResponseCode == GetStateControlOutputNw.ReceiveCmd.eResponseCode.success)
                {
                    input = coll.State;
                    output = coll2.State;
                    ret = RemoteConst.eRemoteResult.Success;
                }
            }

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 100);
            return ret;
        }

        /// <summary>
        /// 状態情報取得 放音情報VX
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateBroadcastingSoundVx(ProgressWaitWorkerDialog progress, UInt16 unitId, out OutputSound[] sound)
        {
            // Reads the sound output state of one VX unit; sound stays null unless the response is
            // success.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            sound = null;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 10);
            GetStateBroadcastingSoundVx.ReceiveCmd coll = this.SocketMng.getStateBroadcastingSoundVx(unitId);
            if (coll != null && coll.ResponseCode == GetStateBroadcastingSoundVx.ReceiveCmd.eResponseCode.success)
            {
                sound = coll.Sound;
                ret = RemoteConst.eRemoteResult.Success;
            }
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 100);
            return ret;
        }


        /// <summary>
        /// 状態情報取得 放音情報NW
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateBroadcastingSoundNw(ProgressWaitWorkerDialog progress, UInt16 unitId, out OutputSound[] sound)
        {
            // The NW counterpart of the sound query above.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            sound = null;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 10);
            GetStateBroadcastingSoundNw.ReceiveCmd coll = this.SocketMng.getStateBroadcastingSoundNw(unitId);
            if (coll != null && coll.ResponseCode == GetStateBroadcastingSoundNw.ReceiveCmd.eResponseCode.success)
            {
                sound = coll.Sound;
                ret = RemoteConst.eRemoteResult.Success;
            }
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 100);
            return ret;
        }


        /// <summary>
        /// 状態情報取得 主要装置障害情報
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult getStateMainFailure(ProgressWaitWorkerDialog progress, UInt16 unitId, out byte[] state)
        {
            // Reads one unit's main failure state; state stays null unless the response is
            // success.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            state = null;

            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 10);
            GetStateMainFailure.ReceiveCmd coll = this.SocketMng.getStateMainFailure(unitId);
            if (coll != null && coll.ResponseCode == GetStateMainFailure.ReceiveCmd.eResponseCode.success)
            {
                state = coll.State;
                ret = RemoteConst.eRemoteResult.Success;
            }
            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getStateTerminal, 100);
            return ret;
        }
        #endregion

        #region 保全操作

        /// <summary>
        /// 保全用　内部タイマー時刻の取得
        /// </summary>
        /// <returns></returns>
        public string getTime()
        {
            // Does not connect; it relies on a session opened elsewhere. Returns null on any
            // failure, including an exception.
            string ret = null;
            bool inMode = false;
            try
            {
                // mentenanceStateCmd returns true for every command type as written, so inMode
                // becomes true without any request to the device.
                if (!mentenanceStateCmd(eCmdType.MentTimeGet, true, null))
                {
                    return ret;
                }
                inMode = true;
                MentTimeGet.ReceiveCmd cmd = SocketMng.getMentTime();
                if (cmd == null || cmd.ResponseCode != MentTimeGet.ReceiveCmd.eResponseCode.success)
                {
                    return ret;
                }
                // The timer string is returned as the device sent it, without parsing.
                ret = cmd.TimerStr;

            }
            catch (Exception ex)
            {
                ex = App.GetInnerException(ex);
                DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(eCmdType.MentTimeGet, false, null);
                }
            }
            return ret;
        }
        
        /// <summary>
        /// サマータイム情報取得
        /// </summary>
        /// <returns>null...次のいずれかのケース
        ///          １…接続できないケース
        ///          ２…ファームバージョンが対応していないケース
        ///          ３…サマータイムを取ってこれなかったケース（接続方法とか、ロックだったとか、何かのエラーとか）
        ///          </returns>
        public byte[] getSummerTimeInfo(out bool unsupported)
        {
            // unsupported is set only on the firmware branch. A null result with unsupported false
            // therefore means no connection or a failed read.
            unsupported = false;

            // Does not connect on its own; without an open socket it returns null at once.
            if (!SocketMng.IsConnect)
                return null;

            // Devices whose firmware version value is below 0x00010002u are not asked at all; the
            // skip is logged with the value in hex.
            if (SocketMng.FwVerValue < 0x00010002u)
            {
                DetailLog.Write(string.Format("getSummerTimeInfo Skip:[{0}]. FwVer=0x{1:X8}", this.IpAddress, SocketMng.FwVerValue));
                unsupported = true;
                return null;
            }

            bool inMode = false;
            try
            {
                if (!mentenanceStateCmd(eCmdType.MentSummerTimeGet, true, null))
                {
                    return null;
                }
                inMode = true;

                VxCommandBaseClass.ReceiveCmd cmd = SocketMng.getMentSummerTime();
                if (cmd == null || cmd.ResponseCode != VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                {
                    return null;
                }

                // Returns the raw payload bytes of the response; decoding them is left to the
                // caller.
                return cmd.ResponseData.PayloadData;
            }
            catch (Exception ex)
            {
                ex = App.GetInnerException(ex);
                DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(eCmdType.MentTimeGet, false, null);
                }
            }
            return null;
        }

        /// <summary>
        /// 保全処理排他制御コマンド対象
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool isMentenanceCmdTarget(eCmdType type)
        {
            // Returns false for every command type, so mentenanceStateCmd never sends the state
            // command and always returns true.
            return false;
        }

        /// <summary>
        /// Enters (true) or leaves (false) the device's update state for the types
        /// isMentenanceCmdTarget selects, and returns true at once for the others. The maintenance
        /// methods below call it with true before their commands and with false in finally.
        /// </summary>
        private bool mentenanceStateCmd(eCmdType type, bool isMentenance, ProgressWaitWorkerDialog progress)
        {
            if (!isMentenanceCmdTarget(type))
            {
                return true;
            }
            MentSystemUpdateState.ReceiveCmd stateResult = SocketMng.mentSystemUpdateStateExecute(isMentenance);
            // Only a success response counts. Otherwise the dialog shows fail_connection and false
            // is returned, which callers turn into ConnectFail.
            if (stateResult == null || stateResult.ResponseCode != MentSystemUpdateState.ReceiveCmd.eResponseCode.success)
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                //保全モード入れなかった
                return false;
            }
            return true;
        }
        /// <summary>
        /// 保全用　内部タイマー時刻の更新
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="utcTime"></param>
        /// <param name="onetime">タイマー更新が終わったらログオフ</param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult updateTime(ProgressWaitWorkerDialog progress, string utcTime, int timezone, bool onetime = false)
        {
            // b records that the state was entered, so finally leaves it only in that case.
            var b = false;
            var type = eCmdType.MentTimeUpdate;
            try
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                // Connects if needed and reuses an open session.
                if (!connect(progress))
                {
                    //ファームバージョン取得に失敗した場合など
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                //保全モード確認
                if (!mentenanceStateCmd(type, true, progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                b = true;

                // Sends the UTC time string and the timezone offset exactly as given.
                MentTimeUpdate.ReceiveCmd cmd = SocketMng.updateMentTime(utcTime, timezone);
                if (cmd == null || cmd.ResponseCode != MentTimeUpdate.ReceiveCmd.eResponseCode.success)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                return RemoteConst.eRemoteResult.Success;
            }
            finally
            {
                if (b)
                {
                    mentenanceStateCmd(type, false, progress);
                }
                // With onetime set, a non-leader is disconnected afterwards. By default the
                // connection stays open for further steps, as executeMentTimeUpdate relies on
                // before its summer-time step.
                if (onetime && !isLeader())
                {
                    disconnect();
                }
            }
        }


        /// <summary>
        /// 保全用　サマータイム設定の更新
        /// </summary>
        /// <param name="p"></param>
        /// <param name="info"></param>
        /// <param name="onetime">タイマー更新が終わったらログオフ</param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult updateSummerTime(ProgressWaitWorkerDialog p, Data.CmdBuilder.MentSummerTimeUpdate.Param info, bool onetime = false)
        {
            // Same structure as updateTime, for summer-time settings.
            var b = false;
            var type = eCmdType.MentSummerTimeUpdate;
            try
            {
                updateProgress(p, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(p))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                //保全モード確認
                if (!mentenanceStateCmd(type, true, p))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                b = true;

                // The settings object is sent as given. No firmware check is made here;
                // executeMentTimeUpdate checks before calling.
                VxCommandBaseClass.ReceiveCmd cmd = SocketMng.updateMentSummerTime(info);
                if (cmd == null || cmd.ResponseCode != VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                {
                    updateProgress(p, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                updateProgress(p, ProgressWaitWorkerDialog.MessageType.complete, 100);
                return RemoteConst.eRemoteResult.Success;
            }
            finally
            {
                if (b)
                {
                    mentenanceStateCmd(type, false, p);
                }
                if (onetime && !isLeader())
                {
                    disconnect();
                }
            }
        }

        /// <summary>
        /// パスワード更新
        /// </summary>
        /// <param name="oldPw"></param>
        /// <param name="newPw"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult updatePw(ProgressWaitWorkerDialog progress, string oldPw, string newPw, bool keepConnect = false)
        {
            // keepConnect is dropped when there was no connection on entry, so a connection opened
            // by this call is closed again after a failure for non-leaders.
            if (!this.IsConnect)
            {
                keepConnect = false;
            }
            var ret = RemoteConst.eRemoteResult.ConnectFail;
            try
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }

                // A null oldPw skips the old-password check and goes straight to the update;
                // upload relies on this to set a password the unit rejected.
                var check = oldPw == null;
                if (oldPw != null)
                {
                    //Check
                    var chk = SocketMng.authExecute(oldPw);
                    // The outcomes match auth: no response or other gives fail_connection, and
                    // fail gives fail_authentication. In both cases check stays false and no
                    // update is sent.
                    if (chk == null || chk.ResponseCode == AuthExecute.ReceiveCmd.eResponseCode.other)
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                        ret = RemoteConst.eRemoteResult.RemoteFail;
                    }
                    else if (chk.ResponseCode == AuthExecute.ReceiveCmd.eResponseCode.fail)
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_authentication, 100);
                        ret = RemoteConst.eRemoteResult.RemoteFail;
                    }
                    else if (chk.ResponseCode == AuthExecute.ReceiveCmd.eResponseCode.success)
                    {
                        check = true;
                    }
                }

                // The update runs only when no old password was given or when it was accepted.
                if (check)
                {
                    //Update
                    updateProgress(progress, 50);
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.ChangePw, 70);
                    var b = false;
                    var type = eCmdType.AuthUpdate;
                    try
                    {
                        //保全モード確認
                        if (!mentenanceStateCmd(type, true, progress))
                        {
                            return RemoteConst.eRemoteResult.ConnectFail;
                        }
                        b = true;

                        //ここから先は保全
                        var ret2 = SocketMng.authUpdate(newPw);
                        // Only a success response to the password update counts; anything else,
                        // including no response, gives RemoteFail.
                        if (ret2 != null && ret2.ResponseCode == VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                        {
                            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                            ret = RemoteConst.eRemoteResult.Success;
                        }
                        else
                        {
                            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                            ret = RemoteConst.eRemoteResult.RemoteFail;
                        }
                    }
                    finally
                    {
                        if (b)
                        {
                            mentenanceStateCmd(type, false, progress);
                        }
                    }
                }
            }
            finally
            {
                // A non-leader is disconnected only after a failure and only when keepConnect is
                // false. A successful change keeps the session open, so upload can continue on it.
                if (!isLeader() && !keepConnect && ret != RemoteConst.eRemoteResult.Success)
                {
                    disconnect();
                }
            }
            return ret;
        }
        /// <summary>
        /// インピーダンス測定
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="zones"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult mentImpInitExecute(ProgressWaitWorkerDialog progress, UInt16[] zones)
        {
            // Starts an impedance measurement for the given zones, then polls its state for a
            // fixed number of rounds.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            //　保全モード取得
            bool inMode = false;
            eCmdType eType = eCmdType.MentImpInit;
            try
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                //保全モード確認
                if (!mentenanceStateCmd(eType, true, progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                inMode = true;

                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentImpInitExecute, 15);
                MentImpInit.ReceiveCmd resultInit = SocketMng.mentImpInitExecute(zones);
                // No response, invalidparameter or other shows fail_connection and returns the
                // initial ConnectFail.
                if (resultInit == null || resultInit.ResponseCode == MentImpInit.ReceiveCmd.eResponseCode.invalidparameter || resultInit.ResponseCode == MentImpInit.ReceiveCmd.eResponseCode.other)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return ret;
                }
                else if (resultInit.ResponseCode == MentImpInit.ReceiveCmd.eResponseCode.processing)
                {
                    // processing means a measurement is already running; the dialog shows busy and
                    // ConnectFail is returned.
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.busy, 100);
                    return ret;
                }
                else if (resultInit.ResponseCode == MentImpInit.ReceiveCmd.eResponseCode.success)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentImpInitExecute, 20);
                    //本測定実行中
                    int progVal = 20;
                    int preProgVal = progVal;

                    //100回実行している間、ずっと保全を実行する。
                    for (int i = 0; i < 100; i++)
                    {
                        //状態を問い合わせる。
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentImpInitExecute, progVal);
                        // Polls the state once a second for exactly 100 rounds, about 100 seconds
                        // plus command time. State 0 continues, 2 and 3 abort with a suspended
                        // message, and any other value also continues, so the loop never ends
                        // early on completion.
                        MentImpGetState.ReceiveCmd ret3 = SocketMng.mentImpGetStateExecute();
                        if (ret3 == null || ret3.ResponseCode == MentImpGetState.ReceiveCmd.eResponseCode.other)
                        {
                            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                            return ret;
                        }
                        switch (ret3.State)
                        {
                            case 0:
                                //実行中
                                break;
                            case 2:
                                //放送発生中
                                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentImpInit_Suspended_GeneralBroadcast, 100);
                                return RemoteConst.eRemoteResult.RemoteFail;
                            case 3:
                                //緊急発生中
                                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentImpInit_Suspended_EmergencyBroadcast, 100);
                                return RemoteConst.eRemoteResult.RemoteFail;
                        }

                        System.Threading.Thread.Sleep(1000);
                        if (i < 50)
                        {
                            // Progress rises by one per round from 20 to 69 over the first 50
                            // rounds, then follows 70 + 25*(i-50)/50; for example, i = 99 gives 70
                            // + 24 = 94. Values are capped at 95.
                            progVal = progVal = 20 + 50 * i / 50;
                        }
                        else
                        {
                            progVal = progVal = 70 + 25 * (i - 50) / 50;
                        }
                        if (95 < progVal)
                        {
                            progVal = 95;
                        }
                        // The dialog is updated only when the value changes.
                        if (progVal != preProgVal)
                        {
                            updateProgress(progress, progVal);
                            preProgVal = progVal;
                        }
                    }
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                    // Success comes only after all 100 rounds pass without an abort or a failed
                    // poll.
                    ret = RemoteConst.eRemoteResult.Success;
                }
            }
            finally
            {
                // On every path the state is left if it was entered, and non-leaders are
                // disconnected.
                if (inMode)
                {
                    mentenanceStateCmd(eType, false, progress);
                }
                // 切断
                if (!isLeader())
                {
                    disconnect();
                }
            }
            return ret;
        }

        /// <summary>
        /// インピーダンス測定クリア
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="zones"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult mentImpClearExecute(ProgressWaitWorkerDialog progress, UInt16[] zones)
        {
            //　保全モード取得
            bool inMode = false;
            // Clears stored impedance values for the given zones, with the same connect, state and
            // disconnect bracketing as the measurement.
            eCmdType eType = eCmdType.MentImpClearValue;
            try
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                //保全モード確認
                if (!mentenanceStateCmd(eType, true, progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                inMode = true;

                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentImpInitExecute, 30);
                MentImpClearValue.ReceiveCmd resultInit = SocketMng.mentImpClearValueExecute(zones);
                // success gives Success. processing shows busy and returns RemoteFail. Any other
                // response, or none, shows fail_connection and returns ConnectFail; the
                // null-conditional sends a null response to that last branch.
                if (resultInit != null && resultInit.ResponseCode == MentImpClearValue.ReceiveCmd.eResponseCode.success)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                    return RemoteConst.eRemoteResult.Success;
                }
                else if (resultInit?.ResponseCode == MentImpClearValue.ReceiveCmd.eResponseCode.processing)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.busy, 100);
                    return RemoteConst.eRemoteResult.RemoteFail;
                }
                else
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(eType, false, progress);
                }
                // 切断
                if (!isLeader())
                {
                    disconnect();
                }
            }
        }
        /// <summary>
        /// インピーダンス測定結果の取得
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public ImpInitData getImpInitData(ProgressWaitWorkerDialog progress)
        {
            // Result starts as RemoteFail, and both arrays stay null unless both reads succeed.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.RemoteFail;
            ImpInitData data = new ImpInitData();
            data.Result = ret;
            //　保全モード取得
            bool inMode = false;
            eCmdType eType = eCmdType.MentImpGetValue;
            try
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(progress))
                {
                    // On a connect failure connect has already posted a message if a dialog was
                    // given, so the method just returns.
                    return data;
                }
                //保全モード確認
                if (!mentenanceStateCmd(eType, true, progress))
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return data;
                }
                inMode = true;

                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentImpGetStateExecute, 30);
                MentImpGetValue.ReceiveCmd resultGet = SocketMng.mentImpGetValueExecute();
                // For both reads only no response or the code other counts as failure; any other
                // code, not only success, is accepted.
                if (resultGet == null || resultGet.ResponseCode == MentImpGetValue.ReceiveCmd.eResponseCode.other)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return data;
                }
                updateProgress(progress, 70);
                MentFaultGetZone.ReceiveCmd resultGetZone = SocketMng.mentFaultGetZoneExecute();
                if (resultGetZone == null || resultGetZone.ResponseCode == MentFaultGetZone.ReceiveCmd.eResponseCode.other)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return data;
                }

                // Both arrays are assigned together only after both reads passed, so a failed
                // second read leaves the first one's data out.
                data.ImpedanceInfoArray = resultGet.Info;
                data.ThresholdInfoArray = resultGetZone.Info;

                data.Result = RemoteConst.eRemoteResult.Success;
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(eType, false, progress);
                }
                // 切断
                if (!isLeader())
                {
                    disconnect();
                }
            }
            return data;
        }

        /// <summary>
        /// インピーダンス更新
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="ImpInfo"></param>
        /// <param name="thresholdInfo"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult ImpEditUpdateExecute(ProgressWaitWorkerDialog progress, ImpedanceInfo[] ImpInfo, ThresholdInfo[] thresholdInfo)
        {
            //　保全モード取得
            bool inMode = false;
            // Writes impedance values, then zone thresholds, within one maintenance bracket.
            eCmdType eType = eCmdType.MentImpUpdateValue;
            try
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                //保全モード確認
                if (!mentenanceStateCmd(eType, true, progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                inMode = true;

                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentImpUpdateValueExecute, 30);
                MentImpUpdateValue.ReceiveCmd resultInit = SocketMng.mentImpUpdateValueExecute(ImpInfo);
                // Impedance values are sent first, and thresholds only if that response is not
                // null, invalidparameter or other. Any other code, processing included, counts as
                // accepted.
                if (resultInit == null || resultInit.ResponseCode == MentImpUpdateValue.ReceiveCmd.eResponseCode.invalidparameter || resultInit.ResponseCode == MentImpUpdateValue.ReceiveCmd.eResponseCode.other)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return RemoteConst.eRemoteResult.RemoteFail;
                }
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentFaultUpdateZoneExecute, 60);
                MentFaultUpdateZone.ReceiveCmd resultEdit = SocketMng.mentFaultUpdateZoneExecute(thresholdInfo);
                if (resultEdit == null || resultEdit.ResponseCode == MentFaultUpdateZone.ReceiveCmd.eResponseCode.invalidparameter || resultEdit.ResponseCode == MentFaultUpdateZone.ReceiveCmd.eResponseCode.other)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return RemoteConst.eRemoteResult.RemoteFail;
                }

                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                return RemoteConst.eRemoteResult.Success;

            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(eType, false, progress);
                }
                // 切断
                if (!isLeader())
                {
                    disconnect();
                }
            }
        }
        /// <summary>
        /// ゾーン閾値の取得
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult mentFaultGetZoneExecute(ProgressWaitWorkerDialog progress, out ThresholdInfo[] info)
        {
            // A non-success response leaves info null and returns ConnectFail without a dialog
            // message.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            info = null;
            //　保全モード取得
            bool inMode = false;
            eCmdType eType = eCmdType.MentFaultGetZone;
            try
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                //保全モード確認
                if (!mentenanceStateCmd(eType, true, progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                inMode = true;

                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getSetting, 30);
                MentFaultGetZone.ReceiveCmd resultGetZone = SocketMng.mentFaultGetZoneExecute();
                if (resultGetZone != null && resultGetZone.ResponseCode == MentFaultGetZone.ReceiveCmd.eResponseCode.success)
                {
                    info = resultGetZone.Info;
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.getSetting, 100);
                    return RemoteConst.eRemoteResult.Success;
                }
            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(eType, false, progress);
                }
                // 切断
                if (!isLeader())
                {
                    disconnect();
                }
            }
            return ret;
        }

        /// <summary>
        /// ゾーン閾値の更新
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public RemoteConst.eRemoteResult mentFaultUpdateZoneExecute(ProgressWaitWorkerDialog progress, ThresholdInfo[] info)
        {
            // As with the getter, a non-success response returns ConnectFail without a message and
            // the dialog stays at 30%.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;
            //　保全モード取得
            bool inMode = false;
            eCmdType eType = eCmdType.MentFaultUpdateZone;
            try
            {
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                //保全モード確認
                if (!mentenanceStateCmd(eType, true, progress))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                inMode = true;

                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentFaultUpdateZoneExecute, 30);
                MentFaultUpdateZone.ReceiveCmd resultEdit = SocketMng.mentFaultUpdateZoneExecute(info);
                if (resultEdit != null && resultEdit.ResponseCode == MentFaultUpdateZone.ReceiveCmd.eResponseCode.success)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentFaultUpdateZoneExecute, 100);
                    return RemoteConst.eRemoteResult.Success;
                }
            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(eType, false, progress);
                }
                // 切断
                if (!isLeader())
                {
                    disconnect();
                }
            }
            return ret;
        }

        /// <summary>
        /// Called by innerconnect after a fresh maintenance connection. It uses the open session
        /// and neither connects nor disconnects.
        /// </summary>
        public RemoteConst.eRemoteResult mentHistoryInitExecute()
        {
            DetailLog.Write("RemoteUnit.mentHistoryInitExecute Start Id={0}", this.RemoteUnitSetting.Id);
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;

            //　保全モード取得
            bool inMode = false;
            eCmdType type = eCmdType.MentHistoryInit;
            try
            {
                //保全モード確認
                if (!mentenanceStateCmd(type, true, null))
                {
                    return RemoteConst.eRemoteResult.ConnectFail;
                }
                inMode = true;

                MentHistoryInit.ReceiveCmd result;
                // Operation
                result = SocketMng.mentHistoryInitExecute((int)AppConst.HistoryKind.Operation);
                // Operation history is cleared first; Fault history is cleared only if that
                // succeeded.
                if (result == null || result.ResponseCode != MentHistoryInit.ReceiveCmd.eResponseCode.success)
                {
                    return RemoteConst.eRemoteResult.RemoteFail;
                }

                // Fault
                result = SocketMng.mentHistoryInitExecute((int)AppConst.HistoryKind.Fault);
                if (result == null || result.ResponseCode != MentHistoryInit.ReceiveCmd.eResponseCode.success)
                {
                    return RemoteConst.eRemoteResult.RemoteFail;
                }
                ret = RemoteConst.eRemoteResult.Success;
            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(type, false, null);
                }
            }
            DetailLog.Write("RemoteUnit.mentHistoryInitExecute End ret={0} Id={1}", ret, this.RemoteUnitSetting.Id);
            return ret;
        }

        #endregion


        /// <summary>
        /// 接続してシステム設定情報を取得
        /// </summary>
        /// <returns></returns>
        public RemoteUnit.SystemData.ConfigData getSystemDataWithConnect()
        {
            // Connects without a dialog and without clearing history; returns null if that fails.
            // The connection is not closed afterwards.
            if (connect(null, false))
            {
                return getSystemData();
            }
            return null;
        }

        /// <summary>
        /// システム設定情報の取得
        /// </summary>
        /// <returns></returns>
        public RemoteUnit.SystemData.ConfigData getSystemData()
        {
            // Reads the configurations in sequence on the current session. Each property keeps
            // whatever SocketMng returned, including null, without checking response codes.
            SystemData.ConfigData cd = new SystemData.ConfigData();
            cd.UnitConfig = SocketMng.getUnitConfig();
            cd.AmpConfig = SocketMng.getAmpConfig();
            cd.RmConfig = SocketMng.getRmConfig();
            // PM and CT configurations are read only from firmware version value 0x00010006u
            // upward; below that they stay null.
            if (SocketMng.FwVerValue >= 0x00010006u)
            {
                cd.PmConfig = SocketMng.getPmConfig();
                cd.CtConfig = SocketMng.getCtConfig();
            }
            else
            {
                cd.PmConfig = null;
                cd.CtConfig = null;
            }
            return cd;
        }

        /// <summary>
        /// 故障検出情報の取得
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, RemoteUnit.SystemData.FailureData> getFailureData()
        {
            // Builds one entry per VX unit id from UnitStateDataManager, or returns an empty
            // dictionary when that list is null.
            var ret = new Dictionary<int, SystemData.FailureData>();
            if (UnitStateDataManager.Instance.VxUnitIdList != null)
            {
                foreach (int unitIdVx in UnitStateDataManager.Instance.VxUnitIdList)
                {
                    // The id is cast to UInt16 for the commands and used as the key. An id
                    // repeated in the list overwrites the earlier entry through the indexer.
                    UInt16 unitId = (UInt16)unitIdVx;
                    var failureData = new SystemData.FailureData();
                    // Each failure read is stored as SocketMng returned it; responses are not
                    // checked, so entries may be null or carry error codes.
                    failureData.MainFailure = SocketMng.getStateMainFailure(unitId);
                    failureData.DataFailure = SocketMng.getStateDataFailure(unitId);
                    failureData.TermFailure = SocketMng.getStateTermFailure(unitId);
                    failureData.AmpFailure = SocketMng.getStateAmpFailure(unitId);
                    failureData.ZoneFailure = SocketMng.getStateZoneFailure(unitId);
                    failureData.DsFailure = SocketMng.getStateDsFailure(unitId);
                    failureData.RmFailure = SocketMng.getStateRmFailure(unitId);
                    failureData.ImFailure = SocketMng.getStateIsolatorFailure(unitId);
                    // PM failure is read only from firmware version value 0x00010006u upward;
                    // otherwise it stays null.
                    if (SocketMng.FwVerValue >= 0x00010006u)
                    {
                        failureData.PmFailure = SocketMng.getStatePmFailure(unitId);
                    }
                    else
                    {
                        failureData.PmFailure = null;
                    }
                    failureData.LineFailure = SocketMng.getStateLineFailure(unitId);

                    ret[unitId] = failureData;
                }
            }
            return ret;
        }

        /// <summary>
        /// For each VX unit, picks the command variant by firmware version value: from 0x00010007u
        /// the PmRm commands, from 0x00010006u the Pm commands, otherwise the basic ones. All are
        /// stored in the same response types.
        /// </summary>
        public RemoteUnit.TerminalData getTerminalData(bool checkLogical)
        {
            TerminalData ret = new TerminalData();
            if (UnitStateDataManager.Instance.VxUnitIdList != null)
            {
                foreach (int unitVxId in UnitStateDataManager.Instance.VxUnitIdList)
                {
                    UInt16 unitId = (UInt16)unitVxId;
                    GetStateControlInputVx.ReceiveCmd coll;
                    GetStateControlInputVx.ReceiveCmd coll_l = null;
                    GetStateControlOutputVx.ReceiveCmd coll2;
                    GetStateControlOutputVx.ReceiveCmd coll2_l = null;
                    if (SocketMng.FwVerValue >= 0x00010007u)
                    {
                        coll = this.SocketMng.getStateControlInputVxPmRm(unitId);
                        coll2 = this.SocketMng.getStateControlOutputVxPmRm(unitId);
                    }
                    else if (SocketMng.FwVerValue >= 0x00010006u)
                    {
                        coll = this.SocketMng.getStateControlInputVxPm(unitId);
                        coll2 = this.SocketMng.getStateControlOutputVxPm(unitId);
                    }
                    else
                    {
                        coll = this.SocketMng.getStateControlInputVx(unitId);
                        coll2 = this.SocketMng.getStateControlOutputVx(unitId);
                    }

                    // Logical states are read only when checkLogical is set and the firmware
                    // version value is at least 0x00010008u; otherwise CinLogic and CoutLogic stay
                    // null.
                    if (checkLogical && SocketMng.FwVerValue >= 0x00010008u)
                    {
                        coll_l = this.SocketMng.getStateControlLogicalInputVxPmRm(unitId);
                        coll2_l = this.SocketMng.getStateControlLogicalOutputVxPmRm(unitId);
                    }

                    UnitTerminalData data = new UnitTerminalData();
                    data.Id = unitVxId;
                    data.CinPhy = coll;
                    data.CinLogic = coll_l;
                    data.CoutPhy = coll2;
                    data.CoutLogic = coll2_l;

                    ret.Add(data);
                }
            }
            return ret;
        }
        /// <summary>
        /// Holds one unit's physical and logical input and output responses. The logical ones may
        /// be null, and responses are stored unchecked.
        /// </summary>
        public class UnitTerminalData
        {
            public int Id;
            public GetStateControlInputVx.ReceiveCmd CinPhy;
            public GetStateControlInputVx.ReceiveCmd CinLogic;
            public GetStateControlOutputVx.ReceiveCmd CoutPhy;
            public GetStateControlOutputVx.ReceiveCmd CoutLogic;
        }
        /// <summary>
        /// Collects the per-unit results in order. The list is exposed only read-only, so Add is
        /// the only way to extend it.
        /// </summary>
        public class TerminalData
        {
            public IReadOnlyList<UnitTerminalData> Data { get { return _Data; } }
            public void Add(UnitTerminalData unitData)
            {
                _Data.Add(unitData);
            }
            private List<UnitTerminalData> _Data = new List<UnitTerminalData>();
        }

        #region 放送情報

        /// <summary>
        /// 放送情報返却
        /// </summary>
        /// <returns></returns>
        public BroadcastingData getBroadcastingData()
        {
            // Reads every broadcasting state on the current session without connecting. The
            // pattern ranges start at 0 and span PagePatternMax and EmergencyPatternMax entries.
            var r = new BroadcastingData();
            r.BasePattern = SocketMng.getStateBasePattern();
            r.BroadcastingPattern = SocketMng.getStateBroadcastingPattern(0, (ushort)AppConst.PagePatternMax);
            r.EmergencyPattern = SocketMng.getStateEmergencyPattern(0, (ushort)AppConst.EmergencyPatternMax);
            r.EmergencySeq = SocketMng.getStateEmergencySeq();
            // The sound lists are always created, even when the unit lists are null, so callers
            // can iterate them without a null check.
            r.SoundVx = new List<Tuple<int, GetStateBroadcastingSoundVx.ReceiveCmd>>();
            if (UnitStateDataManager.Instance.VxUnitIdList != null)
            {
                foreach (int unitId in UnitStateDataManager.Instance.VxUnitIdList)
                {
                    r.SoundVx.Add(new Tuple<int, GetStateBroadcastingSoundVx.ReceiveCmd>(unitId, SocketMng.getStateBroadcastingSoundVx((ushort)unitId)));
                }
            }
            r.SoundNw = new List<Tuple<int, GetStateBroadcastingSoundNw.ReceiveCmd>>();
            if (UnitStateDataManager.Instance.NwUnitIdList != null)
            {
                foreach (int unitId in UnitStateDataManager.Instance.NwUnitIdList)
                {
                    r.SoundNw.Add(new Tuple<int, GetStateBroadcastingSoundNw.ReceiveCmd>(unitId, SocketMng.getStateBroadcastingSoundNw((ushort)unitId)));
                }
            }
            return r;
        }

        /// <summary>
        /// Holds raw responses. In the sound lists, Item1 is the unit id and Item2 the response,
        /// which may be null.
        /// </summary>
        public class BroadcastingData
        {
            public GetStateBasePattern.ReceiveCmd BasePattern { get; set; }
            public GetStateBroadcastingPattern.ReceiveCmd BroadcastingPattern { get; set; }
            public GetStateEmergencyPattern.ReceiveCmd EmergencyPattern { get; set; }
            public GetStateEmergencySeq.ReceiveCmd EmergencySeq { get; set; }
            //ユニットIDコメント追加
            public List<Tuple<int,GetStateBroadcastingSoundVx.ReceiveCmd>> SoundVx { get; set; }
            public List<Tuple<int, GetStateBroadcastingSoundNw.ReceiveCmd>> SoundNw { get; set; }
        }
        #endregion

        #region 履歴情報

        /// <summary>
        /// リモートから履歴情報を解析
        /// </summary>
        /// <returns></returns>
        public HistoryData getOnlineHistoryData()
        {
            // Result stays RemoteFail unless both history kinds are read. The method uses the
            // current session without connecting.
            HistoryData ret = new HistoryData();
            ret.Result = RemoteConst.eRemoteResult.RemoteFail;
            bool inMode = false;
            eCmdType type = eCmdType.MentHistoryGet;
            try
            {
                //保全モード確認
                if (!mentenanceStateCmd(type, true, null))
                {
                    return ret;
                }
                inMode = true;

                // The loop body runs once, so only one page of Operation history is read. A failed
                // read returns with Result RemoteFail.
                for (int i = 0; i < 1; i++)
                {
                    MentHistoryGet.ReceiveCmd result = SocketMng.mentHistoryGetExecute((int)AppConst.HistoryKind.Operation);
                    if (result == null || result.ResponseCode != MentHistoryGet.ReceiveCmd.eResponseCode.success)
                    {
                        return ret;
                    }
                    // The first page becomes the list; a later page would be appended with Concat
                    // into a new list.
                    if (ret.OperationLog == null)
                    {
                        ret.OperationLog = result.Log;
                    }
                    else
                    {
                        ret.OperationLog = ret.OperationLog.Concat(result.Log).ToList();
                    }
                    if (result.Log.Count() == 0)
                    {
                        break;
                    }
                }
                // One page of Fault history is read in the same way.
                for (int i = 0; i < 1; i++)
                {
                    MentHistoryGet.ReceiveCmd result = SocketMng.mentHistoryGetExecute((int)AppConst.HistoryKind.Fault);
                    if (result == null || result.ResponseCode != MentHistoryGet.ReceiveCmd.eResponseCode.success)
                    {
                        return ret;
                    }
                    if (ret.FaultLog == null)
                    {
                        ret.FaultLog = result.Log;
                    }
                    else
                    {
                        ret.FaultLog = ret.FaultLog.Concat(result.Log).ToList();
                    }
                    if (result.Log.Count() == 0)
                    {
                        break;
                    }
                }

                ret.Result = RemoteConst.eRemoteResult.Success;

            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(type, false, null);
                }
            }
            return ret;
        }

        /// <summary>
        /// Expects "year/month/day hour:minute:second" with a single space between date and time.
        /// int.Parse and the DateTime constructor throw on malformed or out-of-range parts, and a
        /// missing space throws IndexOutOfRangeException.
        /// </summary>
        public static DateTime DateStrToDateTime(string dateStr)
        {
            string[] dateTimes = dateStr.Split(' ');
            string[] date = dateTimes[0].Split('/');
            string[] time = dateTimes[1].Split(':');
            return new DateTime(int.Parse(date[0]), int.Parse(date[1]), int.Parse(date[2]),
                int.Parse(time[0]), int.Parse(time[1]), int.Parse(time[2]));
        }

        /// <summary>
        /// This overload sends nothing. It returns an empty ImpInitData whose Result holds the
        /// enum's default value and whose arrays are null.
        /// </summary>
        public ImpInitData getImpInitData()
        {
            return new ImpInitData();
        }

        /// <summary>
        /// リモートから履歴情報を解析
        /// </summary>
        /// <returns></returns>
        public HistoryData getAllHistoryData()
        {
            // Reads every page of Operation history until the device returns an empty page, then
            // does the same for Fault history.
            HistoryData ret = new HistoryData();
            ret.Result = RemoteConst.eRemoteResult.RemoteFail;

            bool inMode = false;
            eCmdType type = eCmdType.MentHistoryGet;
            try
            {
                //保全モード確認
                if (!mentenanceStateCmd(type, true, null))
                {
                    return ret;
                }
                inMode = true;

                // The loop ends only on an empty page or a failed read. A failure returns the
                // pages collected so far with Result RemoteFail.
                while (true)
                {
                    MentHistoryGet.ReceiveCmd result = SocketMng.mentHistoryGetExecute((int)AppConst.HistoryKind.Operation);
                    if (result == null || result.ResponseCode != MentHistoryGet.ReceiveCmd.eResponseCode.success)
                    {
                        return ret;
                    }
                    if (ret.OperationLog == null)
                    {
                        ret.OperationLog = result.Log;
                    }
                    else
                    {
                        ret.OperationLog = ret.OperationLog.Concat(result.Log).ToList();
                    }
                    // The empty final page has already been appended, which adds nothing to the
                    // list.
                    if (result.Log.Count() == 0)
                    {
                        break;
                    }
                }
                while (true)
                {
                    MentHistoryGet.ReceiveCmd result = SocketMng.mentHistoryGetExecute((int)AppConst.HistoryKind.Fault);
                    if (result == null || result.ResponseCode != MentHistoryGet.ReceiveCmd.eResponseCode.success)
                    {
                        return ret;
                    }
                    if (ret.FaultLog == null)
                    {
                        ret.FaultLog = result.Log;
                    }
                    else
                    {
                        ret.FaultLog = ret.FaultLog.Concat(result.Log).ToList();
                    }
                    if (result.Log.Count() == 0)
                    {
                        break;
                    }
                }
                ret.Result = RemoteConst.eRemoteResult.Success;
            }
            finally
            {
                if (inMode)
                {
                    mentenanceStateCmd(type, false, null);
                }
            }

            return ret;
        }

        #endregion

        #region Download
        /// <summary>
        /// 保守用　VXDファイルのダウンロード
        /// </summary>
        /// <returns></returns>
        public RemoteConst.eRemoteResult downloadMentenaceSettingFile()
        {
            // Fetches the device's setting file into a fixed temporary path, using FTP only; the
            // socket is not touched.
            RemoteConst.eRemoteResult ret = RemoteConst.eRemoteResult.ConnectFail;

            // An older copy is deleted first, so a failed fetch cannot leave a previous file at
            // the path callers read.
            var f = new FileInfo(PathManager.TempDataMentenaceSettingFile);
            if (f.Exists)
            {
                f.Delete();
            }
            FtpManager ftpManager = new FtpManager(this);
            try
            {
                // 接続 設定ファイルのダウンロード
                var r = ftpManager.Login(false);
                // No dialog is passed, so only the result matters. A missing setting file gives
                // RemoteFailNotSettingFile and other login failures give ConnectFail.
                if (!FtpConnectErrorCheck(r, true))
                {
                    if (r == FtpLoginResult.SuccessSettingFileNone)
                    {
                        return RemoteConst.eRemoteResult.RemoteFailNotSettingFile;
                    }
                    else
                    {
                        return RemoteConst.eRemoteResult.ConnectFail;
                    }
                }

                if (!ftpManager.isExistsSettingFile(true))
                {
                    return RemoteConst.eRemoteResult.RemoteFailNotSettingFile;
                }

                try
                {
                    // Creates the target folder and ignores failures; if the folder is still
                    // missing, the download throws and the catch below logs it.
                    Directory.CreateDirectory(f.DirectoryName);
                }
                catch (Exception) { }
                ftpManager.DownloadSetting(PathManager.Vx3000DefName, PathManager.TempDataMentenaceSettingFile);

                ret = RemoteConst.eRemoteResult.Success;
            }
            catch (Exception ex)
            {
                ex = App.GetInnerException(ex);
                DetailLog.Write("Exception:[" + this.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace, new object[0]);
            }
            finally
            {
                // The FTP session is closed on every path; the result stays ConnectFail after an
                // exception.
                ftpManager.Close();
            }

            return ret;
        }
        #endregion

        /// <summary>
        /// 接続後すぐにSQ
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInVolume(SoundQualityUpdateInVolume.Param p)
        {
            // Like the other SQ methods below, it forwards one command to SocketMng on the current
            // session, with no connect and no maintenance state, and returns the response
            // unchanged.
            return SocketMng.SQ_UpdateInVolumeExecute(p);
        }
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInFilter(SoundQualityUpdateInFilter.Param p)
        {
            return SocketMng.SQ_UpdateInFilterExecute(p);
        }
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInFBSExecute(SoundQualityUpdateInFBS.Param p)
        {
            return SocketMng.SQ_UpdateInFBSExecute(p);
        }
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInVOXExecute(SoundQualityUpdateInVOX.Param p)
        {
            return SocketMng.SQ_UpdateInVOXExecute(p);
        }
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInCompExecute(SoundQualityUpdateInComp.Param p)
        {
            return SocketMng.SQ_UpdateInCompExecute(p);
        }
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutFilterExecute(SoundQualityUpdateOutFilter.Param p)
        {
            return SocketMng.SQ_UpdateOutFilterExecute(p);
        }
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutCompExecute(SoundQualityUpdateOutComp.Param p)
        {
            return SocketMng.SQ_UpdateOutCompExecute(p);
        }
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutVolumeExecute(SoundQualityUpdateOutVolume.Param p)
        {
            return SocketMng.SQ_UpdateOutVolumeExecute(p);
        }
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutBGMOffsetExecute(SoundQualityUpdateOutBGMOffset.Param p)
        {
            return SocketMng.SQ_UpdateOutBGMOffsetExecute(p);
        }
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutDelayExecute(SoundQualityUpdateOutDelay.Param p)
        {
            return SocketMng.SQ_UpdateOutDelayExecute(p);
        }public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutANCExecute(SoundQualityUpdateOutANC.Param p)
        {
            return SocketMng.SQ_UpdateOutANCExecute(p);
        }
        /// <summary>
        /// Forwards the reflect request with its flag to SocketMng unchanged.
        /// </summary>
        public VxCommandBaseClass.ReceiveCmd SQ_ReflectChangeExecute(bool fe)
        {
            return SocketMng.SQ_ReflectChangeExecute(fe);
        }
        /// <summary>
        /// Starts an ANC measurement, then polls until the device reports that the requested modes
        /// changed state or a fixed time runs out, sending a stop request whenever it does not end
        /// with a state change.
        /// </summary>
        public VxCommandBaseClass.ReceiveCmd ANC_Measure(ProgressWaitWorkerDialog progress, Data.CmdBuilder.AncMeasure.Param p)
        {
            // isMentenance and isBreak tell finally whether to leave the state and whether a stop
            // request is needed.
            bool isMentenance = false;
            bool isBreak = false;
            try
            {
                DetailLog.Write("RemoteUnit.ANC_Measure Start Id={0}", this.RemoteUnitSetting.Id);
                // A cancel before the start returns a response with code canceled, built by
                // ReceiveCmd.Temp, without connecting.
                if (progress?.IsCanceled() == true)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.skipped, 100);
                    System.Diagnostics.Trace.WriteLine("[ID=" + this.RemoteUnitSetting.Id + "] ANC_Measure : キャンセル");
                    return VxCommandBaseClass.ReceiveCmd.Temp( VxCommandBaseClass.ReceiveCmd.eResponseCode.canceled);
                }


                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(progress))
                {
                    return null;
                }
                //保全モード確認
                if (!mentenanceStateCmd(eCmdType.AncMeasure, true, progress))
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                    return null;
                }
                isMentenance = true;
                // f maps a failure code to a dialog message: busy_emg and busy_blackout get their
                // own messages, and anything else, including null, becomes fail_connection.
                var f = new Func<VxCommandBaseClass.ReceiveCmd.eResponseCode ?, ProgressWaitWorkerDialog.MessageType>((x) =>
                {
                    switch (x)
                    {
                        case VxCommandBaseClass.ReceiveCmd.eResponseCode.busy_emg:
                            return ProgressWaitWorkerDialog.MessageType.mentAncResult_Busy_Emg;
                        case VxCommandBaseClass.ReceiveCmd.eResponseCode.busy_blackout:
                            return ProgressWaitWorkerDialog.MessageType.mentAncResult_Busy_Blackout;
                    }
                    return ProgressWaitWorkerDialog.MessageType.fail_connection;
                });

                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentAncMeasure, 15);

                VxCommandBaseClass.ReceiveCmd result = null;
                // Sends the start request with the caller's parameters; a failure returns the
                // response as received, which may be null.
                result = SocketMng.ANC_MeasureExecute(p);
                if (result == null || result.ResponseCode != VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                {
                    updateProgress(progress, f(result?.ResponseCode), 100);
                    return result;
                }
                // The measurement is now running, so any exit that has not seen a state change
                // sends a stop in finally.
                isBreak = true;
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentAncMeasure, 19);

                // The window is 30 seconds when any of Anc1 to Anc4 equals 2 or 3, and 20 seconds
                // otherwise.
                int checkTimeMs = (p.Anc1 == 2 || p.Anc1 == 3
                    || p.Anc2 == 2 || p.Anc2 == 3
                    || p.Anc3 == 2 || p.Anc3 == 3
                    || p.Anc4 == 2 || p.Anc4 == 3)
                    ? 30 * 1000 : 20 * 1000;
                // About three rounds per second, forced to an even number of at least 2 by setting
                // bit 1 and then clearing bit 0. For example, 20000 ms gives 60, then 62; 30000 ms
                // gives 90; a product of 1 gives 3, then 2.
                int checkCount = ((int)(checkTimeMs * 0.003) | 2) & (~1);
                // The interval spreads the rounds over the window: 20000/62 + 1 = 323 ms, and
                // 30000/90 + 1 = 334 ms.
                int checkInterval = (checkTimeMs / checkCount) + 1;

                int progVal = 20;
                int preProgVal = progVal;

                // mode holds the distinct non-zero ANC values; IsStateChanged is checked against
                // exactly these.
                var mode = new HashSet<int>() { (int)p.Anc1, (int)p.Anc2, (int)p.Anc3, (int)p.Anc4 };
                mode.Remove(0);

                for (int i = 0; i < checkCount; i++)
                {
                    // A cancel during the loop marks the start response as canceled and returns
                    // it. isBreak is still true, so finally sends the stop.
                    if (progress?.IsCanceled() == true)
                    {
                        updateProgress(progress, ProgressWaitWorkerDialog.MessageType.canceled, 100);
                        result.ResponseCode = VxCommandBaseClass.ReceiveCmd.eResponseCode.canceled;
                        System.Diagnostics.Trace.WriteLine("[ID=" + this.RemoteUnitSetting.Id + "] ANC_Measure : キャンセル");
                        return result;
                    }

                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentAncMeasure, progVal);
                    // The state is polled only on odd rounds; for example, 62 rounds give 31
                    // polls.
                    if ((i & 1) == 1)
                    {
                        var ret3 = SocketMng.ANC_GetStateExecute();
                        // A failed poll shows fail_connection and returns the poll response, which
                        // may be null, and finally sends the stop.
                        if (ret3 == null || ret3.ResponseCode != VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                        {
                            updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                            return ret3;
                        }
                        // A state change means the measurement ended, so isBreak is cleared and no
                        // stop is sent.
                        if (ret3.IsStateChanged(mode))
                        {
                            //終了
                            isBreak = false;
                            System.Diagnostics.Trace.WriteLine("[ID=" + this.RemoteUnitSetting.Id + "] ANC_Measure : 正常終了");
                            break;
                        }
                    }

                    System.Threading.Thread.Sleep(checkInterval);
                    // Progress follows 20 + 75*i/checkCount; for example, i = 61 of 62 gives 93.
                    // It is capped at 95.
                    progVal = progVal = 20 + 75 * i / checkCount;
                    if (95 < progVal)
                    {
                        progVal = 95;
                    }
                    if (progVal != preProgVal)
                    {
                        updateProgress(progress, progVal);
                        preProgVal = progVal;
                    }
                }
                // Also reached when the window runs out without a change. The dialog still shows
                // complete and the start response is returned, while finally sends the stop.
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                DetailLog.Write("RemoteUnit.ANC_Measure End Id={0}", this.RemoteUnitSetting.Id);
                return result;
            }
            finally
            {
                if (isBreak)
                {
                    // The stop request uses the parameters from p.StopParam().
                    SocketMng.ANC_MeasureExecute(p.StopParam());
                }
                if (isMentenance)
                {
                    mentenanceStateCmd(eCmdType.AncMeasure, false, progress);
                }
                // Non-leaders are disconnected on every path.
                if (!isLeader())
                {
                    disconnect();
                }
            }
        }
        /// <summary>
        /// Connects if needed but does not enter the maintenance state. The response is returned
        /// whatever its code, and non-leaders are disconnected afterwards.
        /// </summary>
        public AncGetValue.ReceiveCmd_AncGetValue ANC_GetValue(ProgressWaitWorkerDialog progress, Data.CmdBuilder.AncGetValue.Param p)
        {
            try
            {
                DetailLog.Write("RemoteUnit.ANC_GetValue Start Id={0}", this.RemoteUnitSetting.Id);
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.connection, 10);
                if (!connect(progress))
                {
                    return null;
                }
                updateProgress(progress, ProgressWaitWorkerDialog.MessageType.mentAncMeasure, 30);
                var ret = SocketMng.ANC_GetValueExecute(p);
                if (ret == null || ret.ResponseCode != VxCommandBaseClass.ReceiveCmd.eResponseCode.success)
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
                }
                else
                {
                    updateProgress(progress, ProgressWaitWorkerDialog.MessageType.complete, 100);
                }
                DetailLog.Write("RemoteUnit.ANC_GetValue End Id={0}", this.RemoteUnitSetting.Id);
                return ret;
            }
            finally
            {
                if (!isLeader())
                {
                    disconnect();
                }
            }
        }

        /// <summary>
        /// Uses the FTP class directly rather than FtpManager. A failed login returns null, and a
        /// folder that cannot be entered returns an empty list.
        /// </summary>
        public List<string> ReceiveMailList(string dir)
        {
            FTP ftp = null;
            try
            {
                DetailLog.Write("ReceiveMailList Start Id={0}", this.RemoteUnitSetting.Id);
                ftp = new FTP(IPAddress.Parse(this.IpAddress));
                if (!ftp.Login())
                {
                    DetailLog.Write("ReceiveMailList End. Login Fail Id={0}", this.RemoteUnitSetting.Id);
                    return null;
                }
                List<string> ret = new List<string>();
                if (ftp.ChangeDirectory("/A/mail"))
                {
                    Directory.CreateDirectory(dir);
                    // Each matching file is downloaded separately. Failures are logged and
                    // skipped, so the list holds only files that were written.
                    foreach (string f in ftp.GetFileList("*.txt"))
                    {
                        try
                        {
                            string local_f = Path.Combine(dir, f);
                            // A name that resolves outside dir, such as "..\x.txt", is logged and
                            // skipped.
                            if (!isPathInDirectory(dir, local_f))
                            {
                                DetailLog.Write("ReceiveMailList. Invalid file name. Id={0}. [{1}]", this.RemoteUnitSetting.Id, f);
                                continue;
                            }
                            ftp.DownloadFile(f, local_f, false);
                            ret.Add(local_f);
                        }
                        catch (Exception ex)
                        {
                            DetailLog.Write("ReceiveMailList. Download Fail. Id={0}. [{1}]({2})", this.RemoteUnitSetting.Id, f,ex.ToString());
                        }
                    }
                }
                return ret;
            }
            finally
            {
                try
                {
                    // Close errors are swallowed so they cannot replace the result or the
                    // exception in flight.
                    ftp?.CloseConnection();
                }
                catch
                {
                }
            }
        }
        private static bool isPathInDirectory(string baseDir, string path)
        {
            // The trailing separator stops a sibling folder with the same prefix from matching;
            // for example, base "C:\mail" does not contain "C:\mailbox\a.txt". The comparison
            // ignores case.
            string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        public SendTestClass.ReceiveCmd SendTest(byte[] p)
        {
            // Forwards the raw bytes to SocketMng and returns its response unchanged.
            return this.SocketMng.SendTestExecute(p);
        }


        /// <summary>
        /// IsGet is true only when all three configurations were read; the parts may be set even
        /// when it is false.
        /// </summary>
        public class ReceiveConfigurationData
        {
            public bool IsGet { get; set; }
            public GetUnitConfig.ReceiveCmd GetUnitConfig { get; set; }
            public GetAmpConfig.ReceiveCmd GetAmpConfig { get; set; }
            public GetRmConfig.ReceiveCmd GetRmConfig { get; set; }
        }
        /// <summary>
        /// A null or empty path means that kind is not uploaded. An empty Message lets upload
        /// derive the message folder from Vxd.
        /// </summary>
        public class UploadInfo
        {
            public RemoteUnit Unit;
            public string Vxd;
            public string Vxp;
            public string Vxt;
            public string Message;
            public UploadInfo(RemoteUnit unit, string vxd, string vxp, string vxt, string message)
            {
                this.Unit = unit;
                this.Vxd = vxd;
                this.Vxp = vxp;
                this.Vxt = vxt;
                this.Message = message;
            }
        }
        /// <summary>
        /// Vxt is optional. When it is null and Vxd is set, the .vxt is saved beside Vxd with the
        /// .vxt extension.
        /// </summary>
        public class DownloadInfo
        {
            public RemoteUnit Unit;
            public string Vxd;
            public string Vxp;
            public string Vxt;
            public DownloadInfo(RemoteUnit unit, string vxd, string vxp, string vxt = null)
            {
                this.Unit = unit;
                this.Vxd = vxd;
                this.Vxp = vxp;
                this.Vxt = vxt;
            }
        }

        /// <summary>
        /// Holds configuration and failure results keyed by int.
        /// </summary>
        public class SystemData
        {
            public Dictionary<int, ConfigData> Config { get; set; }
            public Dictionary<int, FailureData> Failure { get; set; }
            public class ConfigData
            {
                public GetUnitConfig.ReceiveCmd UnitConfig { get; set; }
                public GetAmpConfig.ReceiveCmd AmpConfig { get; set; }
                public GetRmConfig.ReceiveCmd RmConfig { get; set; }

                /// <summary>
                /// PmConfig and CtConfig stay null when the firmware version value is below
                /// 0x00010006u.
                /// </summary>
                public VxCommandBaseClass.ReceiveCmd PmConfig { get; set; }
                public VxCommandBaseClass.ReceiveCmd CtConfig { get; set; }

            }
            /// <summary>
            /// Holds raw failure responses for one unit. PmFailure is null when the firmware
            /// version value is below 0x00010006u.
            /// </summary>
            public class FailureData
            {
                public GetStateMainFailure.ReceiveCmd MainFailure { get; set; }
                public GetStateDataFailure.ReceiveCmd DataFailure { get; set; }
                public GetStateTermFailure.ReceiveCmd TermFailure { get; set; }
                public GetStateAmpFailure.ReceiveCmd AmpFailure { get; set; }
                public GetStateZoneFailure.ReceiveCmd ZoneFailure { get; set; }
                public GetStateDsFailure.ReceiveCmd DsFailure { get; set; }

                public GetStateRmFailure.ReceiveCmd RmFailure { get; set; }
                public VxCommandBaseClass.ReceiveCmd ImFailure { get; set; }
                public VxCommandBaseClass.ReceiveCmd PmFailure { get; set; }
                public GetStateLineFailure.ReceiveCmd LineFailure { get; set; }
            }
        }


        /// <summary>
        /// Result is Success only when both the impedance and threshold arrays were read.
        /// </summary>
        public class ImpInitData
        {
            public RemoteConst.eRemoteResult Result { get; set; }
            public ImpedanceInfo[] ImpedanceInfoArray { get; set; }
            public ThresholdInfo[] ThresholdInfoArray { get; set; }

        }

        /// <summary>
        /// The lists hold raw byte records and may be partial when Result is RemoteFail.
        /// </summary>
        public class HistoryData
        {
            public RemoteConst.eRemoteResult Result { get; set; }
            public List<byte[]> OperationLog { get; set; }
            public List<byte[]> FaultLog { get; set; }
        }


        /// <summary>
        /// 通常リモートの状態遷移用
        /// </summary>
        public enum RemoteRequest
        {
            /// <summary>
            /// none is 0, so it is the value a new RemoteRequest field holds by default.
            /// </summary>
            none = 0,
            /// <summary>
            /// 常対の時はなし
            /// </summary>
            connect,
            disconnect,
            /// <summary>
            /// リモート機器→モニタ用PC　設定ファイルのダウンロード
            /// </summary>
            remoteDownloadSetting,
            /// <summary>
            /// モニタ用PC→リモート機器　設定ファイルのアップロード
            /// </summary>
            remoteUploadSetting,
            /// <summary>
            /// リモート機器→モニタ用PC　音声データの差分のみを送信
            /// </summary>
            remoteDownloadSoundDiff,
            /// <summary>
            /// リモート機器→モニタ用PC　音声データの一括送信
            /// </summary>
            remoteDownloadSoundBulk,
            /// <summary>
            /// モニタ用PC→リモート機器　音声データの差分のみを送信
            /// </summary>
            remoteUploadSoundDiff,
            /// <summary>
            /// モニタ用PC→リモート機器　音声データの一括送信
            /// </summary>
            remoteUploadSoundBulk,
            /// <summary>
            /// リモート機器の設定読み込み
            /// </summary>
            remoteReceiveConfig,
        }

    }
}
