// What the FTP client (Remote/Ftp/FTP.cs) calls in 012 outside it, for running it on Linux. Test-only.
// 012's App derives from a WPF Application and its PcDataSetting holds WPF values; neither loads here.
using System;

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
        // 012's defaults: no relay through the remote-maintenance service, 30 s waits (shortened here).
        public bool RemoteEnable { get; } = false;
        public int RemoteReceiveWaitTime { get; } = 5000;
        public int FtpConnectTimeout { get; } = 5000;
    }
}
