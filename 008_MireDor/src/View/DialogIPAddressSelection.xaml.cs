using System.Windows;
using MireDor.Resource;
using MireDor.ViewModel;

namespace MireDor.View
{
    /// <summary>
    /// Lets the user pick the source address (selectedIPv4Address) among the host's IPv4 addresses.
    /// </summary>
    public partial class DialogIPAddressSelection : Window
    {
        public MainViewModel viewModel;

        public DialogIPAddressSelection(MainViewModel viewModel)
        {
            InitializeComponent();

            this.viewModel = viewModel;
            this.DataContext = viewModel;
            this.Title = (this.FindResource("language") as Language).SourceIpAddress;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
