/*
 * Adapts parameterless Action and Func<bool> delegates to WPF's ICommand. It exposes typed Execute
 * and CanExecute methods, and the explicit interface members ignore the command parameter.
 * CanExecuteChanged forwards to CommandManager.RequerySuggested, so bound controls re-query
 * CanExecute whenever WPF suggests a requery.
 */
using System;
using System.Windows.Input;

namespace ClassLibrary
{
    public class DelegateCommand : ICommand
    {
        private Action execute;
        private Func<bool> canExecute;
        /// <summary>
        /// Without a predicate, the command can always execute.
        /// </summary>
        public DelegateCommand(Action execute)
            : this(execute, () => true)
        {
        }
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            if (canExecute == null)
            {
                throw new ArgumentNullException("canExecute");
            }
            this.execute = execute;
            this.canExecute = canExecute;
        }
        public void Execute()
        {
            this.execute();
        }

        public bool CanExecute()
        {
            return this.canExecute();
        }
        bool ICommand.CanExecute(object parameter)
        {
            return this.CanExecute();
        }
        /// <summary>
        /// Handlers are attached to the global CommandManager event, so this command never raises
        /// the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }
    }
}
