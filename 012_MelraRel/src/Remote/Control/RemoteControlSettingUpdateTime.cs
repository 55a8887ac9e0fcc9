/*
 * Updates the time, time zone and daylight-saving settings on a set of remote units. execute
 * rejects a request that has neither a time nor daylight-saving info, then AsyncExecute wraps each
 * setting in a RemoteUnit and runs remoteUpdateTime inside a modal progress dialog.
 * remoteUpdateTime needs the already connected leader (_ConnectleaderUnit) to match the listed
 * leader by IP address, moves it to the front of the list, then updates every unit on parallel
 * tasks, with at most PcDataSetting.Instance.MaxConnection running at once. The update counts as
 * successful only when every unit reports Success; otherwise false is returned and a message box
 * may be shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ResourceServiceLib.Properties;
using MelraRel.Remote.Unit;
using MelraRel.Remote.Windows;
using static MelraRel.Remote.Data.CmdBuilder;
using Newtonsoft.Json;

namespace MelraRel.Remote.Control
{
    using Log;

    /// <summary>
    /// 配信・時刻更新
    /// </summary>
    class RemoteControlSettingUpdateTime : RemoteControlSettingBase
    {
        /// <summary> 時刻情報 </summary>
        public string Time { get; set; }
        /// <summary>
        /// Passed unchanged to each unit's executeMentTimeUpdate, together with Time and DstInfo.
        /// </summary>
        public int Timezone { get; set; }
        /// <summary> 夏時間 </summary>
        public MentSummerTimeUpdate.Param DstInfo { get; set; }

        /// <summary>
        /// 実行
        /// </summary>
        /// <remarks>同期実行</remarks>
        public bool execute(List<RemoteUnitSetting> settingList)
        {
            // Returns false without logging or a dialog only when both are missing; DstInfo alone
            // with an empty Time still proceeds.
            if (string.IsNullOrEmpty(Time) && this.DstInfo == null) return false;
            // AsyncExecute blocks until the progress dialog closes, so execute stays synchronous.
            return this.AsyncExecute(settingList);
        }
        protected bool AsyncExecute(List<RemoteUnitSetting> settingList)
        {
            OperationLog.Write("時刻・夏時間更新処理開始");

            bool flag = true;
            var settingUnitList = settingList.Select(unit => new RemoteUnit(unit)).ToList();

            // With an empty list no dialog is shown, flag stays true, and the error box is shown
            // before returning false.
            if (settingUnitList.Any())
            {
                var progress = new ProgressWaitWorker<RemoteConst.eRemoteResult>
                    (settingUnitList, ProgressWaitWorkerDialog.MessageType.ready, (p) =>
                {
                    return this.remoteUpdateTime(settingUnitList, p);
                });

                // The dialog is owned by the active window, or by none when no window is active.
                progress.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
                progress.ShowDialog();

                // An exception from the worker is rethrown here, so the caller gets it instead of
                // false.
                if (progress.Error != null) throw progress.Error;    // 異常終了
                if (progress.Result == RemoteConst.eRemoteResult.Success)
                {
                    OperationLog.Write("時刻・夏時間更新処理成功");
                    return true;
                }
                // remoteUpdateTime sets AutoClose to false before starting the per-unit updates,
                // so a failure after that point skips the generic error box below.
                flag = progress.AutoClose;
            }
            if (flag)
                System.Windows.MessageBox.Show(Resources.MsgNetwork_UpdateTimeError
                    , ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);

            OperationLog.Write("時刻・夏時間更新処理失敗");
            return false;
        }

        protected RemoteConst.eRemoteResult remoteUpdateTime(List<RemoteUnit> settingUnitList, ProgressWaitWorker<RemoteConst.eRemoteResult> ProgressWorkerDialog)
        {
            // Without a connected leader from the base class, no unit is touched.
            if (_ConnectleaderUnit == null || !_ConnectleaderUnit.IsConnect) return RemoteConst.eRemoteResult.RemoteFail;

            var result = RemoteConst.eRemoteResult.RemoteFail;
            var count = settingUnitList.Count();
            if (0 < count)
            {
                var leaders = settingUnitList.Where(unit => unit.isLeader());
                RemoteUnit leaderUnit = null;
                if (0 < leaders.Count())
                {
                    // Only the first unit reporting isLeader is compared with the connected
                    // leader.
                    leaderUnit = leaders.First();
                    if (_ConnectleaderUnit != null && _ConnectleaderUnit.IsConnect)
                    {
                        // On an IP match, the live connection takes the listed setting and
                        // replaces the listed unit at index 0, so the connected object is the one
                        // that gets updated, and the dialog list is refreshed to show it.
                        if (_ConnectleaderUnit.RemoteUnitSetting.IPAddress == leaderUnit.RemoteUnitSetting.IPAddress)
                        {
                            _ConnectleaderUnit.RemoteUnitSetting = leaderUnit.RemoteUnitSetting;
                            settingUnitList.Remove(leaderUnit);
                            settingUnitList.Insert(0, this._ConnectleaderUnit);
                            leaderUnit = this._ConnectleaderUnit;
                            ProgressWorkerDialog?.UpdateDataList(settingUnitList, ProgressWaitWorkerDialog.MessageType.ready);
                        }
                        else
                            //整合性が取れていない時は、リモート接続を中止する
                        {
                            Log.DetailLog.Write(string.Format("Unmatch Leader Unit State connectLeader={0} settingLeader={1}"
                                , _ConnectleaderUnit, leaderUnit));

                            // A leader whose IP differs aborts with ConnectFail before any unit is
                            // changed.
                            return RemoteConst.eRemoteResult.ConnectFail;
                        }
                    }
                }

                if (_ConnectleaderUnit == null)
                {
                    Log.DetailLog.Write("Not Connect Leader Unit");
                    return RemoteConst.eRemoteResult.ConnectFail;
                }

                ProgressWorkerDialog.AutoClose = false;


                var maxCommandRun = PcDataSetting.Instance.MaxConnection;

                // With MaxConnection 4 and 10 units, at most 4 executeMentTimeUpdate calls run at
                // once.
                var sem = new System.Threading.Semaphore(maxCommandRun, maxCommandRun);

                // Sized after the list was reordered; each task signals exactly once in its
                // finally block, so Wait returns even when tasks throw.
                var cde = new System.Threading.CountdownEvent(settingUnitList.Count());
                bool success = true;
                foreach (var unit in settingUnitList)
                {
                    Task.Factory.StartNew(new Action<Object>(
                        (o) =>
                        {
                            bool b = false;
                            try
                            {
                                RemoteUnit r = o as RemoteUnit;
                                sem.WaitOne();
                                // A null result or any result other than Success leaves b false.
                                if (r.executeMentTimeUpdate(ProgressWorkerDialog, Time, Timezone, DstInfo)?.ResultType == RemoteConst.eRemoteResult.Success)
                                    b = true;
                            }
                            catch (Exception ex)
                            {
                                // The exception is logged with the unit's IP address and not
                                // rethrown, so it only marks this unit as failed.
                                ex = App.GetInnerException(ex);
                                Log.DetailLog.Write(string.Format("Exception:[{0}] {1}\n{2}"
                                    , unit.IpAddress, ex?.Message, ex?.StackTrace?.ToString()));
                            }
                            finally
                            {
                                // Any task may clear the shared flag, before it signals, so the
                                // result read after every task has signalled sees it.
                                if (!b) { success = false; }
                                sem.Release();
                                cde.Signal();
                            }
                        }), unit);
                }
                cde.Wait();

                // For example, 9 successful units and 1 that throws leave success false, so
                // RemoteFail is returned.
                if (success)
                {
                    result = RemoteConst.eRemoteResult.Success;
                }
            }

            return result;
        }
    }
}
