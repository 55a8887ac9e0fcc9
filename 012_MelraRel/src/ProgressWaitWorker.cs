/*
 * Shows the wait dialog and, once its content has rendered, runs proc on a thread-pool thread,
 * storing the return value in Result or the exception in Error. It then closes the dialog, or
 * calls complete() when AutoClose is false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelraRel.Remote.Unit;

namespace MelraRel
{
    /// <summary>
    /// キャンセルを必要とせず、VXボタンの操作をブロックできれば十分な場合に使用してください
    /// </summary>
    public class ProgressWaitWorker<T> : ProgressWaitWorkerDialog
    {
        public T Result { get; set; }
        public Exception Error { get; set; }
        public bool AutoClose { get; set; } = true;
        public ProgressWaitWorker(List<RemoteUnit> unitList, MessageType type, Func<ProgressWaitWorker<T>, T> proc, int value = 10) : base(unitList, type, value)
        {
            ContentRendered += async (s, e) =>
            {
                Error = null;
                try
                {
                    // proc receives the dialog itself; the await resumes on the dialog's UI
                    // thread, so Close and complete run there.
                    await Task.Run(() => Result = proc(this));
                }
                catch (Exception error)
                {
                    Error = error;
                }
                // Exceptions never escape the handler, so callers must check Error after the
                // dialog finishes.
                if (AutoClose)
                {
                    Close();
                }
                else
                {
                    complete();
                }
            };
        }
    }
}
