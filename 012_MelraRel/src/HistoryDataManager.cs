/*
 * Keeps the operation and fault logs as lists of raw byte records in one shared instance, and
 * turns them into display rows and files. AddHistory appends batches from a unit and hands only
 * each new batch to ChangeHistoryDataEvent subscribers; DeleteOverLogMax and UpdateDataSource drop
 * the oldest entries past AppConst maxima. convertHistoryData decodes a single record into a
 * HistoryData, and the file methods load or save binary files stamped with a header mark or export
 * CSV. Each file operation pairs a do... method, which runs a worker through a Progress dialog
 * owned by the maintenance window and rethrows its error, with that worker.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Serialization;

using MelraRel.Remote.Data;
using MelraRel.Remote.Unit;
using MelraRel.Remote.Windows;
using MelraRel.UtlPage.data;
using static MelraRel.UtlPage.data.HistoryDataBuilder;
using ClassLibrary;
using MelraRel.UtlPage;
using Type = MelraRel.UtlPage.data.HistoryDataBuilder.Type;

namespace MelraRel
{
    /// <summary>
    /// Operation and fault records are kept in arrival order, oldest first, which is why every trim
    /// here removes from index 0.
    /// </summary>
    public class HistoryDataManager
    {
        #region [Reset Setting]

        /// <summary>履歴データ記録ファイルヘッダーマーク</summary>
        public static String HISTORYDATA_HEADER_STR = "VX3000System";
        /// <summary>文字コードUTF-8</summary>
        public static String ENCODING_UTF8 = "UTF-8";
        /// <summary>文字コードShift_JIS</summary>
        public static String ENCODING_SHIFT_JIS = "Shift_JIS";
        #endregion

        #region [Properties]

        /// <summary>Instance</summary>
        static private HistoryDataManager sInstance = null;

        /// <summary>
        /// Creates the manager on first access and returns that same object afterwards; the static
        /// file workers read the logs through it, so all callers share one pair of lists.
        /// </summary>
        static public HistoryDataManager Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new HistoryDataManager();
                }

                return sInstance;
            }
        }

        /// <summary>操作ログ</summary>
        public List<byte[]> OperationLog
        {
            // AddHistory replaces this list with a new concatenated list instead of adding in
            // place, so a reference taken before an append does not see the new records;
            // ClearHistory and DeleteOverLogMax, by contrast, change the current list in place.
            get;
            set;
        } = new List<byte[]>();

        /// <summary>異常ログ</summary>
        public List<byte[]> FaultLog
        {
            // Same replacement rule as OperationLog: appends produce a new list, while clears and
            // trims modify the existing one.
            get;
            set;
        } = new List<byte[]>();

        #endregion

        /// <summary>
        /// opLog and faultLog carry only the batch just added when raised from AddHistory, but the
        /// whole, emptied lists when raised from ClearHistory; reset is passed through unchanged
        /// from the caller.
        /// </summary>
        public delegate void ChangeHistoryDataEventHandler(object sender, List<byte[]> operationLog, List<byte[]> faultLog, bool reset);

        public event ChangeHistoryDataEventHandler ChangeHistoryDataEvent;

        /// <param name="reset">履歴データリセットフラグ</param>
        public void AddHistory(RemoteUnit.HistoryData historyData, bool reset)
        {
            // A null batch is ignored and raises no event.
            if (historyData != null)
            {
                bool isAddLog = false;

                // A list that is null or empty is skipped, so a batch with only fault records
                // leaves OperationLog untouched.
                if ((historyData.OperationLog != null) && (0 < historyData.OperationLog.Count()))
                {
                    // 操作ログ
                    this.OperationLog = (this.OperationLog.Concat<byte[]>(historyData.OperationLog)).ToList<byte[]>();
                    isAddLog = true;
                }
                if ((historyData.FaultLog != null) && (0 < historyData.FaultLog.Count()))
                {
                    // 異常ログ
                    this.FaultLog = (this.FaultLog.Concat<byte[]>(historyData.FaultLog)).ToList<byte[]>();
                    isAddLog = true;
                }

                // The event fires only if at least one list grew, and it receives the raw batch
                // lists, so one of them may still be null or empty; the accumulated logs are not
                // passed. No trimming happens here, so the logs can exceed their maxima until
                // DeleteOverLogMax runs.
                if (isAddLog == true)
                {
                    this.ChangeHistoryData(historyData.OperationLog, historyData.FaultLog, reset);
                }
            }
        }

        /// <summary>
        /// Drops the oldest records so each log keeps at most its AppConst maximum: if the maximum
        /// were 1000 and OperationLog held 1030 entries, RemoveRange(0, 30) removes the first 30
        /// and keeps the newest 1000. Lists at or below the maximum are left alone, and no event is
        /// raised.
        /// </summary>
        public void DeleteOverLogMax()
        {
            if (AppConst.MaxCountHistoryOperation < this.OperationLog.Count())
            {
                this.OperationLog.RemoveRange(0, (this.OperationLog.Count() - AppConst.MaxCountHistoryOperation));
            }

            if (AppConst.MaxCountHistoryFault < this.FaultLog.Count())
            {
                this.FaultLog.RemoveRange(0, (this.FaultLog.Count() - AppConst.MaxCountHistoryFault));
            }
        }

        public void ClearHistory()
        {
            // Both lists are cleared in place, so references obtained earlier also become empty.
            this.OperationLog.Clear();
            this.FaultLog.Clear();

            // BeginInvoke queues the notification on the UI dispatcher and returns at once, so
            // subscribers run on the UI thread after ClearHistory has returned; the lambda reads
            // the properties when it runs, so it passes whatever lists are current at that point,
            // with reset set to true.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ChangeHistoryData(this.OperationLog, this.FaultLog, true);
            }));
        }

        public void ChangeHistoryData(List<byte[]> opLog, List<byte[]> faultLog, bool reset)
        {
            // With no subscribers the call does nothing.
            if (this.ChangeHistoryDataEvent != null)
            {
                this.ChangeHistoryDataEvent(this, opLog, faultLog, reset);
            }
        }

        /// <summary>
        /// 受信した生データからHistoryDataを生成し返す
        /// </summary>
        public static HistoryData convertHistoryData(byte[] receiveRowData)
        {
            // Returns null for any record that cannot become a row: an unrecognised log type, an
            // address Address.build cannot form, a type without a builder in the switch, a builder
            // that returns null, or any exception while reading or building.
            HistoryData historyData = null;

            try
            {
                using (ReceiveReader reader = new ReceiveReader(receiveRowData))
                {
                    // Fields are read in this fixed order: serial, log type, unit id, unit info,
                    // code and three parameters; anything after the last parameter is not read by
                    // this method.
                    int logSerialNo = reader.readInt32();
                    int logType = reader.readInt16();
                    byte unitId = reader.readByte();
                    byte unitInfo = reader.readByte();
                    int code = reader.readInt16();
                    int par1 = reader.readInt16();
                    int par2 = reader.readInt16();
                    int par3 = reader.readInt16();

                    // Type.getType maps the raw type number; None means it is not recognised, and
                    // the record is dropped before any further decoding.
                    Type.eLogType type = Type.getType(logType);
                    if (type == Type.eLogType.None)
                    {
                        return null;
                    }

                    // The address is built from unit id, unit info, type and code; a null address
                    // also drops the record.
                    string address = Address.build(unitId, unitInfo, type, code);
                    if (address == null)
                    {
                        return null;
                    }

                    Contents contents = null;

                    // Picks the builder for the content columns by log type; BehaviorSystem and
                    // BehaviorSystemCombine share one builder, and any type not listed leaves
                    // contents null so no HistoryData is produced.
                    switch (type)
                    {
                        case Type.eLogType.OperationVX3000:
                            contents = OperationVX3000.build(type, code, par1, par2, par3);
                            break;
                        case Type.eLogType.OperationRmWithRsLink:
                            contents = OperationRm.build(type, code, par1, par2, par3);
                            break;
                        case Type.eLogType.OperationRemoteProtocol:
                            contents = OperationRemoteProtocol.build(type, code, par1, par2, par3);
                            break;
                        case Type.eLogType.OperationAudioNw:
                            contents = OperationAudioNw.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.OperationVX3000CT:
                            contents = OperationVX3000CT.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.OperationVx3000PM:
                            contents = OperationVX3000PM.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.BehaviorSystem:
                        case Type.eLogType.BehaviorSystemCombine:
                            contents = BehaviorSystem.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.FailNotifySendMail:
                            contents = FailureMailNotice.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.FailInfoVX3000:
                            contents = FailInfoVX3000.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.FailInfoRmWithRsLink:
                            contents = FailInfoRm.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.FailInfoIsolator:
                            contents = FailInfoIm.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.FailInfoSystemCombine:
                            contents = FailInfoSystemCombine.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.FailInfoAudioNw:
                            contents = FailInfoAudioNw.build(type, code, par1, par2, par3);
                            break;

                        case Type.eLogType.FailInfoVX3000CT:
                            contents = FailInfoVX3000CT.build(type, code, par1, par2, par3);
                            break;


                        case Type.eLogType.FailInfoVX3000PM:
                            contents = FailInfoVX3000PM.build(type, code, par1, par2, par3);
                            break;

                        default:
                            break;
                    }

                    // Only a record with contents yields a HistoryData; otherwise historyData
                    // stays null and null is returned.
                    if (contents != null)
                    {
                        historyData = new HistoryData();
                        // The first field read, logSerialNo, is what Date.build turns into the
                        // date column.
                        historyData.Date = MelraRel.UtlPage.data.HistoryDataBuilder.Date.build(logSerialNo);
                        historyData.Type = Type.build(type);
                        historyData.Address = address;
                        historyData.Factor = contents.Factor;
                        historyData.Content1 = contents.Contents1;
                        historyData.Content2 = contents.Contents2;
                        historyData.Detail = contents.Detail;
                        historyData.IsDetailFontMonospace = contents.IsDetailFontMonospace;
                    }
                }
            }
            catch
            {
                // Any exception inside the reader block is swallowed and reported as null, the
                // same as other undecodable records.
                return null;
            }

            return historyData;
        }

        #region [ファイル操作]

        /// <summary>
        /// Lets the user pick a binary history file and returns its decoded rows, with openFileName
        /// set to the chosen path; on cancel, or on any error (shown in a message box), it returns
        /// null and openFileName stays null.
        /// </summary>
        public ObservableCollection<HistoryGridData.DataSource> OpenHistoryBin(out String openFileName)
        {
            openFileName = null;

            try
            {
                // ファイルダイアログを開く
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.DefaultExt = PathManager.V3lExtension;
                dlg.FilterIndex = 1;
                dlg.Filter = ResourceServiceLib.Properties.Resources.UiLog_V3lOutputFile;

                Nullable<bool> result = dlg.ShowDialog();

                if (result == true)
                {
                    // 読み込みファイルパス設定
                    PathManager.Instance.HistoryFilePath = dlg.FileName;

                    // PathManager.Instance.HistoryFilePath must be set before this call, because
                    // readReceiveHistoryFile loads from that property rather than from the path it
                    // is given.
                    ObservableCollection<HistoryGridData.DataSource> lstHistoryGridData = doReadReceiveHistoryFile(PathManager.Instance.HistoryFilePath);

                    openFileName = dlg.FileName;

                    return lstHistoryGridData;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}\n\n{1}", ResourceServiceLib.Properties.Resources.UiLog_Message_Fail_ReadHistoryFile, ex.Message), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return null;
        }

        private static ObservableCollection<HistoryGridData.DataSource> doReadReceiveHistoryFile(string saveFolderPath)
        {
            // Hands the read to a Progress dialog created with the readHistoryFile message; once
            // ShowDialog returns, an error captured by the dialog is rethrown here so
            // OpenHistoryBin's catch reports it, and otherwise the worker's result is returned.
            Progress<ObservableCollection<HistoryGridData.DataSource>> progress = new Progress<ObservableCollection<HistoryGridData.DataSource>>(ProgressWaitDialog.MessageType.readHistoryFile, () =>
            {
                return HistoryDataManager.readReceiveHistoryFile(saveFolderPath);
            });

            // The dialog is owned by the first open MaintenanceWindow found in the application's
            // window list.
            var WPFWindow = System.Windows.Application.Current.Windows.OfType<MaintenanceWindow>().FirstOrDefault();
            progress.Owner = System.Windows.Window.GetWindow(WPFWindow);
            progress.ShowDialog();
            if (progress.Error != null)
            {
                throw progress.Error;
            }
            return progress.Result;
        }

        private static ObservableCollection<HistoryGridData.DataSource> readReceiveHistoryFile(string saveFolderPath)
        {
            // The path comes from PathManager.Instance.HistoryFilePath, which OpenHistoryBin sets
            // just before the read.
            List<byte[]> lstReceiveData = BinaryFileUtil.Instance.Load(PathManager.Instance.HistoryFilePath, HISTORYDATA_HEADER_STR);

            // No existing list is passed, so every loaded record is decoded into a fresh
            // collection.
            ObservableCollection<HistoryGridData.DataSource> displayData = getDisplayDataSource(lstReceiveData);

            return displayData;
        }

        /// <summary>
        /// Converts only records beyond the rows already in currentDisplayList: decoding starts at
        /// index currentDisplayList.Count, so with 5 rows present and 8 records it decodes records
        /// 5, 6 and 7. This relies on the existing rows having come from the leading records of the
        /// same list. With no list given, a new one is created and every record is decoded.
        /// </summary>
        public static ObservableCollection<HistoryGridData.DataSource> getDisplayDataSource(List<byte[]> receiveData, ObservableCollection<HistoryGridData.DataSource> currentDisplayList = null)
        {
            if (currentDisplayList == null)
            {
                currentDisplayList = new ObservableCollection<HistoryGridData.DataSource>();
            }

            // An empty receiveData returns the list unchanged; receiveData must not be null, since
            // Count() would throw.
            if (0 < receiveData.Count())
            {
                for (int index = currentDisplayList.Count(); index < receiveData.Count(); index++)
                {
                    HistoryGridData.DataSource line = new HistoryGridData.DataSource();
                    line.ReceiveRowData = receiveData[index];
                    // initData returning null marks a record that could not be decoded; it gets no
                    // row and is written to the detail log as space-separated hex bytes tagged F.
                    if (line.initData() != null)
                    {
                        currentDisplayList.Add(line);
                    }
                    else
                    {
                        Log.DetailLog.Write(String.Format("Log skip:F index={0}, data={1}", index, receiveData[index].Select(b => b.ToString("X2")).Aggregate((s, n) => s + " " + n)));
                    }
                }
            }

            return currentDisplayList;
        }

        /// <summary>
        /// Unlike getDisplayDataSource, appends a row for every record in receiveData, so callers
        /// pass only the new batch; it then trims the oldest rows to the operation or fault maximum
        /// chosen by isOpeLog.
        /// </summary>
        public static ObservableCollection<HistoryGridData.DataSource> UpdateDataSource(List<byte[]> receiveData, ObservableCollection<HistoryGridData.DataSource> currentDisplayList, bool isOpeLog)
        {
            if (currentDisplayList == null)
            {
                currentDisplayList = new ObservableCollection<HistoryGridData.DataSource>();
            }

            if (0 < receiveData.Count())
            {
                for (int index = 0; index < receiveData.Count(); index++)
                {
                    HistoryGridData.DataSource line = new HistoryGridData.DataSource();
                    line.ReceiveRowData = receiveData[index];
                    if (line.initData() != null)
                    {
                        currentDisplayList.Add(line);
                    }
                    else
                    {
                        // Same skip logging as getDisplayDataSource, tagged O, with the index
                        // counted within this batch.
                        Log.DetailLog.Write(String.Format("Log skip:O index={0}, data={1}", index, receiveData[index].Select(b => b.ToString("X2")).Aggregate((s, n) => s + " " + n)));
                    }
                }
            }

            // 表示最大数ローテーション
            int rotationCount = 0;

            // Example: with a maximum of 1000 and 1003 rows after the append, rotationCount is 3
            // and the three oldest rows are removed; at or below the maximum nothing is removed.
            if (isOpeLog == true)
            {
                if (AppConst.MaxCountHistoryOperation < currentDisplayList.Count())
                {
                    rotationCount = currentDisplayList.Count() - AppConst.MaxCountHistoryOperation;
                }
            }
            else
            {
                if (AppConst.MaxCountHistoryFault < currentDisplayList.Count())
                {
                    rotationCount = currentDisplayList.Count() - AppConst.MaxCountHistoryFault;
                }
            }

            if (0 < rotationCount)
            {
                for (int index = 0; index < rotationCount; index++)
                {
                    // Clearing the row's HistoryData and ReceiveRowData before removing index 0
                    // means a row object still referenced elsewhere no longer holds the decoded or
                    // raw data.
                    currentDisplayList[0].HistoryData = null;
                    currentDisplayList[0].ReceiveRowData = null;
                    currentDisplayList.RemoveAt(0);
                }
            }

            return currentDisplayList;
        }

        /// <summary>
        /// 受信ビンデータをビンファイルに保存する
        /// </summary>
        public void SaveBinHistory()
        {
            // Asks for a folder until PathManager.createLogFolder accepts it, then requests the
            // full history from the unit and saves both accumulated logs as binary files there.
            // Cancelling the folder dialog ends the method without any request.
            string saveFolderPath = null;
            string prevFolderPath = null;

            while (saveFolderPath == null)
            {
                using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    string folderPath = null;

                    dialog.Description = ResourceServiceLib.Properties.Resources.UiLog_Selection_Folder;
                    if (prevFolderPath != null)
                    {
                        dialog.SelectedPath = prevFolderPath;
                    }

                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        folderPath = dialog.SelectedPath;
                    }
                    else
                    {
                        return;
                    }

                    // A null result means no log folder could be made under the selection; after
                    // an error message the dialog reopens at the same path.
                    saveFolderPath = PathManager.Instance.createLogFolder(folderPath);
                    if (saveFolderPath == null)
                    {
                        prevFolderPath = dialog.SelectedPath;
                        MessageBox.Show(ResourceServiceLib.Properties.Resources.UiLog_Message_FailSelectPath, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            // The callback ignores a null data argument; otherwise it appends the received batch
            // with reset false, which also raises ChangeHistoryDataEvent, and saves only on a
            // Success result.
            new RemoteDataControl(RemoteDataControl.DataType.eAllHistory, (type, data) =>
            {
                if (data == null)
                {
                    return;
                }

                // If data is not a RemoteUnit.HistoryData, the cast yields null, AddHistory
                // ignores it and nothing is saved.
                var receiveData = data as MelraRel.Remote.Unit.RemoteUnit.HistoryData;

                // Appending first matters: writeReceiveHistoryFile saves the shared lists, so the
                // batch must be in them before the save below, and the saved files therefore also
                // contain records accumulated before this request.
                Instance.AddHistory(receiveData, false);

                if ((receiveData != null) && (receiveData.Result == RemoteConst.eRemoteResult.Success))
                {
                    // 履歴データ保存
                    if (doWriteReceiveHistoryFile(saveFolderPath) == true)
                    {
                        // The completion message is shown only when the write returns true.
                        MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_Get_All_History_Comp, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }).get();
        }

        /// <summary>
        /// Uses the same folder selection loop as SaveBinHistory, then saves exactly the given
        /// display rows to one binary file and one CSV, choosing the operation or failure file name
        /// by isOpeLog. An error rethrown by doWriteReceiveOnlineHistoryFile is not caught here and
        /// reaches the caller.
        /// </summary>
        public void SaveBinAndCsvHistory(bool isOpeLog, List<HistoryGridData.DataSource> displayDataList)
        {
            string saveFolderPath = null;
            string prevFolderPath = null;

            while (saveFolderPath == null)
            {
                using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    string folderPath = null;

                    dialog.Description = ResourceServiceLib.Properties.Resources.UiLog_Selection_Folder;
                    if (prevFolderPath != null)
                    {
                        dialog.SelectedPath = prevFolderPath;
                    }

                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        folderPath = dialog.SelectedPath;
                    }
                    else
                    {
                        return;
                    }

                    saveFolderPath = PathManager.Instance.createLogFolder(folderPath);
                    if (saveFolderPath == null)
                    {
                        prevFolderPath = dialog.SelectedPath;
                        MessageBox.Show(ResourceServiceLib.Properties.Resources.UiLog_Message_FailSelectPath, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            doWriteReceiveOnlineHistoryFile(saveFolderPath, isOpeLog, displayDataList);
        }

        private static bool doWriteReceiveOnlineHistoryFile(string saveFolderPath, bool isOpeLog, List<HistoryGridData.DataSource> displayDataList)
        {
            // Runs the combined binary and CSV write through the Progress dialog and rethrows any
            // error it captured.
            Progress<bool> progress = new Progress<bool>(ProgressWaitDialog.MessageType.writeHistoryFile, () =>
            {
                return HistoryDataManager.writeReceiveOnlineHistoryFile(saveFolderPath, isOpeLog, displayDataList);
            });

            var WPFWindow = System.Windows.Application.Current.Windows.OfType<MaintenanceWindow>().FirstOrDefault();
            progress.Owner = System.Windows.Window.GetWindow(WPFWindow);
            progress.ShowDialog();
            if (progress.Error != null)
            {
                throw progress.Error;
            }
            return progress.Result;
        }

        private static bool writeReceiveOnlineHistoryFile(string saveFolderPath, bool isOpeLog, List<HistoryGridData.DataSource> displayDataList)
        {
            // The binary file gets the raw bytes of the displayed rows, so it and the CSV describe
            // the same records in the same order.
            List<byte[]> dataList = displayDataList.Select(line => line.ReceiveRowData).ToList();

            string binFilePath = null;

            if (isOpeLog == true)
            {
                // saveFolderPath is the folder returned by createLogFolder; the file name comes
                // from PathManager and differs for operation and failure logs.
                binFilePath = saveFolderPath + "\\" + PathManager.Instance.HistoryOperationBinFilePath;
            }
            else
            {
                binFilePath = saveFolderPath + "\\" + PathManager.Instance.HistoryFailureBinFilePath;
            }

            // The CSV shares the binary file's folder and base name, with PathManager.CsvExtension
            // as its extension.
            string csvFilePath = Path.ChangeExtension(binFilePath, PathManager.CsvExtension);

            // The binary file is written first, so if the CSV write throws, the binary file is
            // already on disk; true is returned only when both writes finish, otherwise the
            // exception propagates.
            BinaryFileUtil.Instance.Save(binFilePath, dataList, HISTORYDATA_HEADER_STR);

            HistoryDataManager.writeCsvHistoryFile(csvFilePath, displayDataList);

            return true;
        }

        private static bool doWriteReceiveHistoryFile(string saveFolderPath)
        {
            // Same Progress pattern as doReadReceiveHistoryFile, running writeReceiveHistoryFile
            // and rethrowing any error it captured.
            Progress<bool> progress = new Progress<bool>(ProgressWaitDialog.MessageType.writeHistoryFile, () =>
            {
                return HistoryDataManager.writeReceiveHistoryFile(saveFolderPath);
            });

            var WPFWindow = System.Windows.Application.Current.Windows.OfType<MaintenanceWindow>().FirstOrDefault();
            progress.Owner = System.Windows.Window.GetWindow(WPFWindow);
            progress.ShowDialog();
            if (progress.Error != null)
            {
                throw progress.Error;
            }
            return progress.Result;
        }

        private static bool writeReceiveHistoryFile(string saveFolderPath)
        {
            // Both files are written on every call, even when one of the logs is empty.
            string opeBinFilePath = saveFolderPath + "\\" + PathManager.Instance.HistoryOperationBinFilePath;
            string failBinFilePath = saveFolderPath + "\\" + PathManager.Instance.HistoryFailureBinFilePath;

            // Reads the shared instance's lists directly, so the data saved is whatever the logs
            // hold when the worker runs.
            BinaryFileUtil.Instance.Save(opeBinFilePath, HistoryDataManager.Instance.OperationLog, HISTORYDATA_HEADER_STR);
            BinaryFileUtil.Instance.Save(failBinFilePath, HistoryDataManager.Instance.FaultLog, HISTORYDATA_HEADER_STR);

            return true;
        }

        /// <summary>
        /// 履歴データのCsvファイルを保存する
        /// </summary>
        /// <param name="openFileName">保存元のファイル名</param>
        /// <param name="dataList">データリスト</param>
        public bool SaveCsvHistory(String openFileName, List<HistoryGridData.DataSource> dataList)
        {
            // Returns true after writing, false when the user cancels or when any exception
            // occurs, including a null openFileName rejected by FileInfo; errors are shown in a
            // message box and not rethrown.
            try
            {
                FileInfo file = new FileInfo(openFileName);

                // ファイルダイアログを開く
                SaveFileDialog dlg = new SaveFileDialog();
                // The suggested file name is only the name part of openFileName, without its
                // folder.
                dlg.FileName = file.Name;
                dlg.DefaultExt = (PathManager.CsvExtension);
                dlg.FilterIndex = 1;
                dlg.Filter = ResourceServiceLib.Properties.Resources.CsvFileDlgFilter;

                Nullable<bool> result = dlg.ShowDialog();

                if (result == true)
                {
                    // Exceptions rethrown by doWriteCsvHistoryFile land in the catch below.
                    doWriteCsvHistoryFile(dlg.FileName, dataList);
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("{0}\n\n{1}", ResourceServiceLib.Properties.Resources.UiLog_Message_Fail_WriteHistoryFile, ex.Message), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private static bool doWriteCsvHistoryFile(string path, List<HistoryGridData.DataSource> dataList)
        {
            // Same Progress pattern as the other do... methods, with writeCsvHistoryFile as the
            // worker.
            Progress<bool> progress = new Progress<bool>(ProgressWaitDialog.MessageType.writeHistoryFile, () =>
            {
                return HistoryDataManager.writeCsvHistoryFile(path, dataList);
            });

            var WPFWindow = System.Windows.Application.Current.Windows.OfType<MaintenanceWindow>().FirstOrDefault();
            progress.Owner = System.Windows.Window.GetWindow(WPFWindow);
            progress.ShowDialog();
            if (progress.Error != null)
            {
                throw progress.Error;
            }
            return progress.Result;
        }

        /// <summary>
        /// Writes a title line, a blank line, the column header from
        /// HistoryGridData.GetCsvColumnHeader and then one line per row in list order, overwriting
        /// any existing file. In the title, major 1, minor 2 and revision 3 give the version part
        /// 1.02.003, placed directly after the version label. Exceptions are rethrown to the
        /// caller.
        /// </summary>
        public static bool writeCsvHistoryFile(string path, List<HistoryGridData.DataSource> dataList)
        {
            try
            {
                // Capacity covers the rows plus the fixed lines added before them.
                List<String> fileContent = new List<string>(dataList.Count + 4);

                fileContent.Add(String.Format("{0} {1}{2}.{3:D2}.{4:D3}", ResourceServiceLib.Properties.Resources.ApplicationName, ResourceServiceLib.Properties.Resources.UiLog_Contents2_Version, AppConst.SoftwareVersion_Major, AppConst.SoftwareVersion_Minor, AppConst.SoftwareVersion_Revision));
                fileContent.Add(String.Empty);

                // ラベル書き込み
                fileContent.Add(HistoryGridData.GetCsvColumnHeader());

                foreach (HistoryGridData.DataSource line in dataList)
                {
                    fileContent.Add(line.GetCsvColumn());
                }

                // ファイル書き込み.
                using (StreamWriter sw = new StreamWriter(path, false, Encoding.GetEncoding(ENCODING_UTF8)))
                {
                    // Each line, the last one included, ends with a bare '\n' rather than a CR LF
                    // pair.
                    foreach (String line in fileContent)
                    {
                        sw.Write(line);
                        sw.Write('\n');
                    }
                    sw.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
