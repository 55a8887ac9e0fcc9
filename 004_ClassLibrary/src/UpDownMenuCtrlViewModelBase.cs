/*
 * Spin control whose value comes from a popup menu and also responds to the mouse wheel. The wheel
 * command turns each notch into spin steps, and each step checks the spin predicates so that
 * stepping stops at the value limits. Derived classes supply the menu view model, and the
 * horizontal orientation is fixed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ClassLibrary
{
    public abstract class UpDownMenuCtrlViewModelBase : UpDownCtrlViewModelBase
    {
        #region Property
        private ICommand _ValueWheelCmd;
        /// <summary>
        /// Storage that derived classes can use behind the abstract MenuViewModel.
        /// </summary>
        protected IPopupMenuViewModel _MenuViewModel = null;

        public abstract IPopupMenuViewModel MenuViewModel { get; }
        #endregion
        protected UpDownMenuCtrlViewModelBase(DataModelBase objData)
            : base(objData, Orientation.Horizontal)
        {
        }

        override protected void OnDispose(Boolean bDisposing)
        {
            if (!_IsDisposed)
            {
                if (bDisposing)
                {
                    _ValueWheelCmd = null;
                }
            }
            base.OnDispose(bDisposing);
        }

        #region ValueWheel Command
        /// <summary>
        /// UpDownMenuCtrlView executes this with the MouseWheelEventArgs of its wheel handler.
        /// </summary>
        public ICommand ValueWheelCmd
        {
            get { return _ValueWheelCmd ?? (_ValueWheelCmd = new ValueWheelCommand(this)); }
        }
        /// <summary>
        /// Converts the wheel delta into whole steps of 80. A delta of 240 gives 3 steps up, 120
        /// gives 1, 79 gives none and -160 gives 2 down.
        /// </summary>
        public virtual void ValueWheelExecute(int nDelta)
        {
            // Integer division truncates toward zero, so -100 becomes -1.
            nDelta /= 80;
            if (nDelta >= 0)
            {
                while ((nDelta--) > 0)
                {
                    // Checked before each step, so a step past the limit is skipped while the loop
                    // still runs its full count.
                    if (SpinUpCanExecute())
                        SpinUpExecute();
                }
            }
            else
            {
                while ((nDelta++) < 0)
                {
                    if (SpinDownCanExecute())
                        SpinDownExecute();
                }
            }
        }

        /// <summary>
        /// Wheel command bound to one view model. It can always execute and ignores any parameter
        /// that is not a MouseWheelEventArgs.
        /// </summary>
        class ValueWheelCommand : ICommand
        {
            private UpDownMenuCtrlViewModelBase _viewModel;

            public ValueWheelCommand(UpDownMenuCtrlViewModelBase viewModel)
            {
                _viewModel = viewModel;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                MouseWheelEventArgs e = parameter as MouseWheelEventArgs;
                if (e != null)
                    _viewModel.ValueWheelExecute(e.Delta);
            }

            private void OnCanExecuteChanged()
            {
                if (CanExecuteChanged != null)
                    CanExecuteChanged(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
