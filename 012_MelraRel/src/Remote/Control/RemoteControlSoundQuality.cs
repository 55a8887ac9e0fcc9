/*
 * Applies sound-quality parameter lists to the leader unit while a progress dialog is shown, and
 * reports Succeeded, Failed or Canceled. Update builds a leader RemoteUnit from
 * RemoteUnitSetting.CreateRemoteUnitLeader, runs update_proc in the dialog and rethrows any
 * captured error. update_proc reuses the inherited _ConnectleaderUnit when it is connected at the
 * same IP, caches the password in ApplicationContext, authenticates, sends every non-empty list's
 * commands in a fixed order, then sends the reflect commands. Its finally block disconnects the
 * leader and clears _ConnectleaderUnit, so each call starts without a stored connection.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

using Log;
using MelraRel.Remote.Data;
using static MelraRel.Remote.Data.CmdBuilder;
using MelraRel.Remote.Unit;
using MelraRel.SettingPopup;
using MelraRel.Remote.Windows;


namespace MelraRel.Remote.Control
{
	/// <summary>
	/// 各拠点途中経過動画:サウンドクォリティイベント制御
	/// </summary>
	public class RemoteControlSoundQuality : RemoteControlSettingBase
	{
		/// <summary>
		/// 音量調整（入力）
		/// </summary>
		public List<SoundQualityUpdateInVolume.Param> InVolume { get; set; }

		/// <summary>
		/// フィルタ調整（入力）
		/// </summary>
		public List<SoundQualityUpdateInFilter.Param> InFilter { get; set; }

		/// <summary>
		/// ハウリング対策調整（入力）
		/// </summary>
		public List<SoundQualityUpdateInFBS.Param> InFBS { get; set; }

		/// <summary>
		/// VOX調整（入力）
		/// </summary>
		public List<SoundQualityUpdateInVOX.Param> InVOX { get; set; }

		/// <summary>
		/// ダイナミックレンジ調整（入力）
		/// </summary>
		public List<SoundQualityUpdateInComp.Param> InComp { get; set; }

		/// <summary>
		/// フィルタ調整（出力）
		/// </summary>
		public List<SoundQualityUpdateOutFilter.Param> OutFilter { get; set; }

		/// <summary>
		/// ダイナミックレンジ調整（出力）
		/// </summary>
		public List<SoundQualityUpdateOutComp.Param> OutComp { get; set; }

		/// <summary>
		/// 音量調整（出力）
		/// </summary>
		public List<SoundQualityUpdateOutVolume.Param> OutVolume { get; set; }

		/// <summary>
		/// BGMオフセット調整（出力）
		/// </summary>
		public List<SoundQualityUpdateOutBGMOffset.Param> OutBGMOffset { get; set; }

		/// <summary>
		/// ディレイ調整（出力）設定一致用
		/// </summary>
		public List<SoundQualityUpdateOutDelay.Param> OutDelay { get; set; }

		/// <summary>
		///ノイズリダクション設定（出力）設定一致用
		/// </summary>
		public List<SoundQualityUpdateOutANC.Param> OutANC { get; set; }


		/// <summary>
		///【定期確認システム制御】更新設定ダイアログボックス（音質調整設定前） で対象ファイル情報ボタンクリック時の処理
		/// </summary>
		/// <returns>サウンドクォリティモード処理結果</returns>
		/// <exception cref="Exception">スレッド内処理でエラーが発生した場合にスローされる。（詳細はログレベル詳細）</exception>
		public RemoteControlSoundQualityResult Update()
		{
			OperationLog.Write("音質調整更新処理開始");
			// A new leader unit is built on each call; update_proc may swap it for the existing
			// connection.
			var leader = new RemoteUnit(RemoteUnitSetting.CreateRemoteUnitLeader());

			Progress<RemoteControlSoundQualityResult> progressDialog = new Progress<RemoteControlSoundQualityResult>(ProgressWaitDialog.MessageType.PcInternalExecute, (p) =>
			{
				return update_proc(leader, p);
			});

			progressDialog.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault((w) => { return w.IsActive; });

			// 処理実行
			progressDialog.ShowDialog();

			// Exceptions escaping update_proc, other than ApplicationException, surface here.
			if (progressDialog.Error != null)
			{
				throw progressDialog.Error;
			}

			return progressDialog.Result;
		}

		/// <summary>
		/// 音質調整リモート接続処理実行
		/// </summary>
		/// <param name="leader">LeaderRemoteUnit</param>
		/// <param name="progress">音質調整リモート処理実行ダイアログ</param>
		/// <returns>サウンドクォリティモード処理結果</returns>
		protected RemoteControlSoundQualityResult update_proc(RemoteUnit leader, Progress<RemoteControlSoundQualityResult> progress)
		{
			try
			{
				if (_ConnectleaderUnit?.IsConnect == true)
				{
					if (leader.isLeader() && _ConnectleaderUnit.RemoteUnitSetting.IPAddress == leader.RemoteUnitSetting.IPAddress)
					{
						// 接続中のレベラーを優先
						leader = _ConnectleaderUnit;
					}
					else
					{
						// A connected unit at another IP is dropped, so only the freshly built
						// leader is used.
						_ConnectleaderUnit.disconnect();
						_ConnectleaderUnit = null;
					}
				}

				// The password window appears only when no password is cached; it is created
				// through the dialog's Dispatcher, and a canceled window returns false without
				// touching the cache.
				var requestAuthPassword = new Func<bool>(() =>
				{
					// 認証パスワードが未取得 取得
					if (ApplicationContext.Instance.AuthPassword == null)
					{
						return progress.Dispatcher.Invoke<bool>(() =>
						{
							var authpw = new RemoteAuthPassword();
							authpw.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault((w) => { return w.IsActive; });
							if (authpw.ShowDialog() != true)
							{
								return false;
							}

							ApplicationContext.Instance.AuthPassword = authpw.password_.Password;
							return true;
						});
					}
					return true;
				});

				if (requestAuthPassword() == false)
				{
					return RemoteControlSoundQualityResult.Canceled;
				}//キャンセルの場合、エラー表示なしで再度 音質調整メニューに戻る。

				// A failed connect skips to the finally block and returns Failed.
				if (leader?.connect(null, false) == true)
				{
					// Leaderとの間で認証
					while (true)
					{
						// Success ends the loop; RemoteFail clears the cached password and asks
						// again, so the user can retry until canceling; any other result,
						// including a null reply, returns Failed.
						var authResult = leader.executeAuth(null, ApplicationContext.Instance.AuthPassword)?.ResultType;
						if (authResult == RemoteConst.eRemoteResult.Success)
						{
							break;
						}
						if (authResult != RemoteConst.eRemoteResult.RemoteFail)
						{
							// 認証結果が取得できない場合：異常終了（エラー）
							return RemoteControlSoundQualityResult.Failed;
						}
						ApplicationContext.Instance.AuthPassword = null;

						if (requestAuthPassword() == false)
						{
							return RemoteControlSoundQualityResult.Canceled;
						}//キャンセルの場合、エラー表示なしで再度 音質調整メニューに戻る。
					}

					// 音質調整実際の処理
					bool update = false;
					bool failed = false;

					// A reply with ResponseCode 0 sets update; anything else sets failed and is
					// logged in hex, e.g. code 0x12, command 0x0301, payload 01 AB gives "SQ_error
					// : result=0012, command=0301, data=01 AB".
					var check = new Action<MelraRel.Remote.Data.CmdBuilder.VxCommandBaseClass.ReceiveCmd>((r) =>
					{
						if (r != null && r.ResponseCode == 0)
						{
							// success
							update = true;
							return;
						}

						failed = true;
						var s = "SQ_error : ";
						if (r != null)
						{
							s += "result=" + r.ResponseCode.ToString("X04") + ", ";
							if (r.ResponseData != null)
							{
								s += "command=" + r.ResponseData.Id.ToString("X04") + ", ";
								if (r.ResponseData.PayloadData?.Any() == true)
								{
									s += "data=" + r.ResponseData.PayloadData.Select(x => x.ToString("X02")).Aggregate((x, y) => x + " " + y);
								}
							}
						}
						DetailLog.Write(s);
					});

					// Every item of every list is sent even after earlier failures, so both flags
					// can end up set.
					if (InVolume?.Any() == true)
					{
						InVolume.ForEach(x => check(leader.SQ_UpdateInVolume(x)));
					}

					if (InFilter?.Any() == true)
					{
						InFilter.ForEach(x => check(leader.SQ_UpdateInFilter(x)));
					}

					if (InFBS?.Any() == true)
					{
						InFBS.ForEach(x => check(leader.SQ_UpdateInFBSExecute(x)));
					}

					if (InVOX?.Any() == true)
					{
						InVOX.ForEach(x => check(leader.SQ_UpdateInVOXExecute(x)));
					}

					if (InComp?.Any() == true)
					{
						InComp.ForEach(x => check(leader.SQ_UpdateInCompExecute(x)));
					}

					if (OutFilter?.Any() == true)
					{
						OutFilter.ForEach(x => check(leader.SQ_UpdateOutFilterExecute(x)));
					}

					if (OutComp?.Any() == true)
					{
						OutComp.ForEach(x => check(leader.SQ_UpdateOutCompExecute(x)));
					}

					if (OutVolume?.Any() == true)
					{
						OutVolume.ForEach(x => check(leader.SQ_UpdateOutVolumeExecute(x)));
					}

					if (OutBGMOffset?.Any() == true)
					{
						OutBGMOffset.ForEach(x => check(leader.SQ_UpdateOutBGMOffsetExecute(x)));
					}

					if (OutDelay?.Any() == true)
					{
						OutDelay.ForEach(x => check(leader.SQ_UpdateOutDelayExecute(x)));
					}

					if (OutANC?.Any() == true)
					{
						OutANC.ForEach(x => check(leader.SQ_UpdateOutANCExecute(x)));
					}

					// The reflect step runs only if at least one command succeeded; with all
					// failures the method returns Failed.
					if (update)
					{
						//実行途中で保留状態になっている可能性があるので問答無用ですべて処理を中止するコマンド送る。
						try
						{
							// Exceptions from this first call are discarded; only the second
							// call's reply decides success.
							leader.SQ_ReflectChangeExecute(true);//引数dummy=true
						}
						catch { }

						// 設定変更反映を行うコマンドも
						var result_ = leader.SQ_ReflectChangeExecute(false);//引数dummy=false
						if (result_ == null || result_.ResponseCode != 0x0000)
						{
							// A missing or non-zero reply throws ApplicationException, which is
							// caught below, traced, and turned into Failed after disconnecting.
							throw new ApplicationException();
						}
					}
					else if (failed)
					{
						return RemoteControlSoundQualityResult.Failed;
					}
					// With at least one success the result is Succeeded even if others failed;
					// with all lists null or empty neither flag is set and Succeeded is returned
					// without any reflect command.
					return RemoteControlSoundQualityResult.Succeeded;
				}
			}
			catch (ApplicationException)
			{
				System.Diagnostics.Trace.WriteLine("音質調整プロトコル result error.");
			}
			finally
			{
				// Runs on every path, including success and cancel, so the leader used, new or
				// reused, is disconnected each time.
				leader?.disconnect();
				_ConnectleaderUnit = null;
			}

			return RemoteControlSoundQualityResult.Failed;
		}
	}// class
}
