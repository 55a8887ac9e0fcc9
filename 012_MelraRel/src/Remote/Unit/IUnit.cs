/*
 * Contract for a unit with a settable RemoteUnitSetting and a read-only IP address and port.
 */
namespace MelraRel.Remote.Unit
{
    /// <summary>
    /// 情報ユニットインターフェイス
    /// </summary>
    public interface IUnit
    {
        RemoteUnitSetting RemoteUnitSetting { get; set; }
        string IpAddress { get; }
        int Port { get; }
    }
}
