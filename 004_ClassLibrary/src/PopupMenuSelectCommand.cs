/*
 * Command that asks a popup-menu view model whether a selection is allowed and passes the chosen
 * index to it.
 */
using System;
using System.Windows.Input;

namespace ClassLibrary
{
    public class PopupMenuSelectCommand : ICommand
    {
        private IPopupMenuViewModel _viewModel;

        public PopupMenuSelectCommand(IPopupMenuViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            // The answer comes entirely from the view model.
            return _viewModel.CanSelectMenu();
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Convert.ToInt32 turns a null parameter into 0 and throws for text that is not
            // numeric. The index usually arrives as a string from XAML.
            _viewModel.SetIndex(Convert.ToInt32(parameter));
        }

        private void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
