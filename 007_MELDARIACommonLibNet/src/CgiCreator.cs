/*
 * A factory in which each GetCgiWorker call builds a new controller with its own worker pool of
 * the given size and its own polling thread.
 */
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
	public class CgiCreator : ICgiCreator
	{
		private int _workersize;

		public CgiCreator(int workerSize)
		{
			this._workersize = workerSize;
		}

		public ICgiResponsibility GetCgiWorker()
		{
			return new CgiController(_workersize);
		}
	}
}
