/*
 * A modal wait window shows a status text picked from a fixed set of resource strings, and
 * disables its own close command once it is displayed. Its setters and message-box helper may be
 * called from any thread: each checks the Dispatcher and, when called off the UI thread,
 * re-invokes itself synchronously on it. The generic subclass starts a supplied function on the
 * thread pool as soon as the window has rendered. It records either the function's return value or
 * the exception it threw, then closes the window, so the outcome can be read after the dialog has
 * closed.
 */
using ResourceServiceLib.Properties;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace MelraRel
{
    public partial class ProgressWaitDialog : Window
    {
        /// <summary>
        /// With bRevert false, GetSystemMenu returns the window's own modifiable system menu, or
        /// zero on failure.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
        /// <summary>
        /// These are the standard Win32 values for the Close system command, for addressing a menu
        /// item by command ID, and for the greyed state.
        /// </summary>
        private const uint SC_CLOSE = 0xF060;
        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_GRAYED = 0x00000001;

        /// <summary>
        /// Selects the text shown in the dialog. The values none and ImpUpdate have no case in
        /// getMessage and so produce an empty message.
        /// </summary>
        public enum MessageType
        {
            none,
            Connection,
            ReceiveConfig,
            ImpGet,
            ImpUpdate,
            ImpInitialize,
            FileReading,
            FileWriting,
            PcInternalExecute,
            RMLabelWriting,
            MentenanceFileDownload,
            MentenanceGetSystem,
            MentenanceGetBroadcasting,
            MentenanceGetTerminal,
            GetTime,
            GetSummerTime,
            AllHistory,
            readHistoryFile,
            writeHistoryFile,
            AncMeasuredValueGetting,
            MailSendTestMail,
            MailReceiveMailLog,
            ReStart
        };

        public ProgressWaitDialog(MessageType type)
        {
            InitializeComponent();
            textBlock.Text = getMessage(type);
        }

        /// <summary>
        /// Maps a type to its localized resource string, falling back to the initial empty string
        /// for any type without a case. It is static, so callers can fetch the same text without
        /// creating a window.
        /// </summary>
        public static string getMessage(MessageType type)
        {
            var msg = "";
            switch (type)
            {
                case MessageType.Connection:
                    msg = ResourceServiceLib.Properties.Resources.UiConnectWait_Lbl001;
                    break;

                case MessageType.ReceiveConfig:
                    msg = ResourceServiceLib.Properties.Resources.Message_NetworkConfigRcv;
                    break;

                case MessageType.ImpGet:
                    msg = ResourceServiceLib.Properties.Resources.Message_Network_Get_ImpedanceStatus;
                    break;

                case MessageType.ImpInitialize:
                    msg = ResourceServiceLib.Properties.Resources.UiInit_Message_Initializing;
                    break;

                case MessageType.FileReading:
                    msg = ResourceServiceLib.Properties.Resources.Message_NetworkReading2Reading;
                    break;

                case MessageType.FileWriting:
                    msg = ResourceServiceLib.Properties.Resources.Message_NetworkWriting3Writing;
                    break;

                case MessageType.PcInternalExecute:
                    msg = ResourceServiceLib.Properties.Resources.Message_Network_PcInternal_Execute;
                    break;

                case MessageType.RMLabelWriting:
                    msg = ResourceServiceLib.Properties.Resources.Message_RMLabelWriting;
                    break;

                case MessageType.MentenanceFileDownload:
                    msg = ResourceServiceLib.Properties.Resources.Message_Get_Setting;
                    break;

                case MessageType.MentenanceGetSystem:
                    msg = ResourceServiceLib.Properties.Resources.Message_Network_Get_SystemFailureStatus;
                    break;

                case MessageType.MentenanceGetTerminal:
                    msg = ResourceServiceLib.Properties.Resources.Message_Network_Get_Terminal;
                    break;

                case MessageType.MentenanceGetBroadcasting:
                    msg = ResourceServiceLib.Properties.Resources.Message_Network_Get_Broadcasting;
                    break;

                case MessageType.GetTime:
                    msg = ResourceServiceLib.Properties.Resources.Network_GetTime;
                    break;

                case MessageType.GetSummerTime:
                    msg = ResourceServiceLib.Properties.Resources.UiMaint_Msg_SummerTime_Getting;
                    break;

                case MessageType.readHistoryFile:
                    msg = ResourceServiceLib.Properties.Resources.UiLog_Message_HistoryReading;
                    break;

                case MessageType.writeHistoryFile:
                    msg = ResourceServiceLib.Properties.Resources.UiLog_Message_HistoryWriting;
                    break;

                case MessageType.AllHistory:
                    msg = ResourceServiceLib.Properties.Resources.Message_Get_All_History;
                    break;

                case MessageType.AncMeasuredValueGetting:
                    msg = ResourceServiceLib.Properties.Resources.UiMaint_ANCReference_Msg_Getting;
                    break;

                case MessageType.MailSendTestMail:
                    msg = ResourceServiceLib.Properties.Resources.UiMail_SendTest_Msg_Sending;
                    break;

                case MessageType.MailReceiveMailLog:
                    msg = ResourceServiceLib.Properties.Resources.UiMaint_MailLog_Receiving;
                    break;

                case MessageType.ReStart:
                    msg = ResourceServiceLib.Properties.Resources.UiRemoteMaintenance_Rebooting;
                    break;
            }
            return msg;
        }

        public void SetMessage(string msg)
        {
            // Off the UI thread, Invoke blocks the caller until the text has been set. The
            // recursive call then takes the CheckAccess branch.
            if (Dispatcher.CheckAccess())
            {
                textBlock.Text = msg;
            }
            else
            {
                Dispatcher.Invoke(() => { SetMessage(msg); });
            }
        }

        public void SetTitle(string msg)
        {
            if (Dispatcher.CheckAccess())
            {
                titleBlock.Text = msg;
            }
            else
            {
                Dispatcher.Invoke(() => { SetTitle(msg); });
            }
        }

        public void SetMessage2(string msg)
        {
            if (Dispatcher.CheckAccess())
            {
                textBlock2.Text = msg;
            }
            else
            {
                Dispatcher.Invoke(() => { SetMessage2(msg); });
            }
        }

        /// <summary>
        /// Shows a message box owned by this dialog. When called from a worker thread, the caller
        /// waits on Invoke until the user closes the box, then receives the chosen button.
        /// </summary>
        public MessageBoxResult MsgBox(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            if (Dispatcher.CheckAccess())
            {
                return MessageBox.Show(this, message, caption, button, image);
            }
            else
            {
                return Dispatcher.Invoke(() =>
                {
                    return MsgBox(message, caption, button, image);
                });
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The window handle exists once the window has been shown, so reading it after
            // rendering gives a valid handle for the system-menu calls.
            var hWnd = new WindowInteropHelper(this).Handle;
            var hMenu = GetSystemMenu(hWnd, false);
            if (hMenu != IntPtr.Zero)
            {
                // Greys out Close in the system menu, which also disables the title-bar close
                // button while the work runs.
                EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
            }
        }
    }

    /// <summary>
    /// Runs a function behind the wait dialog. Result and Error are written when the function ends
    /// and are meant to be read after the dialog closes.
    /// </summary>
    public class Progress<T> : ProgressWaitDialog
    {
        public T Result { get; set; }
        public Exception Error { get; set; }

        public Progress(MessageType type, Func<T> proc)
            : base(type)
        {
            // Work starts only once the window is visible, so the message is on screen while proc
            // runs. The await resumes on the UI thread, where Close is called.
            ContentRendered += async (s, e) =>
            {
                try
                {
                    // When proc returns normally, Error stays null. When proc throws, Result keeps
                    // its default(T) value.
                    Error = null;
                    // proc runs on a pool thread and must not touch UI elements directly. Any
                    // exception it throws is rethrown by the await and caught below.
                    await System.Threading.Tasks.Task.Run(() => Result = proc());
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
                // Close runs whether proc succeeded or failed, so the wait always ends.
                Close();
            };
        }

        /// <summary>
        /// This variant passes the dialog itself to proc. The work can then update the texts or ask
        /// a question through SetMessage, SetTitle, SetMessage2 and MsgBox, which marshal to the UI
        /// thread.
        /// </summary>
        public Progress(MessageType type, Func<Progress<T>, T> proc)
            : base(type)
        {
            ContentRendered += async (s, e) =>
            {
                try
                {
                    Error = null;
                    await System.Threading.Tasks.Task.Run(() => Result = proc(this));
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
                Close();
            };
        }
    }
}
