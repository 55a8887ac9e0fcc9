/*
 * Fetches data from the connected leader remote unit and, for system and imp-init data, from the
 * other configured units as well. The data covers maintenance settings, system and failure data,
 * imp-init data, broadcasting and terminal data, time, summer time and history. Each public
 * execute method starts one private async getter, blocks until it finishes and passes the result
 * to the caller's callback. The getters return ConnectFail or null at once unless the inherited
 * _ConnectleaderUnit is non-null, a leader and connected. Otherwise they run the remote call on a
 * pool thread, log any exception, and use DialogControl to show a modal progress window on the UI
 * dispatcher and close it afterwards, showing an error box on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using MelraRel.Remote.Unit;
using MelraRel.Remote.Windows;
using ResourceServiceLib;
using MelraRel.UtlPage;

namespace MelraRel.Remote.Control
{
    /// <summary>
    /// Gets _ConnectleaderUnit and disconnectLeader from RemoteConstrolSettingBase; every request
    /// here targets that unit.
    /// </summary>
    internal class RemoteControlSimpleCmd : RemoteControlSettingBase
    {

        /// <summary>
        /// Blocks the calling thread until the download finishes. The callback receives ConnectFail
        /// when there is no connected leader, and the download's own result or RemoteFail
        /// otherwise.
        /// </summary>
        public void executeGetMentenanceSetting(bool isShowDialog, Action<RemoteConst.eRemoteResult> resultAction)
        {
            Task<RemoteConst.eRemoteResult> task = getMentenanceSettingData(_ConnectleaderUnit, isShowDialog);
            task.Wait();

            resultAction(task.Result);
        }

        /// <summary>
        /// Others is every configured unit except the leader, matched by RemoteUnitSetting.Id. For
        /// example, with configured Ids 1, 2 and 3 and leader Id 1, it holds new RemoteUnit objects
        /// for 2 and 3. With no leader the list stays empty, and getSystemData returns null anyway.
        /// </summary>
        public void executeGetSystemData(bool isShowDialog, Action<RemoteUnit.SystemData> resultAction)
        {
            List<RemoteUnit> others = new List<RemoteUnit>();
            if (_ConnectleaderUnit != null)
            {
                foreach (RemoteUnitSetting unitSetting in XDocManMant.Instance.CreateRemoteUnitList())
                {
                    if (unitSetting.Id != _ConnectleaderUnit.RemoteUnitSetting.Id)
                    {
                        others.Add(new RemoteUnit(unitSetting));
                    }
                }
            }

            Task<RemoteUnit.SystemData> task = getSystemData(_ConnectleaderUnit, others, isShowDialog);
            task.Wait();
            // The callback also runs on failure, and then receives null.
            resultAction(task.Result);
        }

        public void executeGetImpInit(bool isShowDialog, Action<List<ReceiveImpInitData>> resultAction)
        {
            if (_ConnectleaderUnit != null && _ConnectleaderUnit.isLeader())
            {
                if (_ConnectleaderUnit.IsConnect)
                {
                }
            }

            // Runs getImpInitData while this Progress window is shown modally. ShowDialog returns
            // only when the window closes, after which Error and Result are read.
            Progress<List<ReceiveImpInitData>> ProgressWaitConnectionDialogWindow = new Progress<List<ReceiveImpInitData>>(ProgressWaitDialog.MessageType.ImpGet, () =>
            {
                return getImpInitData(_ConnectleaderUnit, true);
            })
            {
                // The owner is the first open MaintenanceWindow, or the application's main window
                // when none is open.
                Owner = (Window)Application.Current.Windows.OfType<MaintenanceWindow>().FirstOrDefault() ?? ApplicationContext.Instance.MainWindow,
            };
            ProgressWaitConnectionDialogWindow.ShowDialog();
            // On error the callback is never invoked, so callers must not rely on it for cleanup.
            if (ProgressWaitConnectionDialogWindow.Error == null)
            {
                resultAction(ProgressWaitConnectionDialogWindow.Result);
            }
        }

        /// <summary>
        /// Builds a RemoteUnit for every configured setting and queries all of them in parallel for
        /// imp-init data. Per-unit failures are only logged, so the returned list may be partial or
        /// empty. Its order follows task completion, not configuration order.
        /// </summary>
        private List<ReceiveImpInitData> getImpInitData(RemoteUnit connectLeaderUnit, bool isShowDialog)
        {
            List<ReceiveImpInitData> remoteResultList = new List<ReceiveImpInitData>();
            try
            {
                List<RemoteUnitSetting> unitSettingList = XDocManMant.Instance.CreateRemoteUnitList();
                List<RemoteUnit> settingUnitList = new List<RemoteUnit>(unitSettingList.Select(request => new RemoteUnit(request)));
                // Where is lazy, so Count and First below each run isLeader over the list again.
                IEnumerable<RemoteUnit> leaderUnits = settingUnitList.Where(remoteUnit => remoteUnit.isLeader());
                RemoteUnit settingLeader = null;
                // When no configured unit is a leader, the connected unit is not added, and only
                // the configured units are queried.
                if (0 < leaderUnits.Count())
                {
                    settingLeader = leaderUnits.First();
                    if (connectLeaderUnit != null && connectLeaderUnit.IsConnect)
                    {
                        // The connected leader is matched to the configured one only by IPAddress.
                        // On a match, the live unit takes over the configured settings and
                        // replaces the fresh object at index 0, so its existing connection is
                        // reused and the count is unchanged.
                        if (connectLeaderUnit.RemoteUnitSetting.IPAddress == settingLeader.RemoteUnitSetting.IPAddress)
                        {
                            _ConnectleaderUnit.RemoteUnitSetting = settingLeader.RemoteUnitSetting;
                            settingUnitList.Remove(settingLeader);
                            settingUnitList.Insert(0, connectLeaderUnit);
                            settingLeader = connectLeaderUnit;
                        }
                        else
                        {
                            // On a mismatch, the configured leader stays in the list as a new,
                            // unconnected RemoteUnit.
                            Log.DetailLog.Write("Unmatch Leader Unit State connectLeader=" + connectLeaderUnit + " settingLeader=" + settingLeader);
                        }
                    }
                }

                // One signal per unit. Each task signals in finally, even when getImpInitData on
                // its unit throws, so Wait returns after every unit has been tried.
                CountdownEvent cde = new CountdownEvent(settingUnitList.Count());
                // The index is passed as the task state rather than captured. The for-loop
                // variable is shared across iterations, so capturing it could give tasks an index
                // that has already moved on.
                for (int i = 0; i < settingUnitList.Count(); i++)
                {
                    Task.Factory.StartNew((p) =>
                    {
                        int index = (int)p;
                        try
                        {
                            RemoteUnit.ImpInitData impInitData = settingUnitList[index].getImpInitData(null);
                            // Tasks add concurrently and List is not thread-safe, so every Add is
                            // serialised on the list itself.
                            lock (remoteResultList)
                            {
                                remoteResultList.Add(new ReceiveImpInitData() { ImpInitData = impInitData, RemoteUnit = settingUnitList[index] });
                            }
                        }
                        catch (Exception ex)
                        {
                            ex = App.GetInnerException(ex);
                            Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
                        }
                        finally
                        {
                            cde.Signal();
                        }
                    }, i);
                }

                // Blocks until each unit's task has signalled. With an empty settings list the
                // count starts at zero, the event is already set, and Wait returns at once.
                cde.Wait();
            }
            catch (Exception ex)
            {
                ex = App.GetInnerException(ex);
                Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
            }

            // A unit whose request threw is simply absent from the result.
            return remoteResultList;
        }

        /// <summary>
        /// Pairs each unit with the imp-init data it returned, because completion order gives no
        /// other way to tell which entry came from which unit.
        /// </summary>
        public class ReceiveImpInitData
        {
            public RemoteUnit RemoteUnit { get; set; }
            public RemoteUnit.ImpInitData ImpInitData { get; set; }
        }

        public void executeGetBroadcastData(bool isShowDialog, Action<RemoteUnit.BroadcastingData> resultAction)
        {
            // Null reaches the callback when there is no connected leader or the request threw.
            Task<RemoteUnit.BroadcastingData> task = getBroadcastingData(_ConnectleaderUnit, isShowDialog);
            task.Wait();
            resultAction(task.Result);
        }

        public void executeGetTerminalData(bool isShowDialog, bool checkLogical, Action<RemoteUnit.TerminalData> resultAction)
        {
            // CheckLogical is passed through unchanged to the unit's getTerminalData.
            Task<RemoteUnit.TerminalData> task = getTerminalData(_ConnectleaderUnit, isShowDialog, checkLogical);
            task.Wait();
            resultAction(task.Result);
        }

        public void executeGetTime(bool isShowDialog, Action<string> resultAction)
        {
            // The callback receives the unit's time string, or null on any failure.
            Task<string> task = getTime(_ConnectleaderUnit, isShowDialog);
            task.Wait();
            resultAction(task.Result);
        }



        public void executeGetSummerTime(bool isShowDialog, Action<byte[]> resultAction)
        {
            // The callback receives the raw byte array as returned by the unit, or null.
            Task<byte[]> task = getSummerTime(_ConnectleaderUnit, isShowDialog);
            task.Wait();
            resultAction(task.Result);
        }
                
        public void executeGetOnlineHistory(bool isShowDialog, Action<RemoteUnit.HistoryData> resultAction)
        {
            // No progress window or error box is created for this request; a failure just yields
            // null.
            Task<RemoteUnit.HistoryData> task = getOnlineHistory(_ConnectleaderUnit);
            task.Wait();
            resultAction(task.Result);
        }

        public void executeGetAllHistory(bool isShowDialog, Action<RemoteUnit.HistoryData> resultAction)
        {
            // The callback can receive history whose own Result is not Success, so it must check
            // that field.
            Task<RemoteUnit.HistoryData> task = getAllHistory(_ConnectleaderUnit, isShowDialog);
            task.Wait();
            resultAction(task.Result);
        }

        /// <summary>
        /// Downloads the maintenance setting file, loads it into XDocManMant and refreshes
        /// UnitStateDataManager. Any non-success outcome disconnects the leader, clears the fault
        /// data list and shows an error box.
        /// </summary>
        private async Task<RemoteConst.eRemoteResult> getMentenanceSettingData(RemoteUnit unit, bool isShowDialog)
        {
            if (unit == null || !unit.isLeader() || !unit.IsConnect)
            {
                return RemoteConst.eRemoteResult.ConnectFail;
            }

            // This starts as RemoteFail so that, if the DialogControl constructor or Task.Run
            // throws, the finally block still takes the failure path.
            RemoteConst.eRemoteResult taskResult = RemoteConst.eRemoteResult.RemoteFail;
            DialogControl dialogControl = null;
            string loadError = null;
            try
            {
                dialogControl = new DialogControl(UpdateType.eSettingData, isShowDialog);

                taskResult = await Task.Run(() =>
                {
                    RemoteConst.eRemoteResult retResult = RemoteConst.eRemoteResult.ConnectFail;
                    try
                    {
                        Log.DetailLog.Write("downloadMentenaceSettingFile getMentenanceSettingData seq00");
                        // ダイアログ表示
                        dialogControl.Show();

                        // 設定ファイル取得
                        retResult = unit.downloadMentenaceSettingFile();
                        if (retResult == RemoteConst.eRemoteResult.Success)
                        {
                            // XMLファイル読み込み
                            try
                            {
                                XDocManMant.Instance.Load(PathManager.TempDataMentenaceSettingFile);
                            }
                            catch (Exception ex)
                            {
                                // The text is kept so that the finally block can show the
                                // file-read message with this detail. Rethrowing sends control to
                                // the catch below, which sets RemoteFail.
                                loadError = ex.Message;
                                throw ex;
                            }

                            // 装置状態管理更新
                            UnitStateDataManager.Instance.updateSettingFile();
                        }
                        else
                        {
                            // Any unsuccessful download clears the registered unit list, so stale
                            // units from an earlier file are not kept.
                            UnitStateDataManager.Instance.RegistUnitList = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex = App.GetInnerException(ex);
                        Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
                        // An exception always ends as RemoteFail, even if the download itself had
                        // reported another result.
                        retResult = RemoteConst.eRemoteResult.RemoteFail;
                        UnitStateDataManager.Instance.RegistUnitList = null;
                    }

                    return retResult;
                });
            }
            catch (Exception ex)
            {
                // Only exceptions outside the lambda land here, and taskResult then keeps its
                // RemoteFail default.
                Log.DetailLog.Write($"{ex}");
            }
            finally
            {
                // A null message makes Close fall back to the dialog's Message_Fail_Get_Setting
                // text.
                var errorMessage = (string)null;
                if (taskResult == RemoteConst.eRemoteResult.Success)
                {
                    dialogControl?.Close(true);
                }
                else
                {
                    disconnectLeader();
                    // A load error takes priority over RemoteFailNotSettingFile. Every other
                    // failure keeps the default message.
                    if (loadError != null)
                    {
                        errorMessage = ResourceServiceLib.Properties.Resources.MsgFileReadError + "\n\n" + loadError;
                    }
                    else if (taskResult == RemoteConst.eRemoteResult.RemoteFailNotSettingFile)
                    {
                        errorMessage = ResourceServiceLib.Properties.Resources.Message_Fail_Get_Setting_None;
                    }
                    // DialogControl can be null here if its constructor threw.
                    dialogControl?.Close(false, errorMessage);

                    UnitStateDataManager.Instance.clearFaultDataList();
                }
            }

            return taskResult;
        }

        /// <summary>
        /// Returns the leader's config and failure data. When a dialog is shown, it also returns
        /// the config of every other unit, collected in parallel. Returns null on any exception.
        /// </summary>
        private async Task<RemoteUnit.SystemData> getSystemData(RemoteUnit leader, List<RemoteUnit> others, bool isShowDialog)
        {
            if (leader == null || !leader.isLeader() || !leader.IsConnect)
            {
                return null;
            }
            DialogControl dialogControl = new DialogControl(UpdateType.eFaultData, isShowDialog);

            RemoteUnit.SystemData taskResult = await Task.Run(() =>
            {
                try
                {
                    // ダイアログ表示
                    dialogControl.Show();

                    // 装置データ取得
                    RemoteUnit.SystemData result = new RemoteUnit.SystemData();

                    // リーダー装置のシステムデータ取得
                    result.Config = new Dictionary<int, RemoteUnit.SystemData.ConfigData>();
                    // Config is keyed by the unit Id converted with XDocMan.StringToInt. Units
                    // whose Ids convert to the same key overwrite each other.
                    result.Config[XDocMan.StringToInt(leader.RemoteUnitSetting.Id,int.MaxValue)] = leader.getSystemData();

                    // IsShowDialog also selects the mode. Without a dialog only the leader is
                    // queried and the manager is Set from that result. With a dialog the manager
                    // is reset and filled from all other units.
                    if (!isShowDialog)
                    {
                        Log.DetailLog.WriteA("_ConfigTargetRemoteUnitManager.Set");
                        MentenanceContext.Instance._ConfigTargetRemoteUnitManager.Set(result);
                    }
                    else
                    {
                        MentenanceContext.Instance._ConfigTargetRemoteUnitManager.Init();
                        int max = PcDataSetting.Instance.MaxConnection;
                        // At most MaxConnection requests run at once. For example, with a maximum
                        // of 4 and 10 other units, six tasks wait for a slot. Semaphore rejects a
                        // maximum below 1.
                        Semaphore sem = new Semaphore(max, max);
                        // With no other units the count is zero and the Wait below returns at
                        // once.
                        CountdownEvent cde = new CountdownEvent(others.Count);

                        others.ForEach(unit =>
                        {
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    sem.WaitOne();
                                    RemoteUnit.SystemData.ConfigData configData = unit.getSystemDataWithConnect();

                                    MentenanceContext.Instance._ConfigTargetRemoteUnitManager.Add(unit, configData);
                                    // The config dictionary is written by several tasks, and
                                    // Dictionary is not thread-safe.
                                    lock (result.Config)
                                    {
                                        result.Config[XDocMan.StringToInt(unit.RemoteUnitSetting.Id, int.MaxValue)] = configData;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ex = App.GetInnerException(ex);
                                    Log.DetailLog.Write("Exception:[" + unit.IpAddress + "] " + ex.Message + "\n" + ex.StackTrace);
                                }
                                finally
                                {
                                    // The slot is released before signalling, so once the count
                                    // reaches zero every task has freed its slot.
                                    sem.Release();
                                    cde.Signal();
                                }
                            });
                        });

                        // Disposal and Close happen only after every task has signalled, so no
                        // task still touches them.
                        cde.Wait();
                        cde.Dispose();
                        sem.Close();

                        Log.DetailLog.WriteA("_ConfigTargetRemoteUnitManager.Start");
                        // Start is called only after all Add calls have completed.
                        MentenanceContext.Instance._ConfigTargetRemoteUnitManager.Start();
                    }

                    // 故障履歴情報取得
                    result.Failure = leader.getFailureData();

                    return result;
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
                }

                return null;
            });

            // Only a null result counts as failure and shows the generic connection-error box.
            dialogControl.Close(taskResult != null);

            return taskResult;
        }

        private async Task<RemoteUnit.BroadcastingData> getBroadcastingData(RemoteUnit unit , bool isShowDialog)
        {
            if (unit == null || !unit.isLeader() || !unit.IsConnect)
            {
                return null;
            }

            // Broadcasting has no special error text in DialogControl, so failure shows
            // Message_Network_Get_ConnectionErr.
            DialogControl dialogControl = new DialogControl(UpdateType.eBroadcastingData, isShowDialog);

            RemoteUnit.BroadcastingData taskResult = await Task.Run(() =>
            {
                RemoteUnit.BroadcastingData result = null;
                try
                {
                    // ダイアログ表示
                    dialogControl.Show();

                    result = unit.getBroadcastingData();
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
                }

                return result;
            });

            dialogControl.Close(taskResult != null);

            return taskResult;
        }

        //V5X000013-No.10 TPLMに対する端末情報取得追加
        private async Task<RemoteUnit.TerminalData> getTerminalData(RemoteUnit unit, bool isShowDialog, bool checkLogical)
        {
            // Follows the same pattern as the other single-unit getters: check the leader, show
            // progress, call, log any exception, close.
            if (unit == null || !unit.isLeader() || !unit.IsConnect)
            {
                return null;
            }

            DialogControl dialogControl = new DialogControl(UpdateType.eTerminalData, isShowDialog);

            RemoteUnit.TerminalData taskResult = await Task.Run(() =>
            {
                RemoteUnit.TerminalData resultTerminalData = null;
                try
                {
                    // ダイアログ表示
                    dialogControl.Show();

                    resultTerminalData = unit.getTerminalData(checkLogical);
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
                }

                return resultTerminalData;
            });

            dialogControl.Close(taskResult != null);
            return taskResult;
        }

        private async Task<string> getTime(RemoteUnit unit, bool isShowDialog)
        {
            if (unit == null || !unit.isLeader() || !unit.IsConnect)
            {
                return null;
            }

            DialogControl dialogControl = new DialogControl(UpdateType.eTime, isShowDialog);

            string taskResult = await Task.Run(() =>
            {
                string result = null;
                try
                {
                    // ダイアログ表示
                    dialogControl.Show();

                    result = unit.getTime();
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
                }

                return result;
            });

            dialogControl.Close(taskResult != null);

            return taskResult;
        }

        /**
         * @~English
         * @brief Method to obtain summer time information.
         * @~Japanese
         * @brief サマータイム情報を取得するためのメソッド
         */
        private async Task<byte[]> getSummerTime(RemoteUnit unit, bool isShowDialog)
        {
            if (unit == null || !unit.isLeader() || !unit.IsConnect)
            {
                return null;
            }

            DialogControl dialogControl = new DialogControl(UpdateType.eSummerTime, isShowDialog);

            // The tuple carries both the data and an optional specific error text out of the
            // worker lambda.
            Tuple<byte[], string> taskResult = await Task.Run(() =>
            {
                byte[] result = null;
                string message = null;
                try
                {
                    // ダイアログ表示
                    dialogControl.Show();

                    var hasGetResponse = false;
                    result = unit.getSummerTimeInfo(out hasGetResponse);
                    // A null result together with a received response means the unit answered
                    // without data, which is reported as an unsupported firmware version. A null
                    // result without a response falls back to the generic message.
                    if (result == null && hasGetResponse)
                    {
                        message = ResourceServiceLib.Properties.Resources.Message_FWVersionUnsupported;
                    }
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
                }

                return new Tuple<byte[], string>(result, message);
            });

            // A null Item2 makes Close use the dialog's default network-error text.
            dialogControl.Close(taskResult.Item1 != null, taskResult.Item2);

            return taskResult.Item1;
        }

        /// <summary>
        /// Unlike the other getters, this one uses no DialogControl, so nothing is shown to the
        /// user on failure.
        /// </summary>
        private async Task<RemoteUnit.HistoryData> getOnlineHistory(RemoteUnit unit)
        {
            if (unit == null || !unit.isLeader() || !unit.IsConnect)
            {
                return null;
            }

            return await Task.Run(() =>
            {
                RemoteUnit.HistoryData result = null;
                try
                {
                    result = unit.getOnlineHistoryData();
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
                }

                return result;
            });
        }

        private async Task<RemoteUnit.HistoryData> getAllHistory(RemoteUnit unit, bool isShowDialog)
        {
            if (unit == null || !unit.isLeader() || !unit.IsConnect)
            {
                return null;
            }
            DialogControl dialogControl = new DialogControl(UpdateType.eAllHistory, isShowDialog);

            RemoteUnit.HistoryData taskResult = await Task.Run(() =>
            {
                RemoteUnit.HistoryData result = null;
                try
                {
                    // ダイアログ表示
                    dialogControl.Show();

                    result = unit.getAllHistoryData();
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    Log.DetailLog.Write("Exception: " + ex.Message + "\n" + ex.StackTrace);
                }

                return result;
            });

            // Success needs both a non-null result and a Success status inside it. For example,
            // history returned with RemoteFail still shows Message_Fail_Get_All_History, yet it is
            // returned to the caller.
            dialogControl.Close(taskResult != null && taskResult.Result == RemoteConst.eRemoteResult.Success);

            return taskResult;
        }

        /// <summary>
        /// Chooses the progress message and, for some entries, the failure text that DialogControl
        /// uses.
        /// </summary>
        public enum UpdateType : int
        {
            eSettingData = 0,
            eFaultData = 1,
            eTerminalData = 2,
            eBroadcastingData = 3,
            eTime = 4,
            eSummerTime = 5,
            eImpInit = 6,
            eAllHistory = 7,
        }

        /// <summary>
        /// Wraps a ProgressWaitDialog whose creation and closing always run on the UI dispatcher.
        /// Its Show and Close are called from worker threads.
        /// </summary>
        private class DialogControl
        {
            private ProgressWaitDialog ProgressWaitConnectionDialogWindow;
            /// <summary>
            /// Defaults to the network-connection error. Only eSettingData and eAllHistory override
            /// it.
            /// </summary>
            private string ErrorMessage;
            private ProgressWaitDialog.MessageType _messageType;
            private bool _isShow;
            /// <summary>
            /// Set only after the window exists, so that Close knows whether there is a window to
            /// close.
            /// </summary>
            private bool isShowing;

            public DialogControl(UpdateType updateType, bool isShow)
            {
                ErrorMessage = ResourceServiceLib.Properties.Resources.Message_Network_Get_ConnectionErr;
                // The default branch leaves _messageType at the enum's default value.
                switch (updateType)
                {
                    case UpdateType.eSettingData:
                        _messageType = ProgressWaitDialog.MessageType.MentenanceFileDownload;
                        ErrorMessage = ResourceServiceLib.Properties.Resources.Message_Fail_Get_Setting;
                        break;
                    case UpdateType.eFaultData:
                        _messageType = ProgressWaitDialog.MessageType.MentenanceGetSystem;
                        break;
                    case UpdateType.eTerminalData:
                        _messageType = ProgressWaitDialog.MessageType.MentenanceGetTerminal;
                        break;
                    case UpdateType.eBroadcastingData:
                        _messageType = ProgressWaitDialog.MessageType.MentenanceGetBroadcasting;
                        break;
                    case UpdateType.eTime:
                        _messageType = ProgressWaitDialog.MessageType.GetTime;
                        break;
                    case UpdateType.eSummerTime:
                        _messageType = ProgressWaitDialog.MessageType.GetSummerTime;
                        break;
                    case UpdateType.eImpInit:
                        _messageType = ProgressWaitDialog.MessageType.ImpGet;
                        break;
                    case UpdateType.eAllHistory:
                        _messageType = ProgressWaitDialog.MessageType.AllHistory;
                        ErrorMessage = ResourceServiceLib.Properties.Resources.Message_Fail_Get_All_History;
                        break;
                    default:
                        break;
                }

                _isShow = isShow;
            }

            public void Show()
            {
                // When showing is off, nothing is queued and isShowing stays false. Close then
                // only shows the error box, if there is one.
                if (_isShow)
                {
                    // BeginInvoke queues the work and returns at once. ShowDialog then blocks that
                    // dispatcher callback until Close closes the window.
                    Application.Current.Dispatcher.BeginInvoke(new Action<int>((p) =>
                        {
                            try
                            {
                                // 他にProgressバー表示中のとき、一度消す。
                                CloseProgress();

                                ProgressWaitConnectionDialogWindow = new ProgressWaitDialog(_messageType);
                                ProgressWaitConnectionDialogWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                // Uses the same owner rule as executeGetImpInit: the first
                                // MaintenanceWindow, otherwise the main window.
                                ProgressWaitConnectionDialogWindow.Owner = (Window)Application.Current.Windows.OfType<MaintenanceWindow>().FirstOrDefault() ?? ApplicationContext.Instance.MainWindow;
                                ProgressWaitConnectionDialogWindow.ShowDialog();
                            }
                            catch (Exception)
                            {

                            }

                        }), 0);

                // The worker thread polls every 20 ms until the UI thread has created and
                // initialised the window. This ensures a later Close finds a window to close.
                while (true)
                    {
                        if (ProgressWaitConnectionDialogWindow != null && ProgressWaitConnectionDialogWindow.IsInitialized)
                        {
                            break;
                        }

                        Thread.Sleep(20);
                    }

                    isShowing = true;
                }
            }

            public void Close(bool result)
            {
                Close(result, forceErrorMessage: null);
            }

            /// <summary>
            /// As an async void method, callers do not wait for it. The window close and any
            /// message box happen later on the UI thread.
            /// </summary>
            public async void Close(bool result, string forceErrorMessage = null)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action<int>((p) =>
                {
                    // The window is closed only if Show created it. Even without a window, a
                    // failure still produces the message box.
                    if (isShowing)
                    {
                        ProgressWaitConnectionDialogWindow.Close();
                    }
                    if (result == false)
                    {
                        // A supplied message replaces the type's default ErrorMessage; a null one
                        // keeps the default.
                        if (forceErrorMessage == null)
                        {
                            MessageBox.Show(ErrorMessage, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        else
                        {
                            MessageBox.Show(forceErrorMessage, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }

                }), 0);



            }
        }
    }
}
