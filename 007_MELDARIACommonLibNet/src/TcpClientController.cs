/*
 * Routes client-side TCP calls for many peers onto a fixed pool of TcpWorker objects, each of
 * which serves one peer at a time. Connect, Send and SetTimeout go to the worker already bound to
 * the host, or else to the first worker that has no host and is Idle. Disconnect and the
 * socket-option calls are offered to the workers in pool order. The controller registers itself as
 * the callback of every worker and re-raises their events to its own subscribers. It does this by
 * queuing them to the Dispatcher of the thread that built it, rather than calling subscribers on
 * the socket I/O threads.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Windows.Threading;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
    public class TcpClientController : ITcpClientResponsibility, ISubject, ISocketOption, ITcpCallback
    {
        /// <summary>
        /// BeginInvoke takes a Delegate plus an argument list, so the exception event is wrapped in
        /// this delegate type to be queued.
        /// </summary>
        private delegate void TcpExceptionDelegate(IHostInfo host, Exception e);
        /// <summary>
        /// Dispatcher of the thread that ran the constructor; every worker event is marshalled to
        /// it.
        /// </summary>
        private Dispatcher _currentDispatcher;

        /// <summary>
        /// The pool is filled once by the constructor and never resized, so its size caps how many
        /// hosts can be served at once.
        /// </summary>
        private ObservableCollection<TcpWorker> _tcpWorkerCollection
            = new ObservableCollection<TcpWorker>();

        /// <summary>
        /// Subscribers of this controller; RegisterCallback keeps each one in the list at most
        /// once.
        /// </summary>
        private ObservableCollection<ITcpCallback> _iTcpCallbackCollection
            = new ObservableCollection<ITcpCallback>();

        /// <summary>
        /// A workerSize of 0 or less throws ArgumentOutOfRangeException before any worker is made;
        /// a workerSize of 4 gives four workers, so at most four hosts at a time.
        /// </summary>
        public TcpClientController(int workerSize)
        {
            if (workerSize > 0)
            {
                CreateTcpWorker(workerSize);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            // The thread that builds the controller is the one its subscribers are notified on.
            _currentDispatcher = Dispatcher.CurrentDispatcher;
        }

        private void CreateTcpWorker(int workerSize)
        {
            for (int count = 0; count < workerSize; count++)
            {
                TcpWorker tcpWorker
                    = new TcpWorker();

                // Registering the controller makes each worker's events arrive at TcpException and
                // TcpNotifyEvent below.
                tcpWorker.RegisterCallback(this);

                _tcpWorkerCollection.Add(tcpWorker);
            }
        }

        /// <summary>
        /// The finalizer unhooks the controller from each worker's callback list.
        /// </summary>
        ~TcpClientController()
        {
            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                tcpWorker.ReleaseCallback(this);
            }
        }

        /// <summary>
        /// A worker reports at most one host, so only its first entry is compared with Equals; the
        /// first match in pool order wins, and a null host gives null.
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
        /// Picks a worker that is both unbound and Idle; a worker that is listening, connecting or
        /// connected is skipped even if it has no host.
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

        //ITcpClientResponsibility
        public void Connect(IHostInfo host)
        {
            // Passes a timeout of 0, which replaces any timeout stored by SetTimeout for that
            // host; for TcpClient, 0 means no timeout.
            Connect(host, 0);
        }

        /// <summary>
        /// Example: with worker A bound to host H and worker B free, Connect(H) goes to A, which
        /// acts only if A is Idle, and Connect(K) goes to B. If no worker matches, the call does
        /// nothing.
        /// </summary>
        public void Connect(IHostInfo host, int timeout)
        {
            TcpWorker tcpWorker = GetTcpWorker_HavingSameHost(host);

            if(tcpWorker != null)
            {
                tcpWorker.Connect(host, timeout);
                return;
            }

            tcpWorker = GetTcpWorker_HavingNoHost_IdleState();

            if(tcpWorker != null)
            {
                tcpWorker.Connect(host, timeout);
                return;
            }
        }

        /// <summary>
        /// A free worker that is given data queues it and connects to the host itself, so Send
        /// needs no prior Connect; that implicit connect uses the timeout stored in the worker.
        /// </summary>
        public void Send(IHostInfo host, byte[] data)
        {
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

        /// <summary>
        /// Setting a timeout on a free worker binds that worker to the host, so later Connect and
        /// Send calls for the host are routed to it.
        /// </summary>
        public void SetTimeout(IHostInfo host, int timeout)
        {
            if(host == null
                || timeout < 0)
            {
                return;
            }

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

        /// <summary>
        /// Every worker is asked; each one ignores hosts other than its own, so only the bound
        /// worker closes.
        /// </summary>
        public void Disconnect(IHostInfo host)
        {
            foreach(TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                tcpWorker.Disconnect(host);
            }
        }

        /// <summary>
        /// A new collection is built on each call, with one entry per bound worker; changing it
        /// does not affect the pool.
        /// </summary>
        public ObservableCollection<IHostInfo> GetHostInfo()
        {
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
            // ignored without error.
            if(obj == null)
            {
                return;
            }

            ITcpCallback tcpCallback
                = obj as ITcpCallback;

            if(tcpCallback == null)
            {
                return;
            }

            if(_iTcpCallbackCollection.Contains(tcpCallback))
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
            // The first worker that reports success fills value and ends the search; a worker
            // succeeds only when it is bound to the host, so false means no worker serves that
            // host.
            foreach(TcpWorker tcpWorker in _tcpWorkerCollection)
            {
                if(tcpWorker.GetOption(host, level, name, ref value))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stops at the first worker that accepts. A worker accepts when it is bound to the host,
        /// or when it has no host yet, in which case it becomes bound to the host.
        /// </summary>
        public bool SetOption(IHostInfo host, SocketOptionLevel level, SocketOptionName name, object value)
        {
            foreach (TcpWorker tcpWorker in _tcpWorkerCollection)
            {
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
            // Workers call this on I/O threads; BeginInvoke returns at once, and
            // TcpExceptionHandler runs later on the dispatcher thread.
            _currentDispatcher
                .BeginInvoke(new TcpExceptionDelegate(TcpExceptionHandler), host, e);
        }

        /// <summary>
        /// Runs on the dispatcher thread, so subscribers see exceptions in the order the workers
        /// queued them.
        /// </summary>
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
            // The same marshalling as the exception path; data, such as the received byte array
            // for Received, is handed to the handler as is.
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
