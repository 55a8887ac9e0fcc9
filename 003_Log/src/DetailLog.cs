/*
 * Writes the detail trace log. Static calls wrap the text in an Entry, fetch the one DetailLog
 * instance through LogBase's InstanceRequested event, and let LogBase append a tab-separated row
 * to a file named from the shared timestamp title with a .tra extension. WriteA writes only while
 * DetailLogOutput is true, while Write always writes. Dispose closes the writer, and a later write
 * reopens the same file in append mode.
 */
using System;
using System.Collections.Generic;

namespace Log
{
    /// <summary>
    /// 詳細ログ保持クラス
    /// </summary>
    public class DetailLog : LogBase
    {
        /// <summary>
        /// 詳細ログを記録するかどうか
        /// </summary>
        public static bool DetailLogOutput
        {
            get;
            set;
        } = false;

        /// <summary>
        /// Created by the static constructor, which also subscribes the handler, so
        /// GetInstance&lt;DetailLog&gt; finds it once any static member of this class has been
        /// used.
        /// </summary>
        protected static DetailLog _instance;
        static DetailLog()
        {
            _instance = new DetailLog();
            InstanceRequested += DetailLog_InstanceRequested;
        }
        /// <summary>
        /// Each subscribed handler sees every request, and only the one whose type matches fills
        /// args.Instance.
        /// </summary>
        private static void DetailLog_InstanceRequested(Type type, GetInstanceEventArgs args)
        {
            if (type.Equals(typeof(DetailLog)))
            {
                args.Instance = _instance;
            }
        }

        /// <summary>
        /// リソースの破棄
        /// </summary>
        public static void Dispose()
        {
            var inst = GetInstance<DetailLog>();
            inst?.CleanUp();
        }

        /// <summary>
        /// アサートログメソッド
        /// </summary>
        /// <param name="format">ログ出力フォーマット</param>
        /// <param name="args">ログ出力引数</param>
        public static void WriteA(string format, params object[] args)
        {
            if (DetailLogOutput)
            {
                Write(format, args);
            }
        }

        /// <summary>
        /// ログ出力メソッド
        /// </summary>
        /// <param name="format">ログ出力フォーマット</param>
        /// <param name="args">ログ出力引数</param>
        public static void Write(string format, params object[] args)
        {
            var ent = new Entry(format, args);
            var writer = GetInstance<DetailLog>();
            writer.Write(ent);
        }
        protected override string FileName
        {
            get { return LogFileTitle + ".tra"; }
        }

        protected override IEnumerable<string> GetHeader()
        {
            yield return "日付";
            yield return "時間";
            yield return "TID";
            yield return "内容";
        }

        protected override IEnumerable<string> GetColumns(Entry entry)
        {
            yield return entry.Date.ToString("yy/MM/dd");
            yield return entry.Date.ToString("HH:mm:ss.fff");
            // The thread id is written as at least four uppercase hex digits, so 10 becomes 000A.
            yield return entry.ThreadId.ToString("X4");
            yield return entry.Content;
         }
    }
}
