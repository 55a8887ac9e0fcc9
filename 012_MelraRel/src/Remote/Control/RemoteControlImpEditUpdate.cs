/*
 * Applies per-impedance EDIT settings and Warning/Fail thresholds to several remote units in
 * parallel behind a modal progress dialog, and reports overall success. execute turns each
 * RequestData into a RemoteUnit, keeping both lists in the same order, and runs remoteImpUpdate in
 * a ProgressWaitWorker. remoteImpUpdate needs the shared _ConnectleaderUnit to be connected and
 * moves it, in place of a matching leader, to the front of both lists. It then runs
 * ImpEditUpdateExecute for each unit under a MaxConnection-sized semaphore and waits for all of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static MelraRel.Remote.Data.CmdBuilder;
using MelraRel.Remote.Unit;
using MelraRel.Remote.Windows;

namespace MelraRel.Remote.Control
{
  /// <summary>
  /// インピーダンス別設定(EDIT)の設定反映を行なう制御
  /// </summary>
  class RemoteControlImpEditUpdate : RemoteControlSettingBase
  {
    #region クラス

    /// <summary>
    /// 設定データ
    /// </summary>
    public class RequestData
    {
      #region プロパティ

      /// <summary>
      /// 対象機器情報
      /// </summary>
      public RemoteUnitSetting SettingUnit { set; get; }

      /// <summary>
      /// インピーダンス設定情報
      /// </summary>
      public ImpedanceInfo[] ImpedanceInfoList { set; get; }

      /// <summary>
      /// Warning/Fail閾値情報
      /// </summary>
      public ThresholdInfo[] ThresholdInfoList { set; get; }

      #endregion プロパティ
    }

    #endregion クラス

    #region メソッド

    /// <summary>
    /// インピーダンス別設定(EDIT)の実行を行なう
    /// </summary>
    /// <param name="requestDataList">設定データ リスト</param>
    /// <returns>成功/失敗</returns>
    public bool execute(List<RequestData> requestDataList)
    {
      Log.OperationLog.Write("回線状態更新処理開始");

      // RequestDataから設定対象情報の生成
      List<RemoteUnit> settingUnitList = new List<RemoteUnit>(requestDataList.Select((request) => new RemoteUnit(request.SettingUnit)));
      // Units are created in requestDataList order, which remoteImpUpdate relies on to pair unit i
      // with request i; an empty request list returns false without showing a dialog.
      if (settingUnitList.Any())
      {
        // 設定対象機器が存在する場合
        ProgressWaitWorker<RemoteConst.eRemoteResult> work = new ProgressWaitWorker<RemoteConst.eRemoteResult>(settingUnitList, ProgressWaitWorkerDialog.MessageType.ready, p => remoteImpUpdate(settingUnitList, requestDataList, p), 10);
        work.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
        work.ShowDialog();
        if (null != work.Error)
        {
          throw work.Error;
        }
        // Only Success counts; any other result falls through to the failure log and returns
        // false.
        if (RemoteConst.eRemoteResult.Success == work.Result)
        {
          // 成功
          Log.OperationLog.Write("回線状態更新処理成功");
          return true;
        }
      }

      // 失敗
      Log.OperationLog.Write("回線状態更新処理失敗");
      return false;
    }

    /// <summary>
    /// インピーダンス別設定(EDIT)の設定反映用処理
    /// </summary>
    /// <param name="settingUnitList">設定対象情報 リスト</param>
    /// <param name="requestDataList">設定データ リスト</param>
    /// <param name="ProgressWorkerDialog">プログレスバー制御部</param>
    /// <returns>遠隔 処理結果</returns>
    protected RemoteConst.eRemoteResult remoteImpUpdate(List<RemoteUnit> settingUnitList, List<RequestData> requestDataList, ProgressWaitWorker<RemoteConst.eRemoteResult> ProgressWorkerDialog)
    {
      // Without a connected leader no unit is contacted and RemoteFail is returned.
      if ((null == _ConnectleaderUnit) || (false == _ConnectleaderUnit.IsConnect))
      {
        // 回線接続未了状態
        return RemoteConst.eRemoteResult.RemoteFail;
      }

      RemoteConst.eRemoteResult retvalue = RemoteConst.eRemoteResult.RemoteFail;

      // An empty unit list skips all work and returns the initial RemoteFail.
      if (0 < settingUnitList.Count())
      {
        // 対象機器存在
        // 先導機チェック
        var leaderUnit = settingUnitList.Where(unit => unit.isLeader());
        RemoteUnit leader = null;
        // Only the first leader in the list is handled.
        if (0 < leaderUnit.Count())
        {
          leader = leaderUnit.First();
          if ((null != _ConnectleaderUnit) && (_ConnectleaderUnit.IsConnect))
          {
            if (_ConnectleaderUnit.RemoteUnitSetting.IPAddress == leader.RemoteUnitSetting.IPAddress)
            {
              // 存在チェックを通過済みのインスタンスをするため、RemoteUnitSettingのみ差し替え
              _ConnectleaderUnit.RemoteUnitSetting = leader.RemoteUnitSetting;
              // Example: with the leader at index 2 of 4, both the unit and its request are
              // removed at 2 and inserted at 0, so each index still pairs a unit with its own
              // request.
              int leaderIndex = settingUnitList.IndexOf(leader);
              settingUnitList.Remove(leader);
              // The leader is moved to index 0, and its request data is moved with it in a local
              // copy of requestDataList, because the loop below pairs the two lists by index.
              requestDataList = new List<RequestData>(requestDataList);
              RequestData leaderRequest = requestDataList[leaderIndex];
              requestDataList.RemoveAt(leaderIndex);
              requestDataList.Insert(0, leaderRequest);
              settingUnitList.Insert(0, _ConnectleaderUnit);
              leader = _ConnectleaderUnit;

              // 回線接続未了対応（接続状態が変化している可能性があるため）
              ProgressWorkerDialog?.UpdateDataList(settingUnitList, ProgressWaitWorkerDialog.MessageType.ready, 10);
            }
            else
            {
              // A leader at a different IP than the connected one ends the run with ConnectFail
              // before any unit is contacted.
              Log.DetailLog.Write("Unmatch Leader Unit State connectLeader=" + _ConnectleaderUnit + " settingLeader=" + leader);
              // 接続失敗
              return RemoteConst.eRemoteResult.ConnectFail;
            }
          }
        }

        if (null == _ConnectleaderUnit)
        {
          // 回線未接続
          Log.DetailLog.Write("Not Connect Leader Unit");
          return RemoteConst.eRemoteResult.ConnectFail;
        }

        // 回線接続中は設定対象のリアルタイム性を欠如するため、回線を一度切断させる必要が有るためオートクローズしない
        ProgressWorkerDialog.AutoClose = false;

        // 振り分け処理
        int pconnection = PcDataSetting.Instance.MaxConnection;
        Semaphore sem = new Semaphore(pconnection, pconnection);
        CountdownEvent cde = new CountdownEvent(settingUnitList.Count());
        List<RemoteConst.eRemoteResult> remoteResultList = new List<RemoteConst.eRemoteResult>();
        // The loop index is passed as task state rather than captured, so each task reads its own
        // fixed index even after loop advances.
        for (int loop = 0; loop < settingUnitList.Count(); loop++)
        {
          System.Threading.Tasks.Task.Factory.StartNew(indexobj =>
          {
            int index = (int)indexobj;

            try
            {
              // At most MaxConnection tasks run ImpEditUpdateExecute at once; the rest wait here.
              sem.WaitOne();

              // インピーダンス別設定(EDIT)設定反映
              RemoteConst.eRemoteResult ret = settingUnitList[index].ImpEditUpdateExecute(ProgressWorkerDialog, requestDataList[index].ImpedanceInfoList, requestDataList[index].ThresholdInfoList);
              lock (remoteResultList)
              {
                remoteResultList.Add(ret);
              }
            }
            catch (Exception ex)
            {
              // インピーダンス別設定(EDIT)設定反映で失敗
              lock (remoteResultList)
              {
                // An exception counts as RemoteFail for that unit and does not stop the other
                // tasks.
                remoteResultList.Add(RemoteConst.eRemoteResult.RemoteFail);
              }
              ex = App.GetInnerException(ex);
              Log.DetailLog.Write("Exception:[" + settingUnitList[index].IpAddress + "] " + ex?.Message + "\n" + ex?.StackTrace);
            }
            finally
            {
              sem.Release();
              cde.Signal();
            }
          }, loop);
        }
        cde.Wait();

        // One success is enough: results RemoteFail, Success, ConnectFail give Success, while all
        // failures leave the initial RemoteFail, even when every result is ConnectFail.
        if (true == remoteResultList.Any((result) => (RemoteConst.eRemoteResult.Success == result)))
        {
          // 機器単位の結果で一つでも成功なら成功
          retvalue = RemoteConst.eRemoteResult.Success;
        }
      }

      return retvalue;
    }

    #endregion メソッド
  }
}
