/*
 * Sends one HTTP GET or POST with HttpWebRequest and reports its status, its body or its failure
 * to the registered callbacks. Each request is a chain of Task.Run steps: an optional body write,
 * then GetResponse, then EndGetProcess, which reports the status, reads the body as Shift_JIS text
 * and reports that. Every step catches its own exceptions, reports them and returns null, and the
 * next continuation treats null as the end of the chain. Host, timeout and proxy setting are
 * instance fields set by the public Get and Post and read by the later steps.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
	/// <summary>
	/// Performs one request at a time, running the delegates through Task.Run (.NET has no
	/// delegate BeginInvoke). Results and errors go to the registered callbacks on thread-pool
	/// threads.
	/// </summary>
	public class CgiWorker : ICgiResponsibility
	{
		private ObservableCollection<ICgiCallback> _iCgiCallback;

		private ICgiHostInfo _host;

		/// <summary>
		/// When false, SetTimeoutAndProxy sets Proxy to null, which makes HttpWebRequest connect
		/// directly.
		/// </summary>
		private bool _useOfProxy;

		/// <summary>
		/// In milliseconds. It is only changed by the timeout overloads, so a later call without a
		/// timeout reuses the last value given.
		/// </summary>
		private int _timeout;

		private int _defaultTimeout = 10000;

		/// <summary>
		/// The controller stores its request id here while the worker is busy; the worker itself
		/// never reads it.
		/// </summary>
		public object optionalObject
		{
			get;
			set;
		}

		/// <summary>
		/// The response body is always decoded with this encoding, whatever charset the server
		/// declares.
		/// </summary>
		private string encodingCodepage = "Shift_JIS";

		/// <summary>
		/// .NET (Core) offers Shift_JIS only once the code-pages provider is registered.
		/// </summary>
		static CgiWorker()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public CgiWorker()
		{
			this._iCgiCallback = new ObservableCollection<ICgiCallback>();
			this._host = null;
			this._useOfProxy = true;
			this._timeout = this._defaultTimeout;
			this.optionalObject = null;
		}



		private void BeginGetProcess(string requestUrl, string userName, string password)
		{
			try
			{
				HttpWebRequest result = (HttpWebRequest)WebRequest.Create(requestUrl);
				SetAuthentiCation(result, userName, password);
				SetTimeoutAndProxy(result);
				result.KeepAlive = false;
				GetResponseAsyncDelegate @delegate = new GetResponseAsyncDelegate(GetWebResponse);
				// The response is fetched on a thread-pool thread and the continuation passes the
				// result to GetResponseCallback. Exceptions caught here come only from building
				// the request, such as a malformed URL.
				Task.Run(() => @delegate(result)).ContinueWith(GetResponseCallback);
			}
			catch (WebException e)
			{
				CatchWebException(e);
				return;
			}
			catch (Exception e2)
			{
				CatchException(e2);
				return;
			}
		}

		private void EndGetProcess(HttpWebResponse httpWebResponse)
		{
			Stream stream = null;
			StreamReader streamReader = null;
			// One local copy of the host is used for both the status report and the message
			// report.
			ICgiHostInfo host = this._host;
			try
			{
				HttpStatusCode statusCode = httpWebResponse.StatusCode;
				string statusDescription = httpWebResponse.StatusDescription;
				foreach (var cb in GetCallbacks())
				{
					// The status goes out before the body is read. If reading then fails, the
					// listeners get an exception after the status.
					cb.ReceiveCgiStatus(host, statusCode,statusDescription);
				}
				stream = httpWebResponse.GetResponseStream();
				// GetEncoding("Shift_JIS") works only because the static constructor registered
				// the code-pages provider.
				streamReader = new StreamReader(stream, Encoding.GetEncoding(this.encodingCodepage));
				string recvMessage = streamReader.ReadToEnd();
				foreach (var cb in GetCallbacks())
				{
					cb.ReceiveCgiMessage(host, statusCode, statusDescription, recvMessage);
				}
				return;
			}
			catch (WebException e)
			{
				CatchWebException(e);
				return;
			}
			catch (Exception e2)
			{
				CatchException(e2);
				return;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
				if (streamReader != null)
				{
					streamReader.Close();
				}
			}
		}

		/// <summary>
		/// GetResponse throws WebException for error status codes and timeouts, so those reach the
		/// callbacks as CgiWebException and no status report is made. A null return tells
		/// GetResponseCallback that the failure has already been reported.
		/// </summary>
		private HttpWebResponse GetWebResponse(WebRequest request)
		{
			try
			{
				return (HttpWebResponse)(request.GetResponse());
			}
			catch (WebException e)
			{
				CatchWebException(e);
				return null;
			}
			catch (Exception e2)
			{
				CatchException(e2);
				return null;
			}
		}

		private delegate HttpWebResponse GetResponseAsyncDelegate(WebRequest webRequest);

		/// <summary>
		/// GetResult rethrows the task's exception directly, without wrapping it in an
		/// AggregateException. A null response means GetWebResponse already reported a failure, so
		/// the chain stops.
		/// </summary>
		private void GetResponseCallback(Task<HttpWebResponse> ar)
		{
			try
			{
				HttpWebResponse httpWebResponse = ar.GetAwaiter().GetResult();
				if (httpWebResponse == null)
				{
					return;
				}
				this.EndGetProcess(httpWebResponse);
			}
			catch (WebException e)
			{
				CatchWebException(e);
			}
			catch (Exception e2)
			{
				CatchException(e2);
			}
		}

		/// <summary>
		/// Without credentials, the body is POSTed to requestUrl through WriteData. With both
		/// userName and password, WriteAuthenticatedData builds and sends its own POST to the host
		/// URL. Either way, EndPostProcess then fetches the response.
		/// </summary>
		private void BeginPostProcess(string requestUrl, ICgiPostDataCreator data, string userName, string password)
		{
			try
			{
				HttpWebRequest httpWebRequest = null;
				string hostAddress = this.GetHostAddress();
				if (userName == null || password == null || hostAddress == null)
				{
					httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
				}
				else
				{
					httpWebRequest = (HttpWebRequest)WebRequest.Create(hostAddress);
					this.SetAuthentiCation(httpWebRequest, userName, password);
				}
				this.SetTimeoutAndProxy(httpWebRequest);
				httpWebRequest.KeepAlive = false;
				if (userName == null || password == null)
				{
					httpWebRequest.Method = "POST";
					httpWebRequest.ContentType = data.GetContentType();
					// A null body gives a ContentLength of 0, and WriteData then writes nothing.
					byte[] postData = data.GetPostData();

					if (postData == null)
					{
						httpWebRequest.ContentLength = 0;
					}
					else
					{
						httpWebRequest.ContentLength = postData.Length;
					}
					WriteDataAsyncDelegate @delegate = new WriteDataAsyncDelegate(WriteData);
					Task.Run(() => @delegate(httpWebRequest, postData)).ContinueWith(WriteDataCallback);
				}
				else
				{
					// This request is only passed to WriteAuthenticatedData, which replaces it
					// with a new POST to the host URL, so this Method value is not what gets sent.
					httpWebRequest.Method = "GET";
					WriteAuthenticatedDataAsyncDelegate @delegate2 = new WriteAuthenticatedDataAsyncDelegate(WriteAuthenticatedData);
					Task.Run(() => @delegate2(httpWebRequest, data, userName, password)).ContinueWith(WriteAuthenticatedDataCallback);
				}
			}
			catch (WebException e)
			{
				CatchWebException(e);
				return;
			}
			catch (Exception e2)
			{
				CatchException(e2);
				return;
			}
		}

		/// <summary>
		/// The second stage of a POST: once the body is written, the response is fetched exactly as
		/// for a GET and ends in EndGetProcess.
		/// </summary>
		private void EndPostProcess(HttpWebRequest httpWebRequest)
		{
			try
			{
				GetResponseAsyncDelegate @delegate = new GetResponseAsyncDelegate(GetWebResponse);
				Task.Run(() => @delegate(httpWebRequest)).ContinueWith(GetResponseCallback);
			}
			catch (WebException e)
			{
				CatchWebException(e);
				return;
			}
			catch (Exception e2)
			{
				CatchException(e2);
				return;
			}
		}

		private WebRequest WriteData(WebRequest request, byte[] data)
		{
			try
			{
				Stream requestStream = request.GetRequestStream();
				if (data != null)
				{
					requestStream.Write(data, 0, data.Length);
				}
				// The request stream must be closed to finish the body before GetResponse is
				// called.
				requestStream.Close();
				return request;
			}
			catch (WebException e)
			{
				CatchWebException(e);
				return null;
			}
			catch (Exception e2)
			{
				CatchException(e2);
				return null;
			}
		}

		private delegate WebRequest WriteDataAsyncDelegate(WebRequest webRequest, byte[] data);

		private WebRequest WriteAuthenticatedData(WebRequest request, ICgiPostDataCreator data, string userName, string password)
		{
			try
			{
				byte[] postData = data.GetPostData();
				// The request parameter is overwritten here, so the caller's request object is not
				// the one sent.
				request = (HttpWebRequest)WebRequest.Create(this._host.GetUrl());
				request.PreAuthenticate = true;
				(request as HttpWebRequest).KeepAlive = false;
				this.SetAuthentiCation(request, userName, password);
				this.SetTimeoutAndProxy(request);
				request.Method = "POST";
				request.ContentType = data.GetContentType();
				request.ContentLength = postData.Length;
				// WriteData returns null on failure, which ends the chain in
				// WriteAuthenticatedDataCallback.
				request = this.WriteData(request, postData);
				return request;
			}
			catch (WebException e)
			{
				CatchWebException(e);
				return null;
			}
			catch (Exception e2)
			{
				CatchException(e2);
				return null;
			}
		}

		private delegate WebRequest WriteAuthenticatedDataAsyncDelegate(WebRequest webRequest, ICgiPostDataCreator data, string userName, string password);

		private void WriteDataCallback(Task<WebRequest> ar)
		{
			try
			{
				// A null result means WriteData already reported a failure, so there is nothing
				// more to send.
				HttpWebRequest httpWebRequest = (HttpWebRequest)ar.GetAwaiter().GetResult();
				if (httpWebRequest == null)
				{
					return;
				}
				this.EndPostProcess(httpWebRequest);
			}
			catch (WebException e)
			{
				CatchWebException(e);
			}
			catch (Exception e2)
			{
				CatchException(e2);
			}
		}

		private void WriteAuthenticatedDataCallback(Task<WebRequest> ar)
		{
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)ar.GetAwaiter().GetResult();
				if (httpWebRequest == null)
				{
					return;
				}
				this.EndPostProcess(httpWebRequest);
			}
			catch (WebException e)
			{
				CatchWebException(e);
				return;
			}
			catch (Exception e2)
			{
				CatchException(e2);
				return;
			}
		}

		private void SetAuthentiCation(WebRequest request, string userName, string password)
		{
			// Credentials are set only when both values are non-null; a user name without a
			// password sends none.
			if (userName != null && password != null)
			{
				request.Credentials = new NetworkCredential(userName, password);
			}
		}

		private void SetTimeoutAndProxy(WebRequest request)
		{
			// A timeout of zero or less leaves the library's default timeout on the request.
			if (this._timeout > 0)
			{
				request.Timeout = this._timeout;
			}
			if (!this._useOfProxy)
			{
				request.Proxy = null;
			}
		}

		private string GetHostAddress()
		{
			if (this._host == null)
			{
				return null;
			}

			IPAddress ipAddr = null;
			if (!IPAddress.TryParse(this._host.GetIPAddress(), out ipAddr))
			{
				return null;
			}
			switch (ipAddr.AddressFamily)
			{
				case AddressFamily.InterNetwork:
					return "http://" + this._host.GetIPAddress() + ":" + this._host.GetPort().ToString() + "/";					
				case AddressFamily.InterNetworkV6:
					return "http://[" + this._host.GetIPAddress() + "]:" + this._host.GetPort().ToString() + "/";					
				default:
					return null;
			}
		}

		private void CatchWebException(WebException e)
		{
			// Failures are reported under the host of the current request, read at the moment of
			// the call.
			if (this._iCgiCallback != null)
			{
				foreach (var cb in GetCallbacks())
				{
					cb.CgiWebException(this._host, e);
				}
			}
		}

		private void CatchException(Exception e)
		{
			if (this._iCgiCallback != null)
			{
				foreach (var cb in GetCallbacks())
				{
					cb.CgiException(this._host, e);
				}
			}
		}

		/// <summary>
		/// Copies the list under the lock so callbacks can be registered or released from other
		/// threads while a report loops over the copy.
		/// </summary>
		private ICgiCallback[] GetCallbacks()
		{
			lock (this._iCgiCallback)
			{
				ICgiCallback[] copy = new ICgiCallback[this._iCgiCallback.Count];
				this._iCgiCallback.CopyTo(copy, 0);
				return copy;
			}
		}

		public void RegisterCallback(ICgiCallback obj)
		{
			lock (this._iCgiCallback)
			{
				if (!this._iCgiCallback.Contains(obj))
				{
					this._iCgiCallback.Add(obj);
				}
			}
		}

		public void ReleaseCallback(ICgiCallback obj)
		{
			lock (this._iCgiCallback)
			{
				if (this._iCgiCallback.Contains(obj))
				{
					this._iCgiCallback.Remove(obj);
				}
			}
		}

		/// <summary>
		/// Sends without credentials and keeps the timeout from the previous call.
		/// </summary>
		public void Get(ICgiHostInfo host)
		{
			this.Get(host, null, null);
		}

		public void Get(ICgiHostInfo host, int timeout)
		{
			this.Get(host, null, null, timeout);
		}

		public void Get(ICgiHostInfo host, string userName, string password)
		{
			// The host is stored before the request starts because GetHostAddress and the error
			// reports read it.
			this._host = host;
			this.BeginGetProcess(host.GetUrl(), userName, password);
		}

		public void Get(ICgiHostInfo host, string userName, string password, int timeout)
		{
			this._timeout = timeout;
			this.Get(host, userName, password);
		}

		public void Post(ICgiHostInfo host, ICgiPostDataCreator data)
		{
			this.Post(host, data, null, null);
		}

		public void Post(ICgiHostInfo host, ICgiPostDataCreator data, int timeout)
		{
			this.Post(host, data, null, null, timeout);
		}

		public void Post(ICgiHostInfo host, ICgiPostDataCreator data, string userName, string password)
		{
			this._host = host;
			this.BeginPostProcess(host.GetUrl(), data, userName, password);
		}

		public void Post(ICgiHostInfo host, ICgiPostDataCreator data, string userName, string password, int timeout)
		{
			this._timeout = timeout;
			this.Post(host, data, userName, password);
		}

		public void SetProxy(bool value)
		{
			this._useOfProxy = value;
		}
	}
}
