/*
 * Wraps an execute delegate and an optional can-execute predicate as an ICommand.
 * CanExecuteChanged fires only when RaiseCanExecuteChanged is called, so callers must call it
 * after changing whatever the predicate reads.
 */
using System;
using System.Windows.Input;

namespace Helper
{
    public class RelayCommand : ICommand
    {
        //___________________________________ Constructor ___________________________________

        public RelayCommand(Action<object> execute) : this(execute, null) { }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            ExecuteFunc = execute;
            CanExecuteFunc = canExecute;
        }

        //___________________________________ Property ___________________________________
        public Action<object> ExecuteFunc { get; set; }

        public Func<object, bool> CanExecuteFunc { get; set; }

        //___________________________________ Event ___________________________________
        public event EventHandler CanExecuteChanged;

        //___________________________________ Method ___________________________________

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            // With no execute delegate, the command does nothing instead of throwing.
            if (ExecuteFunc != null)
            {
                ExecuteFunc(parameter);
            }
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command is always enabled.
            return (CanExecuteFunc == null) || CanExecuteFunc(parameter);
        }
    }
}
