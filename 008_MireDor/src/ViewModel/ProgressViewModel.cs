/*
 * Runs one request round to network units through an IUnitScanService and tracks when it ends.
 * Each command resets the run state in start, registers itself as the callback and sends its
 * requests. It then either finishes at once or arms a timer, while acknowledgements on the
 * callback methods take units off a waiting list and may end the run early. finish works out
 * IsSucceeded, releases the callback and raises IsCompleted. A run number stops an earlier run's
 * timer from ending a later run, and SendAction together with the writing flag decides which
 * callbacks count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using IUnitScan;
using MireDor.Model;

[assembly: InternalsVisibleTo("MireDor.Tests")]

namespace MireDor.ViewModel
{
    /// <summary>
    /// Runs one search, write, locate or restart through the unit scan service (009) and tells the
    /// progress dialog when it is over. Found units go into the main view model's list, which the
    /// grid shows.
    /// </summary>
    public class ProgressViewModel : IUnitScanCallback, INotifyPropertyChanged
    {
        /// <summary>
        /// The action is fixed for each instance and selects which callbacks count: only a SEARCH
        /// instance takes reports, and only a RESTART instance takes Reset acknowledgements.
        /// </summary>
        public enum SendActions
        {
            SEARCH,
            IMHERE,
            RESTART,
            //---MelraRel(012)の画面は検索をこの名前で指定する
            SendAction_Search = SEARCH
        }

        //---検索要求の送信回数と間隔[秒]
        private const UInt32 searchCount = 3;
        private const double searchInterval = 1;
        //---応答待ちの最大時間[ミリ秒]
        private const int searchTime = 3000;
        /// <summary>
        /// ackTimeout limits how long a write or reset run waits for the remaining acknowledgements
        /// before finish ends it with IsSucceeded false.
        /// </summary>
        private const int ackTimeout = 5000;

        private MainViewModel mainViewModel;
        private IUnitScanService unitScanService;

        //---書き込み・再起動の応答待ち機器
        private List<MELDARIAEquipment> waitingEquipments = new List<MELDARIAEquipment>();
        private int failures;
        //---再試行で前回の待ち時間切れを無視するための番号
        private int runNumber;
        //---書き込み中(書き込みは SEARCH の画面で CommandWrite が始める)
        private bool writing;

        public SendActions SendAction { get; private set; }

        public ObservableCollection<MELDARIAEquipment> MELDARIAEquipments
        {
            get { return mainViewModel.MELDARIAEquipments; }
        }

        private bool _isCompleted;
        /// <summary>
        /// True once every unit has answered, or the wait is over.
        /// </summary>
        public bool IsCompleted
        {
            get { return _isCompleted; }
            private set
            {
                _isCompleted = value;
                NotifyPropertyChanged("IsCompleted");
            }
        }

        /// <summary>
        /// After a write or restart: every unit answered with success.
        /// </summary>
        public bool IsSucceeded { get; private set; }

        public ProgressViewModel(MainViewModel mainViewModel, SendActions sendAction)
        {
            this.mainViewModel = mainViewModel;
            this.SendAction = sendAction;
        }

        /// <summary>
        /// Lets MireDor.Tests, given internal access above, pass in its own service so that start
        /// does not create the real one.
        /// </summary>
        internal ProgressViewModel(MainViewModel mainViewModel, SendActions sendAction, IUnitScanService unitScanService)
            : this(mainViewModel, sendAction)
        {
            this.unitScanService = unitScanService;
        }

        public void CommandSearch()
        {
            // start comes first so the callback is registered before any request goes out and the
            // timer captures the new run number.
            start();
            MELDARIAEquipments.Clear();
            unitScanService.Search(searchCount, searchInterval);
            _ = finishAfter(searchTime);
        }

        /// <summary>
        /// Writes every row that has IsChanged. A success answer clears the row's IsChanged.
        /// </summary>
        public void CommandWrite()
        {
            start();
            // Set after start, because start clears it; while it is set, NotifyWriteAck accepts
            // answers and NotifyReport adds no rows.
            writing = true;
            foreach (MELDARIAEquipment equipment in MELDARIAEquipments)
            {
                if (equipment.IsChanged)
                {
                    waitingEquipments.Add(equipment);
                    unitScanService.Write(equipment.ToScannedUnitInfo());
                }
            }
            // When no row is changed the waiting list stays empty and finishAfter finishes at
            // once, with IsSucceeded true.
            _ = finishAfter(ackTimeout);
        }

        /// <summary>
        /// Sends Blink to the selected rows and ends the run straight away; NotifyCtrlAck drops
        /// Blink acknowledgements, so they play no part in the result.
        /// </summary>
        public void CommandLampTest(IList selectedItems)
        {
            start();
            foreach (object item in selectedItems)
            {
                MELDARIAEquipment equipment = item as MELDARIAEquipment;
                if (equipment != null)
                    unitScanService.CtrlReq(equipment.ToScannedUnitInfo(), CtrlCommand.Blink);
            }
            finish();
        }

        public void CommandResetOnly(IList selectedItems)
        {
            start();
            foreach (object item in selectedItems)
            {
                MELDARIAEquipment equipment = item as MELDARIAEquipment;
                if (equipment != null)
                {
                    waitingEquipments.Add(equipment);
                    unitScanService.CtrlReq(equipment.ToScannedUnitInfo(), CtrlCommand.Reset);
                }
            }
            _ = finishAfter(ackTimeout);
        }

        private void start()
        {
            if (unitScanService == null)
                unitScanService = createUnitScanService();

            // Example: a search started as run 1 arms a timer; a retry makes it run 2, so when the
            // first timer wakes it sees 1 != 2 and leaves the new run alone.
            runNumber++;
            writing = false;
            waitingEquipments.Clear();
            failures = 0;
            IsSucceeded = false;
            IsCompleted = false;
            unitScanService.RegisterCallback(this);
        }

        // Kept out of line so that only this method needs WPF's Dispatcher: the answers are
        // handed to the thread that made the view model.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IUnitScanService createUnitScanService()
        {
            return new UnitScan.UnitScanService(mainViewModel.selectedIPv4Address, Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// A write run or a non-search run with nothing to wait for finishes immediately, while a
        /// plain search always waits the full time because its replies arrive unasked.
        /// </summary>
        private async Task finishAfter(int milliseconds)
        {
            if ((SendAction != SendActions.SEARCH || writing) && waitingEquipments.Count == 0)
            {
                finish();
                return;
            }

            int run = runNumber;
            await Task.Delay(milliseconds);
            if (run == runNumber)
                finish();
        }

        private void finish()
        {
            // A run can end twice, first by its last acknowledgement and then by its timer; this
            // guard stops the second call from recomputing IsSucceeded or releasing the callback
            // again.
            if (IsCompleted)
                return;

            // Units still waiting count against success: if two rows are written and one answers
            // Success while the other is silent, failures is 0 but one unit is left, so
            // IsSucceeded is false.
            IsSucceeded = (failures == 0) && (waitingEquipments.Count == 0);
            unitScanService.ReleaseCallback(this);
            IsCompleted = true;
        }

        /// <summary>
        /// Takes the answering unit off the waiting list; null for a unit this run did not ask.
        /// </summary>
        private MELDARIAEquipment takeWaiting(IScannedUnitInfo unitInfo)
        {
            // The row's address has its dashes removed and case is ignored, so a row with
            // 00-1A-2B-3C-4D-5E matches an answer carrying 001a2b3c4d5e.
            MELDARIAEquipment equipment = waitingEquipments.Find(x => string.Equals(x.MacAddress.Replace("-", ""), unitInfo.MacAddress, StringComparison.OrdinalIgnoreCase));
            if (equipment != null)
                waitingEquipments.Remove(equipment);

            return equipment;
        }

        #region IUnitScanCallback
        public void NotifyReport(IScannedUnitInfo unitInfo, object sender)
        {
            // Rows are added only during a plain search, never during a write or a control run.
            if (SendAction != SendActions.SEARCH || writing)
                return;

            MELDARIAEquipments.Add(new MELDARIAEquipment(unitInfo));
        }

        public void NotifyWriteAck(IScannedUnitInfo unitInfo, UnitScanResult result, object sender)
        {
            if (!writing)
                return;

            MELDARIAEquipment equipment = takeWaiting(unitInfo);
            if (equipment == null)
                return;

            if (result == UnitScanResult.Success)
            {
                equipment.IsChanged = false;
            }
            else
            {
                failures++;
                // Any answer other than Success counts as a failure; a WriteDisable answer also
                // shows the write-protected dialog when the main view model supplies one.
                if (result == UnitScanResult.WriteDisable && mainViewModel.ShowDialog_WriteProtected != null)
                    mainViewModel.ShowDialog_WriteProtected();
            }

            // The last expected answer ends the run without waiting for ackTimeout.
            if (waitingEquipments.Count == 0)
                finish();
        }

        public void NotifyCtrlAck(IScannedUnitInfo unitInfo, CtrlCommand command, UnitScanResult result, object sender)
        {
            // Only Reset acknowledgements on a RESTART instance are tracked; all other control
            // answers are dropped.
            if (SendAction != SendActions.RESTART || command != CtrlCommand.Reset)
                return;

            if (takeWaiting(unitInfo) == null)
                return;

            if (result != UnitScanResult.Success)
                failures++;

            if (waitingEquipments.Count == 0)
                finish();
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
