/*
 * Drives a view that lists the systems held in the VXP.Ins.Systems project and lets the user
 * create, add, remove and switch between them. DoNewSystem, DoAddSystem and the IsOn setter share
 * one sequence: stop media playback, offer to save unsaved edits, create or load data under a
 * dialog, then update the project's Recent ID together with the global path and modified flags.
 * AddNewSystem and refresh keep CurrentSystemID in step with the project and rebuild the Systems
 * collection of SystemData rows. Each row reads its name and fault settings from the live XDocMan
 * document when it is the open system, or from that system's lazily loaded data otherwise. The
 * list is refreshed when the view becomes visible, and while it is visible on change notifications
 * from the application context or the resource service.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using DataClass;
using DataClass.vxp;

using ResourceServiceLib.Properties;

namespace MelraRel
{
    /// <summary>
    /// CombineSystemビューのViewModel
    /// </summary>
    public class CombineSystemViewModel : DataSourceBase
    {
        #region フィールド
        /// <summary>
        /// Viewへの参照
        /// </summary>
        private CombineSystemView owner_;
        #endregion フィールド

        #region プロパティ
        /// <summary>
        /// 対象の指定
        ///  新規作成/Vx3常設定で開いて中の場合は0はデフォルトシステムを示す
        ///  現在展開中のシステムIDを示す
        /// </summary>
        private ushort CurrentSystemID
        {
            // Starts as VXP.NoID until AddNewSystem, refresh or a removal sets it. Its old value
            // is used to find the system whose cached data must be cleared before switching.
            get; set;
        } = VXP.NoID;

        /// <summary>
        /// 本システムを拡張設定で起動しているか否か
        /// </summary>
        public bool IsSystemExtension
        {
            // True only when the project's Systems lookup yields a non-null entry for
            // CurrentSystemID. It has no setter, so code that changes CurrentSystemID raises its
            // change notification by hand.
            get{ return (VXP.Ins.Systems[this.CurrentSystemID] != null); }
        }

        /// <summary>
        /// システム一覧
        /// </summary>
        public ObservableCollection<SystemData> Systems
        {
            // Built on first read by reconstructSystems. Later rebuilds replace the collection
            // instance rather than editing it, so bindings depend on the Systems notification that
            // follows each rebuild.
            get{ if( Systems_ == null ){ reconstructSystems(); } return Systems_; }
        }
        /// <summary>
        /// Backing store replaced by reconstructSystems. It stays null until Systems is first read.
        /// </summary>
        public ObservableCollection<SystemData> Systems_;
        #endregion プロパティ

        #region public function

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner">Viewへの参照</param>
        public CombineSystemViewModel( CombineSystemView owner ) : base()
        {
            // The base class handler is attached to the view here and detached in Dispose using an
            // equal delegate.
            owner.IsVisibleChanged += new DependencyPropertyChangedEventHandler( IsVisibleChanged );
            owner_              = owner;
        }
        #endregion public function

        #region Public Function
        /// <summary>
        /// [新規作成]処理
        /// </summary>
        /// <remarks>
        /// [新規作成]ボタン押下時の処理
        /// </remarks>
        public void DoNewSystem()
        {
            // Playback is stopped before any configuration is saved or replaced. The wait cursor
            // covers only this call.
            using( new WaitCursor() ){
                MediaPlayer.Man.MediaPlayerStop( true );
            }
            // とりあえずID取得
            var newID           = allocateID( VXP.NoID );
            // An ID is picked before anything is saved or created. If no ID is free, the user is
            // told at once and nothing changes.
            if( newID == VXP.NoID ){
                MessageBox.Show( Resources.UiCombine_Msg_CannotCombineAnyMore, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation );
                return;
            }

            // 常設定上書き確認
            var writableExist   = File.Exists( PathManager.Instance.Vx3FilePath ) && File.Exists( VXP.Ins.VxpPath );
            // A prompt appears when the current file or the project file is missing on disk, or
            // when either in-memory document has unsaved edits.
            if( writableExist == false ||
                XDocMan.Instance.IsModified ||
                VXT.Ins.IsModified
            ){
                // With both files present the user gets Yes/No/Cancel, and No continues without
                // saving. With a file missing only OK/Cancel is offered, so the work must be saved
                // or the command abandoned. A failed save stops the whole command.
                var result      = MessageBox.Show( Resources.MsgSaveConfirmation, ApplicationContext.Instance.ApplicationName, writableExist ? MessageBoxButton.YesNoCancel : MessageBoxButton.OKCancel, MessageBoxImage.Question );
                switch( result ){
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    if( ApplicationContext.Instance.SaveVx3( false, false ) == false ){
                        return;
                    }
                    break;
                case MessageBoxResult.Cancel:
                    return;
                }
            }

            // 新規VXDファイル(系統)を作成
            var crtDial         = new CreateWizard(){ Owner = Window.GetWindow(this.owner_), InitVXP=false };
            // Closing the wizard without a true result ends the command before AddNewSystem runs,
            // so no system is added for newID.
            if( crtDial.ShowDialog() != true ){
                return;
            }

            // 新規に系統データを作成
            AddNewSystem( newID );

            // 最新システム作板に　接続ポート調整
            var strPort         = XDocMan.Instance.XSystemPreset( "AudioStreamPort" );
            if( strPort == null ){
                strPort         = AppConst.AudioStreamPortDefault.ToString();
            }
            var port            = 0;
            // If the text is not a number, TryParse leaves port at 0, so the stored value becomes
            // just 320 * newID.
            int.TryParse( strPort, out port );
            port           += 320 * newID;
            // The adjusted port is written back as text to the SystemPreset element of the
            // document XDocMan currently holds.
            XDocMan.Instance.SetAttr( "//VX3000System/SystemPreset", "AudioStreamPort", port.ToString(), false );
        }

        /// <summary>
        /// [追加開く]処理
        /// </summary>
        /// <remarks>
        /// [追加開く]ボタン押下時の処理
        /// </remarks>
        public void DoAddSystem()
        {
            using( new WaitCursor() ){
                MediaPlayer.Man.MediaPlayerStop( true );
            }
            // とりあえずID取得
            var newID           = allocateID( VXP.NoID );
            // Uses the same free-ID check and save prompt as DoNewSystem, with the same button and
            // save-failure rules.
            if( newID == VXP.NoID ){
                MessageBox.Show( Resources.UiCombine_Msg_CannotCombineAnyMore, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation );
                return;
            }

            // 常設定上書き確認
            var writableExist   = File.Exists( PathManager.Instance.Vx3FilePath ) && File.Exists( VXP.Ins.VxpPath );
            if( writableExist == false ||
                XDocMan.Instance.IsModified ||
                VXT.Ins.IsModified
            ){
                var result      = MessageBox.Show( Resources.MsgSaveConfirmation, ApplicationContext.Instance.ApplicationName, writableExist ? MessageBoxButton.YesNoCancel : MessageBoxButton.OKCancel, MessageBoxImage.Question );
                switch( result ){
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    if( ApplicationContext.Instance.SaveVx3( false, false ) == false ){
                        return;
                    }
                    break;
                case MessageBoxResult.Cancel:
                    return;
                }
            }

            // VXDファイル(系統)を読込
            var filterText      = Resources.Vx3OpenFileDlgFilter;
            // The dialog starts from the last used setting path. When that path's extension,
            // compared case-insensitively and without the dot, differs from the default one, the
            // default file name in the same folder is proposed instead.
            var fileName        = PcDataSetting.Instance.CurrentSettingPath;
            // Any exception from the path helpers is swallowed and the unchanged name is offered.
            // For example, a null path makes TrimStart throw on the null extension.
            try{
                if( string.Compare( Path.GetExtension( fileName ).TrimStart( '.' ), PathManager.Vx3000DefExtension, true ) != 0 ){
                    fileName    = Path.Combine( Path.GetDirectoryName( fileName ), PathManager.Vx3000DefName );
                }
            }catch{
            }
            fileName            = ApplicationContext.OpenVxFileDialog(
                                     fileName,
                                     filterText, 
                                     PathManager.Vx3000DefExtension );
            // An empty result means the dialog was cancelled.
            if( string.IsNullOrEmpty( fileName ) ){
                return;
            }
            
            // 同一のVXDファイル存在チェック
            var prev            = VXP.Ins.Systems.Values.FirstOrDefault( x => DataClass.Utility.PathCompare( fileName, x.VxdPath ) );
            if( prev != null ){
                if( MessageBox.Show( Resources.UiCombine_Msg_DuplicateSystem + string.Format( "\n\n{0}{1} [{2}]", Resources.UiCombine_SystemNo, prev.ID, prev.Vxd?.SystemPreset?.SystemName ?? string.Empty ), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk ) != MessageBoxResult.OK ){
                    return;
                }
            }

            // ファイルの読込
            var prog            = new Progress<bool>( ProgressWaitDialog.MessageType.FileReading, () =>
            {
            	// The loader runs under the progress dialog. The thread priority is raised for the
            	// read and restored in the finally block, even when OpenVxd fails or throws.
            	var prior         = System.Threading.Thread.CurrentThread.Priority;
            	try{
            	System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.AboveNormal;
	            // VXT/VXDはグローバル領域の変更を行うため、同時読み放し禁止
	            if( ApplicationContext.Instance.OpenVxd( fileName, true, true, false ) == false ){
	                return false;
	            }
	            // バックアップファイルでないので、s/o系統管理は行わない(旧方式)
	            PathManager.Instance.Vx3FilePath = string.Empty;   // =>vx3未指定
	            // After a successful open, the current-file path is cleared and the chosen file
	            // becomes the starting point of the next open dialog.
	            PcDataSetting.Instance.CurrentSettingPath = fileName;
	            return true;
	            }finally{
            	System.Threading.Thread.CurrentThread.Priority = prior;
            	}
            } );
            // The dialog blocks until the loader finishes. Result false means OpenVxd refused the
            // file and ends the command without a message, while an exception is reported with its
            // text.
            prog.Owner          = Window.GetWindow(ApplicationContext.Instance.MainWindow);
            prog.ShowDialog();
            if( prog.Error != null || prog.Result == false ){
                if( prog.Error != null ){
                    MessageBox.Show( Resources.MsgFileReadError + "\n\n" + prog.Error.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error );
                }
                return;
            }

            // 系統追加
            AddNewSystem( newID );
            // After the new system is registered, the application-wide reset notification and the
            // title update let other views and the window reflect the newly opened file.
            ApplicationContext.Instance.RaisePropertyReseted(); ;
            ApplicationContext.Instance.UpdateMainWindowTitle();
        }

        /// <summary>
        /// [除去]ボタン押下処理
        /// </summary>
        public void DoRemoveSystem()
        {
            using( new WaitCursor() ){
                MediaPlayer.Man.MediaPlayerStop( true );
            }
            // 系統選択ダイアログ開く
            var dial            = new CombineSystemRemoveWindow();
            dial.Owner          = ApplicationContext.Instance.MainWindow;
            // Nothing happens unless the removal dialog returns true and at least one row is
            // checked.
            if( dial.ShowDialog() == true ){
                // ids is a deferred LINQ query over the dialog's rows, sorted by ascending ID. It
                // is re-evaluated by Count, by the path map and by the removal loop, so all three
                // see the rows checked at that moment.
                var ids         = dial.Model?.Systems.Where( x => x.IsChecked ).Select( x => x.ID ).OrderBy( x => x );
                if( ids != null && ids.Count() > 0 ){
                    // Whether the removed systems' files are also deleted from disk is read now,
                    // before the progress dialog runs.
                    var delFiles    = dial.Model?.IsVxdDelete ?? false;
                    var prog        = new Progress<bool>( ProgressWaitDialog.MessageType.PcInternalExecute, (p) =>
                    {
                        // Paths are collected before removal because the project no longer holds
                        // those entries afterwards. A missing entry maps under NoID with a null
                        // path, which the empty-path filter later skips.
                        var pathMap = ids.Select( x => VXP.Ins.Systems[x] ).ToDictionary( x => x?.ID ?? VXP.NoID, x => x?.VxdPath );
                        // When the selection covers every system in the project, the user must
                        // confirm clearing them all, and Cancel leaves the project untouched. For
                        // example, with systems 1, 2 and 3 all checked, both counts are 3.
                        if( pathMap.Count == VXP.Ins.Systems.Count ){
                            // 除去可能な系統がすべて選択されている場合はメッセージ表示＆終了
                            if( p.MsgBox( Resources.UiCombine_Msg_AllClear, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk ) != MessageBoxResult.OK ){
                                return false;
                            }
                            VXP.Ins.Systems.Clear();
                        }else{
                            // Otherwise the checked IDs are removed one by one in ascending order.
                            foreach( var id in ids ){
                                VXP.Ins.Systems.Remove( id );
                            }
                        }
                        VXP.Ins.IsModified      = true;
                        // The project path is kept here because the steps below may open another
                        // file before the project is saved.
                        var vx3Path             = VXP.Ins.VxpPath;
                        // 読込済みシステム切り替え
                        if( VXP.Ins.Systems.Count > 0 ){
                            // While systems remain, the list is rebuilt. If the open system was
                            // among those removed, a remaining one must be opened in its place.
                            reconstructSystems();
                            RaisePropertyChanged( "Systems" );
                            if( VXP.Ins.Systems.ContainsKey( this.CurrentSystemID ) == false ){
                                p.SetMessage( ProgressWaitDialog.getMessage( ProgressWaitDialog.MessageType.FileReading ) );
                                // The modified flags are cleared before a replacement is loaded,
                                // so edits of the removed system are dropped rather than carried
                                // over.
                                XDocMan.Instance.IsModified = false;
                                VXT.Ins.IsModified          = false;
                                var isChangedID             = ApplicationContext.Instance.OpenRecentVxd( VXP.Ins, true, true, false );
                                // OpenRecentVxd returns the ID it opened. NoID means none of the
                                // remaining files could be opened, so the user is told and the
                                // application is reinitialised.
                                if( isChangedID == VXP.NoID ){
                                    p.MsgBox( Resources.UiCombine_Msg_NoValidVxd, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation );
                                    ApplicationContext.Instance.InitializeVx3( null, 1, 0, 0, false, true, true );
                                }else{
                                    // On success, the opened system becomes the current file, the
                                    // project's Recent entry and CurrentSystemID, so the rows'
                                    // IsOn values follow it.
                                    PathManager.Instance.Vx3FilePath    = VXP.Ins.Systems[isChangedID]?.VxdPath ?? string.Empty;
                                    ApplicationContext.Instance.RaisePropertyReseted();
                                    ApplicationContext.Instance.UpdateMainWindowTitle();
                                    VXP.Ins.aSystemPreset().Recent  = isChangedID;
                                    this.CurrentSystemID            = isChangedID;
                                    RaisePropertyChanged( "IsSystemExtension" );
                                }
                            }
                        }else{
                            // PCの動作モードをシステム連係に戻す
                            ApplicationContext.Instance.InitializeVx3( null, 1, 0, 0, true, true, true );
                            // With no system left, the application is reinitialised and all three
                            // documents are flagged modified, so a later save prompt still
                            // appears.
                            XDocMan.Instance.IsModified = true;
                            VXP.Ins.IsModified          = true;
                            VXT.Ins.IsModified          = true;
                        }

                        // 不要なファイルをディレクトリごと削除
                        if( delFiles ){
                            // Deletion runs only when the dialog asked for it. Each file being
                            // deleted is shown in the second message line.
                            p.SetMessage( string.Empty );
                            var deleteFunc = new Action<string>( (path) =>
                            {
                                // A failed deletion is retried for as long as the user answers
                                // Yes; No logs the error and moves on. A file that does not exist
                                // is skipped without a message.
                                while( File.Exists( path ) ){
                                    try{
                                        p.SetMessage2( path );
                                        File.Delete( path );
                                        break;
                                    }catch( Exception err ){
                                        if( p.MsgBox( Resources.UiCombine_Msg_RetryDeleteFiles + "\n\n" + err.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Exclamation ) == MessageBoxResult.Yes ){
                                            continue;
                                        }
                                        Log.OperationLog.Write( "SystemCombinationViewModel.DoRemoveSystem().\n" + err.ToString() );
                                    }
                                    break;
                                }
                            } );
                            // Systems are processed in ID order, skipping entries without a stored
                            // path. For each one, the stored file and its siblings with the other
                            // known extensions are deleted first. Then the syllable files numbered
                            // 0 to SyllableFileMax - 1 and the summary file in its message folder
                            // go, and finally the message folder and the file's parent folder.
                            foreach( var kv in pathMap.Where( x => string.IsNullOrEmpty( x.Value ) == false ).OrderBy( x => x.Key ) ){
                                try{
                                    p.SetTitle( string.Format( Resources.UiCombine_Msg_DeletingFiles, kv.Key ) );
                                    var path= kv.Value;
                                    deleteFunc( path );
                                    deleteFunc( Path.ChangeExtension( path, PathManager.Vx3000DefExtension ) );
                                    deleteFunc( Path.ChangeExtension( path, PathManager.SumDefExtension ) );
                                    deleteFunc( Path.ChangeExtension( path, PathManager.Vx3000XmlDefExtension ) );
                                    deleteFunc( Path.ChangeExtension( path, PathManager.Vx3000VxtDefExtension ) );
                                    deleteFunc( Path.ChangeExtension( path, PathManager.SumtDefExtension ) );
                                    var msgDir  = PathManager.GetMessageDirPath( path, false );
                                    if( Directory.Exists( msgDir ) ){
                                        for( int i=0; i<AppConst.SyllableFileMax; ++i ){
                                            deleteFunc( Path.Combine( msgDir, PathManager.GetSyllableFilename( i ) ) );
                                        }
                                    }
                                    deleteFunc( Path.Combine( msgDir, PathManager.MessageSumFileName ) );
                                    // Directory.Delete without the recursive flag succeeds only on
                                    // an empty folder. Any exception stops the cleanup of this
                                    // system, is logged with its system number, and the loop
                                    // continues with the next system.
                                    Directory.Delete( msgDir );
                                    Directory.Delete( DataClass.Utility.PathGetParent( path, false ) );
                                }catch( Exception e2 ){
                                    Log.OperationLog.Write( string.Format( "SystemCombinationViewModel.DoRemoveSystem(). SystemNo.=[{0}]\n{1}", kv.Key, e2.ToString() ) );
                                }
                            }
                            p.SetTitle( string.Empty );
                        
                            // 更新されたvxpを保存
                            p.SetMessage( ProgressWaitDialog.getMessage(ProgressWaitDialog.MessageType.FileWriting) );
                            p.SetMessage2( Resources.UiConnectWait_Lbl002 );
                            // The updated project is written to the vx3Path captured earlier. In
                            // this method that save happens only on the delete path.
                            ApplicationContext.saveVx3SubFunc( string.Empty, vx3Path, true );
                            // After saving, when either flag is clear and no current file path is
                            // set, both documents are flagged modified again, so later save
                            // prompts still appear.
                            if( XDocMan.Instance.IsModified == false || VXT.Ins.IsModified == false ){
                                if( string.IsNullOrEmpty( PathManager.Instance.Vx3FilePath ) ){
                                    XDocMan.Instance.IsModified = true;
                                    VXT.Ins.IsModified          = true;
                                }
                            }
                        }
                        return true;
                    } );
                    prog.Owner    = Window.GetWindow( ApplicationContext.Instance.MainWindow );
                    try{
                        // Mismatch checking is blocked while the project is rewritten and released
                        // in the finally block, even if the dialog throws.
                        MissmatchChecker.Instance.CheckBlock();
                        prog.ShowDialog();
                    }finally{
                        MissmatchChecker.Instance.CheckRelease( true );
                    }
                }
            }
        }
        #endregion Public Function

        #region private function
        /// <summary>
        /// 常設定へ系統追加
        /// </summary>
        /// <param name="id">追加時の系統ID</param>
        /// <returns>フラグ</returns>
        /// <remarks>
        /// idで指定した系統に、常設定(システムプリセット)のデータ
        /// グループ情報を追加する。
        /// </remarks>
        bool AddNewSystem( ushort id )
        {
            // Network settings come from unit 0 of the current document. Without that unit,
            // nothing is added and false is returned.
            var unit0       = XDocMan.Instance.XVX3000Unit( "0" );
            if( unit0 == null ){
                // ここに来ない
                return false;
            }
            var newSystem       = VXP.Ins.aSystem( id );
            // A null entry from aSystem also returns false, with nothing changed.
            if( newSystem == null ){
                return false;
            }
            // The control IP, subnet and default gateway of unit 0 are converted to integers and
            // linked to the new entry. A missing attribute is passed to IpToUint as null.
            newSystem.IpLink(
                DataClass.Utility.IpToUint( unit0.Attribute( "ControlIp" )?.Value ),
                DataClass.Utility.IpToUint( unit0.Attribute( "Subnet" )?.Value ),
                DataClass.Utility.IpToUint( unit0.Attribute( "DefaultGateWay" )?.Value )
            );
            // The new system takes the general-fault role only when no system holds it yet and the
            // current document has failure detection enabled.
            if( VXP.Ins.OnlyGeneralFault == VXP.NoID ){
                if( XDocMan.Instance.XFailure()?.Attribute( "DetectEnable" )?.Value == AppConst.Use ){
                    // 総合故障検出のSetは読込時に行ったため、vxpには記録されていない
                    VXP.Ins.OnlyGeneralFault = id;
                }
            }

            // 複合システムをVXD有りで保持し続けない
            newSystem.ClearVXD();
            // The previously current system drops its cached data before CurrentSystemID moves to
            // id, because the old value is needed to find it.
            VXP.Ins.Systems[this.CurrentSystemID]?.ClearVXD();
            // 新規追加として開く
            this.CurrentSystemID               = id;
            // The new system becomes the project's Recent entry, the project is marked modified
            // and the current-file path is cleared. The list and both bound properties are then
            // refreshed.
            VXP.Ins.aSystemPreset().Recent     = this.CurrentSystemID;
            VXP.Ins.IsModified                 = true;
            PathManager.Instance.Vx3FilePath    = string.Empty;
            reconstructSystems();
            RaisePropertyChanged( "Systems" );
            RaisePropertyChanged( "IsSystemExtension" );
            return true;
        }

        /// <summary>
        /// システムIDの割り当て
        /// </summary>
        /// <param name="id">希望ID</param>
        /// <returns>割り当てIDを返す。割り当て不可ならNoID</returns>
        static ushort allocateID( ushort id )
        {
            // Both callers pass NoID, so the result comes from GetUnusedSystemID, and they treat
            // NoID as meaning no ID is free. A requested id is kept only when it is already a key
            // in Systems.
            if( id == VXP.NoID || VXP.Ins.Systems.ContainsKey( id ) == false ){
                return VXP.Ins.GetUnusedSystemID();
            }
            return id;
        }

        /// <summary>
        /// システムデータエントリの構築
        /// </summary>
        void reconstructSystems()
        {
            // Existing rows are reused by ID, so their IsLoadFailed state and any bindings survive
            // the rebuild, and IDs seen for the first time get a new SystemData. For example, with
            // old rows 1 and 3 and project systems 1, 2 and 3, rows 1 and 3 are kept and row 2 is
            // new.
            var oldSystems  = this.Systems_?.ToMap( x => x.ID );
            if( oldSystems == null ){
                oldSystems  = new Map<ushort, SystemData>();
            }
            this.Systems_       = new ObservableCollection<SystemData>( VXP.Ins.Systems.Values.OrderBy( x => x.ID ).Select( x => oldSystems[x.ID] ?? new SystemData( x.ID ) ) );
            // After the rows are built, every system's cached data is cleared with the true
            // argument. Rows that later read Name or IsDetectFailure while a system is unloaded
            // start its delayed load.
            foreach( var sys in VXP.Ins.Systems.Values ){
                // 拡張有りの場合は最新をロードするように切替
                sys.ClearVXD( true );
            }
        }

        /// <summary>
        /// 表示を更新
        /// </summary>
        private void refresh()
        {
            // Drops the cached data of the previously current system, adopts the project's
            // RecentID, rebuilds the rows and notifies both bound properties.
            VXP.Ins.Systems[this.CurrentSystemID]?.ClearVXD();
            CurrentSystemID     = VXP.Ins.RecentID;
            reconstructSystems();
            RaisePropertyChanged( "IsSystemExtension" );
            RaisePropertyChanged( "Systems" );
        }
        #endregion private function

        #region DataSourceBase

        /// <summary>
        /// Propertyが変更された場合の処理
        /// </summary>
        /// <param name="sender">変更元</param>
        /// <param name="e">変更情報</param>
        /// <param name="ownerIsVisible">ビュー可視状態フラグ</param>
        protected override void notifyPropertyChanged( object sender, PropertyChangedEventArgs e, bool ownerIsVisible )
        {
            // Changes are handled only while the view is visible; a hidden view catches up through
            // notifyToVisible when shown. Only notifications from the application context or the
            // resource service trigger a refresh, and other senders are ignored.
            if( ownerIsVisible ){
                ApplicationContext app             = sender as ApplicationContext;
                if( app != null){
                    // 他のビューで行った(全体システム構築系の)設定変更内容を反映
                    refresh();
                }else{
                    // Textなど他のDataSourceから変更された場合
                    var res         = sender as ResourceServiceLib.ResourceService;
                    if( res != null ){
                        // 他言語対応での変更内容を反映
                        refresh();
                    }
                }
            }
        }

        /// <summary>
        /// 可視状態へ変更の場合の処理
        /// </summary>
        protected override void notifyToVisible( object sender, DependencyPropertyChangedEventArgs e )
        {
            // 他のビューで行った(全体システム構築系の)設定変更内容を反映
            refresh();
        }
        #endregion

        #region IDisposable implement

        /// <summary>
        /// Dispose()パターン
        /// </summary>
        /// <param name="disposing">disposingがtrueの場合は開放処理を実行</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing ){
                // A new delegate for the same handler and target compares equal, so this removes
                // the one added in the constructor.
                this.owner_.IsVisibleChanged -= new DependencyPropertyChangedEventHandler( IsVisibleChanged );
            }
            base.Dispose( disposing );
        }
        #endregion

        #region システムデータ定義クラス
        /// <summary>
        /// システムデータ情報
        /// </summary>
        public class SystemData : INotifyPropertyChanged
        {
            #region プロパティ
            /// <summary>
            /// システムID
            /// </summary>
            public ushort ID{ get; }

            /// <summary>
            /// 本システムか否か
            /// </summary>
            public bool IsOn
            {
                // The row whose ID equals the project's Recent ID is on. With no SystemPreset, no
                // row is on.
                get{ return VXP.Ins.SystemPreset?.Recent == this.ID; }
                set{
                    // Only switching a row on does anything. Writes of false, or of the current
                    // state, are ignored, so turning a row off has no direct effect.
                    if( value == false || value == this.IsOn ){
                        return;
                    }
                    using( new WaitCursor() ){
                        MediaPlayer.Man.MediaPlayerStop( true );
                    }
                    // An ID no longer in the project makes the setter return without changes.
                    var sys         = VXP.Ins.Systems[this.ID];
                    if( sys == null ){
                        return;
                    }
                    // 常設定上書き確認
                    var writableExist   = File.Exists( PathManager.Instance.Vx3FilePath ) && File.Exists( VXP.Ins.VxpPath );
                    if( writableExist == false ||
                        XDocMan.Instance.IsModified ||
                        VXT.Ins.IsModified
                    ){
                        // This is the same save prompt as DoNewSystem. On Cancel or a failed save,
                        // IsOn is re-raised later through the dispatcher, so the bound control,
                        // which has already flipped, reads the unchanged Recent ID again.
                        var result      = MessageBox.Show( Resources.MsgSaveConfirmation, ApplicationContext.Instance.ApplicationName, writableExist ? MessageBoxButton.YesNoCancel : MessageBoxButton.OKCancel, MessageBoxImage.Question );
                        switch( result ){
                        case MessageBoxResult.OK:
                        case MessageBoxResult.Yes:
                            if( ApplicationContext.Instance.SaveVx3( false, false ) == false ){
                                Application.Current.Dispatcher.BeginInvoke( new Action( () =>
                                    this.RaisePropertyChanged( "IsOn" )
                                ) );
                                return;
                            }
                            break;
                        case MessageBoxResult.Cancel:
                            Application.Current.Dispatcher.BeginInvoke( new Action( () =>
                                this.RaisePropertyChanged( "IsOn" )
                            ) );
                            return;
                        }
                    }


                    try{
                        // なるべく必要なVXTの読込は１度で済ませたい
                        var prog          = new Progress<bool>( ProgressWaitDialog.MessageType.FileReading, () =>
                        {
                        	// The file is read under the progress dialog with raised thread
                        	// priority, which is restored in finally.
                        	var prior         = System.Threading.Thread.CurrentThread.Priority;
                        	try{
                        	System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.AboveNormal;
                            // VXT/VXDはグローバル領域の変更を行うため、同時読み放し禁止
                            if( ApplicationContext.Instance.OpenVxd( sys.VxdPath, true, true, false ) == false ){
                                return false;
                            }
                            // If the opened document's SystemPreset does not already have
                            // OtherSystemControl set to Use, it is set, and XDocMan is marked
                            // modified.
                            var preset        = XDocMan.Instance.XSystemPreset();
                            if( preset != null ){
                                if( preset.Attribute( "OtherSystemControl" )?.Value != AppConst.Use ){
                                    preset.SetAttributeValue( "OtherSystemControl", AppConst.Use );
                                    XDocMan.Instance.IsModified = true;
                                }
                            }
                            // バックアップファイルでないので、s/o系統管理は行わない(旧方式)
                            PathManager.Instance.Vx3FilePath   = sys.VxdPath;
	                        return true;
	                        }finally{
                        	System.Threading.Thread.CurrentThread.Priority = prior;
                        	}
                        } );
                        prog.Owner      = Window.GetWindow( ApplicationContext.Instance.MainWindow );
                        prog.ShowDialog();
                        // On failure Recent is unchanged, so re-raising IsOn reverts the control.
                        // An exception from the loader is also shown with its message.
                        if( prog.Error != null || prog.Result == false ){
                            Application.Current.Dispatcher.BeginInvoke( new Action( () =>
                                this.RaisePropertyChanged( "IsOn" )
                            ) );
                            if( prog.Error != null ){
                                MessageBox.Show( Resources.MsgFileReadError + "\n\n" + prog.Error.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error );
                            }
                            return;
                        }

                        // Recent points at this ID only after a successful load. The row's cached
                        // data is cleared because the on row reads from XDocMan, and the
                        // load-failure flag is reset and announced.
                        VXP.Ins.aSystemPreset().Recent  = this.ID;
                        sys.ClearVXD();
                        this.IsLoadFailed               = false;
                        RaisePropertyChanged( "IsLoadFailed" );
                        RaisePropertyChanged( "IsOn" );
                        ApplicationContext.Instance.RaisePropertyReseted(); ;
                        ApplicationContext.Instance.UpdateMainWindowTitle();
                    }catch( Exception e ){
                        // Any other exception in this block is shown, and IsOn is re-raised so the
                        // control reverts.
                        MessageBox.Show( string.Format( "{0}\n\n{1}", Resources.MsgFileReadError, e.Message ), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error );
                        Application.Current.Dispatcher.BeginInvoke( new Action( () =>
                            this.RaisePropertyChanged( "IsOn" )
                        ) );
                    }
                }
            }

            /// <summary>
            /// システムの名称
            /// </summary>
            public string Name
            {
                get
                {
                    // This getter has side effects: it may start a background load or a delayed
                    // re-read, and it updates IsLoadFailed.
                    var isErr           = false;
                    string name         = null;
                    // The row that is on reads its name from the live document in XDocMan. Other
                    // rows use their own system's cached data.
                    if( IsOn ){
                        name            = XDocMan.Instance.XSystemPreset()?.Attribute( "Name" )?.Value;
                    }else{
                        var sys         = VXP.Ins.Systems[this.ID];
                        if( sys != null ){
                            switch( sys.IsVxd ){
                            // Still means nothing is loaded yet. A delayed load is started with a
                            // callback that re-raises Name on the UI thread, and placeholder text
                            // is shown meanwhile.
                            case df0002_System.VxdState.Still:
                                sys.VxdDelayLoad( ( df0002_System s ) =>
                                {
                                    // userload完了待ち
                                    Application.Current.Dispatcher.BeginInvoke( new Action( () =>
                                        this.RaisePropertyChanged( "Name" )
                                    ) );
                                } );
                                name        = Resources.UiCombine_VXDGetting;
                                break;
                            case df0002_System.VxdState.Loading:
                                // While a load is running, Name is re-raised after one second, so
                                // the binding polls once a second until the state changes.
                                Task.Run( async()=>
                                {
                                    await Task.Delay( 1000 );
                                    await Application.Current.Dispatcher.BeginInvoke( new Action( () =>
                                        this.RaisePropertyChanged( "Name" )
                                    ) );
                                } );
                                name        = Resources.UiCombine_VXDGetting;
                                break;
                            case df0002_System.VxdState.Loaded:
                                name        = sys.Vxd?.SystemPreset?.SystemName;
                                break;
                            // Any state other than Still, Loading or Loaded counts as a load
                            // failure and shows the error text.
                            default:
                                name        = Resources.UiCombine_VXDGettingError;
                                isErr       = true;
                                break;
                            }
                        }
                    }
                    // IsLoadFailed is updated and announced only when it actually changes. A null
                    // name is returned as an empty string.
                    if( isErr != this.IsLoadFailed ){
                        this.IsLoadFailed   = isErr;
                        RaisePropertyChanged( "IsLoadFailed" );
                    }
                    return name ?? string.Empty;
                }
            }

            /// <summary>
            /// 代表故障指定する系統か否か
            /// </summary>
            public bool IsGeneralFault
            {
                // Only one system can hold this role, because the project stores a single ID.
                get{ return ( VXP.Ins.OnlyGeneralFault == this.ID ); }
                // Setting false is ignored. Setting true moves the role here, marks the project
                // modified and notifies this row only.
                set{ if( value == true ){ VXP.Ins.OnlyGeneralFault = this.ID; VXP.Ins.IsModified = true; RaisePropertyChanged( "IsGeneralFault" ); }}
            }

            /// <summary>
            /// 故障検出機能有効か否か
            /// </summary>
            public bool IsDetectFailure
            {
                get
                {
                    // The open system reads its failure-detection setting from the live document.
                    if( IsOn ){
                        return ( XDocMan.Instance.XFailure()?.Attribute( "DetectEnable" )?.Value == AppConst.Use );
                    }
                    var sys             = VXP.Ins.Systems[this.ID];
                    if( sys != null ){
                        switch( sys.IsVxd ){
                        // While data is missing or loading, the getter returns false for now and
                        // re-raises itself once the load completes, or after one second.
                        case df0002_System.VxdState.Still:
                            sys.VxdDelayLoad( ( df0002_System s ) =>
                            {
                                // userload完了待ち
                                Application.Current.Dispatcher.BeginInvoke( new Action( ()=>this.RaisePropertyChanged( "IsDetectFailure" ) ) );
                            } );
                            break;
                        case df0002_System.VxdState.Loading:
                            Task.Run( async()=>
                            {
                                await Task.Delay( 1000 );
                                await Application.Current.Dispatcher.BeginInvoke( new Action( ()=>this.RaisePropertyChanged( "IsDetectFailure" ) ) );
                            } );
                            break;
                        case df0002_System.VxdState.Loaded:
                        case df0002_System.VxdState.Failed:
                            // Once data is loaded, the answer is the stored detection flag; a
                            // failed load counts as disabled. A system without detection cannot
                            // keep a general-fault setting, so it is reset to Unuse, the project
                            // is marked modified and IsGeneralFault is re-raised.
                            var detectEnable= ( sys.IsVxd == df0002_System.VxdState.Loaded && sys.Vxd?.SystemPreset?.Failure?.DetectEnable == DataClass.Use.Use );
                            if( ( detectEnable == false ) && ( sys.GeneralFault != Use.Unuse ) ){
                                sys.GeneralFault    = Use.Unuse;
                                VXP.Ins.IsModified      = true;
                                RaisePropertyChanged( "IsGeneralFault" );
                            }
                            return detectEnable;
                        }
                    }
                    // An ID missing from the project, or a state still being loaded, reads as
                    // disabled.
                    return false;
                }
            }

            /// <summary>
            /// 読込失敗か否か
            /// </summary>
            public bool IsLoadFailed{ get; set; } = false;
            #endregion プロパティ

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="id">システムID</param>
            public SystemData( ushort id )
            {
                this.ID     = id;
            }

            #region INotifyPropertyChanged インターフェース
            /// <summary>
            /// プロパティ変更通知
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            #endregion

            #region PropertyChanged関連

            /// <summary>
            /// データ通知
            /// </summary>
            /// <param name="property">プロパティ</param>
            public void RaisePropertyChanged( string property )
            {
                // Called by the properties above, sometimes from callbacks queued to the
                // dispatcher. With no subscriber, nothing happens.
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( property ) );
            }
            #endregion
        }
        #endregion
    }
}
