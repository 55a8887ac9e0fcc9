/*
 * Runs ProgressViewModel against FakeScanService, which counts searches, records writes and
 * control requests, and keeps the callback the view model registers. The test then calls that
 * callback to answer as the units would. The tests cover a search filling the main list, writing
 * only changed rows and handling their acks, and reset and blink requests for selected rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using IUnitScan;
using MireDor.Model;
using MireDor.ViewModel;
using Xunit;

namespace MireDor.Tests
{
    public class ProgressViewModelTests
    {
        /// <summary>Records what the view model asks of the scan service; the test plays the units.</summary>
        private class FakeScanService : IUnitScanService
        {
            /// <summary>
            /// The view model sets this through RegisterCallback, and the tests call it afterwards
            /// to deliver reports and acks.
            /// </summary>
            public IUnitScanCallback Callback;
            public int Searches;
            public List<IScannedUnitInfo> Written = new List<IScannedUnitInfo>();
            public List<KeyValuePair<string, CtrlCommand>> Controlled = new List<KeyValuePair<string, CtrlCommand>>();

            public IPAddress _ipAddress { get { return IPAddress.Loopback; } }
            public void RegisterCallback(object imple) { Callback = (IUnitScanCallback)imple; }
            public void ReleaseCallback(object imple) { Callback = null; }
            public void Search() { Searches++; }
            public void Search(uint count, double interval) { Searches++; }
            public void Write(IScannedUnitInfo unitInfo) { Written.Add(unitInfo); }
            /// <summary>
            /// The MAC is kept exactly as the request carries it, which is the bare form without
            /// hyphens.
            /// </summary>
            public void CtrlReq(IScannedUnitInfo unitInfo, CtrlCommand command) { Controlled.Add(new KeyValuePair<string, CtrlCommand>(unitInfo.MacAddress, command)); }
        }

        private static MELDARIAEquipment row(string mac, bool changed)
        {
            // Rows built by hand use hyphenated MACs, and ToScannedUnitInfo sends them bare.
            return new MELDARIAEquipment { MacAddress = mac, ModelName = "VX-3004F(ID:1) V1", IpAddress = "127.0.0.9", IsChanged = changed };
        }

        [Fact]
        public void Search_FillsTheMainViewModelsList()
        {
            var main = new MainViewModel(new ObservableCollection<MELDARIAEquipment> { row("00-05-F9-00-00-01", false) });
            var service = new FakeScanService();
            var vm = new ProgressViewModel(main, ProgressViewModel.SendActions.SEARCH, service);

            vm.CommandSearch();
            // The report arrives only after CommandSearch, as a unit's answer would.
            service.Callback.NotifyReport(MELDARIAEquipmentTests.Report("0005F90001AB"), service);

            Assert.Equal(1, service.Searches);
            // The main list started with one row and still has one, holding the found unit's MAC,
            // so a search replaces the old rows instead of adding to them.
            Assert.Single(main.MELDARIAEquipments);
            // The view model works on the same collection instance as MainViewModel, not on a
            // copy.
            Assert.Same(main.MELDARIAEquipments, vm.MELDARIAEquipments);
            Assert.Equal("00-05-F9-00-01-AB", main.MELDARIAEquipments[0].MacAddress);
        }

        [Fact]
        public void Write_SendsChangedRows_SuccessClearsIsChanged_WriteDisableWarnsAndLeavesTheRowFailed()
        {
            var a = row("00-05-F9-00-00-0A", true);
            var b = row("00-05-F9-00-00-0B", false);
            var c = row("00-05-F9-00-00-0C", true);
            var main = new MainViewModel(new ObservableCollection<MELDARIAEquipment> { a, b, c });
            int warnings = 0;
            main.ShowDialog_WriteProtected = () => warnings++;
            var service = new FakeScanService();
            var vm = new ProgressViewModel(main, ProgressViewModel.SendActions.SEARCH, service);

            vm.CommandWrite();
            // Only the rows with IsChanged, a and c, are sent, in list order.
            Assert.Equal(new[] { "0005F900000A", "0005F900000C" }, service.Written.ConvertAll(x => x.MacAddress));

            var callback = service.Callback;
            callback.NotifyWriteAck(a.ToScannedUnitInfo(), UnitScanResult.Success, service);
            // A Success ack clears IsChanged, but the write is not complete while row c has not
            // answered.
            Assert.False(a.IsChanged);
            Assert.False(vm.IsCompleted);

            // WriteDisable shows the write-protect warning once and leaves c changed. Since this
            // was the last pending ack, the write completes without success.
            callback.NotifyWriteAck(c.ToScannedUnitInfo(), UnitScanResult.WriteDisable, service);
            Assert.Equal(1, warnings);
            Assert.True(c.IsChanged);
            Assert.True(vm.IsCompleted);
            Assert.False(vm.IsSucceeded);
            // The failed list holds only row c.
            Assert.Equal(new[] { c }, new FailedEquipmentsViewModel(vm).FailedEquipments);
        }

        [Fact]
        public void Restart_AsksTheSelectedUnitsToReset_AndSucceedsWhenAllAnswerSuccess()
        {
            var a = row("00-05-F9-00-00-0A", false);
            var main = new MainViewModel(new ObservableCollection<MELDARIAEquipment> { a });
            var service = new FakeScanService();
            var vm = new ProgressViewModel(main, ProgressViewModel.SendActions.RESTART, service);

            // Selected rows are passed as plain objects, as a list selection would give them.
            vm.CommandResetOnly(new List<object> { a });
            service.Callback.NotifyCtrlAck(a.ToScannedUnitInfo(), CtrlCommand.Reset, UnitScanResult.Success, service);

            Assert.Equal(new[] { new KeyValuePair<string, CtrlCommand>("0005F900000A", CtrlCommand.Reset) }, service.Controlled);
            // The only requested unit answered Success, so the reset completes and succeeds.
            Assert.True(vm.IsCompleted);
            Assert.True(vm.IsSucceeded);
        }

        [Fact]
        public void LampTest_AsksTheSelectedUnitsToBlink()
        {
            var a = row("00-05-F9-00-00-0A", false);
            var service = new FakeScanService();
            var vm = new ProgressViewModel(new MainViewModel(), ProgressViewModel.SendActions.IMHERE, service);

            // The Blink request is recorded at once, before any ack arrives.
            vm.CommandLampTest(new List<object> { a });

            Assert.Equal(new[] { new KeyValuePair<string, CtrlCommand>("0005F900000A", CtrlCommand.Blink) }, service.Controlled);
        }
    }
}
