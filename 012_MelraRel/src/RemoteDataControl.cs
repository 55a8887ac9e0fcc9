/*
 * Runs one remote fetch request from the maintenance screen and hands its result on. get only
 * queues a command that holds this instance and the isShow flag. getAction runs the
 * RemoteControlSimpleCmd call that _type selects and keeps the value the callback gives. It then
 * passes the type and value twice: to the caller's callback, posted to the UI dispatcher, and to
 * MentenanceContext.notifyChangeData.
 */
using System;
using System.Windows;
using MelraRel.Remote.Control;

namespace MelraRel
{
    /// <summary>
    /// メンテナンス画面のリモート取得要求（1件）
    /// get で MentenanceContext の実行キューに登録し、実行スレッドが getAction を順に呼ぶ
    /// </summary>
    public class RemoteDataControl
    {
        /// <summary>
        /// 取得データ種別
        /// </summary>
        public enum DataType
        {
            /// <summary>設定ファイル（結果は eRemoteResult）</summary>
            eSettinfFile,
            /// <summary>機材状態（RemoteUnit.SystemData）</summary>
            eSystemData,
            /// <summary>放送状態（RemoteUnit.BroadcastingData）</summary>
            eBroadcastingData,
            /// <summary>端子状態（RemoteUnit.TerminalData）</summary>
            eTerminalData,
            /// <summary>時刻（string）</summary>
            eTime,
            /// <summary>サマータイム（byte[]）</summary>
            eSummerTime,
            /// <summary>オンライン履歴（RemoteUnit.HistoryData）</summary>
            eOnlineHistory,
            /// <summary>全履歴（RemoteUnit.HistoryData）</summary>
            eAllHistory,
            /// <summary>パネル情報（取得中は機器状態の監視を止める）</summary>
            PanelData,
        }

        /// <summary>
        /// Fixed at construction in practice; it picks the call in getAction and travels with the
        /// result in both notifications.
        /// </summary>
        public DataType _type;

        /// <summary>
        /// 取得後の呼び出し元への通知（null可）
        /// </summary>
        private Action<DataType, object> _resultAction;

        /// <summary>
        /// Nothing is fetched until get is called, and the same instance may be queued more than
        /// once.
        /// </summary>
        public RemoteDataControl(DataType type, Action<DataType, object> resultAction)
        {
            _type = type;
            _resultAction = resultAction;
        }

        /// <summary>
        /// 実行キューに登録する（同じ種別が待っている間は捨てられる）
        /// </summary>
        public void get(bool isShow = false)
        {
            // isShow is only stored in the command here; getAction later passes it unchanged to
            // whichever execute call it makes.
            MentenanceContext.Instance.Enqueue(new MentenanceContext.RemoteDataCmdExecutor.Cmd() { remoteData = this, isShow = isShow });
        }

        /// <summary>
        /// 取得を実行し、呼び出し元（画面のスレッド）、次にその種別を表示する登録ページ（実行スレッド）へ結果を渡す
        /// </summary>
        public void getAction(bool isShow)
        {
            // data is read right after the execute call returns, so a result reaches the
            // notifications only if the callback ran before that call returned; otherwise both
            // receive null.
            object data = null;
            switch (_type)
            {
                case DataType.eSettinfFile:
                    new RemoteControlSimpleCmd().executeGetMentenanceSetting(isShow, (result) => { data = result; });
                    break;
                case DataType.eSystemData:
                    new RemoteControlSimpleCmd().executeGetSystemData(isShow, (result) => { data = result; });
                    break;
                case DataType.eBroadcastingData:
                    new RemoteControlSimpleCmd().executeGetBroadcastData(isShow, (result) => { data = result; });
                    break;
                case DataType.eTerminalData:
                    // 休止状態はプロトコルが対応する機器のみ取得される
                    new RemoteControlSimpleCmd().executeGetTerminalData(isShow, true, (result) => { data = result; });
                    break;
                case DataType.eTime:
                    new RemoteControlSimpleCmd().executeGetTime(isShow, (result) => { data = result; });
                    break;
                case DataType.eSummerTime:
                    new RemoteControlSimpleCmd().executeGetSummerTime(isShow, (result) => { data = result; });
                    break;
                case DataType.eOnlineHistory:
                    new RemoteControlSimpleCmd().executeGetOnlineHistory(isShow, (result) => { data = result; });
                    break;
                case DataType.eAllHistory:
                    new RemoteControlSimpleCmd().executeGetAllHistory(isShow, (result) => { data = result; });
                    break;
                // PanelData and any other value without a case fetch nothing here, yet both
                // notifications below still run with data null.
                default:
                    break;
            }

            // 呼び出し元への通知は画面のスレッドで行う
            if (_resultAction != null)
            {
                // BeginInvoke only queues the callback and does not wait, so it may run after
                // notifyChangeData below. Application.Current must exist on this path.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => _resultAction(_type, data)));
            }
            // Runs on the thread that called getAction, not on the dispatcher, and runs even when
            // no caller callback was given.
            MentenanceContext.Instance.notifyChangeData(_type, data);
        }
    }
}
