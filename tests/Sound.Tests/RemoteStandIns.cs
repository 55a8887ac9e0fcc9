// What 012's RemoteUnit, SocketMng, RemoteControlSoundQuality and RemoteControlMail call outside the Remote folder, for running
// them on Linux from their sources. Test-only. 012's App, ApplicationContext, XDocMan, the progress dialogs,
// RemoteControlSettingBase and the password prompt are WPF types (or load them) and do not load here; the
// WPF members below only let the files compile: the dialog paths (Update(), SendTestMail(), the password prompt,
// the result message) are not run.
using System;
using MelraRel.Remote.Unit;

namespace MelraRel
{
    public static class App
    {
        // As 012's App.GetInnerException: the innermost exception.
        public static Exception GetInnerException(Exception e)
        {
            // Follows the InnerException links to the last one: for e wrapping x wrapping y, it
            // returns y. A null argument gives null.
            return e?.InnerException != null ? GetInnerException(e.InnerException) : e;
        }
    }

    public class ApplicationContext
    {
        public enum ConnectStatusType { none, connecting, connected }

        public static ApplicationContext Instance { get; } = new ApplicationContext();
        /// <summary>
        /// Static, so every test in the process shares one leader unit.
        /// </summary>
        public static RemoteUnit ConnectedLeaderUnit { get; set; }
        public ConnectStatusType ConnectStatus { get; set; }
        /// <summary>
        /// FwVersion starts at 0. AuthPassword starts as an empty string, not null. ApplicationName
        /// has no setter and stays null.
        /// </summary>
        public uint FwVersion { get; set; }
        public string AuthPassword { get; set; } = string.Empty;
        public string ApplicationName { get; }

        /// <summary>
        /// Throws NotSupportedException, so a test whose path reaches the sum-file check fails at
        /// once instead of reading a file.
        /// </summary>
        public static bool GetSumValueFromSumFile(string sumfile, out uint value) => throw new NotSupportedException();
    }

    public class XDocMan
    {
        public static XDocMan Instance { get; } = new XDocMan();
        public System.Xml.Linq.XDocument Xdoc { get; set; }

        /// <summary>
        /// The binary header check throws the same way. Xdoc is null until a test assigns it.
        /// </summary>
        public static bool IsBinaryFile(string path) => throw new NotSupportedException();
    }

    /// <summary>
    /// Every member throws, so any path that touches the worker dialog stops; the ANC tests pass
    /// null in its place.
    /// </summary>
    public class ProgressWaitWorkerDialog
    {
        /// <summary>
        /// The member names have to match the ones the compiled sources refer to.
        /// </summary>
        public enum MessageType { ChangePw, FWVerIsUnsupported, SocketFailed, SocketNotEstablished, SocketNotEstablished_FTP, SocketRefused, SocketRefused_FTP, authentication, busy, canceled, complete, connection, downloadFileNoneError, downloading, fail_authentication, fail_connection, fail_reboot, getBroadcasting, getSetting, getStateTerminal, mentAncMeasure, mentAncResult_Busy_Blackout, mentAncResult_Busy_Emg, mentFaultUpdateZoneExecute, mentImpGetStateExecute, mentImpInitExecute, mentImpInit_Suspended_EmergencyBroadcast, mentImpInit_Suspended_GeneralBroadcast, mentImpUpdateValueExecute, ready, rebooting, receiveConfig, skipped, updateSummerTime, updateSummerTimeError, updateTime, updateTimeError, uploadChecking, uploading, uploadingError, uploadingFileInvalid, uploadingVxtFileInvalid }

        public bool IsCanceled() => throw new NotSupportedException();
        public void update(RemoteUnit unit, MessageType type, int value) => throw new NotSupportedException();
        public void update(RemoteUnit unit, int value, MessageType type) => throw new NotSupportedException();
        public void update(RemoteUnit unit, int value) => throw new NotSupportedException();
    }

    /// <summary>
    /// Derives from the System.Windows.Window declared at the end of this file.
    /// </summary>
    public class ProgressWaitDialog : System.Windows.Window
    {
        public enum MessageType { PcInternalExecute, MailSendTestMail, MailReceiveMailLog }
    }

    public class Progress<T> : ProgressWaitDialog
    {
        /// <summary>
        /// Both constructors throw, so no Progress is ever built and Result and Error are never
        /// read.
        /// </summary>
        public Progress(MessageType type, Func<Progress<T>, T> proc) => throw new NotSupportedException();
        public Progress(MessageType type, Func<T> proc) => throw new NotSupportedException();
        public T Result { get; set; }
        public Exception Error { get; set; }
    }
}

namespace MelraRel.Remote.Control
{
    public class RemoteControlSettingBase
    {
        // As 012's: the connected leader is ApplicationContext's.
        public RemoteUnit _ConnectleaderUnit
        {
            // Get and set both use the static ApplicationContext.ConnectedLeaderUnit, so setting
            // it through one instance changes it for all.
            get { return ApplicationContext.ConnectedLeaderUnit; }
            set { ApplicationContext.ConnectedLeaderUnit = value; }
        }
    }
}

namespace MelraRel.SettingPopup
{
    public class RemoteAuthPassword : System.Windows.Window
    {
        /// <summary>
        /// Null until assigned; its Password is a plain string property.
        /// </summary>
        public System.Windows.Controls.PasswordBox password_;
    }
}

namespace System.Windows
{
    /// <summary>
    /// IsActive is always false, Owner is only stored, and ShowDialog throws.
    /// </summary>
    public class Window
    {
        public bool IsActive { get; }
        public Window Owner { get; set; }
        public bool? ShowDialog() => throw new NotSupportedException();
        /// <summary>
        /// Getter-only with no initializer, so it is always null.
        /// </summary>
        public Threading.Dispatcher Dispatcher { get; }
    }

    public class Application
    {
        /// <summary>
        /// Getter-only with no initializer, so Current is always null and reading Current.Windows
        /// throws NullReferenceException.
        /// </summary>
        public static Application Current { get; }
        public Collections.IEnumerable Windows { get; }
    }

    /// <summary>
    /// One member each.
    /// </summary>
    public enum MessageBoxButton { OK }
    public enum MessageBoxImage { Warning }

    public static class MessageBox
    {
        /// <summary>
        /// Throws, so the result-message path cannot run.
        /// </summary>
        public static void Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => throw new NotSupportedException();
    }
}

namespace System.Windows.Controls
{
    public class PasswordBox
    {
        public string Password { get; set; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        /// <summary>
        /// Throws for any callback.
        /// </summary>
        public T Invoke<T>(Func<T> callback) => throw new NotSupportedException();
    }
}
