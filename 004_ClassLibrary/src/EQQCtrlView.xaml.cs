/*
 * Presents the QIndex of a FilterData as a spinner with a popup menu rather than a typed-entry
 * dialog. Steps call IncQ and DecQ, bounds come from EQDataConst per FilterKind, and the menu is a
 * cached QPopupMenuViewModel over the same data. QIndex changes refresh UpDownValue, FilterKind
 * changes refresh IsEnabled, and mouse-wheel input becomes repeated spin steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib;

namespace ClassLibrary
{
    /// <summary>
    /// Q
    /// </summary>
    public class EQQCtrlViewModel : UpDownMenuCtrlViewModelBase
    {
        #region constracter
        /// <summary>
        /// constracter
        /// </summary>
        public EQQCtrlViewModel(FilterData objData)
            : base(objData)
        {
            try
            {
                // Records the starting QIndex as OldValue; a failure is logged and rethrown.
                OldValue = objData.QIndex;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion constracter

        #region properties
        private FilterData DataMan
        {
            get
            {
                return DataObj as FilterData;
            }
        }

        /// <summary>
        /// value 
        /// </summary>
        public override double UpDownValue
        {
            get
            {
                return DataMan.QIndex;
            }
        }


        /// <summary>
        /// Popup-Value 
        /// </summary>
        public override IPopupMenuViewModel MenuViewModel
        {
            get
            {
                // Built once over DataMan and reused for every popup.
                if (_MenuViewModel == null)
                {
                    _MenuViewModel = new QPopupMenuViewModel(DataMan);
                }

                return _MenuViewModel;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return EQDataConst.IsSelectableQ(DataMan.FilterKind);
            }
        }
        #endregion properties

        #region event handler
        /// <summary>
        /// value chenged handler
        /// </summary>
        public override void DataModel_NotifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DataModel_NotifyPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "QIndex":
                    OnPropertyChanged("UpDownValue");
                    break;

                case "FilterKind":
                    OnPropertyChanged("IsEnabled");
                    break;

                default:
                    break;
            }
        }
        #endregion event handler

        #region asbstract function enter
        /// <summary>
        /// value increment
        /// </summary>
        protected override void IncValue()
        {
            DataMan.IncQ();
        }
        /// <summary>
        /// value decremnent
        /// </summary>
        protected override void DecValue()
        {
            DataMan.DecQ();
        }

        /// <summary>
        /// spin up button
        /// </summary>
        public override bool SpinUpCanExecute()
        {
            // QIndex limits vary with FilterKind.
            double q = EQDataConst.GetMaxQIndex(DataMan.FilterKind);
            if (UpDownValue >= q)
                return false;
            return true;
        }

        /// <summary>
        /// spin down button
        /// </summary>
        public override bool SpinDownCanExecute()
        {
            double q = EQDataConst.GetMinQIndex(DataMan.FilterKind);
            if (UpDownValue <= q)
                return false;
            return true;
        }

        /// <summary>
        /// mouse wheel
        /// </summary>
        public override void ValueWheelExecute(int nDelta)
        {
            // Integer division truncates toward zero: a delta of 240 gives 3, -100 gives -1, and
            // anything from -79 to 79 gives 0, so no step is taken.
            nDelta = nDelta / 80;
            if (nDelta >= 0)
            {
                // A positive delta steps the value down and a negative one steps it up, one spin
                // per unit; e.g. 240 runs SpinDownExecute three times. Each call goes through the
                // base spin command.
                while (nDelta-- > 0)
                    SpinDownExecute();
            }
            else
            {
                while (nDelta++ < 0)
                    SpinUpExecute();
            }
        }
        #endregion asbstract function enter
    }
}
