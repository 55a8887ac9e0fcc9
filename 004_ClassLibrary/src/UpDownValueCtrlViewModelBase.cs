/*
 * Spin control with a value button and wheel support. The value button refreshes the single-value
 * editor and toggles its popup through IsValuePopupOpen. The wheel command converts each notch
 * into repeated spin steps. Derived classes supply the displayed text, the editor view model and
 * whether the button is enabled. The orientation is fixed to horizontal.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ClassLibrary
{
    public abstract class UpDownValueCtrlViewModelBase : UpDownCtrlViewModelBase
    {
        #region Property
        private ICommand _ValueBtnCommand;
        private ICommand _ValueWheelCmd;
        private Boolean _IsValuePopupOpen = false;
        /// <summary>
        /// Storage that derived classes can use behind ValueViewModel; ValueBtnExecute reads this
        /// field directly.
        /// </summary>
        protected SingleValueViewModelBase _ValueViewModel = null;

        /// <summary>
        /// Announces every assignment, including one that does not change the value.
        /// </summary>
        public Boolean IsValuePopupOpen
        {
            get { return _IsValuePopupOpen; }
            set { _IsValuePopupOpen = value; OnPropertyChanged("IsValuePopupOpen"); }
        }

        public abstract String UpDownValueText { get; }

        public abstract SingleValueViewModelBase ValueViewModel { get; }
        #endregion
        protected UpDownValueCtrlViewModelBase(DataModelBase objData)
            : base(objData, Orientation.Horizontal)
        {
        }

        override protected void OnDispose(Boolean bDisposing)
        {
            if (!_IsDisposed)
            {
                if (bDisposing)
                {
                    _ValueBtnCommand = null;
                    _ValueWheelCmd = null;
                }
            }
            base.OnDispose(bDisposing);
        }

        #region ValueBtn Command
        public ICommand ValueBtnCmd
        {
            get { return _ValueBtnCommand ?? (_ValueBtnCommand = new DelegateCommand(ValueBtnExecute, ValueBtnCanExecute)); }
        }
        /// <summary>
        /// The editor is refreshed on every toggle, closing included, before the open state flips.
        /// </summary>
        public virtual void ValueBtnExecute()
        {
            if (_ValueViewModel != null)
                _ValueViewModel.RefreshOldValueString();
            IsValuePopupOpen = !IsValuePopupOpen;
        }

        /// <summary>
        /// Derived classes must decide when the value button is enabled.
        /// </summary>
        public abstract bool ValueBtnCanExecute();
        #endregion
        #region ValueWheel Command
        public ICommand ValueWheelCmd
        {
            get { return _ValueWheelCmd ?? (_ValueWheelCmd = new ValueWheelCommand(this)); }
        }
        /// <summary>
        /// Same step math as the menu variant (240 gives 3 up), but no spin predicate is checked,
        /// so IncValue and DecValue must keep their own limits.
        /// </summary>
        public virtual void ValueWheelExecute(int nDelta)
        {
            nDelta /= 80;
            if (nDelta >= 0)
            {
                while ((nDelta--) > 0)
                    SpinUpExecute();
            }
            else
            {
                while ((nDelta++) < 0)
                    SpinDownExecute();
            }
        }

        /// <summary>
        /// Wheel command bound to one view model. It can always execute and ignores any parameter
        /// that is not a MouseWheelEventArgs.
        /// </summary>
        class ValueWheelCommand : ICommand
        {
            private UpDownValueCtrlViewModelBase _viewModel;

            public ValueWheelCommand(UpDownValueCtrlViewModelBase viewModel)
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
