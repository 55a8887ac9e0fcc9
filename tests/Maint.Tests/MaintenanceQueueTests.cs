/*
 * Drives MentenanceContext in-process: RemoteDataCmdExecutor runs queued RemoteDataControl
 * commands on one worker, Regist ties pages to data types, and ConfigTargetRetemoUnitManager runs
 * polling rounds over its units. Tests either poll with WaitFor or hold the worker behind a
 * ManualResetEventSlim gate, so queue order and overlap can be observed. Fetch results come from
 * RemoteControlSimpleCmd, whose static Reply and Called are shared by every test and so are reset
 * before use. Pages are Page objects that record each notice under a lock, because notices are
 * written from the worker thread while the test reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MelraRel;
using MelraRel.Remote.Control;
using MelraRel.Remote.Windows;
using Xunit;
using static MelraRel.RemoteDataControl;

namespace Maint.Tests
{
    // The maintenance window's request path: pages queue RemoteDataControl requests, one worker runs
    // them in order, and each result goes back to the caller and to every page registered for its type.
    // The unit fetches are the stand-in RemoteControlSimpleCmd (StandIns.cs), which hands back a set reply.
    // BroadcastState's data sources are not tested here: they are nested in the WPF page, whose file
    // needs most of the unit state model (RemoteUnit, UnitStateDataManager, BroadcastDataSource*,
    // XDocManMant, the page's XAML elements) to compile.
    public class MaintenanceQueueTests
    {
        /// <summary>
        /// Builds a RemoteDataControl for the given type and result action and wraps it in the
        /// executor's command form, with isShow set to false.
        /// </summary>
        private static MentenanceContext.RemoteDataCmdExecutor.Cmd Cmd(DataType type, Action<DataType, object> action)
        {
            return new MentenanceContext.RemoteDataCmdExecutor.Cmd() { remoteData = new RemoteDataControl(type, action), isShow = false };
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 50 ms intervals, about five seconds in all. It returns
            // quietly on timeout, so the assertions that follow are what report a condition that
            // never came true.
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
        }

        [Fact]
        public void QueueRunsRequestsOneAtATimeInOrderDropsAWaitingDuplicateAndFinishStopsIt()
        {
            var executor = new MentenanceContext.RemoteDataCmdExecutor();
            var done = new List<DataType>();
            int running = 0, maxRunning = 0;
            var started = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            Action<DataType, object> record = (type, data) =>
            {
                // running counts actions in progress and maxRunning keeps its peak. A peak above 1
                // would mean two requests overlapped.
                int now = Interlocked.Increment(ref running);
                lock (done) { maxRunning = Math.Max(maxRunning, now); done.Add(type); }
                // The sleep lengthens each action so that an overlap with the next one would be
                // caught.
                Thread.Sleep(20);
                Interlocked.Decrement(ref running);
            };

            // The first request holds the worker while the others queue up behind it.
            executor.Enqueue(Cmd(DataType.PanelData, (t, d) => { started.Set(); gate.Wait(); record(t, d); }));
            // Waiting for started ensures the first request has already left the queue and is
            // blocked in gate.Wait, so the next four queue up behind it.
            Assert.True(started.Wait(5000));
            executor.Enqueue(Cmd(DataType.eTime, record));
            executor.Enqueue(Cmd(DataType.eSystemData, record));
            // This second eTime is added while the first eTime is still waiting, so the executor
            // drops it. The expected order below therefore lists eTime only once.
            executor.Enqueue(Cmd(DataType.eTime, record));
            executor.Enqueue(Cmd(DataType.eTerminalData, record));
            gate.Set();
            WaitFor(() => { lock (done) return done.Count >= 4; });
            // The extra pause gives any fifth action time to run, so a kept duplicate would show
            // up as an extra entry.
            Thread.Sleep(200);

            lock (done)
            {
                Assert.Equal(new[] { DataType.PanelData, DataType.eTime, DataType.eSystemData, DataType.eTerminalData }, done);
                Assert.Equal(1, maxRunning);
            }

            // After Finish the worker takes no more requests: eAllHistory never runs, and the
            // count stays at four after the 300 ms wait.
            executor.Finish();
            executor.Enqueue(Cmd(DataType.eAllHistory, record));
            Thread.Sleep(300);
            lock (done) Assert.Equal(4, done.Count);
        }

        private class Page : MentenanceWindowNotifyControl.IChangeData
        {
            public List<(DataType, object)> Data = new List<(DataType, object)>();
            public List<bool> SettingFile = new List<bool>();
            public void updateSettingFile(bool isGet) { lock (SettingFile) SettingFile.Add(isGet); }
            public void changeData(DataType type, object data) { lock (Data) Data.Add((type, data)); }
            public int Languages;
            public List<string> Properties = new List<string>();
            public void changeLanguage() { Languages++; }
            public void changeVisible(bool isVisible) { }
            public void ApplicationContextPropertyChanged(string property) { Properties.Add(property); }
        }

        [Fact]
        public void ResultActionRunsOnTheApplicationDispatcher()
        {
            var executor = new MentenanceContext.RemoteDataCmdExecutor();
            var onDispatcher = new List<bool>();
            // Running is true only inside Dispatcher.BeginInvoke. A recorded true therefore shows
            // that the executor posted the result action through the application dispatcher
            // instead of calling it directly.
            executor.Enqueue(Cmd(DataType.eTime, (type, data) => { lock (onDispatcher) onDispatcher.Add(System.Windows.Application.Current.Dispatcher.Running); }));
            WaitFor(() => { lock (onDispatcher) return onDispatcher.Count > 0; });
            executor.Finish();

            Assert.Equal(new[] { true }, onDispatcher);
        }

        [Fact]
        public void ConnectionAndLanguageChangesReachEveryRegisteredPage()
        {
            var page = new Page();
            MentenanceContext.Instance.Init();
            try
            {
                // An empty type list signs the page up for no data types, so only connection and
                // language notices can reach it.
                MentenanceContext.Instance.Regist(null, page, new List<DataType>());

                ApplicationContext.Instance.RaisePropertyChanged(nameof(ApplicationContext.IsConnectEnable));
                Assert.Contains(nameof(ApplicationContext.IsConnectEnable), page.Properties);
                Assert.Equal(0, page.Languages);

                // ApplicationContext passes a language change on with an empty name.
                ApplicationContext.Instance.RaisePropertyChanged("");
                Assert.True(page.Languages > 0);
            }
            finally
            {
                // Finish in finally undoes Init, so the shared context does not carry this page
                // into later tests.
                MentenanceContext.Instance.Finish();
            }
        }

        [Fact]
        public void ReopeningTheMaintenanceWindow_PassesAChangeToThePagesOnce()
        {
            var page = new Page();
            MentenanceContext.Instance.Init();
            // Init, Finish and Init again follow a window closing and reopening. Exactly one
            // recorded notice below shows that the first subscription did not survive Finish.
            MentenanceContext.Instance.Finish();
            MentenanceContext.Instance.Init();
            try
            {
                MentenanceContext.Instance.Regist(null, page, new List<DataType>());

                ApplicationContext.Instance.RaisePropertyChanged(nameof(ApplicationContext.IsConnectEnable));

                Assert.Equal(new[] { nameof(ApplicationContext.IsConnectEnable) }, page.Properties);
            }
            finally
            {
                MentenanceContext.Instance.Finish();
            }
        }

        [Fact]
        public void PollingRound_KeepsTheUnitsRegisteredWhileItRuns()
        {
            var manager = new MentenanceContext.ConfigTargetRetemoUnitManager();
            var started = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            var old = new MelraRel.Remote.Unit.RemoteUnit { Fetching = () => { started.Set(); gate.Wait(); } };
            var added = new MelraRel.Remote.Unit.RemoteUnit();
            // ConnectStatus is set to connected for the polling round. It is put back to
            // disconnected in finally because ApplicationContext.Instance is shared with other
            // tests.
            ApplicationContext.Instance.ConnectStatus = ApplicationContext.ConnectStatusType.connected;
            try
            {
                manager.Add(old, null);
                manager.Start();
                // Once started is set, the round is inside old's fetch and held there by gate.
                Assert.True(started.Wait(5000));

                // While the round fetches, the unit list is rebuilt as the fault data fetch does it.
                manager.Init();
                manager.Add(added, null);
                manager.Start();
                // Capturing Timer lets the wait below end once the manager holds a different timer
                // after gate releases the blocked fetch.
                var timer = manager.Timer;
                gate.Set();
                WaitFor(() => manager.Timer != timer);

                // Only added may remain: the finishing round must not put old back into the list
                // that Init and Add rebuilt.
                lock (manager.ConfigTargetRemoteUnits)
                    Assert.Equal(new[] { added }, manager.ConfigTargetRemoteUnits.Select(x => x.RemoteUnit));
            }
            finally
            {
                // gate is set again in finally so that a failed assertion cannot leave a fetch
                // blocked for good.
                gate.Set();
                manager.Init();
                ApplicationContext.Instance.ConnectStatus = ApplicationContext.ConnectStatusType.disconnected;
            }
        }

        [Fact]
        public void ResultReachesTheCallerAndEveryPageRegisteredForItsType()
        {
            var terminal = new Page();
            var both = new Page();
            var time = new Page();
            MentenanceContext.Instance.Init();
            try
            {
                MentenanceContext.Instance.Regist(null, terminal, new List<DataType> { DataType.eTerminalData });
                MentenanceContext.Instance.Regist(null, both, new List<DataType> { DataType.eSettinfFile, DataType.eTerminalData, DataType.eTime });
                MentenanceContext.Instance.Regist(null, time, new List<DataType> { DataType.eTime });

                var reply = new object();
                RemoteControlSimpleCmd.Reply = reply;
                RemoteControlSimpleCmd.Called.Clear();
                var callerGot = new List<(DataType, object)>();
                // get queues the request. The caller's action and both pages registered for
                // eTerminalData receive the same reply object, and the page registered only for
                // eTime receives nothing.
                new RemoteDataControl(DataType.eTerminalData, (type, data) => callerGot.Add((type, data))).get();
                WaitFor(() => { lock (both.Data) return both.Data.Count > 0; });

                Assert.Equal(new[] { nameof(RemoteControlSimpleCmd.executeGetTerminalData) }, RemoteControlSimpleCmd.Called);
                Assert.Equal(new[] { (DataType.eTerminalData, reply) }, callerGot);
                Assert.Equal(new[] { (DataType.eTerminalData, reply) }, terminal.Data);
                Assert.Equal(new[] { (DataType.eTerminalData, reply) }, both.Data);
                Assert.Empty(time.Data);

                // The settings file goes to updateSettingFile: true only when the unit gave it.
                RemoteControlSimpleCmd.Reply = RemoteConst.eRemoteResult.Success;
                // With a null action only the registered pages hear of the result. It goes to
                // updateSettingFile and never to changeData, which is why both.Data still holds a
                // single entry afterwards.
                new RemoteDataControl(DataType.eSettinfFile, null).get();
                WaitFor(() => { lock (both.SettingFile) return both.SettingFile.Count > 0; });
                RemoteControlSimpleCmd.Reply = RemoteConst.eRemoteResult.ConnectFail;
                new RemoteDataControl(DataType.eSettinfFile, null).get();
                WaitFor(() => { lock (both.SettingFile) return both.SettingFile.Count > 1; });

                Assert.Equal(new[] { true, false }, both.SettingFile);
                Assert.Empty(terminal.SettingFile);
                Assert.Single(both.Data);
            }
            finally
            {
                MentenanceContext.Instance.Finish();
            }
        }
    }
}
