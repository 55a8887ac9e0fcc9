/*
 * Code-behind for a control that lists received mail logs. It gives itself its own
 * SendMailLogViewModel as DataContext, asks it to fetch logs when the receive button is clicked,
 * and disposes it on unload so its global subscriptions are dropped. A double-click opens the
 * selected log file. SendMailLogData is one row: its Result turns stored codes into localized text
 * when read, and DoOpen hands the path to the shell.
 */
using ResourceServiceLib;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using UiResx = ResourceServiceLib.Properties.Resources;

namespace MelraRel
{
    /// <summary>
    /// SendMailLogView.xaml の相互作用ロジック
    /// </summary>
    public partial class SendMailLogView : UserControl
    {
        //-----------------------------
        public SendMailLogView()
        {
            InitializeComponent();

            // Each control instance creates its own view model. That view model subscribes to
            // global events in its constructor, which is why UserControl_Unloaded disposes it.
            this.DataContext = new SendMailLogViewModel();
        }

        //-----------------------------
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as SendMailLogViewModel)?.Dispose();
        }

        //-----------------------------
        private void receive_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as SendMailLogViewModel)?.DoReceiveMailLog();
        }

        //-----------------------------
        private void logList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (this.logList.SelectedItem as SendMailLogData)?.DoOpen();
        }
    }

    //================================================
    public class SendMailLogData : System.ComponentModel.INotifyPropertyChanged
    {
        //-------------------------
        public string Date { get; set; }

        public string Subject { get; set; }

        string Result_;
        /// <summary>
        /// The mapping happens on each read, so raising a change after a language switch shows the
        /// new text. "success" and "failure" become localized strings, other text passes through
        /// unchanged, and null becomes empty.
        /// </summary>
        public string Result
        {
            get
            {
                switch (this.Result_)
                {
                    case "success": return UiResx.UiMaint_MailLog_SendResult_Succeeded;
                    case "failure": return UiResx.UiMaint_MailLog_SendResult_Failed;
                    default: return this.Result_ ?? string.Empty;
                }
            }
            set
            {
                this.Result_ = value;
            }
        }

        public string Path { get; set; }

        //-------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        //-------------------------
        public void DoOpen()
        {
            try
            {
                // UseShellExecute opens the file with its associated application. Any exception,
                // such as a missing file, is shown in a warning box instead of propagating.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(this.Path) { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
                //失敗
                MessageBox.Show(ex.Message,
                    ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        //-------------------------
        public void RaisePropertyChanged(string property = null)
        {
            // A null property name tells bindings that every property changed, so one call
            // refreshes the whole row.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
