/*
 * Runs ANC measurement and ANC measured-value retrieval on a set of remote units in parallel
 * behind a modal progress dialog. Each public entry point builds RemoteUnit objects from the
 * stored unit settings through createRemoteUnits, opens a dialog whose worker calls the matching
 * do* method, and rethrows any error the dialog reports once it closes. The do* methods require
 * the shared _ConnectleaderUnit to be connected. When the leader in the list has the same IP
 * address, they put that connected instance in its place. They then start one task per unit,
 * throttled by a semaphore sized to MaxConnection, and wait on a countdown event before returning
 * per-unit results keyed by unit ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using static MelraRel.Remote.Data.CmdBuilder.AncGetValue;
using static MelraRel.Remote.Data.CmdBuilder.AncMeasure;
using static MelraRel.Remote.Data.CmdBuilder.VxCommandBaseClass;
using MelraRel.Remote.Unit;
using MelraRel.Remote.Windows;
using MelraRel.UtlPage;

namespace MelraRel.Remote.Control
{
  /// <summary>
  /// ANC測定
  /// </summary>
  public class RemoteControlANC : RemoteControlSettingBase
  {
    /// <summary>
    /// ANC測定
    /// </summary>
    /// <param name="param">ANC測定条件情報格納リスト</param>
    /// <returns><see cref="ReceiveCmd"/> key=機器ID</returns>
    public Dictionary<string,ReceiveCmd> Measure(List<Data.CmdBuilder.AncMeasure.Param> param)
    {
      Log.OperationLog.Write("ANC測定制御開始");
      //// 遠隔機器リストの作成
      List<RemoteUnit> units = createRemoteUnits(param?.Select(x => (int)x.VxID));
      if (units == null || !units.Any())
      {
        return null;
      }
      // The worker is cancelable, and AutoClose false keeps the dialog open after doMeasure
      // finishes until the user closes it; ShowDialog blocks until then.
      ProgressWaitWorker<Dictionary<string, ReceiveCmd>> work = new ProgressWaitWorker<Dictionary<string, ReceiveCmd>>(
        units,
        ProgressWaitWorkerDialog.MessageType.ready,
        p => doMeasure(units, param, p),
        10)
      { AutoClose = false , CancelableMode = true};
      // SingleOrDefault gives null when no window is active, leaving the dialog without an owner,
      // and throws if more than one window reports IsActive.
      work.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
      work.ShowDialog();
      // A non-null Error is rethrown here on the calling thread, only after the dialog has closed.
      if (null!=work.Error)
      {
        throw work.Error;
      }
      return work.Result;
    }

    /// <summary>
    /// ANC測定
    /// </summary>
    /// <param name="units">遠隔機器設定リスト</param>
    /// <param name="param">ANC情報格納リスト</param>
    /// <param name="progress">ANC測定ウィンドウ</param>
    /// <returns><see cref="ReceiveCmd"/> key=機器ID</returns>
    protected Dictionary<string, ReceiveCmd> doMeasure(List<RemoteUnit> units, IEnumerable<Data.CmdBuilder.AncMeasure.Param> param, ProgressWaitWorker<Dictionary<string, ReceiveCmd>> progress)
    {
      if (null == units || units.Count == 0) //通信を行なうVX機器がなければ
      {
        return null;
      }
      // Every return inside this try, including the early null returns, passes through the finally
      // block that calls progress.complete; the return for an empty unit list above does not.
      try
      {
        /// 先導機かどうかでインスタンスが変わるので、比較する
        if (_ConnectleaderUnit?.IsConnect != true)
        {
          return null;
        }
        /// 先導機チェック
        var leader = units.FirstOrDefault(x => x.isLeader());
        // A leader in the list must be the same device as the connected leader, compared by IP
        // address; a list without a leader proceeds unchanged.
        if (null != leader)
        {
          if (_ConnectleaderUnit.RemoteUnitSetting.IPAddress == leader.RemoteUnitSetting.IPAddress) //IPアドレスが一致していれば
          {
            // The connected instance takes over the leader's settings and replaces it at the front
            // of the list, so the leader's task uses the live connection object, and the dialog is
            // given the updated list.
            _ConnectleaderUnit.RemoteUnitSetting = leader.RemoteUnitSetting; //matchに入ってる方はConnectLeaderクラスだから、それに機器設定を入れる感じ
            units.Remove(leader);
            units.Insert(0, _ConnectleaderUnit); //引数unitのleaderをconnectleaderに置き換える

            leader = _ConnectleaderUnit;
            //回線接続していないとき測定値表示,接続確認の画面でバグったから追加
            progress?.UpdateDataList(units, ProgressWaitWorkerDialog.MessageType.ready, 10);
          }
          else
          {
            // A leader at a different address aborts the whole run: every unit is shown as a
            // connection failure and null is returned.
            Log.DetailLog.Write("Unmatch Leader Unit State connectLeader=" + _ConnectleaderUnit + " settingLeader=" + leader);
            //すべての機器を接続失敗に設定
            units.ForEach(x => progress.update(x,ProgressWaitWorkerDialog.MessageType.fail_connection, 100)
            );
            return null;
          }
        }
        int pconnection = PcDataSetting.Instance.MaxConnection;
        // Example: with MaxConnection 2 and 5 units, five tasks start but at most two are past
        // WaitOne at once, and cde.Wait returns only after all five have signalled.
        Semaphore sem = new Semaphore(pconnection, pconnection);
        CountdownEvent cde =
          new CountdownEvent(units.Count());
        // Tasks write here concurrently, so every access is under lock; a unit whose task failed
        // gets no entry, so the dictionary can hold fewer entries than there are units.
        var result = new Dictionary<string, ReceiveCmd>();
        foreach (var unit in units)
        {
          System.Threading.Tasks.Task.Factory.StartNew(u =>
          {
            RemoteUnit r = (RemoteUnit)u;
            try
            {
              sem.WaitOne(); //デクリメント
              ReceiveCmd rc;
              /// リスナーに渡す情報は識別できれば、点数でもいいようなので、機器IDだけ入れとく
              int id = int.Parse(r.RemoteUnitSetting.Id);
              // The unit's string ID is parsed to match VxID, and Single needs exactly one param
              // entry per unit; a missing or duplicate entry throws, and that unit is reported as
              // a connection failure.
              rc = r.ANC_Measure(progress, param.Single((x) => x.VxID == id));
              lock (result)
              {
                result[r.RemoteUnitSetting.Id] = rc;
              }
            }
            catch (Exception ex)
            {
              // A failure is logged with the unit's IP and shown on the dialog for that unit only;
              // the other tasks keep running.
              ex = App.GetInnerException(ex);
              Log.DetailLog.Write("Exception:[" + r.IpAddress + "] " + ex?.Message + "\n" + ex?.StackTrace);
              /// 通信エラー
              progress?.update(r, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
            }
            finally
            {
              // Release and Signal run on every path, so a failed unit still frees its slot and
              // still counts down for cde.Wait.
              sem.Release();
              cde.Signal();
            }
          }, unit);
        }
        cde.Wait(); //内部カウンタが0になるまで他のスレッドが待機

        return result;
      }
      catch (ApplicationException) //接続コネクションクラスConnectLeaderのメソッドで使用しているthrow new ApplicationException()用
      {
        // Exceptions inside the tasks are handled there, so this catch only sees an
        // ApplicationException thrown on the thread running doMeasure; all units are then marked
        // failed and null is returned.
        System.Diagnostics.Trace.WriteLine("ANC測定制御 result error.");
        /// すべての機器を接続失敗に設定
        units.ForEach(x =>
        {
           progress.update(x, ProgressWaitWorkerDialog.MessageType.fail_connection, 100);
        });
      }
      finally
      {
        progress?.complete();
      }

      return null;
    }

    /// <summary>
    /// 測定値取得取得
    /// </summary>
    /// <param name="param">測定値取得情報格納リスト</param>
    /// <returns><see cref="ReceiveCmd_AncGetValue"/> key=機器ID</returns>
    public Dictionary<string,ReceiveCmd_AncGetValue> GetAncValue(List<Data.CmdBuilder.AncGetValue.Param> param)
    {
      Log.OperationLog.Write("ANC測定値取得開始");
      //// 遠隔機器リストの作成
      List<RemoteUnit> units = createRemoteUnits(null);
      if (units == null || !units.Any())
      {
        return null;
      }
      // Same modal pattern as Measure, but with a Progress dialog showing the
      // measured-value-getting message instead of a per-unit worker.
      Progress<Dictionary<string, ReceiveCmd_AncGetValue>> work=new Progress<Dictionary<string, ReceiveCmd_AncGetValue>>(ProgressWaitDialog.MessageType.AncMeasuredValueGetting, (p) => doGetAncValue(units, param, p));
      work.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
      work.ShowDialog();
      if (null!=work.Error)
      {
        throw work.Error;
      }
      return work.Result;
    }

    /// <summary>
    /// 測定値取得
    /// </summary>
    /// <param name="units">遠隔機器設定リスト</param>
    /// <param name="param">測定値取得情報格納リスト</param>
    /// <param name="progress">測定値取得ウィンドウ</param>
    /// <returns><see cref="ReceiveCmd_AncGetValue"/> key=機器ID</returns>
    protected Dictionary<string, ReceiveCmd_AncGetValue> doGetAncValue(List<RemoteUnit> units, IEnumerable<Data.CmdBuilder.AncGetValue.Param> param, Progress<Dictionary<string, ReceiveCmd_AncGetValue>> progress)
    {
      if (null == units || units.Count == 0) //通信を行なうVX機器がなければ
      {
        return null;
      }
      // Same flow as doMeasure, but nothing per unit is shown: a leader mismatch or a task failure
      // is only logged, ANC_GetValue receives null for progress, and complete is not called here.
      try
      {
        /// 先導機かどうかでインスタンスが変わるので、比較する
        if (_ConnectleaderUnit?.IsConnect != true)
        {
          return null;
        }
        /// 先導機チェック
        var leader = units.FirstOrDefault(x => x.isLeader());
        if (null != leader)
        {
          if (_ConnectleaderUnit.RemoteUnitSetting.IPAddress == leader.RemoteUnitSetting.IPAddress) //IPアドレスが一致していれば
          {
            _ConnectleaderUnit.RemoteUnitSetting = leader.RemoteUnitSetting; //matchに入ってる方はConnectLeaderクラスだから、それに機器設定を入れる感じ
            units.Remove(leader);
            units.Insert(0, _ConnectleaderUnit); //引数unitのleaderをconnectleaderに置き換える

            leader = _ConnectleaderUnit;
          }
          else
          {
            Log.DetailLog.Write("Unmatch Leader Unit State connectLeader=" + _ConnectleaderUnit + " settingLeader=" + leader);
            return null;
          }
        }
        int pconnection = PcDataSetting.Instance.MaxConnection;
        Semaphore sem = new Semaphore(pconnection, pconnection);
        CountdownEvent cde =
          new CountdownEvent(units.Count());
        var result = new Dictionary<string, ReceiveCmd_AncGetValue>();
        foreach (var unit in units)
        {
          System.Threading.Tasks.Task.Factory.StartNew(u =>
          {
            RemoteUnit r = (RemoteUnit)u;
            try
            {
              sem.WaitOne(); //デクリメント
              ReceiveCmd_AncGetValue rc;
              /// リスナーに渡す情報は識別できれば、点数でもいいようなので、機器IDだけ入れとく
              int id = int.Parse(r.RemoteUnitSetting.Id);
              //AncGetValueページでIDからRemoteUnitを求めて判定するので、機器IDを引数で渡す必要がある
              rc = r.ANC_GetValue(null, param.Single((x) => x.VxID == id));
              lock (result)
              {
                result[r.RemoteUnitSetting.Id] = rc;
              }
            }
            catch (Exception ex)
            {
              ex = App.GetInnerException(ex);
              Log.DetailLog.Write("Exception:[" + r.IpAddress + "] " + ex?.Message + "\n" + ex?.StackTrace);
            }
            finally
            {
              sem.Release();
              cde.Signal();
            }
          }, unit);
        }
        cde.Wait(); //内部カウンタが0になるまで他のスレッドが待機

        return result;
      }
      catch (ApplicationException) //接続コネクションクラスConnectLeaderのメソッドで使用しているthrow new ApplicationException()用
      {
        // Only an ApplicationException from the calling thread reaches here; it is traced and null
        // is returned.
        System.Diagnostics.Trace.WriteLine("ANC測定制御 result error.");

      }

      return null;
    }


    /// <summary>
    /// 遠隔機器リストの作成
    /// </summary>
    /// <param name="ids">VX機IDのリスト</param>
    /// <returns>遠隔機器リスト</returns>
    protected List<RemoteUnit> createRemoteUnits(IEnumerable<int> ids)
    {
      List<RemoteUnit> units = new List<RemoteUnit>();
      //// 機器設定全設定情報取得
      List<RemoteUnitSetting> settings = XDocManMant.Instance.CreateRemoteUnitList();
      // Null selects every setting, an empty sequence selects none, and otherwise settings whose
      // Id string equals one of the IDs are kept; e.g. ids {3, 7} match Ids "3" and "7" but not
      // "03", and the result follows settings order, not ids order.
      if (null != ids)
      {
        if (ids.Any())
        {
          //// 必要な遠隔機器を追加
          var map = new HashSet<String>(ids.Select(x => x.ToString()));
          units.AddRange(settings.Where(x => map.Contains(x.Id)).Select(x => new RemoteUnit(x)));
        }
      }
      else
      {
        units.AddRange(settings.Select(x => new RemoteUnit(x)));
      }
      return units;
    }
  }
}
