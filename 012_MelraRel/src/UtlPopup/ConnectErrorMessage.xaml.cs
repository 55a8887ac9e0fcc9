/*
 * Popup window that reports a connection error beside the system exclamation icon; OK simply
 * closes it, while clicking the label queues a switch of the main window to the system setting
 * view and then closes.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace MelraRel.UtlPopup
{
    /// <summary>
    /// ConnectErrorMessage.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ConnectErrorMessage : Window
    {
        public ConnectErrorMessage()
        {
            InitializeComponent();
            // Lets the XAML bind to IconImage on this window itself.
            this.DataContext = this;
        }

        public BitmapSource IconImage { get { return iconImage_; } }
        private BitmapSource iconImage_ = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Exclamation.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

        private void Button_OkClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Label_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Queued so the switch runs after this handler returns and the popup closes; nothing
            // happens if MainWindow is null.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ApplicationContext.Instance.MainWindow?.ChangeMainWindow(WindowCommandParam.systemSetting);
            }));

            this.Close();
        }
    }
}
