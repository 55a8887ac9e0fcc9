/*
 * Uploads the editor's setting files to the remote units, either once for an individual setting or
 * once per system when combined settings are loaded. execute first calls PrepareUpload to confirm
 * with the user and save where needed. For combined settings it then links IP settings and writes
 * VXP to a temporary file. For each system it loads that system's VX3 and VXT, rejects timer
 * mismatches, builds one UploadInfo per unit and runs VersonCheck and FileUppload.
 * VXP.Ins.DummyRecentID is set only while a system's files load, and
 * ApplicationContext.Instance.AuthPassword is reused by every system until an authentication
 * failure clears it.
 */
using DataClass;
using DataClass.vxp;
using Microsoft.Win32;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MelraRel.Remote.Unit;
using MelraRel.Remote.Windows;
using MelraRel.SettingPage.InvalidSetting;
using RemoteWinConst = MelraRel.Remote.Windows.RemoteConst;

namespace MelraRel.Remote.Control
{
    /// <summary>
    /// RemoteControl設定アップロード処理を提供します。
    /// </summary>
    public class RemoteControlSettingUpload : RemoteControlSettingBase
    {
        /// <summary>
        /// Bit flags: each bit picks one file for every UploadInfo, and a cleared bit passes null
        /// for that file. ALL is 7, all three bits.
        /// </summary>
        public enum UploadFile
        {
            /// <summary>VXDデータ</summary>
            VXD = 1 << 0,
            /// <summary>VXPデータ</summary>
            VXP = 1 << 1,
            /// <summary>VXTデータ</summary>
            VXT = 1 << 2,

            /// <summary>全データ</summary>
            ALL = VXD | VXP | VXT,
        }

        /// <summary>バージョンチェット情報</summary>
        private class FwVerCheck
        {
            /// <summary>
            /// Tells the check entries apart; VersonCheck and execute never read it.
            /// </summary>
            public uint ID;
            /// <summary>
            /// VersonCheck fails a unit whose reported firmware value is below this number.
            /// </summary>
            public uint ProtocolVer;
            /// <summary>
            /// Read only by execute, to format the required version shown to the user when the
            /// check fails.
            /// </summary>
            public uint FwVer;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public FwVerCheck(uint id, uint protocol, uint fw)
            {
                ID = id;
                ProtocolVer = protocol;
                FwVer = fw;
            }

            /// <summary>
            /// VX-40/付加ユニット用
            /// </summary>
            public static FwVerCheck Vx40units { get { return new FwVerCheck(0, PcDataSetting.Instance.FwVx40ProtocolVersionValue, 0x020A0000/*2.10.0.0*/); } }

            /// <summary>
            /// 設定統合用
            /// </summary>
            public static FwVerCheck CombineSystem { get { return new FwVerCheck(1, 0x00010005, uint.MaxValue); } }
        }

