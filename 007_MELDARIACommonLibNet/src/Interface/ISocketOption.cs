using System.Net.Sockets;

namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// ソケットオプションの設定I/F
    /// </summary>
    public interface ISocketOption
    {
        /// <summary>
        /// ソケットオプションを取得する
        /// </summary>
        /// <param name="host">host情報</param>
        /// <param name="level">Socket オプションの各レベル</param>
        /// <param name="name">オプションの名前</param>
        /// <param name="value">オプションの値</param>
        /// <returns>成否（true:成功)</returns>
        bool GetOption(IHostInfo host, SocketOptionLevel level, SocketOptionName name, ref object value);

        /// <summary>
        /// ソケットオプションをセットする
        /// </summary>
        /// <param name="host">host情報</param>
        /// <param name="level">Socket オプションの各レベル</param>
        /// <param name="name">オプションの名前</param>
        /// <param name="value">オプションの値</param>
        /// <returns>成否（true:成功)</returns>
        bool SetOption(IHostInfo host, SocketOptionLevel level, SocketOptionName name, object value);
    }
}
