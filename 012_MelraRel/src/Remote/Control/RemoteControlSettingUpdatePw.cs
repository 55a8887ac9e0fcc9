/*
 * Updates the authentication password on a set of remote units while a progress dialog is shown.
 * execute hands the settings to AsyncExecute, which wraps each in a RemoteUnit, runs
 * remoteUpdatePw inside a ProgressWaitWorker, and turns the worker's error or result into an
 * exception or a bool. remoteUpdatePw needs the inherited _ConnectleaderUnit to be connected
 * already. It checks the old password on that unit, then starts one task per unit to set the new
 * password, throttled by a semaphore, and waits for all of them. Only the leader's outcome decides
 * overall success.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

using MelraRel.Remote.Unit;
using MelraRel.Remote.Windows;
using MelraRel.Remote.Data;
using Log;
using MelraRel.SettingPopup;

namespace MelraRel.Remote.Control {
    /// <summary>
    /// 認証パスワード更新
    /// </summary>
    class RemoteControlSettingUpdatePw : RemoteControlSettingBase{

        /// <summary>
        /// 【定期確認システム制御】更新設定ダイアログボックスで認証パスワードを有効ボタンクリック時の処理
        /// </summary>
		/// <param name="settingList">RemoteUnit List</param>
		/// <param name="oldPw">old password</param>
		/// <param name="newPw">new password</param>
        /// <returns>True:success False:fail</returns>
        /// <exception cref="AggregateException">ProgressWorkerダイアログ内処理でエラーが発生した場合にスローされる。AggregateException.InnerExceptionsにエラー内容の配列格納されている。</exception>
        public bool execute(List<RemoteUnitSetting> settingList, string oldPw, string newPw) {
			return AsyncExecute(settingList, oldPw, newPw);
        }// execute

        /// <summary>メインスレッド外部実行プロセス</summary>
		/// <param name="settingList">RemoteUnit List</param>
		/// <param name="oldPw">old password</param>
		/// <param name="newPw">new password</param>
        /// <returns>True:success False:fail</returns>
        /// <exception cref="Exception">スレッド内処理でエラーが発生した場合にスローされる。（詳細はログレベル詳細）</exception>
        protected bool AsyncExecute(List<RemoteUnitSetting> settingList, string oldPw, string newPw) {
            OperationLog.Write("パスワード更新処理開始");

			// Each setting gets a fresh RemoteUnit; an empty settingList skips the dialog and ends
			// at the failure log below.
			var settingUnitList = new List<RemoteUnit>(settingList.Select((unit) => { return new RemoteUnit(unit); }));

			if (settingUnitList.Any()) {
				var pwUpdator = new ProgressWaitWorker<RemoteConst.eRemoteResult>(settingUnitList, ProgressWaitWorkerDialog.MessageType.ready, (p) => {
					return remoteUpdatePw(settingUnitList, oldPw, newPw, p);
				});

				pwUpdator.Owner= Application.Current.Windows.OfType<Window>().SingleOrDefault((w) => { return w.IsActive; });

				// 処理実行
				pwUpdator.ShowDialog();

				// Any result other than Success, such as RemoteFail or ConnectFail, falls through
				// to the failure log and false.
				if (pwUpdator.Error != null) {
					throw pwUpdator.Error;
				} else if (pwUpdator.Result == RemoteConst.eRemoteResult.Success) {
					OperationLog.Write($"パスワード更新処理成功");
					return true;
				}
			}

            OperationLog.Write($"パスワード更新処理失敗");
			return false;
        }

        //パスワード更新
        /// <summary>
        /// パスワード更新
        /// </summary>
        /// <param name="settingUnitList">RemoteUnit List</param>
        /// <param name="ProgressWorkerDialog">ProgressWaitWorkerダイアログ</param>
        /// <returns>eRemoteResult.Success:success eRemoteResult.RemoteFail:fail</returns>
		protected RemoteConst.eRemoteResult remoteUpdatePw(List<RemoteUnit> settingUnitList, string oldPw, string newPw, ProgressWaitWorker<RemoteConst.eRemoteResult> ProgressWorkerDialog)
		{

			// Without an established leader connection nothing is sent and no unit is touched.
			if (_ConnectleaderUnit == null || !_ConnectleaderUnit.IsConnect)
			{
				// Leaderとの接続が確立していない場合：処理しない
				return RemoteConst.eRemoteResult.RemoteFail;
			}
			RemoteConst.eRemoteResult result = RemoteConst.eRemoteResult.RemoteFail;

			// list up leader unit from setting data.
			if (0 < settingUnitList.Count())
			{
				// Only the first unit reporting isLeader is used; with no leader in the list, the
				// connected leader is still authenticated and all listed units are updated.
				var settingLeaderList = settingUnitList.Where((unit) => { return unit.isLeader(); });
				RemoteUnit settingLeader = null;
				if (0 < settingLeaderList.Count())
				{
					settingLeader = settingLeaderList.First();

					if (_ConnectleaderUnit != null && _ConnectleaderUnit.IsConnect)//接続していなくても、_ConnectleaderUnitがnull意外であることがある
					{ // 再度認証対象が確立済LeaderIP/ortに切り替わった
						// The match is by IP address only: the connected unit takes over the
						// listed leader's settings and replaces it at index 0, so the tasks and
						// the dialog list use the open connection.
						if (_ConnectleaderUnit.RemoteUnitSetting.IPAddress == settingLeader.RemoteUnitSetting.IPAddress)
						{// IPが同一であれば代替え可能として継続
							_ConnectleaderUnit.RemoteUnitSetting = settingLeader.RemoteUnitSetting;
							settingUnitList.Remove(settingLeader);
							settingUnitList.Insert(0, _ConnectleaderUnit);
							settingLeader = _ConnectleaderUnit;
							ProgressWorkerDialog?.UpdateDataList(settingUnitList, ProgressWaitWorkerDialog.MessageType.ready);
						}
						else
						{
							// 確立済みが設定LeaderとIPが異なっており互換しないと異常と判断
							DetailLog.Write("Unmatch Leader Unit State connectLeader=" + _ConnectleaderUnit + " settingLeader=" + settingLeader);
							return RemoteConst.eRemoteResult.ConnectFail;
						}
					}
				}
				if (_ConnectleaderUnit == null)
				{
					DetailLog.Write("Not Connect Leader Unit");
					return RemoteConst.eRemoteResult.ConnectFail;
				}
				ProgressWorkerDialog.AutoClose = false;

				// 認証
				var receiveData = _ConnectleaderUnit.executeAuth(ProgressWorkerDialog, oldPw);
				// The old password is checked once, on the connected leader; on a missing or
				// failed reply each follower row is shown as canceled and no unit is updated.
				if (receiveData == null || receiveData.ResultType != RemoteConst.eRemoteResult.Success)
				{
					// 認証失敗の場合：更新対象表示をキャンセルする
					var updateFollowers = settingUnitList.Where((u) => { return !u.isLeader(); });
					foreach (var follower in updateFollowers)
					{
						ProgressWorkerDialog.update(follower, 0, ProgressWaitWorkerDialog.MessageType.canceled);
					}
					// 処理中断（エラー）
					DetailLog.Write("Auth error");
					return RemoteConst.eRemoteResult.RemoteFail;
				}

				// get unit connect semaphore by config db max connection
				int maxConnection = PcDataSetting.Instance.MaxConnection;
				// With MaxConnection 3 and 10 units, at most 3 run executeAuthUpdate at once while
				// the rest block in WaitOne; a MaxConnection below 1 makes the Semaphore
				// constructor throw.
				var sem = new Semaphore(maxConnection, maxConnection);

				// get safe count unit count
				var cde = new CountdownEvent(settingUnitList.Count());

				// get remote execute result
				var remoteResult = new List<RemoteResult>();
				foreach (var unit in settingUnitList)
				{
					Task.Factory.StartNew(() => {
						try
						{
							// 認証－パスワード更新－切断
							sem.WaitOne();
							// Each unit gets null for the old password; results go into the shared
							// list under a lock because tasks add to it concurrently.
							var unitResult = unit.executeAuthUpdate(ProgressWorkerDialog, null, newPw);
							lock (remoteResult)
							{
								remoteResult.Add(unitResult);
							}
						}
						catch (Exception e)
						{
							// A unit that throws adds nothing to remoteResult and is only logged
							// with its IP address.
							e = App.GetInnerException(e);
							DetailLog.Write("Exception:[" + unit.IpAddress + "] " + e?.Message + "\n" + e?.StackTrace);
						}
						finally
						{
							// Release and Signal sit in finally so a throwing unit still frees its
							// slot and counts down; otherwise Wait would never return.
							sem.Release();
							cde.Signal();
						}
					});
				}

				// get unit remote execute safe count... wait
				cde.Wait();

				// Follower outcomes are ignored: result is Success only if a leader entry exists
				// and succeeded, so a failed or throwing leader task yields RemoteFail.
				if (remoteResult.FirstOrDefault( r => r?.RemoteUnit?.isLeader() == true)?.ResultType == RemoteConst.eRemoteResult.Success)
				{
					result = RemoteConst.eRemoteResult.Success;
				}
			}
			return result;
		}
    }// class
}
