/*
 * Holds one log record: the constructor stamps the local time and the managed thread id and builds
 * the message text, and the log classes read these to form a row. Each property setter raises
 * PropertyChanged with its own name.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Log
{
    public class Entry : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When args is null or empty, format is used as it is, so a plain message containing
        /// braces never goes through string.Format. Otherwise the placeholders must match args, or
        /// string.Format throws.
        /// </summary>
        public Entry(string format, params object[] args)
        {
            // 日時を設定する
            this.Date = DateTime.Now;

            // スレッドIDを設定する
            this.ThreadId = Thread.CurrentThread.ManagedThreadId;

            // 内容を設定する
            this.Content = (args == null || args.Length == 0) ? format : string.Format(format, args);
        }

        #region プロパティ

        /// <summary>
        /// 日時。
        /// </summary>
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                NotifyPropertyChanged("Date");
            }
        }
        private DateTime _date;

        /// <summary>
        /// スレッドID。
        /// </summary>
        public int ThreadId
        {
            get { return _threadId; }
            set
            {
                _threadId = value;
                NotifyPropertyChanged("ThreadId");
            }
        }
        private int _threadId;

        /// <summary>
        /// 内容。
        /// </summary>
        public string Content
        {
            get { return _content; }
            protected set
            {
                _content = value;
                NotifyPropertyChanged("Content");
            }
        }
        private string _content;

        #endregion

        #region メソッド

        /// <summary>
        /// プロパティ変更を通知する。
        /// </summary>
        /// <param name="propertyName">プロパティ名。</param>
        protected void NotifyPropertyChanged(string propertyName = null)
        {
            // Nothing is raised while no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(
                    this,
                    new PropertyChangedEventArgs
                        (propertyName)
                );
            }
        }

        #endregion

    }
}
