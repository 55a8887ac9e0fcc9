/*
 * Provides one shared entry point for remote-unit operations: connecting to and disconnecting from
 * the leader, receiving configuration, and transferring setting, sound and timer files. Each
 * operation creates a new controller object and passes its arguments straight to that controller's
 * execute, so no controller state carries over between calls. The only state held here is the
 * lazily created singleton, and this class enforces no call order. The download and upload pairs
 * differ only in the boolean they pass: true for the sound variants and false for the setting
 * ones.
 */
using ClassLibrary;
using System;
using System.Collections.Generic;
using MelraRel.Remote.Control;
using MelraRel.Remote.Unit;

namespace MelraRel.Remote
{
    /// <summary>
    /// リモートパネル管理クラス
    /// </summary>
    public class UnitManager
    {
        /// <summary>
        /// 唯一のインスタンス
        /// </summary>
        private static UnitManager sInstance;

        /// <summary>
        /// リーダーに接続する
        /// </summary>
        /// <param name="settingUnit">設定するユニット情報</param>
        public void connectLeader(RemoteUnitSetting settingUnit, bool isMentenance, Action<bool> resultAction)
        {
            // The outcome is left to resultAction, which is handed to the controller unchanged;
            // this method returns nothing itself.
            var controller = new RemoteControlSettingConnection();
            controller.execute(settingUnit, isMentenance, resultAction);
        }

        /// <summary>
        /// リーダーから切断する
        /// </summary>
        public void disconnectLeader(Action<bool> resultAction)
        {
            var controller = new RemoteControlSettingDisconnect();
            controller.execute(resultAction);
        }

        /// <summary>
        /// 設定コンフィグ受信
        /// </summary>
        /// <param name="settingUnitList">設定するユニット情報</param>
        /// <param name="action">処理</param>
        public void receiveConfig(List<RemoteUnitSetting> settingUnitList, Action<List<RemoteUnit.ReceiveConfigurationData>> action)
        {
            var controller = new RemoteControlSettingReceiveConfig();
            controller.execute(settingUnitList,action);
        }

        /// <summary>
        /// 設定ファイルのダウンロード
        /// </summary>
        public void downloadSetting()
        {
            var controller = new RemoteControlSettingDownload();
            // Passing false selects the setting variant of the download; downloadSound passes true
            // to the same controller type.
            controller.execute(false);
        }

        /// <summary>
        /// 設定ファイルのアップロード
        /// </summary>
        public void uploadSetting()
        {
            var controller = new RemoteControlSettingUpload();
            // The file selector is ALL here, unlike uploadTimerSetting, which restricts the same
            // non-sound upload to VXT.
            controller.execute(false, RemoteControlSettingUpload.UploadFile.ALL);
        }

        /// <summary>
        /// ダウンロード読み込み
        /// </summary>
        public void downloadSound()
        {
            var controller = new RemoteControlSettingDownload();
            controller.execute(true);
        }

        /// <summary>
        /// アップロード書き込み
        /// </summary>
        public void uploadSound()
        {
            var controller = new RemoteControlSettingUpload();
            controller.execute(true, RemoteControlSettingUpload.UploadFile.ALL);
        }

        /// <summary>
        /// タイマー設定のアップロード
        /// </summary>
        public void uploadTimerSetting()
        {
            var controller = new RemoteControlSettingUpload();
            // This reuses the setting upload path (flag false) but narrows the selector from ALL
            // to VXT.
            controller.execute(false, RemoteControlSettingUpload.UploadFile.VXT);
        }

        /// <summary>
        /// 唯一のインスタンス取得
        /// </summary>
        public static UnitManager Instance
        {
            get
            {
                // The instance is created on first access, and later reads return that same
                // object.
                if (sInstance == null)
                {
                    sInstance = new UnitManager();
                }
                return sInstance;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UnitManager()
        {
        }
    }
}
