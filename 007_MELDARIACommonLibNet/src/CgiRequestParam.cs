/*
 * Carries the settings of one queued request from the controller's Get or Post to the worker that
 * runs it. A new instance uses a proxy and a 10000 ms timeout until the setters change them, and
 * leaves the credentials and data null.
 */
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
	public class CgiRequestParam
	{
		private CgiMethodType _method;
		private ICgiHostInfo _host;
		private ICgiPostDataCreator _data;
		private string _userName;
		private string _password;
		private int _timeout;
		private bool _useOfProxy;

		/// <summary>
		/// In milliseconds, as HttpWebRequest.Timeout expects. The worker later ignores values of
		/// zero or less and keeps the request's own timeout.
		/// </summary>
		private int _defaultTimeout = 10000;

		public CgiRequestParam()
		{
			this.InitRequestParam();
		}

		public CgiMethodType Method
		{
			get
			{
				return this._method;
			}
			set
			{
				this._method = value;
			}
		}

		public ICgiHostInfo Host
		{
			get
			{
				return this._host;
			}
			set
			{
				this._host = value;
			}
		}

		public ICgiPostDataCreator Data
		{
			get
			{
				return this._data;
			}
			set
			{
				this._data = value;
			}
		}

		public string UserName
		{
			get
			{
				return this._userName;
			}
			set
			{
				this._userName = value;
			}
		}

		public string PassWord
		{
			get
			{
				return this._password;
			}
			set
			{
				this._password = value;
			}
		}

		public int Timeout
		{
			get
			{
				return this._timeout;
			}
			set
			{
				this._timeout = value;
			}
		}

		public bool UseofProxy
		{
			get
			{
				return this._useOfProxy;
			}
			set
			{
				this._useOfProxy = value;
			}
		}

		private void InitRequestParam()
		{
			this.UseofProxy = true;
			this.Timeout = this._defaultTimeout;
		}
	}
}
