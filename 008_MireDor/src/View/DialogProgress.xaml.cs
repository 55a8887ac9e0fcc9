/*
 * Progress window for a search, a settings write or a restart, chosen by the mode string. It
 * listens to ProgressViewModel.PropertyChanged, and once IsCompleted is true it shows the outcome.
 * It also checks at load time in case the work finished before the window appeared. Retry restarts
 * the write in the same window, and closing the window removes the listener.
 */
using System;
using System.ComponentModel;
using System.Windows;
using MireDor.Resource;
using MireDor.ViewModel;

namespace MireDor.View
{
    /// <summary>
    /// Shows a search ("search"), a settings write ("update") or a restart ("restart") while it
    /// runs. A search closes it when it is over; a write shows the units that did not take the
    /// settings, with Retry; a restart shows whether every unit answered.
    /// </summary>
    public partial class DialogProgress : Window
    {
        private ProgressViewModel viewModel;
        private string mode;
        private Language lang;

        public DialogProgress(ProgressViewModel viewModel, string mode)
        {
            InitializeComponent();

            this.viewModel = viewModel;
            this.mode = mode;
            lang = this.FindResource("language") as Language;
            this.Title = lang.Title;

            // Any mode other than "search" or "update" is shown as a restart.
            if (mode == "search")
                textMessage.Text = lang.Dialog_SearchingEquipments;
            else if (mode == "update")
                textMessage.Text = lang.Dialog_UploadingSettings;
            else
                textMessage.Text = lang.ButtonRestart;

            viewModel.PropertyChanged += viewModel_PropertyChanged;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Covers work that completed before the window was loaded, when the change event would
            // already have passed.
            if (viewModel.IsCompleted)
                showResult();
        }

        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCompleted" && viewModel.IsCompleted)
                this.Dispatcher.BeginInvoke(new Action(showResult));
        }

        private void showResult()
        {
            if (mode == "search")
            {
                // A search has no result to show here; the window just closes.
                this.Close();
                return;
            }

            progressBar.IsIndeterminate = false;
            buttonClose.IsEnabled = true;

            if (mode == "update")
            {
                // The failed list is derived from the progress view model. An empty list counts as
                // success and hides the list and Retry.
                FailedEquipmentsViewModel failed = new FailedEquipmentsViewModel(viewModel);
                if (failed.FailedEquipments.Count == 0)
                {
                    textMessage.Text = lang.Dialog_UploadFinished;
                    listFailedEquipments.Visibility = Visibility.Collapsed;
                    buttonRetry.Visibility = Visibility.Collapsed;
                }
                else
                {
                    textMessage.Text = lang.Error_UploadSettings;
                    listFailedEquipments.ItemsSource = failed.FailedEquipments;
                    listFailedEquipments.Visibility = Visibility.Visible;
                    buttonRetry.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // A restart shows a single success or failure message, based on IsSucceeded.
                textMessage.Text = viewModel.IsSucceeded ? lang.Dialog_RestartSuccess : lang.Dialog_RestartFailure;
            }
        }

        private void buttonRetry_Click(object sender, RoutedEventArgs e)
        {
            // Puts the window back into its in-progress state before the write restarts. The
            // result appears again when IsCompleted is next reported true.
            textMessage.Text = lang.Dialog_UploadingSettings;
            progressBar.IsIndeterminate = true;
            buttonClose.IsEnabled = false;
            buttonRetry.Visibility = Visibility.Collapsed;
            viewModel.CommandWrite();
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Removing the handler keeps the view model from holding and updating a closed window.
            viewModel.PropertyChanged -= viewModel_PropertyChanged;
            base.OnClosed(e);
        }
    }
}
