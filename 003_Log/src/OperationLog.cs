/*
 * Writes the operation log: Write wraps the text in an Entry, fetches the one OperationLog
 * instance through LogBase's InstanceRequested event, and has LogBase append a tab-separated row
 * to the timestamp-titled file with a .log extension. Unlike the detail log, it has no on/off
 * switch. Dispose closes the writer, and a later Write reopens the file in append mode without a
 * second header.
 */
using System;
using System.Collections.Generic;

namespace Log
{
    /// <summary>
    /// 操作ログを保持するクラス
    /// </summary>
    public class OperationLog : LogBase
    {
        protected static OperationLog _instance;
        static OperationLog()
        {
            _instance = new OperationLog();
            InstanceRequested += OperationLog_InstanceRequested;
        }
        /// <summary>
        /// Answers only requests for OperationLog and leaves other types to their own handlers.
        /// </summary>
        private static void OperationLog_InstanceRequested(Type type, GetInstanceEventArgs args)
        {
            if (type.Equals(typeof(OperationLog)))
            {
                args.Instance = _instance;
            }
        }

        /// <summary>
        /// リソースの破棄
        /// </summary>
        public static void Dispose()
        {
            var inst = GetInstance<OperationLog>();
            inst?.CleanUp();
        }
        /// <summary>
        /// ログ出力メソッド
        /// </summary>
        /// <param name="format">ログ出力フォーマット</param>
        /// <param name="args">ログ出力引数</param>
        public static void Write(string format, params object[] args)
        {
            var ent = new Entry(format, args);
            var writer = GetInstance<OperationLog>();
            writer.Write(ent);
        }
        protected override string FileName
        {
            get { return LogFileTitle + ".log"; }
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
            // The row holds the date, the time to the millisecond, the thread id as at least four
            // hex digits, and the message.
            yield return entry.Date.ToString("yy/MM/dd");
            yield return entry.Date.ToString("HH:mm:ss.fff");
            yield return entry.ThreadId.ToString("X4");
            yield return entry.Content;
         }
    }
}
