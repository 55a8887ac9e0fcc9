/*
 * Hands out controllers: each client call builds a new TcpClientController with the default or the
 * given pool size, and each server call builds a new TcpServerController.
 */
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{ 
    public class TcpCreator : ITcpCreator
    {
        /// <summary>
        /// Not checked here; a value of 0 or less makes GetTcpClient() throw from the controller's
        /// constructor.
        /// </summary>
        private int _defaultClientWorkerSize;

        public TcpCreator(int defaultClientWorkerSize)
        {
            _defaultClientWorkerSize = defaultClientWorkerSize;
        }

        public ITcpClientResponsibility GetTcpClient()
        {
            return new TcpClientController(_defaultClientWorkerSize);
        }

        public ITcpClientResponsibility GetTcpClient(int workerSize)
        {
            return new TcpClientController(workerSize);
        }

        public ITcpServerResponsibility GetTcpServer()
        {
            return new TcpServerController();
        }
    }
}
