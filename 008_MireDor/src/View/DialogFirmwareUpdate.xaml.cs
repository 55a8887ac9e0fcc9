/*
 * Dialog for updating the firmware of found units. It binds to FirmwareUpdateViewModel's list of
 * updatable equipment and fills its fields from the values passed in. On OK it copies the ID,
 * password, three firmware paths and proxy choice into MainViewModel and then hands the same
 * values to UpdateFirmware. Browse fills the path box beside the pressed button, and Check all /
 * Uncheck all set IsChecked on every listed unit.
 */
using System.Windows;
using Microsoft.Win32;
using MireDor.Resource;
using MireDor.ViewModel;

namespace MireDor.View
{
    /// <summary>
    /// Firmware update of the found VX-3000 units over HTTP (FirmwareUpdateViewModel). The ID,
    /// paths and proxy choice are kept in the main view model for the next time.
    /// </summary>
    public partial class DialogFirmwareUpdate : Window
    {
        private MainViewModel mainViewModel;
        private FirmwareUpdateViewModel firmwareUpdateViewModel;

        public DialogFirmwareUpdate(MainViewModel mainViewModel, string id, string password, string firmwarePath_VX3000F, string firmwarePath_VX3000PM, string firmwarePath_VX3000CT, bool useProxy)
        {
            InitializeComponent();

            this.mainViewModel = mainViewModel;
            // Both the dialog and its view model hold the same MainViewModel; OK writes the
            // entries there.
            firmwareUpdateViewModel = new FirmwareUpdateViewModel(mainViewModel);
            this.DataContext = firmwareUpdateViewModel;
            // The title comes from the "language" resource.
            this.Title = (this.FindResource("language") as Language).FirmwareUpdate_Title;

            textID.Text = id;
            textPassword.Password = password;
            textFirmwarePath_VX3000F.Text = firmwarePath_VX3000F;
            textFirmwarePath_VX3000PM.Text = firmwarePath_VX3000PM;
            textFirmwarePath_VX3000CT.Text = firmwarePath_VX3000CT;
            checkUseProxy.IsChecked = useProxy;
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // Cancelling the file dialog leaves every path unchanged.
            if (dlg.ShowDialog() != true)
                return;

            // Buttons are told apart by reference. Any sender that is not the VX3000F or VX3000PM
            // button fills the VX3000CT path.
            if (sender == buttonBrowse_VX3000F)
                textFirmwarePath_VX3000F.Text = dlg.FileName;
            else if (sender == buttonBrowse_VX3000PM)
                textFirmwarePath_VX3000PM.Text = dlg.FileName;
            else
                textFirmwarePath_VX3000CT.Text = dlg.FileName;
        }

        private void buttonCheckAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (FirmwareUpdateEquipment equipment in firmwareUpdateViewModel.FirmwareUpdatableEquipments)
                equipment.IsChecked = true;
        }

        private void buttonUncheckAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (FirmwareUpdateEquipment equipment in firmwareUpdateViewModel.FirmwareUpdatableEquipments)
                equipment.IsChecked = false;
        }

        private async void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Values are saved to MainViewModel before the update starts, so they are kept however
            // the update ends.
            mainViewModel.ID = textID.Text;
            mainViewModel.Password = textPassword.Password;
            mainViewModel.FirmwarePath_VX3000F = textFirmwarePath_VX3000F.Text;
            mainViewModel.FirmwarePath_VX3000PM = textFirmwarePath_VX3000PM.Text;
            mainViewModel.FirmwarePath_VX3000CT = textFirmwarePath_VX3000CT.Text;
            mainViewModel.UseProxy = checkUseProxy.IsChecked == true;

            // OK and Close stay disabled while UpdateFirmware runs, so the update cannot be
            // started twice or the window closed mid-update. Both are enabled again after the
            // await returns.
            buttonOk.IsEnabled = false;
            buttonClose.IsEnabled = false;
            await firmwareUpdateViewModel.UpdateFirmware(mainViewModel.ID, mainViewModel.Password, mainViewModel.FirmwarePath_VX3000F, mainViewModel.FirmwarePath_VX3000PM, mainViewModel.FirmwarePath_VX3000CT, mainViewModel.UseProxy);
            buttonOk.IsEnabled = true;
            buttonClose.IsEnabled = true;
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
