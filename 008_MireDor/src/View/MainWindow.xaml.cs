/*
 * Code-behind for the equipment window. It sets a MainViewModel as the DataContext, checks whether
 * a source IPv4 address has to be chosen, and then shows itself modally from inside its own
 * constructor. The search, write, restart and lamp-test handlers each build a fresh
 * ProgressViewModel around the shared view model, and all of them except lamp test show it in a
 * DialogProgress. The IsChanged flags of the equipment collection decide whether writing does
 * anything and whether closing asks for confirmation. Flags set in the key handlers show the
 * firmware-update button to administrators who hold Ctrl+Alt+F, and user-facing text comes from
 * the "language" resource.
 */
using Helper;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MireDor.Model;
using MireDor.Resource;
using MireDor.Test;
using MireDor.ViewModel;

namespace MireDor.View
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The one view model shared by this window and every dialog or progress model it opens, so
        /// changes made in those dialogs appear in this window's bindings.
        /// </summary>
        private MainViewModel viewModel;

        /// <summary>
        /// Returns the address currently held by the view model, which is the same instance passed
        /// to DialogIPAddressSelection.
        /// </summary>
        public System.Net.IPAddress GetSourceIPv4Address()
        {
            return viewModel.selectedIPv4Address;
        }


        /// <summary>
        /// InitializeComponent runs first so that named controls and the "language" resource exist.
        /// Because commonConstructor ends in ShowDialog, this constructor does not return until the
        /// window has closed.
        /// </summary>
        public MainWindow(System.Net.IPAddress sourceIPAddress)
        {
            InitializeComponent();

            viewModel = new MainViewModel();
            commonConstructor(sourceIPAddress);
        }

        /// <summary>
        /// IsNecessary_SourceIPAddressSelection returns a nullable bool: null shows an error and
        /// closes, true opens the selection dialog first, and false goes straight to showing the
        /// window. When the result is not null, the method is evaluated a second time for the
        /// else-if.
        /// </summary>
        private void commonConstructor(System.Net.IPAddress sourceIPAddress)
        {
            this.DataContext = viewModel;

            // Created before the check and shown only when a selection is needed; it shares the
            // view model, so the choice made in it is visible through viewModel.
            DialogIPAddressSelection dSelection = new DialogIPAddressSelection(viewModel);

            // Lets the view model ask for the write-protected error box without holding a
            // reference to this window.
            viewModel.ShowDialog_WriteProtected = () => 
            {
                show_Error_CannotChangeSetting();
            };

            if (viewModel.IsNecessary_SourceIPAddressSelection(sourceIPAddress) == null)
            {
                Language lang = this.FindResource("language") as Language;
                MessageBox.Show(this, lang.Error_IpAddressNotFound, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning after Close keeps the code from reaching ShowDialog, so the window is
                // never displayed in this case.
                Close(); return;
            }
            else if(viewModel.IsNecessary_SourceIPAddressSelection(sourceIPAddress) == true)
            {
                dSelection.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dSelection.ShowDialog();
            }

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowDialog();
        }

        private void menuClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            // The search command is started before the progress dialog opens, and the dialog
            // follows the same ProgressViewModel.
            ProgressViewModel vm = new ProgressViewModel(viewModel, ProgressViewModel.SendActions.SEARCH);
            vm.CommandSearch();

            DialogProgress dProgress = new DialogProgress(vm, "search") { Owner = Window.GetWindow(this) };
            dProgress.ShowDialog();

            Language lang = this.FindResource("language") as Language;

            // The count is taken from the progress model's collection after the dialog closes, not
            // from viewModel's.
            this.textSearchResult.Text = lang.Dialog_NumberOfFoundEquipments + vm.MELDARIAEquipments.Count;
        }

        private void buttonWrite_Click(object sender, RoutedEventArgs e)
        {
            // Counts the edited rows; when the count is zero the method returns early, so nothing
            // is sent and no dialog opens.
            int changed = 0;
            foreach (MELDARIAEquipment equipment in viewModel.MELDARIAEquipments)
            {
                if (equipment.IsChanged)
                { changed++; }
            }
            if (changed <= 0) { return; }

            ProgressViewModel vm=new ProgressViewModel(viewModel, ProgressViewModel.SendActions.SEARCH);
            // The upload is started before its progress dialog, labelled "update", is shown.
            vm.CommandWrite();

            
            DialogProgress dProgress = new DialogProgress(vm, "update") { Owner = Window.GetWindow(this) };
            dProgress.ShowDialog();
        }

        /// <summary>
        /// The selection dialog opens only when there are at least two addresses: with 0 the
        /// not-found error appears, and with exactly 1 the other-address-not-found error appears,
        /// because there is nothing to switch to.
        /// </summary>
        private void menuSelectIPAddress_Click(object sender, RoutedEventArgs e)
        {
            DialogIPAddressSelection dSelection = new DialogIPAddressSelection(viewModel);
            dSelection.Owner = Window.GetWindow(this);

            if (dSelection.viewModel.ipv4Addresses.Count <= 0)
            {
                Language lang = this.FindResource("language") as Language;
                MessageBox.Show(this, lang.Error_IpAddressNotFound, this.Title, MessageBoxButton.OK, MessageBoxImage.Error); return;
            }
            if (dSelection.viewModel.ipv4Addresses.Count == 1)
            {
                Language lang = this.FindResource("language") as Language;
                MessageBox.Show(this, lang.Error_OtherIpAddressNotFound, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            dSelection.ShowDialog();
        }

        /// <summary>
        /// The prompt appears only if at least one row is changed, and answering No sets Cancel so
        /// the window stays open. With no changes the window closes without asking.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool changed = false;
            foreach (MELDARIAEquipment equipment in viewModel.MELDARIAEquipments)
            {
                if (equipment.IsChanged) { changed = true; break; }     //ひとつでも、mainwindowのTOAEquipmentsもequipmentもIsChangedがtrueならば true
            }

            Language lang = this.FindResource("language") as Language;
            if (changed && MessageBoxResult.No == MessageBox.Show(this, lang.Dialog_Closing, this.Title, MessageBoxButton.YesNo, MessageBoxImage.Question))
            { e.Cancel = true; }
        }

        /// <summary>
        /// The size after the first layout becomes the minimum, so the user cannot shrink the
        /// window below its initial size.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.MinHeight = this.Height;
            this.MinWidth = this.Width;
        }

        /// <summary>
        /// Moves focus to the button and then runs the button's own handler, so the menu item and
        /// the button do the same work.
        /// </summary>
        private void menuSearch_Click(object sender, RoutedEventArgs e)
        {
            buttonSearch.Focus();
            buttonSearch_Click(sender, e);
        }

        private void menuWrite_Click(object sender, RoutedEventArgs e)
        {
            buttonWrite.Focus();
            buttonWrite_Click(sender, e);
        }


        private void buttonFirmwareUpdate_Click(object sender, RoutedEventArgs e)
        {

            // Opens the firmware dialog with the ID, password, the three firmware paths and the
            // proxy flag stored in the view model.
            DialogFirmwareUpdate dl = new DialogFirmwareUpdate(viewModel, viewModel.ID, viewModel.Password, viewModel.FirmwarePath_VX3000F, viewModel.FirmwarePath_VX3000PM, viewModel.FirmwarePath_VX3000CT, viewModel.UseProxy) { Owner = Window.GetWindow(this)};
            dl.ShowDialog();
        }

        private void buttonBrowser_Click(object sender, RoutedEventArgs e)
        {
            // Passes every selected row, so more than one device can be opened at once.
            this.viewModel.OpenBrowser(this.datagrid.SelectedItems);
        }

        private void buttonImHere_Click(object sender, RoutedEventArgs e)
        {
            ProgressViewModel vm = new ProgressViewModel(viewModel, ProgressViewModel.SendActions.IMHERE);
            // The lamp test runs without a progress dialog, unlike search, write and restart.
            vm.CommandLampTest(this.datagrid.SelectedItems);
        }

        private void buttonRestart_Click(object sender, RoutedEventArgs e)
        {
            ProgressViewModel vm = new ProgressViewModel(viewModel, ProgressViewModel.SendActions.RESTART);
            vm.CommandResetOnly(this.datagrid.SelectedItems);

            DialogProgress dProgress = new DialogProgress(vm, "restart") { Owner = Window.GetWindow(this) };
            dProgress.ShowDialog();
        }

        private void datagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when no row is selected, which turns off all row-specific
            // actions.
            if (this.datagrid.SelectedIndex < 0)
            {
                this.menuBrowser.IsEnabled = false;
                this.buttonBrowser.IsEnabled = false;
                this.buttonImHere.IsEnabled = false;
                this.buttonRestart.IsEnabled = false;
            }
            else
            {
                this.menuBrowser.IsEnabled = true;
                this.buttonBrowser.IsEnabled = true;
                this.buttonImHere.IsEnabled = true;
                this.buttonRestart.IsEnabled = true;
            }

            //要素選択時に、機種がVX-3000PMかVX-3000CTならば、webPortのgridを表示させ、その他は非表示にする
            MELDARIAEquipment eq = this.datagrid.SelectedItem as MELDARIAEquipment;
            // When the selection becomes empty, the method returns here and the web-port fields
            // keep their last visibility.
            if (eq == null) { return; }

            // ToUpper makes the model match case-insensitive, so "vx-3000pm" also shows the
            // web-port fields.
            if (eq.ModelName.ToUpper().Contains("VX-3000CT") || eq.ModelName.ToUpper().Contains("VX-3000PM"))
            { 
                tbkWebPort.Visibility = Visibility.Visible;
                tbxWebPort.Visibility = Visibility.Visible; 
            }
            else
            {
                tbkWebPort.Visibility = Visibility.Collapsed;
                tbxWebPort.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Clears the window's logical focus whenever a menu item receives focus.
        /// </summary>
        private void MenuItem_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is IInputElement)
            { FocusManager.SetFocusedElement(this, null as IInputElement); }
        }

        private void show_Error_CannotChangeSetting()
        {
            Language lang = this.FindResource("language") as Language;
            MessageBox.Show(this, lang.Error_CannotChangeSetting, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Held-key state kept between KeyDown and KeyUp events.
        /// </summary>
        private bool isControlPressed = false;
        private bool isAltPressed = false;
        private bool isFPressed = false;
        private bool isPPressed = false;

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            { this.isControlPressed = true; }

            // While Alt is held, WPF reports keys as Key.System with the real key in SystemKey, so
            // both forms have to be checked.
            if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt || (e.Key == Key.System && (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)))
            { this.isAltPressed = true; }

            if (e.Key == Key.F)
            { this.isFPressed = true; }

            if (e.Key == Key.P)
            { this.isPPressed = true; }

            // The firmware button appears only for an administrator while Ctrl, Alt and F are all
            // held, and nothing in this class hides it again.
            if (UserLogonManager.Ins.IsAdministrator 
             && isControlPressed && isAltPressed && isFPressed)
            { this.buttonFirmwareUpdate.Visibility= Visibility.Visible; }
        }

        /// <summary>
        /// Releasing a key clears its flag, so the combination has to be held down at the same
        /// time, not pressed one key after another.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            { this.isControlPressed = false; }

            if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt || (e.Key == Key.System && (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)))
            { this.isAltPressed = false; }

            if (e.Key == Key.F)
            { this.isFPressed = false; }
        }

        private void buttonCreate500_Click(object sender, RoutedEventArgs e)
        {
            MELDARIAEquipmentCreator MELDARIACreater = new MELDARIAEquipmentCreator();
            // Replaces the whole collection with the one built by MELDARIAEquipmentCreator.
            viewModel.MELDARIAEquipments = MELDARIACreater.GetMELDARIAEquipments();
        }

        private void buttonErase_Click(object sender, RoutedEventArgs e)
        {
            // Assigns a new empty collection instead of clearing the old one, so any code still
            // holding the previous collection keeps its items.
            viewModel.MELDARIAEquipments = new System.Collections.ObjectModel.ObservableCollection<MireDor.Model.MELDARIAEquipment>();
        }
    }
}
