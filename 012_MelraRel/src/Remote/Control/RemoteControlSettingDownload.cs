/*
 * Downloads the settings from the remote-control unit "0" and opens the result as the current
 * document. execute first lets PrepareDownload deal with unsaved changes. FileDownload then
 * fetches the unit's data into a temporary vxp to learn whether the unit leads a combined system.
 * If the user agrees, every system in it is downloaded beside a chosen vxp file; otherwise one vxd
 * file is downloaded. Errors raised inside the progress dialogs are rethrown and reported in one
 * message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

using DataClass;

using MelraRel.Remote.Unit;
using MelraRel.Remote.Windows;

using RR = ResourceServiceLib.Properties.Resources;

namespace MelraRel.Remote.Control {
    public class RemoteControlSettingDownload : RemoteControlSettingBase {

        public void	execute( bool isAllDownload ) {

			Log.OperationLog.Write( "RemoteControlSettingDownload.execute. start.");

			// Any exception from preparation, download or opening is logged and shown to the user
			// instead of propagating.
			try {
				if( this.PrepareDownload(isAllDownload) == false) { return; }

                {
                    string          vxd_filename;
                    bool            isVxp;

                    // vxd_filename is either the temporary vxd or the vxp file the user chose, and
                    // isVxp tells which.
                    if( this.FileDownload( isAllDownload, out vxd_filename, out isVxp) == false) { return; }

                    //
                    PathManager.Instance.Vx3FilePath = string.Empty;

                    var p = new Progress<bool>( ProgressWaitDialog.MessageType.FileReading, () => {
                        return ApplicationContext.Instance.OpenVxp( vxd_filename, true, isVxp==false);
                    });
                    p.Owner = (Window)ApplicationContext.Instance.MainWindow;
                    p.ShowDialog();

                    // The file is opened inside the progress dialog, so a failure comes back
                    // through Error and is rethrown here for the catch below.
                    if (p.Error != null)
                    {
                        throw p.Error;
                    }

                    if( p.Result) {
                        // A single vxd download is always flagged as modified; a combined vxp is
                        // flagged only when OtherSystemControl had to be switched to Use.
                        if( isVxp == false) {
							XDocMan.Instance.IsModified = true;
						}
						else {
                            var	xsystem_preset = XDocMan.Instance.XSystemPreset();

                            if( xsystem_preset != null) {
                                if( xsystem_preset.Attribute("OtherSystemControl")?.Value != AppConst.Use) {
                                    xsystem_preset.SetAttributeValue( "OtherSystemControl", AppConst.Use);
                                    XDocMan.Instance.IsModified = true;
                                }
                            }
						}
					}
				}
			}
			catch( Exception ee) {
				Log.DetailLog.Write( "RemoteControlSettingDownload.execute: exception error.\n" + ee);

				MessageBox.Show(
					RR.Message_ErrorOccurred + "\n\n" + ee.Message,
					ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning
					);
			}

			Log.OperationLog.Write( "RemoteControlSettingDownload.execute. end.");
        }

        /// <summary>
        /// Returns false only when the user cancels or saving fails; with no unsaved changes, or on
        /// No, the download goes ahead without saving.
        /// </summary>
        private bool    PrepareDownload( bool isAllDownload) {

			// 作成中、変更保存処理.
			if( ApplicationContext.Instance.IsModified) {
				switch( MessageBox.Show(
					RR.MsgSaveConfirmation,
					ApplicationContext.Instance.ApplicationName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question)
				) {
				case MessageBoxResult.Yes: {
						bool result = ApplicationContext.Instance.SaveVx3( true, false);
						return result;
					}

				case MessageBoxResult.No:
					break;

				case MessageBoxResult.Cancel:
					return false;
				}
			}
            return true;
        }


        /// <summary>
        /// 装置情報の確認.
        /// </summary>
        private bool	FileDownload( bool isAllUpload, out string path, out bool isVxp) {
            // リモート設定.
		    {
                path = string.Empty;
                isVxp= false;

                // Only the unit with ID "0" is used; without it nothing is downloaded and false is
                // returned.
                var xremote_control = XDocMan.Instance.XVX3000Unit("0");// [0].
                if(	xremote_control == null) { return false; }

                //
                string temvxp = Path.Combine( PathManager.TempWorkFolder, "tempvxp.vxp");

			    // First pass: a single download into a temporary vxp, used only to read the system
			    // list.
			    RemoteUnit.DownloadInfo[] infos = {
					new RemoteUnit.DownloadInfo(
                        new RemoteUnit( RemoteUnitSetting.createRemoteUnit(xremote_control)),
                         null,
                         temvxp,
                         null
                    )
                };

                {
                    DataClass.vxp.df0002_System[]         systems = null;

                    // The old temp file is deleted first so a failed download cannot leave old
                    // systems to be read; systems stays null when the download or the load fails.
                    var checkProgress = new Progress<bool>( ProgressWaitDialog.MessageType.none, ( Progress<bool> p) => {
                        p.SetMessage(RR.UiCombine_Msg_CheckingSystemCombineInfo);

                        if( File.Exists( temvxp)) {
                            File.Delete( temvxp);
                        }

                        var result = remoteDownloadSetting( isAllUpload, infos, null);
                        if( result != RemoteConst.eRemoteResult.Success) { return false; }

                        //
                        using( var vxp_source = new VXP()) {
                            if( vxp_source.Load( temvxp) == SettingsBase.rcode.Succeeded) {
                                systems = vxp_source.Systems.Values.ToArray();
                            }
                        }
                        return true;
                    });
                    checkProgress.Owner = System.Windows.Window.GetWindow( (DependencyObject)ApplicationContext.Instance.MainWindow);
                    checkProgress.ShowDialog();

                    //
                    path = Path.Combine( PathManager.TempSystemDataFolder, PathManager.Vx3000DefName);

                    infos.First().Vxd = path;
                    infos.First().Vxp = null;
                    infos.First().Vxt = null;

                    // A failed check, an unreadable file or an empty system list all fall back to
                    // the single-unit download.
                    if( checkProgress.Error != null || checkProgress.Result == false || systems == null || systems.Length <= 0) {
                        // 複数システムではない.
                    }
                    else {
                        // 複数システム.
                        uint	ip		= DataClass.Utility.IpToUint( xremote_control.Attribute( "ControlIp")?.Value, 0);
                        uint	subnet	= DataClass.Utility.IpToUint( xremote_control.Attribute( "Subnet")?.Value, 0);
                        uint	gateway	= DataClass.Utility.IpToUint( xremote_control.Attribute( "DefaultGateWay")?.Value, 0);

                        if( systems.FirstOrDefault( x=>(x.LeaderIP==ip && x.LeaderSubnet==subnet && x.LeaderGateWay==gateway)) != null) {
                            switch( MessageBox.Show(
                                RR.Message_Download_CombinedSystem,
                                ApplicationContext.Instance.ApplicationName, MessageBoxButton.YesNoCancel, MessageBoxImage.Information)
                            ) {
                            // The Save As dialog starts in the folder of the current setting file,
                            // or with no folder when there is none; cancelling it aborts the
                            // download.
                            case MessageBoxResult.Yes: {						    
					            //-------------- Save As dlg表示.

                                // 初期ディレクトリを現在のVBDがあるディレクトリに.
                                path	= Path.Combine( string.IsNullOrEmpty( PcDataSetting.Instance.CurrentSettingPath) ? string.Empty : Path.GetDirectoryName( PcDataSetting.Instance.CurrentSettingPath), PathManager.Vx3000VxpDefName);
                                string	wsUrl = null;
                                bool result = ApplicationContext.SaveVxFileDialog( true, ref wsUrl, ref path);
                                if( result == false) { return false; }

                                // 各ファイルのダウンロード先を確定.
                                var destdir = Path.GetDirectoryName( path);
                                // One download per system in ID order, each addressed by its
                                // leader's IP, subnet and gateway and saving its vxd at the
                                // system's relative path under the chosen folder.
                                infos = systems
                                    .OrderBy( x=>x.ID)
                                    .Select(
                                        x => new RemoteUnit.DownloadInfo(
                                            new RemoteUnit(
                                                new RemoteUnitSetting(
                                                    "0", string.Empty, x.LeaderIP.ToBytesSplit(), x.LeaderSubnet.ToBytesSplit(), x.LeaderGateWay.ToBytesSplit(), string.Empty)
                                                {
                                                    DisplayName = RR.UiCombine_SystemNo + x.ID.ToString(),
                                                }
                                            ),
                                            Path.Combine( destdir, x.RlVxdPath),
                                            null, null)
                                    ).ToArray();

                                Directory.CreateDirectory( destdir);

                                // The checked vxp and its SumpDefExtension companion are copied to
                                // the chosen path, so the opened vxp sits beside the downloaded
                                // vxd files.
                                PathManager.FileCopy( temvxp, path, true, false, true);
                                PathManager.FileCopy( Path.ChangeExtension(temvxp, PathManager.SumpDefExtension), Path.ChangeExtension(path, PathManager.SumpDefExtension), true, false, true);
                                isVxp = true;
                                        } break;

                                // No keeps the single vxd download; Cancel aborts the whole
                                // download.
                                case MessageBoxResult.No: break;
                                case MessageBoxResult.Cancel: return false;
                            }
                        }
                    }

				    // Second pass: the worker downloads every entry of infos, with the list of
				    // their units handed to the dialog.
				    ProgressWaitWorker<RemoteConst.eRemoteResult> p2 = new ProgressWaitWorker<RemoteConst.eRemoteResult>(
                        infos.Select(x => x.Unit).ToList(), ProgressWaitWorkerDialog.MessageType.ready,
                        (p) => {
                            return remoteDownloadSetting( isAllUpload, infos, p);
                        }, 10
                        );

                    //
                    p2.Owner = (Window)ApplicationContext.Instance.MainWindow;
                    // The dialog does not close by itself when the work ends.
                    p2.AutoClose = false;
                    p2.ShowDialog();

                    if (p2.Error != null)
                    {
                        // Rethrown so execute reports it; otherwise only full success counts as a
                        // completed download.
                        throw p2.Error;
                    }

                    //
                    return ( p2.Result == RemoteConst.eRemoteResult.Success);
                }
            }
        }
	}
}
