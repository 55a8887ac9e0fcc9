/*
 * Singleton that adds and removes handlers on ApplicationContext.Instance.PropertyChanged. Each
 * Regist should be paired with a Clear that passes the same delegate, because the context keeps
 * registered handlers, and their targets, reachable.
 */
using System.ComponentModel;

namespace MelraRel
{
    /// <summary>
    /// ApplicationContext の PropertyChanged（接続状態など）を画面側へ中継する
    /// </summary>
    public class NotifyPropertyUtil
    {
        private static NotifyPropertyUtil instance = new NotifyPropertyUtil();
        public static NotifyPropertyUtil Instance => instance;

        /// <summary>
        /// 通知先を登録する
        /// </summary>
        public void Regist(PropertyChangedEventHandler handler)
        {
            // Registering the same handler twice makes it run twice for each change.
            ApplicationContext.Instance.PropertyChanged += handler;
        }

        /// <summary>
        /// 通知先の登録を解除する
        /// </summary>
        public void Clear(PropertyChangedEventHandler handler)
        {
            ApplicationContext.Instance.PropertyChanged -= handler;
        }
    }
}
