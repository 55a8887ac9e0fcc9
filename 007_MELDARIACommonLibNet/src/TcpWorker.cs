/*
 * Drives one TCP endpoint through a state machine held in ProcessState. As a client it connects to
 * one host; as a server it listens, accepts one client, stops listening and then works like a
 * connected client. Connect, receive, send and accept use the asynchronous Begin/End socket calls,
 * so their callbacks run on I/O threads and check ProcessState before acting, and public calls
 * that arrive in a state that does not handle them are ignored. Outgoing buffers are queued and
 * written one at a time, and each completed read is copied out and reported as Received. Events go
 * straight to the registered ITcpCallback objects on the raising thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
    /// <summary>
    /// Client path: Idle, PreparingToConnect, Connecting, switching to ReceivingSendCallback while
    /// a write is pending. Server path: Idle, PreparingToWait, Waiting, then Connecting once a
    /// client is accepted. PreparingToClose lasts only while a close runs, and a successful close
    /// ends in Idle.
    /// </summary>
    public class TcpWorker : ITcpClientResponsibility, ISubject, ITcpServerResponsibility, ISocketOption
    {
        /// <summary>
        /// Replaced before each read and sized to the client's ReceiveBufferSize; only the first
        /// receiveSize bytes of a completed read are valid.
        /// </summary>
        private byte[] _receiveBuffer;

        /// <summary>
        /// An unconnected client created by ClearVariable; a server worker swaps it for the
        /// accepted client.
        /// </summary>
        private TcpClient _tcpClient;
        /// <summary>
        /// Set only by ListenProcess and cleared by ClearVariable.
        /// </summary>
        private TcpListener _tcpListener;

        /// <summary>
        /// The peer this worker is bound to; null means the worker is free. It is set by
        /// ConnectProcess, SetTimeout, SetOption, or on accept.
        /// </summary>
        private IHostInfo _host;

        /// <summary>
        /// Timeout in milliseconds; it is applied to the client at connect and used as the write
        /// timeout when greater than 0.
        /// </summary>
        private int _timeout;

        private ObservableCollection<ITcpCallback> _iTcpCallbackCollection
            = new ObservableCollection<ITcpCallback>();

        /// <summary>
        /// Buffers waiting to be written, in arrival order; Send fills it before and during the
        /// connect, and each completed write drains the next buffer.
        /// </summary>
        private Queue<byte[]> _dataQueue = new Queue<byte[]>();

        /// <summary>
        /// Send runs on the caller's thread and the connect and send callbacks on I/O threads; each
        /// takes this lock while it checks the state and then queues or starts a write.
        /// </summary>
        private readonly object _sendLock = new object();

        public TcpWorker()
        {
            ProcessState = TcpWorkerState.Idle;
            // ClearVariable creates the TcpClient, so the worker can be connected or configured
            // right after construction.
            ClearVariable();
        }

        /// <summary>
        /// Set only inside the worker; the controllers read it to find a free worker.
        /// </summary>
        public TcpWorkerState ProcessState
        {
            get; private set;
        }

        /// <summary>
        /// Makes the worker free again: queued data is dropped and a new TcpClient is created, so a
        /// closed client is never reused. ProcessState is left alone, so callers set it themselves.
        /// </summary>
        private void ClearVariable()
        {
            _dataQueue.Clear();
            _receiveBuffer = null;
            _tcpClient = new TcpClient();
            _tcpListener = null;
            _host = null;

            _timeout = 0;
        }

        /// <summary>
        /// With a bound host, nothing is cleared unless the worker is Idle, so a live connection
        /// survives this call.
        /// </summary>
        public void ReleaseTcpWorker()
        {
            if(_host == null)
            {
                // A listening worker has no host; its listener is stopped so the port is freed.
                if(_tcpListener != null)
                {
                    _tcpListener.Stop();
                }

                ProcessState = TcpWorkerState.Idle;
                ClearVariable();
                return;
            }
                
            if(ProcessState == TcpWorkerState.Idle)
            {
                ClearVariable();
            }
        }

        /// <summary>
        /// Subscribers run on the calling thread, which is often an I/O thread.
        /// </summary>
        private void TcpException(IHostInfo host, Exception e)
        {
            if(_iTcpCallbackCollection == null)
            {
                return;
            }

            foreach (ITcpCallback tcpCallback in _iTcpCallbackCollection)
            {
                tcpCallback.TcpException(host, e);
            }
        }

        private void TcpNotifyEvent(IHostInfo host, TcpCallbackType type, object data)
        {
            if(_iTcpCallbackCollection == null)
            {
                return;
            }

            foreach (ITcpCallback tcpCallback in _iTcpCallbackCollection)
            {
                tcpCallback.TcpNotifyEvent(host, type, data);
            }
        }

        //client
        private void Receive()
        {
            switch (ProcessState)
            {
                case TcpWorkerState.Idle:
                    break;

                case TcpWorkerState.PreparingToWait:
                    break;

                case TcpWorkerState.Waiting:
                    break;

                case TcpWorkerState.PreparingToClose:
                    break;

                case TcpWorkerState.Connecting:
                    ReceiveProcess();
                    break;

                case TcpWorkerState.PreparingToConnect:
                    break;

                case TcpWorkerState.ReceivingSendCallback:
                    ReceiveProcess();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Starts one asynchronous read; ReceiveCallback issues the next one, so at most one read
        /// is outstanding.
        /// </summary>
        private void ReceiveProcess()
        {
            if(_host == null || _tcpClient == null)
            {
                return;
            }

            try
            {
                NetworkStream networkStream = _tcpClient.GetStream();

                _receiveBuffer = new byte[_tcpClient.ReceiveBufferSize];

                networkStream.BeginRead(
                        _receiveBuffer,
                        0,
                        _tcpClient.ReceiveBufferSize,
                        new AsyncCallback(ReceiveCallback),
                        networkStream
                    );
            }
            catch(Exception e)
            {
                TcpException(_host, e);
            }
        }

        /// <summary>
        /// Example: with an 8192-byte buffer and 100 bytes received, Received carries a new
        /// 100-byte array, and another 8192-byte read is then started.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                NetworkStream networkStream
                    = (NetworkStream)ar.AsyncState;

                int receiveSize
                    = networkStream.EndRead(ar);

                // A read of zero bytes means the peer has closed: the connection is closed here
                // (Disconnected is raised) and no further read is issued.
                if (receiveSize == 0)
                {
                    Disconnect(_host);
                    return;
                }

                if (receiveSize > 0)
                {
                    byte[] receiveData
                        = new byte[receiveSize];

                    for(int count = 0; count < receiveSize; count++)
                    {
                        receiveData[count] = _receiveBuffer[count];
                    }

                    TcpNotifyEvent(_host, TcpCallbackType.Received, receiveData);                    
                }

                // Reading continues in this loop until a zero-byte read, a closed stream or an
                // error ends it.
                _receiveBuffer = new byte[_tcpClient.ReceiveBufferSize];

                networkStream.BeginRead(
                        _receiveBuffer,
                        0,
                        _tcpClient.ReceiveBufferSize,
                        new AsyncCallback(ReceiveCallback),
                        networkStream
                    );
            }
            catch(ObjectDisposedException) { }
            catch(Exception e)
            {
                TcpException(_host, e);
            }            
        }

        public void Connect(IHostInfo host)
        {
            // Uses the stored timeout, such as one set by SetTimeout; Send's implicit connect
            // comes through here.
            Connect(host, _timeout);
        }

        /// <summary>
        /// Acts only from Idle; while connecting, connected, listening or closing, the call is
        /// ignored.
        /// </summary>
        public void Connect(IHostInfo host, int timeout)
        {
            switch (ProcessState)
            {
                case TcpWorkerState.Idle:
                    ConnectProcess(host, timeout);
                    break;

                case TcpWorkerState.PreparingToWait:
                    break;

                case TcpWorkerState.Waiting:
                    break;

                case TcpWorkerState.PreparingToClose:
                    break;

                case TcpWorkerState.Connecting:
                    break;

                case TcpWorkerState.PreparingToConnect:
                    break;

                case TcpWorkerState.ReceivingSendCallback:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// A null host, a negative timeout, a null address or a negative port leaves the call
        /// without effect, apart from binding the host when the address check fails.
        /// </summary>
        private void ConnectProcess(IHostInfo host, int timeout)
        {
            if (host == null
                || timeout < 0)
            {
                return;
            }

            _host = host;

            _timeout = timeout;

            // For TcpClient, 0 means no timeout.
            _tcpClient.SendTimeout = _timeout;
            _tcpClient.ReceiveTimeout = _timeout;

            IPAddress ip
                = host.GetIPAddress().ToIPAddress();

            int port = host.GetPort();

            if (ip == null || port < 0)
            {
                return;
            }

            try
            {
                // Set before BeginConnect because the callback can run on another thread at any
                // point afterwards and acts only in PreparingToConnect.
                ProcessState = TcpWorkerState.PreparingToConnect;

                _tcpClient.BeginConnect(
                        ip,
                        port,
                        new AsyncCallback(ConnectCallback),
                        _tcpClient
                    );
            }
            catch (Exception e)
            {
                TcpException(host, e);
            }
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            // If Disconnect ran while the connect was pending, the state is Idle and the late
            // completion is dropped.
            switch (ProcessState)
            {
                case TcpWorkerState.Idle:
                    break;

                case TcpWorkerState.PreparingToWait:
                    break;

                case TcpWorkerState.Waiting:
                    break;

                case TcpWorkerState.PreparingToClose:
                    break;

                case TcpWorkerState.Connecting:
                    break;

                case TcpWorkerState.PreparingToConnect:
                    ConnectCallbackProcess(ar);
                    break;

                case TcpWorkerState.ReceivingSendCallback:
                    break;

                default:
                    break;
            }
        }

        private void ConnectCallbackProcess(IAsyncResult ar)
        {
            try
            {
                TcpClient tcpClient
                    = (TcpClient)ar.AsyncState;

                // Throws when the connect fails; the catch reports it and resets the worker to Idle.
                tcpClient.EndConnect(ar);

                // A completed but unconnected client puts the worker back to free with no event.
                if (!tcpClient.Connected)
                {
                    ProcessState = TcpWorkerState.Idle;
                    ClearVariable();
                    return;
                }

                // The state change, the first read and the flush of data queued during the connect
                // happen under the lock, so a Send on another thread either queues before the
                // flush or sees Connecting and writes itself.
                lock (_sendLock)
                {
                    ProcessState = TcpWorkerState.Connecting;

                    // Subscribers run while the lock is held; the controllers only queue to a
                    // Dispatcher, so they return quickly.
                    TcpNotifyEvent(_host, TcpCallbackType.Connected, null);

                    Receive();

                    if (_dataQueue.Count > 0)
                    {
                        SendProcess();
                    }
                }
            }
            catch (Exception e)
            {
                TcpException(_host, e);
                ProcessState = TcpWorkerState.Idle;
                ClearVariable();
            }
        }

        public void Send(IHostInfo host, byte[] data)
        {
            // Null or empty data is ignored, as is data for a host other than the bound one.
            if (host == null
                || data == null
                || data.Length == 0)
            {
                return;
            }

            if (_host != null && !_host.Equals(host))
            {
                return;
            }

            // Example: two quick Sends while Connecting write the first buffer and switch to
            // ReceivingSendCallback, so the second is queued and written by SendCallbackProcess,
            // which keeps the writes ordered and never overlapping.
            lock (_sendLock)
            {
                switch (ProcessState)
                {
                    case TcpWorkerState.Idle:
                        // Queued first, so ConnectCallbackProcess finds the data and writes it
                        // once connected.
                        _dataQueue.Enqueue(data);
                        Connect(host);
                        break;

                    // Listening states drop the data.
                    case TcpWorkerState.PreparingToWait:
                        break;

                    case TcpWorkerState.Waiting:
                        break;

                    case TcpWorkerState.PreparingToClose:
                        break;

                    case TcpWorkerState.Connecting:
                        _dataQueue.Enqueue(data);
                        SendProcess();
                        break;

                    case TcpWorkerState.PreparingToConnect:
                        _dataQueue.Enqueue(data);
                        break;

                    case TcpWorkerState.ReceivingSendCallback:
                        _dataQueue.Enqueue(data);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The caller must hold _sendLock, and all three callers do. The state changes before
        /// BeginWrite so that concurrent Sends queue instead of starting a second write.
        /// </summary>
        private void SendProcess()
        {
            if (_dataQueue.Count <= 0)
            {
                return;
            }

            try
            {
                NetworkStream networkStream
                    = _tcpClient.GetStream();

                // NetworkStream rejects a write timeout of 0, so the timeout is set only when it
                // is greater than 0; otherwise the stream keeps its default.
                if (_timeout > 0)
                {
                    networkStream.WriteTimeout = _timeout;
                }

                byte[] data = _dataQueue.Dequeue();

                ProcessState = TcpWorkerState.ReceivingSendCallback;

                networkStream.BeginWrite(
                        data,
                        0,
                        data.Length,
                        new AsyncCallback(SendCallback),
                        networkStream
                    );
            }
            catch(ObjectDisposedException)
            {

            }
            catch(Exception e)
            {
                TcpException(_host, e);
            }
        }
        
        private void SendCallback(IAsyncResult ar)
        {
            // After a disconnect the state is Idle, so a late write completion is ignored.
            switch (ProcessState)
            {
                case TcpWorkerState.Idle:
                    break;

                case TcpWorkerState.PreparingToWait:
                    break;

                case TcpWorkerState.Waiting:
                    break;

                case TcpWorkerState.PreparingToClose:
                    break;

                case TcpWorkerState.Connecting:
                    break;

                case TcpWorkerState.PreparingToConnect:
                    break;

                case TcpWorkerState.ReceivingSendCallback:
                    SendCallbackProcess(ar);
                    break;

                default:
                    break;
            }
        }

        private void SendCallbackProcess(IAsyncResult ar)
        {
            try
            {
                NetworkStream networkStream
                    = (NetworkStream)ar.AsyncState;

                // A write that failed throws here, and the catch reports it.
                networkStream.EndWrite(ar);

                // One Sent event is raised per written buffer, outside the lock.
                TcpNotifyEvent(_host, TcpCallbackType.Sent, null);

                lock (_sendLock)
                {
                    // Returning to Connecting before draining lets the next SendProcess set
                    // ReceivingSendCallback again for its own write.
                    ProcessState = TcpWorkerState.Connecting;

                    if (_dataQueue.Count > 0)
                    {
                        SendProcess();
                    }
                }
            }
            catch (Exception e)
            {
                TcpException(_host, e);
            }

        }

        /// <summary>
        /// Binds a free worker to the host. The timeout is applied to the client at the next
        /// connect and to later writes; an open socket's receive timeout is not changed.
        /// </summary>
        public void SetTimeout(IHostInfo host, int timeout)
        {
            if(host == null
                || timeout < 0)
            {
                return;
            }

            if (_host != null && !_host.Equals(host))
            {
                return;
            }

            _host = host;

            _timeout = timeout;
        }

        /// <summary>
        /// Acts only for the bound host and only in the client states; a worker that is just
        /// listening needs Close instead.
        /// </summary>
        public void Disconnect(IHostInfo host)
        {
            if(host == null
                || _host == null)
            {
                return;
            }

            if(!host.Equals(_host))
            {
                return;
            }

            switch (ProcessState)
            {
                case TcpWorkerState.Idle:
                    break;

                case TcpWorkerState.PreparingToWait:
                    break;

                case TcpWorkerState.Waiting:
                    break;

                case TcpWorkerState.PreparingToClose:
                    break;

                case TcpWorkerState.Connecting:
                    DisconnectProcess();
                    break;

                case TcpWorkerState.PreparingToConnect:
                    DisconnectProcess();
                    break;

                case TcpWorkerState.ReceivingSendCallback:
                    DisconnectProcess();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// PreparingToClose during Close makes the connect and send callbacks drop completions that
        /// close triggers. Disconnected is raised before ClearVariable so that _host still names
        /// the peer.
        /// </summary>
        private void DisconnectProcess()
        {
            try
            {
                ProcessState = TcpWorkerState.PreparingToClose;

                _tcpClient.Close();

                TcpNotifyEvent(_host, TcpCallbackType.Disconnected, null);

                ProcessState = TcpWorkerState.Idle;

                ClearVariable();
            }
            catch(Exception e)
            {
                TcpException(_host, e);
            }
        }

        /// <summary>
        /// Holds zero or one host; a new collection is built on each call.
        /// </summary>
        public ObservableCollection<IHostInfo> GetHostInfo()
        {
            ObservableCollection<IHostInfo> hostCollection
                = new ObservableCollection<IHostInfo>();

            if(_host != null)
            {
                hostCollection.Add(_host);
            }

            return hostCollection;
        }

        //server
        public void Listen(int port)
        {
            if(port < 0)
            {
                return;
            }

            switch (ProcessState)
            {
                case TcpWorkerState.Idle:
                    ProcessState = TcpWorkerState.PreparingToWait;
                    ListenProcess(port);
                    break;

                case TcpWorkerState.PreparingToWait:
                    break;

                case TcpWorkerState.Waiting:
                    break;

                case TcpWorkerState.PreparingToClose:
                    break;

                case TcpWorkerState.Connecting:
                    break;

                case TcpWorkerState.PreparingToConnect:
                    break;

                case TcpWorkerState.ReceivingSendCallback:
                    break;

                default:
                    break;
            }
        }

        private void ListenProcess(int port)
        {
            try
            {
                // IPAddress.Any accepts connections on every local interface.
                _tcpListener = new TcpListener(IPAddress.Any, port);

                _tcpListener.Start();

                _tcpListener.BeginAcceptTcpClient(
                        new AsyncCallback(ListenCallback),
                        _tcpListener
                    );

                ProcessState = TcpWorkerState.Waiting;
            }
            catch(Exception e)
            {
                TcpException(_host, e);
            }
        }

        private void ListenCallback(IAsyncResult ar)
        {
            // After Close the state is Idle, so the completion of the stopped listener's accept is
            // ignored.
            switch (ProcessState)
            {
                case TcpWorkerState.Idle:
                    break;

                case TcpWorkerState.PreparingToWait:
                    break;

                case TcpWorkerState.Waiting:
                    ListenCallbackProcess(ar);
                    break;

                case TcpWorkerState.PreparingToClose:
                    break;

                case TcpWorkerState.Connecting:
                    break;

                case TcpWorkerState.PreparingToConnect:
                    break;

                case TcpWorkerState.ReceivingSendCallback:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Accepts one client and stops the listener, so no further clients are taken. The worker
        /// becomes bound to the client's remote address and port and starts reading in Connecting,
        /// the same state a client reaches after connect.
        /// </summary>
        private void ListenCallbackProcess(IAsyncResult ar)
        {
            try
            {
                TcpListener tcpListener
                    = (TcpListener)ar.AsyncState;

                _tcpClient 
                    = tcpListener.EndAcceptTcpClient(ar);

                tcpListener.Stop();

                tcpListener = null;

                IPEndPoint ipEndPoint
                    = (IPEndPoint)_tcpClient.Client.RemoteEndPoint;

                IHostInfo host
                    = new HostInfo(ipEndPoint.Address.ToString(), ipEndPoint.Port);

                _host = host;

                TcpNotifyEvent(host, TcpCallbackType.Connected, null);

                ProcessState = TcpWorkerState.Connecting;

                Receive();
            }
            catch(Exception e)
            {
                // Resets the worker to free before reporting, so the exception is reported with
                // the host cleared.
                ProcessState = TcpWorkerState.Idle;
                ClearVariable();
                TcpException(_host, e);
            }
        }

        /// <summary>
        /// Acts only while Waiting; after a client has been accepted, the worker is in Connecting
        /// and needs Disconnect.
        /// </summary>
        public void Close()
        {
            switch (ProcessState)
            {
                case TcpWorkerState.Idle:
                    break;

                case TcpWorkerState.PreparingToWait:
                    break;

                case TcpWorkerState.Waiting:
                    CloseProcess();
                    break;

                case TcpWorkerState.PreparingToClose:
                    break;

                case TcpWorkerState.Connecting:
                    break;

                case TcpWorkerState.PreparingToConnect:
                    break;

                case TcpWorkerState.ReceivingSendCallback:
                    break;

                default:
                    break;
            }
        }

        private void CloseProcess()
        {
            if(_tcpListener == null)
            {
                return;
            }

            try
            {
                ProcessState = TcpWorkerState.PreparingToClose;

                _tcpListener.Stop();

                // Raised with _host, which listening does not set.
                TcpNotifyEvent(_host, TcpCallbackType.Disconnected, null);

                ProcessState = TcpWorkerState.Idle;
                ClearVariable();
            }
            catch(Exception e)
            {
                TcpException(_host, e);
            }
        }

        //ISubject
        public void RegisterCallback(object obj)
        {
            // Only a non-null ITcpCallback that is not already present is added; anything else is
            // ignored.
            if (obj == null)
            {
                return;
            }

            ITcpCallback tcpCallback
                = obj as ITcpCallback;

            if (tcpCallback == null)
            {
                return;
            }

            if (_iTcpCallbackCollection.Contains(tcpCallback))
            {
                return;
            }

            _iTcpCallbackCollection.Add(tcpCallback);
        }

        /// <summary>
        /// Unknown or non-callback objects are ignored, so releasing twice is harmless.
        /// </summary>
        public void ReleaseCallback(object obj)
        {
            if (obj == null)
            {
                return;
            }

            ITcpCallback tcpCallback
                = obj as ITcpCallback;

            if (tcpCallback == null)
            {
                return;
            }

            if (!_iTcpCallbackCollection.Contains(tcpCallback))
            {
                return;
            }

            _iTcpCallbackCollection.Remove(tcpCallback);
        }

        //ISocketOption
        public bool GetOption(IHostInfo host, 
            SocketOptionLevel level, SocketOptionName name, ref object value)
        {
            // True only when bound to this host; value comes from the current client's socket,
            // which before a connect is the new unconnected one.
            if (host == null
                || _host == null)
            {
                return false;
            }

            if (!host.Equals(_host))
            {
                return false;
            }

            value = _tcpClient.Client.GetSocketOption(level, name);

            return true;
        }

        public bool SetOption(IHostInfo host, 
            SocketOptionLevel level, SocketOptionName name, object value)
        {
            if(host == null)
            {
                return false;
            }

            // A free worker claims the host and sets the option on its not-yet-connected socket.
            // ConnectProcess later uses this same TcpClient, so the option is in place for the
            // connection.
            if(_host == null)
            {
                _host = host;
                _tcpClient.Client.SetSocketOption(level, name, value);
                return true;
            }

            if(host.Equals(_host))
            {
                _tcpClient.Client.SetSocketOption(level, name, value);
                return true;
            }

            return false;
        }
    }
}
