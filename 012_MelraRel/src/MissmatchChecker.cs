/*
 * Singleton, created on first use, that counts nested blocks. While the count is above zero Check
 * does nothing. Otherwise Check queues a full recheck of the main window's mismatch page on its
 * dispatcher, provided a main window exists.
 */
using System;
using MelraRel.SettingPage.InvalidSetting;

namespace MelraRel
{
    /// <summary>
    /// 設定変更時の不整合チェック(不整合ページの更新)。
    /// CheckBlock～CheckReleaseの間(読込中など)はチェックせず、解除時にrecheckならすべてを再チェックする
    /// (読込後はApplicationContext.PropertyResetedでページ全体が再表示されるため、recheck無し)。
    /// </summary>
    public class MissmatchChecker
    {
        private static MissmatchChecker instance_ = null;
        public static MissmatchChecker Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new MissmatchChecker();
                }
                return instance_;
            }
        }

        private int blockCount_ = 0;

        protected MissmatchChecker()
        {
        }

        public void CheckBlock()
        {
            ++blockCount_;
        }

        public void CheckRelease(bool recheck)
        {
            // Extra releases never take the count below zero. For example, two blocks followed by
            // CheckRelease(true) twice recheck only on the second call, when the count reaches
            // zero.
            if (blockCount_ > 0)
            {
                --blockCount_;
            }
            if (blockCount_ == 0)
            {
                if (recheck)
                {
                    Check(InvalidType.ALL);
                }
            }
        }

        /// <summary>
        /// typeの不整合を再チェックして不整合ページを更新する
        /// </summary>
        public void Check(InvalidType type)
        {
            if (blockCount_ > 0)
            {
                return;
            }
            var mainWindow = ApplicationContext.Instance.MainWindow;
            if (mainWindow == null)
            {
                return;
            }
            // 変更はUIスレッド以外からも来るので、UIスレッドで更新する
            mainWindow.Dispatcher.BeginInvoke((Action)(() => mainWindow.mismatchWindow?.Refresh(true)));
        }
    }
}
