/*
 * Shows the wizard's phase 8 page, bound to a NewPhase8ViewModel, and passes tree selection
 * changes to that view model.
 */
using System.Windows;
using MelraRel.SettingPopup.NewWizard.Model;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// NewPhase8View.xaml の相互作用ロジック
    /// </summary>
    public partial class NewPhase8View : PhaseViewBase
    {
        public NewPhase8View(NewWizardModel model)
        {
            InitializeComponent();
            DataContext = new NewPhase8ViewModel(model);
        }

        /// <summary>
        /// Sends the newly selected node to the TreeChanged command; nothing happens if DataContext
        /// is not a NewPhase8ViewModel.
        /// </summary>
        private void tree__SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            (DataContext as NewPhase8ViewModel)?.TreeChanged.Execute(e.NewValue);
        }
    }
}
