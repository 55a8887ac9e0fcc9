/*
 * Wraps one UdpClient that sends datagrams and receives them in a continuous asynchronous loop,
 * reporting every result to registered IUdpCallback objects. Bind creates the client, and Send,
 * Close and the socket-option methods all use it, so Bind must run first. Each completed receive
 * starts the next BeginReceive, so the loop runs until Close disposes the client. _host is shared
 * state. Send sets it to the target, each received datagram replaces it with the sender, and
 * SetOption may adopt a host. Callbacks and option calls therefore refer to whichever of these
 * came last.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
    /// <summary>
    /// Udpワーカクラス
    /// </summary>
    public class UdpWorker : IUdpClientResponsibility, IUdpServerResponsibility, ISocketOption
    {
        #region フィールド
        /// <summary>
        /// Udp送受信クライアントフィールド
        /// </summary>
        private UdpClient _udpClient;

        /// <summary>
        /// Udp通信相手のホスト情報
        /// </summary>
        private IHostInfo _host;

        /// <summary>
        /// コールバック通知インターフェイスフィールド
        /// </summary>
        private readonly ObservableCollection<IUdpCallback> _iUdpCallbackCollection;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UdpWorker()
        {
            // The collection is created once and is never replaced; ClearVariable only empties it.
            _iUdpCallbackCollection = new ObservableCollection<IUdpCallback>();
            // ClearVariable is also run by Close, so after Close every callback must be registered
            // again before the worker is reused.
            ClearVariable();
        }
        #endregion

        #region 初期化処理
        /// <summary>
        /// インタフェイスによるコールバック用の変数をクリアする
        /// </summary>
        private void ClearVariable()
        {
            // Because Close notifies ServerClosed before clearing, that is the last event the
            // listeners receive.
            _iUdpCallbackCollection.Clear();
            _udpClient = null;
            _host = null;
        }
        #endregion

        #region 各種通知プロパティ
        /// <summary>
        /// Udp通信中に発生した例外を通知する
        /// </summary>
        /// <param name="host">通信相手情報</param>
        /// <param name="e">例外</param>
        private void UdpException(IHostInfo host, Exception e)
        {
            if (_iUdpCallbackCollection == null)
            {
                return;
            }

            // Listeners run one after another on the calling thread, which for send and receive
            // completions is an I/O callback thread. An exception thrown by a listener propagates
            // to the caller.
            foreach (var cb in _iUdpCallbackCollection)
            {
                cb.UdpException(host, e);
            }
        }

        /// <summary>
        /// Udp通信の発生した事象を通知する
        /// </summary>
        /// <param name="host">通信相手情報</param>
        /// <param name="type">コールバックの種類</param>
        /// <param name="data">デリゲートの種類</param>
        private void UdpNotifyEvent(IHostInfo host, UdpCallbackType type, object data)
        {
            if (_iUdpCallbackCollection == null)
            {
                return;
            }

            foreach (var cb in _iUdpCallbackCollection)
            {
                cb.UdpNotifyEvent(host, type, data);
            }
        }
        #endregion

        #region IUdpResponsibilityメンバ
        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        /// <param name="host">ホスト情報</param>
        /// <param name="data">送信データ</param>
        public void Send(IHostInfo host, byte[] data)
        {
            // A null host, or a null or empty payload, is dropped silently, with no callback.
            if (host == null
                || data == null
                || data.Length == 0)
            {
                return;
            }

            try
            {
                // _host is set before sending so SendCallback reports Sent for this target, but a
                // datagram received meanwhile can overwrite it.
                _host = host;

                var endPoint = host.ToIPEndPoint();
                // If Bind has not run, _udpClient is null, so the call throws here and the error
                // is reported through UdpException instead of a Sent event.
                _udpClient.BeginSend(data, data.Length, endPoint, SendCallback, _udpClient);
            }
            catch (Exception e)
            {
                UdpException(host, e);
            }
        }
        #endregion

        #region Sendコールバック
        /// <summary>
        /// 非同期の送信完了を受けて、送信完了を通知する
        /// </summary>
        /// <param name="ar">非同期情報</param>
        private void SendCallback(IAsyncResult ar)
        {
            // The async state is the UdpClient passed in Send, so the send is ended on the same
            // instance that began it.
            var client = (UdpClient)ar.AsyncState;
            try
            {
                // この処理を書かないと、受信エラーになる
                var receiveDataLength = client.EndSend(ar);
                // 送信完了イベントを通知
                UdpNotifyEvent(_host, UdpCallbackType.Sent, null);
            }
            catch (ObjectDisposedException)
            {
                // Close came before the send completed; ignored as in BindCallback
            }
            catch (Exception e)
            {
                // Other send errors go to listeners, tagged with whatever _host holds when the
                // send completes.
                UdpException(_host, e);
            }
        }
        #endregion

        #region IUdpClientResponsibilityメンバ
        /// <summary>
        /// 指定したポートを開き、非同期でデータを受信を開始する
        /// </summary>
        /// <param name="port">ポート番号</param>
        public void Bind(int port)
        {
            // A null address makes Bind listen on the given port on all local addresses, and port
            // 0 lets the system choose one.
            Bind(null, port);
        }

        /// <summary>
        /// 指定したポートを開き、非同期でデータを受信を開始する
        /// </summary>
        /// <param name="ipAddress">アドレスファミリでクライアントの IP アドレスを取得 </param>
        /// <param name="port">ポート番号</param>
        public void Bind(IPAddress ipAddress, int port)
        {
            // A negative port returns without a callback; a port above 65535 makes the UdpClient
            // constructor throw, and that is reported below.
            if (port < 0)
            {
                return;
            }

            try
            {
                if (ipAddress != null)
                {
                    var localEp = new IPEndPoint(ipAddress, port);
                    // An explicit address binds only to that local interface.
                    _udpClient = new UdpClient(localEp);
                }
                else
                {
                    _udpClient = new UdpClient(port);
                }

                // This starts the receive loop; BindCallback starts each later receive itself.
                _udpClient.BeginReceive(BindCallback, _udpClient);
            }
            catch (Exception e)
            {
                // Before any send or receive, _host is still null, so this error reaches listeners
                // with a null host.
                UdpException(_host, e);
            }
        }
        #endregion

        #region Bindコールバック
        /// <summary>
        /// 非同期の受信データあれば、受信データを通知する
        /// </summary>
        /// <param name="ar">非同期情報</param>
        private void BindCallback(IAsyncResult ar)
        {
            try
            {
                var client = (UdpClient)ar.AsyncState;
                // This placeholder endpoint is replaced by EndReceive with the sender's address
                // and port.
                var remoteEp = new IPEndPoint(IPAddress.Any, 0);
                var data = _udpClient.EndReceive(ar, ref remoteEp);

                // A datagram from address A, port 5000 makes _host a new HostInfo for A and 5000.
                // Later SendCallback reports and option calls then refer to this sender.
                _host = new HostInfo(remoteEp.Address.ToString(), remoteEp.Port);

                // 受信したデータを通知
                UdpNotifyEvent(_host, UdpCallbackType.Received, data);

                // The next receive starts only after every listener returns, so slow listeners
                // delay reading further datagrams.
                _udpClient.BeginReceive(BindCallback, _udpClient);
            }
            catch (ArgumentException)
            {
                // ignored
            }
            catch (ObjectDisposedException)
            {
                // ignored
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
            {
                // A peer's port-unreachable report fails only this receive; the loop is re-armed
                // on the same client, which throws ObjectDisposedException once it is closed.
                UdpException(_host, e);
                try
                {
                    ((UdpClient)ar.AsyncState).BeginReceive(BindCallback, ar.AsyncState);
                }
                catch (ObjectDisposedException)
                {
                    // ignored
                }
            }
            catch (Exception e)
            {
                // Any other error is reported and the next receive is not started, so the receive
                // loop stops here.
                UdpException(_host, e);
            }
        }
        #endregion

        #region IUdpClientResponsibilityメンバ
        /// <summary>
        /// Udp通信を閉じる
        /// </summary>
        public void Close()
        {
            try
            {
                // Disposing the client ends a pending BeginReceive, and BindCallback then ignores
                // the ObjectDisposedException it raises.
                _udpClient.Close();
                // ServerClosed is sent before ClearVariable so the current listeners still receive
                // it.
                UdpNotifyEvent(_host, UdpCallbackType.ServerClosed, null);
                ClearVariable();
            }
            catch (Exception e)
            {
                // If Bind never ran, the null client throws here, and the callbacks and _host stay
                // as they were.
                UdpException(_host, e);
            }
        }
        #endregion

        #region ISubjectメンバ
        /// <summary>
        /// 指定したコールバック情報を通知デリゲートに追加する
        /// </summary>
        /// <param name="obj">コールバック情報</param>
        public void RegisterCallback(object obj)
        {
            // Null and non-IUdpCallback objects are ignored, and an object already registered is
            // not added twice, so it is notified once per event.
            if (obj == null)
            {
                return;
            }

            if (!(obj is IUdpCallback))
            {
                return;
            }

            var addCb = obj as IUdpCallback;
            if (_iUdpCallbackCollection.Contains(addCb))
            {
                return;
            }

            _iUdpCallbackCollection.Add(addCb);
        }

        /// <summary>
        /// 指定したコールバック情報を通知デリゲートから削除する
        /// </summary>
        /// <param name="obj">コールバック情報</param>
        public void ReleaseCallback(object obj)
        {
            // Releasing an object that is not registered, or is not an IUdpCallback, has no
            // effect.
            if (obj == null)
            {
                return;
            }

            if (!(obj is IUdpCallback))
            {
                return;
            }

            var releaseCb = obj as IUdpCallback;
            if (!_iUdpCallbackCollection.Contains(releaseCb))
            {
                return;
            }

            _iUdpCallbackCollection.Remove(releaseCb);
        }
        #endregion

        #region ISocketOptionメンバ
        /// <summary>
        /// soketオプションを取得する
        /// </summary>
        /// <param name="host">host情報</param>
        /// <param name="level">Socket オプションの各レベル</param>
        /// <param name="name">オプションの名前</param>
        /// <param name="value">オプションの値</param>
        /// <returns>成否（true:成功</returns>
        public bool GetOption(IHostInfo host, SocketOptionLevel level, SocketOptionName name, ref object value)
        {
            // Options can be read only for the host currently in _host, compared with that host
            // type's Equals. Before any send, receive or SetOption, this returns false even when
            // the client is bound.
            if (host == null || _host == null)
            {
                return false;
            }

            if (!host.Equals(_host))
            {
                return false;
            }

            // The option is read from the Socket under the UdpClient, so the value applies to the
            // whole client and not to one peer.
            value = _udpClient.Client.GetSocketOption(level, name);
            return true;
        }

        /// <summary>
        /// soketオプションをセットする
        /// </summary>
        /// <param name="host">host情報</param>
        /// <param name="level">Socket オプションの各レベル</param>
        /// <param name="name">オプションの名前</param>
        /// <param name="value">オプションの値</param>
        /// <returns>成否（true:成功</returns>
        public bool SetOption(IHostInfo host, SocketOptionLevel level, SocketOptionName name, object value)
        {
            if (host == null)
            {
                return false;
            }

            // Once _host is set, only an equal host may set options; any other host returns false
            // without touching the socket.
            if (_host != null)
            {
                // _hostはクライアント
                if (host.Equals(_host))
                {
                    // 同じ場合
                    _udpClient.Client.SetSocketOption(level, name, value);
                    return true;
                }

                // 違う場合
                return false;
            }

            // _hostはサーバ
            _host = host;
            // With _host unset, the first caller's host is adopted. If SetOption(H1, …) comes
            // first, a later GetOption or SetOption with H2 returns false until a send or receive
            // replaces _host.
            _udpClient.Client.SetSocketOption(level, name, value);
            return true;
        }
        #endregion
    }
}
