/*
 * Runs a one-connection TCP server on top of a single TcpWorker. Listen starts that worker
 * listening; the worker accepts one client and then acts as its connection, and Send, Disconnect
 * and the option calls reach it by host. Close stops a worker that is still listening. The
 * controller is the worker's callback and re-raises the worker's events to its own subscribers
 * through the Dispatcher of the constructing thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Windows.Threading;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
    public class TcpServerController : ITcpServerResponsibility, ISubject, ISocketOption, ITcpCallback
    {
        private delegate void TcpExceptionDelegate(IHostInfo host, Exception e);
        private Dispatcher _currentDispatcher;

        /// <summary>
        /// Holds exactly one worker, made by the constructor, so at most one listen or one
        /// connection exists at a time.
        /// </summary>
        private ObservableCollection<TcpWorker> _tcpWorkerCollection
            = new ObservableCollection<TcpWorker>();

        private ObservableCollection<ITcpCallback> _iTcpCallbackCollection
            = new ObservableCollection<ITcpCallback>();

        public TcpServerController()
        {
            // With one worker, a second Listen while it is waiting or connected finds no free
            // worker and does nothing.
            CreateTcpWorker(1);

            // The thread that builds the server is the one its subscribers are notified on.
            _currentDispatcher = Dispatcher.CurrentDispatcher;
        }

        private void CreateTcpWorker(int workerSize)
        {
            for (int count = 0; count < workerSize; count++)
            {
                TcpWorker tcpWorker
                    = new TcpWorker();

                // Registering the controller makes the worker's events arrive at TcpException and
                // TcpNotifyEvent below.
                tcpWorker.RegisterCallback(this);

                _tcpWorkerCollection.Add(tcpWorker);
            }
        }

        /// <summary>
        /// The finalizer unhooks the controller from the worker's callback list.
        /// </summary>
        ~TcpServerController()
        {
            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                tcpWorker.ReleaseCallback(this);
            }
        }

        /// <summary>
        /// Compares the host with the worker's single bound host; this is how calls find the
        /// accepted client, whose host is built from its remote address and port.
        /// </summary>
        private TcpWorker GetTcpWorker_HavingSameHost(IHostInfo host)
        {
            if (host == null)
            {
                return null;
            }

            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                if (tcpWorker.GetHostInfo().Count > 0
                    && host.Equals(tcpWorker.GetHostInfo()[0]))
                {
                    return tcpWorker;
                }
            }

            return null;
        }

        /// <summary>
        /// A listening worker has no host but is in the Waiting state, so it is not returned; only
        /// a fully idle worker is.
        /// </summary>
        private TcpWorker GetTcpWorker_HavingNoHost_IdleState()
        {
            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                if (tcpWorker.GetHostInfo().Count <= 0
                    && tcpWorker.ProcessState == TcpWorkerState.Idle)
                {
                    return tcpWorker;
                }
            }

            return null;
        }

        //ITcpServerResponsibility
        public void Listen(int port)
        {
            // Example: Listen(5000) on a new controller starts the worker. Further Listen calls
            // are ignored until the accepted client is disconnected or the listen is closed,
            // because either one returns the worker to Idle with no host.
            TcpWorker tcpWorker = GetTcpWorker_HavingNoHost_IdleState();

            if (tcpWorker != null)
            {
                tcpWorker.Listen(port);
            }
        }

        public void Send(IHostInfo host, byte[] data)
        {
            // Data for the accepted client goes to the worker bound to its address and port. If
            // the worker is free instead, it queues the data and opens an outgoing connection to
            // that host.
            TcpWorker tcpWorker = GetTcpWorker_HavingSameHost(host);

            if (tcpWorker != null)
            {
                tcpWorker.Send(host, data);
                return;
            }

            tcpWorker = GetTcpWorker_HavingNoHost_IdleState();

            if (tcpWorker != null)
            {
                tcpWorker.Send(host, data);
                return;
            }
        }

        public void SetTimeout(IHostInfo host, int timeout)
        {
            if (host == null
                || timeout < 0)
            {
                return;
            }

            // On a free worker, this binds the worker to the host, which then keeps Listen from
            // picking it.
            TcpWorker tcpWorker = GetTcpWorker_HavingSameHost(host);

            if (tcpWorker != null)
            {
                tcpWorker.SetTimeout(host, timeout);
                return;
            }

            tcpWorker = GetTcpWorker_HavingNoHost_IdleState();

            if (tcpWorker != null)
            {
                tcpWorker.SetTimeout(host, timeout);
                return;
            }
        }

        public void Disconnect(IHostInfo host)
        {
            // Ends the accepted connection; the worker ignores other hosts and does nothing while
            // it is only listening.
            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                tcpWorker.Disconnect(host);
            }
        }

        /// <summary>
        /// Stops a worker that is listening; a worker that already holds an accepted client ignores
        /// this and needs Disconnect.
        /// </summary>
        public void Close()
        {
            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                tcpWorker.Close();
            }
        }

        public ObservableCollection<IHostInfo> GetHostInfo()
        {
            // A new collection with the accepted client's host, or empty while listening or idle.
            ObservableCollection<IHostInfo> hostCollection
                = new ObservableCollection<IHostInfo>();

            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                foreach (IHostInfo host in tcpWorker.GetHostInfo())
                {
                    hostCollection.Add(host);
                }
            }

            return hostCollection;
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
        public bool GetOption(IHostInfo host, SocketOptionLevel level, SocketOptionName name, ref object value)
        {
            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                // True only if the worker is bound to the host, so it fails while the server is
                // only listening.
                if (tcpWorker.GetOption(host, level, name, ref value))
                {
                    return true;
                }
            }

            return false;
        }

        public bool SetOption(IHostInfo host, SocketOptionLevel level, SocketOptionName name, object value)
        {
            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                // A worker with no host accepts and becomes bound to the host, which keeps it from
                // being chosen by a later Listen.
                if (tcpWorker.SetOption(host, level, name, value))
                {
                    return true;
                }
            }

            return false;
        }

        //ITcpCallback
        public void TcpException(IHostInfo host, Exception e)
        {
            // Called on I/O threads; the handler is queued to the constructing thread's Dispatcher
            // and runs later.
            _currentDispatcher
                .BeginInvoke(new TcpExceptionDelegate(TcpExceptionHandler), host, e);
        }

        private void TcpExceptionHandler(IHostInfo host, Exception e)
        {
            foreach (ITcpCallback tcpCallback in _iTcpCallbackCollection)
            {
                tcpCallback.TcpException(host, e);
            }
        }

        private delegate void TcpNotifyEventDelegate(IHostInfo host, TcpCallbackType type, object data);
        public void TcpNotifyEvent(IHostInfo host, TcpCallbackType type, object data)
        {
            // Connected, Received, Sent and Disconnected from the worker all take this path, in
            // the order the worker raised them.
            _currentDispatcher
                .BeginInvoke(new TcpNotifyEventDelegate(TcpNotifyEventHandler), host, type, data);
        }

        private void TcpNotifyEventHandler(IHostInfo host, TcpCallbackType type, object data)
        {
            foreach (ITcpCallback tcpCallback in _iTcpCallbackCollection)
            {
                tcpCallback.TcpNotifyEvent(host, type, data);
            }
        }
    }
}
