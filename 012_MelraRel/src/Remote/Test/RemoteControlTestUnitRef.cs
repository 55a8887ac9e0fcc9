/*
 * Internal contract for objects that expose a read-only RemoteControlTestUnit.
 */
using MelraRel.Remote.Control;

namespace MelraRel.Remote.Test
{
    /// <summary>
    /// リモートコントロールテスト用ユニット参照インターフェース
    /// </summary>
    interface RemoteControlTestUnitRef
    {
        RemoteControlTestUnit TestUnit { get; } 
    }
}
