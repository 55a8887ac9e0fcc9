/*
 * Manages an FTP session with one remote unit, keeping the server's working directory either in
 * the "/A/data" settings folder or the "/A/Message" folder. Login connects, enters each folder in
 * turn, and snapshots its file list. Later calls test existence against those login-time lists,
 * not a fresh listing, so uploads and deletes made after Login are not reflected in them. The
 * ePathType field caches which folder is current so that repeated directory changes are skipped.
 * Login must run first: until it succeeds, _ftp is null and most methods return false or 0.
 */
using DataClass;
using Helper;
using MelraRel.Remote.Unit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace MelraRel.Remote.Ftp
{
    public class FtpManager
    {
        /// <summary>
        /// Tracks the server's working directory so the change methods can return early when
        /// already in place.
        /// </summary>
        private enum ServerPathType
        {
            rootFolder = 0,
            settingFolder = 1,
            messageFolder = 2,
        }

        // 親のユニットクラス
        private RemoteUnit _remoteUnit;
        // FTPオブジェクト
        private FTP _ftp;
        // VX側の設定データファイルリスト
        private List<string> _settingFolderList;
        // VX側のメッセージファイルリスト
        private List<string> _messageFolderList;

        /// <summary>
        /// Chooses whether a missing data or Message folder is created or reported as absent. It
        /// defaults to true and is overwritten by each Login call, so the change methods use the
        /// value from the most recent Login.
        /// </summary>
        bool _isChangeDirectoryForce = true;

        // 現在のパスがどのフォルダを指しているかの情報
        private ServerPathType ePathType = ServerPathType.rootFolder;

        /// <summary>
        /// Only stores the parent unit; no connection exists until Login is called.
        /// </summary>
        public FtpManager(RemoteUnit remoteUnit)
        {
            _remoteUnit = remoteUnit;
        }


        /// <summary>
        /// VXユニットへ接続
        /// </summary>
        public FtpLoginResult Login(bool isChangeDirectoryForce = true)
        {
            // Order matters below: the force flag and ePathType are set before the folder changes
            // run. ePathType is reset to rootFolder because a new connection starts outside both
            // folders, and a stale cached value would skip the needed directory change.
            Log.DetailLog.Write("FtpManager.Login Start Id=" + _remoteUnit.RemoteUnitSetting.Id);

            // データ格納フォルダがない場合に作成するかのフラグ
            _isChangeDirectoryForce = isChangeDirectoryForce;
            IPAddress ipAddress = IPAddress.Parse(_remoteUnit.IpAddress);
            _ftp = new FTP(ipAddress);
            this.ePathType = ServerPathType.rootFolder;
            ConnectResult result = _ftp.InnerLogin();

            // 接続失敗した
            if (result != ConnectResult.Succeeded)
            {
                Log.DetailLog.Write("FtpManager.Login End Login Fail Id=" + _remoteUnit.RemoteUnitSetting.Id);
                // Maps connection failures one to one: Refused stays Refused and NotEstablished
                // stays NotEstablished, and any other non-success result becomes Fail.
                switch (result)
                {
                    case ConnectResult.Refused:
                        return FtpLoginResult.Refused;
                    case ConnectResult.NotEstablished:
                        return FtpLoginResult.NotEstablished;

                    default:
                        return FtpLoginResult.Fail;
                }
            }

            // The settings folder is listed before the Message folder is entered, because
            // getFileList lists whatever directory is current.
            try
            {
                // 【設定ファイルフォルダー】で使うログインする

                // 設定ファイルフォルダーが存在するかを確認
                if (this.changeSettingDataDirectory() == false)
                {
                    // Only reachable when forcing is off and the data folder is missing. The
                    // connection stays open, but neither file list is filled.
                    Log.DetailLog.Write("FtpManager.Login End Login SettingFileNone Id=" + _remoteUnit.RemoteUnitSetting.Id);
                    return FtpLoginResult.SuccessSettingFileNone;
                }

                // ファイル一覧を保持
                _settingFolderList = this.getFileList(_ftp);

                // 【メッセージダウンロードフォルダー】で使うログイン

                bool isChange = this.changeMessageDirectory();

                // If the Message folder is missing and not created, _messageFolderList stays null.
                // getMessageSize and UploadMessageFile then throw a NullReferenceException; the
                // other message methods guard against it.
                if (isChange == true)
                {
                    _messageFolderList = getFileList(_ftp);
                }

                Log.DetailLog.Write("FtpManager.Login End Success Id=" + _remoteUnit.RemoteUnitSetting.Id);
                return FtpLoginResult.Success;
            }
            catch (FtpConnectionException fex)
            {
                // Closing sets _ftp to null, so after a failed login the other methods take their
                // not-connected branch.
                this.Close();

                Exception ex = App.GetInnerException(fex);

                Log.DetailLog.Write("FtpManager.Login End ConnectionException Id=" + _remoteUnit.RemoteUnitSetting.Id
                    + ", code=" + fex.Result
                    + ", mes=" + ex.Message + ex.StackTrace.ToString());
                // The exception carries its own login result, which is passed through unchanged
                // instead of being collapsed to Fail.
                return fex.Result;
            }
            catch (Exception ex)
            {
                this.Close();

                ex = App.GetInnerException(ex);

                Log.DetailLog.Write("FtpManager.Login End Exception Id=" + _remoteUnit.RemoteUnitSetting.Id
                    + ", mes=" + ex.Message + ex.StackTrace.ToString());
            }
            return FtpLoginResult.Fail;
        }
        
        /// <summary>
        /// VXユニットと切断
        /// </summary>
        public void Close()
        {
            // Errors from closing are swallowed. ePathType is not reset here; Login resets it on
            // the next connection.
            try
            {
                _ftp?.CloseConnection();
                _ftp = null;
            }
            catch (Exception)
            {
                // 無視
            }
        }
        
        /// <summary>
        /// 設定データ格納フォルダへ移動する
        /// </summary>
        /// <returns>移動できたか</returns>
        public bool changeSettingDataDirectory()
        {
            // Returns immediately when already in the settings folder, so the server sees no
            // directory commands in that case.
            if (_ftp == null) { return false; }
            if (this.ePathType == ServerPathType.settingFolder) { return true; }

            Log.DetailLog.Write("FtpManager.changeSettingDataDirectory Start Id=" + _remoteUnit.RemoteUnitSetting.Id);

            // ルートフォルダに変更
            _ftp.ChangeDirectory("/A");

            // 設定データ格納フォルダへ変更を試みる
            bool result = _ftp.ChangeDirectory("data");

            // フォルダーが無かったら

            if (result == false)
            {
                Log.DetailLog.WriteA("FtpManager.changeSettingDataDirectory Seq00 Id=" + _remoteUnit.RemoteUnitSetting.Id);

                // With forcing off, a missing folder leaves the cache at rootFolder and returns
                // false, which Login reports as SuccessSettingFileNone.
                if (_isChangeDirectoryForce == false)
                {
                    this.ePathType = ServerPathType.rootFolder;
                    Log.DetailLog.Write("FtpManager.changeSettingDataDirectory End2 _isChangeDirectoryForce=false " + " Id=" + _remoteUnit.RemoteUnitSetting.Id);
                    return false;
                }

                Log.DetailLog.WriteA("FtpManager.changeSettingDataDirectory Seq01 CreateDirectory Call Id=" + _remoteUnit.RemoteUnitSetting.Id);

                // データフォルダを作成
                bool resultCreateDirectory = _ftp.CreateDirectory("data");

                if (resultCreateDirectory == false)
                {
                    Log.DetailLog.Write("FtpManager.changeSettingDataDirectory Seq01_1 CreateDirectory Fail Id=" + _remoteUnit.RemoteUnitSetting.Id);
                }

                Log.DetailLog.WriteA("FtpManager.changeSettingDataDirectory Seq02 ChangeDirectory Call Id=" + _remoteUnit.RemoteUnitSetting.Id);

                // データフォルダへ移動
                bool r2 = _ftp.ChangeDirectory("data");

                if (r2 == false)
                {
                    Log.DetailLog.Write("FtpManager.changeSettingDataDirectory Seq02_1 ChangeDirectory Fail Id=" + _remoteUnit.RemoteUnitSetting.Id);
                }
            }

            // When forcing is on, the method reaches this point and reports true after the
            // create-and-change attempt whatever those two calls returned. Their failures appear
            // only in the log.
            this.ePathType = ServerPathType.settingFolder;

            Log.DetailLog.Write("FtpManager.changeSettingDataDirectory End ret=true Id=" + _remoteUnit.RemoteUnitSetting.Id);

            return true;
        }

        /// <summary>
        /// メッセージフォルダに移動する
        /// </summary>
        /// <returns>移動できたか</returns>
        public bool changeMessageDirectory(bool isChangeDirectoryForce = true)
        {
            // Follows the same steps as changeSettingDataDirectory, but for "/A/Message". Whether
            // the folder is created depends on the _isChangeDirectoryForce field set by Login.
            if (_ftp == null) { return false; }
            if (this.ePathType == ServerPathType.messageFolder) { return true; }

            Log.DetailLog.Write("FtpManager.changeMessageDirectory Start Id=" + _remoteUnit.RemoteUnitSetting.Id);

            // ルートフォルダに変更
            _ftp.ChangeDirectory("/A");

            // メッセージフォルダへ変更を試みる
            bool result = _ftp.ChangeDirectory("Message");

            if (result == false)
            {
                Log.DetailLog.WriteA("FtpManager.changeMessageDirectory Seq00 Id=" + _remoteUnit.RemoteUnitSetting.Id);

                if(_isChangeDirectoryForce == false)
                {
                    Log.DetailLog.Write("FtpManager.changeMessageDirectory End2 _isChangeDirectoryForce=false " + " Id=" + _remoteUnit.RemoteUnitSetting.Id);
                    this.ePathType = ServerPathType.rootFolder;
                    return false;
                }

                Log.DetailLog.WriteA("FtpManager.changeMessageDirectory Seq01 CreateDirectory Call Id=" + _remoteUnit.RemoteUnitSetting.Id);

                // メッセージフォルダを作成
                bool resultCreateDirectory = _ftp.CreateDirectory("Message");

                if (resultCreateDirectory == false)
                {
                    Log.DetailLog.Write("FtpManager.changeMessageDirectory Seq01_1 CreateDirectory Fail Id=" + _remoteUnit.RemoteUnitSetting.Id);
                }

                Log.DetailLog.WriteA("FtpManager.changeMessageDirectory Seq02 ChangeDirectory Call Id=" + _remoteUnit.RemoteUnitSetting.Id);

                // メッセージフォルダへ移動
                bool r2 = _ftp.ChangeDirectory("Message");

                if (r2 == false)
                {
                    Log.DetailLog.Write("FtpManager.changeMessageDirectory Seq02_1 ChangeDirectory Fail Id=" + _remoteUnit.RemoteUnitSetting.Id);
                }
            }

            this.ePathType = ServerPathType.messageFolder;

            Log.DetailLog.Write("FtpManager.changeMessageDirectory End ret=true Id=" + _remoteUnit.RemoteUnitSetting.Id);

            return true;
        }

        /// <summary>
        /// 対象ファイルのファイルサイズを取得する
        /// </summary>
        /// <param name="fileName">対象VXファイル名</param>
        public long getMessageSize(string fileName)
        {
            // Returns 0 in three cases: when not connected, when the name is absent from the
            // login-time message list, and when GetFileSize throws.
            long remoteFileSize = 0;
            if (_ftp == null) { return remoteFileSize; }

            Log.DetailLog.Write("FtpManager.getMessageSize Start Id=" + _remoteUnit.RemoteUnitSetting.Id);

            // メッセージフォルダ下に無ければ階層移動
            if (this.ePathType != ServerPathType.messageFolder)
            {
                _ftp.ChangeDirectory("/A");
                this.changeMessageDirectory();
            }

            // ファイルの存在チェック
            if (this.isExistsFile(_messageFolderList, fileName))
            {
                // サーバー側ファイルサイズ取得
                try
                {
                    remoteFileSize = _ftp.GetFileSize(fileName);
                }
                catch(Exception ex)
                {
                    Log.DetailLog.Write("FtpManager.getMessageSize Id="
                        + _remoteUnit.RemoteUnitSetting.Id + " exception=" + ex);
                }
            }

            Log.DetailLog.Write("FtpManager.getMessageSize End Id="
                + _remoteUnit.RemoteUnitSetting.Id + " ret="
                + remoteFileSize);

            return remoteFileSize;
        }
        
        /// <summary>
        /// VX設定ファイルのファイルサイズを取得する
        /// </summary>
        public long getSettingSize()
        {
            // Returns 0 when not connected, when the main settings file is absent from the
            // login-time list, or when the size query throws. The sum file is not considered here.
            long remoteFileSize = 0;
            if (_ftp == null) { return remoteFileSize; }

            Log.DetailLog.Write("FtpManager.getSettingSize Start Id=" + _remoteUnit.RemoteUnitSetting.Id);

            // 設定ファイルフォルダ下に無ければ階層移動
            if (this.ePathType != ServerPathType.settingFolder)
            {
                _ftp.ChangeDirectory("/A");
                this.changeSettingDataDirectory();
            }

            // ファイルの存在チェック
            if (this.isExistsFile(_settingFolderList, PathManager.Vx3000DefName))
            {
                // サーバー側ファイルサイズ取得
                try
                {
                    remoteFileSize = _ftp.GetFileSize(PathManager.Vx3000DefName);
                }
                catch (Exception ex)
                {
                    Log.DetailLog.Write("FtpManager.getSettingSize Id="
                        + _remoteUnit.RemoteUnitSetting.Id + " exception=" 
                        + ex);
                }
            }

            Log.DetailLog.Write("FtpManager.getSettingSize End Id="
                 + _remoteUnit.RemoteUnitSetting.Id + " ret="
                + remoteFileSize);
            return remoteFileSize;
        }
        
        /// <summary>
        /// 設定ファイルが存在するか
        /// </summary>
        /// <param name="isSumCheck">SUMファイルの存在もチェックするかどうか</param>
        public bool isExistsSettingFile(bool isSumCheck = true)
        {
            // With isSumCheck true, both the sum file and the main settings file must be listed.
            // Otherwise only the main file is checked. The check uses the login-time snapshot and
            // does not contact the server.
            bool result = true;

            if (isSumCheck == true)
            {
                // 設定SUMファイルが存在するか
                if (this.isExistsFile(_settingFolderList, PathManager.SumDefName) == false)
                {
                    result = false;
                    return result;
                }

                // 設定ファイルが存在するか
                if (this.isExistsFile(_settingFolderList, PathManager.Vx3000DefName) == false)
                {
                    result = false;
                    return result;
                }
            }
            else
            {
                // 設定ファイルが存在するか
                if (this.isExistsFile(_settingFolderList, PathManager.Vx3000DefName) == false)
                {
                    result = false;
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Same rule as isExistsSettingFile, applied to the SumpDefName and Vx3000VxpDefName pair.
        /// </summary>
        public bool IsExistsVxpFile(bool isSumCheck = true)
        {
            bool result = true;

            if (isSumCheck == true)
            {
                // 設定SUMファイルが存在するか
                if (this.isExistsFile(_settingFolderList, PathManager.SumpDefName) == false)
                {
                    result = false;
                    return result;
                }

                // 設定ファイルが存在するか
                if (this.isExistsFile(_settingFolderList, PathManager.Vx3000VxpDefName) == false)
                {
                    result = false;
                    return result;
                }
            }
            else
            {
                // 設定ファイルが存在するか
                if (this.isExistsFile(_settingFolderList, PathManager.Vx3000VxpDefName) == false)
                {
                    result = false;
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Same rule as isExistsSettingFile, applied to the SumtDefName and Vx3000VxtDefName pair.
        /// </summary>
        public bool IsExistsVxtFile(bool isSumCheck = true)
        {
            bool result = true;

            if (isSumCheck == true)
            {
                // 設定SUMファイルが存在するか
                if (this.isExistsFile(_settingFolderList, PathManager.SumtDefName) == false)
                {
                    result = false;
                    return result;
                }

                // 設定ファイルが存在するか
                if (this.isExistsFile(_settingFolderList, PathManager.Vx3000VxtDefName) == false)
                {
                    result = false;
                    return result;
                }
            }
            else
            {
                // 設定ファイルが存在するか
                if (this.isExistsFile(_settingFolderList, PathManager.Vx3000VxtDefName) == false)
                {
                    result = false;
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// VXユニットからファイルをダウンロードする
        /// </summary>
        /// <param name="from">ダウンロード元ファイルパス</param>
        /// <param name="to">ダウンロード先ファイルパス</param>
        public bool DownloadSettingFile(string from, string to)
        {

            // Returns false only when not connected or when the settings folder cannot be entered.
            // A name missing from the list still yields true with nothing downloaded.
            if (_ftp == null) { return false; }
            if (!this.changeSettingDataDirectory()) { return false; }

            if (this.isExistsFile(_settingFolderList, from))
            {
                _ftp.DownloadFile(from, to);
            }

            return true;
        }

        /// <summary>
        /// Same pattern as DownloadSettingFile, for the fixed sum file name.
        /// </summary>
        public bool DownloadSettingSum(string savePath)
        {
            if (_ftp == null) { return false; }
            if (!this.changeSettingDataDirectory()) { return false; }

            if (this.isExistsFile(_settingFolderList, PathManager.SumDefName))
            {
                _ftp.DownloadFile(PathManager.SumDefName, savePath);
            }

            return true;
        }

        /// <summary>
        /// Unlike the settings downloads, this returns true only when the sum file was listed and a
        /// download was actually issued. A null message list (Message folder missing at login)
        /// gives false.
        /// </summary>
        public bool DownloadMessageSum(string savePath)
        {
            if (_ftp == null) { return false; }
            if (_messageFolderList == null) { return false; }
            if (!this.changeMessageDirectory()) { return false; }

            if (this.isExistsFile(_messageFolderList, PathManager.MessageSumFileName))
            {
                _ftp.DownloadFile(PathManager.MessageSumFileName, savePath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The directory-change result is ignored here. The null check on the list prevents an
        /// exception when the Message folder was not listed at login, and true is returned either
        /// way.
        /// </summary>
        public bool DownloadMessage(string fileName, string localPath)
        {
            if (_ftp == null) { return false; }

            this.changeMessageDirectory();

            if (_messageFolderList != null && this.isExistsFile(_messageFolderList, fileName))
            {
                _ftp.DownloadFile(fileName, localPath);
            }

            return true;
        }

        /// <summary>
        /// Differs from DownloadSettingFile in that a failed change into the settings folder does
        /// not stop the existence check or change the return value.
        /// </summary>
        public bool DownloadSetting(string fileName, string localPath)
        {
            if (_ftp == null) { return false; }

            this.changeSettingDataDirectory();

            if (this.isExistsFile(_settingFolderList, fileName))
            {
                _ftp.DownloadFile(fileName, localPath);
            }
            return true;
        }

        /// <summary>
        /// VXユニットの指定したファイルを削除する
        /// </summary>
        /// <param name="fileName">対象ファイル名</param>
        public bool DeleteSettingFile(string fileName)
        {
            // The delete is attempted only for names present in the login-time list, and the list
            // is not updated afterwards. A failed delete is logged but still returns true.
            if (_ftp == null) { return false; }

            this.changeSettingDataDirectory();

            if (this.isExistsFile(_settingFolderList, fileName))
            {
                if (_ftp.DeleteFile(fileName) == false)
                {
                    Log.DetailLog.Write("FtpManager.DeleteSettingFile fail Id=" 
                        + _remoteUnit.RemoteUnitSetting.Id + " fileName=" + fileName);
                }
            }

            return true;
        }

        /// <summary>
        /// VXユニットの指定したファイルを削除する
        /// </summary>
        /// <param name="fileName">対象ファイル名</param>
        public bool DeleteMessageFile(string fileName)
        {
            // Same pattern as DeleteSettingFile, with the message folder and a null guard on its
            // list.
            if (_ftp == null) { return false; }

            this.changeMessageDirectory();

            if (_messageFolderList != null && this.isExistsFile(_messageFolderList, fileName))
            {
                if (_ftp.DeleteFile(fileName) == false)
                {
                    Log.DetailLog.Write("FtpManager.DeleteMessageFile fail Id="
                        + _remoteUnit.RemoteUnitSetting.Id + " fileName=" + fileName);
                }
            }

            return true;
        }

        /// <summary>
        /// VXユニットの設定データにローカルファイルをアップロードする
        /// </summary>
        /// <param name="from">ローカルソースファイルのパス</param>
        /// <param name="to">VXユニット上に格納するファイル名</param>
        public bool UploadSettingFile(string from, string to)
        {
            if (_ftp == null) { return false; }

            Log.DetailLog.Write("FtpManager.UploadSettingFile.[Id=" + _remoteUnit.RemoteUnitSetting.Id + "] : " + from + "->" + to);

            // Temporary names are formed by appending to the target name. For example, "x.def"
            // gives "x.defold" and "x.deftmp".
            var oldfile = to + "old";
            var tmpfile = to + "tmp";

            // 念のための処理
            this.DeleteSettingFile(oldfile);
            // The clean-up deletes go through DeleteSettingFile, so they only act on leftover
            // names that were listed at login.
            this.DeleteSettingFile(tmpfile);
            if (!this.changeSettingDataDirectory()) { return false; }

            Log.DetailLog.WriteA("FtpManager.UploadSettingFile.[Id=" + _remoteUnit.RemoteUnitSetting.Id + "] : cleaned.");

            // 同じ名前のファイルが存在するならアトミックにファイルを入れ替える
            if (this.isExistsFile(_settingFolderList, to))
            {
                Log.DetailLog.WriteA("FtpManager.UploadSettingFile.[Id=" + _remoteUnit.RemoteUnitSetting.Id + "] : upload tmp.");
                _ftp.UploadFile(from, tmpfile, false);

                Log.DetailLog.WriteA("FtpManager.UploadSettingFile.[Id=" + _remoteUnit.RemoteUnitSetting.Id + "] : rename to old.");
                _ftp.RenameFile(to, oldfile);

                Log.DetailLog.WriteA("FtpManager.UploadSettingFile.[Id=" + _remoteUnit.RemoteUnitSetting.Id + "] : rename from tmp.");
                _ftp.RenameFile(tmpfile, to);

                Log.DetailLog.WriteA("FtpManager.UploadSettingFile.[Id=" + _remoteUnit.RemoteUnitSetting.Id + "] : delete old.");
                _ftp.DeleteFile(oldfile);
            }
            // なければそのまま突っ込む
            else
            {
                Log.DetailLog.WriteA("FtpManager.UploadSettingFile.[Id=" + _remoteUnit.RemoteUnitSetting.Id + "] : upload.");
                _ftp.UploadFile(from, to, false);
            }

            Log.DetailLog.Write("FtpManager.UploadSettingFile.[Id=" + _remoteUnit.RemoteUnitSetting.Id + "] : completed.");

            return true;
        }

        /// <summary>
        /// VXユニットのメッセージダウンロードフォルダにローカルファイルをアップロードする
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="localFilePath">ローカルファイルのパス</param>
        public bool UploadMessageFile(string fileName, string localFilePath)
        {
            if (_ftp == null) { return false; }
            // Enters the message folder first so the upload and delete act there. The existence
            // test uses the login-time message list.
            this.changeMessageDirectory();

            if (this.isExistsFile(_messageFolderList, localFilePath))
            {
                _ftp.DeleteFile(localFilePath);
            }

            _ftp.UploadFile(localFilePath, null, false);

            return true;
        }

        /// <summary>
        /// 現在のフォルダに存在するファイル一覧を取得する
        /// </summary>
        private List<string> getFileList(FTP ftp)
        {
            // Copies the names returned for the current working directory into a new list, keeping
            // their order. Callers must change directory first.
            List<string> fileList = new List<string>();

            string[] fileName = ftp.GetFileList();
            for (int i = 0; i < fileName.Length; i++)
            {
                fileList.Add(fileName[i]);
            }
            return fileList;
        }

        /// <summary>
        /// 一覧の中に対象ファイルが存在するかを確認する
        /// </summary>
        /// <returns>一覧の中に対象ファイルが存在するか</returns>
        private bool isExistsFile(List<string> fileList, string fileName)
        {
            // Uses an exact, case-sensitive comparison that stops at the first match. fileList
            // must not be null, because foreach over null throws.
            bool exists = false;
            foreach (string file in fileList)
            {
                if (file.ToString() == fileName)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }
    }
}
