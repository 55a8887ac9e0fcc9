/*
 * Bundles a result type from RemoteConst's eRemoteResult, a RemoteUnit and an untyped Parameter
 * object as settable properties.
 */
using MelraRel.Remote.Unit;
using static MelraRel.Remote.Windows.RemoteConst;

namespace MelraRel.Remote.Data
{
    public class RemoteResult
    {
        /// <summary>
        /// 結果タイプ
        /// </summary>
        public eRemoteResult ResultType { get; set; }

        /// <summary>
        /// RemoteUnit
        /// </summary>
        public RemoteUnit RemoteUnit { get; set; }

        /// <summary>
        /// パラメータ
        /// </summary>
        public object Parameter { get; set; }
    }
}
