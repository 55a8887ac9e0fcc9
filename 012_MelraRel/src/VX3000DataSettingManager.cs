/*
 * Shows file progress and save prompts on the WPF UI thread for callers that run on other threads,
 * and blocks those callers until a result is ready. showSaveDialogInvoke queues SaveVx3 on the
 * dispatcher and waits on a CountdownEvent. The progress methods queue a dialog's ShowDialog and
 * then queue its Close. The static fields are shared by all callers, and a lock serializes them.
 * The manager itself is created lazily on first access to Instance.
 */
using System;
using System.Windows;
using System.Threading;

namespace MelraRel
{
    // データ設定ファイルの管理クラス
    public class Vx3000DataSettingManager
    {
        // 前回設定を読み込む関数の戻り値列挙型
        public enum FileAccessResult
        {
            Success, Fail, Save,Cancel
        }

        // ファイルアクセスの種類
        public enum FileAccessType
        {
            Read, Write
        }

        /// <summary>
        /// syncObject, cde and fileAccessResult are static. One call at a time must own them, or a
        /// second caller would replace the event and result that the first caller is waiting on.
        /// </summary>
        static private object syncObject = new Object();
        static CountdownEvent cde;
        static FileAccessResult fileAccessResult;


        // プログレスウィンドウのインスタンス
        ProgressWaitDialog ProgressWaitReadingDialog;
        ProgressWaitDialog ProgressWaitWritingDialog;

        // 現在日時の設定ファイルを保存しますか？（手動）
        public FileAccessResult showSaveDialogInvoke()
        {
            var ret = FileAccessResult.Fail;
            // The calling thread must not be the UI thread, because the dispatcher has to run the
            // queued action while this thread waits inside the lock.
            lock (syncObject)
            {
                fileAccessResult = FileAccessResult.Fail;
                // The count is 1, so the single Signal from the UI action releases the Wait below.
                cde = new CountdownEvent(1);
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    // SaveVx3 returning true is reported as Save, and false as Cancel. The initial
                    // Fail remains only if the action never sets a result.
                    if (ApplicationContext.Instance.SaveVx3( true , false ))
                        fileAccessResult = FileAccessResult.Save;
                    else
                        fileAccessResult = FileAccessResult.Cancel;

                    // 終了
                    cde.Signal();
                }));

                // 条件が付くまで
                cde.Wait();
                ret = fileAccessResult;
            }
            return ret;
        }

        // 読み込みプログレスウィンドウ表示処理（同期）
        public FileAccessResult showProgressWaitReadingDialog()
        {
            var task = showProgressWaitReadingDialogAsync();
            task.Wait();
            return task.Result;
        }

        // 読み込みプログレスウィンドウ表示処理（非同期）
        public async System.Threading.Tasks.Task<FileAccessResult> showProgressWaitReadingDialogAsync()
        {
            // The worker only queues the dialog and returns Success at once. ShowDialog then runs
            // later on the UI thread.
            FileAccessResult ret = await System.Threading.Tasks.Task.Run(() => 
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<int>((p) =>
                {
                    ProgressWaitReadingDialog = new ProgressWaitDialog(ProgressWaitDialog.MessageType.FileReading);
                    ProgressWaitReadingDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    ProgressWaitReadingDialog.ShowDialog();
                }), 0);
                return FileAccessResult.Success;
            });

            // プログレスウィンドウを閉じる
            await Application.Current.Dispatcher.BeginInvoke(new Action<int>((p) => 
            {
                // This close is queued after the show. ShowDialog runs a nested message loop, so
                // the close can be processed while the dialog is open.
                ProgressWaitReadingDialog.Close();
            }), 0);

            return ret;
        }

        // 書き込みプログレスウィンドウ表示処理（同期）
        public FileAccessResult showProgressWaitWritingDialog()
        {
            var task = showProgressWaitWritingDialogAsync();
            task.Wait();
            return task.Result;
        }

        // 書き込みプログレスウィンドウ表示処理（非同期）
        async System.Threading.Tasks.Task<FileAccessResult> showProgressWaitWritingDialogAsync()
        {

            FileAccessResult ret = await System.Threading.Tasks.Task.Run(() => 
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<int>((p) =>
                {
                    ProgressWaitWritingDialog = new ProgressWaitDialog(ProgressWaitDialog.MessageType.FileWriting);
                    ProgressWaitWritingDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    ProgressWaitWritingDialog.ShowDialog();
                }), 0);

                // Delays queuing the close by about one second, so the writing dialog stays
                // visible at least that long.
                Thread.Sleep(1000);
                return FileAccessResult.Success;
            });

            // プログレスウィンドウを閉じる
            await Application.Current.Dispatcher.BeginInvoke(new Action<int>((p) => 
            {
                ProgressWaitWritingDialog.Close();
            }), 0);

            return ret;
        }

        #region Singleton

        // インスタンス変数
        private static Vx3000DataSettingManager sInstance = null;

        // インスタンスプロパティ
        static public Vx3000DataSettingManager Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new Vx3000DataSettingManager();    // 初回アクセス時にインスタンスを作る。
                }
                return sInstance;
            }
        }
        #endregion Singleton
    }
}
