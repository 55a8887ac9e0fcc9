/*
 * Queues GET and POST requests and hands each one to a free worker from a fixed pool, then passes
 * each worker's results on to the registered listeners. Get and Post only enqueue a
 * CgiRequestParam. A background thread polls the queue every 10 ms and posts ExecuteSendProcess to
 * the dispatcher of the thread that built the controller; that method dequeues a request, marks a
 * worker busy and starts it. Workers report on thread-pool threads through the ICgiCallback
 * methods, which re-post onto the same dispatcher, so the busy list, the specifier list and the
 * listener calls all run on that thread. A busy worker is freed when the message or an exception
 * for its host arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Threading;

using System.Collections.ObjectModel;

using System.Net;

using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
	public class CgiController : ICgiCallback , ICgiResponsibility
	{
		/// <summary>
		/// Listeners that are notified on the dispatcher thread; RegisterCallback ignores
		/// duplicates.
		/// </summary>
		private ObservableCollection<ICgiCallback> _iCgiCallback;

		/// <summary>
		/// Copied into each request when it is enqueued, so a change through SetProxy affects only
		/// later Get and Post calls. InitRequestParam starts it at true.
		/// </summary>
		private bool _useOfProxy;

		private int _idCounter;

		/// <summary>
		/// The fixed pool built once in the constructor; each worker has this controller registered
		/// as its only callback.
		/// </summary>
		private ObservableCollection<CgiWorker> _cgiWorker;

		/// <summary>
		/// Workers that are running a request. A worker is free when it is in _cgiWorker but not in
		/// this list.
		/// </summary>
		private ObservableCollection<CgiWorker> _usedCgiWorker = new ObservableCollection<CgiWorker>();

		/// <summary>
		/// Pending requests in FIFO order; each run of ExecuteSendProcess takes at most one of
		/// them.
		/// </summary>
		private Queue<CgiRequestParam> _cgiRequestParam;
		private Thread _requestThread;
		/// <summary>
		/// Setting this ends the polling loop in CgiRequestThread.
		/// </summary>
		private ManualResetEvent _requestThreadEndEvent;

		/// <summary>
		/// One entry per running request, pairing the id given to its worker with the request's
		/// host, so a result reported only by host can be traced back to the worker.
		/// </summary>
		private ObservableCollection<CgiWorkerSpecifier> _cgiWorkerSpecifier = new ObservableCollection<CgiWorkerSpecifier>();

		/// <summary>
		/// The dispatcher of the thread that constructed the controller; every handler and
		/// ExecuteSendProcess is posted here.
		/// </summary>
		private Dispatcher _currentDispatcher;

		public CgiController(int workerSize)
		{
			this.CreateCgiWorker(workerSize);
			this._iCgiCallback = new ObservableCollection<ICgiCallback>();
			this._cgiRequestParam = new Queue<CgiRequestParam>();
			this.InitRequestParam();
			this.StartCgiRequestThread();
			this._currentDispatcher = Dispatcher.CurrentDispatcher;
		}

		/// <summary>
		/// Detaches from every worker so they stop calling back into this object, then signals the
		/// polling thread to exit.
		/// </summary>
		~CgiController()
		{
			IEnumerator enumerator = _cgiWorker.GetEnumerator();
			while (enumerator.MoveNext())
			{
				CgiWorker current = (CgiWorker)enumerator.Current;
				current.ReleaseCallback(this);
			}
			_requestThreadEndEvent.Set();
		}

		/// <summary>
		/// A workerSize of zero or less gives an empty pool; GetCgiWorker then returns null and
		/// every request stays queued.
		/// </summary>
		private void CreateCgiWorker(int workerSize)
		{
			this._cgiWorker = new ObservableCollection<CgiWorker>();
			this._idCounter = 0;
			for (int i = 0; i < workerSize; i++)
			{
				CgiWorker cgiWorker = new CgiWorker();
				this._cgiWorker.Add(cgiWorker);
				cgiWorker.RegisterCallback(this);
			}
		}

		private void InitRequestParam()
		{
			this._useOfProxy = true;
		}

		/// <summary>
		/// Returns the first free worker in pool order and marks it busy before returning it. It
		/// returns null when all workers are busy, and the caller then leaves the request in the
		/// queue.
		/// </summary>
		private CgiWorker GetCgiWorker()
		{
			IEnumerator enumerator = _cgiWorker.GetEnumerator();
			while (enumerator.MoveNext())
			{
				CgiWorker current = (CgiWorker)enumerator.Current;
				if (!this._usedCgiWorker.Contains(current))
				{
					this._usedCgiWorker.Add(current);
					return current;
				}
			}
			return null;
		}

		/// <summary>
		/// Frees the worker that ran the request for host. It takes the first specifier whose host
		/// is that same instance (a reference comparison) and removes it. It then takes the busy
		/// worker whose optionalObject equals the specifier's id. The ids are compared as object
		/// references, and they match because the specifier holds the same boxed value that
		/// ExecuteSendProcess stored in the worker.
		/// </summary>
		private void EndCgiWorker(ICgiHostInfo host)
		{
			CgiWorkerSpecifier cgiWorkerSpecifier = null;

			IEnumerator enumerator = _cgiWorkerSpecifier.GetEnumerator();

			while (enumerator.MoveNext())
			{
				CgiWorkerSpecifier current = (CgiWorkerSpecifier)enumerator.Current;
				if (current.CgiHostInfo == host)
				{
					cgiWorkerSpecifier = current;
					break;
				}
			}

			if (cgiWorkerSpecifier != null)
			{
				if (this._cgiWorkerSpecifier.Contains(cgiWorkerSpecifier))
				{
					this._cgiWorkerSpecifier.Remove(cgiWorkerSpecifier);
				}
			}
			else
			{
				// No request is running for this host, so no worker is freed.
				return;
			}

			CgiWorker cgiWorker = null;

			IEnumerator enumerator1 = _usedCgiWorker.GetEnumerator();

			while (enumerator1.MoveNext())
			{
				CgiWorker current = (CgiWorker)enumerator1.Current;
				if (current.optionalObject == cgiWorkerSpecifier.Specifier)
				{
					cgiWorker = current;
					break;
				}
			}
			if (cgiWorker != null)
			{
				if (this._usedCgiWorker.Contains(cgiWorker))
				{
					this._usedCgiWorker.Remove(cgiWorker);
				}
			}
		}

		/// <summary>
		/// Ids run 1, 2, … 65535. On the next call the counter becomes 65536, which exceeds the
		/// limit, so it resets to 0 and returns 0. The call after that returns 1 again, so ids
		/// repeat after 65536 calls.
		/// </summary>
		private int GetId()
		{
			this._idCounter++;
			if (this._idCounter > 65535)
			{
				this._idCounter = 0;
			}
			return this._idCounter;
		}

		private void StartCgiRequestThread()
		{
			this._requestThreadEndEvent = new ManualResetEvent(false);
			this._requestThread = new Thread(CgiRequestThread);
			// A background thread, so the polling loop does not keep the process alive.
			this._requestThread.IsBackground = true;
			this._requestThread.Start();
		}

		private void EndCgiRequestThread()
		{
			this._requestThreadEndEvent.Set();
		}

		private void CgiRequestThread()
		{
			try
			{
				// WaitOne(10) returns false after 10 ms without a signal, so the body runs about
				// every 10 ms until the end event is set.
				while (!this._requestThreadEndEvent.WaitOne(10))
				{
					if (this._cgiRequestParam.Count > 0)
					{
						// This is posted on every tick while the queue is non-empty, so several
						// posts may be pending before one runs. The empty-queue check in
						// ExecuteSendProcess makes the extra posts return. When all workers are
						// busy, a post does nothing and the request waits for a later tick.
						_currentDispatcher.BeginInvoke(new ExecuteSendProcessDelegate(ExecuteSendProcess));
					}
				}
			}
			catch
			{
			}
		}

		private delegate void ExecuteSendProcessDelegate();

		private void ExecuteSendProcess()
		{
			CgiWorker cgiWorker = null;
			CgiWorkerSpecifier cgiWorkerSpecifier = null;
			CgiRequestParam request = null;
			try
			{
				if (this._cgiRequestParam.Count == 0)
				{
					return;
				}
				cgiWorker = this.GetCgiWorker();
				if (cgiWorker != null)
				{
					request = this._cgiRequestParam.Dequeue();
					// A fresh id is stored in the worker so that EndCgiWorker can find this worker
					// again from the specifier.
					cgiWorker.optionalObject = this.GetId();
					if (request != null)
					{
						// The specifier is registered before the worker starts. Worker reports are
						// re-posted to this dispatcher and so run only after this method returns,
						// which means they always find the specifier.
						cgiWorkerSpecifier = new CgiWorkerSpecifier(cgiWorker.optionalObject, request.Host);
						this._cgiWorkerSpecifier.Add(cgiWorkerSpecifier);
						switch (request.Method)
						{
							case CgiMethodType.GET:
								this.StartGetProcess(cgiWorker, request);
								break;
							case CgiMethodType.POST:
								this.StartPostProcess(cgiWorker, request);
								break;
							default:
								break;
						}
					}
				}
			}
			catch (Exception e)
			{
				// The busy mark and the specifier are undone so the worker can take the next
				// request, and the failure goes to the listeners under the request's host.
				if (cgiWorkerSpecifier != null)
				{
					this._cgiWorkerSpecifier.Remove(cgiWorkerSpecifier);
				}
				if (cgiWorker != null)
				{
					this._usedCgiWorker.Remove(cgiWorker);
				}
				if (request != null)
				{
					foreach (ICgiCallback cgiCallback in this._iCgiCallback)
					{
						cgiCallback.CgiException(request.Host, e);
					}
				}
			}
		}

		private void StartGetProcess(CgiWorker cgiWorker, CgiRequestParam request)
		{
			// The proxy flag is applied per request because one worker serves many requests over
			// time.
			cgiWorker.SetProxy(request.UseofProxy);
			cgiWorker.Get(request.Host, request.UserName, request.PassWord, request.Timeout);
		}

		private void StartPostProcess(CgiWorker cgiWorker, CgiRequestParam request)
		{
			cgiWorker.SetProxy(request.UseofProxy);
			cgiWorker.Post(request.Host, request.Data, request.UserName, request.PassWord, request.Timeout);
		}

		private delegate void ReceiveCgiStatusDelegate(ICgiHostInfo host, HttpStatusCode code, string description);

		/// <summary>
		/// Runs on the dispatcher thread. Listeners are notified; the worker is not freed here.
		/// </summary>
		public void ReceiveCgiStatusHandler(ICgiHostInfo host, HttpStatusCode code, string description)
		{
			foreach (ICgiCallback cgiCallback in this._iCgiCallback)
			{
				cgiCallback.ReceiveCgiStatus(host, code, description);
			}
			// A status is always followed by a message or an exception for the same request, and
			// that handler frees the worker, which is still reading the body at this point.
		}

		private delegate void ReceiveCgiMessageDelegate(ICgiHostInfo host, HttpStatusCode code, string description, string recvMessage);

		/// <summary>
		/// Listeners get the body first; only then is the worker returned to the pool.
		/// </summary>
		public void ReceiveCgiMessageHandler(ICgiHostInfo host, HttpStatusCode code, string description, string recvMessage)
		{
			foreach (ICgiCallback cgiCallback in this._iCgiCallback)
			{
				cgiCallback.ReceiveCgiMessage(host, code, description, recvMessage);
			}
			this.EndCgiWorker(host);
		}

		private delegate void CgiExceptionDelegate(ICgiHostInfo host, Exception e);

		public void CgiExceptionHandler(ICgiHostInfo host, Exception e)
		{
			foreach (ICgiCallback cgiCallback in this._iCgiCallback)
			{
				cgiCallback.CgiException(host, e);
			}
			this.EndCgiWorker(host);
		}

		private delegate void CgiWebExceptionDelegate(ICgiHostInfo host, WebException e);

		public void CgiWebExceptionHandler(ICgiHostInfo host, WebException e)
		{
			foreach (ICgiCallback cgiCallback in this._iCgiCallback)
			{
				cgiCallback.CgiWebException(host, e);
			}
			this.EndCgiWorker(host);
		}

		/// <summary>
		/// Called by workers on thread-pool threads. It only posts the matching handler, so
		/// listener calls and list changes happen on the dispatcher thread. The three methods below
		/// work the same way.
		/// </summary>
		public void ReceiveCgiStatus(ICgiHostInfo host, HttpStatusCode code, string description)
		{
			this._currentDispatcher.BeginInvoke(new ReceiveCgiStatusDelegate(ReceiveCgiStatusHandler), host, code, description);
		}

		public void ReceiveCgiMessage(ICgiHostInfo host, HttpStatusCode code, string description, string recvMessage)
		{
			this._currentDispatcher.BeginInvoke(new ReceiveCgiMessageDelegate(ReceiveCgiMessageHandler),
				host, code, description, recvMessage);
		}

		public void CgiException(ICgiHostInfo host, Exception e)
		{
			this._currentDispatcher.BeginInvoke(new CgiExceptionDelegate(CgiExceptionHandler), host, e);
		}

		public void CgiWebException(ICgiHostInfo host, WebException e)
		{
			this._currentDispatcher.BeginInvoke(new CgiWebExceptionDelegate(CgiWebExceptionHandler), host, e);
		}

		public void RegisterCallback(ICgiCallback obj)
		{
			if (!this._iCgiCallback.Contains(obj))
			{
				this._iCgiCallback.Add(obj);
			}
		}

		public void ReleaseCallback(ICgiCallback obj)
		{
			if (this._iCgiCallback.Contains(obj))
			{
				this._iCgiCallback.Remove(obj);
			}
		}

		/// <summary>
		/// Only enqueues. The request is sent when a worker is free, with the default 10000 ms
		/// timeout, the current proxy setting and no credentials.
		/// </summary>
		public void Get(ICgiHostInfo host)
		{
			CgiRequestParam param = new CgiRequestParam()
			{
				Method = CgiMethodType.GET,
				Host = host,
				UseofProxy = this._useOfProxy,
			};
			this._cgiRequestParam.Enqueue(param);
		}

		public void Get(ICgiHostInfo host, int timeout)
		{
			CgiRequestParam param = new CgiRequestParam()
			{
				Method = CgiMethodType.GET,
				Host = host,
				UseofProxy = this._useOfProxy,
				Timeout = timeout,
			};
			this._cgiRequestParam.Enqueue(param);
		}

		public void Get(ICgiHostInfo host, string userName, string password)
		{
			CgiRequestParam param = new CgiRequestParam()
			{
				Method = CgiMethodType.GET,
				Host = host,
				UseofProxy = this._useOfProxy,
				UserName = userName,
				PassWord = password,
			};
			this._cgiRequestParam.Enqueue(param);
		}

		public void Get(ICgiHostInfo host, string userName, string password, int timeout)
		{
			CgiRequestParam param = new CgiRequestParam()
			{
				Method = CgiMethodType.GET,
				Host = host,
				UseofProxy = this._useOfProxy,
				UserName = userName,
				PassWord = password,
				Timeout = timeout,
			};
			this._cgiRequestParam.Enqueue(param);
		}

		/// <summary>
		/// No credentials are given. The data object is asked for its body and content type only
		/// when a worker runs the request.
		/// </summary>
		public void Post(ICgiHostInfo host, ICgiPostDataCreator data)
		{
			CgiRequestParam param = new CgiRequestParam()
			{
				UseofProxy = this._useOfProxy,
				Host = host,
				Method = CgiMethodType.POST,
				Data = data,
			};
			this._cgiRequestParam.Enqueue(param);
		}

		public void Post(ICgiHostInfo host, ICgiPostDataCreator data, int timeout)
		{
			CgiRequestParam param = new CgiRequestParam()
			{
				UseofProxy = this._useOfProxy,
				Host = host,
				Method = CgiMethodType.POST,
				Data = data,
				Timeout = timeout,
			};
			this._cgiRequestParam.Enqueue(param);
		}

		public void Post(ICgiHostInfo host, ICgiPostDataCreator data, string userName, string password)
		{
			CgiRequestParam param = new CgiRequestParam()
			{
				Host = host,
				Method = CgiMethodType.POST,
				Data = data,
				UseofProxy = this._useOfProxy,
				UserName = userName,
				PassWord = password,
			};
			this._cgiRequestParam.Enqueue(param);
		}

		public void Post(ICgiHostInfo host, ICgiPostDataCreator data, string userName, string password, int timeout)
		{
			CgiRequestParam param = new CgiRequestParam()
			{
				Host = host,
				Method = CgiMethodType.POST,
				UseofProxy = this._useOfProxy,
				Data = data,
				UserName = userName,
				PassWord = password,
				Timeout = timeout,
			};
			this._cgiRequestParam.Enqueue(param);
		}

		/// <summary>
		/// Affects requests enqueued after this call, not those already queued or running.
		/// </summary>
		public void SetProxy(bool value)
		{
			this._useOfProxy = value;
		}
	}
}
