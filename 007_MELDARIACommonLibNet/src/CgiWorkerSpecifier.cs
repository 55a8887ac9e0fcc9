/*
 * Pairs the id that a controller gave a busy worker with its request's host, so a result reported
 * by host leads back to that worker.
 */
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
	public class CgiWorkerSpecifier
	{
		public CgiWorkerSpecifier(object specifier, ICgiHostInfo host)
		{
			Specifier = specifier;
			CgiHostInfo = host;
		}

		public object Specifier
		{
			get;
			set;
		}
		public ICgiHostInfo CgiHostInfo
		{
			get;
			set;
		}
	}
}
