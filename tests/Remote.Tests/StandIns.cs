// What SocketMng and CmdBuilder call in 012 outside them, for running them on Linux. Test-only.
// 012's App and ApplicationContext derive from WPF types, RemoteUnit calls them, and PcDataSetting is not in
// 012's build yet; none of them loads here.
using System;
using MelraRel.Remote.Control;

namespace MelraRel
{
    public static class App
    {
        // As 012's App.GetInnerException: the innermost exception.
        public static Exception GetInnerException(Exception e)
        {
            return e?.InnerException != null ? GetInnerException(e.InnerException) : e;
        }
    }

    public class PcDataSetting
    {
        public static PcDataSetting Instance { get; } = new PcDataSetting();
        // 012's defaults, but waits of 1 s instead of 30 s: no relay through the remote-maintenance service.
        public bool RemoteEnable { get; } = false;
        public int RemoteConnectWaitTime { get; } = 1000;
        public int RemoteReceiveWaitTime { get; } = 1000;
        public bool DetailLogOutput { get; } = true;
        public bool IsolatorSettings { get; } = false;
    }

    public class ApplicationContext
    {
        public static Remote.Unit.RemoteUnit ConnectedLeaderUnit { get; set; }
    }
}

namespace MelraRel.Remote.Unit
{
    // As 012's RemoteUnit for its SocketMng: the address and port from the settings, leader when its id is "0".
    public class RemoteUnit
    {
        private readonly string id_;

        public RemoteUnit(string id, string ipAddress, int port)
        {
            id_ = id;
            IpAddress = ipAddress;
            Port = port;
            SocketMng = new SocketMng(this);
        }

        public SocketMng SocketMng { get; }
        public string IpAddress { get; }
        public int Port { get; set; }
        public bool IsConnect { get { return SocketMng.IsConnect; } }

        public bool isLeader()
        {
            return id_ == "0";
        }
    }
}
