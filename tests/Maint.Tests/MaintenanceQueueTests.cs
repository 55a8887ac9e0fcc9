using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using MelraRel;
using MelraRel.Remote.Unit;
using MelraRel.UtlPage;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;
using static MelraRel.RemoteDataControl;

namespace Maint.Tests
{
    // The maintenance window's request path: pages queue RemoteDataControl requests, one worker runs
    // them in order, and each result goes back to the caller and to every page registered for its type.
    // No unit is connected here, so every fetch ends at once with no data (null / ConnectFail). The
    // dispatch and BroadcastState tests touch ApplicationContext/XDocManMant (DispatcherObject) and
    // BroadcastState's nested sources: they need the WindowsDesktop runtime.
    public class MaintenanceQueueTests
    {
        private static MentenanceContext.RemoteDataCmdExecutor.Cmd Cmd(DataType type, Action<DataType, object> action)
        {
            return new MentenanceContext.RemoteDataCmdExecutor.Cmd() { remoteData = new RemoteDataControl(type, action), isShow = false };
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
        }

        // PanelData has no fetch, so this path stays clear of the WPF-based ApplicationContext.
        [Fact]
        public void QueueRunsRequestsOneAtATimeInOrderDropsAWaitingDuplicateAndFinishStopsIt()
        {
            var executor = new MentenanceContext.RemoteDataCmdExecutor();
            var done = new List<string>();
            int running = 0, maxRunning = 0;
            var started = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            Action<DataType, object> record(string name) => (type, data) =>
            {
                int now = Interlocked.Increment(ref running);
                lock (done) { maxRunning = Math.Max(maxRunning, now); done.Add(name); }
                Thread.Sleep(20);
                Interlocked.Decrement(ref running);
            };

            executor.Enqueue(Cmd(DataType.PanelData, (t, d) => { started.Set(); gate.Wait(); record("first")(t, d); }));
            Assert.True(started.Wait(5000));
            executor.Enqueue(Cmd(DataType.PanelData, record("second")));
            executor.Enqueue(Cmd(DataType.PanelData, record("duplicate")));
            gate.Set();
            WaitFor(() => { lock (done) return done.Count >= 2; });
            Thread.Sleep(200);

            lock (done)
            {
                Assert.Equal(new[] { "first", "second" }, done);
                Assert.Equal(1, maxRunning);
            }

            executor.Finish();
            executor.Enqueue(Cmd(DataType.PanelData, record("after finish")));
            Thread.Sleep(300);
            lock (done) Assert.Equal(2, done.Count);
        }

        private class Page : MentenanceWindowNotifyControl.IChangeData
        {
            public List<(DataType, object)> Data = new List<(DataType, object)>();
            public List<bool> SettingFile = new List<bool>();
            public void updateSettingFile(bool isGet) => SettingFile.Add(isGet);
            public void changeData(DataType type, object data) => Data.Add((type, data));
            public void changeLanguage() { }
            public void changeVisible(bool isVisible) { }
            public void ApplicationContextPropertyChanged(string property) { }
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

                var callerGot = new List<DataType>();
                new RemoteDataControl(DataType.eTerminalData, (type, data) => callerGot.Add(type)).getAction(false);
                new RemoteDataControl(DataType.eSettinfFile, null).getAction(false);

                Assert.Equal(new[] { DataType.eTerminalData }, callerGot);
                Assert.Equal(new[] { (DataType.eTerminalData, (object)null) }, terminal.Data);
                Assert.Equal(new[] { (DataType.eTerminalData, (object)null) }, both.Data);
                Assert.Empty(time.Data);
                // The settings file goes to updateSettingFile, false while no unit gave one.
                Assert.Equal(new[] { false }, both.SettingFile);
                Assert.Empty(terminal.SettingFile);
            }
            finally
            {
                MentenanceContext.Instance.Finish();
            }
        }

        [Fact]
        public void BroadcastStateBuildsPagingRowsFromAParsedStateReply()
        {
            XDocManMant.Instance.SetDoc(XDocument.Parse(
                "<VX3000System><SystemPreset><Pattern><GeneralBroadcastPattern ID='11' Name='Lobby'/></Pattern></SystemPreset></VX3000System>"), false, null);

            // Start pattern 10, two state bytes: pattern 10 idle, pattern 11 broadcasting.
            byte[] payload = { 0x00, 0x0A, 0x00, 0x02, 0x00, 0x01 };
            ushort id = (ushort)eCmdType.GetStateBroadcastingPattern;
            byte[] frame = new byte[] { (byte)(id >> 8), (byte)id, 0, 0, 0, (byte)payload.Length }.Concat(payload).ToArray();
            var reply = new GetStateBroadcastingPattern().receiveDataParser(createResponseData(frame, 0, out _, out _, false));

            var source = BroadcastState.BusinessBroadcastDataSource.Instance;
            source.initData(new RemoteUnit.BroadcastingData() { BroadcastingPattern = reply });

            var row = Assert.Single(source.DataList);
            Assert.Equal(12, row.No);
            Assert.Equal("Lobby", row.State);
        }
    }
}
