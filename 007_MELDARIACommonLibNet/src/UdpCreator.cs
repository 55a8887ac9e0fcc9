/*
 * Returns a new UdpWorker for both the client and server roles.
 */
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net
{
    public class UdpCreator : IUdpCreator
    {
        public IUdpClientResponsibility GetUdpClient()
        {
            return new UdpWorker();
        }

        public IUdpServerResponsibility GetUdpServer()
        {
            return new UdpWorker();
        }
    }
}
