/*
 * Holds the application-wide state of a WPF settings editor in one shared ApplicationContext. That
 * state covers connection status for the status bar and connect buttons, modification flags and
 * the main window title. Opening copies the chosen files into temporary working locations, backing
 * up what was there first, and then loads them through XDocMan, VXP and VXT. A checksum stored in
 * the VXT data ties it to the system data it was saved with. Saving runs the other way: data is
 * written into the working locations, modification flags are rolled back on failure, and the
 * results are then copied to the chosen destination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;
using ResourceServiceLib;
using ResourceServiceLib.Properties;
using DataClass;
using MelraRel.SettingPopup.UserLogon.ViewModel;
using MelraRel.SettingPopup.UserLogon.View;
using MelraRel.Remote.Unit;
using System.ComponentModel.Design;
using static MelraRel.MediaPlayer;
using MelraRel.Utility;
using MelraRel.SettingPopup.NewWizard.View;
using System.Xml.Schema;
using System.Runtime.Serialization.Json;

namespace MelraRel
{
    /// <summary>
    /// Derives from DispatcherObject, so CheckAccess and Dispatcher refer to the thread that
    /// created the static instance; the notify helpers and UpdateMainWindowTitle use them to hop
    /// onto that thread.
    /// </summary>
    public class ApplicationContext : DispatcherObject, INotifyPropertyChanged
    {
        #region XmlPath
        /// <summary>
        /// Created eagerly by the static initializer, so the constructor's ResourceService
        /// subscription and the dispatcher binding happen the first time the type is touched, on
        /// whatever thread that is.
        /// </summary>
        static private ApplicationContext instance = new ApplicationContext();

        public string SettingXmlFilePath { get; set; }
        #endregion

        /// <summary>
        /// アプリケーション名を取得する
        /// </summary>
        public string ApplicationName
        {
            get
            {
                // A non-empty name from the PC settings overrides the built-in name; a null or
                // empty one falls back to Resources.ApplicationName.
                if (!string.IsNullOrEmpty(PcDataSetting.Instance.ApplicationName)) { return PcDataSetting.Instance.ApplicationName ; }
                return Resources.ApplicationName; 
            }
        }

        #region public Variables

        #region public static properties

        /// <summary>
        /// ApplicationContextのインスタンスを取得するプロパティ
        /// </summary>
        static public ApplicationContext Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 通信を実際に行っているリーダユニットのインスタンスをきりかえる

        /// </summary>
        static public RemoteUnit ConnectedLeaderUnit { get; set; }
        #endregion


        #endregion

        /// <summary>
        /// 接続状態の種別
        /// </summary>
        public enum ConnectStatusType
        {
            /// <summary>
            /// The three states drive ConnectStatusStr, IsConnectEnable and IsDisconnectEnable;
            /// none also clears ConnectedLeaderUnit in the ConnectStatus setter.
            /// </summary>
            none = 0,
            connecting = 1,
            connected = 2,
        }

        #region private members
        /// <summary>
        /// Backing field for ConnectStatus; it starts as none, so the connect button starts enabled
        /// and disconnect disabled.
        /// </summary>
        private ConnectStatusType _connectStatus;
        #endregion

        #region events
        /// <summary>
        /// プロパティに変更があったときに発生する通知を行うイベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 変更確認無く更新すべきプロパティとして指定されたプロパティの変更を通知するメソッド
        /// </summary>
        /// <param name="propertyName">プロパティの名称</param>
        public void RaisePropertyChanged(string propertyName)
        {
            // Off the dispatcher thread the call re-posts itself with BeginInvoke, so handlers
            // always run on the UI thread but only after the caller has already returned.
            if (this.CheckAccess())
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            else
            {
                var dispatcher = base.Dispatcher; dispatcher.BeginInvoke((Action)delegate () { RaisePropertyChanged(propertyName); });
            }
        }

        /// <summary>
        /// リセットされたプロパティの変更を通知するメソッド
        /// </summary>
        public event PropertyChangedEventHandler PropertyReseted;
        public void RaisePropertyReseted()
        {
            if (this.CheckAccess())
            {
                // An empty property name tells WPF bindings that every property changed;
                // PropertyReseted fires afterwards for listeners that need to know a full reset
                // happened.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(String.Empty));
                PropertyReseted?.Invoke(this, new PropertyChangedEventArgs(String.Empty));
            }
            else
            {
                var dispatcher = base.Dispatcher; dispatcher.BeginInvoke((Action)delegate () { RaisePropertyReseted(); });
            }
        }
        #endregion events

        // <summary>
        /// 接続ステータスを表す文字列
        /// </summary>
        public string ConnectStatusStr
        {
            get
            {
                // The unconnected text is preset, so the result is defined even for a status
                // outside the three listed cases.
                string connectStatusStr = Resources.UiStatusBar_UnConnect;
                switch (ConnectStatus)
                {
                    case ConnectStatusType.none:
                        connectStatusStr = Resources.UiStatusBar_UnConnect;
                        break;
                    case ConnectStatusType.connecting:
                        connectStatusStr = Resources.UiStatusBar_WaitConnect;
                        break;
                    case ConnectStatusType.connected:
                        // Example: connected with a leader unit whose setting holds an IP gives
                        // "<connect text>:<IP>"; with no unit or no setting, only the connect text
                        // is shown.
                        if (ConnectedLeaderUnit != null && ConnectedLeaderUnit.RemoteUnitSetting != null)
                        {
                            string ip = ConnectedLeaderUnit.RemoteUnitSetting.IPAddress;
                            connectStatusStr = String.Format(@"{0}:{1}", Resources.UiStatusBar_Connect, ip);
                        }
                        else
                        {
                            connectStatusStr = String.Format(@"{0}", Resources.UiStatusBar_Connect);
                        }

                        break;
                }
                return connectStatusStr;
            }
        }

        // <summary>
        /// 切断ボタンのEnable状態
        /// </summary>
        public bool IsDisconnectEnable
        {
            get
            {
                // Disconnect is enabled only in the connected state; none, connecting and any
                // other value give false.
                bool IsEnable = false;
                switch (ConnectStatus)
                {
                    case ConnectStatusType.none:
                        IsEnable = false;
                        break;
                    case ConnectStatusType.connecting:
                        IsEnable = false;
                        break;
                    case ConnectStatusType.connected:
                        IsEnable = true;
                        break;
                }
                return (IsEnable);
            }
        }
        // <summary>
        /// 接続ボタンのEnable状態
        /// </summary>
        public bool IsConnectEnable
        {
            get
            {
                // Connect is enabled for none and for any unlisted value, and disabled while
                // connecting or connected, so the connect and disconnect buttons are never enabled
                // at the same time.
                bool IsEnable = true;
                switch (ConnectStatus)
                {
                    case ConnectStatusType.none:
                        IsEnable = true;
                        break;
                    case ConnectStatusType.connecting:
                        IsEnable = false;
                        break;
                    case ConnectStatusType.connected:
                        IsEnable = false;
                        break;
                }

                return (IsEnable);
            }
        }

        /// <summary>
        /// 接続状態
        /// </summary>
        public ConnectStatusType ConnectStatus
        {
            get { return _connectStatus; }
            set
            {
                // Assigning the current value does nothing, so notifications and history clearing
                // are not repeated.
                if (_connectStatus == value) return;
                _connectStatus = value;
                if (ConnectStatusType.none == _connectStatus)
                {
                    // Dropping to none forgets the static leader unit, so ConnectStatusStr cannot
                    // show an IP from an earlier connection.
                    ConnectedLeaderUnit = null;
                }
                // These notifications are raised directly on the calling thread, without the
                // dispatcher check RaisePropertyChanged uses. The history clear sits inside this
                // subscriber check, so on entering connected it runs only when at least one
                // handler is attached.
                if (PropertyChanged != null)
                {
                    // The three derived properties are announced by name because they have no
                    // setters of their own and depend only on ConnectStatus.
                    PropertyChanged(this, new PropertyChangedEventArgs("IsConnectEnable"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsDisconnectEnable"));
                    PropertyChanged(this, new PropertyChangedEventArgs("ConnectStatusStr"));
                    PropertyChanged(this, new PropertyChangedEventArgs("ConnectStatusType"));
                    if (_connectStatus == ConnectStatusType.connected)
                    {
                        HistoryDataManager.Instance.ClearHistory();
                    }
                }
            }
        }
        /// <summary>
        /// Starts at uint.MaxValue until a value is assigned.
        /// </summary>
        private uint _FwVersion = 0xFFFFFFFF;
        /// <summary>
        /// システムのファームウェアバージョン
        /// </summary>
        public uint FwVersion
        {
            get { return _FwVersion; }
            set
            {
                // There is no equality check, so every assignment raises the FwVersion
                // notification, even when the value is unchanged.
                _FwVersion = value;
                RaisePropertyChanged("FwVersion");
            }
        }

        #region modify status
        public bool IsModified
        {
            // True when any of the three data sets (XDocMan, VXP, VXT) has unsaved changes.
            get { return XDocMan.Instance.IsModified || VXP.Ins.IsModified || VXT.Ins.IsModified; }
        }
        #endregion

        public string AuthPassword { get; set; } = string.Empty;

        #region network area view mode
        /// <summary>
        /// ネットワーク領域表示切替え
        /// </summary>
        private bool NetworkViewMode_;
        public bool NetworkViewMode
        {
            get
            {
                // The stored request is ANDed with XDocMan's network-area flag. Setting true while
                // the area is disabled still reads false, and the stored value shows again once
                // the area is enabled.
                return (XDocMan.Instance.IsNetworkAreaEnable && NetworkViewMode_);
            }
            set
            {
                NetworkViewMode_ = value;
                RaisePropertyChanged("NetworkViewMode");
            }
        }
        #endregion,

        /// <summary>
        /// Assigned from outside; several methods below check it for null before using the window.
        /// </summary>
        public MainWindow MainWindow { get; set; }

        /// <summary>
        /// 前切り替え操作(ロケータバー内)
        /// </summary>
        public static RoutedCommand PrevNoClicked { get { return PrevNoClicked_; } }
        /// <summary>
        /// Created once and shared by every binding, so command bindings anywhere refer to the same
        /// instance.
        /// </summary>
        private static readonly RoutedCommand PrevNoClicked_ = new RoutedCommand();

        /// <summary>
        /// 後切り替え操作(ロケータバー内)
        /// </summary>
        public static RoutedCommand NextNoClicked { get { return NextNoClicked_; } }
        private static readonly RoutedCommand NextNoClicked_ = new RoutedCommand();

        /// <summary>
        /// 全表示操作(ロケータバー内)
        /// </summary>
        public static RoutedCommand AllClicked { get { return AllClicked_; } }
        private static readonly RoutedCommand AllClicked_ = new RoutedCommand();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ApplicationContext()
        {
            // The subscription lasts for the life of the process because the instance is a static
            // singleton.
            ResourceService.Current.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~ApplicationContext()
        {
            // Removal with a newly created delegate works because delegates compare equal by
            // target and method.
            ResourceService.Current.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        protected virtual void OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Raisepropertychanged
            // サービスのPropertyChangedイベントで表示言語を変更されたらRaisePropertyChangedを発生させる
            RaisePropertyChanged("");
            // The title is rebuilt too, since it is built from the resource-based ApplicationName
            // and mode text.
            UpdateMainWindowTitle();
        }

        #region execute menu command event
        public delegate void ExecuteMenuCmdEventHandler(object sender);
        /// <summary>
        /// Raised at the start of LostFocusRequest, before the focused TextBox is made to push its
        /// text.
        /// </summary>
        public event ExecuteMenuCmdEventHandler ExecuteMenuCmdEvent;
        #endregion

        /// <summary>
        /// 初期化
        /// </summary>    
        public bool Initialize()
        {
            try
            {
                // PC settings are loaded before the logon window, so anything reading them (such
                // as ApplicationName) already sees the stored values.
                PcDataSetting.Instance.Load();

                //ログイン画面の表示
                LogonView logonview = new LogonView();
                // Show is non-modal, so true means the window was opened, not that logon
                // succeeded; any exception from loading or creating the view yields false.
                logonview.Show();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 最終処理
        /// </summary>
        public void ExitInstance()
        {
            if (MainWindow != null)
            {
                // Disposed only if a main window was assigned; the VXP and VXT singletons are
                // disposed in every case.
                MainWindow.Dispose();
            }

            DataClass.VXP.Ins.Dispose();
            DataClass.VXT.Ins.Dispose();
        }

        /// <summary>
        /// VX3000の初期化
        /// </summary>
        /// <param name="pwrsply">システムプリアセット初期値(リンク用の制約値を維持)</param>
        /// <param name="vx3004f">ファームバージョンごとのVX-3004の初期化フラグ(0=非対応、1=初期化、2=初期化保留)</param>
        /// <param name="vx3008f">ファームバージョンごとのVX-3008の初期化フラグ(0=非対応、1=初期化、2=初期化保留)</param>
        /// <param name="vx3016f">ファームバージョンごとのVX-3016の初期化フラグ(0=非対応、1=初期化、2=初期化保留)</param>
        /// <returns>true = 成功 / false = 失敗</returns>
        public bool InitializeVx3(string pwrsply = null, uint vx3004f = 1, uint vx3008f = 0, uint vx3016f = 0, bool vxp = true, bool vxt = true, bool update = true)
        {
            try
            {
                // メディアプレイヤーの終了
                Man.MediaPlayerStop(false);

                //XML形式
                XDocMan.Instance.Initialize(pwrsply, vx3004f, vx3008f, vx3016f, true);

                // The vxp and vxt flags let a caller reset the system data while keeping panel
                // data or VXT data; update false leaves the UI refresh to the caller.
                if (vxp) { VXP.Ins.Initialize(); }
                if (vxt) { VXT.Ins.Initialize(); }

                if (update)
                {
                    // A full reset notification is sent, then the title is rebuilt from the
                    // freshly initialized system preset name.
                    RaisePropertyReseted();
                    UpdateMainWindowTitle();
                }
                return (true);
            }
            catch (OperationCanceledException ex) when (XDocMan.IsUserCancel(ex))
            {
                // A cancellation that XDocMan recognizes as the user's own returns false silently;
                // every other exception is logged with its stack trace and shown in a message box
                // before returning false.
                return (false);
            }
            catch (Exception ex)
            {
                Log.DetailLog.Write(ex.StackTrace);
                MessageBox.Show(string.Format("{0}\n\n{1}", Resources.MsgInitializeDataError, ex.Message), ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return (false);
            }
        }

        /// <summary>
        /// メインウィンドウのタイトルを更新する(再描画はしない)

        /// </summary>
        public void UpdateMainWindowTitle()
        {
            // Off the UI thread the method re-posts itself and returns at once; the title is set
            // later on the dispatcher.
            if (CheckAccess())
            {
                if (MainWindow != null)
                {
                    // With no current file path the default file name is shown; otherwise only the
                    // file-name part of the path is shown.
                    string vx3FileName = (string.IsNullOrEmpty(PathManager.Instance.Vx3FilePath) ? PathManager.Vx3000DefName : Path.GetFileName(PathManager.Instance.Vx3FilePath));
                    // A missing preset element or Name attribute yields an empty preset name
                    // rather than null.
                    string systemPresetName = XDocMan.Instance.XSystemPreset()?.Attribute("Name")?.Value ?? string.Empty;
                    String title;
                    if (PcDataSetting.Instance.RemoteEnable)
                    {
                        // Example: file "Sample" and preset "Preset1" give "(Sample) - Preset1 -
                        // <app name>"; in remote maintenance mode, the mode text and the remote IP
                        // follow, separated by spaces.
                        title = @"(" + vx3FileName + @") - " + systemPresetName + @" - " + ApplicationName + @" " + Resources.UiRemoteMaintenance_Mode + @" " + Helper.RmtMntManager.Ins.RmtMnt_Ip.ToString();
                    }
                    else
                    {
                        title = @"(" + vx3FileName + @") - " + systemPresetName + @" - " + ApplicationName;
                    }
                    MainWindow.Title = title;
                }
            }
            else
            {
                var dispatcher = base.Dispatcher; dispatcher.BeginInvoke((Action)UpdateMainWindowTitle);
            }
        }

        /// <summary>
        /// システム/パネルプログラム[.VxFile]ファイルのオープン ダイアログの使用
        /// </summary>
        public static string OpenVxFileDialog(string filepath, string filter, string defext)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            try
            {
                // Path.GetDirectoryName throws on malformed paths; the catch leaves
                // InitialDirectory null, so the existence check below takes the fallback.
                dlg.InitialDirectory = Path.GetDirectoryName(filepath);
                dlg.FileName = Path.GetFileName(filepath);
            }
            catch
            {
                dlg.InitialDirectory = null;
            }
            // Fallback order: the directory of the given path, then the default file's directory
            // with the default file name, then no initial directory at all.
            if (!Directory.Exists(dlg.InitialDirectory))
            {
                dlg.InitialDirectory = Path.GetDirectoryName(PathManager.Instance.Vx3DefaultFilePath);
                if (!Directory.Exists(dlg.InitialDirectory)) { dlg.InitialDirectory = null; }
                dlg.FileName = PathManager.Vx3000DefName;
            }
            dlg.Filter = filter;
            dlg.FilterIndex = 1;
            dlg.DefaultExt = defext;

            // Cancelling or closing the dialog returns an empty string, which callers treat as
            // nothing chosen.
            if (dlg.ShowDialog() != true)
            {
                return (string.Empty);
            }
            else
            {
                return (dlg.FileName);
            }
        }

        /// <summary>
        /// システム/パネルプログラム[.vx3]ファイルのオープン
        /// </summary>
        public bool OpenVx3()
        {

            try
            {
                // メディアプレイヤーの終了
                Man.MediaPlayerStop(false);


                string vxFileFilter = Resources.UiCommon_VxFileFilter;
                // When XML setting files are enabled, their extension pattern is appended to the
                // end of the filter string, extending its last pattern list.
                if (PcDataSetting.Instance.SaveXmlSettingFile) { vxFileFilter = vxFileFilter + ";*." + PathManager.Vx3000XmlDefExtension; }

                // The chosen file is loaded through OpenVxp with temporary set, which also opens
                // the related system data.
                var path = OpenVxFileDialog(PcDataSetting.Instance.CurrentSettingPath, vxFileFilter, PathManager.Vx3000DefExtension);
                if (!string.IsNullOrEmpty(path))
                {
                    // The load runs inside a modal progress dialog owned by the main window. The
                    // dialog's captured Error is rethrown here so that it reaches the catch below
                    // and is logged and shown.
                    Progress<bool> progress = new Progress<bool>(ProgressWaitDialog.MessageType.FileReading, () => { return OpenVxp(path, true); });
                    progress.Owner = Window.GetWindow(MainWindow);
                    progress.ShowDialog();
                    if (progress.Error != null) { throw progress.Error; }
                    // A false result, such as a user cancel inside OpenVxp, returns false without
                    // any message.
                    if (!progress.Result) { return false; }
                    return (true);
                }
            }
            catch (Exception ex)
            {
                Log.OperationLog.Write("OpenVx3().\n"+ ex.ToString());
                MessageBox.Show(string.Format("{0}\n\n{1}", Resources.MsgFileReadError, ex.Message), ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Reached when the file dialog is cancelled and after an error has been reported.
            return (false);
        }

        /// <summary>
        /// システム/パネルプログラム[.vxp]ファイルのオープン
        /// </summary>
        public bool OpenVxp(string path, bool temporary = true, bool initload = false)
        {
            // A null or empty path opens the file dialog with the panel filter; cancelling returns
            // false before any file is touched.
            if (string.IsNullOrEmpty(path))
            {
                path = OpenVxFileDialog(PcDataSetting.Instance.CurrentSettingPath, Resources.UiCommon_VXPFileFilter, PathManager.Vx3000VxpDefExtension);
                if (string.IsNullOrEmpty(path)) { return (false); }
            }
            string pathVxp = path;
            // Unless the source already is the temporary working file, it is copied over it. The
            // current working file and its sum file are first saved to the backup folder, so that
            // a failed copy can restore them.
            if (temporary && !DataClass.Utility.PathCompare(path, PathManager.TempVxpPath))
            {
                string backupVxp = Path.Combine(PathManager.TempBackupDataFolder, Path.GetFileName(PathManager.TempVxpPath));
                string backupVxpsum = Path.Combine(PathManager.TempBackupDataFolder, Path.GetFileName(PathManager.TempVxpsumPath));
                // The old backup is deleted first, so afterwards the backup holds only the working
                // copy that existed right before this open.
                PathManager.FileDelete(backupVxp, true);
                if (File.Exists(PathManager.TempVxpPath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(backupVxp));
                    PathManager.FileCopy(PathManager.TempVxpPath, backupVxp, true, true, true);
                }
                if (File.Exists(PathManager.TempVxpsumPath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(backupVxpsum));
                    PathManager.FileCopy(PathManager.TempVxpsumPath, backupVxpsum, true, true, true);
                }
                try
                {
                    pathVxp = PathManager.TempVxpPath;
                    Directory.CreateDirectory(Path.GetDirectoryName(pathVxp));
                    PathManager.FileCopy(path, pathVxp, true, true, true);
                    string file = Path.ChangeExtension(path, PathManager.SumpDefExtension);
                    // The sum file is looked for next to the source by changing its extension; if
                    // there is none, the existing working sum file is left in place.
                    if (File.Exists(file)) { PathManager.FileCopy(file, PathManager.TempVxpsumPath, true, true, true); }
                }
                catch (Exception)
                {
                    // Restore errors are swallowed, so the original copy failure is the one that
                    // gets rethrown.
                    try
                    {
                        if (File.Exists(backupVxp)) { PathManager.FileCopy(backupVxp, PathManager.TempVxpPath, true, true, true); }
                        if (File.Exists(backupVxpsum)) { PathManager.FileCopy(backupVxpsum, PathManager.TempVxpsumPath, true, true, true); }
                    }
                    catch
                    {
                        ;
                    }
                    throw;
                }
            }

            try
            {
                // CheckBlock is paired with CheckRelease(false) in finally, so the block is
                // released on success, failure and cancel alike.
                MissmatchChecker.Instance.CheckBlock();
                // SafeLoad gets both the working path and the original path. Its callback opens a
                // system through OpenRecentVxd, records the id that actually opened as Recent, and
                // returns false when no system could be opened.
                switch (VXP.SafeLoad(pathVxp, path, (ins) => {
                    ushort id = OpenRecentVxd(ins, temporary, initload, false);
                    if (id == VXP.NoID) { return (false); }
                    ins.aSystemPreset().Recent = id;
                    return (true);
                }))
                {
                    case DataClass.SettingsBase.rcode.Succeeded:
                        // Only a successful load records the original path, not the working copy,
                        // as the current setting path.
                        PcDataSetting.Instance.CurrentSettingPath = path;
                        RaisePropertyReseted();
                        UpdateMainWindowTitle();
                        break;
                    case SettingsBase.rcode.Unsupported:
                        // On Unsupported the same path is opened as a system file without
                        // refreshing, and the panel data is reset. An OtherSystemControl of Use is
                        // switched to UnUse and marked modified so the next save writes it.
                        OpenVxd(path, temporary, initload, false);
                        VXP.Ins.Initialize();
                        XElement presetElement = XDocMan.Instance.XSystemPreset();
                        if (presetElement != null)
                        {
                            if (presetElement.Attribute(@"OtherSystemControl")?.Value == AppConst.Use)
                            {
                                presetElement.SetAttributeValue(@"OtherSystemControl", AppConst.UnUse);
                                XDocMan.Instance.IsModified = true;
                            }
                        }
                        RaisePropertyReseted();
                        UpdateMainWindowTitle();
                        break;
                    case DataClass.SettingsBase.rcode.FailedCallback:
                        // A failed callback and any unlisted result code both throw with the
                        // invalid-data message.
                        throw (new ApplicationException(Resources.MsgInvalidData));
                    default:
                        throw (new ApplicationException(Resources.MsgInvalidData));
                }
            }
            catch (OperationCanceledException ex) when (XDocMan.IsUserCancel(ex))
            {
                // User cancellation returns false without a message; other exceptions propagate to
                // the caller, such as the progress dialog in OpenVx3.
                return false;
            }
            finally
            {
                MissmatchChecker.Instance.CheckRelease(false);
            }
            return (true);
        }

        /// <summary>
        /// システムプログラム[.vxd]ファイルのオープン
        /// </summary>
        public bool OpenVxd(string path, bool temporary = true, bool initload = false, bool update = true)
        {
            if (string.IsNullOrEmpty(path))
            {
                string vxFileFilter = Resources.Vx3OpenFileDlgFilter;
                if (PcDataSetting.Instance.SaveXmlSettingFile) { vxFileFilter = vxFileFilter + ";*." + PathManager.Vx3000XmlDefExtension; }

                // The dialog starts at the current setting path. If that path does not have the
                // system extension, the default system file name in the same directory is proposed
                // instead. Errors from a malformed stored path are ignored, and the dialog's own
                // fallbacks apply.
                path = PcDataSetting.Instance.CurrentSettingPath;
                try
                {
                    if (string.Compare(Path.GetExtension(path).TrimStart('.'), PathManager.Vx3000DefExtension, true) != 0)
                    {
                        path = Path.Combine(Path.GetDirectoryName(path), PathManager.Vx3000DefName);
                    }
                }
                catch
                {
                    ;
                }
                path = OpenVxFileDialog(path, vxFileFilter, PathManager.Vx3000DefExtension);
                if (string.IsNullOrEmpty(path)) { return (false); }
            }
            // Copying is skipped when the file already lies in the temporary system folder.
            // Otherwise the whole folder is moved to the backup location and the setting data is
            // copied in; on failure the backup is moved back before rethrowing.
            if (temporary && !DataClass.Utility.PathCompare(Path.GetDirectoryName(path), PathManager.TempSystemDataFolder))
            {
                // The previous backup is removed first, so the backup folder holds only the folder
                // being replaced.
                PathManager.DirectoryDelete(PathManager.TempBackupSystemDataFolder, true);
                if (Directory.Exists(PathManager.TempSystemDataFolder))
                {
                    DataClass.Utility.DirectoryMove(PathManager.TempSystemDataFolder, PathManager.TempBackupSystemDataFolder);
                }
                try
                {
                    PathManager.SettingDataCopy(path, PathManager.TempSystemDataFolder, temporary, true);
                }
                catch (Exception)
                {
                    try
                    {
                        if (Directory.Exists(PathManager.TempBackupSystemDataFolder))
                        {
                            PathManager.DirectoryDelete(PathManager.TempSystemDataFolder, true);
                            DataClass.Utility.DirectoryMove(PathManager.TempBackupSystemDataFolder, PathManager.TempSystemDataFolder);
                        }
                    }
                    catch
                    {
                        ;
                    }
                    throw;
                }
            }

            try
            {
                MissmatchChecker.Instance.CheckBlock();
                // With temporary set, the file is read from its copy in the temporary folder,
                // under the same file name.
                string file = temporary ? Path.Combine(PathManager.TempSystemDataFolder, Path.GetFileName(path)) : path;
                // The VXT file sharing the system file's name is loaded. Its callback loads the
                // system data and compares the checksum returned by XDocMan.Load with the one
                // stored in the VXT config.
                switch (VXT.SafeLoad(Path.ChangeExtension(file, PathManager.Vx3000VxtDefExtension), (vxt) =>
                {
                    uint sum = XDocMan.Instance.Load(file, true, true);
                    // Example: a stored Checksum of 100 and a loaded sum of 120 differ, so the VXT
                    // data is reinitialized. It is marked modified only if it was not initial
                    // data; a missing config compares as unequal and counts as not modified.
                    if (vxt.Vx3000SystemConfig?.Checksum != sum)
                    {
                        bool isModified = (vxt.Vx3000SystemConfig?.IsInitData == false);
                        vxt.Initialize();
                        if (isModified) { vxt.IsModified = true; }
                    }
                    return (true);
                }))
                {
                    case SettingsBase.rcode.Succeeded:
                        // With initload set, neither the file path nor the current setting path is
                        // recorded.
                        if (!initload)
                        {
                            PathManager.Instance.Vx3FilePath = path;
                            PcDataSetting.Instance.CurrentSettingPath = path;
                        }
                        if (update)
                        {
                            RaisePropertyReseted();
                            UpdateMainWindowTitle();
                        }
                        break;
                    // Here Unsupported is treated as invalid data, unlike in OpenVxp.
                    case DataClass.SettingsBase.rcode.Unsupported:
                    case SettingsBase.rcode.FailedCallback:
                    default:
                        throw (new ApplicationException(Resources.MsgInvalidData));
                }
            }
            catch (OperationCanceledException ex) when (XDocMan.IsUserCancel(ex))
            {
                // User cancellation returns false silently; other exceptions, including the
                // invalid-data one, reach the caller.
                return false;
            }
            finally
            {
                MissmatchChecker.Instance.CheckRelease(false);
            }
            return (true);
        }

        /// <summary>
        /// 前回のシステムプログラム[.vxd]ファイルのオープン
        /// </summary>
        public ushort OpenRecentVxd(VXP ins, bool temporary = true, bool initload = false, bool update = true)
        {
            // When the panel data is disabled, nothing is opened and NoID is returned.
            if (ins.IsEnable)
            {
                // オープンを試みるシステム制御機器の選定
                ushort openid = ins.RecentID;
                List<ushort> ids = new List<ushort>();
                // Try order: the recent id first (if set), then every other id in ascending order.
                // Example: RecentID 5 with systems 2, 5 and 9 tries 5, then 2, then 9.
                if (openid != VXP.NoID) { ids.Add(openid); }
                ids.AddRange(from x in ((Dictionary<ushort, DataClass.vxp.df0002_System>)ins.Systems).Keys where x != openid orderby x ascending select x);
                foreach (var id in ids)
                {
                    // The catch filter lets user-cancel exceptions pass, ending the whole loop.
                    // Any other failure is logged with the system id, and the next system is
                    // tried.
                    try
                    {
                        // A null system entry gives a null path, which makes OpenVxd ask the user
                        // with its file dialog.
                        if (OpenVxd(ins.Systems[id]?.VxdPath, temporary, initload, update))
                        {
                            return id;
                        }
                        else
                        {
                            // A false result from OpenVxd is handed to
                            // XDocMan.ThrowUserCancelledRequested instead of moving on to the next
                            // system.
                            XDocMan.ThrowUserCancelledRequested();
                        }
                    }
                    catch (Exception e) when (!XDocMan.IsUserCancel(e))
                    {
                        Log.OperationLog.Write(String.Format(@"OpenVxp() System[{0}] : ", id) + e.ToString());
                    }
                }
            }
            // Reached when the panel data is disabled or no system could be opened.
            return (VXP.NoID);
        }

        /// <summary>
        /// システム/パネルプログラム[.vx3]ファイルのセーブ ダイアログの使用
        /// </summary>
        public static bool SaveVxFileDialog(bool saveAs, ref string vxd, ref string vxp)
        {
            /// メディアプレイヤーの終了

            Man.MediaPlayerStop(false);

            // A non-null vxp selects the panel case; when both arguments are null there is nothing
            // to save.
            bool isVxp = (vxp != null);
            if (!isVxp && vxd == null) { return (false); }
            string path = isVxp ? vxp : vxd;

            // A missing path forces the Save As dialog. Its starting path falls back from the
            // given path to the current setting path, then to the default file path, each used
            // only if its directory exists.
            if (saveAs || string.IsNullOrEmpty(path))
            {
                saveAs = true;
                try
                {
                    if (!Directory.Exists(Path.GetDirectoryName(path))) { path = null; }
                }
                catch
                {
                    path = null;
                }
                if (string.IsNullOrEmpty(path))
                {
                    try
                    {
                        if (Directory.Exists(Path.GetDirectoryName(PcDataSetting.Instance.CurrentSettingPath)))
                        {
                            path = PcDataSetting.Instance.CurrentSettingPath;
                        }
                        else
                        {
                            path = PathManager.Instance.Vx3DefaultFilePath;
                        }
                    }
                    catch
                    {
                        path = PathManager.Instance.Vx3DefaultFilePath;
                    }
                }
            }
            // A path with any other extension is replaced by the default file name of the chosen
            // kind, in the same directory.
            string ext = Path.GetExtension(path).TrimStart('.');
            if (isVxp)
            {
                if (string.Compare(ext, PathManager.Vx3000VxpDefExtension, true) != 0)
                {
                    path = Path.Combine(Path.GetDirectoryName(path), PathManager.Vx3000VxpDefName);
                }
            }
            else
            {
                if (string.Compare(ext, PathManager.Vx3000DefExtension, true) != 0)
                {
                    path = Path.Combine(Path.GetDirectoryName(path), PathManager.Vx3000DefName);
                }
            }
            if (saveAs)
            {
                var dlg = new Microsoft.Win32.SaveFileDialog();
                try
                {
                    dlg.InitialDirectory = Path.GetDirectoryName(path);
                    dlg.FileName = Path.GetFileName(path);
                }
                catch
                {
                    dlg.InitialDirectory = null;
                }
                // If the start directory no longer exists, the dialog opens without one and
                // proposes the default file name.
                if (!Directory.Exists(dlg.InitialDirectory))
                {
                    dlg.InitialDirectory = null;
                    dlg.FileName = isVxp ? PathManager.Vx3000VxpDefName : PathManager.Vx3000DefName;
                }
                if (isVxp)
                {
                    dlg.DefaultExt = PathManager.Vx3000VxpDefExtension;
                    dlg.Filter = Resources.UiCommon_VXPFileFilter;
                }
                else
                {
                    dlg.DefaultExt = PathManager.Vx3000DefExtension;
                    dlg.Filter = Resources.Vx3SaveFileDlgFilter;
                }
                dlg.FilterIndex = 1;

                // Cancelling returns false and leaves both ref arguments unchanged.
                if (dlg.ShowDialog() != true)
                {
                    return (false);
                }
                else path = dlg.FileName;
            }
            if (isVxp)
            {
                vxp = path;
                // For a panel save that also saves system data, vxd is moved next to the new vxp
                // using the recent system's relative path; without a recent system, vxd keeps its
                // old value.
                if (vxd != null)
                {
                    var system = VXP.Ins.RecentSystem;
                    if (system != null)
                    {
                        vxd = Path.Combine(Path.GetDirectoryName(vxp), system.RlVxdPath);
                    }
                }
                // A name typed without an extension gets the default one, for either kind.
                if (Path.GetExtension(vxp) == string.Empty) { vxp = Path.ChangeExtension(vxp, PathManager.Vx3000VxpDefExtension); }
            }
            else
            {
                vxd = path;
                if (Path.GetExtension(vxd) == string.Empty) { vxd = Path.ChangeExtension(vxd, PathManager.Vx3000DefExtension); }
            }
            return (true);
        }

        /// <summary>
        /// システム/パネルプログラム[.vx3]ファイルのセーブ
        /// </summary>
        public bool SaveVx3(bool saveAs, bool isDefaultFinishMessage = true)
        {
            try
            {
                // When failure detection is not in use but failure patterns still exist in the
                // system or panel data, the user must confirm first; any answer but OK aborts the
                // save.
                if (XDocMan.Instance.XFailure("DetectEnable") != AppConst.Use)
                {
                    if (XDocMan.Instance.Vxd.FailurePattern.Values.Any(x => x.IsValid) ||
                        (VXP.Ins.IsEnable && VXP.Ins.RecentSystem?.RsFailure.Count > 0))
                    {
                        if (MessageBox.Show(Resources.MsgSaveRemoveFailurePattern, ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                        { return (false); }
                    }
                }
                string vxd = PathManager.Instance.Vx3FilePath;
                // Panel data is included only when VXP is enabled; a null vxp makes the save
                // dialog treat this as a system-only save.
                string vxp = VXP.Ins.IsEnable ? VXP.Ins.VxpPath : null;
                if (!SaveVxFileDialog(saveAs, ref vxd, ref vxp)) { return (false); }
                // The return value is not used here; save errors arrive as exceptions and are
                // reported by the catch below.
                saveVx3Func(vxd, vxp, true);
                // Callers that show their own completion message pass false.
                if (isDefaultFinishMessage)
                {
                    MessageBox.Show(Resources.MsgFileWriteCompleted, ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return (true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}\n\n{1}", Resources.MsgFileWriteError, ex.Message), ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
                return (false);
            }
        }

        /// <summary>
        /// システム/パネルプログラム[.vx3]ファイルのセーブのメイン処理
        /// </summary>
        public bool saveVx3Func(string vxd, string vxp, bool temporary)
        {
            // The writing runs inside a modal progress dialog; an exception it captured is
            // rethrown to the caller.
            Progress<bool> progress = new Progress<bool>(ProgressWaitDialog.MessageType.FileWriting, () => { return saveVx3SubFunc(vxd, vxp, temporary); });
            progress.Owner = Window.GetWindow(MainWindow);
            progress.ShowDialog();
            if (progress.Error != null) { throw progress.Error; }
            if (!progress.Result) { return false; }

            // After a successful save, the system path becomes Vx3FilePath and the title is
            // refreshed. CurrentSettingPath takes the panel path if one was saved, otherwise the
            // system path.
            string path = null;
            if (!string.IsNullOrEmpty(vxd))
            {
                PathManager.Instance.Vx3FilePath = vxd;
                path = vxd;
                UpdateMainWindowTitle();
            }
            if (!string.IsNullOrEmpty(vxp)) { path = vxp; }
            if (!string.IsNullOrEmpty(path)) { PcDataSetting.Instance.CurrentSettingPath = path; }

            return (true);
        }

        /// <summary>
        /// システム/パネルプログラム[.vx3]ファイルのセーブのメイン処理(カレントスレッド版)
        /// </summary>
        public static bool saveVx3SubFunc(string vxd, string vxp, bool temporary)
        {
            bool isvxd = !string.IsNullOrEmpty(vxd);
            bool isvxp = !string.IsNullOrEmpty(vxp);
            string oldpath = string.Empty;
            string fileVxd = vxd;
            string fileVxp = vxp;
            // With temporary set, everything is first written into the temporary working locations
            // under the same file names and copied to the destinations afterwards.
            if (temporary)
            {
                fileVxd = Path.Combine(PathManager.TempSystemDataFolder, Path.GetFileName(vxd));
                fileVxp = PathManager.TempVxpPath;
            }

            // プログラムの更新連携を考慮した場合、VXPより先にVXD、XML、VXTを出力する。

            Stack<Tuple<object, Action<object>>> errorStack = new Stack<Tuple<object, Action<object>>>(3);
            // Each stack entry holds a data set's IsModified value from before its save, plus a
            // setter to restore it. An entry is pushed only after its save returns, so on failure
            // only the sets already written get their flags restored, newest first.
            Tuple<object, Action<object>> errorrequest;
            try
            {
                if (isvxd)
                {
                    // OtherSystemControl is then set to Use only when a vxp path is given and VXP
                    // is enabled, recording whether panel data is saved alongside.
                    Directory.CreateDirectory(Path.GetDirectoryName(fileVxd));

                    // OtherSystemControl設定を更新する
                    XDocMan.Instance.XSystemPreset()?.SetAttributeValue(@"OtherSystemControl", isvxp && VXP.Ins.IsEnable ? AppConst.Use : AppConst.UnUse);

                    errorrequest = new Tuple<object, Action<object>>(XDocMan.Instance.IsModified, x => { XDocMan.Instance.IsModified = (bool)x; });
                    // The checksum returned by the system save is stored in the VXT config before
                    // VXT is saved; OpenVxd later compares the two to detect VXT data that does
                    // not match its system file.
                    uint sum = XDocMan.Instance.Save(fileVxd, true, temporary);
                    errorStack.Push(errorrequest);

                    errorrequest = new Tuple<object, Action<object>>(VXT.Ins.IsModified, x => { VXT.Ins.IsModified = (bool)x; });
                    VXT.Ins.aSystemConfig().Checksum = sum;
                    VXT.Ins.Save(Path.ChangeExtension(fileVxd, PathManager.Vx3000VxtDefExtension));
                    errorStack.Push(errorrequest);
                }
                if (isvxp)
                {
                    if (VXP.Ins.IsEnable)
                    {
                        var system = VXP.Ins.RecentSystem;
                        bool link = false;
                        if (system != null)
                        {
                            if (isvxd)
                            {
                                // 機器設定情報を取得
                                XElement Vx3000Unit = XDocMan.Instance.XVX3000Unit("0");
                                // The recent system is linked to unit "0"'s control IP, subnet and
                                // gateway only when system data is being saved too.
                                if (Vx3000Unit != null)
                                {
                                    // リンクをはる
                                    link = system.IpLink(
                                        DataClass.Utility.IpToUint(Vx3000Unit.Attribute("ControlIp")?.Value),
                                        DataClass.Utility.IpToUint(Vx3000Unit.Attribute("Subnet")?.Value),
                                        DataClass.Utility.IpToUint(Vx3000Unit.Attribute("DefaultGateWay")?.Value)
                                        );
                                }
                            }
                        }
                        foreach (var x in ((Dictionary<ushort, DataClass.vxp.df0002_System>)VXP.Ins.Systems).Values.Where(x => !object.ReferenceEquals(x, system)))
                        {
                            // IpLink is called before the OR, so every other system is linked even
                            // after link is already true; any link marks the panel data modified.
                            link = x.IpLink() || link;
                        }
                        if (link) { VXP.Ins.IsModified = true; }

                        // Saving panel data to a new location records the old directory, so the
                        // other systems' data can be copied across after the save.
                        if (!string.IsNullOrEmpty(VXP.Ins.VxpPath) && !DataClass.Utility.PathCompare(vxp, VXP.Ins.VxpPath))
                        {
                            oldpath = Path.GetDirectoryName(VXP.Ins.VxpPath);
                        }

                        errorrequest = new Tuple<object, Action<object>>(VXP.Ins.IsModified, x => { VXP.Ins.IsModified = (bool)x; });
                        // A non-success result from the panel save becomes an exception, so the
                        // catch below rolls back the flags.
                        if (VXP.Ins.Save(fileVxp, vxp) != VXP.rcode.Succeeded) { throw (new ApplicationException()); }
                        errorStack.Push(errorrequest);
                    }
                    else
                    {
                        // With VXP disabled, the working panel file and its sum file are deleted;
                        // the copy step below then removes them at the destination as well.
                        PathManager.FileDelete(fileVxp,true);
                        PathManager.FileDelete(Path.ChangeExtension(fileVxp, PathManager.SumpDefExtension), true);
                    }
                }
            }
            catch
            {
                try
                {
                    while (errorStack.Count > 0)
                    {
                        errorrequest = errorStack.Pop();
                        // Rollback errors are swallowed, so the original save exception is the one
                        // rethrown.
                        errorrequest.Item2?.Invoke(errorrequest.Item1);
                    }
                }
                catch
                {
                    ;
                }
                throw;
            }

            if (temporary)
            {
                // Copying is skipped when the destination already is the working file itself.
                if (isvxd && !DataClass.Utility.PathCompare(vxd, fileVxd))
                {
                    try
                    {
                        PathManager.SettingDataCopy(fileVxd, Path.GetDirectoryName(vxd), false, true);
                    }
                    catch (Exception)
                    {
                        // If copying the system data fails, the sound data is reinitialized from
                        // the temporary message folder before rethrowing, as it is after a
                        // successful save.
                        XDocMan.Instance.Sound.Initialize(from x in XDocMan.Instance.XSyllableData() select x.Attribute(@"ID")?.Value, PathManager.TempMessageFolderPath);
                        throw;
                    }
                }
                if (isvxp && !DataClass.Utility.PathCompare(vxp, fileVxp))
                {
                    // An existing working panel file is copied along with its sum file; a missing
                    // one deletes the destination pair instead.
                    if (File.Exists(fileVxp))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(vxp));
                        PathManager.FileCopy(fileVxp, vxp, true, false, true);
                        PathManager.FileCopy(Path.ChangeExtension(fileVxp, PathManager.SumpDefExtension), Path.ChangeExtension(vxp, PathManager.SumpDefExtension), true, false, true);
                    }
                    else
                    {
                        PathManager.FileDelete(vxp, false);
                        PathManager.FileDelete(Path.ChangeExtension(vxp, PathManager.SumpDefExtension), false);
                    }
                }
            }

            if (!string.IsNullOrEmpty(oldpath))
            {
                string vxppath = Path.GetDirectoryName(vxp);
                // Each system other than the one just saved has its data copied from the old panel
                // directory to the same relative place under the new one, in id order.
                foreach (var system in from x in ((Dictionary<ushort, DataClass.vxp.df0002_System>)VXP.Ins.Systems).Values where !DataClass.Utility.PathCompare(x.VxdPath, vxd) orderby x.ID select x)
                {
                    PathManager.SettingDataCopy(Path.Combine(oldpath, system.RlVxdPath), Path.Combine(vxppath, Path.GetDirectoryName(system.RlVxdPath)), false, true);
                }
            }
            // After system data is saved, the sound data is reinitialized from XDocMan's syllable
            // IDs and the temporary message folder.
            if (isvxd) { XDocMan.Instance.Sound.Initialize(from x in XDocMan.Instance.XSyllableData() select x.Attribute(@"ID")?.Value, PathManager.TempMessageFolderPath); }

            return (true);
        }

        #region check sum
        /// <summary>
        /// チェックサム計算：ファイルのチェックサムを生成する
        /// </summary>
        /// <param name="filePath">ファイル名</param>
        /// <param name="addFileLength">ファイル長の加算フラグ 通信はデフォルトのfalse</param>
        /// <returns>先頭からファイルの終端までを1バイトずつ加算していたチェックサム</returns>
        public static uint CalcSumCheck(string filePath, out uint length, bool addFileLength = false)
        {
            // length stays 0 if the file cannot be opened or read.
            length = 0;
            try
            {
                // FileShare.Write lets other writers keep the file open while it is being summed.
                using (FileStream sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Write))
                {
                    uint sum = 0;
                    int size;
                    // Each byte is added as an unsigned value and wraps past uint.MaxValue in the
                    // default unchecked context. Example: bytes 0x01, 0x02 and 0xFF give 0x102;
                    // with addFileLength, the length 3 is added, giving 0x105.
                    while ((size = sourceStream.ReadByte()) != -1) { sum = sum + (uint)size; }
                    length = (uint)sourceStream.Length;
                    if (addFileLength) { sum = sum + length; }
                    return sum;
                }
            }
            catch (Exception)
            {
                ;
            }
            // Any failure returns 0, the same value an empty file yields.
            return (0);
        }

        /// <summary>
        /// チェックサムファイルからサム値を取得する
        /// </summary>
        /// <param name="sumfile">チェックサムファイル名</param>
        /// <param name="value">サム値</param>
        /// <returns>成功=true/失敗=false</returns>
        public static bool GetSumValueFromSumFile(string sumfile, out uint value)
        {
            // On any failure, value stays uint.MaxValue.
            value = uint.MaxValue;
            try
            {
                // Only the first line is read and parsed as hexadecimal digits without a prefix.
                // Example: "1A2B" gives 6699. An empty file yields a null line, which fails the
                // parse and returns false.
                value = uint.Parse(File.ReadLines(sumfile).FirstOrDefault(), System.Globalization.NumberStyles.HexNumber);
                return (true);
            }
            catch
            {
                return (false);
            }
        }
        #endregion //check sum

        /// <summary>
        /// パネルラベルファイル[.rm]ファイルのセーブ
        /// </summary>
        public bool SaveRmLabel()
        {
            return Utility.RMLabel.Save();
        }

        /// <summary>
        /// コントローラ情報のCSV出力
        /// </summary>
        public bool SaveSetting_CsvFormat()
        {
            return XDocMan.Instance.SaveSetting_CsvFormat();
        }

        public bool MentenaceConnectionComnform()
        {
            // Looked up among the open windows; null when no maintenance window is open, in which
            // case both window calls below are skipped.
            MaintenanceWindow maintenanceWindow = Application.Current.Windows.OfType<MaintenanceWindow>().FirstOrDefault();
            // メンテ切断の確認
            if (MentenanceContext.Instance.IsMentenanceConnect)
            {
                // While a maintenance connection is active, the user must confirm disconnecting;
                // Cancel returns false and leaves the connection and the window as they are.
                if (MessageBox.Show(Resources.Message_Confirm_Disconnect, ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                {
                    return (false);
                }
                maintenanceWindow?.UnInitialize(false);
            }

            //メンテ初期画面遷移
            maintenanceWindow?.selectMaintenanceButton(MentWindowCommandParam.Basic);

            // True means the caller may proceed: either nothing was connected, or the user agreed
            // to disconnect.
            return (true);
        }

        /// <summary>
        /// メニューコマンド実行前のフォーカス移動(テキストボックスの更新トリガを考慮)
        /// </summary>
        public void LostFocusRequest()
        {
            // Subscribers run first, then the focused TextBox receives a synthetic LostFocus.
            if (ExecuteMenuCmdEvent != null) { ExecuteMenuCmdEvent(this); }

            var tb = Keyboard.FocusedElement as TextBox;
            // Only bindings that update on LostFocus need this. Raising LostFocusEvent makes such
            // a TextBox push its pending text to the source before a menu command reads the data,
            // while keyboard focus itself does not move.
            if (tb?.GetBindingExpression(TextBox.TextProperty)?.ParentBinding?.UpdateSourceTrigger == UpdateSourceTrigger.LostFocus)
            {
                tb.RaiseEvent(new RoutedEventArgs(TextBox.LostFocusEvent));
            }
        }

        /// <summary>
        /// 簡易設定モードの設定変更
        /// </summary>
        public void ChangeSettingMode(SettingMode mode,bool newWizard)
        {
            // Simple mode with newWizard runs the wizard modally. Cancelling it reinitializes all
            // data with the current power supply voltage, or the 230V default when none is set,
            // and marks XDocMan invalid.
            if (mode == SettingMode.Simple)
            {
                if (newWizard)
                {
                    NewWizardMainView newWizardMainView = new NewWizardMainView
                    {
                        Owner = Window.GetWindow(this.MainWindow)
                    };
                    if (newWizardMainView.ShowDialog() != true) //ステップ2で「キャンセル」を選択した場合
                    {
                        InitializeVx3(XDocMan.Instance.XSystemPreset("PowerSupplyVoltage") ?? AppConst.PowerSupply230V);
                        XDocMan.Instance.IsValid = false;
                    }
                }
                else
                {
                    VXT.Ins.Initialize();    // ユーザー名称/表示順データを初期化
                    VXT.Ins.IsModified = true;    // 変更ありにする
                }
            }
            else
            {
                // Any mode other than simple marks the system data valid again.
                XDocMan.Instance.IsValid = true;
            }

            // The preset is rewritten only when its stored mode text differs from the numeric
            // value of mode.
            if (XDocMan.Instance.XSystemPreset("SimpleSettingMode")?.ToString() != ((int)mode).ToString())
            {
                XDocMan.Instance.XSystemPreset()?.SetAttributeValue(@"SimpleSettingMode", (int)mode);

                // In each RMEvent of the VX units, only the first KeyEvent bound to the emergency
                // key ID is removed.
                string emgKeyId = AppConst.EventRmKey_Emg;
                // 非常終止解除のキー割付を削除
                foreach (var w in from x in XDocMan.Instance.XVXEvent(UnitType.VX)
                                  from y in x.Elements("RMEvent")
                                  select y.Elements("KeyEvent").FirstOrDefault(k => k.Attribute("ID")?.Value == emgKeyId) into z
                                  where z != null
                                  select z)
                {
                    w.Remove();
                }

                // A mode change marks the system data modified even when no key assignment was
                // removed.
                XDocMan.Instance.IsModified = true;
            }
            // The mode is stored in the PC settings in every case, whether or not the preset
            // changed.
            PcDataSetting.Instance.SettingMode = mode;

            // The switch of the main window to basic settings is posted to the dispatcher, so it
            // runs only after this method has returned.
            Dispatcher.BeginInvoke((Action)delegate () { this.MainWindow.ChangeMainWindow(WindowCommandParam.basicSetting); });

            
        }
    }
}
