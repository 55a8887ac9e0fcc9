/*
 * Test command contract with readable bytes to send and a write-only received byte array.
 */
using System.Collections.Generic;

namespace MelraRel.Remote.Control
{
    /// <summary>
    /// テストコマンド送信インターフェイス
    /// </summary>
    public interface ITestCommand
    {
        IEnumerable<byte> SendDataB { get; }
        byte[] ReceiveDataB { set; }
    }
}
