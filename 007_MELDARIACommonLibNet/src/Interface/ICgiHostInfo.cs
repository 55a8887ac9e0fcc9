/*
 * Adds a URL getter to the IP address and port details.
 */
using System.Net.Sockets;

namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// Cgiクライアントの相手先情報
    /// </summary>
    public interface ICgiHostInfo : IHostInfo
    {
        string GetUrl();
    }
}