        /// <summary>
        /// 設定アップロード処理を実行します。
        /// </summary>
        public void execute(bool isAllUpload, UploadFile target = UploadFile.ALL)
        {
            // The matching end entry is written only when control reaches the end of the method;
            // the early returns inside the outer try skip it.
            Log.OperationLog.Write("設定アップロード処理開始");

            try
            {
                // アップロードに必要なデータを準備
                if (PrepareUpload(isAllUpload, target) == false)
                {
                    // PrepareUpload returns false when the user cancels a prompt or the save
                    // fails; it shows no error here and nothing is uploaded.
                    return;
                }

                // The order of this list is the upload order, and each entry gets its own
                // confirmation after the first.
                List<df0002_System> systems = new List<df0002_System>();
                // A null RecentSystem selects the individual-setting path below, where the list
                // holds one null entry.
                df0002_System me = VXP.Ins.RecentSystem;
                // Stays null for individual settings, so no unit receives a VXP file even when
                // target includes VXP.
                string vxp = null;

                if (me != null)
                {
                    // 統合設定の場合

                    // 自分が選択中のシステムを最初に配置
                    systems.Add(me);
                    // 後はIDでソートして配置(自分は除く)
                    systems.AddRange(VXP.Ins.Systems.Values.Where(x => x != me).OrderBy(x => x.ID));

                    // 設定IPリンク処理
                    vxp = PathManager.TempVxpPath;
                    // The lambda runs behind a wait dialog; its return value is read as Result and
                    // a thrown exception as Error.
                    Progress<bool> progress = new Progress<bool>(ProgressWaitDialog.MessageType.none, (p) =>
                    {
                        p.SetMessage(Resources.UiCombine_Msg_CheckingIpInfo);

                        bool isModify = false;

                        foreach (var sys in systems)
                        {
                            // The compound OR makes IpLink run for every system, even after an
                            // earlier one has already reported a change.
                            isModify |= sys.IpLink();
                        }

                        if (isModify)
                        {
                            VXP.Ins.IsModified = true;
                            // The linked data is saved to the temporary path that is then passed
                            // to every unit as its VXP file, so a failed save must stop the
                            // upload.
                            if (VXP.Ins.Save(vxp, VXP.Ins.VxpPath) != SettingsBase.rcode.Succeeded)
                            {
                                return false;
                            }
                        }
                        return true;
                    });
                    progress.Owner = Window.GetWindow(ApplicationContext.Instance.MainWindow);
                    progress.ShowDialog();

                    // 設定IPリンク処理で発生したエラー処理
                    if (progress.Error != null || progress.Result == false)
                    {
                        // An exception and a false result (failed save) both end the whole upload
                        // here, before any system is processed.
                        string message = Resources.UiCombine_Msg_CheckingIpInfoError;
                        if (progress.Error != null)
                        {
                            message += "\n\n" + progress.Error;
                        }
                        Log.DetailLog.Write("RemoteControlSettingUpload.execute: IP link error.\n" + progress.Error);
                        MessageBox.Show(message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    // 個別設定の場合

                    // 変換していないデータなのでnullを設定
                    systems.Add(null);
                    // 個別設定の場合はセットしない
                    vxp = null;
                }

                // VX4-0/VX3の2重アップロード確認メッセージ
                bool isFirst = false;

                // VX2の場合はシステム毎に設定ファイルを書き込みを行う
                // VX4-0/VX3の場合はsystemsは1件のみ
                foreach (df0002_System system in systems)
                {
                    // VX4-0の2重処理の先頭場合以外の場合
                    if (isFirst)
                    {
                        // VX4-0の場合、確認メッセージを表示
                        String msg = Resources.Message_Upload_CombinedSystem;
                        // With remote access enabled, a different confirmation text is shown.
                        if (PcDataSetting.Instance.RemoteEnable)
                        {
                            msg = Resources.Message_Upload_CombinedSystem_Remote;
                        }
                        // The prompt appears before the second and each later system; any answer
                        // but Yes stops the remaining systems, and systems already uploaded stay
                        // uploaded.
                        if (MessageBox.Show(msg, ApplicationContext.Instance.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
                        {
                            // アップロードを取りやめる
                            break;
                        }
                    }
                    // VX4-0の2重処理の先頭以降に設定
                    isFirst = true;

                    // Declared outside the try so the finally can disconnect the units; it stays
                    // null when a system is skipped before the list is built.
                    RemoteUnit.UploadInfo[] uploader = null;

                    try
                    {
                        // Stays empty for individual settings; it becomes the dialog title and is
                        // added to the mismatch warning.
                        string title = string.Empty;

                        string vxd;
                        XDocMan xdoc;
                        string vxt;
                        VXT vxtins;
                        // Stays null unless the VX3 data was changed and saved again below; it
                        // then holds the message directory of the system's original VXD path.
                        string message = null;

                        if (system == null)
                        {
                            // 個別設定の場合
                            vxd = Path.Combine(PathManager.TempSystemDataFolder, Path.GetFileName(PathManager.Instance.Vx3FilePath));
                            // Individual settings upload the copies in the temporary system data
                            // folder, which PrepareUpload checks and saves, together with the
                            // shared XDocMan and VXT instances.
                            xdoc = XDocMan.Instance;
                            vxt = Path.ChangeExtension(vxd, PathManager.Vx3000VxtDefExtension);
                            vxtins = VXT.Ins;
                        }
                        else
                        {
                            // 統合設定の場合
                            try
                            {
                                title = Resources.UiCombine_SystemNo + system.ID;
                                // The finally below resets this to NoID, even when the system is
                                // skipped with continue or an exception leaves the block.
                                VXP.Ins.DummyRecentID = system.ID;
                                vxd = system.VxdPath;
                                // A separate XDocMan per system keeps XDocMan.Instance out of the
                                // loading.
                                xdoc = new XDocMan();
                                vxt = Path.ChangeExtension(vxd, PathManager.Vx3000VxtDefExtension);

                                // The VXT object is disposed when this block ends; after that only
                                // the path vxt is used.
                                using (var t = vxtins = new VXT())
                                {
                                    Progress<Tuple<bool, string>> progress = new Progress<Tuple<bool, string>>(ProgressWaitDialog.MessageType.FileReading, (p) =>
                                    {
                                        p.SetTitle(title);

                                        // VX3ファイルを読み込みます。
                                        uint crc = xdoc.Load(vxd, false, false);
                                        // VXTファイルを読み込みます。
                                        if (vxtins.Load(vxt) != SettingsBase.rcode.Succeeded)
                                        {
                                            // The exception comes back as progress.Error and leads
                                            // to the file-read error message, and the system is
                                            // skipped.
                                            throw new ApplicationException(Resources.MsgInvalidData);
                                        }

                                        // VX4-0通信設定が存在しない、またはチェックサムが一致しない場合
                                        if (vxtins.Vx3000SystemConfig == null || vxtins.Vx3000SystemConfig.Checksum != crc)
                                        {
                                            // Example: Load returns crc X while the VXT stores Y;
                                            // the VXT is reset and marked modified, so the step
                                            // below stores X, or the crc of a re-saved VX3.
                                            vxtins.Initialize();
                                            vxtins.IsModified = true;
                                        }

                                        p.SetMessage(Resources.UiCombine_Msg_CheckingInvalidSettings);

                                        // 不整合データのチェック内容の再確認
                                        InvalidSetting item = MismatchWindow.DataSource.GetCheckList(xdoc, VXP.Ins, vxtins)
                                            .Where(x => (x.Type & (InvalidType.TIMER)) != 0)
                                            .FirstOrDefault(x => x.Check(
                                                true,
                                                InvalidType.TIMER,
                                                InvalidSetting.eErrorLevel.Normal | InvalidSetting.eErrorLevel.AboveNormal | InvalidSetting.eErrorLevel.Highest | InvalidSetting.eErrorLevel.Upload,
                                                true));
                                        // エラー情報が存在する場合
                                        if (item != null)
                                        {
                                            // A false result is a warning, not an error: the
                                            // mismatch is shown and the loop moves to the next
                                            // system.
                                            return new Tuple<bool, string>(false, item.Description);
                                        }

                                        // VX3情報を更新した場合
                                        if (xdoc.IsModified)
                                        {
                                            // Redirects the upload to a new temp file, so
                                            // system.VxdPath on disk keeps its previous content.
                                            vxd = Path.GetTempFileName();   // Zipの要因になるので、uploader.aaa.vx3形式にはしない
                                            // Save returns the checksum of the written file, which
                                            // replaces the one from Load so that the VXT saved
                                            // below matches the uploaded VX3.
                                            crc = xdoc.Save(vxd, false, true);
                                            // Message files come from the folder that belongs to
                                            // the original VXD path, not the temp file.
                                            message = PathManager.GetMessageDirPath(system.VxdPath, false);
                                        }

                                        // VX4-0通信設定を更新した場合
                                        if (vxtins.IsModified)
                                        {
                                            // Must follow the VX3 save above so the stored
                                            // checksum belongs to the file actually uploaded.
                                            vxtins.aSystemConfig().Checksum = crc;
                                            vxtins.Save(vxt);
                                        }
                                        return new Tuple<bool, string>(true, String.Empty);
                                    });
                                    progress.Owner = Window.GetWindow(ApplicationContext.Instance.MainWindow);
                                    progress.ShowDialog();
                                    // Error is checked first because no Result is produced when
                                    // the lambda threw.
                                    if (progress.Error != null)
                                    {
                                        Log.DetailLog.Write(String.Format("RemoteControlSettingUpload.execute: open error.[{0}]\n", system.ID) + progress.Error);
                                        MessageBox.Show(Resources.MsgFileReadError + "\n\n" + progress.Error.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
                                        // The finally blocks still run: DummyRecentID is reset,
                                        // and uploader is still null, so nothing is disconnected.
                                        continue;
                                    }
                                    else if (!progress.Result.Item1)
                                    {
                                        Log.DetailLog.Write(String.Format("RemoteControlSettingUpload.execute: missmatch error.[{0}]\n", system.ID) + progress.Result.Item2);
                                        MessageBox.Show(Resources.Message_Upload_Fail_SettingMismatch + "\n\n" + title + "\n" + progress.Result.Item2, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                        continue;
                                    }
                                }
                            }
                            finally
                            {
                                // アップロードワーカーで使う
                                VXP.Ins.DummyRecentID = VXP.NoID;
                            }
                        }

                        // ユニットのリストを生成した一致リストを作成
                        uploader = xdoc.XVX3000Unit()
                            .Select(x => new RemoteUnit(RemoteUnitSetting.createRemoteUnit(x)))
                            .Where(x => x != null)
                            .OrderBy(x => XDocMan.StringToInt(x.RemoteUnitSetting.Id, int.MaxValue))
                            .Select(x => new RemoteUnit.UploadInfo(x,
                                target.HasFlag(UploadFile.VXD) ? vxd : null,
                                target.HasFlag(UploadFile.VXP) ? vxp : null,
                                target.HasFlag(UploadFile.VXT) ? vxt : null,
                                message))
                            .ToArray();

                        // バージョンチェック対象機器情報
                        List<FwVerCheck> vc = new List<FwVerCheck>(2);

                        // 付加ユニットが存在する場合
                        if (uploader.Any(x => XDocMan.StringToInt(x.Unit.RemoteUnitSetting.Id, -1) >= 32))
                        {
                            // VX-40/付加ユニット用のFWバージョンの確認を行う
                            vc.Add(FwVerCheck.Vx40units);
                        }

                        // Units are first ordered by Id as an integer, with Ids that do not parse
                        // placed last. vc holds Vx40units only when some unit Id parses to 32 or
                        // more; Ids that do not parse become -1 and are not counted. With an empty
                        // vc, VersonCheck returns true, so vc.Max below is never reached on an
                        // empty list.
                        if (!VersonCheck(uploader, vc))
                        {
                            // Example with FwVer 0x020A0000: the bytes 00 00 0A 02 lose their
                            // leading zeros, become 0A 02 and are reversed to 02 0A, giving the
                            // UiCombine_Version text followed by ".2.10".
                            string fwver = BitConverter.GetBytes(vc.Max(x => x.FwVer))
                                .SkipWhile(x => x == 0)
                                .Reverse()
                                .Aggregate(Resources.UiCombine_Version, (x, y) => x + "." + y);

                            // system is null for individual settings, so the logged ID is empty.
                            Log.DetailLog.Write(string.Format("RemoteControlSettingUpload.execute: FW not supported. ID=[{0}]. FW-Require=[{1}]", system?.ID, fwver));

                            MessageBox.Show(
                                string.Format(Resources.Message_Upload_FwUnsupported, fwver),
                                ApplicationContext.Instance.ApplicationName,
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            // Skips only this system; its units are disconnected in the finally.
                            continue;
                        }

                        // False means the password prompt was cancelled or the result was not
                        // Success; an exception from the worker goes to the catch below, is
                        // logged, and shows no message.
                        if (!FileUppload(uploader, isAllUpload, title))
                        {
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        // システム単位エラーの場合はログを出力し処理を継続する
                        Log.DetailLog.Write(String.Format("RemoteControlSettingUpload.execute: exception error.[{0}]\n", system?.ID) + e);
                        // 画面表示なし
                        continue;
                    }
                    finally
                    {
                        // リモートユニットからの切断確認
                        if (uploader != null)
                        {
                            // Every unit is disconnected after each system, whether its upload
                            // succeeded or failed.
                            foreach (var ii in uploader)
                            {
                                // The null-conditional lets the loop pass over null entries
                                // without throwing.
                                ii?.Unit.disconnect();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // 制御から戻ってきたユーザーに失敗を伝播する。(画面は表示されていないかもしれない)
                Log.DetailLog.Write("RemoteControlSettingUpload.execute: exception error.\n" + e);

                // Reached for exceptions outside the per-system block, such as from PrepareUpload
                // or the IP link step; those stop the whole upload.
                MessageBox.Show(
                    Resources.Message_ErrorOccurred + "\n\n" + e.Message,
                    ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            Log.OperationLog.Write("設定アップロード処理終了");
        }

        /// <summary>
        /// アップロードに必要なデータを準備します。
        /// </summary>
        private bool PrepareUpload(bool isAllUpload, UploadFile target)
        {
            // VXTのみの場合はオンライン書込み確認メッセージは表示しない
            if (target != UploadFile.VXT && MessageBox.Show(
                Resources.Message_NetworkWriting1CfOnlineWriteStart,
                ApplicationContext.Instance.ApplicationName,
                MessageBoxButton.OKCancel,
                MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                // When target is exactly VXT this prompt is skipped; any other combination, such
                // as VXD|VXT, still asks.
                return false;
            }

            // 全体書込の場合は不正シラブルを修正
            if (isAllUpload)
            {
                // Passes the ID attribute of each syllable element, or null where the attribute is
                // missing; a true result means something was corrected.
                if (XDocMan.Instance.Sound.CorrectInvalidSyllable(XDocMan.Instance.XSyllableData().Select(x => x.Attribute("ID")?.Value)))
                {
                    // 1シラブルでも不正があって修正を行ったのなら保存する
                    XDocMan.Instance.IsModified = true;
                }
            }

            // 変更状態から保存が必要かを確認する
            bool saveRequired = ApplicationContext.Instance.IsModified == true ||
                !File.Exists(PathManager.Instance.Vx3FilePath) ||
                !File.Exists(Path.ChangeExtension(PathManager.Instance.Vx3FilePath, PathManager.Vx3000VxtDefExtension));

            // サムファイルの存在確認
            if (!saveRequired)
            {
                // These are the temporary copies that execute uploads for individual settings, so
                // their derived files must exist and be current.
                String uploadVx3 = Path.Combine(PathManager.TempSystemDataFolder, Path.GetFileName(PathManager.Instance.Vx3FilePath));
                String uploadVxt = Path.ChangeExtension(uploadVx3, PathManager.Vx3000VxtDefExtension);

                // A save is needed when any of these holds: a sum file for VX3 or VXT is missing,
                // the message sum file is missing (checked only for a full upload), the VX3 copy
                // is not binary, or the VXT copy is not in a supported format.
                saveRequired = !File.Exists(Path.ChangeExtension(uploadVx3, PathManager.SumDefExtension)) ||
                    !File.Exists(Path.ChangeExtension(uploadVxt, PathManager.SumtDefExtension)) ||
                    isAllUpload && !File.Exists(Path.Combine(PathManager.GetMessageDirPath(uploadVx3, false), PathManager.MessageSumFileName)) ||
                    !XDocMan.IsBinaryFile(uploadVx3) || // バイナリ形式でVX3ファイルを保存していない場合
                    !VXT.Ins.IsSupported(uploadVxt);    // サポートされている形式のVXTファイルが保存されていない場合
            }

            // 変更点が存在する場合
            if (saveRequired)
            {
                // オンライン書込み確認メッセージ
                if (MessageBox.Show(
                    Resources.Message_NetworkWriting2Saved,
                    ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question) != MessageBoxResult.OK || !ApplicationContext.Instance.SaveVx3(true, false))
                {
                    // The OR short-circuits, so SaveVx3 runs only after OK; a cancel or a failed
                    // save both stop the upload.
                    return false;
                }
            }

            // Also reached with no save at all, when nothing changed and every derived file is
            // present.
            return true;
        }

        /// <summary>
        /// Returns true only when no unit that was reached reports a firmware value below any
        /// ProtocolVer; a thrown exception or a failed unit gives false.
        /// </summary>
        private bool VersonCheck(RemoteUnit.UploadInfo[] infos, IEnumerable<FwVerCheck> check)
        {
            // With no entries there is nothing to check, so no unit is connected.
            if (check.Count() == 0)
            {
                return true;
            }

            Progress<bool> progress = new Progress<bool>(ProgressWaitDialog.MessageType.PcInternalExecute, (p) =>
            {
                Log.DetailLog.Write("RemoteControlSettingUpload.VersonCheck start.");

                Semaphore sem = null;
                CountdownEvent cde = null;

                try
                {
                    // The semaphore limits concurrent connections to MaxConnection; the countdown
                    // needs one Signal per unit before Wait returns.
                    int max = PcDataSetting.Instance.MaxConnection;
                    sem = new Semaphore(max, max);
                    cde = new CountdownEvent(infos.Length);

                    p.SetMessage(Resources.Message_NetworkWriting_CheckFWVersion);

                    bool result = true;

                    foreach (var info in infos)
                    {
                        // One task per unit, with the unit passed as the task state rather than
                        // captured.
                        Task.Factory.StartNew((param) =>
                        {
                            try
                            {
                                RemoteUnit unit = param as RemoteUnit;
                                sem.WaitOne();

                                // After one unit fails, the remaining tasks skip connecting; a
                                // unit whose connect does not return true leaves result unchanged.
                                if (result && unit?.connect(null, false) == true)
                                {
                                    uint ver = unit.SocketMng.FwVerValue;

                                    Trace.WriteLine(string.Format("★FwVersion:[{0}][{1}]=[{2:X8}]", unit.RemoteUnitSetting.Id, unit.IpAddress, ver));

                                    // Unsigned comparison: the unit fails when its value is below
                                    // the ProtocolVer of any entry.
                                    if (check.Any(c => ver < c.ProtocolVer))
                                    {
                                        result = false;
                                        Log.DetailLog.Write(string.Format("RemoteControlSettingUpload.VersonCheck. Fw version error. Unit:[{0}][{1}]=[{2:X8}]", unit.RemoteUnitSetting.Id, unit.IpAddress, ver));
                                    }
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                // Release and Signal run even when the task throws, so each task
                                // counts down once and the Wait below returns.
                                sem.Release();
                                cde.Signal();
                            }
                        }, info.Unit);
                    }
                    // Blocks the dialog's worker until every unit task has signalled.
                    cde.Wait();

                    Log.DetailLog.Write(string.Format("RemoteControlSettingUpload.VersonCheck End. Result[{0}]", result));

                    // NGの場合
                    if (!result)
                    {
                        // On failure all units are disconnected here; on success they stay as they
                        // are, and execute disconnects them in its finally.
                        foreach (var info in infos)
                        {
                            // 切断
                            info.Unit.disconnect();
                        }
                    }

                    return result;
                }
                finally
                {
                    // Safe to dispose here because Wait has returned and no task still uses these
                    // objects.
                    cde?.Dispose();
                    sem?.Close();
                }
            });
            progress.Owner = Application.Current.MainWindow;
            progress.ShowDialog();

            // An exception gives false, so execute shows the unsupported-firmware message.
            if (progress.Error != null)
            {
                Log.DetailLog.Write("RemoteControlSettingUpload.VersonCheck Exception: " + progress.Error);
                return false;
            }

            return progress.Result;
        }

        /// <summary>
        /// ファイルアップロードを行います。
        /// </summary>
        private bool FileUppload(RemoteUnit.UploadInfo[] infos, bool isAllUpload, string title)
        {
            ProgressWaitWorker<RemoteWinConst.eRemoteResult> uploadWorker;

            // The loop repeats only after an authentication failure; every other outcome leaves
            // it.
            while (true)
            {
                // IF共通認証用のパスワードを入力
                if (ApplicationContext.Instance.AuthPassword == null)
                {
                    var authWin = new MelraRel.SettingPopup.RemoteAuthPassword();
                    authWin.Owner = Application.Current.MainWindow;
                    if (authWin.ShowDialog() != true)
                    {
                        // Cancelling the prompt skips this system without uploading.
                        return false;
                    }
                    ApplicationContext.Instance.AuthPassword = authWin.password_.Password;
                }

                // The worker gets every unit of this system; the 10 ms value is passed as the
                // worker's wait time.
                uploadWorker = new ProgressWaitWorker<RemoteWinConst.eRemoteResult>(
                    infos.Select(x => x.Unit).ToList(),
                    ProgressWaitWorkerDialog.MessageType.ready,
                    (progress) =>
                    {
                        progress.SetTitle(title);

                        var result = remoteUploadSetting(isAllUpload, ApplicationContext.Instance.AuthPassword, infos, progress);
                        if (result == RemoteWinConst.eRemoteResult.AuthFail)
                        {
                            // On an authentication failure the dialog closes by itself so the
                            // password prompt can reappear; otherwise AutoClose stays false and
                            // the dialog stays open.
                            progress.AutoClose = true;
                        }
                        return result;
                    },
                    10  // 10ms待機
                );
                uploadWorker.Owner = Application.Current.MainWindow;
                uploadWorker.AutoClose = false;
                uploadWorker.ShowDialog();

                // 例外により処理が失敗した場合
                if (uploadWorker.Error != null)
                {
                    // Rethrown to execute's per-system catch, which logs it and moves to the next
                    // system.
                    throw uploadWorker.Error;
                }

                // 認証失敗の場合
                if (uploadWorker.Result == RemoteConst.eRemoteResult.AuthFail)
                {
                    // Clearing the password makes the next pass ask for it again.
                    ApplicationContext.Instance.AuthPassword = null;
                    continue;
                }

                break;
            }

            // Successのみ成功とする
            return uploadWorker.Result == RemoteConst.eRemoteResult.Success;
        }
    }
}
