/*
 * Base for spin (up/down) controls over a data model. It builds lazy Spin Up and Spin Down
 * commands whose execution goes to abstract IncValue and DecValue, and whose predicates are
 * virtual and allow execution by default. Derived classes supply the displayed UpDownValue and the
 * step logic; the orientation is fixed when the object is built.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ClassLibrary
{
    public abstract class UpDownCtrlViewModelBase : DataViewModelBase
    {
        #region Property
        private ICommand _SpinUpCommand;
        private ICommand _SpinDownCommand;

        public Orientation OrientationMode { get; protected set; }

        /// <summary>
        /// Gives derived classes the data model held by the base class.
        /// </summary>
        protected DataModelBase DataObj { get { return _data; } }

        /// <summary>
        /// Only derived classes can set it; nothing shown here reads or writes it.
        /// </summary>
        public double OldValue { get; protected set; }

        public abstract double UpDownValue { get; }
        #endregion
        #region Constructor, Destructor
        protected UpDownCtrlViewModelBase(DataModelBase objData, Orientation nOrientationMode)
            : base(objData)
        {
            try
            {
                OrientationMode = nOrientationMode;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// Unlike SingleValueViewModelBase, the base OnDispose is called even when this object is
        /// already disposed.
        /// </summary>
        protected override void OnDispose(Boolean bDisposing)
        {
            if (!_IsDisposed)
            {
                if (bDisposing)
                {
                    _SpinUpCommand = null;
                    _SpinDownCommand = null;
                }
            }
            base.OnDispose(bDisposing);
        }
        #endregion

        #region SpinUp command
        /// <summary>
        /// Created on first access. SpinUpCanExecute becomes its predicate, so an override can
        /// disable the button at an upper bound.
        /// </summary>
        public ICommand SpinUpCommand
        {
            get { return _SpinUpCommand ?? (_SpinUpCommand = new DelegateCommand(SpinUpExecute, SpinUpCanExecute)); }
        }
        protected abstract void IncValue();
        /// <summary>
        /// Public so that wheel handlers can step directly without going through the command.
        /// </summary>
        public void SpinUpExecute()
        {
            IncValue();
        }
        public virtual bool SpinUpCanExecute()
        {
            return true;
        }
        #endregion
        #region SpinDown command
        public ICommand SpinDownCommand
        {
            get { return _SpinDownCommand ?? (_SpinDownCommand = new DelegateCommand(SpinDownExecute, SpinDownCanExecute)); }
        }
        protected abstract void DecValue();
        public void SpinDownExecute()
        {
            DecValue();
        }
        public virtual bool SpinDownCanExecute()
        {
            return true;
        }
        #endregion

    }
}
