/*
 * Shared engine for the log files: a subclass supplies the file name, header and column values,
 * and Write turns an Entry into one tab-separated line. InitializeWriter reuses or opens an
 * append-mode UTF-8 writer under a named mutex and writes the header only into a new file. It
 * rolls over to a new timestamp title once the open file passes LogFileMaxLength and prunes files
 * beyond LogFileMax. The title is static, so every log type names its file from the same stem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Log
{
	/// <summary>
	/// ログに共通する動作、パラメータを保持するクラス
	/// </summary>
	public abstract class LogBase
    {
        /// <summary>
        /// 【環境依存パラメータ】スタート画面で出力する固定ヘッダ
        /// </summary>
        public static string FixedHeaderString
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// 【環境依存パラメータ】ログを出力するフォルダ
        /// </summary>
        public static string LogFolderPath
        {
            get;
            set;
        } = Path.GetTempPath();

        /// <summary>
        /// 【環境依存パラメータ】出力するログの最大数
        /// </summary>
        public static int LogFileMax
        {
            get;
            set;
        } = 10;

        /// <summary>
        /// 【環境依存パラメータ】ログファイルの最大書き込みサイズ
        /// </summary>
        public static long LogFileMaxLength
        {
            // 104857600 bytes is 100 × 1024 × 1024, compared with the open stream's length before
            // each write.
            get;
            set;
        } = 104857600;

        /// <summary>
        /// Static, so every log type shares it; it is emptied on rollover so that LogFileTitle
        /// makes a new one.
        /// </summary>
        private static string logFileTitle_ = null;

        /// <summary>
        /// 出力ファイル名
        /// </summary>
        protected abstract string FileName { get; }

        /// <summary>
        /// ログ出力ファイルを書き込むストリーム
        /// </summary>
        protected StreamWriter _streamWriter;

        /// <summary>
        /// ログ出力ディレクトリパス
        /// </summary>
        protected static string _logDirectoryPath;

        /// <summary>
        /// 最終出力先
        /// </summary>
        protected string _lastPath = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected LogBase()
        {
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~LogBase()
        {
            CleanUp();
        }

        protected abstract IEnumerable<string> GetHeader();
        protected abstract IEnumerable<string> GetColumns(Entry entry);

        /// <summary>
        /// ログファイル名を出力するタイミングでの日時文字列で作成する
        /// </summary>
        protected static string LogFileTitle
        {
            get
            {
                if (string.IsNullOrEmpty(logFileTitle_))
                {
                    logFileTitle_ = string.Format(@"{0:yyyyMMddHHmmss}", DateTime.Now);
                }
                return logFileTitle_;
            }
        }
        protected string FilePath
        {
            get
            {
                return Path.Combine(LogFolderPath, FileName);
            }
        }
        public void Write(Entry entry)
        {
            // Every exception from opening, writing or releasing is swallowed, so a failing log
            // never reaches the caller and the entry is lost.
            try
            {
                Mutex logMutex = null;

                try
                {
                    StreamWriter streamWriter = InitializeWriter(out logMutex);

                    if (streamWriter != null)
                    {
                        var columns = GetColumns(entry);
                        streamWriter.WriteLine(columns.Aggregate((work, next) => work + '\t' + next));
                        streamWriter.Flush();
                    }
                }
                finally
                {
                    // The mutex is taken inside InitializeWriter and released here even when
                    // writing fails, so threads or processes waiting on the same name can go on.
                    if (logMutex != null)
                    {
                        logMutex.ReleaseMutex();
                        logMutex.Close();
                    }
                }
            }
            catch
            {
            }
        }

        protected virtual StreamWriter InitializeWriter(out Mutex mutex)
        {
            mutex = null;

            // A LogFileMax of zero or less turns writing off: no file is opened and null is
            // returned, but old files are still pruned.
            if (LogFileMax > 0)
            {
                // Length is checked before this write, so a file can pass the limit by one line
                // before the next write rolls it over.
                if ((_streamWriter?.BaseStream?.Length ?? 0) > LogFileMaxLength)
                {
                    CleanUp();
                    // Clearing the shared title makes FilePath use a new timestamp, so the path
                    // differs from _lastPath and a new file opens; the other log type switches too
                    // on its next write.
                    logFileTitle_ = string.Empty;
                }

                var logFilePath = FilePath;
                // The mutex is named after the file name alone, so every writer of the same log
                // file, in this process or another, takes turns.
                mutex = new Mutex(false, Path.GetFileName(logFilePath));
                if (mutex.WaitOne())
                {
                    // The file is reopened only when the path has changed: on first use, after a
                    // rollover, or after a CleanUp.
                    if (_lastPath != logFilePath)
                    {
                        var fileExists = false;
                        var directory = Path.GetDirectoryName(logFilePath);

                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        else
                        {
                            fileExists = File.Exists(logFilePath);
                        }

                        // CleanUp resets _lastPath to null, so the new path must be stored after
                        // it.
                        CleanUp();
                        _lastPath = logFilePath;
                        _streamWriter = new StreamWriter(logFilePath, true, Encoding.UTF8);

                        // A directory just created cannot hold the file, so fileExists stays false
                        // there and the header is written.
                        if (!fileExists)
                        {
                            WriteHeaderLine();
                        }
                        deleteOldLog(logFilePath);
                    }
                    return _streamWriter;
                }
            }
            else
            {
                var logFilePath = FilePath;
                if (_lastPath != logFilePath)
                {
                    CleanUp();
                    _lastPath = logFilePath;
                    deleteOldLog(logFilePath);
                }
            }
            return null;
        }

        /// <summary>
        /// ログ退避先ファイルの削除を行う。
        /// </summary>
        protected void deleteOldLog(string path)
        {
            try
            {
                // 退避先のフォルダ内にあるファイル一覧を取得
                var fileList = Directory.GetFiles(
                                    Path.GetDirectoryName(path),
                                    "*" + (Path.GetExtension(path) ?? string.Empty),
                                    SearchOption.TopDirectoryOnly
                               );

                // ファイルの数が上限を超えていれば、古いファイルから削除する
                if (fileList.Count() > LogFileMax)
                {
                    // File names start with the timestamp, so ordering by name puts the oldest
                    // first. With LogFileMax 10 and 12 matching files, the first 2 are deleted.
                    // With LogFileMax 0, every file with that extension is deleted.
                    var delList = fileList.OrderBy(p => p)
                                           .Take(fileList.Count() - LogFileMax);

                    foreach (var item in delList)
                    {
                        var fileInfo = new FileInfo(item);
                        if (fileInfo.Exists)
                        {
                            // 読み取り専用属性が付いていたらWindows上でDeleteExceptionが発生するので解除する
                            if (fileInfo.IsReadOnly)
                            {
                                fileInfo.Attributes = FileAttributes.Normal;
                            }
                            fileInfo.Delete();
                        }
                    }
                }
            }
            catch
            {
                // 何もしない
            }
        }

        #region private

        private void WriteHeaderLine()
        {
            var list = GetHeader();

            if (!string.IsNullOrEmpty(FixedHeaderString))
            {
                _streamWriter.WriteLine(FixedHeaderString);
            }

            _streamWriter.WriteLine(list.Aggregate((work, next) => work + '\t' + next));
            _streamWriter.Flush();
        }

        /// <summary>
        /// Also called from the finalizer and from the subclasses' Dispose. Errors while flushing
        /// or closing are ignored, and _lastPath is cleared so that the next write reopens the
        /// file.
        /// </summary>
        protected void CleanUp()
        {
            if (_streamWriter != null)
            {
                try
                {
                    _streamWriter.Flush();
                    _streamWriter.Close();
                    _streamWriter = null;
                }
                catch
                {
                }
            }
            _lastPath = null;
        }
        #endregion
        
        public class GetInstanceEventArgs : EventArgs
        {
            public LogBase Instance { get; set; }
        }

        protected static event Action<Type, GetInstanceEventArgs> InstanceRequested;

        protected static T GetInstance<T>() where T : LogBase
        {
            var args = new GetInstanceEventArgs();
            // Every subscribed handler receives the request, and only the handler for T sets
            // Instance; if none does, null is returned.
            InstanceRequested(typeof(T), args);

            return args.Instance as T;
        }
    }
}
