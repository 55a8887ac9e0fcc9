// What RemoteUnit, its FTP client (Remote/Ftp) and its command channel (SocketMng) call in 012 outside them, for
// running them on Linux. Test-only. 012's App, ApplicationContext and ProgressWaitWorkerDialog derive from WPF types,
// and its PcDataSetting, AppConst, XDocMan and UnitStateDataManager hold or load WPF values; none of them loads here.
// Remote.Tests links this file too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MelraRel.Remote.Unit;

namespace System.Windows.Controls
{
    // RemoteUnit.cs names this WPF namespace in a using; it uses nothing from it.
}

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
        public int RemoteConnectWaitTime { get; } = 5000;
        public int RemoteReceiveWaitTime { get; } = 5000;
        public int FtpConnectTimeout { get; } = 5000;
        public int PcToolPort { get; } = 50000;
        public bool DetailLogOutput { get; } = true;
        public bool IsolatorSettings { get; } = false;
        public string RMLabelPath { get; set; }
    }

    public class ApplicationContext
    {
        public enum ConnectStatusType { none = 0, connecting = 1, connected = 2 }

        public static ApplicationContext Instance { get; } = new ApplicationContext();
        public static RemoteUnit ConnectedLeaderUnit { get; set; }
        public ConnectStatusType ConnectStatus { get; set; }
        public uint FwVersion { get; set; } = 0xFFFFFFFF;

        // As 012's ApplicationContext.GetSumValueFromSumFile: the first line in hex.
        public static bool GetSumValueFromSumFile(string sumfile, out uint value)
        {
            value = uint.MaxValue;
            try
            {
                value = uint.Parse(File.ReadLines(sumfile).FirstOrDefault(), System.Globalization.NumberStyles.HexNumber);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    public static class AppConst
    {
        public enum HistoryKind { Operation = 0, Fault = 1 }
        public static readonly int PagePatternMax = 1024;
        public static readonly int EmergencyPatternMax = 1024;
    }

    public class XDocMan
    {
        public static XDocMan Instance { get; } = new XDocMan();
        public XDocument Xdoc { get; set; }

        // As 012's XDocMan.Binary.IsBinaryFile: a 128-byte header with the signature at byte 32.
        public static bool IsBinaryFile(string path)
        {
            try
            {
                var header = File.ReadAllBytes(path);
                return header.Length >= 128 && Encoding.ASCII.GetString(header, 32, 13) == "VX-3000SYSTEM";
            }
            catch
            {
                return false;
            }
        }
    }

    public class UnitStateDataManager
    {
        public static UnitStateDataManager Instance { get; } = new UnitStateDataManager();
        public List<int> VxUnitIdList { get; set; } = new List<int>();
        public List<int> NwUnitIdList { get; set; } = new List<int>();
    }

    // 012's progress dialog: keeps the messages RemoteUnit shows.
    public class ProgressWaitWorkerDialog
    {
        public enum MessageType
        {
            ChangePw, FWVerIsUnsupported, SocketFailed, SocketNotEstablished, SocketNotEstablished_FTP, SocketRefused,
            SocketRefused_FTP, authentication, busy, canceled, complete, connection, downloadFileNoneError, downloading,
            fail_authentication, fail_connection, fail_reboot, getBroadcasting, getSetting, getStateTerminal,
            mentAncMeasure, mentAncResult_Busy_Blackout, mentAncResult_Busy_Emg, mentFaultUpdateZoneExecute,
            mentImpGetStateExecute, mentImpInitExecute, mentImpInit_Suspended_EmergencyBroadcast,
            mentImpInit_Suspended_GeneralBroadcast, mentImpUpdateValueExecute, ready, rebooting, receiveConfig, skipped,
            updateSummerTime, updateSummerTimeError, updateTime, updateTimeError, uploadChecking, uploading,
            uploadingError, uploadingFileInvalid, uploadingVxtFileInvalid,
        }

        public List<MessageType> Messages { get; } = new List<MessageType>();

        public bool IsCanceled()
        {
            return false;
        }

        public void update(RemoteUnit unit, MessageType type, int value)
        {
            Messages.Add(type);
        }

        public void update(RemoteUnit unit, int value)
        {
        }

        public void update(RemoteUnit unit, int value, MessageType type)
        {
            Messages.Add(type);
        }
    }
}
